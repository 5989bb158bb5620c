/*
 * Shows one mail in a popup. MailDetail_Init reads the mail's header tokens from a server message
 * into m_mail_detail and raises two flags. On the next Update, SetLayout fills the labels, builds
 * attachment rows and collapses empty sections, and then the item table is repositioned.
 * Attachments are parsed into m_dicAttach, which Design_AttachSlot and Click_Link read later.
 * Receiving and deleting go through the network and popup helpers, whose replies come back through
 * Event and CallBack, while m_UI_SATATE keeps touch, the back button and Close inactive until the
 * shadow fade-in ends.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class ScriptPopupMailDetail : MonoBehaviour, MonoBehaviour_Event
{
    public enum UI_STATE
    {
        CREATED,        // 최초 생성 상태
        READY_TOUCH, 	// 모든 연출끝, 터치가능
        CLOSE_ANI,      // 닫아짐연출
        CLOSED         // 닫아짐 완료
    };
    /// <summary>
    /// Moves from CREATED to READY_TOUCH in Update once the shadow tween stops, or in Event on any
    /// unhandled message. Close then sets CLOSE_ANI, and Closed sets CLOSED.
    /// </summary>
    public UI_STATE    m_UI_SATATE = UI_STATE.CREATED;
    private ScriptPopupMail m_mail_list;

    public GameObject m_sprite_shadow;
    public ScriptPopupMail.item_obj m_mail_detail;

    // UI
    public UILabel m_label_title;
    public UILabel m_label_sender;
    public UILabel m_label_date;
    public UILabel m_label_text;
    public GameObject m_banner;
    public UITexture m_banner_img;
    public GameObject m_group_link;
    public GameObject m_group_item;
    public GameObject m_group_text;
    public GameObject m_item_panel;
    public GameObject m_item_table;
    public GameObject m_row_item;

    /// <summary>
    /// Set by MailDetail_Init so that SetLayout runs on the next Update instead of inside the init
    /// call.
    /// </summary>
    private bool m_isNeedLayout = false;
    /// <summary>
    /// Set whenever rows or the banner change size; Update consumes it once, repositions the table
    /// and resets the scroll view.
    /// </summary>
    private bool m_tableRepaint = false;

    /// <summary>
    /// Holds attachment entries keyed by their left side: "gold:100,1005:2" gives gold→100 and
    /// 1005→2. Only the first occurrence of a key is kept.
    /// </summary>
    private Dictionary<string, string> m_dicAttach = new Dictionary<string, string>();

    // Use this for initialization
    void Start()
    {
        m_UI_SATATE = UI_STATE.CREATED;
        m_row_item.SetActive(false);
    }

    public void CallBack(string _type)
    {
        Debug.Log("CallBack: "+_type);
        switch(_type)
        {
            // Reached directly from Click_Delete, or as the confirm reply of its Yes/No popup. The
            // list removal is skipped when MailDetail_Init got no list.
            case "ok_메일지운다": // 메일 삭제 ok
                if( m_mail_list != null )
                    m_mail_list.MailRemove(m_mail_detail.mail_id);
                Close();
                break;
            default:
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Layout runs before the table repaint, so rows that SetLayout adds are positioned in the
        // same frame.
        if (m_isNeedLayout)
        {
            SetLayout();
            m_isNeedLayout = false;
        }

        if (m_tableRepaint)
        {
            m_tableRepaint = false;
            m_item_table.GetComponent<UITable>().Reposition();
            m_item_panel.GetComponent<UIScrollView>().ResetPosition();
        }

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
        // 백버튼 가로채기
        if (m_UI_SATATE == UI_STATE.READY_TOUCH)
        {
            if (STM.I.Is_PRESS_BACK(this))
            {
                Close();
            }
        }
    }

    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        switch ( _msg_type )
        {
            case MSG_TYPE.MAIL_READ: //수령
                switch ( _msg.NextToken() )
                {
                    // A successful receipt collapses the item group the same way SetLayout does
                    // for a mail without items, which also makes Click_Delete skip its
                    // confirmation.
                    case "ok":
                        m_group_link.GetComponent<UISprite>().rightAnchor.absolute = 11;
                        m_group_text.GetComponent<UISprite>().rightAnchor.absolute = 11;
                        m_group_item.GetComponent<UISprite>().width = 0;
                        m_group_item.SetActive(false);
                        STM.I.PopupOk(this, transform, @"첨부 아이템 수령", @"아이템을 수령하였습니다.", @"CallBack", @"ok_수령");
                        break;
                    case "fail":
                        STM.I.PopupOk(this, transform, @"아이템 수령 실패", "아이템을 수령할 공간이\r\n 부족합니다.", @"CallBack", @"ok_수령실패");
                        break;
                }
                break;
            default:
                STM.I.Default_Event(this, transform, _msg_type, _msg);
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
        }
    }

    public void MailDetail_Init(ScriptPopupMail _list, string _mail_id, MSG_paser msg)
    {
        // With no id, nothing is stored and neither layout flag is set.
        if (String.IsNullOrEmpty(_mail_id))
            return;

        // 메일 헤더 텍스트를 저장한다.
        try
        {
            m_mail_list = _list;
            m_mail_detail = new ScriptPopupMail.item_obj();
            m_mail_detail.mail_id = _mail_id;
            // Tokens are read in a fixed order: date, sender id, sender nickname, title, body,
            // attachment list. A failing token, such as a date not in yyyy-MM-dd-HH-mm form, ends
            // parsing there and is only logged.
            m_mail_detail.date = DateTime.ParseExact(msg.NextToken(), "yyyy-MM-dd-HH-mm",
                                               CultureInfo.InvariantCulture, DateTimeStyles.None);
            m_mail_detail.is_new = false;
            m_mail_detail.sender_id = msg.NextToken();
            m_mail_detail.sender_nick = msg.NextToken();
            m_mail_detail.title = msg.NextToken();
            m_mail_detail.text = msg.NextToken();
            // Line breaks are stripped so they cannot end up inside a key or value when SetLayout
            // splits the list.
            m_mail_detail.attach = msg.NextToken().Replace("\r", string.Empty).Replace("\n", string.Empty).Trim();

            string[] _label = m_mail_detail.title.Split(':');
            // Only the part after the first colon is shown when there is one: "notice:Hello" shows
            // "Hello", "a:b:c" shows "b", and a title without a colon is shown whole.
            m_label_title.text = _label[_label.Length>1? 1 : 0];
        }
        catch (Exception e)
        {
            Debug.LogError("MailDetail_Parsing 파싱 에러:" + e.Message);
        }
        m_tableRepaint = true;
        m_isNeedLayout = true;
    }

    public void SetLayout()
    {
        bool has_link = false;
        bool has_item = false;
        string[] _label = m_mail_detail.title.Split(':');
        m_label_title.text = _label[_label.Length > 1 ? 1 : 0];
        m_label_sender.text = m_mail_detail.sender_nick;
        m_label_date.text = m_mail_detail.date.ToString("yyyy'/'MM'/'dd HH':'mm");
        m_label_text.text = m_mail_detail.text;

        try
        {
            // 수령 아이템 목록 보기
            m_dicAttach.Clear();
            // Outer commas are trimmed and empty entries skipped, so ",gold:100,," yields only
            // gold:100. An entry without a colon throws, and the catch logs it and leaves the
            // remaining entries unprocessed.
            string[] key_val = m_mail_detail.attach.Trim(new char[] { ',' }).Split(',');
            foreach (string k_v in key_val)
            {
                // 비어 있는 값
                if (String.IsNullOrEmpty(k_v))
                    continue;

                string _key = k_v.Trim().Split(':')[0];
                string _val = k_v.Trim().Split(':')[1];
                if (m_dicAttach.ContainsKey(_key))
                    continue;
                else
                    m_dicAttach.Add(_key, _val);

                switch (_key)
                {
                    case "url":
                        has_link = true;
                        break;
                    case "img":
                        has_link = true;
                        StartCoroutine(ImageLoad(m_banner, "http://" + _val));
                        break;
                    // Any other key counts as an item; has_item is set even when no row can be
                    // built for it.
                    default:
                        has_item = true;
                        GameObject row = Design_AttachSlot(_key);
                        if (row == null)
                            break;
                        row.name = _key;
                        row.transform.parent = m_item_table.transform;
                        row.transform.localScale = m_item_table.transform.localScale;
                        row.SetActive(true);
                        break;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("SetLayout 에러:"+e.Message);
        }

        // Sections without content shrink to zero and are hidden. The remaining groups are
        // re-anchored 11 units from the edge to take the freed space.
        if( !has_link )
        {
            m_group_text.GetComponent<UISprite>().topAnchor.absolute = 11;
            m_group_link.GetComponent<UISprite>().height = 0;
            m_group_link.SetActive(false);
        }
        if( !has_item)
        {
            m_group_link.GetComponent<UISprite>().rightAnchor.absolute = 11;
            m_group_text.GetComponent<UISprite>().rightAnchor.absolute = 11;
            m_group_item.GetComponent<UISprite>().width = 0;
            m_group_item.SetActive(false);
        }
    }

    /// <summary>
    /// Maps gold, gem and heart to rows 0, 1 and 2 of the "item" table, and a numeric key to the
    /// row whose column 0 matches it. A non-numeric or unknown key gives null. The key must already
    /// be in m_dicAttach, since the count label is read from there.
    /// </summary>
    private GameObject Design_AttachSlot(string _key)
    {
        int itemRow = -1;
        switch (_key)
        {
            case "gold":
                itemRow = 0;
                break;
            case "gem":
                itemRow = 1;
                break;
            case "heart":
                itemRow = 2;
                break;
            default:
                int item_id = 0;
                if( int.TryParse(_key, out item_id) == false )
                    return null;
                itemRow = STM.I.Table_FindRow("item", 0, item_id.ToString());
                break;
        }

        // 서버와 클라이언트간 정의 불일치
        if (itemRow == -1)
        {
            Debug.LogError("Design_AttachSlot 에러 {서버와 클라간 아이템 테이블 불일치 [id:"+_key+"]}");
            return null;
        }

        // Columns of the matched row: 4 gives the name, 2 the atlas path under NguiAtlas, and 3
        // the sprite name.
        GameObject _row = Instantiate(m_row_item);
        _row.transform.Find("Label_아이템명").GetComponent<UILabel>().text = STM.I.Table_Text("item", 4, itemRow);
        _row.transform.Find("Label_갯수").GetComponent<UILabel>().text = "x" + m_dicAttach[_key];
        string atlasPath = "NguiAtlas/" + STM.I.Table_Text("item", 2, itemRow);
        _row.transform.Find("Sprite_아이콘").GetComponent<UISprite>().atlas = Resources.Load(atlasPath, typeof(UIAtlas)) as UIAtlas;
        _row.transform.Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = STM.I.Table_Text("item", 3, itemRow);

        return _row;
    }

    /// <summary>
    /// Waits for the download; on an error the banner is left as it was. On success the texture
    /// goes to m_banner_img, and the target's sprite and collider take its height, which is why a
    /// table repaint is requested.
    /// </summary>
    private IEnumerator ImageLoad(GameObject target, string url)
    {
        if (url == null)
        {
            yield return new WaitForEndOfFrame();
        }

        using (WWW www = new WWW(url))
        {
            while (!www.isDone)
            {
                yield return www;
            }

            if (www.error != null)
                yield break;

            Texture2D tex = www.texture;
            Debug.LogWarning("www tex : " + tex.width);
            m_banner_img.mainTexture = tex;
            target.GetComponent<UISprite>().height = tex.height;
            target.GetComponent<BoxCollider>().size = new Vector3(
                target.GetComponent<BoxCollider>().size.x, tex.height, 0);
            target.SetActive(true);
            m_tableRepaint = true;
        }

        yield return new WaitForEndOfFrame();
    }

    // 기타 버튼 관련
    public void Click_Receive()
    {
        Net_ST.I.Call_MailRead(this, m_mail_detail.mail_id);
    }

    public void Click_Delete()
    {
        // An active item group means the attachments have not been received, so deletion asks for
        // confirmation first.
        if (m_group_item.activeInHierarchy )
            STM.I.PopupYesNo(this, transform, @"메일 삭제 경고", "수령하지 않은 아이템이 있습니다.\n정말 삭제 하시겠습니까?", "CallBack", "ok_메일지운다");
        else
            CallBack("ok_메일지운다");
    }

    public void Click_Link()
    {
        if (m_dicAttach.ContainsKey("url") == false)
            return;
        Application.OpenURL("http://" + m_dicAttach["url"]);
    }

    public void Close()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
            return;
        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        gameObject.GetComponent<UIPlayTween>().Play(true);
        Debug.Log("메일상세 닫기 요청");
    }

    public void Closed()
    {
        // 잔상제거용 아주 살짝 보이게함
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f )
        {
            // Calls made while the shadow alpha is still 0.1 or more do nothing, so the object is
            // destroyed only near the end of the fade.
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy(gameObject);
        }
    }
}
