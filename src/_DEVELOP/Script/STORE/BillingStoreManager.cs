using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using VoxelBusters.NativePlugins;

// Store of the generic build: the platform billing (NPBinding.Billing). A paid purchase succeeds only once the game server
// has taken its receipt (pay); restore reports the non-consumables the billing restores.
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
        return _isInitialized && NPBinding.Billing.IsAvailable();
    }

    public void Init()
    {
        _isInitialized = true;
    }

    public void BuyItem(string productKey, System.Action<PaymentResult> resultAction = null)
    {
        G.Store.StartCoroutine(ProcessBuyItem(productKey, resultAction));
    }

    private IEnumerator ProcessBuyItem(string productKey, System.Action<PaymentResult> resultAction = null)
    {
        var product = G.GameSettings.InAppProductTable[productKey];
        var billingProduct = GetBillingProduct(product);

        if (product.Type == ProductBuyType.NonConsumable && NPBinding.Billing.IsProductPurchased(billingProduct))
        {
            resultAction.InvokeIfNotNull(new PaymentResult
            {
                InAppProductKey = product.Key,
                IsAlreadyPurchased = true,
                IsSuccess = true,
                Message = "Already Purchased"
            });
            yield break;
        }

        BillingTransaction transaction = null;
        System.Action<BillingTransaction> finished = p =>
        {
            if (p.ProductIdentifier == product.PlatformSku)
            {
                transaction = p;
            }
        };
        Billing.DidFinishProductPurchaseEvent += finished;
        NPBinding.Billing.BuyProduct(billingProduct);
        while (transaction == null)
        {
            yield return null;
        }
        Billing.DidFinishProductPurchaseEvent -= finished;

        if (transaction.TransactionState != eBillingTransactionState.PURCHASED)
        {
            resultAction.InvokeIfNotNull(new PaymentResult
            {
                InAppProductKey = product.Key,
                IsAlreadyPurchased = false,
                IsSuccess = false,
                Message = transaction.Error
            });
            yield break;
        }

        // 서버 검증
        Net_ST.QueueObj netResult = null;
        yield return G.Store.StartCoroutine(G.Net.ProcessCall(p =>
        {
            Net_ST.I.Call_PayLog(p, product.Key, product.PriceKrw, transaction.TransactionReceipt,
                JsonConvert.SerializeObject(transaction), transaction.TransactionIdentifier, "google");
        }, p => { netResult = p; }));
        if (netResult == null || netResult.IsError != Net_ST.QueueObj.ERR_TYPE.NONE)
        {
            resultAction.InvokeIfNotNull(new PaymentResult
            {
                InAppProductKey = product.Key,
                IsAlreadyPurchased = false,
                IsSuccess = false,
                Message = "Server Failed"
            });
            yield break;
        }

        resultAction.InvokeIfNotNull(new PaymentResult
        {
            InAppProductKey = product.Key,
            IsAlreadyPurchased = false,
            IsSuccess = true,
            Message = "Success"
        });
    }

    public void Restore(System.Action<StoreRestoreResult> resultAction = null, System.Action<RestoreProductParam> restoreAction = null)
    {
        G.Store.StartCoroutine(ProcessRestore(resultAction, restoreAction));
    }

    private IEnumerator ProcessRestore(System.Action<StoreRestoreResult> resultAction, System.Action<RestoreProductParam> restoreAction)
    {
        BillingTransaction[] transactions = null;
        string error = null;
        System.Action<BillingTransaction[], string> finished = (p1, p2) =>
        {
            transactions = p1 ?? new BillingTransaction[0];
            error = p2;
        };
        Billing.DidFinishRestoringPurchasesEvent += finished;
        NPBinding.Billing.RestorePurchases();
        while (transactions == null)
        {
            yield return null;
        }
        Billing.DidFinishRestoringPurchasesEvent -= finished;

        foreach (var product in G.GameSettings.InAppProducts.Where(p => p.Type == ProductBuyType.NonConsumable))
        {
            if (transactions.Any(p => p.ProductIdentifier == product.PlatformSku && p.TransactionState == eBillingTransactionState.RESTORED))
            {
                restoreAction.InvokeIfNotNull(new RestoreProductParam
                {
                    InAppProductKey = product.Key,
                    IsSuccess = true,
                    Message = "Restored"
                });
            }
        }
        resultAction.InvokeIfNotNull(new StoreRestoreResult
        {
            IsSuccess = error == null
        });
    }

    public IEnumerator ProcessCheckPurchased(string productKey, System.Action<bool> completeAction = null)
    {
        completeAction.InvokeIfNotNull(NPBinding.Billing.IsProductPurchased(GetBillingProduct(G.GameSettings.InAppProductTable[productKey])));
        yield break;
    }

    public string GetLocalizedPrice(string productKey)
    {
        return string.Empty;
    }

    private BillingProduct GetBillingProduct(InAppProductTemplate product)
    {
        return new BillingProduct
        {
            ProductIdentifier = product.PlatformSku,
            IsConsumable = product.Type == ProductBuyType.Consumable
        };
    }
}
