/*
 * Runs the main menu scene as a startup state machine held in m_UI_SATATE, which moves from
 * CREATED through policy, notice banner, social login, join, login, social link, other-game and
 * attendance steps to READY_TOUCH, where the menu buttons work. SetState starts coroutines for the
 * network steps, and their callbacks call SetState again. Update drives the popup steps, but only
 * on frames when the PopupParent object has no children. Popups report back through CallBack with
 * string keys that set STD view flags, and the next Show_* call reads those flags to move on.
 * Check_Online cuts the sequence short to READY_TOUCH whenever the connection is lost partway
 * through.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;
using Facebook.Unity;
using Tapjoy;
using UnityEngine.UI;

public class SceneMain : MonoBehaviour, MonoBehaviour_Event
{
    /// <summary>
    /// Current step of the startup sequence; the declaration order of UI_STATE matters because
    /// Check_Online compares states with &lt; and &gt;.
    /// </summary>
    public UI_STATE m_UI_SATATE = UI_STATE.CREATED;
    /// <summary>
    /// States strictly between CHECK_POLICY and READY_TOUCH, that is CHECK_NOTICE through
    /// CHECK_ATTENDANCE, are the ones Check_Online treats as needing a connection, so inserting a
    /// value changes which steps run offline.
    /// </summary>
    public enum UI_STATE
    {
        CREATED,
        CHECK_POLICY,
        CHECK_NOTICE,
        CHECK_LOGIN_SOCIAL,
        CHECK_JOIN,
        CHECK_LOGIN,
        CHECK_SOCIAL,
        CHECK_OTHRTGAME,
        CHECK_ATTENDANCE,
        READY_TOUCH
    }

    /// <summary>
    /// Target the media button opens next; Click_Media sets it at random on the first call and then
    /// alternates it.
    /// </summary>
    public TYPE_MEDIA m_MEDIA = TYPE_MEDIA.NONE;
    public enum TYPE_MEDIA
    {
        NONE,
        FACEBOOK,
        YOUTUBE
    }

    public GameObject m_PopupAttendance;
    public GameObject m_PopupInven;
    public GameObject m_PopupShop;
    public GameObject m_PopupCoupon;
    public GameObject m_PopupGacha;
    public GameObject m_PopupRanking;
    public GameObject m_PopupLeaveAccount;
    public GameObject m_PopupMail;
    public GameObject m_PopupBigBanner;
    public GameObject m_PopupOption;
    public GameObject m_PopupPolicy;
    /// <summary>
    /// Searched for by tag on every read, so each use does a scene lookup; its child count is how
    /// the whole class decides whether any popup is currently open.
    /// </summary>
    public GameObject m_PopupParent
    {
        get { return GameObject.FindGameObjectWithTag("PopupParent"); }
    }
    public GameObject m_Eyecatch;
    public GameObject m_MoneyPanel;
    public GameObject m_top_message;
    public GUITexture m_flag;
    public GameObject m_Gem;

    public FbNativeAdCoverNgui FbNativeAdCover;
    /// <summary>
    /// Runs once: registers this component for network events and alerts, and resets the policy
    /// view flag to NONE so Show_Policy evaluates again. It calls Click_Media while m_MEDIA is
    /// still NONE, so that call only picks a first target and opens no link.
    /// </summary>
    void Start()
    {
        G.Init(); //게임실행준비
        Net_ST.I.Connect(true, this);
        Net_ST.I.Regist_AlertForm(this);
        STD.I.m_isView_MainPolicy = VIEW_STATE.NONE;

        // On the first frame with no popup, Update sees CREATED and moves to CHECK_POLICY.
        m_UI_SATATE = UI_STATE.CREATED;
        STM.I.PopupEyecatch(m_PopupParent.transform, false);

        Click_Media();

        G.Ads.BannerAd.Start();
    }
    #region 콜백함수들
    /// <summary>
    /// Handles network messages. Admin mail shows a success popup only when the reply token is
    /// "ok". Server alerts put the next token into the top banner. Three server login messages are
    /// deliberately ignored here, and every other type goes to STM's default handler.
    /// </summary>
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        switch (_msg_type)
        {
            case MSG_TYPE.MAIL_ADMIN:
                switch (_msg.NextToken())
                {
                    case "ok": STM.I.PopupOk(this, m_PopupParent.transform, "문의메일 발송성공", "빠른시일내 답변 드리겠습니다."); break;
                    default: STM.I.PopupOk(this, m_PopupParent.transform, "메일발송 실패", "서버에 문의 메일이 설정되어있지 않습니다."); break;
                }break;
            case MSG_TYPE.SERVER_ALERT:
                // Resetting the tween to its beginning and playing it again makes each new alert
                // replay the slide-in from the start, even if a previous alert is still showing.
                m_top_message.GetComponent<TweenPosition>().PlayForward();
                m_top_message.GetComponent<TweenPosition>().ResetToBeginning();
                m_top_message.GetComponent<TweenPosition>().Play(true);
                m_top_message.transform.Find("Label").GetComponent<UILabel>().text = _msg.NextToken();
                break;
            case MSG_TYPE.SERVER_MSG_NOT_FOUND_ID: //서버에 사용자 ID가 발견되지 않음
                break;
            case MSG_TYPE.SERVER_MSG_LOG_OUT_FIRST: //서버에 발견되었지만, 누군가 로그아웃을 시키지 않은 유저
                break;
            case MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL: //이메일 형식으로 가입등록
                break;

            default:
                STM.I.Default_Event(this, m_PopupParent.transform, _msg_type, _msg);//스크립트가 지정안된 기본팝업에서 받은 이벤트를 처리하는 모듈 
                break;

        }
    }

    /// <summary>
    /// Popups call this with a key string. Only the part before the first '|' selects the case; the
    /// text after it carries user input for the suggestion-mail and nickname cases. For example,
    /// "ok_닉네임변경_요청|abc" requests the nickname "abc". Null or empty keys are ignored, and unknown
    /// keys fall to the empty default.
    /// </summary>
    public void CallBack(string _type)
    {
        Debug.Log("CallBack: " + _type);
        if (string.IsNullOrEmpty(_type)) { return; }

        switch (_type.Split('|')[0])
        {
            // Marks the recommended-game popup as done, so Show_Othergame advances to
            // CHECK_ATTENDANCE on the next popup-free Update.
            case "ok_추천게임창닫음":
                STD.I.m_isView_MainOthergame = VIEW_STATE.OPENED;
                break;
            case "ok_튜토리얼종료":
                STM.I.PopupEyecatch(m_PopupParent.transform, true, "GameScene_guide");
                break;
            case "ok_게임종료":
                Net_ST.I.Exit();
                //게임종료
                Application.Quit();
                break;
            case "ok_게임종료취소":
                break;
            case "ok_로고로이동":
                SceneManager.LoadScene("CiScene");
                break;
            case "ok_탈퇴한다":
                // Passes true to bypass Make_Popup's open-popup check, because the yes/no popup
                // that fired this callback is still a child of the popup parent.
                Make_Popup(m_PopupLeaveAccount, true); // 확인 팝업이 아직 닫히는 중
                break;
            case "ok_문의한다":
                break;
            case "ok_건의한다":
                // Takes everything after the first '|'. If the key has no '|', IndexOf returns -1
                // and Substring(0) sends the whole key string as the message.
                string msg = _type.Substring(_type.IndexOf('|') + 1);
                Debug.Log("내용전달 : " + msg);

                Net_ST.I.Call_MailAdmin(this, "건의합니다", msg, "신고");
                break;
            case "ok_닉네임변경_입력":
                STM.I.PopupText(this, m_PopupParent.transform, "CallBack", "ok_닉네임변경_요청", "닉네임 설정", string.Empty, "변경할 닉네임", false);
                break;
            case "ok_닉네임변경_요청":
                string nick = _type.Substring(_type.IndexOf('|') + 1);
                StartCoroutine(Call_NickChange(nick));
                break;
            case "ok_약관동의":
                // OPENED lets Show_Policy advance to CHECK_NOTICE, and MAINMENU_POLICY makes
                // Show_Policy's NONE case skip the popup on later passes.
                STD.I.m_isView_MainPolicy = VIEW_STATE.OPENED;
                STD.I.MAINMENU_POLICY = true;
                break;
            case "ok_약관거부":
                // The OK on this popup fires ok_로고로이동, which loads CiScene. Setting the flag back
                // to NONE makes the policy check run again.
                STM.I.PopupOk(this, m_PopupParent.transform, "게임진행 안내", "약관 동의가 필요합니다.\r\n게임을 종료합니다.", "CallBack", "ok_로고로이동");
                STD.I.m_isView_MainPolicy = VIEW_STATE.NONE;
                break;
            case "ok_전면팝업종료":
                STD.I.m_isView_MainNotice = VIEW_STATE.OPENED;
                break;

            case "ok_출석보상팝업종료":
                // Stores today's date under ATTENDANCE_DATE, then marks attendance as shown so
                // Show_Attendence moves the sequence to READY_TOUCH.
                Net_ST.I.SAVETEXT("ATTENDANCE_DATE", System.DateTime.Now.Date.ToString());
                STD.I.m_isView_MainAttendance = VIEW_STATE.OPENED;
                break;
            case "ok_내부오퍼월팝업종료":
                STD.I.m_isView_MainOthergame = VIEW_STATE.OPENED;
                break;
            case "ok_소셜로그인시도":
                // Restarts the sequence at the social-login step; Check_Social sends this key
                // after switching to an account that already owns the social id.
                SetState(UI_STATE.CHECK_LOGIN_SOCIAL);
                break;
            default: break;
        }
    }
    #endregion
    #region 멤버함수들
    /// <summary>
    /// Stores the new state, then lets Check_Online override it. Network states start their
    /// coroutine here, while popup states wait for Update. Several cases call SetState recursively,
    /// so one call can pass through several states in a row, for example CHECK_OTHRTGAME to
    /// CHECK_ATTENDANCE to READY_TOUCH when both JSON flags are false.
    /// </summary>
    void SetState(UI_STATE _satate)
    {
		
		this.m_UI_SATATE = _satate;
		Check_Online();
		// If Check_Online already switched to READY_TOUCH, that nested call has done READY_TOUCH's
		// work, and returning here keeps the requested state's work from running afterwards.
		if (this.m_UI_SATATE != _satate) return; // 오프라인: Check_Online 이 이미 READY_TOUCH 로 넘김
		if (Debug.isDebugBuild)
		{
			// Debug builds show each state name as a toast.
			STM.I.ShowToast(m_UI_SATATE.ToString(), string.Empty);
		}
		switch (this.m_UI_SATATE)
		{
			case UI_STATE.CREATED:
				break;

			case UI_STATE.CHECK_POLICY: //운영정책 검사
				break;

			case UI_STATE.CHECK_NOTICE: //큰배너가 켜져있다면 처리
				try
				{
					// The view_bigbanner flag in the skeleton JSON decides this step. False skips
					// to social login, while true leaves the state for Update to call
					// Show_BigBanner. A missing key, non-bool value or unparsable JSON throws, and
					// the catch also skips ahead.
					if ((bool)LitJson.JsonMapper.ToObject(STD.I.m_skeleton_json)["view_bigbanner"] == false)
					{
						SetState(UI_STATE.CHECK_LOGIN_SOCIAL);
					}
				}
				catch
				{
					Debug.LogError("SetState 오류: skeleton_json 에 view_bigbanner 값이 없음");
					SetState(UI_STATE.CHECK_LOGIN_SOCIAL);
				}

				break;

			case UI_STATE.CHECK_LOGIN_SOCIAL: //로컬 소셜 판단
				StartCoroutine(Check_Login_Social());
				break;

			case UI_STATE.CHECK_JOIN: //소셜이 서버에 등록되었는지 판단
				// The join result picks the next step: success continues to CHECK_LOGIN, and
				// failure ends the sequence at READY_TOUCH.
				StartCoroutine(Net_ST.I.QUICK_JOIN(delegate (Net_Result result)
				{
					SetState(result.IsSuccess ? UI_STATE.CHECK_LOGIN : UI_STATE.READY_TOUCH);
				}));
				break;

			case UI_STATE.CHECK_LOGIN: //소셜의 로그인을 통한 서버 아이디 획득
				StartCoroutine(Check_Login());
				break;

			case UI_STATE.CHECK_SOCIAL: //소셜아이디가 서버와 동기화된 소셜아이디인지 판단
				StartCoroutine(Check_Social());
				break;

			case UI_STATE.CHECK_OTHRTGAME: //내부 오퍼월 판단
				try
				{
					// Same pattern as the banner: view_moregame false or unreadable skips the
					// recommended-game popup and goes to attendance.
					if ((bool)LitJson.JsonMapper.ToObject(STD.I.m_skeleton_json)["view_moregame"] == false)
					{
						SetState(UI_STATE.CHECK_ATTENDANCE);
					}
				}
				catch
				{
					Debug.LogError("SetState 오류: skeleton_json 에 view_moregame 값이 없음");
					SetState(UI_STATE.CHECK_ATTENDANCE);
				}
				break;

			case UI_STATE.CHECK_ATTENDANCE: //출석 지급을 판단
				try
				{
					// view_attendance false or unreadable skips the attendance popup and ends the
					// sequence at READY_TOUCH.
					if ((bool)LitJson.JsonMapper.ToObject(STD.I.m_skeleton_json)["view_attendance"] == false)
					{
						SetState(UI_STATE.READY_TOUCH);
					}
				}
				catch
				{
					Debug.LogError("SetState 오류: skeleton_json 에 view_attendance 값이 없음");
					SetState(UI_STATE.READY_TOUCH);
				}
				break;

			case UI_STATE.READY_TOUCH:
                // Final step: marks the player as no longer on a first play, loads offline values,
                // and reads game data behind a loading popup.
                Net_ST.I.SAVETEXT("IS_FIRST_PLAY", "false");
				Sample_OffLine_GET();
				StartCoroutine(ReadyTouchRoutine());
				break;
			default: break;
		}
    }

    /// <summary>
    /// The loading popup is a child of the popup parent, so while DataManager reads all data,
    /// Update's state switch and back-key handling are paused. Stage data is read only after
    /// ReadAllDataRoutine finishes, and then the popup is destroyed.
    /// </summary>
    private IEnumerator ReadyTouchRoutine()
    {
        GameObject clone = STM.I.PopupLoading(m_PopupParent.transform);
        yield return Singleton<DataManager>.Instance.ReadAllDataRoutine();
        Singleton<DataManager>.Instance.ReadStageData();
        Destroy(clone);
    }
    /// <summary>
    /// Makes WeekAttendCheck do its work at most once per instance of this component.
    /// </summary>
    private bool checkedOnce;

    /// <summary>
    /// Weekly reward check. It loads the stored last_week value, in DateTime ticks. When that time
    /// has passed, it computes the next Saturday at 12:30 and saves it. If a previous value existed
    /// it also adds 100 gems and shows a reward popup; a stored value of 0 only saves the date.
    /// </summary>
    IEnumerator WeekAttendCheck()
    {
        if (checkedOnce)
            yield break;
        checkedOnce = true;
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("last_week", "0");
        StartCoroutine(Net_ST.I.OFF_Load(_data, delegate ()
        {
            long last_week = 0;
            // An unparsable value leaves 0. new DateTime(0) is year 1, so dt <= now holds and the
            // value is treated as a first run without a reward.
            try { last_week = long.Parse(_data["last_week"]); } catch (System.Exception) { }

            System.DateTime dt = new System.DateTime(last_week);
            System.DateTime now = System.DateTime.Now;
            // Example: on a Wednesday the loop steps forward to Saturday. On a Saturday at 11:00
            // today is kept, but on a Saturday at 12:30 or later a week is added, so the next
            // target is the following Saturday.
            if (dt <= now)
            {
                if (now.DayOfWeek == System.DayOfWeek.Saturday)
                {
                    if (now.Hour > 12 || (now.Hour == 12 && now.Minute >= 30))
                        now = now.AddDays(7);
                }
                else
                {
                    while (now.DayOfWeek != System.DayOfWeek.Saturday)
                        now = now.AddDays(1);
                }

                // Rebuilds the date at exactly 12:30:00, dropping the current time of day carried
                // in now.
                System.DateTime nextSaturday = new System.DateTime(now.Year, now.Month, now.Day, 12, 30, 0);
                if (last_week <= 0)
                {
                    Dictionary<string, string> _setData = new Dictionary<string, string>();
                    _setData.Add("last_week", nextSaturday.Ticks.ToString());
                    StartCoroutine(Net_ST.I.OFF_Save(_setData, null));
                }
                else
                {
                    Dictionary<string, string> _setData = new Dictionary<string, string>();
                    _setData.Add("last_week", nextSaturday.Ticks.ToString());
                    // The new gem total is the current INVEN_GEM plus 100, written as an absolute
                    // value rather than an increment.
                    _setData.Add("gem", ((int)Net_ST.I.INVEN_GEM + 100).ToString());
                    StartCoroutine(Net_ST.I.OFF_Save(_setData, delegate ()
                    {
                        STM.I.PopupOk(this, m_PopupParent.transform, STM.I.Trans("보상 받기"), 100 + STM.I.Trans(" Stars"));
                    }));
                }
            }

        }));
    }

    /// <summary>
    /// UI를 (온라인,오프라인) 상태에 맞게 변경킨다.
    /// </summary>
    void Check_Online()
    {
        // Only CHECK_NOTICE through CHECK_ATTENDANCE require a connection; CREATED, CHECK_POLICY
        // and READY_TOUCH are left alone offline.
        if (UI_STATE.CHECK_POLICY < this.m_UI_SATATE && this.m_UI_SATATE < UI_STATE.READY_TOUCH)
        {
            if (Net_ST.I.IsConnect() == false)
            {
                if (Debug.isDebugBuild)
                {
                    STM.I.ShowToast("[오프라인 감지] READY_TOUCH 상태로 변환", string.Empty);
                }
                // SetState calls Check_Online again, but READY_TOUCH lies outside the checked
                // range, so the recursion stops there.
                this.SetState(UI_STATE.READY_TOUCH);
            }
        }
    }

    /// <summary>
    /// Connection state seen on the previous frame, used by Update to spot a reconnect.
    /// </summary>
    private bool m_lastConnectState = false;

    void Update()
    {
        bool currentConnected = Net_ST.I.IsConnect();
        // Only a change from disconnected to connected while at READY_TOUCH refreshes the
        // inventory money, and then once per reconnect, not every frame.
        if (currentConnected && !m_lastConnectState && this.m_UI_SATATE == UI_STATE.READY_TOUCH)
        {
            Net_ST.I.Call_InvenMoney(null);
        }
        m_lastConnectState = currentConnected;

        // Any open popup pauses the sequence. The popup's callback sets a view flag, and the first
        // frame without children continues from it.
        if (m_PopupParent.transform.childCount != 0) { return; } //팝업이 있다면 멤버함수 종료

        Check_Online();
        // Only popup-showing states are driven from here; the network states are advanced by their
        // coroutines' callbacks, so their cases do nothing.
        switch (this.m_UI_SATATE)
        {
            case UI_STATE.CREATED: SetState(UI_STATE.CHECK_POLICY); break;
            case UI_STATE.CHECK_POLICY: Show_Policy(); break;
            case UI_STATE.CHECK_NOTICE: Show_BigBanner(); break;
            case UI_STATE.CHECK_LOGIN_SOCIAL: break;
            case UI_STATE.CHECK_JOIN: break;
            case UI_STATE.CHECK_LOGIN: break;
            case UI_STATE.CHECK_SOCIAL: break;
            case UI_STATE.CHECK_OTHRTGAME: Show_Othergame(); break;
            case UI_STATE.CHECK_ATTENDANCE: Show_Attendence(); break;
            case UI_STATE.READY_TOUCH: break;
            default: break;
        }

        // At READY_TOUCH the back key opens an exit confirmation; its OK calls Net_ST.I.Exit and
        // quits, and its cancel key does nothing.
        if (this.m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this) == true)
        {
            for (int i = 0; i < m_PopupParent.transform.childCount; ++i)
            {
                if (Debug.isDebugBuild)
                {
                    STM.I.ShowToast(i + " : " + m_PopupParent.transform.GetChild(i).name, "");
                }
            }
            if (m_PopupParent.transform.childCount == 0)
            {
                STM.I.PopupExit(this, m_PopupParent.transform, "게임 종료", "게임을 종료 하시겠습니까?", "CallBack", "ok_게임종료", "CallBack", "ok_게임종료취소", ScriptPopupExit.POPUP_TYPE.EXIT);
            }
        }
    }

    /// <summary>
    /// Decides the login path from the stored SOCIAL_TYPE and SOCIAL_ID. With no social type, a
    /// stored guest LOGIN_UID sends the flow to CHECK_LOGIN; otherwise it tries platform sign-in
    /// (Google on Android, Game Center on iPhone) and stores the returned id. It then sends a
    /// social login. On success it reads the nickname and new-mail values and moves to
    /// CHECK_OTHRTGAME.
    /// </summary>
    IEnumerator Check_Login_Social()
    {
        string _s_type = Net_ST.I.LOADTEXT("SOCIAL_TYPE", string.Empty);
        string _s_id = Net_ST.I.LOADTEXT("SOCIAL_ID", string.Empty);
        if (string.IsNullOrEmpty(_s_type) == true)
        { //만일 소셜이 널값일때, 소셜연동 start
            string s_uid = Net_ST.I.LOADTEXT("LOGIN_UID", string.Empty);
            if (string.IsNullOrEmpty(s_uid) == false)
            {
                Debug.LogWarning("Check_Login_Social 진행중에 소셜이 빈값이라 조인하려했지만 게스트계정이발견되어 로그인으로 이동");
                SetState(UI_STATE.CHECK_LOGIN);
                yield break;
            }

            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    {
                        if (!G.Platform.IsAuth(ServiceType.Google))
                        {
                            // The sign-in result is only logged; IsAuth is checked again
                            // afterwards to decide whether a social id can be read.
                            yield return StartCoroutine(ProcessStartAuth(ServiceType.Google, (authResult) =>
                            {
                                Debug.Log("구글 로그인:" + authResult.IsSuccess.ToString());
                            }));
                        }

                        if (G.Platform.IsAuth(ServiceType.Google))
                        {
                            SocialInfo _info = new SocialInfo();
                            yield return StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.Google, _info));

                            // The type and id are saved only when the platform id differs from the
                            // stored one and both are non-empty.
                            if (_s_id != _info.Id)
                            {
                                _s_type = "google";
                                _s_id = _info.Id;
                                if (string.IsNullOrEmpty(_s_type) == false && string.IsNullOrEmpty(_s_id) == false)
                                {
                                    Net_ST.I.SAVETEXT("SOCIAL_TYPE", _s_type);
                                    Net_ST.I.SAVETEXT("SOCIAL_ID", _s_id);
                                }
                            }
                        }
                    }
                    break;
                case RuntimePlatform.IPhonePlayer:
                    {
                        if (!G.Platform.IsAuth(ServiceType.GameCenter))
                        {
                            yield return StartCoroutine(ProcessStartAuth(ServiceType.GameCenter, (authResult) =>
                            {
                                Debug.Log("게임센터 로그인:" + authResult.IsSuccess.ToString());
                            }));
                        }

                        if (G.Platform.IsAuth(ServiceType.GameCenter))
                        {
                            SocialInfo _info = new SocialInfo();
                            yield return StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.GameCenter, _info));

                            if (_s_id != _info.Id)
                            {
                                _s_type = "gamecenter";
                                _s_id = _info.Id;
                                if (string.IsNullOrEmpty(_s_type) == false && string.IsNullOrEmpty(_s_id) == false)
                                {
                                    Net_ST.I.SAVETEXT("SOCIAL_TYPE", _s_type);
                                    Net_ST.I.SAVETEXT("SOCIAL_ID", _s_id);
                                }
                            }
                        }
                    }
                    break;
            }

        }//만일 소셜이 널값일때, 소셜연동 End


        // Other platforms, or a failed sign-in, leave the type empty, so the flow falls back to
        // the server login.
        if (string.IsNullOrEmpty(_s_type) == true)  //그래도 소셜이 연동되지 않았다면 로그인을 시도
        {
            SetState(UI_STATE.CHECK_LOGIN);
            yield break;
        }


        // Platform label sent with the social login: android_free, ios_free, or pc_web for
        // anything else.
        string _apkType = string.Empty;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                _apkType = "android_free";
                break;
            case RuntimePlatform.IPhonePlayer:
                _apkType = "ios_free";
                break;
            default:
                _apkType = "pc_web";
                break;
        }

        //네트웍에게 - 소셜로그인을 시도
        Net_ST.QueueObj _result = new Net_ST.QueueObj();
        ScriptNet _sender = new ScriptNet();
        Net_ST.I.Call_SocialLogin(_sender, _s_type, _s_id, string.Empty, _apkType);


        yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
        if (_result.IsError != Net_ST.QueueObj.ERR_TYPE.NONE)
        {
            // The server does not know this social id, so the stored social data is cleared before
            // the next pass. Check_Login is started directly rather than through SetState, so the
            // state stays CHECK_LOGIN_SOCIAL until Check_Login's callbacks set one.
            if (_result.m_netType == MSG_TYPE.SERVER_MSG_NOT_FOUND_ID)
            {
                if (Debug.isDebugBuild)
                {
                    STM.I.ShowToast("네트워크 에러 Check_Login  - 소셜정보가 있지만 서버에는 없으므로 소셜정보를지운다", string.Empty);
                }
                Net_ST.I.SAVETEXT("SOCIAL_TYPE", string.Empty);
                Net_ST.I.SAVETEXT("SOCIAL_ID", string.Empty);

                StartCoroutine(Check_Login());
                yield break;
            }
            Debug.LogError("네트워크 에러 Check_Login_2: " + _result.m_netType + "[" + _result.m_msg_sand + "]");

            //기본 팝업을 띄움
            STM.I.Default_Event(this, m_PopupParent.transform, _result.m_netType, _result.m_msg_receive); // 기본 이벤트 처리
            // Any other error shows the default popup and then a restart popup whose OK loads
            // CiScene.
            STM.I.PopupOk(this, m_PopupParent.transform, "소셜 로그인 실패", "게임을 재시작 합니다.", "CallBack", "ok_로고로이동");
            yield break;
        }

        Debug.Log("로그인 - " + _result.m_msg_receive.GetText());
        // The reply is read by position: 4 tokens are skipped, the next is the nickname, 6 more
        // are skipped, and the next is the new-mail value. A change in the reply layout shifts
        // both reads.
        _result.m_msg_receive.Skip(4);
        STD.I.m_myNick = _result.m_msg_receive.NextToken();
        _result.m_msg_receive.Skip(6);
        STD.I.m_myNewMail = _result.m_msg_receive.NextToken();

        SetState(UI_STATE.CHECK_OTHRTGAME);
    }

    /// <summary>
    /// Tries the quick login. Failure moves to CHECK_JOIN, while success loads offline data with no
    /// key list and then moves to CHECK_SOCIAL. _skip carries the failure out of the callback so
    /// the coroutine can stop after the wait.
    /// </summary>
    IEnumerator Check_Login()
    {
        bool _skip = false;
        //네트웍에게 - 로그인을 시도
        yield return StartCoroutine(Net_ST.I.QUICK_LOGIN(delegate (Net_Result result)
        {
            if (!result.IsSuccess)
            {
                SetState(UI_STATE.CHECK_JOIN);
                _skip = true;
            }
        }));

        if (_skip) yield break;

        StartCoroutine(Net_ST.I.OFF_Load(null, delegate ()
        {
            SetState(UI_STATE.CHECK_SOCIAL);
        }));
    }

    /// <summary>
    /// After a login, signs in to the platform and, when its id differs from the stored one, asks
    /// the server to link it. If that id already belongs to another account, it logs out, resets
    /// the local account, saves the new social id and restarts at the social-login step. Every
    /// other outcome ends at CHECK_OTHRTGAME.
    /// </summary>
    IEnumerator Check_Social()
    {
        //소셜연결시작
        string _s_type = Net_ST.I.LOADTEXT("SOCIAL_TYPE", string.Empty);
        string _s_id = Net_ST.I.LOADTEXT("SOCIAL_ID", string.Empty);
        SocialInfo _info = new SocialInfo();
        bool _is_LinkNow = false;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                {
                    if (!G.Platform.IsAuth(ServiceType.Google))
                    {
                        yield return StartCoroutine(ProcessStartAuth(ServiceType.Google, (authResult) =>
                        {
                            Debug.Log("구글 로그인:" + authResult.IsSuccess.ToString());
                        }));
                    }

                    if (G.Platform.IsAuth(ServiceType.Google))
                    {
                        yield return StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.Google, _info));
                        if (_s_id != _info.Id)
                        {
                            _is_LinkNow = true;
                            _s_type = "google";
                            _s_id = _info.Id;
                        }
                    }
                }
                break;
            case RuntimePlatform.IPhonePlayer:
                {
                    if (!G.Platform.IsAuth(ServiceType.GameCenter))
                    {
                        yield return StartCoroutine(ProcessStartAuth(ServiceType.GameCenter, (authResult) =>
                        {
                            Debug.Log("구글 로그인:" + authResult.IsSuccess.ToString());
                        }));
                    }

                    if (G.Platform.IsAuth(ServiceType.GameCenter))
                    {
                        yield return StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.GameCenter, _info));
                        if (_s_id != _info.Id)
                        {
                            _is_LinkNow = true;
                            _s_type = "gamecenter";
                            _s_id = _info.Id;
                        }
                    }
                }
                break;
        }
        if (_is_LinkNow)
        {
            /*
     SIGN - 소셜 연동시도
     입력변수 = (string)소셜계정식별자(type)|(string)소셜계정식별코드(id)|(int)링크여부(is_try)
     출력변수 = OK|[소셜계정식별자(type)] 연동실패
     출력변수 = ERROR|메시지
     */
            Net_ST.QueueObj _result = new Net_ST.QueueObj();
            ScriptNet _sender = new ScriptNet();
            // The final false is sent as the link flag described above as is_try.
            Net_ST.I.Call_SocialLink(_sender, _s_type, _s_id, false);

            yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
            if (_result.IsError != Net_ST.QueueObj.ERR_TYPE.NONE)
            {
                if (_result.m_netType == MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL)
                {
                    // Logs out and waits for the reply; only a successful logout goes on to switch
                    // accounts, and a failed one falls through to CHECK_OTHRTGAME.
                    Net_ST.I.Call_Logout(_sender); //로그아웃

                    yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
                    if (_result.IsError == Net_ST.QueueObj.ERR_TYPE.NONE)
                    {
                        Net_ST.I.ACCOUNT_Init();

                        Net_ST.I.Call_Logout(this); //로그아웃
                        if (string.IsNullOrEmpty(_s_type) == false && string.IsNullOrEmpty(_s_id) == false)
                        {
                            Net_ST.I.SAVETEXT("SOCIAL_TYPE", _s_type);
                            Net_ST.I.SAVETEXT("SOCIAL_ID", _s_id);
                        }
                        // Routes through CallBack so the restart uses the same key a popup would
                        // send, and yield break keeps CHECK_OTHRTGAME from being set after it.
                        this.CallBack("ok_소셜로그인시도");
                        yield break;
                    }
                }
                else
                {
                    Debug.LogError("네트워크 에러 Check_Social: " + _result.m_netType + "[" + _result.m_msg_sand + "]");

                    //기본 팝업을 띄움
                    STM.I.Default_Event(this, m_PopupParent.transform, _result.m_netType, _result.m_msg_receive); // 기본 이벤트 처리
                }
            }
            else
            {
                string _returnToken = _result.m_msg_receive.NextToken();
                // Only a first reply token of "ok" confirms the link and saves the new social
                // data; any other token is just logged.
                if (_returnToken == "ok")
                {
                    if (string.IsNullOrEmpty(_s_type) == false && string.IsNullOrEmpty(_s_id) == false)
                    {
                        Net_ST.I.SAVETEXT("SOCIAL_TYPE", _s_type);
                        Net_ST.I.SAVETEXT("SOCIAL_ID", _s_id);
                    }
                }
                else
                {
                    Debug.Log("소셜 연결 실패:" + _returnToken);
                }
            }
        }

        SetState(UI_STATE.CHECK_OTHRTGAME);
    }
    /// <summary>
    /// Creates a fresh AuthResult, waits for G.Platform.ProcessAuth to fill it, then passes it to
    /// the optional completeAction; a null action means the result is simply dropped.
    /// </summary>
    IEnumerator ProcessStartAuth(ServiceType serviceType, System.Action<AuthResult> completeAction = null)
    {
        var authResult = new AuthResult();
        yield return StartCoroutine(G.Platform.ProcessAuth(serviceType, authResult));
        if (completeAction != null)
        {
            completeAction.Invoke(authResult);
        }
    }

    //닉네임찾기 및 개인변수 작업요령
    IEnumerator Call_NickFind()
    {
        if (Net_ST.I.IsConnect() == false) { yield break; }

        /*
        ACC_GET_PRIVATE_VAL - 사용자 개인변수 저장값을 조회
        송신변수 = (string)저장할변수
        수신변수 = (라벨을 참고 해주세요) 저장된변수값
        */
        Net_ST.QueueObj _result = new Net_ST.QueueObj();
        ScriptNet _sender = new ScriptNet();
        Net_ST.I.Call_PrivateValGet(_sender, "nick");

        yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
        if (_result.IsError != Net_ST.QueueObj.ERR_TYPE.NONE)
        {
            Debug.LogError("네트워크 에러 Check_PrivateVal_FOR_TEST: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
            //기본 팝업을 띄움
            STM.I.Default_Event(this, m_PopupParent.transform, _result.m_netType, _result.m_msg_receive); // 기본 이벤트 처리
            yield break;
        }

        string _nick = _result.m_msg_receive.NextToken();
        STM.I.PopupYesNo(this, m_PopupParent.transform, "개인변수[닉] 작업 요령", "현재 닉네임 : [" + _nick + "]?\n" + "닉네임을 변경할까요?", "CallBack", "ok_닉네임변경_입력");
    }

    /// <summary>
    /// Saves the nickname as the server private value "nick". Only on success does it update
    /// STD.I.m_myNick and show a confirmation. It then loads the "nick" key from offline storage
    /// and logs the value returned, so the two stores can be compared.
    /// </summary>
    IEnumerator Call_NickChange(string _nick)
    {
        Debug.Log("변경할 닉네임 : " + _nick);
        /*
        ACC_SET_PRIVATE_VAL - 사용자 개인변수를 저장
        송신변수 = (string)저장할변수|변수값
        수신변수 = OK
        */

        Net_ST.QueueObj _result = new Net_ST.QueueObj();
        ScriptNet _sender = new ScriptNet();
        Net_ST.I.Call_PrivateValSet(_sender, "nick", _nick);

        yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
        if (_result.IsError != Net_ST.QueueObj.ERR_TYPE.NONE)
        {
            Debug.LogError("네트워크 에러 Check_PrivateVal_FOR_TEST: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
            //기본 팝업을 띄움
            STM.I.Default_Event(this, m_PopupParent.transform, _result.m_netType, _result.m_msg_receive); // 기본 이벤트 처리
            yield break;
        }

        STD.I.m_myNick = _nick;
        Debug.Log("변경한 닉네임 : " + _nick);
        STM.I.PopupOk(this, m_PopupParent.transform, "닉네임 변경 완료", "[" + _nick + "]");

        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("nick", STD.I.m_myNick);
        StartCoroutine(Net_ST.I.OFF_Load(_data, delegate ()
        {
            string s = "[닉네임이 제대로 저장되었나, 확인해보세요]";
            foreach (string key in _data.Keys)
            {
                s += "  [" + key + ":" + _data[key] + "]";
            }
            Debug.LogWarning(s);
        }));
    }

    #region 공지사항및 약관보여주기
    /// <summary>
    /// Called on each popup-free frame during CHECK_POLICY. With NONE, a non-Korean system language
    /// or an earlier agreement skips ahead; otherwise the policy popup opens and the flag becomes
    /// SHOWING so it is not opened twice. OPENED advances, and SHOWING waits.
    /// </summary>
    public void Show_Policy()
    {
        switch (STD.I.m_isView_MainPolicy)
        {
            case VIEW_STATE.NONE:
                if (Application.systemLanguage != SystemLanguage.Korean || STD.I.MAINMENU_POLICY == true)
                {//setting에서 불러와서 이미 확인 했거나 한국어가 아니라면
                    SetState(UI_STATE.CHECK_NOTICE);
                }
                else
                {
                    Make_Popup(m_PopupPolicy).GetComponent<ScriptPopupPolicy>().Init_Callback(this, "CallBack", "ok_약관동의", "ok_약관거부");
                    STD.I.m_isView_MainPolicy = VIEW_STATE.SHOWING;
                }
                break;
            case VIEW_STATE.OPENED:
                SetState(UI_STATE.CHECK_NOTICE);
                break;
            default: break;
        }
    }

    /// <summary>
    /// Same pattern as the policy step: NONE opens the big banner and marks it SHOWING, and OPENED,
    /// set by ok_전면팝업종료, moves on to social login.
    /// </summary>
    public void Show_BigBanner()
    {
        switch (STD.I.m_isView_MainNotice)
        {
            case VIEW_STATE.NONE:
                Make_Popup(m_PopupBigBanner).GetComponent<ScriptPopupBannerBig>().Init_Callback(this, "CallBack", "ok_전면팝업종료");
                STD.I.m_isView_MainNotice = VIEW_STATE.SHOWING;
                break;
            case VIEW_STATE.OPENED:
                SetState(UI_STATE.CHECK_LOGIN_SOCIAL);
                break;
            default: break;
        }
    }
    #endregion
    /// <summary>
    /// Set once the start button is used; from then on Show_Gacha ignores clicks.
    /// </summary>
    bool startClicked = false;
    #region 메인화면
    /// <summary>
    /// 1행 1열
    /// </summary>
    public void Show_Tutorial()
    {
        // Menu buttons act only at READY_TOUCH, so they do nothing while the startup sequence is
        // still running.
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) { return; }
        startClicked = true;
        STM.I.PopupEyecatch(m_PopupParent.transform, true, "game_scene");
    }

    /// <summary>
    /// 1행 2열
    /// </summary>
    public void Show_FiveStar()
    {
    }

    /// <summary>
    /// 1행 3열
    /// </summary>
    public void Show_Othergame()
    {
        // NONE shows the recommended-game popup and marks it SHOWING; both of its buttons send
        // ok_추천게임창닫음, which sets OPENED and lets the next call advance.
        switch (STD.I.m_isView_MainOthergame)
        {
            case VIEW_STATE.NONE:
                Show_Othergame_Must();
                STD.I.m_isView_MainOthergame = VIEW_STATE.SHOWING;
                break;
            case VIEW_STATE.OPENED:
                SetState(UI_STATE.CHECK_ATTENDANCE);
                break;
            default: break;
        }
    }

    public void Show_Othergame_Must()
    {
        STM.I.PopupExit(this, m_PopupParent.transform, "추천 게임", "---", "CallBack", "ok_추천게임창닫음", "CallBack", "ok_추천게임창닫음", ScriptPopupExit.POPUP_TYPE.OTHERS);
    }

    public void Show_Attendence()
    {
        // Last popup step: closing the attendance popup sets OPENED, and the next call ends the
        // sequence at READY_TOUCH.
        switch (STD.I.m_isView_MainAttendance)
        {
            case VIEW_STATE.NONE:
                Make_Popup(m_PopupAttendance).GetComponent<ScriptPopupAttendance>().Init_Callback(this, "CallBack", "ok_출석보상팝업종료");
                STD.I.m_isView_MainAttendance = VIEW_STATE.SHOWING;
                break;
            case VIEW_STATE.OPENED:
                SetState(UI_STATE.READY_TOUCH);
                break;
            default: break;
        }
    }

    /// <summary>
    /// 2행 1열
    /// </summary>
    public void Show_Mail()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) { return; }
        // Make_Popup returns null without opening anything if another popup is already open.
        Make_Popup(m_PopupMail);
    }

    /// <summary>
    /// 2행 2열
    /// </summary>
    public void Show_Inven()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) { return; }
        Make_Popup(m_PopupInven);
    }

    /// <summary>
    /// 2행 3열
    /// </summary>
    /// 
    public void Show_Coupon()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) { return; }
        Make_Popup(m_PopupCoupon);
    }

    /// <summary>
    /// 3행 1열
    /// </summary>
    public void Show_Shop()
    {
        // The shop also requires a live connection, and its popup gets m_Gem so it can update the
        // gem display.
        if (m_UI_SATATE != UI_STATE.READY_TOUCH || !Net_ST.I.IsConnect()) { return; }
        GameObject popup = Make_Popup(m_PopupShop);
        if (popup == null) { return; }
        popup.GetComponent<ScriptPopupShopLite>().Link_Label(m_Gem);
    }

    /// <summary>
    /// 3행 3열
    /// </summary>
    public void Show_Option()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) { return; }
        Make_Popup(m_PopupOption);
    }

    /// <summary>
    /// 3행 2열
    /// </summary>
    public void Show_Message()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) { return; }
        Debug.Log("메세지보내기 팝업");

        string link = G.BuildSettings.ShareLink;
        // Shares a translated title and message with the build's share link appended on a new
        // line.
        Device.ShareText(STM.I.Trans("Maze Runner"),
            STM.I.Trans("스릴 넘치는 본격 하드보일드 미로탈출게임!\r\n1,600개의 미로가 당신을 기다립니다.\r\n지금 시작하세요.") + "\r\n" + link);
    }

    /// <summary>
    /// 4행 1열
    /// </summary>
    public void Show_Gacha()
    {
        // Ignored after the start button was used or outside READY_TOUCH. In the Windows editor
        // the ad is skipped and the reward is granted directly. Elsewhere a rewarded ad runs, a
        // result popup for 50 is shown, and the reward is granted only on success.
        if (startClicked) return;

        Debug.Log("광고 버튼 클릭");
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) { return; }

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            StartCoroutine(Dec_Heart2_AD());
        }
        else
        {
            StartCoroutine(G.Ads.RewardAd.ProcessShow(delegate (RewardAdResult result)
            {
                STM.I.PopupOk(this, m_PopupParent.transform, "광고 보상", result.GetAdResultMessage(50), "CallBack", "ok_패키지실패");
                if (result.IsSuccess)
                {
                    StartCoroutine(Dec_Heart2_AD());
                }
                else {
                    Debug.Log("광고 실패");
                }
            }, "동영상 광고 - 무료상자"));
        }
    }

    public void Show_Gacha_Per()
    {
    }

    public void Show_Gacha_Time()
    {
        // Same ad-and-reward flow as Show_Gacha, but with no state or start-button checks.
        StartCoroutine(G.Ads.RewardAd.ProcessShow(delegate (RewardAdResult result)
        {
            STM.I.PopupOk(this, m_PopupParent.transform, "광고 보상", result.GetAdResultMessage(50), "CallBack", "ok_패키지실패");
            if (result.IsSuccess)
            {
                StartCoroutine(Dec_Heart2_AD());
            }
        }, string.Empty));
    }

    /// <summary>
    /// Clears this component's pending coroutines with Net_ST, subtracts 1 from the private value
    /// heart2 and waits for the reply. Only on success does it add 50 gems and refresh the money;
    /// those two calls are sent without waiting.
    /// </summary>
    IEnumerator Dec_Heart2_AD()
    {
        Net_ST.QueueObj _result = new Net_ST.QueueObj();
        ScriptNet _sender = new ScriptNet();

        Net_ST.I.Clear_Coroutine(this); //초기화
        Net_ST.I.Call_PrivateValAdd(_sender, "heart2", -1);
        yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));
        if (_result.IsError != Net_ST.QueueObj.ERR_TYPE.NONE)
        {
            Debug.LogError("네트워크 에러 Dec_Heart2: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
            STM.I.Default_Event(this, this.transform, _result.m_netType, _result.m_msg_receive); // 기본 이벤트 처리
            yield break;
        }
        Net_ST.I.Call_PrivateValAdd(this, "gem", 50);

        Net_ST.I.Call_InvenMoney(this);
    }
    /// <summary>
    /// 4행 2열
    /// </summary>
    public void Show_Ranking()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH || !Net_ST.I.IsConnect()) { return; }
        // Ranking needs a nickname, so with none set the nickname input popup opens instead.
        if (string.IsNullOrEmpty(STD.I.m_myNick))
        {
            this.CallBack("ok_닉네임변경_입력");
            return;
        }
        GameObject popup = Make_Popup(m_PopupRanking);
        if (popup == null) { return; }
        // Opens the weekly ranking popup for the score_week board.
        popup.GetComponent<ScriptPopupRanking>().Init("주간 랭킹", "score_week");
    }

    /// <summary>
    /// 4행 4열
    /// </summary>
    public void Show_Social()
    {
    }

    /// <summary>
    /// 실제 기기 뒤로가기 버튼 입력
    /// </summary>
    public void Show_Back()
    {
        // Opens the exit confirmation only when no popup is open.
        if (m_PopupParent.transform.childCount == 0)
        {
            STM.I.PopupExit(this, m_PopupParent.transform, "게임 종료", "게임을 종료 하시겠습니까?", "CallBack", "ok_게임종료", "CallBack", "ok_게임종료취소", ScriptPopupExit.POPUP_TYPE.EXIT);
        }
    }

    public void Show_Test()
    {
        //테스트씬으로 이동함
        SceneManager.LoadScene("MainTestScene");
    }

    /// <summary>
    /// 오프라인데이터를 읽어옴
    /// </summary>
    public void Sample_OffLine_GET()
    {
        /*
        ACC_GETOFF() - 개인변수가 아닌 공용 저장소를 통하여 Offline 데이터를 받아옴
        송신변수 = 저장할변수=(string)저장할변수;저장할변수=(string)저장할변수
        수신변수 = 저장할변수=(string)저장된변수;저장할변수=(string)저장된변수
        */
        Dictionary<string, string> _data = new Dictionary<string, string>();
        // The dictionary values are defaults sent with the keys; the callback reads the same
        // dictionary, which then holds the loaded values.
        _data.Add("nick", string.Empty);
        _data.Add("gem", "0");
        _data.Add("gold", "0");
        StartCoroutine(Net_ST.I.OFF_Load(_data, delegate ()
        {
            STD.I.m_myNick = _data["nick"];
            // int.Parse throws if the stored gem value is not a whole number.
            Net_ST.I.INVEN_GEM = int.Parse(_data["gem"]);

            string s = "[GET]";
            foreach (string key in _data.Keys)
            {
                s += "  [" + key + ":" + _data[key] + "]";
            }
            Debug.LogWarning(s);
            // A gem value of 0 is taken to mean no saved data, so gold 100 is written.
            if (int.Parse(_data["gem"]) == 0)
            {
                Sample_OffLine_SET();//데이터가 없으면 저장
            }
        }));
    }

    /// <summary>
    /// 오프라인데이터를 저장함
    /// </summary>
    public void Sample_OffLine_SET()
    {
        /*
        ACC_SETOFF() - 개인변수가 아닌 공용 저장소를 통하여 Offline 데이터를 저장
        송신변수 = 저장할변수=(string)저장된변수;저장할변수=(string)저장된변수
        수신변수 = OK
        */
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("gold", "100");
        StartCoroutine(Net_ST.I.OFF_Save(_data, delegate ()
        {
            string s = "[SET]";
            foreach (string key in _data.Keys)
            {
                s += "  [" + key + ":" + _data[key] + "]";
            }
            Debug.LogWarning(s);
        }));
    }


    /// <summary>
    /// 큰배너 시간을 초기화
    /// </summary>
    public void Show_BigBanner_reset()
    {
        // Storing an empty string clears BIG_BANNER_OFFTIME.
        Net_ST.I.SAVETEXT("BIG_BANNER_OFFTIME", string.Empty);
    }

    /// <summary>
    /// 회원탈퇴를 처리
    /// </summary>
    public void Show_LeaveAccount()
    {
        // The OK on this popup sends ok_탈퇴한다, which opens the leave-account popup.
        STM.I.PopupYesNo(this, m_PopupParent.transform, "안내", "계정 탈퇴를 진행하시겠습니까?\n" + "탈퇴를 결정하신 이후 철회는 불가능합니다.", "CallBack", "ok_탈퇴한다");
    }

    /// <summary>
    /// 회원메일발송
    /// </summary>
    public void Show_SandMail()
    {
        // The OK on this text popup sends ok_건의한다 with the typed text after '|', which is mailed
        // to the admin.
        STM.I.PopupText(this, m_PopupParent.transform, "CallBack", "ok_건의한다", "신고및 건의", "이런점이 불만 입니다.", "신고및 건의사항을 적어주세요", true);
    }
    #endregion
    #region 팝업타입

    /// <summary>
    /// The first call, from Start, only picks a target: Random.Range(0, 2) on ints returns 0 or 1,
    /// so YouTube and Facebook each come up about half the time. Each later call opens the current
    /// link and switches to the other one.
    /// </summary>
    public void Click_Media()
    {
        switch (m_MEDIA)
        {
            case TYPE_MEDIA.NONE:
                m_MEDIA = TYPE_MEDIA.FACEBOOK;
                if (Random.Range(0, 2) == 0)
                {
                    m_MEDIA = TYPE_MEDIA.YOUTUBE;
                }
                break;
            case TYPE_MEDIA.FACEBOOK:
                Application.OpenURL(G.BuildSettings.LinkUrl_Media_FACEBOOK);
                m_MEDIA = TYPE_MEDIA.YOUTUBE;
                break;
            case TYPE_MEDIA.YOUTUBE:
                Application.OpenURL(G.BuildSettings.LinkUrl_Media_YOUTUBE);
                m_MEDIA = TYPE_MEDIA.FACEBOOK;
                break;
        }
    }

    /// <summary>
    /// Unless _isMust is true, refuses to open a popup while any popup is already open and returns
    /// null, so callers must check the result. Otherwise it instantiates and activates the prefab,
    /// parents it under the popup parent, and sets its local scale to the parent's local scale.
    /// </summary>
    GameObject Make_Popup(GameObject _Prefab, bool _isMust = false)
    {
        if (_isMust == false && m_PopupParent.transform.childCount != 0)
        {
            for (int i = 0; i < m_PopupParent.transform.childCount; ++i)
            {
                if (Debug.isDebugBuild)
                {
                    STM.I.ShowToast(i + " : " + m_PopupParent.transform.GetChild(i).name, "");
                }
            }
            return null;
        }

        GameObject _retObj = Instantiate(_Prefab);
        _retObj.SetActive(true);
        _retObj.transform.parent = m_PopupParent.transform;
        _retObj.transform.localScale = m_PopupParent.transform.localScale;
        return _retObj;
    }

    public void Show_Character()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) { return; }
        // Loaded from Resources by path, then placed at the parent's origin.
        GameObject popup = Make_Popup(Resources.Load<GameObject>("Prefabs/PopupCharacter"));
        if (popup == null) { return; }
        popup.transform.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Creates a loading popup first and destroys it on every path. If the platform is already
    /// authorized, the achievements UI opens at once; otherwise the flow authorizes first and then
    /// shows the UI or a failure popup, with a Game Center-specific message.
    /// </summary>
    public void Show_Achievement()
    {
        GameObject popup = STM.I.PopupLoading(m_PopupParent.transform);

        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            Destroy(popup);
            return;
        }
        
        if (G.Platform.IsAuth(G.Platform.GameType))
        {
            G.Platform.Game.ShowAchievementsUi(null);
            Destroy(popup);
        }
        else
        {
            StartCoroutine(ProcessStartAuth(G.Platform.GameType, (authResult) =>
            {
                Debug.Log(G.Platform.GameType.ToString() + " 로그인:" + authResult.IsSuccess.ToString());
                Destroy(popup);
                if (authResult.IsSuccess)
                {
                    G.Platform.Game.ShowAchievementsUi(null);
                }
                else
                {
                    if (authResult.IsGameCenterFail)
                    {
                        STM.I.PopupOk(this, m_PopupParent.transform, "연결 실패", "Game Center 로그인을 해주세요.");
                    }
                    else
                    {
                        STM.I.PopupOk(this, m_PopupParent.transform, "연결 실패", "소셜 연동에 실패했습니다.");
                    }
                }
            }));
        }
        Debug.Log("업적창 호출");
    }

    public void Show_Daily()
    {
        if (m_UI_SATATE != UI_STATE.READY_TOUCH) { return; }
        // Same pattern as Show_Character, for the daily quest prefab.
        GameObject popup = Make_Popup(Resources.Load<GameObject>("Prefabs/PopupDailyQuest"));
        if (popup == null) { return; }
        popup.transform.localPosition = new Vector3(0, 0, 0);
        
    }
    void OnDestroy()
    {
        // Clears resources through AF_STM when the scene object is destroyed.
        AF_STM.I.Resource_Clear();
    }

    static Dictionary<string, int> rp;
    private int m_rank = -1;
    #endregion
    #endregion
}
