/*
 * Lets the player leave the account. Click_LeaveAccount passes the text input through
 * Net_ST.I.CPC, sends it with Net_ST.I.KILL_ME and sets CALL_KILLME, which blocks Close. When
 * Event gets a KILL_ME "ok", it shows a notice whose OK reloads "CiScene". Other message types go
 * to the default handler and unlock input. Update unlocks input once the shadow tween stops, and
 * Close acts only in READY_TOUCH.
 */
using UnityEngine;
using LitJson;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class ScriptPopupLeaveAccount : MonoBehaviour, MonoBehaviour_Event {

    public enum UI_STATE
    {
        CREATED, OPEN_ANI, READY_TOUCH, CALL_KILLME, CLOSE_ANI, CLOSED
    }
    

    public UI_STATE			m_UI_SATATE = UI_STATE.CREATED;

    public GameObject       m_sprite_shadow;
    public UIInput          m_textbox_testament;
    

    void Start ()
    {
        m_UI_SATATE = UI_STATE.CREATED;
    }



    //버튼 클릭시 상호작용 관련 제가 사용하는 함수입니다 건들지 마세요
    //---------------------------------------------------------------------
    public void CallBack (string _type)
    {
        Debug.Log("CallBack: " + _type);

        switch (_type)
        {
        case "ok_프로그램리셋":
            // Non-async LoadScene takes effect at the end of the frame, so Close still runs; it
            // only starts the tween if the state is READY_TOUCH.
            SceneManager.LoadScene("CiScene");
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
            case MSG_TYPE.KILL_ME:
                // Any KILL_ME token other than "ok" leaves the state at CALL_KILLME, so back
                // presses and Close stay ignored.
                switch (_msg.NextToken())
                {
                    case "ok":
                        STM.I.PopupOk(
                            this, 
                            transform, 
                            "탈퇴 완료", 
                            "게임 초기화면으로 이동합니다.",
                            "CallBack", 
                            "ok_프로그램리셋");
                        break;
                }
                break;
            default:
                STM.I.Default_Event(this, transform, _msg_type, _msg);
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
        }
    }

    public void Click_LeaveAccount()
    {
        string tmp_testament = Net_ST.I.CPC(m_textbox_testament.value);
        Net_ST.I.KILL_ME(this, tmp_testament);
        // From here until a reply, Close and back presses do nothing.
        m_UI_SATATE = UI_STATE.CALL_KILLME;
    }

    public void Close()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) return;

        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        GetComponent<UIPlayTween>().Play(true);
        Debug.Log("계정탈퇴 닫기 요청");
    }

    public void Closed()
    {
        // Destroys the popup only once the shadow has faded below 0.1 alpha.
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy(this.gameObject);
        }
    }

    
}
