/*
 * Shows a ranking popup. Init sends a rank-info request and a request for the first 20 ranked
 * entries, and the server replies reach Event, which routes them to Parsing_Reward and
 * Parsing_Rank. Parsing_Reward fills m_listReward with reward tiers and the reset countdown.
 * Parsing_Rank fills the player's own line and clones one table row per entry, and both of these
 * call Set_ICON, which shows the first tier in m_listReward that the rank or points meet, so icons
 * appear only if the rank-info reply was parsed first. m_UI_SATATE gates closing: only READY_TOUCH
 * lets Close start the close tween, and Closed destroys the object after the shadow has faded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ScriptPopupRanking: MonoBehaviour, MonoBehaviour_Event {
    public enum ROW_TYPE {
        ITEM,
        MSG,
        VISIT,
    }
    public struct item_obj {
        public ROW_TYPE type;
        public string mail_id;
        public DateTime date;
        public bool is_new;
        public string sander_id;
        public string sander_nick;
        public string title;
        public string text;
        public string attach;
    }
    public enum REWARD_TYPE {
        PER_UP,
        POINT_UP,
        RANK_UP,
        RANK_DOWN,
    }
    /// <summary>
    /// One reward tier: type says how a_val is compared (percent, points or rank), item_row is the
    /// row in the "item" table whose icon is shown, or -1 while unresolved, and item_count is the
    /// amount shown after an "x".
    /// </summary>
    public struct reward_obj {
        public REWARD_TYPE type;
        public int a_val;
        public int item_row;
        public int item_count;
    }
    // UI 상태
    public enum UI_STATE {
        CREATED,
        READY_TOUCH,
        CLOSE_ANI,
        CLOSED,
    }

    public UI_STATE m_UI_SATATE;
    public UILabel m_titleLabel;
    public UILabel m_finishDayLabel;
    public GameObject m_sprite_shadow;
    public GameObject m_item_panel;
    public GameObject m_item_table;
    public GameObject m_row_rank;
    public UILabel m_info_full_user;
    // 정보 출력
    public UILabel m_my_rank;
    public UILabel m_my_nick;
    public UILabel m_my_point;
    public GameObject m_my_reward;


    /// <summary>
    /// Tiers are kept in server order, and Set_ICON takes the first one that matches, so this order
    /// decides which reward a rank shows.
    /// </summary>
    List<reward_obj> m_listReward = new List<reward_obj>();
    /// <summary>
    /// Offset of the requested page; Parsing_Rank numbers row i as m_rank_startPos + 1 + i, so with
    /// offset 0 the third row shows rank 3.
    /// </summary>
    int m_rank_startPos;
    int m_rank_length;
    string m_click_rank_type = string.Empty;
    /// <summary>
    /// Set by Parsing_Rank so that the next Update repositions the table and resets the scroll view
    /// after the new rows have been added.
    /// </summary>
    private bool m_tableRepaint;
    /// <summary>
    /// Text returned by GetText on the rank-info reply, handed unchanged to the detail popup by
    /// Show_RewardList.
    /// </summary>
    string m_reward_info = string.Empty;

    void Start() {
        m_UI_SATATE = UI_STATE.CREATED;
        // The row is a template that Parsing_Rank clones, so the template itself stays hidden.
        m_row_rank.SetActive(false);
    }
    /// <summary>
    /// Sends both requests at once; the replies come back through Event in whatever order the
    /// server sends them.
    /// </summary>
    public void Init(string _title, string _type) {
        m_click_rank_type = _type;
        Net_ST.I.Call_RankInfo(this, m_click_rank_type);
        LoadRank(0, 20);

        m_titleLabel.GetComponent<UILabel>().text = _title;
    }


    public void CallBack(string _type) {
        Debug.Log("CallBack: " + _type);
        switch (_type) {
            case "ok_방문": {
                    break;
                }
        }
    }
    
    void Update() {
        if (m_tableRepaint) {
            m_tableRepaint = false;
            m_item_table.GetComponent<UITable>().Reposition();
            m_item_panel.GetComponent<UIScrollView>().ResetPosition();
        }
        switch (m_UI_SATATE) {
            // CREATED moves to READY_TOUCH once the shadow's TweenAlpha has disabled itself; a
            // server reply handled in Event can move it there earlier.
            case UI_STATE.CREATED: {
                    //연출이 끝난경우
                    if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false) {
                        m_UI_SATATE = UI_STATE.READY_TOUCH;
                    }
                    break;
                }
            case UI_STATE.READY_TOUCH: {
                    break;
                }
        }
        // A back press closes only when touch is ready; Close checks the same state again.
        if (m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this)) {
            Close();
        }
    }


    /// <summary>
    /// 서버로 부터 답장이 옴
    /// </summary>
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg) {
        switch (_msg_type) {
            case MSG_TYPE.RANK_INFO: {
                    Parsing_Reward(_msg);
                    break;
                }
            // Every reply other than RANK_INFO unlocks touch, including the ones passed on to
            // STM.I.Default_Event.
            case MSG_TYPE.RANK_MY: {
                    Parsing_Rank(_msg);
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                    break;
                }
            default: {
                    STM.I.Default_Event(this, transform, _msg_type, _msg);
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                    break;
                }
        }
    }
    #region 메일 테이블처리


    void OnDragFinished() {
    }

    void LoadRank(int _startPos, int _length) {
        m_rank_startPos = _startPos;
        m_rank_length = _length;
        Net_ST.I.Call_RankMy(this, m_click_rank_type, m_rank_startPos, m_rank_length);
    }

    /// <summary>
    /// Expects a count token, then three tokens per tier: a type label, the threshold a_val, and a
    /// comma list of name:count pairs such as gold:100,gem:5. Only the first pair whose name
    /// resolves to an item row is kept, because of the break after the type switch, and a tier with
    /// no resolved pair is dropped. A parse error in any tier is logged and rethrown, which ends
    /// the whole parse.
    /// </summary>
    void Parsing_Reward(MSG_paser msg) {
        m_reward_info = msg.GetText();
        string _token = msg.NextToken();
        int _length = int.Parse(_token);
        m_listReward.Clear();
        for (int i = 0; i < _length; ++i) {
            try {
                reward_obj _new;
                _new = new reward_obj();
                _new.item_row = -1;
                string _type = msg.NextToken();
                _new.a_val = int.Parse(msg.NextToken());
                string[] rewards = msg.NextToken().Split(',');
                foreach (var item in rewards) {
                    string itemName = item.Split(':')[0];
                    _new.item_count = int.Parse(item.Split(':')[1]);
                    int _row = -1;
                    // "gold", "gem" and "heart" map to rows 0, 1 and 2; numeric names are looked
                    // up in column 0 of the "item" table, and any other name is skipped.
                    switch (itemName) {
                        case "gold": {
                                _row = 0;
                                break;
                            }
                        case "gem": {
                                _row = 1;
                                break;
                            }
                        case "heart": {
                                _row = 2;
                                break;
                            }
                        default: {
                                int _id = 0;
                                if (!int.TryParse(itemName, out _id)) {
                                        continue;
                                    }
                                _row = STM.I.Table_FindRow("item", 0, _id.ToString());
                                break;
                            }
                    }
                    if (_row == -1) {
                        Debug.LogError("Design_AttachSlot 에러 {서버와 클라간 아이템 테이블 불일치 [id:" + itemName + "]}");
                        continue;
                    }
                    _new.item_row = _row;
                    // A label that matches none of the cases leaves type at its default value,
                    // PER_UP.
                    switch (_type) {
                        case "A% 이내": {
                                _new.type = REWARD_TYPE.PER_UP;
                                break;
                            }
                        case "A점 이상": {
                                _new.type = REWARD_TYPE.POINT_UP;
                                break;
                            }
                        case "A위 이내": {
                                _new.type = REWARD_TYPE.RANK_UP;
                                break;
                            }
                        case "A위 이외": {
                                _new.type = REWARD_TYPE.RANK_DOWN;
                                break;
                            }
                    }

                    break;
                }
                if (_new.item_row != -1) m_listReward.Add(_new);
            } catch (Exception e) {
                Debug.Log("ScriptPopupMail.파싱 [" + i + "]열 에러:" + e.Message);
                throw;
            }
        }

        //초기화 끝나는 시간
        try {
            // The optional last token is the reset time as yyyy-MM-dd-HH, read as UTC and compared
            // with the local now. Example: 1 day 0 hours 5 minutes left gives "1d 5m "; zero days
            // or hours are left out, but minutes always appear, and they turn negative once the
            // time has passed. An empty token blanks the label; if reading or parsing throws, the
            // error is logged and the label keeps its text.
            string date = msg.NextToken();
            if (!string.IsNullOrEmpty(date)) {
                var diff = DateTime.ParseExact(date, "yyyy-MM-dd-HH", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal) - DateTime.Now;
                date = string.Empty;
                if (diff.Days > 0)
                    date += diff.Days + "d ";
                if (diff.Hours > 0)
                    date += diff.Hours + "h ";
                date += diff.Minutes + "m ";
            }
            m_finishDayLabel.text = date;
        } catch (Exception exception) {
            Debug.Log("랭킹 초기화가 없는 영구테이블:" + exception.Message);
        }
    }

    /// <summary>
    /// Reads "rank:point" for the player, the total user count and the row count, then a nick and a
    /// point for each row. A failure in the player's block is swallowed so the rows are still
    /// built; a failure in a row is logged and rethrown, so later rows are not added.
    /// </summary>
    void Parsing_Rank(MSG_paser msg) {
        m_tableRepaint = true;

        string myRanking = msg.NextToken();
        int fullCount = int.Parse(msg.NextToken());
        int length = int.Parse(msg.NextToken());

        try {
            m_info_full_user.text = fullCount.ToString();
            m_my_nick.text = STD.I.m_myNick;
            int rank = int.Parse(myRanking.Split(':')[0]);
            int point = int.Parse(myRanking.Split(':')[1]);
            STD.I.PLAYING_RANK = rank;
            m_my_rank.text = rank.ToString();
            m_my_point.text = point.ToString();
            Set_ICON(fullCount, rank, point, m_my_reward.transform);
        } catch {
        }

        for (int i = 0; i < length; ++i) {
            try {
                GameObject row = GameObject.Instantiate(m_row_rank);

                string nick = msg.NextToken();
                int rank = m_rank_startPos + 1 + i;
                int point = int.Parse(msg.NextToken());

                // A row whose nick equals the player's nick shows "my" instead of its number.
                row.transform.Find("Label_순위").GetComponent<UILabel>().text = nick == STD.I.m_myNick ? "my" : rank.ToString();
                row.transform.Find("Label_닉네임").GetComponent<UILabel>().text = nick;
                row.transform.Find("Label_점수").GetComponent<UILabel>().text = point.ToString();
                Set_ICON(fullCount, rank, point,row.transform.Find("Sprite_보상박스"));

                row.transform.parent = m_item_table.transform;
                row.transform.localScale = m_item_table.transform.localScale;
                row.SetActive(true);
            } catch (Exception e) {
                Debug.Log("ScriptPopupMail.파싱 [" + i + "]열 에러:" + e.Message);
                throw;
            }
        }
    }



    /// <summary>
    /// Walks m_listReward from index 0 and stops at the first tier the inputs meet. PER_UP uses an
    /// integer percent: rank 5 of 200 users gives 5*100/200 = 2, so a tier with a_val 10 matches.
    /// On a match it sets the count, the atlas from column 2 of the item row and the sprite name
    /// from column 3. If no tier matches, the icon is hidden. With an empty list the first index
    /// throws and the empty catch leaves the icon untouched, and a zero _userCount on a PER_UP tier
    /// ends the same way.
    /// </summary>
    public void Set_ICON(int _userCount,int _rank,int _point,Transform _icon) {
        try {
            int idx = 0;
            reward_obj reward = m_listReward[idx];
            bool loop = true;
            while (loop) {
                switch (reward.type) {
                    case REWARD_TYPE.PER_UP: {
                            if (_rank * 100 / _userCount <= reward.a_val) {
                                loop = false;
                            }
                            break;
                        }
                    case REWARD_TYPE.POINT_UP: {
                            if (_point >= reward.a_val) {
                                loop = false;
                            }
                            break;
                        }
                    case REWARD_TYPE.RANK_UP: {
                            if (_rank <= reward.a_val) {
                                loop = false;
                            }
                            break;
                        }
                    case REWARD_TYPE.RANK_DOWN: {
                            if (_rank > reward.a_val) {
                                loop = false;
                            }
                            break;
                        }
                }
                if (!loop) {
                    _icon.Find("Label_갯수").GetComponent<UILabel>().text = "x" + reward.item_count;
                    string _atlasPath = "NguiAtlas/"+STM.I.Table_Text("item", 2, reward.item_row);
                    _icon.Find("Sprite_아이콘").GetComponent<UISprite>().atlas = Resources.Load(_atlasPath, typeof(UIAtlas)) as UIAtlas;
                    _icon.Find("Sprite_아이콘").GetComponent<UISprite>().spriteName = STM.I.Table_Text("item", 3, reward.item_row);
                    return;
                }

                ++idx;
                if (m_listReward.Count <= idx) {
                    _icon.gameObject.SetActive(false);
                    return;
                }

                reward = m_listReward[idx];
            }
        } catch {

        }
    }

    /// <summary>
    /// Opens the detail popup under the same parent, with the same scale and panel depth, one unit
    /// nearer on z, then asks this popup to close. Close does nothing unless touch is ready, so the
    /// detail can open while this popup stays.
    /// </summary>
    public void Show_RewardList() {
        #region ScriptPopupRanking_Detail
        GameObject popupObj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupRanking_Detail"));
        popupObj.GetComponent<ScriptPopupRanking_Detail>().Init("랭킹 보상",m_reward_info);
        popupObj.SetActive(true);
        popupObj.transform.parent = transform.parent;
        popupObj.transform.localScale = transform.localScale;
        popupObj.transform.localPosition = transform.localPosition + new Vector3(0, 0, -1);
        popupObj.GetComponent<UIPanel>().depth = transform.GetComponent<UIPanel>().depth;
        #endregion
        Close();
    }

    /// <summary>
    /// Acts only from READY_TOUCH, so repeated calls during the close animation are ignored.
    /// </summary>
    public void Close() {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) {
            return;
        }
        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        GetComponent<UIPlayTween>().Play(true);
        Debug.Log("랭킹 닫기 요청");
    }
    /// <summary>
    /// Destroys the popup only once the shadow's alpha is below 0.1; an earlier call changes
    /// nothing.
    /// </summary>
    public void Closed() {
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f) {
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy(this.gameObject);
        }
    }
    #endregion
}
