/*
 * Shows the contents of one package in a popup opened from the shop. InvenDetail_Init fills in the
 * name, description, discount and prices, then parses the package's data string into item rows
 * priced from the passed price table. Click_Buy asks for confirmation, CallBack sends the
 * purchase, and the PAKAGE_BUY reply in Event hands the message to the inventory update and tells
 * the parent shop to rebuild its item rows. The same CREATED, READY_TOUCH, CLOSE_ANI, CLOSED cycle
 * as the shop gates the back button and Close, and Closed destroys the popup once the shadow has
 * faded.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ScriptPopupShopDetail : MonoBehaviour, MonoBehaviour_Event
{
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
    /// The shop popup that opened this one. It receives SetLayout through SendMessage after a
    /// successful purchase.
    /// </summary>
    public GameObject m_popup_inven;

    public UILabel m_label_name;
    public UILabel m_label_desc;
    public UILabel m_label_per;
    public UILabel m_label_price_del;
    public UILabel m_label_price;

    public GameObject m_item_panel;
    public GameObject m_item_table;
    public GameObject m_row_item;

    //  전달받은 정보
    public JsonData JSON_PAKAGE_DB;

    /// <summary>
    /// Price records by item id, handed over from the shop and only read here, to price each
    /// contained item.
    /// </summary>
    public Dictionary<int, JsonData> DIC_JSON_PRICE_DB;
    /// <summary>
    /// Item ids (as text) that already have a row, mapped to their count text. An id repeated in
    /// the data string is skipped.
    /// </summary>
    private Dictionary<string, string> m_dicAttach = new Dictionary<string, string>();
    private Dictionary<GameObject, JsonData> m_dic_Items = new Dictionary<GameObject, JsonData>();
    //============================================================================
    void Start()
    {
        m_UI_SATATE = UI_STATE.CREATED;
        //  동적으로 생성할 아이템 보관 노드는 그냥 끔
        m_row_item.SetActive(false);
        //

    }
    public void CallBack(string _type)
    {
        Debug.Log("CallBack: " + _type);
        switch (_type)
        {
            case "ok_패키지구매":
                // The purchase is identified only by the package pid. The reply arrives as
                // PAKAGE_BUY.
                Net_ST.I.Call_PakageBuy(this, JSON_PAKAGE_DB["pid"].ToString());
                break;
            case "ok_구매성공":
                // Reached from the success popup, so the detail closes after the player
                // acknowledges the purchase.
                Close();
                break;
            default:
                break;
        }
    }
    void Update()
    {
        switch (m_UI_SATATE)
        {
            case UI_STATE.CREATED:
                //  생성연출이 끝나면
                if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false)
                {
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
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
            Close();
        }
    }
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        switch (_msg_type)
        {
            case MSG_TYPE.PAKAGE_BUY:

                // The reply carries a leading "buy" token and then the result. A different first
                // token is logged, but the result is still read.
                if (_msg.NextToken() != "buy")
                    Debug.LogError("ScriptPopupInvenDetail 판매실패 - 정상적으로는 발생하기 힘든 상황 원인파악 할것!!");

                // Input is re-enabled here so that Close, later triggered from the success popup,
                // passes its READY_TOUCH check.
                m_UI_SATATE = UI_STATE.READY_TOUCH;

                // Results other than "ok" and "fail" show nothing.
                switch (_msg.NextToken())
                {
                    case "ok":
                        STM.I.PopupOk(this, this.transform, "아이템 구매 완료", "패키지 상품을 구매하였습니다.", "CallBack", "ok_구매성공");
                        {
                            // The message is passed to Net_ST.I.Inven_DataUpdate before the parent
                            // is told to rebuild.
                            Net_ST.I.Inven_DataUpdate(_msg);
                        }
                        //  가지고 있던 인벤 리스트를 새로 갱신
                        m_popup_inven.SendMessage("SetLayout");   // ScriptPopupShop or ScriptPopupShopLite
                        break;
                    case "fail":
                        STM.I.PopupOk(this, this.transform, "아이템 판매 실패", "판매할 아이템의 수량이 부족합니다.", "CallBack", "ok_판매실패");
                        break;
                }

                break;
            default:
                // Other message types go to the shared handler, and input is re-enabled
                // afterwards.
                STM.I.Default_Event(this, this.transform, _msg_type, _msg);
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
        }
    }
    //============================================================================
    public void InvenDetail_Init(GameObject _parent, JsonData _json_pakage_db, Dictionary<int, JsonData> _DIC_JSON_PRICE_DB)
    {
        // A failure outside the per-entry loop, such as a missing field or a cost_per of zero, is
        // logged and destroys this popup.
        try
        {
            //  부모 오브젝트
            m_popup_inven = _parent;
            //
            //  넘어온 데이터 보관
            JSON_PAKAGE_DB = _json_pakage_db;
            DIC_JSON_PRICE_DB = _DIC_JSON_PRICE_DB;
            //

            m_label_name.text = (string)JSON_PAKAGE_DB["name"];
            m_label_desc.text = (string)JSON_PAKAGE_DB["desc"];
            m_label_per.text = ((int)JSON_PAKAGE_DB["cost_per"]).ToString() + "%";

            // The shown price is the first positive of gem, gold and heart, falling back to the
            // heart value even when it is zero. The "[s]"-prefixed original price reverses the
            // discount with integer division: buy_gem 30 and cost_per 60 give 30*100/60 = 50.
            int origin_price = (int)JSON_PAKAGE_DB["buy_gem"] > 0 ? (int)JSON_PAKAGE_DB["buy_gem"] : (int)JSON_PAKAGE_DB["buy_gold"] > 0 ? (int)JSON_PAKAGE_DB["buy_gold"] : (int)JSON_PAKAGE_DB["buy_heart"];
            m_label_price_del.text = "[s]" + (origin_price * 100) / ((int)JSON_PAKAGE_DB["cost_per"]);
            m_label_price.text = origin_price.ToString();
            //
            string _data = ((string)JSON_PAKAGE_DB["data"]).Trim(',');
            string[] _data_arr = _data.Split(',');
            //
            {
                foreach (string itemInfo in _data_arr)
                {
                    // Each entry has its own try. A bad entry (no colon, a non-numeric id, or an
                    // id missing from the price table) is logged, and the rest still build.
                    try
                    {
                        if (string.IsNullOrEmpty(itemInfo))
                        {
                            continue;
                        }

                        string id = itemInfo.Trim().Split(':')[0];
                        string count = itemInfo.Trim().Split(':')[1];

                        int _id = int.Parse(id);

                        // The id must also exist in the client's item table. Otherwise the entry
                        // is logged and skipped.
                        int row_id = STM.I.Table_FindRow("item", 0, id);

                        if (row_id == -1)
                        {
                            Debug.LogError("Design_AttachSlot 에러 {서버와 클라간 아이템 테이블 불일치 [id:" + id + "]}");
                            continue;
                        }

                        int priceType = 0;
                        int priceValue = 0;
                        // Uses the same currency order as the shop rows: gem, then gold, then
                        // heart. An item with no positive price is skipped before it is recorded
                        // in m_dicAttach.
                        if ((int)DIC_JSON_PRICE_DB[_id]["buy_gem"] > 0)
                        {
                            priceValue = (int)DIC_JSON_PRICE_DB[_id]["buy_gem"];
                            priceType = 1;
                        }
                        else if ((int)DIC_JSON_PRICE_DB[_id]["buy_gold"] > 0)
                        {
                            priceValue = (int)DIC_JSON_PRICE_DB[_id]["buy_gold"];
                            priceType = 0;
                        }
                        else if ((int)DIC_JSON_PRICE_DB[_id]["buy_heart"] > 0)
                        {
                            priceValue = (int)DIC_JSON_PRICE_DB[_id]["buy_heart"];
                            priceType = 2;
                        }
                        else
                            continue;

                        //  전제조건 체크
                        if (m_dicAttach.ContainsKey(id))
                            continue;
                        m_dicAttach.Add(id, count);
                        {
                            GameObject row;
                            row = (GameObject)Instantiate(m_row_item);

                            string _name = STM.I.Table_Text("item", 4, row_id);
                            string _icon_atlas = "NguiAtlas/" + STM.I.Table_Text("item", 2, row_id);

                            // The single-buy button is shown only when the price record's is_buy
                            // flag is true.
                            row.transform.Find("Button_낱개구입").gameObject.SetActive((bool)DIC_JSON_PRICE_DB[_id]["is_buy"]);

                            row.name = "Item_" + _name;
                            row.transform.Find("Sprite_아이콘").GetComponent<UISprite>().atlas = Resources.Load(_icon_atlas, typeof(UIAtlas)) as UIAtlas;
                            row.transform.Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = STM.I.Table_Text("item", 3, row_id);
                            row.transform.Find("Sprite_정보백판").Find("Label_아이템이름").GetComponent<UILabel>().text = STM.I.Table_Text("item", 4, row_id);

                            row.transform.Find("Sprite_금액백판").Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = STM.I.Table_Text("item", 3, priceType);
                            row.transform.Find("Sprite_금액백판").Find("Label_금액").GetComponent<UILabel>().text = priceValue.ToString();

                            m_dic_Items.Add(row, DIC_JSON_PRICE_DB[_id]);

                            // The row is parented only after it is filled, and it takes the
                            // table's scale.
                            row.transform.parent = m_item_table.transform;
                            row.transform.localScale = m_item_table.transform.localScale;

                            row.SetActive(true);
                        }
                        //
                    }
                    catch (System.Exception _e)
                    {
                        Debug.LogError("InvenDetail_Init 에러 :" + _e.Message);
                    }
                }
            }

        }
        catch (System.Exception e)
        {
            Debug.LogError("InvenDetail_Init 에러:" + e.Message);
            GameObject.Destroy(this.gameObject);
        }

    }

    public void Click_Link()
    {
        // Opens the package's info_url with the platform's default handler.
        Application.OpenURL((string)JSON_PAKAGE_DB["info_url"]);
    }
    public void Click_Buy()
    {
        // Answering yes calls CallBack with "ok_패키지구매".
        STM.I.PopupYesNo(this, this.transform, "패키지 상품 구매", (string)JSON_PAKAGE_DB["name"] + " 상품을\n구매 하시겠습니까?", "CallBack", "ok_패키지구매", null, null);
    }
    //============================================================================
    public void Close()
    {
        // Ignored unless the state is READY_TOUCH, so the closing tween starts only once.
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
            return;
        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        GetComponent<UIPlayTween>().Play(true);

        Debug.Log("상점상세 닫기 요청");
    }
    public void Closed()
    {
        // Destruction waits until the shadow alpha is below 0.1.
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_SATATE = UI_STATE.CLOSED;
            GameObject.Destroy(this.gameObject);
        }
    }
};
