using System.Collections;

// Store of the generic build (platform billing). Members only for now:
// no billing service yet, so every purchase fails and nothing is restored.
public class BillingStoreManager : IStoreManager
{
    private bool _isInitialized;

    public bool IsInitialized()
    {
        return _isInitialized;
    }

    public bool IsLoaded()
    {
        return _isInitialized;
    }

    public bool IsPurchaseEnabled()
    {
        return false;
    }

    public void Init()
    {
        _isInitialized = true;
    }

    public void BuyItem(string productKey, System.Action<PaymentResult> resultAction = null)
    {
        resultAction.InvokeIfNotNull(new PaymentResult
        {
            InAppProductKey = productKey,
            IsAlreadyPurchased = false,
            IsSuccess = false,
            Message = "Billing Not Available"
        });
    }

    public void Restore(System.Action<StoreRestoreResult> resultAction = null, System.Action<RestoreProductParam> restoreAction = null)
    {
        resultAction.InvokeIfNotNull(new StoreRestoreResult
        {
            IsSuccess = false
        });
    }

    public IEnumerator ProcessCheckPurchased(string productKey, System.Action<bool> completeAction = null)
    {
        completeAction.InvokeIfNotNull(false);
        yield break;
    }

    public string GetLocalizedPrice(string productKey)
    {
        return string.Empty;
    }
}
