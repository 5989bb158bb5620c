/*
 * Drives a modal popup with a title, a text and OK, cancel and close controls, built on NGUI
 * buttons and tweens. One of the init_ok or init_yes_no overloads is called first to fill the
 * labels and attach callbacks to the buttons and the shadow sprite; those callbacks receive the
 * popup's m_Ok_return or m_Cancel_return string as their first argument. Update waits until the
 * shadow's alpha tween is no longer active and enabled before accepting input, and a back press
 * then clicks the close button. Close plays the closing tween, and Closed destroys the object once
 * the shadow has faded.
 */
using UnityEngine;

public class ScriptPopupOk : MonoBehaviour
{
    public enum UI_STATE : int
    {
        CREATED = 0,
        READY_TOUCH,

        CLOSE_ANI,

        CLOSED
    };

    /// <summary>
    /// Starts at CREATED in Start, moves to READY_TOUCH in Update, to CLOSE_ANI in Close, and to
    /// CLOSED just before the object is destroyed.
    /// </summary>
    public UI_STATE m_UI_SATATE;

    public GameObject m_titleLabel;
    public GameObject m_textLabel;
    public GameObject m_sprite_shadow;

    public GameObject m_BtnOk;
    public string m_Ok_return;

    public GameObject m_BtnCancel;
    public string m_Cancel_return;

    public GameObject m_BtnClose;

    public void init_ok(MonoBehaviour _sender, string _Ok_method, string _Ok_return, string _title, string _text)
    {
        // With a null sender or method nothing is attached, but the layout and labels below are
        // still set, so the buttons do nothing when pressed.
        if (_sender != null && _Ok_method != null)
        {
            m_Ok_return = _Ok_return;

            EventDelegate Ok_DE = new EventDelegate(_sender, _Ok_method);

            // Binds the callback's first parameter to this component's m_Ok_return field, so the
            // called method receives the string stored just above. The same delegate goes on the
            // OK button, the close button and the shadow, so every way out reports the OK value.
            Ok_DE.parameters[0].obj = gameObject.GetComponent<ScriptPopupOk>();
            Ok_DE.parameters[0].field = "m_Ok_return";

            EventDelegate.Add(m_BtnOk.GetComponent<UIButton>().onClick, Ok_DE);

            EventDelegate.Add(m_BtnClose.GetComponent<UIButton>().onClick, Ok_DE);

            EventDelegate.Add(m_sprite_shadow.GetComponent<UIEventTrigger>().onClick, Ok_DE);
        }

        // The cancel button is hidden below, so the OK button's left and right anchor offsets are
        // set to -115 and +115.
        m_BtnOk.GetComponent<UISprite>().leftAnchor.absolute = -115;
        m_BtnOk.GetComponent<UISprite>().rightAnchor.absolute = +115;

        m_BtnCancel.SetActive(false);

        m_titleLabel.GetComponent<UILabel>().text = _title;
        m_textLabel.GetComponent<UILabel>().text = _text;
    }

    /// <summary>
    /// Attaches the given delegate as is, with no parameter binding, to the same three controls as
    /// the string overload.
    /// </summary>
    public void init_ok(MonoBehaviour _sender, EventDelegate _ok_ED, string _title, string _text)
    {
        if(_ok_ED != null)
        {
            EventDelegate.Add(m_BtnOk.GetComponent<UIButton>().onClick, _ok_ED);

            EventDelegate.Add(m_BtnClose.GetComponent<UIButton>().onClick, _ok_ED);

            EventDelegate.Add(m_sprite_shadow.GetComponent<UIEventTrigger>().onClick, _ok_ED);
        }

        m_BtnOk.GetComponent<UISprite>().leftAnchor.absolute = -115;
        m_BtnOk.GetComponent<UISprite>().rightAnchor.absolute = +115;

        m_BtnCancel.SetActive(false);

        m_titleLabel.GetComponent<UILabel>().text = _title;
        m_textLabel.GetComponent<UILabel>().text = _text;
    }

