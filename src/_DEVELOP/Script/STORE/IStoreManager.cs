using System.Collections;

public interface IStoreManager
{
    bool IsInitialized();
    bool IsLoaded();
    bool IsPurchaseEnabled();
    void Init();
    void BuyItem(string productKey, System.Action<PaymentResult> resultAction = null);
    void Restore(System.Action<StoreRestoreResult> resultAction = null, System.Action<RestoreProductParam> restoreAction = null);
    IEnumerator ProcessCheckPurchased(string productKey, System.Action<bool> completeAction = null);
    string GetLocalizedPrice(string productKey);
}
