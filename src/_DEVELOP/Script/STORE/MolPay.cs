/*
 * Runs purchases through the MolPay Android plugin and records each one with the server through
 * Call_PayLog. A purchase first checks whether a non-consumable is already owned. It then pays,
 * checks the plugin reply, logs the payment, sends purchase events to AppsFlyer and Facebook for
 * the two Beltenex publisher types, and reports one result; each failing step reports its own
 * message and stops. Restore and ownership checks ask the server for logged reference ids and
 * query MolPay about each one. The class is not a MonoBehaviour, so every coroutine is started on
 * G.Store.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class MolPayStoreManager : IStoreManager
{
    /// <summary>
    /// Set by Init, and all three status queries return it.
    /// </summary>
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
        return _isInitialized;
    }

    /// <summary>
    /// The flag is set as soon as the plugin Init call returns, using the secret key and
    /// application code from G.GameSettings.
    /// </summary>
    public void Init()
    {
        MolPayAndroid.Instance.Init(G.GameSettings.MolPaySecretKey, G.GameSettings.MolPayApplicationCode);
        _isInitialized = true;
    }

    public void BuyItem(string productKey, System.Action<PaymentResult> resultAction = null)
    {
        G.Store.StartCoroutine(ProcessBuyItem(productKey, resultAction));
    }

    private IEnumerator ProcessBuyItem(string productKey, System.Action<PaymentResult> resultAction = null)
    {
        var product = G.GameSettings.InAppProductTable[productKey];

        // Only non-consumables are checked. ProcessCheckPurchased calls back with true only for a
        // logged payment that MolPay confirms. So isPurchased stays false when nothing is
        // confirmed, and payment goes ahead.
        if (product.Type == ProductBuyType.NonConsumable)
        {
            var isPurchased = false;
            yield return G.Store.StartCoroutine(
                ProcessCheckPurchased(productKey, p => { isPurchased = p; }));
            if (isPurchased)
            {
                resultAction.InvokeIfNotNull(new PaymentResult
                {
                    InAppProductKey = productKey,
                    IsAlreadyPurchased = true,
                    IsSuccess = true,
                    Message = "Already Purchased"
                });
                yield break;
            }
        }

        MolPay.PayResultData payResult = null;
        // Each payment gets a fresh reference id. It goes to MolPay, into the description and into
        // the server log, which is what later restores query.
        var referenceId = MolPay.GenerateReferenceId();
        var customerId = MolPay.GetCustomerId();
        // Amount is PriceUsd as stored, while the tracking below divides it by 100. The server log
        // sends PriceKrw instead.
        yield return G.Store.StartCoroutine(MolPayAndroid.Instance.Pay(new MolPay.PayData
            {
                ReferenceId = referenceId,
                CustomerId = customerId,
                Amount = product.PriceUsd,
                CurrencyCode = "USD",
                Description = product.GetMolpayDescription(referenceId)
            },
            p => { payResult = p; }));

        // payResult Null 检查
        if (payResult == null)
        {
            resultAction.InvokeIfNotNull(new PaymentResult
            {
                InAppProductKey = product.Key,
                IsAlreadyPurchased = false,
                IsSuccess = false,
                Message = "MolPay Not Received"
            });
            yield break;
        }
        // payResult IsSuccess 检查
        if (!payResult.IsSuccess)
        {
            resultAction.InvokeIfNotNull(new PaymentResult
            {
                InAppProductKey = product.Key,
                IsAlreadyPurchased = false,
                IsSuccess = false,
                Message = "MolPay Failed"
            });
            yield break;
        }
        // netResult stays null if ProcessCall never invokes its result callback.
        Net_ST.QueueObj netResult = null;
        yield return G.Store.StartCoroutine(G.Net.ProcessCall(p =>
        {
            // The whole MolPay reply is serialized to JSON for the log, together with referenceId
            // and the store tag "mol".
            Net_ST.I.Call_PayLog(p, product.Key, product.PriceKrw, string.Empty,
                JsonConvert.SerializeObject(payResult), referenceId, "mol");
        }, p => { netResult = p; }));
        // netResult Null 检查
        if (netResult == null)
        {
            resultAction.InvokeIfNotNull(new PaymentResult
            {
                InAppProductKey = product.Key,
                IsAlreadyPurchased = false,
                IsSuccess = false,
                Message = "Server Not Received"
            });
            yield break;
        }
        // netResult ErrorCheck
        if (netResult.IsError != Net_ST.QueueObj.ERR_TYPE.NONE)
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

        // Tracking is sent only after the server accepted the log, and only for the two Beltenex
        // publisher types. AppsFlyer also needs IsAppsFlyerEnabled.
        if (G.BuildSettings.PublisherType == PublisherType.Beltenex ||
            G.BuildSettings.PublisherType == PublisherType.Beltenexmolpay)
        {
            if (G.BuildSettings.IsAppsFlyerEnabled)
            {
                var param2 = new Dictionary<string, string>();
                param2.Add("login_id", Net_ST.I.m_LoginId);
                param2.Add("store", "mol");
                param2.Add("sku", product.PlatformSku);
                param2.Add("transaction_id", payResult.PaymentId);
                param2.Add("af_currency", "USD");
                // Revenue is PriceUsd / 100 as text; for example, 499 becomes "4.99".
                param2.Add("af_revenue", (product.PriceUsd / 100f).ToString());
                param2.Add("af_quantity", "1");
                AppsFlyer.trackRichEvent("af_purchase", param2);
            }
            var param = new Dictionary<string, object>();
            param.Add("login_id", Net_ST.I.m_LoginId);
            param.Add("store", "mol");
            param.Add("sku", product.PlatformSku);
            param.Add("transaction_id", payResult.PaymentId);
            Facebook.Unity.FB.LogPurchase(product.PriceUsd / 100f, "usd", param);
        }

        // Reaching this point means payResult.IsSuccess was true, so the success carries MolPay's
        // ResultInfo as its message.
        resultAction.InvokeIfNotNull(new PaymentResult
        {
            InAppProductKey = product.Key,
            IsAlreadyPurchased = false,
            IsSuccess = payResult.IsSuccess,
            Message = payResult.ResultInfo
        });
    }

    /// <summary>
    /// Pays without a product: MolPay gets a currency name and rate, and the VirtualCurrencyAmount
    /// in its reply is what gets logged and reported.
    /// </summary>
    public void BuyMolPinPay(float currencyRate = 100, string currencyName = "Star", System.Action<MolPay.MolPinPayResult> resultAction = null)
    {
        G.Store.StartCoroutine(ProcessBuyMolPinPay(currencyRate, currencyName, resultAction));
    }

    private IEnumerator ProcessBuyMolPinPay(float currencyRate, string currencyName, System.Action<MolPay.MolPinPayResult> resultAction = null)
    {
        MolPay.PayResultData payResult = null;
        var referenceId = MolPay.GenerateReferenceId();
        var customerId = MolPay.GetCustomerId();
        yield return G.Store.StartCoroutine(MolPayAndroid.Instance.PayWithOutAmount(new MolPay.PayWithOutAmountData
            {
                ReferenceId = referenceId,
                CustomerId = customerId,
                VirtualCurrencyName = currencyName,
                VirtualCurrencyRate = currencyRate,
                Description = $"{currencyName} ({referenceId})"
            },
            p => { payResult = p; }));

        // payResult Null 检查
        if (payResult == null)
        {
            resultAction.InvokeIfNotNull(new MolPay.MolPinPayResult
            {
                IsSuccess = false,
                VirtualCurrencyAmount = 0,
                Message = "MolPinPay Not Received"
            });
            yield break;
        }
        // payResult IsSuccess 检查
        if (!payResult.IsSuccess)
        {
            resultAction.InvokeIfNotNull(new MolPay.MolPinPayResult
            {
                IsSuccess = false,
                VirtualCurrencyAmount = 0,
                Message = "MolPinPay Failed"
            });
            yield break;
        }
        Net_ST.QueueObj netResult = null;
        yield return G.Store.StartCoroutine(G.Net.ProcessCall(p =>
        {
            // The logged price is VirtualCurrencyAmount × 1000 / currencyRate, truncated to int.
            // At the default rate of 100, an amount of 50 logs 500.
            Net_ST.I.Call_PayLog(p, "MolPinPayItem", (int)(payResult.VirtualCurrencyAmount * (1000f / currencyRate)),
                string.Empty,
                JsonConvert.SerializeObject(payResult), referenceId, "mol");
        }, p => { netResult = p; }));

        // netResult Null 检查
        if (netResult == null)
        {
            resultAction.InvokeIfNotNull(new MolPay.MolPinPayResult
            {
                IsSuccess = false,
                VirtualCurrencyAmount = 0,
                Message = "Server Not Received"
            });
            yield break;
        }
        // netResult ErrorCheck
        if (netResult.IsError != Net_ST.QueueObj.ERR_TYPE.NONE)
        {
            resultAction.InvokeIfNotNull(new MolPay.MolPinPayResult
            {
                IsSuccess = false,
                VirtualCurrencyAmount = 0,
                Message = "Server Failed"
            });
            yield break;
        }

        if (G.BuildSettings.PublisherType == PublisherType.Beltenex ||
            G.BuildSettings.PublisherType == PublisherType.Beltenexmolpay)
        {
            if (G.BuildSettings.IsAppsFlyerEnabled)
            {
                var param2 = new Dictionary<string, string>();
                param2.Add("login_id", Net_ST.I.m_LoginId);
                param2.Add("store", "mol");
                param2.Add("sku", "MolPinPayItem");
                param2.Add("transaction_id", payResult.PaymentId);
                param2.Add("af_currency", "USD");
                // Revenue is amount / rate, so 50 at rate 100 gives 0.5.
                param2.Add("af_revenue", (payResult.VirtualCurrencyAmount / currencyRate).ToString());
                param2.Add("af_quantity", "1");
                AppsFlyer.trackRichEvent("af_purchase", param2);
            }
            var param = new Dictionary<string, object>();
            param.Add("login_id", Net_ST.I.m_LoginId);
            param.Add("store", "mol");
            param.Add("sku", "MolPinPayItem");
            param.Add("transaction_id", payResult.PaymentId);
            Facebook.Unity.FB.LogPurchase(payResult.VirtualCurrencyAmount / currencyRate, "usd", param);
        }

        // Every failure above reports an amount of 0; only this call passes on MolPay's amount.
        resultAction.InvokeIfNotNull(new MolPay.MolPinPayResult
        {
            IsSuccess = payResult.IsSuccess,
            VirtualCurrencyAmount = payResult.VirtualCurrencyAmount,
            Message = payResult.ResultInfo
        });
    }

    public void Restore(System.Action<StoreRestoreResult> resultAction = null, System.Action<RestoreProductParam> restoreAction = null)
    {
        G.Store.StartCoroutine(ProcessRestore(resultAction, restoreAction));
    }

    private IEnumerator ProcessRestore(System.Action<StoreRestoreResult> resultAction = null,
        System.Action<RestoreProductParam> restoreAction = null)
    {
        // Asks for the payments of every non-consumable key at once, joined with "|"; keys A and B
        // give "A|B".
        var productKeys = string.Join("|",
            G.GameSettings.InAppProducts.Where(p1 => p1.Type == ProductBuyType.NonConsumable)
                .Select(p1 => p1.Key)
                .ToArray());

        Net_ST.QueueObj netResult = null;
        yield return G.Store.StartCoroutine(G.Net.ProcessCall(
            p =>
            {
                Net_ST.I.Call_PayLog_Find(p, productKeys);
            }, p => { netResult = p; }));
        // netResult Null 검사
        if (netResult == null)
        {
            resultAction.InvokeIfNotNull(new StoreRestoreResult
            {
                IsSuccess = false
            });
            yield break;
        }

        // Only a PAY_LOG_FIND reply is parsed. IsSuccess true then means the reply was read, not
        // that any product was restored.
        if (netResult.m_netType == MSG_TYPE.PAY_LOG_FIND)
        {
            yield return G.Store.StartCoroutine(ProcessParseRestoreResult(netResult.m_msg_receive, restoreAction));
            resultAction.InvokeIfNotNull(new StoreRestoreResult
            {
                IsSuccess = true
            });
        }
        else
        {
            resultAction.InvokeIfNotNull(new StoreRestoreResult
            {
                IsSuccess = false
            });
        }
    }

    /// <summary>
    /// Each token is "productKey:referenceId" and must contain a colon, because the part after it
    /// is read. keySet queries a product again only after a failure. For tokens A:r1 then A:r2: if
    /// r1 is confirmed, r2 is skipped; if r1 has failed by the time r2 is read, A was removed and
    /// r2 is queried.
    /// </summary>
    private IEnumerator ProcessParseRestoreResult(MSG_paser parser, System.Action<RestoreProductParam> restoreAction)
    {

        var keySet = new HashSet<string>();

        // Parsing stops at the first null or empty token.
        var token = parser.NextToken();
        while (!string.IsNullOrEmpty(token))
        {
            var splitStr = token.Split(':');
            var productKey = splitStr[0];
            var referenceId = splitStr[1];

            // 초회 처리시에만 다음 로직 진행
            if (keySet.Add(productKey))
            {
                yield return G.Store.StartCoroutine(ProcessRestoreItem(productKey, referenceId,
                    p =>
                    {
                        if (p.IsSuccess)
                        {
                            restoreAction.InvokeIfNotNull(p);
                        }
                        else
                        {
                            keySet.Remove(productKey);
                        }
                    }));
            }
            // 토큰 갱신
            token = parser.NextToken();
        }
    }

    /// <summary>
    /// Queries MolPay about one reference id and reports the reply under the game product key.
    /// </summary>
    private IEnumerator ProcessRestoreItem(string productKey, string referenceId,
        System.Action<RestoreProductParam> restoreAction)
    {
        yield return G.Store.StartCoroutine(MolPayAndroid.Instance.PaymentQuery(new MolPay.PaymentQueryData
            {
                ReferenceId = referenceId
            },
            p =>
            {
                if (restoreAction != null)
                {
                    restoreAction(new RestoreProductParam
                    {
                        InAppProductKey = productKey,
                        IsSuccess = p.IsSuccess,
                        Message = p.ResultInfo
                    });
                }
            }));
    }

    /// <summary>
    /// Runs the same server lookup as restore, for one key. completeAction gets false when the
    /// reply is missing or of another type, and true at most once for a confirmed payment. It is
    /// not called when no payment is confirmed.
    /// </summary>
    public IEnumerator ProcessCheckPurchased(string productKey, System.Action<bool> completeAction = null)
    {
        Net_ST.QueueObj netResult = null;
        yield return G.Store.StartCoroutine(G.Net.ProcessCall(
            p =>
            {
                Net_ST.I.Call_PayLog_Find(p, productKey);
            }, p => { netResult = p; }));
        // netResult Null 검사
        if (netResult == null)
        {
            completeAction.InvokeIfNotNull(false);
            yield break;
        }

        if (netResult.m_netType == MSG_TYPE.PAY_LOG_FIND)
        {
            yield return G.Store.StartCoroutine(ProcessParseRestoreResult(netResult.m_msg_receive,
                p => { completeAction.InvokeIfNotNull(p.IsSuccess); }));
        }
        else
        {
            completeAction.InvokeIfNotNull(false);
        }
    }

    /// <summary>
    /// Formats PriceUsd / 100 with two decimals; 499 gives "$ 4.99".
    /// </summary>
    public string GetLocalizedPrice(string productKey)
    {
        var product = G.GameSettings.InAppProductTable[productKey];
        return $"$ {product.PriceUsd / 100f:F2}";
    }
}
