/*
 * Text input popup: init_ok fills the title, text and hint and wires an optional callback.
 * Button_OK closes the popup and calls back with the stored return value plus the entered text.
 * Input is accepted only after the shadow fade tween stops.
 */
using UnityEngine;


public class ScriptPopupText : MonoBehaviour
{
    public enum UI_STATE
    {
        CREATED,        //창이 생성된 상태
        READY_TOUCH,    //터치를 받을수 있는상태
        CLOSE_ANI,      //창이 닫히고 있는 상태
        CLOSED,           //창이 닫힌상태
    };
    public UI_STATE     m_UI_SATATE;

    public UISprite     m_bodyFramel;
    public GameObject   m_titleLabel;
    public GameObject   m_textInput;
    public UILabel      m_textlabel;
    public GameObject   m_sprite_shadow;

    public GameObject m_BtnOk;

    public string m_Ok_return;
    private EventDelegate eventBtn;
    
    /// <summary>
    /// Builds the callback only when both sender and method name are given; parameter 0 is bound to
    /// this component's m_Ok_return field, so the callback receives that field's value at the
    /// moment it runs.
    /// </summary>
    public void init_ok(MonoBehaviour _sender, string _Ok_method, string _Ok_return, string _title, string _text = "", string _order = "", bool _isMultiLine = true)
    {
        if(_sender != null && _Ok_method != null)
        {
            m_Ok_return         = _Ok_return;
            eventBtn = new EventDelegate(_sender, _Ok_method);
            eventBtn.parameters[0].obj = gameObject.GetComponent<ScriptPopupText>();
            eventBtn.parameters[0].field = "m_Ok_return";
        }
        m_titleLabel.GetComponent<UILabel>().text   = _title;
        m_textInput.GetComponent<UIInput>().value       = _text;
        m_textInput.GetComponent<UIInput>().defaultText = _order;
        // 0 lets the label use any number of lines; 1 limits it to one.
        m_textlabel.maxLineCount = _isMultiLine ? 0 : 1;
        m_bodyFramel.height = 280;
    }

    void Start()
    {
        m_UI_SATATE     = UI_STATE.CREATED;        
    }
    
    void Update()
    {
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
        
        //퐆업 요청 처리
        if(m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
        {
            Close();
        }
    }

    public void Button_OK()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }
        // Close runs first and switches the state, so a second press is ignored.
        Close();
        // Appends the input after a '|'; for example, return ok_name and input abc give
        // ok_name|abc.
        m_Ok_return     += "|" + m_textInput.GetComponent<UIInput>().value;
        if (eventBtn != null)
        {
            eventBtn.Execute();
        }
    }

    public void Close()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }
        m_UI_SATATE                     = UI_STATE.CLOSE_ANI;
        GetComponent<UIPlayTween>().Play(true);

        Debug.Log("텍스트팝업 닫기 요청");
    }
    /// <summary>
    /// Destroys the popup only once the shadow alpha is below 0.1.
    /// </summary>
    public void Closed()
    {
        if(m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_SATATE                 = UI_STATE.CLOSED;
            Destroy(gameObject);
        }
    }
}
