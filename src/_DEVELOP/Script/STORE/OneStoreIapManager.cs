/*
 * Drives the OneStore Java RequestAdapter through AndroidJavaObject calls. The adapter is created
 * with this object's name. The public string methods PaymentResponse, PaymentError,
 * CommandResponse and CommandError take the JSON replies and error messages. Between a request and
 * its reply, state lives in callback fields: one pending purchase callback and one pair of history
 * callbacks, each cleared after use. A purchase replays a locally saved reply if there is one;
 * otherwise it checks purchase history and then asks for payment. A successful reply is saved,
 * logged with the server and reported, and prices from the product-info reply are cached by game
 * key.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class OneStoreIapManager : SingletonPattern<OneStoreIapManager>, IStoreManager
{
    private AndroidJavaClass unityPlayerClass;
    private AndroidJavaObject currentActivity;
    /// <summary>
    /// Stays null when Awake finds no current activity, and BuyItem then fails at once.
    /// </summary>
    private AndroidJavaObject iapRequestAdapter;
    bool _isInitialized = false;

    /// <summary>
    /// Prefix for locally saved payment replies; the SKU is appended to it.
    /// </summary>
    const string Key_prefs = "verificationOne";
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
    /// Does nothing, because setup happens in Awake.
    /// </summary>
    public void Init()
    {
    }

    /// <summary>
    /// The one pending purchase callback. A new BuyItem replaces it, and each result path calls it
    /// once and then clears it.
    /// </summary>
    System.Action<PaymentResult> _resultAction = null;
    /// <summary>
    /// Restore and ProcessCheckPurchased share these handlers, so a newer request replaces the
    /// handlers of an older one.
    /// </summary>
    System.Action<StoreRestoreResult> _resultRestoreAction;
    System.Action<RestoreProductParam> _restoreAction;

/// <summary>
/// Marks the manager initialized only when a current activity exists. It requests product info
/// right away; until that reply is handled, GetLocalizedPrice shows ₩ 0.
/// </summary>
public void Awake()
    {
        name = "OneStoreIapManager";
        unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        if (currentActivity != null)
        {
            iapRequestAdapter =
                new AndroidJavaObject("com.onestore.iap.unity.RequestAdapter", name, currentActivity, Debug.isDebugBuild);
            _isInitialized = true;
         iapRequestAdapter.Call("requestProductInfo", false, G.BuildSettings.OneStoreAppId);

        }
    }

    private void Destroy()
    {
        iapRequestAdapter.Call("exit");
        if (unityPlayerClass != null)
        {
            unityPlayerClass.Dispose();
        }
        if (currentActivity != null)
        {
            currentActivity.Dispose();
        }
        if (iapRequestAdapter != null)
        {
            iapRequestAdapter.Dispose();
        }
    }

    // 결제요청
    public void BuyItem(string productKey, System.Action<PaymentResult> resultAction = null)
    {
        _resultAction = resultAction;
        if (iapRequestAdapter != null)
        {
            var productStr = productKey;
            // From here productKey holds the store SKU. productStr keeps the game key, because
            // ProcessCheckPurchased converts it itself.
            productKey = G.GameSettings.InAppProductTable[productKey].PlatformSku;
            //로컬에 저장된 정보가 있으면 바로 검증 시작
            var isKeyStr = Net_ST.I.LOADTEXT(Key_prefs + productKey, string.Empty);
            if(isKeyStr.Length > 0) {
                PaymentResponse(isKeyStr);
                return;
            }
            // The history answer arrives later through CommandResponse. An owned product reports
            // already purchased. Anything else goes to requestPayment, including consumables,
            // which the history handler never marks as owned.
            StartCoroutine(ProcessCheckPurchased(productStr,(obj)=>{
                if (obj) {
                    if (_resultAction != null) {
                        _resultAction(new PaymentResult()
                        {
                            IsSuccess = true,
                            IsAlreadyPurchased = true,
                            Message = "Already Purchased"
                        });
                    }
                    _resultAction = null;
                }
                else {
                    // The fourth argument joins the login id with the current tick count, so it
                    // differs on every request.
                    iapRequestAdapter.Call("requestPayment", G.BuildSettings.OneStoreAppId, productKey, string.Empty, Net_ST.I.m_LoginId + "_" + System.DateTime.Now.Ticks, Net_ST.I.m_LoginId);
                }
            }));
        }
        else
        {
            resetPaymentCallBack();
        }
    }

    //결제에 대한 결과값 처리
    public void PaymentResponse(string strParam)
    {
        // Also reached from BuyItem with a saved reply. Unparseable JSON, or a result code other
        // than "0000", ends the purchase as failed; otherwise verification runs as a coroutine.
        var jsonParam = jsonOnstoeErrorControl(strParam);
        // json Null 검사
        if(jsonParam == null) {
            resetPaymentCallBack();
            Debug.LogError(strParam);
            return;
        }

        if (!jsonParam["result"]["code"].Equals("0000"))
        {
            resetPaymentCallBack();
            Debug.LogError(jsonParam["result"]["message"].ToString());
            return;
        }
        StartCoroutine(ProcessVerification(jsonParam, strParam));
    }

    /// <summary>
    /// Handles only the first entry of result.product. Its reply is saved under the prefix and id
    /// before the server log, and Receive_Coroutine waits for the server answer.
    /// </summary>
    private IEnumerator ProcessVerification(JsonData info, string originText)
    {
        var netResult = new Net_ST.QueueObj();
        var result = info["result"];
        var receipt = result["receipt"].ToString();
        var txid = result["txid"].ToString();
        var inappproductkey = string.Empty;
        foreach (JsonData product in result["product"])
        {
            inappproductkey = product["id"].ToString();
            Net_ST.I.SAVETEXT(Key_prefs + inappproductkey, originText);
            // The price is parsed from the reply with int.Parse; the txid is passed as the
            // reference, with the tag "onestore".
            Net_ST.I.Call_PayLog(G.Store, inappproductkey, int.Parse(product["price"].ToString()), receipt, originText, txid, "onestore");
            // 자체 self 경유
            yield return G.Store.StartCoroutine(Net_ST.I.Receive_Coroutine(G.Store, netResult));
            //에러 체크
            if (netResult.IsError != Net_ST.QueueObj.ERR_TYPE.NONE) {
                // On a server error the method stops before the PlayerPrefs delete below.
                resetPaymentCallBack();
                yield break;
            }
            break;
        }
        // Deletes the key made from the prefix and id through Invers_233, only after the server
        // has accepted the log.
        PlayerPrefs.DeleteKey(Net_ST.I.Invers_233(Key_prefs + inappproductkey));
        if (_resultAction != null)
        {
            _resultAction(new PaymentResult()
            {
                IsSuccess = true,
                IsAlreadyPurchased = false,
                InAppProductKey = inappproductkey,
                Message = "Success"
            });
        }
        _resultAction = null;
    }

    public void PaymentError(string message)
    {
        resetPaymentCallBack();
    }

    /// <summary>
    /// Shared failure path: reports "Store Not Available" once, then clears the callback so a later
    /// reply cannot report again.
    /// </summary>
    private void resetPaymentCallBack()
    {
        if (_resultAction != null)
        {
            _resultAction(new PaymentResult()
            {
                IsSuccess = false,
                IsAlreadyPurchased = false,
                Message = "Store Not Available"
            });
        }
        _resultAction = null;
    }

    // 구입이력
    public void Restore(
        System.Action<StoreRestoreResult> resultAction = null,
        System.Action<RestoreProductParam> restoreAction = null)
    {
        // Asks history for the SKU of every table product, consumable or not; the answer comes
        // through CommandResponse.
        var idList = new List<string>();
        foreach (var oneStore in G.GameSettings.InAppProductTable)
        {
            idList.Add(oneStore.Value.PlatformSku);
        }
        _restoreAction = restoreAction;
        _resultRestoreAction = resultAction;
        iapRequestAdapter.Call("requestPurchaseHistory", false, G.BuildSettings.OneStoreAppId, idList.ToArray());
    }

    // 구입확인
    public IEnumerator ProcessCheckPurchased(string productKey, System.Action<bool> completeAction = null)
    {
        // Converts to the SKU, because history entries report their SKU as the id.
        productKey = G.GameSettings.InAppProductTable[productKey].PlatformSku;
        _resultRestoreAction = obj => { if (completeAction != null) { completeAction(false); } completeAction = null; }; // not in the history, or no history: not purchased
        // Runs for each history entry, and only the entry for this SKU answers. Nulling
        // completeAction turns the later _resultRestoreAction into a no-op, so the caller hears
        // only once.
        _restoreAction = obj => {
            if (obj.InAppProductKey.Equals(productKey)) {
                if (completeAction != null) {
                    completeAction(obj.IsSuccess);
                }
                completeAction = null;
            }
        };


        var idList = new List<string>();
        idList.Add(productKey);

        iapRequestAdapter.Call("requestPurchaseHistory", false, G.BuildSettings.OneStoreAppId, idList.ToArray());
        // Ends at once, so waiting on this coroutine does not wait for the answer; only
        // completeAction delivers it.
        yield break;
    }

    // 가격얻기
    public string GetLocalizedPrice(string productKey)
    {
        // Keyed by game product key; a product missing from the product-info reply shows ₩ 0.
        if (localLizePrice.ContainsKey(productKey))
        {
            return $"￦ {localLizePrice[productKey]}";
        }
        return $"￦ 0";
    }

    // 가격초기화
    Dictionary<string, string> localLizePrice = new Dictionary<string, string>();

    //json 체크
    public JsonData jsonOnstoeErrorControl(string strParam)
    {
        // Returns null instead of throwing when the reply is not valid JSON.
        try
        {
            return JsonMapper.ToObject(strParam);
        }
        catch
        {
            return null;
        }
    }

    public void CommandResponse(string strParam)
    {
        // A parse failure or a code other than "0000" fails any pending history request. Otherwise
        // the method name picks the branch.
        var param = jsonOnstoeErrorControl(strParam);
        // json Null 검사
        if(param == null) {
            resetCallBackObj();
            Debug.LogError(strParam);
            return;
        }

        if (!param["result"]["code"].Equals("0000"))
        {
            resetCallBackObj();
            Debug.LogError(param["result"]["message"].ToString());
            return;
        }

        var restoreActionFailCall = false;

        // After either branch, resetCallBackObj clears both history callbacks. It reports failure
        // only when reading the history threw, so after a product-info reply any pending history
        // handlers are dropped without being called.
        switch (param["method"].ToString())
        {
            case "request_product_info":
                localLizePrice.Clear();
                // For each table product, the first reply entry whose id equals its SKU supplies
                // the price. With SKU s1 and reply ids [s2, s1], the second price is used;
                // products absent from the reply get no entry.
                var count = int.Parse(param["result"]["count"].ToString());
                foreach (var oneStoreItem in G.GameSettings.InAppProductTable)
                {
                    for (var i = 0; i < count; i++)
                    {
                        if (param["result"]["product"][i]["id"].ToString().Equals(oneStoreItem.Value.PlatformSku))
                        {
                            localLizePrice.Add(oneStoreItem.Key, param["result"]["product"][i]["price"].ToString());
                            break;
                        }
                    }
                }
                break;
            case "request_purchase_history":
                try
                {
                    var length = int.Parse(param["result"]["count"].ToString());
                    var list = param["result"]["product"];
                    foreach (JsonData v in list)
                    {
                        var buyType = false;
                        // An entry counts as owned only with status PH00 and a nonempty kind other
                        // than "consumable". The key passed on is the entry's SKU, not the game
                        // key.
                        if (v["status"]["code"].ToString().Equals(PurchaseHistoryStatus.PH00.ToString()))
                        {
                            var kind = v["kind"].ToString();
                            if (kind.Length > 0 && !kind.Equals("consumable"))
                            {
                                buyType = true;
                            }
                        }
                        if (_restoreAction != null)
                        {

                            _restoreAction(new RestoreProductParam()
                            {
                                IsSuccess = buyType,
                                Message = v.ToString(),
                                InAppProductKey = v["id"].ToString()
                        });
                        }
                    }

                    // Reports success after all entries; resetCallBackObj(false) then clears the
                    // handlers without a second report.
                    if (_resultRestoreAction != null) {
                        _resultRestoreAction(new StoreRestoreResult()
                        {
                            IsSuccess = true
                        });
                    }
                }
                catch
                {
                    // Any exception while reading the history makes resetCallBackObj report
                    // failure.
                    restoreActionFailCall = true;
                    break;
                }
                break;
        }
        resetCallBackObj(restoreActionFailCall);

    }

    /// <summary>
    /// Fails any pending history request and leaves the purchase callback untouched.
    /// </summary>
    public void CommandError(string message)
    {
        resetCallBackObj();
    }

    /// <summary>
    /// Reports failure by default, and clears both history callbacks either way.
    /// </summary>
    void resetCallBackObj(bool restoreActionFailCall = true)
    {
        if (restoreActionFailCall) {
            if (_resultRestoreAction != null) {
                _resultRestoreAction(new StoreRestoreResult()
                {
                    IsSuccess = false
                });
            }
        }

        _resultRestoreAction = null;
        _restoreAction = null;
    }


}
