/*
 * Picks one store backend in Awake from the publisher type: MolPay, the OneStore singleton, or
 * BillingStoreManager for any other type. Every IStoreManager call is forwarded to that backend,
 * so Awake must run before any other member is used. An extra BuyItem overload shows a loading
 * popup until the result arrives, and a coroutine waits for that result frame by frame.
 */
using System.Collections;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class StoreManager : MonoBehaviour, MonoBehaviour_Event, IStoreManager
{
    private IStoreManager _storeManager;

    private void Awake()
    {
        switch (G.BuildSettings.PublisherType)
        {
            case PublisherType.Beltenexmolpay:
                _storeManager = new MolPayStoreManager();
                break;
            case PublisherType.Garronoonstore:
                _storeManager = OneStoreIapManager.Instance;
                break;
            default:
                _storeManager = new BillingStoreManager();
                break;
        }
    }

    public bool IsInitialized()
    {
        return _storeManager.IsInitialized();
    }

    public bool IsLoaded()
    {
        return _storeManager.IsLoaded();
    }

    public bool IsPurchaseEnabled()
    {
        return _storeManager.IsPurchaseEnabled();
    }

    public void Init()
    {
        _storeManager.Init();
    }

    /// <summary>
    /// Returns null for any other publisher type, so MolPay pin payments are reachable only on that
    /// build.
    /// </summary>
    public MolPayStoreManager GetMolPayStore()
    {
        if (G.BuildSettings.PublisherType != PublisherType.Beltenexmolpay)
        {
            return null;
        }
        return _storeManager as MolPayStoreManager;
    }

    /// <summary>
    /// The popup is destroyed inside the result callback, after the caller's action, so it stays up
    /// until the backend reports.
    /// </summary>
    public void BuyItem(string productKey, Transform tf, System.Action<PaymentResult> resultAction = null)
    {
        var loading = STM.I.PopupLoading(tf);

        BuyItem(productKey, p =>
        {
            resultAction.InvokeIfNotNull(p);
            Destroy(loading);
        });
    }

    public void BuyItem(string productKey, System.Action<PaymentResult> resultAction = null)
    {
        _storeManager.BuyItem(productKey, resultAction);
    }

    public void Restore(System.Action<StoreRestoreResult> resultAction = null, System.Action<RestoreProductParam> restoreAction = null)
    {
        _storeManager.Restore(resultAction, restoreAction);
    }

    /// <summary>
    /// Waits only as long as the backend's coroutine. The OneStore coroutine ends before its
    /// answer, so the result must come from completeAction.
    /// </summary>
    public IEnumerator ProcessCheckPurchased(string productSku, System.Action<bool> completeAction = null)
    {
        yield return StartCoroutine(_storeManager.ProcessCheckPurchased(productSku, completeAction));
    }

    public string GetLocalizedPrice(string productKey)
    {
        return _storeManager.GetLocalizedPrice(productKey);
    }

    /// <summary>
    /// Polls each frame until the callback has stored a result, then passes it on; if no result
    /// ever comes, it keeps waiting.
    /// </summary>
    public IEnumerator ProcessBuyItem(string productKey, Transform transform, System.Action<PaymentResult> resultAction = null)
    {
        PaymentResult result = null;
        BuyItem(productKey, transform, p => { result = p; });
        while (result == null)
        {
            yield return null;
        }
        resultAction.InvokeIfNotNull(result);
    }

    /// <summary>
    /// Ignores message events.
    /// </summary>
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
    }
}

/// <summary>
/// Overall restore outcome; per-product detail goes through RestoreProductParam.
/// </summary>
public class StoreRestoreResult
{
    public bool IsSuccess;
}
