using UnityEngine;

public class ScriptOfflineGuard : MonoBehaviour {

    // 미리보기용 오브젝트
    public GameObject m_Icon;

    GameObject m_InstantIcon;

    // 끔 기능 관련(이 디바이스 기준)
    bool m_isOnline = true;



    // Use this for initialization
    void Start () {
        
        // 쌩 프리팹이므로 돌파
        if(m_Icon == null)
        {
            return;
        }
        
        // 아이콘 표시 여부 설정
        m_InstantIcon = Instantiate(m_Icon);
        m_InstantIcon.SetActive(false);
        m_InstantIcon.transform.parent = transform.parent;

        // NGUI 버튼일 경우..
        if (transform.GetComponent<AF_NGUI>() != null)
        {
            m_InstantIcon.GetComponent<UISprite>().depth = transform.GetComponent<AF_NGUI>().depth + 1;
        }
        else
        {
            m_InstantIcon.GetComponent<UISprite>().depth = transform.GetComponent<UISprite>().depth + 1;
        }
    }
    void Update () {
        
        // 쌩 프리팹이므로 돌파
        if(m_InstantIcon == null)
        {
            return;
        }
        
        if( m_InstantIcon != null)
        {
            // 크기 일치
            m_InstantIcon.transform.localScale = transform.localScale;
            m_InstantIcon.transform.localPosition = transform.localPosition + new Vector3(0,0,-1);
        }

        //-----------------------------------

        // 네크워크 연결 상태인 경우에만 ON
        bool isOnline = Net_ST.I.IsConnect();
        if (m_isOnline != isOnline)
        {
            m_isOnline = isOnline;

            // 색 보정
            Color c = GetComponent<UIButton>().defaultColor;
            c.a = (m_isOnline == true) ? 1.0f : 0.2f;
            GetComponent<UIButton>().defaultColor = c;

            // 기능 보정
            GetComponent<UIButton>().enabled = m_isOnline;

            if (m_InstantIcon != null)
            {
                m_InstantIcon.SetActive(!m_isOnline);
            }
        }
    }

    void OnEnable()
    {
        
        // 쌩 프리팹이므로 돌파
        if(m_InstantIcon == null)
        {
            return;
        }

        // 오프라인일 경우에 활성화시 보정
        if (Net_ST.I.IsConnect() == false && m_InstantIcon != null)
        {
            m_InstantIcon.SetActive(true);
        }
    }
    void OnDisable()
    {
        
        // 쌩 프리팹이므로 돌파
        if(m_InstantIcon == null)
        {
            return;
        }

        // 오프라인일 경우에 비활성화시 보정
        if (Net_ST.I.IsConnect() == false && m_InstantIcon != null)
        {
            m_InstantIcon.SetActive(false);
        }
    }    
    void OnDestroy()
    {
        if (m_InstantIcon != null)
        {
            Destroy(m_InstantIcon);
        }
    }
}