    public void init_yes_no(MonoBehaviour _sender, EventDelegate eventYesBtn, EventDelegate eventNoBtn, string _title, string _text)
    {
        // Only delegates that have parameters get bound. m_Ok_return and m_Cancel_return are not
        // assigned here, so the bound value is whatever those fields already hold.
        if(eventYesBtn.parameters != null)
        {
            eventYesBtn.parameters[0].obj = gameObject.GetComponent<ScriptPopupOk>();
            eventYesBtn.parameters[0].field = "m_Ok_return";
        }
        EventDelegate.Add(m_BtnOk.GetComponent<UIButton>().onClick, eventYesBtn);

        if(eventNoBtn.parameters != null)
        {
            eventNoBtn.parameters[0].obj = gameObject.GetComponent<ScriptPopupOk>();
            eventNoBtn.parameters[0].field = "m_Cancel_return";
        }
        EventDelegate.Add(m_BtnCancel.GetComponent<UIButton>().onClick, eventNoBtn);

        // Closing through the close button or the shadow counts as a No.
        EventDelegate.Add(m_BtnClose.GetComponent<UIButton>().onClick, eventNoBtn);

        EventDelegate.Add(m_sprite_shadow.GetComponent<UIEventTrigger>().onClick, eventNoBtn);

        m_titleLabel.GetComponent<UILabel>().text = _title;
        m_textLabel.GetComponent<UILabel>().text = _text;
    }

    public void init_yes_no(MonoBehaviour _sender, string _Yes_method, string _Yes_return, string _No_method, string _No_return
        , string _title, string _text)
    {
        if (_sender != null && _Yes_method != null)
        {
            m_Ok_return = _Yes_return;
            m_Cancel_return = _No_return;

            EventDelegate Ok_DE = new EventDelegate(_sender, _Yes_method);

            Ok_DE.parameters[0].obj = gameObject.GetComponent<ScriptPopupOk>();
            Ok_DE.parameters[0].field = "m_Ok_return";

            EventDelegate.Add(m_BtnOk.GetComponent<UIButton>().onClick, Ok_DE);

            // Without a No method the cancel button, close button and shadow get no callback,
            // although the cancel button stays visible.
            if (_No_method != null)
            {
                EventDelegate Cancel_DE = new EventDelegate(_sender, _No_method);

                Cancel_DE.parameters[0].obj = gameObject.GetComponent<ScriptPopupOk>();
                Cancel_DE.parameters[0].field = "m_Cancel_return";

                EventDelegate.Add(m_BtnCancel.GetComponent<UIButton>().onClick, Cancel_DE);

                EventDelegate.Add(m_BtnClose.GetComponent<UIButton>().onClick, Cancel_DE);

                EventDelegate.Add(m_sprite_shadow.GetComponent<UIEventTrigger>().onClick, Cancel_DE);
            }
        }

        m_titleLabel.GetComponent<UILabel>().text = _title;
        m_textLabel.GetComponent<UILabel>().text = _text;
    }

    // Use this for initialization
    void Start()
    {
        m_UI_SATATE = UI_STATE.CREATED;
    }

    // Update is called once per frame
    void Update()
    {
        switch (m_UI_SATATE)
        {
            case UI_STATE.CREATED:
                // A disabled alpha tween means the opening fade has ended, so input is accepted
                // from now on.
                if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false)
                {
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                }
                break;
        }

        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }

        // Back presses are ignored until READY_TOUCH. The simulated click runs whatever callbacks
        // the init call put on the close button.
        if (STM.I.Is_PRESS_BACK(this))
        {
            m_BtnClose.GetComponent<UIButton>().SendMessage("OnClick");
        }
    }

    public void Button_OK()
    {
    }

    public void Button_CANCEL()
    {
    }

    public void Close()
    {
        // Only the first request from READY_TOUCH plays the tween; repeats during CLOSE_ANI are
        // ignored.
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }

        m_UI_SATATE = UI_STATE.CLOSE_ANI;

        GetComponent<UIPlayTween>().Play(true);

        Debug.Log("확인팝업 닫기 요청");
    }

    public void Closed()
    {
        // Destroys the popup only when the shadow alpha is below 0.1, so a call while the shadow
        // is still visible does nothing.
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy(gameObject);
        }
    }
}
