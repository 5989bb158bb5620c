/*
 * Runs the lightweight shop popup. It builds item rows from the server price table, and package
 * rows from a package list fetched the first time the second tab is switched on. It also handles
 * purchases, restores, rewarded video and currency-spend events. Server replies arrive through
 * Event, which rebuilds rows and puts the popup back into READY_TOUCH; row rebuilds and image
 * loads only set m_tableRepaint, and Update repositions the table once on the next frame. An item
 * purchase runs ShopDetail (remember the row, ask yes or no), then CallBack sends the buy request,
 * then Event INVEN_BUY plays the fly effect toward the point stored by Link_Label. Close starts
 * the closing tween, and Closed destroys the popup once the shadow has faded, also removing the
 * event listener added in Start.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


public class ScriptPopupShopLite : MonoBehaviour, MonoBehaviour_Event {
    public enum UI_STATE {
        CREATED,        //창이 생성된 상태
        READY_TOUCH,    //터치를 받을수 있는상태
        CLOSE_ANI,      //창이 닫히고 있는 상태
        CLOSED //창이 닫힌상태
    };
    /// <summary>
    /// Only READY_TOUCH lets Close, ShopDetail and ShopDetail_Pakage act; Start moves straight to
    /// it, and each handled server reply in Event sets it again.
    /// </summary>
    public UI_STATE m_UI_SATATE;

    public GameObject m_sprite_shadow;
    public GameObject m_shop_0_item_panel;
    public GameObject m_shop_0_item_table;
    public GameObject m_RowBase_item, m_RowBase_event;
    public GameObject m_ShopDetail;

    public GameObject m_ShopDetail_Pakage;

    public GameObject m_Restore_button;

    public UILabel    m_Label_Gem;

    /// <summary>
    /// World position the purchase fly effect travels to; only Link_Label sets it, so it stays at
    /// the zero vector until that is called.
    /// </summary>
    private Vector3   m_Fly_item_target;
    /// <summary>
    /// Row chosen in ShopDetail; CallBack and the INVEN_BUY reply both look it up in m_dic_Items,
    /// so it must still be a live row key when they run.
    /// </summary>
    private GameObject m_Buy_Target;

    /// <summary>
    /// Set by any row rebuild or image load and consumed by Update, so the table is repositioned
    /// once per batch of changes.
    /// </summary>
    private bool      m_tableRepaint;

    /// <summary>
    /// Maps each item row created by SetLayout to its price record, whose uid is used for the buy
    /// request and the fly effect.
    /// </summary>
    Dictionary<GameObject, JsonData> m_dic_Items    = new Dictionary<GameObject, JsonData>();
    /// <summary>
    /// Maps each package row created by SetLayout_pakage to its package record, which is handed on
    /// to the detail popup.
    /// </summary>
    Dictionary<GameObject, JsonData> m_dic_Package  = new Dictionary<GameObject, JsonData>();

    /// <summary>
    /// Stays null until the second tab is first switched on; ToggleChange then creates it and
    /// requests the package list, so the request is sent once per popup.
    /// </summary>
    public Dictionary<String, JsonData> DIC_JSON_PAKAGE_DB;

    public Transform grid;
    public UILabel[] prices;
    public UILabel[] starCount;
    public Transform itemListParent;
    /// <summary>
    /// The clicked row's position among itemListParent's children picks the product and gem amount;
    /// for example, the second child gives index 1, arm_item_22000, and 2600 gems added on success.
    /// </summary>
    public void OnItemClick(GameObject sender)
    {
        var index = -1;
        for (var i = 0; i < itemListParent.childCount; i++)
        {
            var child = itemListParent.GetChild(i).gameObject;
            if (child == sender)
            {
                index = i;
                break;
            }
        }
        var productID = string.Empty;
        var amount = 0;
        switch (index)
        {
            case 0:
                productID = "arm_item_11000";
                amount = 1200;
                break;
            case 1:
                productID = "arm_item_22000";
                amount = 2600;
                break;
            case 2:
                productID = "arm_item_5500";
                amount = 550;
                break;
            case 3:
                productID = "arm_item_1100";
                amount = 100;
                break;
            default:
                break;
        }
      
         // Gems are credited and all data saved locally only when the result reports success;
         // either way a result popup is placed under the object tagged PopupParent.
         G.Store.BuyItem(productID, transform, result =>
         {
             if (result.IsSuccess)
             {
            Net_ST.I.INVEN_GEM += amount;
            Singleton<DataManager>.Instance.SaveAllData();

            GameObject temp =  STM.I.PopupOk(this, GameObject.FindGameObjectWithTag("PopupParent").transform, "알림", STM.I.Trans("별") + " " + amount.ToString(), null, null);
             // Depth 100000 puts this popup's panel above panels drawn at lower depths.
             temp.GetComponent<UIPanel>().depth = 100000;
            }
             else
             {
            GameObject temp =  STM.I.PopupOk(this, GameObject.FindGameObjectWithTag("PopupParent").transform, "알림", "실패", null, null);

             temp.GetComponent<UIPanel>().depth = 100000;
         }
     });
    }

    /// <summary>
    /// The listener registered here is removed in Closed through UnregisterListenerAll.
    /// </summary>
    void Start()
    {
        G.EventSystem.RegisterListener<OnSpendTapjoyCurrency>(OnSpendTapjoyCurrency);

        m_UI_SATATE                             = UI_STATE.CREATED;
        
        // Both templates are hidden; SetLayout and SetLayout_pakage clone them and activate only
        // the clones.
        m_RowBase_item.SetActive(false);
        m_RowBase_event.SetActive(false);

        m_UI_SATATE = UI_STATE.READY_TOUCH;
        // Requests inventory state and the current inventory; in Event, the INVEN_DB reply reports
        // errors and the INVEN_NOW reply builds the item rows.
        LoadInven();
    }

    /// <summary>
    /// Yes/no popups opened by ShopDetail answer here; the buy request sends the chosen row's uid
    /// followed by ":1".
    /// </summary>
    public void CallBack(string _type)
    {
        Debug.Log("CallBack: "+ _type);
        switch(_type)
        {
            case "ok_아이템구입":
               Net_ST.I.Call_InvenBuy(this, m_dic_Items[m_Buy_Target]["uid"] + ":1");
                break;
        }
    }

    void Update ()
    {
        // Repositions the table and resets the scroll view on the frame after rows or textures
        // changed, instead of once per row.
        if(m_tableRepaint)
        {
            m_tableRepaint = false;
            //테이블 재정렬
            m_shop_0_item_table.GetComponent<UITable>().Reposition();
            //패널 초기화
            m_shop_0_item_panel.GetComponent<UIScrollView>().ResetPosition();
        }

        switch(m_UI_SATATE)
        {
            // Waits until the shadow's fade tween is no longer active and enabled before accepting
            // touches.
            case UI_STATE.CREATED:
                if(m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false)
                {
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                }
                break;
            case UI_STATE.READY_TOUCH:
                break;
        }

        // The gem label is rewritten every frame, so any change to INVEN_GEM shows without extra
        // calls.
        m_Label_Gem.text = Net_ST.I.INVEN_GEM.ToString();

        //퐆업 요청 처리
        if(m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
        {
            // The back press closes only while touch is ready, so it cannot re-trigger during the
            // closing tween.
            Close();
        }
    }

    /// <summary>
    /// Handles server replies by message type; every handled case returns the popup to READY_TOUCH,
    /// and unhandled types go to STM.I.Default_Event.
    /// </summary>
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        switch (_msg_type)
        {
            case MSG_TYPE.PAKAGE_DB:        //이벤트 정보 가져왓다.
                switch(_msg.NextToken())
                {
                    case "db":
                        // The reply's next token is a JSON array; each entry is stored under its
                        // pid, and a repeated pid makes Dictionary.Add throw.
                        JsonData json      = JsonMapper.ToObject(_msg.NextToken());
                        DIC_JSON_PAKAGE_DB.Clear();
                        for(int i = 0; i < json.Count; i++)
                        {
                            DIC_JSON_PAKAGE_DB.Add(((string)json[i]["pid"]), json[i]);
                        }
                        SetLayout_pakage();
                        break;
                    default:
                        // Any first token other than db is treated as a failed fetch.
                        STM.I.PopupOk(this, transform, "패키지상품 정보 오류", "패키지 정보 수신을 \r\n 실패했습니다.", "CallBack", "ok_패키지실패");
                        break;
                }
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
            case MSG_TYPE.PAKAGE_BUY:
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
            case MSG_TYPE.INVEN_DB:
                // Only an ok token counts as success; this reply builds no rows.
                if(_msg.NextToken() != "ok")
                {
                    STM.I.PopupOk(this, transform, "인벤 정보 오류", "인벤토리 정보 수신을 \r\n 실패했습니다.", "CallBack", "ok_인벤실패");
                }
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
            case MSG_TYPE.INVEN_NOW:
                // The current-inventory reply triggers the item row rebuild.
                SetLayout();
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
            case MSG_TYPE.INVEN_BUY:
                {
                    var buyResult = _msg.NextToken();
                    switch (buyResult)
                    {
                        case "ok":
                            // The fly effect reads the target row's position and uid before
                            // SetLayout destroys that row and clears m_dic_Items.
                            STM.I.FlyItem(this, m_Buy_Target.transform.position, m_Fly_item_target, m_dic_Items[m_Buy_Target]["uid"].ToString(), null);
                            SetLayout();
                            break;
                        default:
                            // The failure token itself is shown inside the message.
                            STM.I.PopupOk(this, transform, "아이템 구입 실패", (buyResult + "로 아이템 구입을 \r\n 실패했습니다."), "CallBack", "ok_구입실패");
                            break;
                    }
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                }
                break;
            default:
                STM.I.Default_Event(this, transform, _msg_type, _msg);
                break;
        }
    }
    public void ToggleChange(GameObject _go)
    {
        // Acts only when Tab 2 turns on while the package map is still null, so later toggles
        // reuse the fetched list.
        if (_go.name == "Tab 2" && DIC_JSON_PAKAGE_DB == null && _go.GetComponent<UIToggle>().value == true)
        {
            DIC_JSON_PAKAGE_DB = new Dictionary<string, JsonData>();
            Net_ST.I.Call_PakageDB(this);
        }
    }
    void LoadInven()
    {
        Net_ST.I.Call_InvenDB(this);
        Net_ST.I.Call_InvenNow(this);
    }
    /// <summary>
    /// Destroys every old item row, then builds one row per price record that has an item table row
    /// and a positive price in its chosen currency.
    /// </summary>
    public void SetLayout() { 
        m_tableRepaint = true;
        foreach(GameObject temp_go in m_dic_Items.Keys)
        {
            temp_go.SetActive(false);
            // Destroy takes effect at the end of the frame, so deactivating first removes the row
            // from view at once.
            Destroy(temp_go);
        }
        m_dic_Items.Clear();

        foreach (int id in Net_ST.I.DIC_JSON_PRICE_DB.Keys)
        {
            JsonData price  = Net_ST.I.DIC_JSON_PRICE_DB[id];
            int row_id      = STM.I.Table_FindRow("item", 0, id.ToString());
            // Gem wins over gold, and gold over heart: buy_gem 0 and buy_gold 300 give priceType 0
            // and priceValue 300, and with both zero the heart price is used.
            int priceType   = (int)price["buy_gem"] > 0 ? 1 : (int)price["buy_gold"] > 0 ? 0 : 2;   //보석, 코인, 하트 가격
            int priceValue  = (int)price[priceType == 1 ? "buy_gem" : priceType == 0 ? "buy_gold" : "buy_heart"];
            // Rows missing from the item table, or priced at zero or less, are skipped.
            if (row_id == -1 || priceValue <= 0)
            {
                continue;
            }

            GameObject temp_row                             = Instantiate(m_RowBase_item) as GameObject;
            // Parent and scale come from the table so the clone lays out with the other rows.
            temp_row.transform.parent                       = m_shop_0_item_table.transform;
            temp_row.transform.localScale                   = m_shop_0_item_table.transform.localScale;
            temp_row.name                                   = "Item_" + STM.I.Table_Text("item", 4, row_id);
            temp_row.transform.Find("Sprite_아이콘").GetComponent<UISprite>().atlas                          = Resources.Load("NguiAtlas/" + STM.I.Table_Text("item", 2, row_id), typeof(UIAtlas)) as UIAtlas;
            temp_row.transform.Find("Sprite_아이콘").GetComponent<UISprite>().spriteName                     = STM.I.Table_Text("item", 3, row_id);
            temp_row.transform.Find("Sprite_정보백판").Find("Label_아이템이름").GetComponent<UILabel>().text   = STM.I.Table_Text("item", 4, row_id);
            // priceType doubles as the item table row whose column 3 names the currency icon.
            temp_row.transform.Find("Sprite_금액백판").Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = STM.I.Table_Text("item", 3, priceType);
            temp_row.transform.Find("Sprite_금액백판").Find("Label_금액").GetComponent<UILabel>().text          = priceValue.ToString();

            m_dic_Items.Add(temp_row, price);
            temp_row.SetActive(true);
        }
    }
    /// <summary>
    /// Same rebuild as SetLayout but for package rows; prices are taken in gem, gold, heart order,
    /// and entries with no positive price are skipped.
    /// </summary>
    public void SetLayout_pakage()
    {
        m_tableRepaint = true;
        foreach(GameObject temp_go in m_dic_Package.Keys)
        {
            temp_go.SetActive(false);
            Destroy(temp_go);
        }
        m_dic_Package.Clear();

        // Any exception, such as a missing field or a date that does not match the format, is
        // logged and ends the loop, leaving rows already built in place.
        try
        {
            foreach (string pid in DIC_JSON_PAKAGE_DB.Keys)
            {
                int priceType    = 0;
                int priceValue   = 0;
                if ((int)DIC_JSON_PAKAGE_DB[pid]["buy_gem"] > 0)      //보석 가격
                {
                    priceValue   = (int)DIC_JSON_PAKAGE_DB[pid]["buy_gem"];
                    priceType    = 1;
                }
                else if ((int)DIC_JSON_PAKAGE_DB[pid]["buy_gold"] > 0) //코인 가격
                {
                    priceValue   = (int)DIC_JSON_PAKAGE_DB[pid]["buy_gold"];
                    priceType    = 0;
                }
                else if ((int)DIC_JSON_PAKAGE_DB[pid]["buy_heart"] > 0) //하트 가격
                {
                    priceValue   = (int)DIC_JSON_PAKAGE_DB[pid]["buy_heart"];
                    priceType    = 2;
                }
                else
                {
                    continue;
                }
                
                GameObject temp_row                             = Instantiate(m_RowBase_event) as GameObject;
                temp_row.transform.parent                       = m_shop_0_item_table.transform;
                temp_row.transform.localScale                   = m_shop_0_item_table.transform.localScale;
                temp_row.name                                   = "Item_" + pid;
                //보이기
                DateTime limiteEnd                              = DateTime.ParseExact((string)DIC_JSON_PAKAGE_DB[pid]["date_limite"], "yyyy-MM-dd[HH]",System.Globalization.CultureInfo.InvariantCulture,DateTimeStyles.None);
                
                temp_row.transform.Find("Sprite_정보백판").Find("Label_상품이름").GetComponent<UILabel>().text      = (string)DIC_JSON_PAKAGE_DB[pid]["name"]; ;//백판 이름
                temp_row.transform.Find("Sprite_정보백판").Find("Label_마감날짜").GetComponent<UILabel>().text      = limiteEnd.ToString("MM월 dd일 ") + "까지\r\n한정 판매 !!"; ;//한정기간
                temp_row.transform.Find("Sprite_할인률").Find("Label_퍼센트").GetComponent<UILabel>().text          = ((int)DIC_JSON_PAKAGE_DB[pid]["cost_per"]).ToString() + "%";//할인%

                temp_row.transform.Find("Sprite_정보백판").Find("Label_상품이름").GetComponent<UILabel>().text      = (string)DIC_JSON_PAKAGE_DB[pid]["name"];    //패키지이름
                temp_row.transform.Find("Sprite_금액백판").Find("Sprite_아이콘").GetComponent<UISprite>().spriteName   = STM.I.Table_Text("item", 3, priceType);    //보석이미지 이름
                temp_row.transform.Find("Sprite_금액백판").Find("Label_금액").GetComponent<UILabel>().text          = priceValue.ToString();                              //보석 가격
                
                //이벤트 이미지로드
                StartCoroutine(TextureLoad(temp_row.GetComponent<UITexture>(), (string)DIC_JSON_PAKAGE_DB[pid]["img_url"]));

                m_dic_Package.Add(temp_row, DIC_JSON_PAKAGE_DB[pid]);
                temp_row.SetActive(true);
            }
        }
        catch(Exception e)
        {
            Debug.LogError("SetLayout 에러:" + e.Message);
        }
    }

    /// <summary>
    /// Stores the world position of the given object as the fly effect destination.
    /// </summary>
    public void Link_Label(GameObject _target)
    {
        m_Fly_item_target       = _target.gameObject.transform.position;
    }
    /// <summary>
    /// Ignored unless touch is ready; otherwise it remembers the row and asks for confirmation,
    /// which comes back through CallBack.
    /// </summary>
    public void ShopDetail(GameObject _obj)
    {
        if(m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }
        m_Buy_Target            = _obj;

        STM.I.PopupYesNo(this, transform, "상품 구매", _obj.transform.Find("Sprite_정보백판").Find("Label_아이템이름").GetComponent<UILabel>().text + " 상품을\n구매 하시겠습니까?", "CallBack", "ok_아이템구입");
    }
    //몰페이, 몰핀페이 충전
    public void Shop_Mol_PinPay()
    {
        // Runs only for the matching publisher type; other builds return at once.
        if (G.BuildSettings.PublisherType != PublisherType.Beltenexmolpay)
        {
            return;
        }

        var store = G.Store.GetMolPayStore();
        // On success the returned currency amount is added and saved; the popup shows that amount
        // or a failure text.
        store.BuyMolPinPay(100f, "Star", result =>
        {
            if (result.IsSuccess)
            {
                Net_ST.I.INVEN_GEM += result.VirtualCurrencyAmount;
                Singleton<DataManager>.Instance.SaveAllData();
            }

            STM.I.PopupOk(this, transform, "별 구매", (result.IsSuccess ? result.VirtualCurrencyAmount.ToString() : "실패"), null, null);
        });
    }
    public void ShopDetail_Cash_Remove_AD()
    {
        // No result callback is passed, so nothing is shown after this purchase.
        G.Store.BuyItem("InAppProductNonConsumableTest", transform, null);
    }
    //캐쉬 결제
    public void ShopDetail_Cash_Buy_Gem_0()
    {
        G.Store.BuyItem("InAppProductConsumableTest", transform, result =>
        {
            STM.I.PopupOk(this, transform, "별 구매", (result.IsSuccess ? "성공" : "실패"), null, null);
        });
    }

    /// <summary>
    /// The first callback reports the restore as a whole and the second runs once per product
    /// result, each opening its own popup.
    /// </summary>
    public void Cash_RESTORE()
    {
        G.Store.Restore(restoreResult =>
        {
            STM.I.PopupOk(this, transform, "결제 복구", (restoreResult.IsSuccess ? "성공" : "실패"), null, null);
        },
        restoreProductResult =>
        {
            STM.I.PopupOk(this, transform, restoreProductResult.InAppProductKey + " 결제 복구", (restoreProductResult.IsSuccess ? "성공" : "실패"), null, null);
        });
    }

    //패키지 상품
    public void ShopDetail_Pakage(GameObject _obj)
    {
        // Needs touch to be ready and the price table to be loaded; _obj must be a package row key
        // in m_dic_Package.
        if(m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }
        if(Net_ST.I.DIC_JSON_PRICE_DB == null)
        {
            return;
        }
        GameObject _go = Instantiate(m_ShopDetail_Pakage) as GameObject;
        _go.SetActive(true);
        _go.transform.parent        = transform;
        _go.transform.localScale              = transform.localScale;
        // The detail popup receives this popup's object, the row's package record and the full
        // price table.
        _go.GetComponent<ScriptPopupShopDetail>().InvenDetail_Init(gameObject, m_dic_Package[_obj], Net_ST.I.DIC_JSON_PRICE_DB);
    }
    /// <summary>
    /// Wraps ImageLoad so callers can start or wait on it as one coroutine.
    /// </summary>
    public IEnumerator TextureLoad(UITexture target, string url)
    {
        yield return StartCoroutine(ImageLoad(target, url));
    }

    /// <summary>
    /// Uses the shared image cache keyed by URL when it can; otherwise it downloads, and on a
    /// download error leaves the texture and cache unchanged. A null URL does nothing.
    /// </summary>
    IEnumerator ImageLoad(UITexture texture, string url)
    {
        if (url != null)
        {
            if (Net_ST.I.eventImage.ContainsKey(url))
            {
                texture.mainTexture = Net_ST.I.eventImage[url];
                m_tableRepaint = true;
                yield break;
            }
            using (WWW www = new WWW(url))
            {
                // Yields on the request until it completes.
                while (!www.isDone)
                {
                    yield return www;
                }

                if (www.error != null)
                {
                    yield break;
                }
                Texture2D tex = www.texture;
                texture.mainTexture = tex;
                m_tableRepaint = true;
                // Caches the texture so later rows with the same URL skip the download.
                Net_ST.I.eventImage[url] = tex;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// The loading popup is destroyed in the callback whatever the result; on success 15 gems are
    /// added through the server and the money total is refreshed.
    /// </summary>
    public void Show_VideoAd()
    {
        var loadingPopup = STM.I.PopupLoading(transform);

        Debug.Log("OnRewardVideoAdButtonClicked");
        StartCoroutine(G.Ads.RewardAd.ProcessShow(result =>
        {
            STM.I.PopupOk(this, transform, "광고 보상", result.GetAdResultMessage(15), null, null);
            if (result.IsSuccess)
            {
                Net_ST.I.Call_PrivateValAdd(this, "gem", 15);
                Net_ST.I.Call_InvenMoney(this);
            }

            Destroy(loadingPopup);
        }, "동영상 광고 - 상점"));
    }
    public void Show_Tapjoy()
    {
        Debug.Log("탭조이 오퍼월 호출");
        StartCoroutine(G.TapjoyManager.ProcessShowPlacement(transform));
    }
    public void Show_Restore()
    {
        Cash_RESTORE();
    }

    /// <summary>
    /// Shows a loading popup, waits through WaitForUnscaledSeconds(2f), then removes it.
    /// </summary>
    public IEnumerator ProcessShowLoading(Transform _parent)
    {
        var temp = STM.I.PopupLoading(_parent);

        yield return new WaitForUnscaledSeconds(2f);

        Destroy(temp);
    }

    /// <summary>
    /// Adds the event's Balance as gems through the server, refreshes money and shows the balance
    /// in a popup.
    /// </summary>
    void OnSpendTapjoyCurrency(OnSpendTapjoyCurrency e)
    {
        var title = "탭조이 차감";
        var text = string.Format("{0}Jewel", e.Balance);

        Net_ST.I.Call_PrivateValAdd(this, "gem", e.Balance);
        Net_ST.I.Call_InvenMoney(this);

        Debug.Log(title + " :: " + text);
        STM.I.PopupOk(this, transform, title, text, null, null);
    }

    /// <summary>
    /// Acts only from READY_TOUCH; switching to CLOSE_ANI blocks further input while the tween
    /// plays forward.
    /// </summary>
    public void Close()
    {
        if( m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }
        m_UI_SATATE             = UI_STATE.CLOSE_ANI;
        GetComponent<UIPlayTween>().Play(true);

        Debug.Log("상점라이트 닫기 요청");
    }
    /// <summary>
    /// Does nothing until the shadow alpha is below 0.1, so early calls leave the popup alive;
    /// after that it removes listeners and destroys the object.
    /// </summary>
    public void Closed()
    {
        if(m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            G.EventSystem.UnregisterListenerAll(this);
            m_UI_SATATE         = UI_STATE.CLOSED;
            Destroy(gameObject);
        }
    }
}
