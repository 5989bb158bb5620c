/*
 * Builds and runs a shop popup with three scrollable NGUI tables: priced items split into two
 * tables by their item-table category, and limited-time packages in a third. After the opening
 * shadow tween finishes, Update requests inventory data. Server replies arrive through Event,
 * which rebuilds rows with SetLayout or SetLayout_pakage and returns the state to READY_TOUCH.
 * Each built row is mapped to its JSON record, so a click can look up what to buy. Rebuilds and
 * texture loads only raise m_tableRepaint, and the next Update repositions all the tables. Close
 * starts the closing tween, and Closed destroys the popup once the shadow has faded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;
using System.Globalization;

public class ScriptPopupShop : MonoBehaviour, MonoBehaviour_Event
{
    /// <summary>
    /// Gates input: purchase clicks and Close act only in READY_TOUCH, and Close moves to
    /// CLOSE_ANI, so a second close request is ignored.
    /// </summary>
    public enum UI_STATE
    {
        CREATED,        //  생성
        READY_TOUCH,    //  터치가능
        CLOSE_ANI,      //  닫기 연출
        CLOSED,         //  닫힘
    };
    public UI_STATE m_UI_SATATE;
    public GameObject m_sprite_shadow;

    /// <summary>
    /// Each shop index has a scroll panel, a table that lays out rows, and a row template cloned
    /// once per entry. Indexes 0 and 1 hold items, and index 2 holds packages.
    /// </summary>
    public GameObject m_shop_0_item_panel;
    public GameObject m_shop_0_item_table;
    public GameObject m_shop_0_row_item;
    public GameObject m_shop_1_item_panel;
    public GameObject m_shop_1_item_table;
    public GameObject m_shop_1_row_item;
    public GameObject m_shop_2_item_panel;
    public GameObject m_shop_2_item_table;
    public GameObject m_shop_2_row_item;

    public GameObject m_ShopDetail;
    public GameObject m_ShopDetail_Pakage;


    /// <summary>
    /// Maps each cloned item row to its price record from Net_ST.I.DIC_JSON_PRICE_DB. The record's
    /// uid is what a purchase sends. Every SetLayout destroys the rows and clears the map.
    /// </summary>
    private Dictionary<GameObject, JsonData> m_dic_Items = new Dictionary<GameObject, JsonData>();
    /// <summary>
    /// Plays the same role for package rows. SetLayout_pakage fills it and ShopDetail_Pakage reads
    /// it.
    /// </summary>
    private Dictionary<GameObject, JsonData> m_dic_Package = new Dictionary<GameObject, JsonData>();

    /// <summary>
    /// Stays null until the package tab is first switched on. ToggleChange creates it, and its
    /// being non-null then records that the request was already sent. Keyed by each package's pid.
    /// </summary>
    public Dictionary<string, JsonData> DIC_JSON_PAKAGE_DB;

    //===========================================================================
    public GameObject m_Target_gameobject = null;
    //============================================================================
    void Start()
    {
        m_UI_SATATE = UI_STATE.CREATED;
        //  동적으로 생성할 아이템 보관 노드는 그냥 끔
        m_shop_0_row_item.SetActive(false);
        m_shop_1_row_item.SetActive(false);
        m_shop_2_row_item.SetActive(false);
        //
    }
    public void CallBack(string _type)
    {
        Debug.Log("CallBack: " + _type);
        switch (_type)
        {            
            case "ok_아이템구입":
                // Sends a buy for the row remembered by ShopDetail: its uid followed by ":1". The
                // reply comes back as INVEN_BUY in Event.
                Net_ST.I.Call_InvenBuy(this, m_dic_Items[m_Buy_Target]["uid"] + ":1");
                break;
            default:
                break;
        }
    }
    void Update()
    {
        // Layout is deferred to here, so several rebuilds or texture arrivals in one frame cost a
        // single reposition. All three tables are redone because the flag does not record which
        // one changed.
        if (m_tableRepaint)
        {
            m_tableRepaint = false;
            m_shop_0_item_table.GetComponent<UITable>().Reposition();
            m_shop_0_item_panel.GetComponent<UIScrollView>().ResetPosition();
            m_shop_1_item_table.GetComponent<UITable>().Reposition();
            m_shop_1_item_panel.GetComponent<UIScrollView>().ResetPosition();
            m_shop_2_item_table.GetComponent<UITable>().Reposition();
            m_shop_2_item_panel.GetComponent<UIScrollView>().ResetPosition();
        }

        switch (m_UI_SATATE)
        {
            case UI_STATE.CREATED:
                //  생성연출이 끝나면
                if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false)
                {
                    // The opening tween's component is no longer active when it is done. Only then
                    // is input enabled and the inventory requested. The state leaves CREATED here,
                    // so the request is made once.
                    m_UI_SATATE = UI_STATE.READY_TOUCH;

                    LoadInven();
                }
                break;
            case UI_STATE.READY_TOUCH:
                //  Idle상태. 터치만 감시
                break;
            default:
                break;
        }
        // Back 버튼 감시
        if (m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
        {
            // The back button closes the popup only while the state is READY_TOUCH.
            Close();
        }
    }
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        switch (_msg_type)
        {
            case MSG_TYPE.PAKAGE_DB:
                // A package reply starts with a status token. Only "db" carries data, in the next
                // token, as a JSON array indexed by position.
                switch (_msg.NextToken())
                {
                    case "db":
                        string _pakage_json = _msg.NextToken();
                        JsonData result = JsonMapper.ToObject(_pakage_json);
                        // Old entries are dropped before the refill. Add throws if two entries
                        // share a pid, and nothing in this method catches that.
                        DIC_JSON_PAKAGE_DB.Clear();
                        int _size = result.Count;
                        for (int _i = 0; _i < _size; _i++)
                        {
                            DIC_JSON_PAKAGE_DB.Add((string)result[_i]["pid"], result[_i]);
                        }

                        SetLayout_pakage();
                        //  터치 재개
                        m_UI_SATATE = UI_STATE.READY_TOUCH;
                        break;
                    default:
                        STM.I.PopupOk(this, this.transform, "패키지상품 정보 오류", "패키지 정보 수신을 \r\n 실패했습니다.", "CallBack", "ok_패키지실패");
                        break;
                }
                break;
            case MSG_TYPE.PAKAGE_BUY:
                //  메시지만 낭비한 경우가 없을텐데 혹시 몰라 적어 놓음.
                break;
            case MSG_TYPE.INVEN_DB:
                // INVEN_DB only reports failure here. Rows are drawn on the INVEN_NOW reply, which
                // LoadInven requests right after.
                if (_msg.NextToken() != "ok")
                    STM.I.PopupOk(this, this.transform, "인벤 정보 오류", "인벤토리 정보 수신을 \r\n 실패했습니다.", "CallBack", "ok_인벤실패");
                break;
            case MSG_TYPE.INVEN_NOW:
                if (_msg.NextToken() == "ok")
                {
                    // SetLayout reads held counts from Net_ST.I.JSON_INVEN_NOW and prices from
                    // Net_ST.I.DIC_JSON_PRICE_DB.
                    SetLayout();
                    //  터치 재개
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                }
                else
                    STM.I.PopupOk(this, this.transform, "인벤 정보 오류", "인벤토리 정보 수신을 \r\n 실패했습니다.", "CallBack", "ok_인벤실패");
                break;
            case MSG_TYPE.INVEN_BUY:
                        {
                            string _result = _msg.NextToken();
                            switch (_result)
                            {
                                // On success, the fly effect reads the bought row's position and
                                // uid before SetLayout destroys that row and clears m_dic_Items.
                                // Swapping these two steps would look up a key that is no longer
                                // in the map.
                                case "ok":
                                    //  구매 성공
                                     STM.I.FlyItem(this, m_Buy_Target.transform.position, m_Target_gameobject.gameObject.transform.position, m_dic_Items[m_Buy_Target]["uid"].ToString(), null);
                                    SetLayout();

                                    break;
                                default:
                                    // The failure reason token is shown to the player inside the
                                    // message text.
                                    STM.I.PopupOk(this, this.transform, "아이템 구입 실패", _result + "로 아이템 구입을 \r\n 실패했습니다.", "CallBack", "ok_구입실패");
                                    break;
                            }
                            //  터치 재개
                            m_UI_SATATE = UI_STATE.READY_TOUCH;
                        }
                        break;
            default:
                // Other message types go to the shared handler, and input is re-enabled
                // afterwards.
                STM.I.Default_Event(this, this.transform, _msg_type, _msg);
                //  터치 재개
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
        }
    }

    public void ToggleChange(GameObject _go)
    {
        // The package list is fetched lazily, the first time the toggle named "Tab 2" is switched
        // on. The null check stops later toggles from sending the request again.
        if (_go.name == "Tab 2" && DIC_JSON_PAKAGE_DB == null && _go.GetComponent<UIToggle>().value)
        {
            DIC_JSON_PAKAGE_DB = new Dictionary<string, JsonData>();

            Net_ST.I.Call_PakageDB(this);
        }
    }
    //=======================================================================
    private void LoadInven()
    {
        // Two requests go out back to back. Their replies arrive separately, as INVEN_DB and
        // INVEN_NOW.
        Net_ST.I.Call_InvenDB(this);
        Net_ST.I.Call_InvenNow(this);
    }
    public void SetLayout()
    {
        m_tableRepaint = true;
        // Old rows are deactivated first because Destroy only takes effect at the end of the
        // frame, and until then they would still be laid out.
        foreach (GameObject _go in m_dic_Items.Keys)
        {
            _go.SetActive(false);
            GameObject.Destroy(_go);
        }
        m_dic_Items.Clear();
        List<string> arrNotBase = new List<string>();
        // Items whose category (item column 1) is listed here, only "normal", go to table 0. Every
        // other category goes to table 1.
        arrNotBase.AddRange(new string[] {"normal"});

        // One try covers the whole loop. Any exception stops building the remaining rows and is
        // only logged.
        try
        {
            Dictionary<int, JsonData> JSON_PRICE_DB = Net_ST.I.DIC_JSON_PRICE_DB;
            foreach (int id in JSON_PRICE_DB.Keys)
            {
                // Each priced id must have a row in the client's item table, looked up in column
                // 0. Ids without one are logged and skipped.
                int row_id = STM.I.Table_FindRow("item", 0, id.ToString());

                if (row_id == -1)
                {
                    Debug.LogError("Design_AttachSlot 에러 {서버와 클라간 아이템 테이블 불일치 [id:" + id + "]}");
                    continue;
                }

                int priceType = 0;
                int priceValue = 0;
                // The currency is the first positive price in the order gem, gold, heart. For
                // example, buy_gem 0 and buy_gold 500 give value 500 with type 0. An item with no
                // positive price gets no row.
                if ((int)JSON_PRICE_DB[id]["buy_gem"] > 0)
                {
                    priceValue = (int)JSON_PRICE_DB[id]["buy_gem"];
                    priceType = 1;
                }
                else if ((int)JSON_PRICE_DB[id]["buy_gold"] > 0)
                {
                    priceValue = (int)JSON_PRICE_DB[id]["buy_gold"];
                    priceType = 0;
                }
                else if ((int)JSON_PRICE_DB[id]["buy_heart"] > 0)
                {
                    priceValue = (int)JSON_PRICE_DB[id]["buy_heart"];
                    priceType = 2;
                }
                else
                    continue;

                GameObject row;
                if (arrNotBase.Contains(STM.I.Table_Text("item", 1, row_id)))
                {
                    row = (GameObject)Instantiate(m_shop_0_row_item);
                    row.transform.parent = m_shop_0_item_table.transform;
                    row.transform.localScale = m_shop_0_item_table.transform.localScale;
                }
                else
                {
                    row = (GameObject)Instantiate(m_shop_1_row_item);
                    row.transform.parent = m_shop_1_item_table.transform;
                    row.transform.localScale = m_shop_1_item_table.transform.localScale;
                }

                string _name = STM.I.Table_Text("item", 4, row_id);
                // The icon atlas is loaded from Resources under the name in item column 2. The
                // sprite name comes from column 3.
                string _icon_atlas = "NguiAtlas/" + STM.I.Table_Text("item", 2, row_id);

                row.name = "Item_" + _name;
                //  보유량
                int _item_count = 0;
                // An item may appear in several inventory entries, so the counts are summed:
                // entries of 3 and 4 for the same id show 7. The held badge is visible only when
                // the sum is above zero.
                for (int _i = 0, _i_size = Net_ST.I.JSON_INVEN_NOW["item_list"].Count; _i < _i_size; _i++)
                    if ((int)Net_ST.I.JSON_INVEN_NOW["item_list"][_i]["id"] == id)
                        _item_count += (int)Net_ST.I.JSON_INVEN_NOW["item_list"][_i]["count"];

                row.transform.Find("Sprite_보유백판").gameObject.SetActive(_item_count > 0);
                row.transform.Find("Sprite_보유백판").Find("Label_개수").GetComponent<UILabel>().text = _item_count.ToString();
                //
                row.transform.Find("Sprite_아이콘").GetComponent<UISprite>().atlas = Resources.Load(_icon_atlas, typeof(UIAtlas)) as UIAtlas;
                row.transform.Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = STM.I.Table_Text("item", 3, row_id);
                row.transform.Find("Sprite_정보백판").Find("Label_아이템이름").GetComponent<UILabel>().text = STM.I.Table_Text("item", 4, row_id);

                // priceType (0, 1 or 2) is passed as a row index, so the price icon is taken from
                // column 3 of that item-table row.
                row.transform.Find("Sprite_금액백판").Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = STM.I.Table_Text("item", 3, priceType);
                row.transform.Find("Sprite_금액백판").Find("Label_금액").GetComponent<UILabel>().text = priceValue.ToString();

                // Each new row is a fresh key, so the map holds exactly one entry per live row.
                m_dic_Items.Add(row, JSON_PRICE_DB[id]);

                row.SetActive(true);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("SetLayout 에러:" + e.Message);
        }
    }
    public void SetLayout_pakage()
    {
        m_tableRepaint = true;
        // Mirrors SetLayout for packages: rows are cleared, rebuilt from DIC_JSON_PAKAGE_DB into
        // table 2, and repositioned on the next Update.
        foreach (GameObject _go in m_dic_Package.Keys)
        {
            _go.SetActive(false);
            GameObject.Destroy(_go);
        }
        m_dic_Package.Clear();
        try
        {
            foreach (string _key in DIC_JSON_PAKAGE_DB.Keys)
            {
                int priceType = 0;
                int priceValue = 0;
                if ((int)DIC_JSON_PAKAGE_DB[_key]["buy_gem"] > 0)
                {
                    priceValue = (int)DIC_JSON_PAKAGE_DB[_key]["buy_gem"];
                    priceType = 1;
                }
                else if ((int)DIC_JSON_PAKAGE_DB[_key]["buy_gold"] > 0)
                {
                    priceValue = (int)DIC_JSON_PAKAGE_DB[_key]["buy_gold"];
                    priceType = 0;
                }
                else if ((int)DIC_JSON_PAKAGE_DB[_key]["buy_heart"] > 0)
                {
                    priceValue = (int)DIC_JSON_PAKAGE_DB[_key]["buy_heart"];
                    priceType = 2;
                }
                else
                    continue;

                GameObject row;
                row = (GameObject)Instantiate(m_shop_2_row_item);
                row.transform.parent = m_shop_2_item_table.transform;
                row.transform.localScale = m_shop_2_item_table.transform.localScale;

                row.name = "Item_" + _key;

                // The limit date must match the pattern exactly, with the hour inside literal
                // square brackets. A mismatch throws FormatException, which the outer catch logs,
                // ending the loop so later packages get no row. Only the month and day are
                // displayed.
                DateTime _limitEnd = System.DateTime.ParseExact((string)DIC_JSON_PAKAGE_DB[_key]["date_limite"], "yyyy-MM-dd[HH]", CultureInfo.InvariantCulture);

                row.transform.Find("Sprite_정보백판").Find("Label_상품이름").GetComponent<UILabel>().text = (string)DIC_JSON_PAKAGE_DB[_key]["name"];
                row.transform.Find("Sprite_정보백판").Find("Label_마감날짜").GetComponent<UILabel>().text = _limitEnd.ToString("MM월 dd일 ") + "까지\r\n한정 판매 !!";

                row.transform.Find("Sprite_할인률").Find("Label_퍼센트").GetComponent<UILabel>().text = ((int)DIC_JSON_PAKAGE_DB[_key]["cost_per"]).ToString() + "%";
                row.transform.Find("Sprite_정보백판").Find("Label_상품이름").GetComponent<UILabel>().text = (string)DIC_JSON_PAKAGE_DB[_key]["name"];
                row.transform.Find("Sprite_금액백판").Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = STM.I.Table_Text("item", 3, priceType);
                row.transform.Find("Sprite_금액백판").Find("Label_금액").GetComponent<UILabel>().text = priceValue.ToString();

                // The banner loads asynchronously. The row is shown right away, and the texture
                // appears when the cache lookup or download finishes.
                StartCoroutine(TextureLoad(row.GetComponent<UITexture>(), (string)DIC_JSON_PAKAGE_DB[_key]["img_url"]));


                m_dic_Package.Add(row, DIC_JSON_PAKAGE_DB[_key]);

                row.SetActive(true);

            }
        }
        catch (Exception e)
        {
            Debug.LogError("SetLayout 에러:" + e.Message);
        }
    }

    public void Link_fly_target(GameObject _Target_Gem)
    {
        m_Target_gameobject = _Target_Gem;
    }


    /// <summary>
    /// Remembers the row whose purchase is being confirmed. CallBack and the INVEN_BUY reply both
    /// look it up in m_dic_Items.
    /// </summary>
    private GameObject m_Buy_Target = null;
    public void ShopDetail(GameObject _obj)
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
            return;
        m_Buy_Target = _obj;
        // The prompt takes the name from the row's own label. Answering yes calls CallBack with
        // "ok_아이템구입".
        STM.I.PopupYesNo(this, this.transform, "상품 구매", _obj.transform.Find("Sprite_정보백판").Find("Label_아이템이름").GetComponent<UILabel>().text + " 상품을\n구매 하시겠습니까?", "CallBack", "ok_아이템구입", null, null);
    }

    public void ShopDetail_Pakage(GameObject _obj)
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
            return;
        // The detail popup prices each package's contents from this table, so without it the click
        // does nothing.
        if (Net_ST.I.DIC_JSON_PRICE_DB == null)
            return;

        GameObject _go = (GameObject)Instantiate(m_ShopDetail_Pakage);
        _go.SetActive(true);
        _go.transform.parent = this.transform;
        _go.transform.localScale = this.transform.localScale;
        // This popup's GameObject is passed as the parent, so the detail can send SetLayout back
        // here after a package purchase.
        _go.GetComponent<ScriptPopupShopDetail>().InvenDetail_Init(this.gameObject, m_dic_Package[_obj], Net_ST.I.DIC_JSON_PRICE_DB);
    }
    //----------------------texture -
    private bool m_tableRepaint = false;

    /// <summary>
    /// Runs ImageLoad as a nested coroutine and finishes when it does.
    /// </summary>
    public IEnumerator TextureLoad(UITexture target, string url)
    {

        yield return StartCoroutine(ImageLoad(target, url));
    }

    private IEnumerator ImageLoad(UITexture texture, string url)
    {
        if (url != null)
        {
            // Downloaded textures are cached in Net_ST.I.eventImage by URL, so a cached URL is
            // assigned at once without a network request.
            if (Net_ST.I.eventImage.ContainsKey(url))
            {
                texture.mainTexture = Net_ST.I.eventImage[url];
                m_tableRepaint = true;
                yield break;
            }
            else
            {
                using (WWW www = new WWW(url))
                {
                    while (!www.isDone)
                    {
                        yield return www;
                    }
                    // On error the texture is left as it was and nothing is cached, so a later
                    // rebuild requests the same URL again.
                    if (www.error == null)
                    {
                        Texture2D tex = www.texture;
                        texture.mainTexture = tex;
                        m_tableRepaint = true;

                        Net_ST.I.eventImage[url] = tex;
                    }
                    else
                    {
                        yield break;
                    }
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }
    //============================================================================
    public void Close()
    {
        // Ignored unless the state is READY_TOUCH, so repeated presses start the closing tween
        // only once.
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
            return;
        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        GetComponent<UIPlayTween>().Play(true);

        Debug.Log("상점 닫기 요청");
    }
    public void Closed()
    {
        // Destroys the popup only once the shadow alpha is below 0.1. A call while the shadow is
        // more visible than that does nothing.
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_SATATE = UI_STATE.CLOSED;
            GameObject.Destroy(this.gameObject);
        }
    }
};
