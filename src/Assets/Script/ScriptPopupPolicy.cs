/*
 * Shows a consent popup whose OK button appears only while both agreement toggles are checked.
 * Init_Callback stores a method on the sender plus the strings to report for agreeing or backing
 * out. Click_Apply or Close_Back copies one of them into m_Callback_return and calls Close, which
 * plays the closing tween and runs the callback when that tween finishes. The banner ad view state
 * is set to false in Start and back to true in OnDestroy. Input is accepted only in READY_TOUCH,
 * reached once the shadow's alpha tween is no longer active and enabled.
 */
using UnityEngine;

public class ScriptPopupPolicy : MonoBehaviour, MonoBehaviour_Event
{
    public enum UI_STATE : int
    {
        CREATED = 0,
        OPEN_ANI,

        READY_TOUCH,

        CLOSE_ANI,

        CLOSED
    };

    public UI_STATE m_UI_SATATE;

    public GameObject m_sprite_shadow;

    public GameObject m_toggle_apply1;
    public GameObject m_toggle_apply2;

    public GameObject m_buttonOk;

    public string m_Callback_return = string.Empty;
    private string m_Callback_return_ok;
    private string m_Callback_return_cancel;
    private EventDelegate m_Callback_Btn;

    public void Init_Callback(MonoBehaviour _sender, string _Ok_method, string _Ok_return, string _Cancel_return)
    {
        // With a null sender or method no callback is stored, so the popup still closes but
        // reports nothing.
        if (_sender != null && _Ok_method != null)
        {
            m_Callback_return_ok  = _Ok_return;
            m_Callback_return_cancel = _Cancel_return;

            m_Callback_Btn = new EventDelegate(_sender, _Ok_method);
        }
    }

    void OnDestroy()
    {
        G.Ads.BannerAd.SetViewStateRef(true);
    }

    // Use this for initialization
    void Start()
    {
        G.Ads.BannerAd.SetViewStateRef(false);

        m_UI_SATATE = UI_STATE.CREATED;
        m_Callback_return = string.Empty;
    }

    // Update is called once per frame
    void Update()
    {
        // Rechecked every frame, so unticking either toggle hides the OK button again.
        m_buttonOk.SetActive(m_toggle_apply1.GetComponent<UIToggle>().value
            && m_toggle_apply2.GetComponent<UIToggle>().value);

        switch (m_UI_SATATE)
        {
            case UI_STATE.CREATED:
                if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false)
                {
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                }
                break;

            case UI_STATE.READY_TOUCH:
                break;
        }

        if (m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
        {
            Close_Back();
        }
    }

    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
    }

    //----------------------------------------------------------------

    public void Click_Apply()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }

        m_Callback_return = m_Callback_return_ok;
        Close();
    }

    public void Close_Back()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }

        m_Callback_return = m_Callback_return_cancel;
        Close();
    }
    //----------------------------------------------------------------

    public void CALL_TERMS_OF_USE()
    {
        // Only the language code "ko" picks the Korean link; every other language gets the English
        // one.
        Application.OpenURL(Net_ST.I.m_LANG == "ko" ? G.BuildSettings.LinkUrl_KO_TERMS_OF_USE : G.BuildSettings.LinkUrl_EN_TERMS_OF_USE);
    }

    public void CALL_PRIVACY()
    {
        Application.OpenURL(Net_ST.I.m_LANG == "ko" ? G.BuildSettings.LinkUrl_KO_PRIVACY : G.BuildSettings.LinkUrl_EN_PRIVACY);
    }

    private void Close()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }

        m_UI_SATATE = UI_STATE.CLOSE_ANI;

        GetComponent<UIPlayTween>().Play(true);

        // Binds the callback's first parameter to m_Callback_return, which Click_Apply or
        // Close_Back has already set, and queues the callback on the tween's onFinished so it runs
        // after the close animation. The READY_TOUCH check above means it is added only once per
        // popup.
        if (m_Callback_Btn != null)
        {
            m_Callback_Btn.parameters[0].obj = gameObject.GetComponent<ScriptPopupPolicy>();
            m_Callback_Btn.parameters[0].field = "m_Callback_return";
            EventDelegate.Add(GetComponent<UIPlayTween>().onFinished, m_Callback_Btn);
        }

        Debug.Log("약관동의 닫기 요청");

    }

    public void Closed()
    {
        // Destroys the popup only after the shadow has faded below 0.1 alpha.
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy(gameObject);
        }
    }
}
