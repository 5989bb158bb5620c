/*
 * Shows full-screen event banners one at a time while the regular banner ad is hidden, restoring
 * the ad on destroy. Start requests a platform-specific event_urls list and loads the URLs the
 * user hid today. Event stores each banner that is not hidden under its image URL and starts a
 * coroutine to load its texture. Update shows the title of the banner at m_showNum and swaps in
 * its poster once loaded. Close steps to the next banner while one remains and only then plays the
 * closing tween and any callback, after which Closed destroys the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScriptPopupBannerBig : MonoBehaviour, MonoBehaviour_Event {

    public enum UI_STATE
    {
        // 다이얼로그를 생성
        CREATED,
        READY_TOUCH,
        CLOSE_ANI,
        CLOSED,
    }
    public UI_STATE m_UI_SATATE;

    public UIToggle m_toggle;
    public UILabel m_label_title;
    public GameObject m_texture_poster;
    public GameObject m_sprite_shadow;

    // 이벤트 배너는 한 번에 한 개만 뜸...(좌우로 넘김 비추)
    int m_showNum;

    // 이벤트 배너 정보
    class Obj_banner
    {
        public string m_link_img;
        public string m_link_move;
        public string m_link_title;
        public Texture2D m_banner;
    }

    // 닫기버튼 관련
    public string m_Callback_return;
    EventDelegate m_Callback_Btn;
    public void Init_Callback(MonoBehaviour _sender, string _Ok_method, string _Ok_return)
    {
        if (_sender != null && _Ok_method != null)
        {
            m_Callback_return = _Ok_return;
            m_Callback_Btn = new EventDelegate(_sender, _Ok_method);
        }
    }

    /// <summary>
    /// m_dicProduct keeps image URLs in server order and is indexed by m_showNum; eventImage maps
    /// each URL to its banner data.
    /// </summary>
    List<string> m_dicProduct = new List<string>();
    Dictionary<string, Obj_banner> eventImage = new Dictionary<string, Obj_banner>();
    /// <summary>
    /// Image URLs hidden for today. They are filled in Start only when the saved off date is the
    /// current day.
    /// </summary>
    List<string> m_ignoreList = new List<string>();

    // 파괴시 배너광고 다시 표시
    void OnDestroy()
    {
        G.Ads.BannerAd.SetViewStateRef(true);
    }

    void Start()
    {
        // 배너광고 숨기기
        G.Ads.BannerAd.SetViewStateRef(false);

        // URL 요청
        string target = string.Empty;
        // iOS requests the big_apple list; every other platform requests big_google.
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                target = "big_apple";
                break;

            default:
                target = "big_google";
                break;
        }
        Net_ST.I.Call_PublicValue(this, "event_urls|" + target);

        // 금일 내로 종료를 누른 애들 리스트를 참고
        if(System.DateTime.Now.ToString("yyyyMMdd") == Net_ST.I.LOADTEXT("BIG_BANNER_OFFTIME", "0"))
        {
            // The saved list is comma-joined image URLs and is read only while the saved yyyyMMdd
            // date equals today. On a later day the list starts empty, and the next save replaces
            // the old one.
            m_ignoreList = new List<string>(Net_ST.I.LOADTEXT("BIG_BANNER_OFFLIST", string.Empty).Split(','));
        }
    }

    void Update()
    {
        switch (m_UI_SATATE)
        {
            case UI_STATE.CREATED:
                if (!m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled)
                {
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                }
                break;
        }

        if (m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
        {
            Close();
        }

        // This runs only once an entry exists at m_showNum. The title is set every frame, but the
        // poster changes only after that banner's texture has arrived and is not already assigned.
        if(m_dicProduct.Count > m_showNum)
        {
            m_label_title.text = eventImage[m_dicProduct[m_showNum]].m_link_title;
            UITexture _poster = m_texture_poster.GetComponent<UITexture>();
            string _key = m_dicProduct[m_showNum];
            if (eventImage[_key].m_banner == null)
            {
                return;
            }

            if (_poster.mainTexture == eventImage[_key].m_banner)
            {
                return;
            }
            _poster.mainTexture = eventImage[_key].m_banner;
        }
    }

    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        switch (_msg_type)
        {
            case MSG_TYPE.PUBLIC_VALUE:
                Debug.Log("[URLs]:" + _msg.GetText());

                if (!_msg.NextToken().Equals("event_urls"))
                {
                    Debug.LogError("네트워크 에러 event_urls: 원하지않는값 전달");
                }

                // After the event_urls token come the banner count and then three tokens per
                // banner: title, image URL and click URL.
                int maxBanner = int.Parse(_msg.NextToken());
                for (int addOffset = 0; addOffset < maxBanner; addOffset++)
                {
                    Obj_banner _obj = new Obj_banner();
                    _obj.m_link_title = _msg.NextToken();
                    _obj.m_link_img = _msg.NextToken();
                    _obj.m_link_move = _msg.NextToken();

                    // Banners hidden today are skipped before they are stored, so m_showNum never
                    // reaches them.
                    if (m_ignoreList.Contains(_obj.m_link_img))
                    {
                        continue;
                    }

                    m_dicProduct.Add(_obj.m_link_img);
                    // The image URL is the key, so a repeated URL within one reply makes
                    // Dictionary.Add throw.
                    eventImage.Add(_obj.m_link_img, _obj);

                    StartCoroutine(this.ImageLoad(_obj.m_link_img));
                }

                // 배너를 전혀 참조하지 못했으면 종료
                if (m_dicProduct.Count == 0)
                {
                    // With nothing to show, the state is forced to READY_TOUCH so that Close
                    // passes its guard and goes straight to the closing tween.
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                    Close();
                }
                break;

            default:
                // After default handling, any other message type sets READY_TOUCH, so the popup
                // can still be closed.
                STM.I.Default_Event(this, this.transform, _msg_type, _msg);
            {
                // 서버연동에 실패했다면.. 반드시 이전상태로 돌아오도록 진행하기
                m_UI_SATATE = UI_STATE.READY_TOUCH;
            }
            break;
        }
    }

    IEnumerator ImageLoad(string url)
    {
        if (url != null)
        {
            yield return STM.I.Load_Texture(url, (result) =>
            {
                // 서버에서 이미지를 정상적으로 불러오지 못했을 경우를 대비해 널 체크
                if (result.m_texture != null)
                {
                    // A null texture leaves m_banner null, so Update keeps the current poster.
                    eventImage[url].m_banner = result.m_texture;
                }
            });

            yield return new WaitForEndOfFrame();
        }
    }

    // param="big_apple|6|버튼용 타이틀,이미지url,클릭url,등록일,만기일,노출순|버튼용 타이틀,이미지url,클릭url,등록일,만기일,노출순|버튼용 타이틀,이미지url,클릭url,등록일,만기일,노출순|버튼용 타이틀,이미지url,클릭url,등록일,만기일,노출순|버튼용 타이틀,이미지url,클릭url,등록일,만기일,노출순|버튼용 타이틀,이미지url,클릭url,등록일,만기일,노출순"

    public void Click_URL()
    {
        string _url = eventImage[m_dicProduct[m_showNum]].m_link_move;
        // An empty click URL skips both the log entry and opening the link.
        if (string.IsNullOrEmpty(_url))
        {
            return;
        }
        // 일단 크마정보 남긴다
        Net_ST.I.Call_LogAdd(this, "크로스마케팅-전면배너", 1);

        Application.OpenURL(_url);
    }

    public void Click_OffView()
    {
        if(m_ignoreList.Contains(eventImage[m_dicProduct[m_showNum]].m_link_img) == false)
        {
            m_ignoreList.Add(eventImage[m_dicProduct[m_showNum]].m_link_img);
        }
        // Both keys are written together, so the list and its date stay paired for the check in
        // Start. For example, hiding banners a and b today saves a,b with today's date.
        Net_ST.I.SAVETEXT("BIG_BANNER_OFFLIST", string.Join(",", m_ignoreList.ToArray()));
        Net_ST.I.SAVETEXT("BIG_BANNER_OFFTIME", System.DateTime.Now.ToString("yyyyMMdd"));

        // 누르자 마자 하기싫다고 알려주면 좋지 않음
        StartCoroutine(Close_delay());
    }

    IEnumerator Close_delay()
    {
        // After the delay, Close applies its usual rules, so the next banner appears if one
        // remains.
        yield return new WaitForUnscaledSeconds(0.3f);
        Close();
    }

    public void Close()
    {
        // Calls before the opening fade ends, or after closing has begun, are ignored.
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }

        // 광고가 하나 이상 남았다면 조금 더 띄우기
        if (m_dicProduct.Count > m_showNum + 1)
        {
            // While another banner remains, Close only advances. With three banners, the first two
            // calls move m_showNum from 0 to 1 and from 1 to 2, and the third plays the closing
            // tween. The toggle is cleared for each new banner.
            m_toggle.value = false;
            m_showNum++;

            return;
        }

        // 닫기 작업으로 전환
        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        this.GetComponent<UIPlayTween>().Play(true);

        if (m_Callback_Btn != null)
        {
            // The callback's first parameter reads this component's m_Callback_return field when
            // the closing tween finishes.
            m_Callback_Btn.parameters[0].obj = this.gameObject.GetComponent<ScriptPopupBannerBig>();
            m_Callback_Btn.parameters[0].field = "m_Callback_return";

            EventDelegate.Add(this.GetComponent<UIPlayTween>().onFinished, m_Callback_Btn);
        }

        Debug.Log("빅배너 닫기 요청");
    }

    public void Closed()
    {
        // The popup is destroyed only once the shadow alpha has dropped below 0.1.
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            // 닫힌 작업으로 전환
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy(this.gameObject);
        }
    }
}
