/*
 * Shows one inventory item's details in a popup and lets the player pick a quantity and sell it.
 * InvenDetail_Init must run first: it stores the parent popup, item id, held count and price data,
 * folds away the sell controls and fills the name, description and icon from the "item" table. If
 * the row is missing or anything throws, it destroys the popup instead. The first Click_Sell
 * unfolds the controls and a second one sends the request, whose reply arrives in Event.
 * m_UI_SATATE gates input throughout: Update unlocks it once the shadow's TweenAlpha stops, and
 * Close acts only while it is READY_TOUCH.
 */
using UnityEngine;
using System;
using LitJson;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class ScriptPopupInvenDetail : MonoBehaviour, MonoBehaviour_Event {

    public enum UI_STATE
    {
        CREATED, OPEN_ANI, READY_TOUCH, CALL_INVEN_USE, CALL_INVEN_SELL, CLOSE_ANI, CLOSED
    }
    

    /// <summary>
    /// Close acts only in READY_TOUCH, so back presses and close calls are ignored while a sell
    /// request is pending (CALL_INVEN_SELL) or the close tween plays, until Event sets READY_TOUCH
    /// again.
    /// </summary>
    public UI_STATE			m_UI_SATATE = UI_STATE.CREATED;

    public GameObject       m_sprite_shadow;
    public GameObject       m_popup_inven;

    public UILabel          m_label_name;
    public UILabel          m_label_desc;
    public UILabel          m_label_count;
    public UISprite         m_sprite_icon;
    public UILabel          m_label_sell_count;

    public GameObject       m_sell_gem;
    public GameObject       m_sell_gold;
    public GameObject       m_sell_heart;

    public GameObject       m_group_base;
    public GameObject       m_group_control;
    public UISlider         m_control_slider;
    
    public GameObject       m_button_use;
    public GameObject       m_button_sell;

    private int m_item_id;
    /// <summary>
    /// The held count; it also sets the slider's step count and the scale that maps slider value to
    /// sell count.
    /// </summary>
    private int m_item_max = 1;
    private int m_sell_count = 1;

    public JsonData JSON_ITEM_PRICE;

    void Start ()
    {
        m_UI_SATATE = UI_STATE.CREATED;
        // A slider value of 0 maps to a sell count of 1 in Change_SellCount.
        m_control_slider.value = 0;
    }



    //버튼 클릭시 상호작용 관련 제가 사용하는 함수입니다 건들지 마세요
    //---------------------------------------------------------------------
    public void CallBack (string _type)
    {
        Debug.Log("CallBack: " + _type);

        switch (_type)
        {
        case "ok_삭제":
            Close();
            break;
        }
    }
    //---------------------------------------------------------------------


    void Update()
    {
        switch (m_UI_SATATE)
        {
            case UI_STATE.CREATED:
                //UI 표시가 완료되었는지 감시해서 터치이벤트 받음
                if (!m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled)
                {
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                }
                break;

            case UI_STATE.READY_TOUCH:
                break;
        }

        if (m_UI_SATATE == UI_STATE.READY_TOUCH)
        {
            if (STM.I.Is_PRESS_BACK(this))
            {
                Close();
                return;
            }
        }

        
    }

    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        switch (_msg_type)
        {
            case MSG_TYPE.INVEN_SELL:
                // Any sell reply unlocks input, including a failure, so the player can retry or
                // close.
                m_UI_SATATE = UI_STATE.READY_TOUCH;

                switch (_msg.NextToken())
                {
                    case "ok":
                        // The parent list is rebuilt before this popup closes, so it shows the
                        // count left after the sale.
                        m_popup_inven.GetComponent<ScriptPopupInven>().SetLayout(0);
                        Close();
                        break;

                    case "fail":
                        // CallBack closes only on "ok_삭제", so after OK on this notice the detail
                        // popup stays open.
                        STM.I.PopupOk(
                            this, 
                            transform, 
                            "아이템 판매 실패",
                            "판매할 아이템의 수량이 부족합니다.", 
                            "CallBack", 
                            "ok_판매실패");
                        break;
                }
                break;
            default:
                // Other messages go to the shared default handler, and input is unlocked
                // afterwards.
                STM.I.Default_Event(this, transform, _msg_type, _msg);
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
        }
    }




    public void InvenDetail_Init(GameObject _parent, int _item_id, int _item_max, JsonData _json_price_db)
    {
        try
        {
            m_popup_inven = _parent;
            JSON_ITEM_PRICE = _json_price_db;
            m_item_id = _item_id;
            m_item_max = _item_max;

            // One slider position per held item: with 5 items the positions are 0, 0.25, 0.5, 0.75
            // and 1.
            m_control_slider.numberOfSteps = m_item_max;

            //판매 가능성 묻기
            m_button_sell.SetActive((bool)JSON_ITEM_PRICE["is_sell"]);

            //판매 창 비활성화
            m_group_control.SetActive(false);
            // The background shrinks by the control group's height here, and Click_Sell adds the
            // same height back when it shows the group, so the two must stay paired.
            m_group_base.GetComponent<UISprite>().height -= m_group_control.GetComponent<UISprite>().height;

            // Searches column 0 for the item id; -1 means no row matched.
            int item_table_row = STM.I.Table_FindRow("item", 0, m_item_id.ToString());
            if (item_table_row == -1)
            {
                Debug.LogError("InvenDetail_Init 에러 {서버와 클라간 아이템 테이블 불일치 [id:" + m_item_id + "]}");
                Destroy(gameObject);
            }
            else
            {
                // Columns 4 and 6 fill the name and description, column 2 names the atlas under
                // Resources/NguiAtlas and column 3 the sprite in it.
                m_label_name.text = STM.I.Table_Text("item", 4, item_table_row);
                m_label_desc.text = STM.I.Table_Text("item", 6, item_table_row);
                m_label_count.text = m_item_max.ToString();

                string tmp_path = "NguiAtlas/" + STM.I.Table_Text("item", 2, item_table_row);
                m_sprite_icon.atlas = Resources.Load(tmp_path, typeof(UIAtlas)) as UIAtlas;
                m_sprite_icon.spriteName = STM.I.Table_Text("item", 3, item_table_row);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("InvenDetail_Init 에러:" + e.Message);
            Destroy(gameObject);
        }
    }

    public void Click_Left()
    {
        // One step is 1/(max-1) of the slider range, so with 5 items each press moves the value by
        // 0.25, which is one sell count.
        m_control_slider.value -= 1f / (m_item_max - 1);
    }

    public void Click_Right()
    { 
        m_control_slider.value += 1f / (m_item_max - 1);
    }

    public void Change_SellCount()
    {
        // Returns until InvenDetail_Init has set the price data.
        if (JSON_ITEM_PRICE == null) return;

        //판매수량
        m_sell_count = (int)Mathf.Round(1f + (m_control_slider.value * (m_item_max - 1)));
        m_label_sell_count.text = m_sell_count.ToString();

        bool isChecked = false;

        //GEM
        isChecked = (int)JSON_ITEM_PRICE["sell_gem"] != 0;
        m_sell_gem.SetActive(isChecked);
        if (isChecked == false) m_sell_gem.GetComponent<UISprite>().width = 0;
        else m_sell_gem.transform.Find("Label_금액").GetComponent<UILabel>().text = ((int)JSON_ITEM_PRICE["sell_gem"]*m_sell_count).ToString();

        //GOLD
        isChecked = (int)JSON_ITEM_PRICE["sell_gold"] != 0;
        m_sell_gold.SetActive(isChecked);
        if (isChecked == false) m_sell_gold.GetComponent<UISprite>().width = 0;
        else m_sell_gold.transform.Find("Label_금액").GetComponent<UILabel>().text = ((int)JSON_ITEM_PRICE["sell_gold"]*m_sell_count).ToString();

        //HEARTS
        isChecked = (int)JSON_ITEM_PRICE["sell_heart"] != 0;
        m_sell_heart.SetActive(isChecked);
        if (isChecked == false) m_sell_heart.GetComponent<UISprite>().width = 0;
        else m_sell_heart.transform.Find("Label_금액").GetComponent<UILabel>().text = ((int)JSON_ITEM_PRICE["sell_heart"]*m_sell_count).ToString();
    }


    public void Click_Use()
    {
    }

    public void Click_Sell()
    {
        //판매하기 창 보이기
        if (m_group_control.activeInHierarchy == false) 
        {
            // The first press swaps the use button for the quantity controls and grows the
            // background by the height removed in InvenDetail_Init.
            m_button_use.SetActive(false);
            m_group_control.SetActive(true);
            m_group_base.GetComponent<UISprite>().height += m_group_control.GetComponent<UISprite>().height;
        }
        else
        {//판매 요청하기
            // The payload is "id:count", for example "1003:4". The state change blocks Close until
            // Event gets the reply.
            Net_ST.I.Call_InvenSell(this, m_item_id + ":" + m_sell_count);
            m_UI_SATATE = UI_STATE.CALL_INVEN_SELL;
        }
    }






    public void Close()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) return;

        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        // Closed destroys the object only once the shadow's alpha is below 0.1; earlier calls do
        // nothing.
        GetComponent<UIPlayTween>().Play(true);
        Debug.Log("인벤상세 닫기 요청");
    }

    public void Closed()
    {
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy(this.gameObject);
        }
    }

    
}
