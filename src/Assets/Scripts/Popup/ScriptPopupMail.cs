/*
 * Shows a mail inbox popup that asks the server for a page of mail, builds one list row per mail
 * from the token reply, and lets the player open, claim or delete mail. Requests go out through
 * Net_ST and replies come back through Event, which parses lists, opens detail popups or shows
 * result dialogs and returns the state to READY_TOUCH. Rows are kept in two dictionaries under the
 * same "Item_N" key: m_dicRow holds the row object and m_dicProduct the parsed data, so every add
 * or remove must touch both. Layout changes only set m_tableRepaint, and Update then repositions
 * the table once. Click handlers and Close act only in READY_TOUCH.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class ScriptPopupMail : MonoBehaviour, MonoBehaviour_Event {

    /// <summary>
    /// Lifecycle: CREATED while the open tween plays, READY_TOUCH when input is accepted, CLOSE_ANI
    /// during the close tween, CLOSED just before the object is destroyed.
    /// </summary>
    public enum UI_STATE
    {
        CREATED, READY_TOUCH, CLOSE_ANI, CLOSED
    }

    public enum ROW_TYPE
    {
        ITEM, MSG, VISIT
    }

    /// <summary>
    /// Parsed mail entry; type comes from the tag before the first colon of the server title, and
    /// title keeps only the text after that tag.
    /// </summary>
    public struct item_obj
    {
        public ROW_TYPE type;

        public string mail_id;
        public DateTime date;
        public bool is_new;
        public string sender_id;
        public string sender_nick;
        public string title;
        public string text;
        public string attach;
    };

    public UI_STATE			m_UI_SATATE = UI_STATE.CREATED;

    public GameObject       m_MailDetail;
    public GameObject       m_sprite_shadow;
    public GameObject       m_item_panel;
    public GameObject       m_item_table;

    public GameObject       m_row_item;
    public GameObject       m_row_msg;
    public GameObject       m_row_visit;

    /// <summary>
    /// Set by LoadMailList and used by MailParsing as the cap on how many entries it reads.
    /// </summary>
    private int   m_mail_length;            //요청한 메일의 갯수
    private int   m_mail_full;              //서버에 있는 메일 전체 갯수

    /// <summary>
    /// Set after rows are added or removed; Update clears it and lays the table out, so several
    /// changes in one frame cause one layout pass.
    /// </summary>
    private bool m_tableRepaint;

    /// <summary>
    /// Both dictionaries use the row name "Item_N" as key, and Click_ViewDetail looks up
    /// m_dicProduct by the clicked row object's name.
    /// </summary>
    Dictionary<string, GameObject> m_dicRow = new Dictionary<string, GameObject>();
    Dictionary<string, item_obj> m_dicProduct = new Dictionary<string, item_obj>();

    /// <summary>
    /// Saved by Click_ViewDetail so MailDetail can pass the id on when the MAIL_GET reply arrives.
    /// </summary>
    string m_click_mail_id = string.Empty;

    void Start ()
    {
        // The first 20 mails are requested at once; Update requests the same 20 again when the
        // opening tween ends.
        m_UI_SATATE = UI_STATE.CREATED;

        //서버로 부터 최신으로 열 식별자 배치하기
        LoadMailList(0, 20);
        
        // The three rows are templates that MailParsing clones, so they are hidden and only clones
        // are shown.
        m_row_item.SetActive(false);
        m_row_msg.SetActive(false);
        m_row_visit.SetActive(false);
    }


    
    //버튼 클릭시 상호작용 관련 제가 사용하는 함수입니다 건들지 마세요
    //---------------------------------------------------------------------
    public void CallBack (string _type)
    {
        Debug.Log("CallBack: " + _type);

        switch (_type)
        {
        case "ok_새메일":
            break;

        case "ok_읽은메일지운다":
            string tmp_mail_ids = string.Empty;

            // Keys are copied first because removing from a Dictionary while enumerating its Keys
            // throws InvalidOperationException.
            List<string> tmp_remove_list = new List<string>();
            foreach (string RemoveKey in m_dicRow.Keys) tmp_remove_list.Add(RemoveKey);
            
            foreach (string target in tmp_remove_list)
            {
                // Rows whose new-mail badge is still shown are kept; an error on one row is logged
                // and the loop moves to the next.
                try
                {
                    //읽지 않는 새로운 메일 이라면 스킵
                    if (m_dicRow[target].transform.Find("Sprite_새메일").gameObject.activeInHierarchy) continue;

                    // Ids are joined with "|", so ids "a" then "b" give "a|b"; the empty check
                    // keeps a separator off the front.
                    tmp_mail_ids += (string.IsNullOrEmpty(tmp_mail_ids) ? string.Empty : "|") + m_dicProduct[target].mail_id;

                    //UI에서 제거
                    Destroy(m_dicRow[target]);
                    m_dicRow.Remove(target);
                    m_dicProduct.Remove(target);
                }
                catch (Exception e) { Debug.LogError("ok_읽은메일지운다 에러:" + e.Message); }
            }

            m_tableRepaint = true;

            // The server is called only when at least one read row was removed.
            if (!string.IsNullOrEmpty(tmp_mail_ids)) Net_ST.I.Call_MailDel(this, tmp_mail_ids);
                
            break;
        }
    }
    //---------------------------------------------------------------------



    void Update()
    {
        //리스트 갱신이 필요한지 체크
        if (m_tableRepaint == true)
        {
            m_tableRepaint = false;
            // This runs a frame after the flag is set, by which time objects passed to Destroy are
            // gone, so only the remaining rows are laid out.
            m_item_table.GetComponent<UITable>().Reposition();
            m_item_panel.GetComponent<UIScrollView>().ResetPosition();
        }

        switch (m_UI_SATATE)
        {
            // The shadow's TweenAlpha disabling itself is taken as the end of the opening
            // animation.
            case UI_STATE.CREATED:
                //UI 표시가 완료되었는지 감시해서 터치이벤트 받음
                if (!m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled)
                {
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                    LoadMailList(0, 20);    //서버로 부터 최신으로 열 식별자 배치하기
                }
                break;

            case UI_STATE.READY_TOUCH:
                break;
        }

        // The back key closes the popup only while input is accepted.
        if (m_UI_SATATE == UI_STATE.READY_TOUCH)
        {
            if (STM.I.Is_PRESS_BACK(this))
            {
                Close();
                return;
            }
        }
    }

    /// <summary>
    /// Called with each server reply; every case returns the state to READY_TOUCH except a
    /// MAIL_READ reply whose first token is neither "ok" nor "fail", which leaves the state as it
    /// was.
    /// </summary>
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        switch (_msg_type)
        {
            case MSG_TYPE.MAIL_LIST:
                MailParsing(_msg);
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
            case MSG_TYPE.MAIL_GET:
                MailDetail(_msg);
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
            case MSG_TYPE.MAIL_DEL:
                STM.I.PopupOk(
                    this,
                    transform,
                    "메일 삭제",
                    "메일이 삭제 되었습니다.",
                    "CallBack",
                    "ok_삭제");
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                m_tableRepaint = true;
                break;

            case MSG_TYPE.MAIL_READ:
                switch (_msg.NextToken())
                {
                    case "ok":
                        STM.I.PopupOk(
                            this,
                            transform,
                            "모두 받기",
                            "메일의 데이터를 모두 받았습니다.",
                            "CallBack",
                            "ok_수령");
                        m_UI_SATATE = UI_STATE.READY_TOUCH;
                        break;

                    case "fail":
                        STM.I.PopupOk(
                            this, 
                            transform, 
                            "받기 실패",
                            "인벤내 공간이 부족합니다.", 
                            "CallBack", 
                            "ok_수령실패");
                        // A failed claim restores each row's badge from its stored is_new, undoing
                        // Click_Mail_ReceiveAll, which hid them all.
                        foreach (string key in m_dicRow.Keys) m_dicRow[key].transform.Find("Sprite_새메일").gameObject.SetActive(m_dicProduct[key].is_new);
                        m_UI_SATATE = UI_STATE.READY_TOUCH;
                        break;
                }
                break;

            default:
                // Other message types go to STM's shared handler.
                STM.I.Default_Event(this, transform, _msg_type, _msg);
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
        }
    }


    //메일함 목록 요청하기
    private void LoadMailList(int _startPos, int _length)
    {
        m_mail_length = _length;
        Net_ST.I.Call_MailList(this, _startPos, _length);
    }



    /// <summary>
    /// Removes the row locally before asking the server to delete it; the MAIL_DEL reply only shows
    /// a dialog.
    /// </summary>
    public void MailRemove(string _mail_id)
    {
        //ID에 대한 UI 찾아서 제거하기
        string target_row = string.Empty;
        // Linear search by mail id; if none matches, target_row stays empty and the m_dicRow
        // lookup below throws KeyNotFoundException before any server call.
        foreach (string RemoveKey in m_dicProduct.Keys) 
        {
            if (m_dicProduct[RemoveKey].mail_id == _mail_id)
            {
                target_row = RemoveKey;
                break;
            }
        }

        Destroy(m_dicRow[target_row]);
        m_dicRow.Remove(target_row);
        m_dicProduct.Remove(target_row);

        m_tableRepaint = true;

        Net_ST.I.Call_MailDel(this, _mail_id);
    }
    /// <summary>
    /// Reads a total count, then per mail seven tokens in order: id, date as yyyy-MM-dd-HH-mm,
    /// is_new as a bool, sender id, sender nick, title and attach. With _isAppend false, existing
    /// rows and data are cleared first.
    /// </summary>
    private void MailParsing(MSG_paser msg, bool _isAppend = false)
    {
        //처음부터 읽상인경우
        if (_isAppend == false)
        {
            //미리 생성된 데이터 목록 삭제하기
            m_dicProduct.Clear();

            //미리 생설된 데이터 UI 삭제하기
            foreach (GameObject target in m_dicRow.Values) Destroy(target);
            m_dicRow.Clear();
        }
        
        m_tableRepaint = true;
        //뱃지 수량 변경이 필요한지 체크하기위한 변수
        int tmp_isNew = 0;

        m_mail_full = int.Parse(msg.NextToken());       //몇개의 메일이 있는지 갖고오기
        // If the server reports 35 mails and 20 were requested, 20 entries are read; if it reports
        // 5, only 5.
        int tmp_list_full = Math.Min(m_mail_full, m_mail_length);   //서버에 요청한 리스트의 총 수량
        for (int ii = 0; ii < tmp_list_full; ii++)
        {
            try
            {
                string mail_id = msg.NextToken();
                // An empty id ends the loop early when the reply holds fewer entries than the
                // count.
                if (string.IsNullOrEmpty(mail_id)) break;

                item_obj temp_data;
                temp_data = new item_obj();
                
                //분석
                temp_data.mail_id = mail_id;
                temp_data.date = DateTime.ParseExact(msg.NextToken(), "yyyy-MM-dd-HH-mm", CultureInfo.InvariantCulture);
                temp_data.is_new = bool.Parse(msg.NextToken());
                if (temp_data.is_new) tmp_isNew++;

                temp_data.sender_id = msg.NextToken();
                temp_data.sender_nick = msg.NextToken();
                temp_data.title = msg.NextToken();
                temp_data.attach = msg.NextToken().Trim();

                //타이틀을 파싱해서 첲머리 글꼴로 UI 갱신
                string[] titles_parse = temp_data.title.Split(new char[] { ':' }, 2);
                // Splitting into at most 2 parts keeps later colons: "m:Hi: there" gives tag "m"
                // and title "Hi: there"; a title with no colon stays whole, becomes its own tag
                // and falls to the ITEM case with a warning.
                temp_data.title = titles_parse[(titles_parse.Length > 1) ? 1 : 0];

                // Row keys come from the loop index, so every parse numbers its rows from Item_0.
                string tmp_row_name = "Item_" + ii;
                GameObject tmp_new;
                switch (titles_parse[0])
                {
                    case "v":
                        temp_data.type = ROW_TYPE.VISIT;
                        tmp_new = Design_Init(Instantiate(m_row_visit) as GameObject, temp_data);
                        break;
                    case "m":
                        temp_data.type = ROW_TYPE.MSG;
                        tmp_new = Design_Init(Instantiate(m_row_msg) as GameObject, temp_data);
                        break;
                    case "i":
                    default:
                        temp_data.type = ROW_TYPE.ITEM;
                        tmp_new = Design_Init(Instantiate(m_row_item) as GameObject, temp_data);
                        if (titles_parse[0] != "i") Debug.LogWarning("경고: [" + temp_data.title + "] 메일의 타이틀이 타입구분 지정자가 빠져있음");
                        break;
                } 

                // Only a key not yet present gets the clone named, parented under the table,
                // scaled and shown.
                if (m_dicRow.ContainsKey(tmp_row_name) == false)
                {
                    tmp_new.name = tmp_row_name;
                    tmp_new.transform.parent = m_item_table.transform;
                    tmp_new.transform.localScale = m_item_table.transform.localScale;
                    tmp_new.SetActive(true);

                    m_dicRow.Add(tmp_row_name, tmp_new);
                }

                if (m_dicProduct.ContainsKey(tmp_row_name) == false)
                {
                    m_dicProduct.Add(tmp_row_name, temp_data);
                }

            }
            catch (Exception e)
            {
                // The error is rethrown after logging, so the rest of the entries are skipped and
                // Event does not reach its state change for this reply.
                Debug.Log("ScriptPopupMail.파싱 [" + ii + "]열 에러:" + e.Message); throw;
            }

            
        }

        // The count covers only entries parsed in this call whose is_new was true.
        if (tmp_isNew > 0) STM.I.PopupOk(this,
            transform, 
            "새 메일 확인",
            "확인하지 않은 메일이 " + tmp_isNew + "통 있습니다.", 
            "CallBack", 
            "ok_새메일");
    }

    private GameObject Design_Init(GameObject _row, item_obj _obj)
    {
        _row.transform.Find("Label_수신일자").GetComponent<UILabel>().text = _obj.date.ToString("yyyy/MM/dd");

        _row.transform.Find("Sprite_새메일").gameObject.SetActive(_obj.is_new);

        Color tmp_col = _row.transform.Find("Button_확인").GetComponent<UISprite>().color;
        // New mail shows the confirm button at full alpha, read mail at half.
        tmp_col.a = (_obj.is_new == true) ? 1 : 0.5f;
        _row.transform.Find("Button_확인").GetComponent<UISprite>().color = tmp_col;

        // VISIT fills only the sender label, ITEM only the title, MSG both; a template lacking a
        // label its type uses makes Find return null and the GetComponent call throw.
        switch (_obj.type)
        {
            case ROW_TYPE.VISIT:
                _row.transform.Find("Label_발송자").GetComponent<UILabel>().text = _obj.sender_nick;
                break;
            case ROW_TYPE.ITEM:
                _row.transform.Find("Label_타이틀").GetComponent<UILabel>().text = _obj.title;
                break;
            case ROW_TYPE.MSG:
                _row.transform.Find("Label_타이틀").GetComponent<UILabel>().text = _obj.title;
                _row.transform.Find("Label_발송자").GetComponent<UILabel>().text = _obj.sender_nick;
                break;
        }

        return _row;
    }

    //상세정보 보기
    public void Click_ViewDetail(GameObject _val_1)
    {
        // Clicks before the list is ready or during closing are ignored.
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) return;

        // The clicked row object's name is the dictionary key set in MailParsing.
        m_click_mail_id = m_dicProduct[_val_1.name].mail_id;
        Net_ST.I.Call_MailGet(this, m_click_mail_id);
    }


    public void Click_ReadMail_Remove()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) return;

        // Read mail is removed only after the player confirms, through CallBack with "ok_읽은메일지운다".
        STM.I.PopupYesNo(
            this, 
            transform, 
            "메일 삭제 경고",
            "읽은 메일을 삭제 하시겠습니까?", 
            "CallBack", 
            "ok_읽은메일지운다");
    }


    public void Click_Mail_ReceiveAll()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) return;

        // Badges are hidden at once and every listed id, read or not, is sent; a "fail" MAIL_READ
        // reply puts the badges back.
        string tmp_mail_ids = string.Empty;

        List<string> tmp_remove_list = new List<string>();
        foreach (string RemoveKey in m_dicRow.Keys) tmp_remove_list.Add(RemoveKey);
            
        foreach (string target in tmp_remove_list)
        {
            try
            {
                m_dicRow[target].transform.Find("Sprite_새메일").gameObject.SetActive(false);

                tmp_mail_ids += (string.IsNullOrEmpty(tmp_mail_ids) ? string.Empty : "|") + m_dicProduct[target].mail_id;
            }
            catch (Exception e) {
                Debug.LogError("ok_모두받기 에러:" + e.Message); 
            }
        }

        // This is sent even when no rows exist, in which case the id string is empty.
        Net_ST.I.Call_MailRead(this, tmp_mail_ids);
    }

    //메일 상세정보 보여주기
    private void MailDetail(MSG_paser msg)
    {
        //고로그 팝업 띄우기
        GameObject new_popup = Instantiate(m_MailDetail) as GameObject;
        // The detail popup is parented to this popup and gets the unread reply tokens along with
        // the id saved by Click_ViewDetail.
        new_popup.SetActive(true);
        new_popup.transform.parent = transform;
        new_popup.transform.localScale = transform.localScale;

        //세부 값 갱신
        new_popup.GetComponent<ScriptPopupMailDetail>().MailDetail_Init(this, m_click_mail_id, msg);
    }




    //----------------------팝업 종료--------------------------------
    public void Close()
    {
        // Ignored outside READY_TOUCH, so a repeated close or one during opening does nothing.
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) return;

        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        GetComponent<UIPlayTween>().Play(true);
        Debug.Log("메일 닫기 요청");
    }

    public void Closed()
    {
        // The popup is destroyed only once the shadow's alpha is below 0.1; calls while it is
        // still visible leave the popup in place.
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy(this.gameObject);
        }
    }
    //-----------------------------------------------
}
