/*
 * Shows a weekly or best-score ranking with the player's own entry and, on the weekly tab, the
 * reward each rank earns. SetTab picks the tab and, when online, requests the reward table and the
 * first 20 ranks. Event routes RANK_INFO to Parsing_Reward, which fills m_listReward and the
 * end-time label, and RANK_MY to Parsing_Rank, which fills the player's box and builds rank rows.
 * Set_ICON matches ranks against m_listReward, so icons reflect only tiers parsed before the rank
 * reply. Update runs the tab highlight animation, table repositioning and touch and back-button
 * gating.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class ScriptPopupMultiRanking : MonoBehaviour, MonoBehaviour_Event
{
    public enum UI_STATE
    {
        CREATED,        // 최초 생성 상태
        READY_TOUCH, 	// 모든 연출끝, 터치가능
        CLOSE_ANI,      // 닫아짐연출
        CLOSED         // 닫아짐 완료
    };
    public enum TAB_TYPE
    {
        NONE = 0,
        WEEKLY = 1,
        BEST = 2
    }

    public enum ROW_TYPE
    {
        ITEM,
        MSG,
        VISIT
    };
    public struct item_obj
    {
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
    /// <summary>
    /// Becomes READY_TOUCH when the shadow tween stops, or after a rank reply or an unhandled
    /// message. Close and the back button act only in that state.
    /// </summary>
    public UI_STATE    m_UI_SATATE = UI_STATE.CREATED;

    public UILabel  m_finishDayLabel;

    public GameObject   m_sprite_shadow;

    // UI
    public GameObject   m_item_panel;
    public GameObject   m_item_table;
    public GameObject   m_row_rank;
    public GameObject   m_my_box;
    public UILabel      m_info_full_user;

    public UILabel      m_my_rank;
    public UILabel      m_my_nick;
    public UILabel      m_my_point;

    public GameObject   m_my_body;
    public GameObject   m_my_reward;

    public UITable      m_tab_table;

    public UILabel      m_weekly_tab;
    public UILabel      m_best_tab;

    public GameObject   OnlineRoot;
    public GameObject   OfflineRoot;

    public GameObject   ListLine3;
    
    /// <summary>
    /// Offset and count of the last rank request; Parsing_Rank numbers rows from m_rank_startPos +
    /// 1.
    /// </summary>
    private int m_rank_startPos;
    private int m_rank_length;

    private bool m_tableRepaint = false;

    /// <summary>
    /// Starts as NONE, so the first SetTab call always goes through.
    /// </summary>
    private TAB_TYPE m_tab_type;
    /// <summary>
    /// Set from Init; when it is false the back button is ignored.
    /// </summary>
    private bool _is_popup = true;
    /// <summary>
    /// Connection state seen by the last SetTab, so pressing the same tab reloads when connectivity
    /// has changed.
    /// </summary>
    private bool _lastNetConnected;

    /// <summary>
    /// Requested on every animation frame so the tab table re-lays out as the tab labels change
    /// size.
    /// </summary>
    private bool _isTabTableRepaint;

    //타입별 랭킹 보상 상세 정보
    List<reward_obj> m_listReward = new List<reward_obj>();

    //상세 보상 텍스트(상단 이벤트시간 txt 클릭시 보여줄 팝업용)
    private string m_reward_info = "";

    /// <summary>
    /// m_tapAnimationTimeBase is elapsed unscaled time, and m_tapAnimationTime is the eased 0..1
    /// progress derived from it in Update.
    /// </summary>
    private bool m_isTapAnimation;
    private float m_tapAnimationTimeBase;
    private float m_tapAnimationTime;
    private Color tapEnableColor = new Color(1, 0.8117647f, 0.03921569f);
    private Color tapDisableColor = new Color(0.627451f, 0.627451f, 0.627451f);
    private int tapEnableFontSize = 54;
    private int tapDisableFontSize = 40;
    /// <summary>
    /// Time constant of the ease-out curve in seconds, not the full length of the animation.
    /// </summary>
    private float tapDuration = 0.4f;

    private UILabel m_weekly_tab_label;
    private UILabel m_best_tab_label;
    private UISprite m_weekly_tab_sprite;
    private UISprite m_best_tab_sprite;
    private UIButton m_weekly_tab_button;
    private UIButton m_best_tab_button;

    public enum REWARD_TYPE
    {
        PER_UP, POINT_UP, RANK_UP, RANK_DOWN
    }
    /// <summary>
    /// One reward tier: type says how a_val is compared, item_row is a row of the "item" table and
    /// item_count is the amount shown.
    /// </summary>
    public struct reward_obj
    {
        public REWARD_TYPE type;
        public int a_val;
        public int item_row;
        public int item_count;
    }
	
    // Use this for initialization
    void Start()
    {
        m_UI_SATATE = UI_STATE.CREATED;
        m_row_rank.SetActive(false);

	    // Cached once so the per-frame animation does not search the hierarchy.
	    m_weekly_tab_label = m_weekly_tab.GetComponentInChildren<UILabel>();
	    m_weekly_tab_sprite = m_weekly_tab.GetComponentInChildren<UISprite>();
	    m_weekly_tab_button = m_weekly_tab.GetComponentInChildren<UIButton>();
	    m_best_tab_label = m_best_tab.GetComponentInChildren<UILabel>();
	    m_best_tab_sprite = m_best_tab.GetComponentInChildren<UISprite>();
	    m_best_tab_button = m_best_tab.GetComponentInChildren<UIButton>();
    }

    public void Init(bool isPopup = true)
    {
        _is_popup = isPopup;

        SetTab(TAB_TYPE.WEEKLY);
    }

    public void OnWeeklyTabClicked()
    {
        SetTab(TAB_TYPE.WEEKLY);
    }

    public void OnBestTabClicked()
    {
        SetTab(TAB_TYPE.BEST);
    }

    private void SetTab(TAB_TYPE tabType)
    {
        // 같은 탭으로 다시 누르면 무시
        if (m_tab_type == tabType && _lastNetConnected == Net_ST.I.IsConnect())
        {
            // The same tab is reloaded only if the connection state changed since the last call.
            return;
        }

        m_tab_type = tabType;
        _lastNetConnected = Net_ST.I.IsConnect();
        OnlineRoot.SetActive(_lastNetConnected);
        OfflineRoot.SetActive(!_lastNetConnected);
        
        // 온라인인 경우 데이터 로드
        if (_lastNetConnected)
        {
            StartLoad();
        }
        // 오프라인인 경우 오프라인용 UI 처리
        else
        {
            // 랭크와 보상 슬롯 제거
            for (int i = 1; i < m_item_table.transform.childCount; i++)
                Destroy(m_item_table.transform.GetChild(i).gameObject);

            // The loop above keeps child 0 and removes the other rows. With no rank data offline,
            // placeholders fill the player's box.
            m_finishDayLabel.text = string.Empty;
            m_info_full_user.text = "?";
            m_my_nick.text = STD.I.m_myNick;
            m_my_rank.text = "N/A";
            m_my_point.text = "0";
            m_my_reward.transform.Find("Label_갯수").GetComponent<UILabel>().text = "?";
        }
        
        // Follows the tab because only the weekly tab shows reward columns.
        ListLine3.gameObject.SetActive(tabType == TAB_TYPE.WEEKLY);

        StartTapAnimation();
    }

    /// <summary>
    /// Maps a tab to the ranking name sent to the server; NONE has none and throws.
    /// </summary>
    private string GetTabTypeToRankType(TAB_TYPE tabType)
    {
        switch (tabType)
        {
            case TAB_TYPE.WEEKLY:
                return "point_week";
            case TAB_TYPE.BEST:
                return "point_best";
        }

        throw new System.ArgumentOutOfRangeException(nameof(tabType), tabType, null);
    }
    
    private void StartLoad()
    {
        // The reward request goes out before LoadRank's rank request, and the old rows are removed
        // in between. The loop keeps child 0, and because Destroy takes effect at the end of the
        // frame, childCount does not shrink while it runs.
        Net_ST.I.Call_RankInfo(this, GetTabTypeToRankType(m_tab_type));

        //[STEP1] 전체 해제
        for (int i = 1; i < m_item_table.transform.childCount; i++)
            Destroy(m_item_table.transform.GetChild(i).gameObject);

        LoadRank(0, 20);
    }

    public void CallBack(string _type)
    {
        Debug.Log("CallBack: " + _type);
        switch (_type)
        {
            case "ok_방문":
                break;
            default:
                break;
        }
    }

    private void StartTapAnimation()
    {
        m_isTapAnimation = true;
        m_tapAnimationTime = 0;
        m_tapAnimationTimeBase = 0;
    }
    // Update is called once per frame
    void Update()
    {
        if (m_isTapAnimation)
        {
            // The stop flag is cleared before this frame's values are applied, so the last frame
            // drawn uses progress of at least 0.99 rather than exactly 1.
            if (m_tapAnimationTime >= 0.99f)
            {
                m_isTapAnimation = false;
            }

            UILabel selectedBotTabLabel = (m_tab_type == TAB_TYPE.WEEKLY) ? m_weekly_tab_label : m_best_tab_label;
            UILabel unselectedBotTabLabel = m_tab_type != TAB_TYPE.WEEKLY ? m_weekly_tab_label : m_best_tab_label;
            UISprite selectedBotTabSprite = (m_tab_type == TAB_TYPE.WEEKLY) ? m_weekly_tab_sprite : m_best_tab_sprite;
            UISprite unselectedBotTabSprite = m_tab_type != TAB_TYPE.WEEKLY ? m_weekly_tab_sprite : m_best_tab_sprite;
            UIButton selectedBotTabButton = (m_tab_type == TAB_TYPE.WEEKLY) ? m_weekly_tab_button : m_best_tab_button;
            UIButton unselectedBotTabButton = m_tab_type != TAB_TYPE.WEEKLY ? m_weekly_tab_button : m_best_tab_button;

            // The selected tab goes from the disabled to the enabled look and the other tab the
            // reverse. At progress 0.823 the selected font is (int)(40 + 14 × 0.823) = 51.
            selectedBotTabLabel.fontSize = (int)Mathf.Lerp(tapDisableFontSize, tapEnableFontSize, m_tapAnimationTime);
            unselectedBotTabLabel.fontSize = (int)Mathf.Lerp(tapEnableFontSize, tapDisableFontSize, m_tapAnimationTime);
            
            // NGUI에서 폰트사이즈를 변경하면 다름컬러가 적용 잘못되므로 이를 보정한다
            selectedBotTabLabel.ProcessText(false, true);
            unselectedBotTabLabel.ProcessText(false, true);
            
            selectedBotTabLabel.color = Color.Lerp(tapDisableColor, tapEnableColor, m_tapAnimationTime);
            unselectedBotTabLabel.color = Color.Lerp(tapEnableColor, tapDisableColor, m_tapAnimationTime);
            selectedBotTabSprite.color = Color.Lerp(tapDisableColor, tapEnableColor, m_tapAnimationTime);
            unselectedBotTabSprite.color = Color.Lerp(tapEnableColor, tapDisableColor, m_tapAnimationTime);

            selectedBotTabButton.pressed = Color.Lerp(tapDisableColor, tapEnableColor, m_tapAnimationTime);
            unselectedBotTabButton.pressed = Color.Lerp(tapEnableColor, tapDisableColor, m_tapAnimationTime);
            selectedBotTabButton.defaultColor = Color.Lerp(tapDisableColor, tapEnableColor, m_tapAnimationTime);
            unselectedBotTabButton.defaultColor = Color.Lerp(tapEnableColor, tapDisableColor, m_tapAnimationTime);
            selectedBotTabButton.hover = Color.Lerp(tapDisableColor, tapEnableColor, m_tapAnimationTime);
            unselectedBotTabButton.hover = Color.Lerp(tapEnableColor, tapDisableColor, m_tapAnimationTime);
            selectedBotTabButton.UpdateColor(true);
            unselectedBotTabButton.UpdateColor(true);

            // Ease-out progress is 1 − 2^(−10·base/0.4): about 0.82 at base 0.1 s, passing 0.99
            // near 0.27 s, which ends the animation. It is computed after the values are applied,
            // so the first frame draws progress 0.
            m_tapAnimationTime = 1 * (-Mathf.Pow(2, -10 * m_tapAnimationTimeBase / tapDuration) + 1);
            // Each frame adds at most 0.1 s, so a long stall advances the animation by only one
            // step.
            m_tapAnimationTimeBase += Math.Min(Time.unscaledDeltaTime, 0.1f);

            _isTabTableRepaint = true;
        }

        if (m_tableRepaint)
        {
            m_tableRepaint = false;
            m_item_table.GetComponent<UITable>().Reposition();
            m_item_panel.GetComponent<UIScrollView>().ResetPosition();
        }

	    if (_isTabTableRepaint)
	    {
		    _isTabTableRepaint = false;
		    m_tab_table.Reposition();
	    }

        switch (m_UI_SATATE)
        {
            case UI_STATE.CREATED:
                // Input opens only after the shadow's fade-in tween has finished and disabled
                // itself.
                if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false)
                {
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                }
                break;
            case UI_STATE.READY_TOUCH:
                break;
        }
        // 백버튼 가로채기
        if( _is_popup && m_UI_SATATE == UI_STATE.READY_TOUCH )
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
            case MSG_TYPE.RANK_INFO:
                Parsing_Reward(_msg);
                break;
            case MSG_TYPE.RANK_MY:
                Parsing_Rank(_msg);
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
            default:
                STM.I.Default_Event(this, transform, _msg_type, _msg);
                m_UI_SATATE = UI_STATE.READY_TOUCH;
                break;
        }
    }

    private void OnDragFinished()
    {
    }

    /// <summary>
    /// Stores the range for Parsing_Rank's numbering; the reply arrives later as RANK_MY.
    /// </summary>
    private void LoadRank(int _startPos, int _length)
    {
        m_rank_startPos = _startPos;
        m_rank_length = _length;
        Net_ST.I.Call_RankMy(this, GetTabTypeToRankType(m_tab_type), m_rank_startPos, m_rank_length, null);
    }

    /// <summary>
    /// The text from GetText is kept for Show_RewardList before any token is read. Tokens then
    /// follow: tier count, then per tier a condition string, the threshold a_val and a comma list
    /// of key:count items, then the event end time.
    /// </summary>
    private void Parsing_Reward(MSG_paser msg)
    {
        //타입별 보상 상세
        m_reward_info = msg.GetText();
        string reward_all = msg.NextToken();
        int rewardCount = int.Parse(reward_all);
        m_listReward.Clear();
        for (int i = 0; i < rewardCount; i++)
        {
            try
            {
                reward_obj _reward = new reward_obj();
                string type = msg.NextToken();
                _reward.a_val = int.Parse(msg.NextToken());
                string[] item_key_val = msg.NextToken().Split(',');

                // Unknown or non-numeric keys are skipped, and the break after the type switch
                // ends the loop, so only the first item that maps to a row is used. A tier whose
                // items are all skipped is still added, with type PER_UP and item_row 0.
                foreach (string k_v in item_key_val)
                {
                    string _key = k_v.Split(':')[0];
                    _reward.item_count = int.Parse(k_v.Split(':')[1]);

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
                            if (int.TryParse(_key, out item_id) == false)
                                continue;
                            itemRow = STM.I.Table_FindRow("item", 0, item_id.ToString());
                            break;
                    }
                    // 서버와 클라이언트간 정의 불일치
                    if (itemRow == -1)
                    {
                        Debug.LogError("Design_AttachSlot 에러 {서버와 클라간 아이템 테이블 불일치 [id:" + _key + "]}");
                        continue;
                    }
                    _reward.item_row = itemRow;

                    // Unrecognised condition strings fall back to PER_UP.
                    switch (type)
                    {
                        case "A% 이내":
                            _reward.type = REWARD_TYPE.PER_UP;
                            break;
                        case "A점 이상":
                            _reward.type = REWARD_TYPE.POINT_UP;
                            break;
                        case "A위 이내":
                            _reward.type = REWARD_TYPE.RANK_UP;
                            break;
                        case "A위 이외":
                            _reward.type = REWARD_TYPE.RANK_DOWN;
                            break;
                        default:
                            _reward.type = REWARD_TYPE.PER_UP;
                            break;
                    }
                    break;
                }
                m_listReward.Add(_reward);
            }
            catch (System.Exception e)
            {
                Debug.Log("ScriptPopupMail.파싱 [" + i + "]열 에러:" + e.Message);
                // Rethrown, so the remaining tiers and the end time are not parsed.
                throw;
            }
        }

        // 보상 시간
        try
        {
            string _ask_event_end = msg.NextToken();
            if (!string.IsNullOrEmpty(_ask_event_end))
            {
                // AssumeUniversal reads the time as UTC and converts it to local time, so
                // subtracting DateTime.Now gives what remains. Days and hours appear only when
                // positive: 1 day 3 hours 20 minutes shows "1d 3h 20m ", and 5 minutes shows "5m
                // ".
                TimeSpan _diff = (System.DateTime.ParseExact(_ask_event_end, "yyyy-MM-dd-HH", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal) - DateTime.Now);
                _ask_event_end = string.Empty;
                if (_diff.Days > 0)
                    _ask_event_end += (_diff.Days + "d ");
                if (_diff.Hours > 0)
                    _ask_event_end += (_diff.Hours + "h ");
                _ask_event_end += (_diff.Minutes + "m ");
            }
            // An empty end token clears the label. A missing or malformed one throws, and the
            // catch leaves the label as it was.
            m_finishDayLabel.text = _ask_event_end;            
        }
        catch (System.Exception e)
        {
            Debug.Log("랭킹 초기화가 없는 영구테이블:" + e.Message);
        }
    }

    private void Parsing_Rank(MSG_paser msg)
    {
        m_tableRepaint = true;

        string my_info = msg.NextToken();                 // 나의 랭킹
        // Header tokens: the player's entry as rank:point, the participant count and the number of
        // rows that follow.
        int full_total_user = int.Parse(msg.NextToken());// 전체 유져수
        int row_count = int.Parse(msg.NextToken());      // 읽어올 열수

        // 이벤트 참가자 수
        try
        {
            m_info_full_user.text = full_total_user.ToString();
            m_my_nick.text = STD.I.m_myNick;

            // 나의 랭킹
            int my_rank = int.Parse(my_info.Split(':')[0]);
            int my_point = int.Parse(my_info.Split(':')[1]);
            // Also stored in the shared STD.I.PLAYING_RANK.
            STD.I.PLAYING_RANK = my_rank;

            m_my_rank.text = my_rank.ToString();
            m_my_point.text = my_point.ToString();
            if (m_tab_type == TAB_TYPE.WEEKLY)
            {
                // On the weekly tab the body gives up 100 units for the reward icon. Any failure
                // in this block is swallowed and may leave the box partly filled.
                m_my_body.GetComponent<UIWidget>().rightAnchor.absolute = -100;
                m_my_reward.gameObject.SetActive(true);
                Set_ICON(full_total_user, my_rank, my_point, m_my_reward.transform);
            }
            else
            {
                m_my_body.GetComponent<UIWidget>().rightAnchor.absolute = 0;
                m_my_reward.gameObject.SetActive(false);
            }
        }
        catch (System.Exception)
        { }

        // 랭킹표로 읽어라
        for (int i = 0; i < row_count; i++)
        {
            try
            {
                GameObject row = GameObject.Instantiate(m_row_rank) as GameObject;

                string _nick = msg.NextToken();
                // Rows arrive as nick then point, and the rank comes from position: with start 0
                // the first row is rank 1.
                int _rank = m_rank_startPos + 1 + i;
                int _point = int.Parse(msg.NextToken());

                // The player's own row shows "my" instead of a number; an empty nick shows as
                // "????" and never matches.
                bool isMe = !string.IsNullOrEmpty(_nick) && _nick == STD.I.m_myNick;

                // 순위 입력
                row.transform.Find("Label_순위").GetComponent<UILabel>().text = (isMe) ? "my" : _rank.ToString();
                // 나머지 정보
                Transform _sp_body = row.transform.Find("Sprite_본문박스");
                _sp_body.Find("Label_닉네임").GetComponent<UILabel>().text = (string.IsNullOrEmpty(_nick)) ? "????" : _nick;
                _sp_body.Find("Label_점수").GetComponent<UILabel>().text = _point.ToString();
                // 보상정보(타입이 위클리 인경우만)
                Transform _sp_reward = row.transform.Find("Sprite_보상박스");
                if (m_tab_type == TAB_TYPE.WEEKLY)
                {
                    _sp_body.GetComponent<UIWidget>().rightAnchor.absolute = -91;
                    _sp_reward.gameObject.SetActive(true);
                    Set_ICON(full_total_user, _rank, _point, _sp_reward);
                }
                else
                {
                    _sp_body.GetComponent<UIWidget>().rightAnchor.absolute = 0;
                    _sp_reward.gameObject.SetActive(false);
                }

                // 해당 테이블 열 추가하기
                row.transform.parent = m_item_table.transform;
                row.transform.localScale = m_item_table.transform.localScale;
                row.SetActive(true);
            }
            catch (System.Exception e)
            {
                Debug.Log("ScriptPopupMail.파싱 [" + i + "]열 에러:" + e.Message);
                // Rethrown, so rows after a failing one are not built.
                throw;
            }
        }
    }

    /// <summary>
    /// Walks m_listReward in order and uses the first tier the player meets, hiding the icon if
    /// none is met. For PER_UP, rank 15 of 200 users gives 15×100/200 = 7 by integer division,
    /// which meets a threshold of 10. An empty list, a zero user count or a missing label throws
    /// inside the try and leaves the icon unchanged.
    /// </summary>
    public void Set_ICON(int _userCount, int _rank, int _point, Transform _icon)
    {
        try
        {
            int i = 0;
            reward_obj reward_info = m_listReward[i];
            bool next = true;
            while (next)
            {
                switch (reward_info.type)
                {
                    //퍼센트 이내
                    case REWARD_TYPE.PER_UP:
                        if (((_rank * 100) / _userCount) <= reward_info.a_val)
                            next = false;
                        break;

                    //포인트 이상
                    case REWARD_TYPE.POINT_UP:
                        if (_point >= reward_info.a_val)
                            next = false;
                        break;

                    //랭크 이내
                    case REWARD_TYPE.RANK_UP:
                        if (_rank <= reward_info.a_val)
                            next = false;
                        break;

                    //랭크 이외
                    case REWARD_TYPE.RANK_DOWN:
                        if (_rank > reward_info.a_val)
                            next = false;
                        break;
                }

                // 찾은 경우만 종료
                if (next == false)
                {
                    // Only the count label changes; the icon sprite is left as it is.
                    _icon.Find("Label_갯수").GetComponent<UILabel>().text = string.Format("{0}", reward_info.item_count);
                    break;
                }

                i++;
                if (m_listReward.Count <= i)
                {
                    _icon.gameObject.SetActive(false);
                    break;
                }
                reward_info = m_listReward[i];
            }
            //end of while
        }
        catch
        {
        }
    }

    public void Show_RewardList()
    {
        // Places the reward detail popup beside this one, one unit forward on z and at the same
        // panel depth, and then closes this one.
        GameObject new_obj = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupRanking_Detail"));
        new_obj.GetComponent<ScriptPopupRanking_Detail>().Init("랭킹 보상", m_reward_info);
        new_obj.SetActive(true);
        new_obj.transform.parent = transform.parent;
        new_obj.transform.localScale = transform.localScale;
        new_obj.transform.localPosition = transform.localPosition + new Vector3(0, 0, -1);
        new_obj.GetComponent<UIPanel>().depth = transform.GetComponent<UIPanel>().depth;

        Close();
    }
    // 기타 버튼 관련
    public void Close()
    {
        // Ignored unless ready, so repeated presses during the closing tween do nothing.
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
            return;
        m_UI_SATATE = UI_STATE.CLOSE_ANI;
        gameObject.GetComponent<UIPlayTween>().Play(true);
        Debug.Log("랭킹 닫기 요청");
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
