/*
 * Shows a daily attendance reward popup. Start hides the check marker, requests the login_goods
 * public value and enters CREATED, and Update moves to READY_TOUCH once the shadow's TweenAlpha is
 * no longer active and enabled. Event's PUBLIC_VALUE case fills the day slots through Parse, then
 * requests login_reward, whose VALUE_GET reply marks the days already attended. Close works only
 * in READY_TOUCH and plays the closing tween, chaining any callback from Init_Callback to its end.
 * Closed destroys the popup once the shadow has faded.
 */
using UnityEngine;

public class ScriptPopupAttendance : MonoBehaviour, MonoBehaviour_Event {

	public enum UI_STATE
    {
        // 다이얼로그를 생성
        CREATED,
        OPEN_ANI,
        READY_TOUCH,
        CALL_REWARD,
        CLOSE_ANI,
        CLOSED,
    }
    public UI_STATE m_UI_SATATE;
    
    public GameObject m_sprite_shadow;
    public GameObject m_panel;
    public GameObject m_check;
    public GameObject m_day_zero_name;

    public string m_Callback_return;
    EventDelegate   m_Callback_Btn;
    /// <summary>
    /// A callback is stored only when both sender and method are given; otherwise Close skips the
    /// callback step.
    /// </summary>
    public void Init_Callback(MonoBehaviour _sender, string _Ok_method, string _Ok_return)
    {
        if (_sender != null && _Ok_method != null)
        {
            m_Callback_return = _Ok_return;
            m_Callback_Btn = new EventDelegate(_sender, _Ok_method);
        }
    }

	// Use this for initialization
	void Start () {
        m_check.SetActive(false);
        Net_ST.I.Call_PublicValue(this, "login_goods");
        Debug.Log("[로그인 굿즈 콜]");

        m_UI_SATATE = UI_STATE.CREATED;
        
	}
	
	
	void Update () {

        switch (m_UI_SATATE)
        {
            case UI_STATE.CREATED:
                if (!m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled)
                {
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                }
                break;

            case UI_STATE.READY_TOUCH:
                break;
        }

        // Whenever the check animation pauses, it is restarted as a looping animation.
        if (m_check.GetComponent<AF_SPRITE_ANI>().m_isPause)
        {
            m_check.GetComponent<AF_SPRITE_ANI>().m_isLoop = true;
            m_check.GetComponent<AF_SPRITE_ANI>().SetAnimation(40003);
        }

        if (m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
        {
            Close();
        }
	}
    
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        switch (_msg_type)
        {
            case MSG_TYPE.PUBLIC_VALUE:
                Debug.Log("[login_goods]:" + _msg.GetText());
                Parse(_msg);
                Net_ST.I.Call_PrivateValGet(this, "login_reward");
            break;

            case MSG_TYPE.VALUE_GET:
                // The reply holds the attendance count, which is stored in STD.I and used as the
                // index of today's slot.
                int i = int.Parse(_msg.NextToken());
                STD.I.m_attendanceCount = i;
                // Slot names are the day-zero object's name without its last character, plus an
                // index. With an object named Slot0 and a count of 2, Slot0 and Slot1 get their
                // own check sprite and m_check moves onto Slot2.
                string name = this.m_day_zero_name.name.Substring(0, this.m_day_zero_name.name.Length - 1);
                for (int addOffset = 0; addOffset <= i; addOffset++)
                {
                    Transform day = this.m_panel.transform.Find(name + addOffset);

                    if (addOffset == i)
                    {
                        m_check.SetActive(true);
                        m_check.transform.position = day.position;
                    }
                    else
                    {
                        day.Find("Sprite check").gameObject.SetActive(true);
                    }
                }
            break;

            default:
                STM.I.Default_Event(this, this.transform.parent, _msg_type, _msg);
            break;
        }
    }

    //sample="login_goods|3|3:Lo1:item_g_restore:1:1:*1:None|3:Lo2:item_g_clover:3:1:*0.5:None|1:Lo3:*+coin:100:1:*100:None"
    private void Parse(MSG_paser _msg)
    {
        if (!_msg.NextToken().Equals("login_goods"))
        {
            Debug.LogError("네트워크 에러 login_goods: 원하지않는값 전달");
        }

        // 첫날 위치 확보
        string name = this.m_day_zero_name.name.Substring(0, this.m_day_zero_name.name.Length - 1);

        // 줄 수 참고
        int maxDay = int.Parse(_msg.NextToken());

        // 각 날짜별로 보상아이템을 참조
        for (int addOffset = 0; addOffset < maxDay; addOffset++)
        {
            // Each day consumes two tokens. If a later step throws, the catch goes on to the next
            // day, and because both tokens were already read, the next pair still lines up.
            try
            {
                string _reward = _msg.NextToken();           // Lo1
                string _item = _msg.NextToken();             // 3:Lo1:item_g_restore:1:1:*1:None
                
                // 정보가 나오지 않으면 포문 종료
                if (string.IsNullOrEmpty(_reward))
                {
                    // An empty first token ends the loop, so fewer days than the announced count
                    // may be filled.
                    break;
                }
                
                // 1. 공용 테이블 옮기기
                int row = STM.I.Table_FindRow("item", 0, _item.Split(':')[0]);

                // 2. 위치옮기기
                int _day = int.Parse(_reward.Replace("Lo", string.Empty));
                // The day number comes from the first token with Lo removed, not from the loop
                // counter, so Lo3 selects the slot with index 3.
                Transform day = this.m_panel.transform.Find(name + _day);
                
                // 3. 아이템 스프라이트 & 갯수라벨
                UISprite _sprite = day.Find("Sprite item").GetComponent<UISprite>();
                UILabel _label = day.Find("Label count").GetComponent<UILabel>();

                // 3.2 아이템 셋팅하기
                int _count = int.Parse(_item.Split(':')[1]);

                // The item row is the one whose column 0 matches the first colon field of the item
                // token. Its column 2 names the atlas under Resources/NguiAtlas and column 3 the
                // sprite.
                string path = "NguiAtlas/" + STM.I.Table_Text("item", 2, row);

                _sprite.atlas = Resources.Load(path, typeof(UIAtlas)) as UIAtlas;
                _sprite.spriteName = STM.I.Table_Text("item", 3, row);

                // 3.4 아이템 갯수에 따라 숫자표시를..
                _label.enabled = _count > 1;
                // The label is shown only for counts above one, so a count of 1 shows just the
                // icon.
                _label.text = "x" + _count;
            }
            catch
            {
                continue;
            }
        }
    }

    public void Close()
    {
        // Calls during the opening fade or after closing has begun are ignored, so the closing
        // tween starts only once.
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }

        // 닫기 작업으로 전환
        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        this.GetComponent<UIPlayTween>().Play(true);

        if (m_Callback_Btn != null)
        {
            // The callback's first parameter is bound to this component's m_Callback_return field,
            // so the callee receives the string given to Init_Callback.
            m_Callback_Btn.parameters[0].obj = this.gameObject.GetComponent<ScriptPopupAttendance>();
            m_Callback_Btn.parameters[0].field = "m_Callback_return";

            EventDelegate.Add(this.GetComponent<UIPlayTween>().onFinished, m_Callback_Btn);
        }
        Debug.Log("출석보상 닫기 요청");
    }

    public void Closed()
    {
        // The popup is destroyed only once the shadow alpha is below 0.1; earlier calls change
        // nothing.
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            // 닫힌 작업으로 전환
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy(this.gameObject);
        }
    }
}
