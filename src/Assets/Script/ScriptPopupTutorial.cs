/*
 * Page-by-page tutorial popup: each page is one sprite animation name from m_info_ani, with arrow
 * buttons and a page label kept in step by InfoReset. Init_Callback, if used, must run before
 * Start so that Start can clamp the start page. Closing hooks the optional callback onto the close
 * tween's finish.
 */
using UnityEngine;


public class ScriptPopupTutorial : MonoBehaviour, MonoBehaviour_Event
{
    public enum UI_STATE
    {
        CREATED,        //창이 생성된 상태
        READY_TOUCH,    //터치를 받을수 있는상태
        CLOSE_ANI,      //창이 닫히고 있는 상태
        CLOSED //창이 닫힌상태
    };
    public UI_STATE m_UI_SATATE;

    public GameObject m_sprite_shadow;
    public GameObject m_buttonOk;
    public GameObject m_buttonR;
    public GameObject m_buttonL;
    public UILabel    m_page_info;

    public AF_SPRITE_ANI m_info_ani;

    private int       m_pageNow;
    /// <summary>
    /// Replaced in Start by the number of animation names.
    /// </summary>
    private int       m_pageMax = 1;

    public string m_Callback_return;
    private EventDelegate m_Callback_Btn;

    /// <summary>
    /// The callback is stored only when sender and method name are both given.
    /// </summary>
    public void Init_Callback(MonoBehaviour _sender, string _Ok_method, string _Ok_return, int _start_page = 0)
    {
        if (_sender != null && _Ok_method != null)
        {
            m_Callback_return = _Ok_return;
            m_Callback_Btn = new EventDelegate(_sender, _Ok_method);
        }
        m_pageNow = _start_page;
    }

    void Start()
    {
        m_UI_SATATE = UI_STATE.CREATED;

        m_pageMax   = m_info_ani.Get_AniNAMEs().Count;
        // Clamps the start page to the last page: with 3 animations and start page 5, page 2 is
        // shown and labelled 3/3.
        m_pageNow   = Mathf.Min(m_pageMax-1, m_pageNow);
        m_page_info.text = (m_pageNow + 1) + "/" + m_pageMax;
        m_info_ani.SetAnimation(m_info_ani.Get_AniNAMEs()[m_pageNow]);
        InfoReset();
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
        if (m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
        {
            Close();
        }
    }

    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
    }

    /// <summary>
    /// On the last page this closes the popup; otherwise it moves one page on.
    /// </summary>
    public void Button_OK()
    {
        if(m_pageNow + 1 >= m_pageMax)
        {
            Close();
        }
        else
        {
            m_pageNow++;
            //정보처리 RFESET
            InfoReset();
        }
    }
    public void Button_BACK()
    {
        // Stays put on the first page.
        if (m_pageNow - 1 < 0)
        {
            return;
        }
        m_pageNow--;
        //정보처리 RFESET
        InfoReset();
    }
    /// <summary>
    /// Shows the right arrow only before the last page and the left arrow only after the first,
    /// then refreshes the label and animation.
    /// </summary>
    private void InfoReset()
    {
        //보이기 처리
        m_buttonR.SetActive(m_pageNow < m_pageMax - 1);
        m_buttonL.SetActive(m_pageNow >0);
        //페이지 정보 업데이트
        m_page_info.text = (m_pageNow + 1) + "/" + m_pageMax;
        //해당 페이지 스프라이트 아니메 처리
        m_info_ani.SetAnimation(m_info_ani.Get_AniNAMEs()[m_pageNow]);
    }

    public void Close()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }
        m_UI_SATATE                     = UI_STATE.CLOSE_ANI;
        GetComponent<UIPlayTween>().Play(true);

        // Binds parameter 0 to m_Callback_return and adds the callback to the tween's onFinished,
        // so it runs when the closing tween ends rather than at once.
        if (m_Callback_Btn != null)
        {
            m_Callback_Btn.parameters[0].obj = gameObject.GetComponent<ScriptPopupTutorial>();
            m_Callback_Btn.parameters[0].field = "m_Callback_return";
            EventDelegate.Add(GetComponent<UIPlayTween>().onFinished, m_Callback_Btn);
        }

        Debug.Log("튜토리얼 닫기 요청");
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
