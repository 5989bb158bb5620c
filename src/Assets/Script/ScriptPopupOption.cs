/*
 * Drives an options popup that toggles BGM, sound-effect and notification flags held in STD.I,
 * mirrors each flag in On/Off child objects, shows the client and server version, and opens
 * language and tutorial sub-popups, a support e-mail, achievements and a leaderboard. A small
 * state machine gates input: Update moves from CREATED to READY_TOUCH once the shadow's fade tween
 * stops, and only then do back presses and Close act; Close plays the closing tween and Closed
 * destroys the object once the shadow has faded. Social linking runs as coroutines:
 * ProcessStartAuth authenticates and reports failures through CallBack, Check_Social asks the
 * server to link a Facebook id, and CallBack's string keys carry follow-up actions such as
 * re-login.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScriptPopupOption : MonoBehaviour, MonoBehaviour_Event
{
    /// <summary>
    /// States only move forward, CREATED to READY_TOUCH to CLOSE_ANI to CLOSED, driven by Update,
    /// Close and Closed.
    /// </summary>
    public enum UI_STATE : int
    {
        CREATED = 0,
        READY_TOUCH,

        CLOSE_ANI,

        CLOSED
    };

    public UI_STATE m_UI_SATATE;

    public UILabel m_Label_title;

    /// <summary>
    /// Its TweenAlpha being disabled marks the end of the opening animation, and its UISprite alpha
    /// dropping below 0.1 marks the end of the closing one.
    /// </summary>
    public GameObject m_sprite_shadow;

    /// <summary>
    /// Each group must have children named On and Off; ResetState shows exactly one of them.
    /// </summary>
    public GameObject m_group_BGM;
    public GameObject m_group_SFX;
    public GameObject m_group_NOTI;

    public GameObject m_PopupTutorial;

    public GameObject m_PopupLanguage;

    public GameObject m_PopupFlag;

    public UILabel versionNo;
    public UISprite m_Flag;

    void Start()
    {
        m_UI_SATATE = UI_STATE.CREATED;

        // Syncs the toggle visuals with the stored flags before the first frame.
        ResetState();

        int client_version = 0;
        // Only iPhone reads the Apple version; Android and every other platform, the editor
        // included, fall to the default and show the Google one.
        switch(Application.platform)
        {
            // Apple App Store
            case RuntimePlatform.IPhonePlayer:
                client_version = G.BuildSettings.ApkVersion_APPLE;
                break;
            // Android + Google Play Store
            case RuntimePlatform.Android:
            default:
                client_version = G.BuildSettings.ApkVersion_GOOGLE;
                break;
        }

        int server_version = STD.I.m_server_app_ver;
        // For client 12 and server 13 this shows "Ver.12(sv.13)".
        versionNo.text = "Ver." + client_version.ToString() + "(sv." + server_version.ToString() + ")";

    }

    void Update()
    {
        switch (m_UI_SATATE)
        {
            case UI_STATE.CREATED:
                // Stays in CREATED until the shadow's fade tween has disabled itself, so the back
                // button is ignored while the popup opens.
                if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false)
                {
                    m_UI_SATATE = UI_STATE.READY_TOUCH;
                }
                break;

            case UI_STATE.READY_TOUCH:
                break;
        }

        // Back is honoured only in READY_TOUCH, so it cannot interrupt the opening or closing
        // animation.
        if (m_UI_SATATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
        {
            Close();
        }
    }

    public void ShowAchievement()
    {
        G.Platform.Game.ShowAchievementsUi(null);
    }

    public void ShowLeaderboard()
    {
        Debug.Log("소셜 팝업창 호출");
        // The loading popup is destroyed on both branches: right after the leaderboard opens, or
        // when authentication finishes.
        var loading = STM.I.PopupLoading(this.transform);

        if (G.Platform.IsAuth(G.Platform.GameType))
        {
            G.Platform.Game.ShowLeaderboardUi("leaderboard_player_score");
            Destroy(loading);
        }
        else
        {
            // The lambda runs before ProcessStartAuth's own failure handling, so the loading popup
            // is gone before any failure message appears.
            StartCoroutine(ProcessStartAuth(G.Platform.GameType, result =>
            {
                Debug.Log(G.Platform.GameType.ToString() + " 로그인:" + result.IsSuccess.ToString());
                Destroy(loading);

                if (result.IsSuccess)
                {
                    G.Platform.Game.ShowLeaderboardUi("leaderboard_player_score");
                }
                else if (result.IsGameCenterFail)
                {
                    var obj = STM.I.PopupOk(this, GameObject.FindGameObjectWithTag("PopupParent").transform
                            , "연결 실패", "Game Center 로그인을 해주세요.");
                    // Parented under the object tagged PopupParent, with depth 100000 to draw
                    // above the other panels.
                    obj.GetComponent<UIPanel>().depth = 100000;
                }
                else
                {
                    var obj = STM.I.PopupOk(this, GameObject.FindGameObjectWithTag("PopupParent").transform
                            , "연결 실패", "소셜 연동에 실패했습니다.");
                    obj.GetComponent<UIPanel>().depth = 100000;
                }
            }));
        }
    }

    /// <summary>
    /// Empty handler kept to satisfy MonoBehaviour_Event.
    /// </summary>
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
    }


    /// <summary>
    /// The key is the text before the first '|' and any later fields are arguments; popups call
    /// this by name, and the coroutines call it directly.
    /// </summary>
    public void CallBack(string _type)
    {
        Debug.Log("CallBack: " + _type);

        switch (_type.Split('|')[0])
        {
            // 실패
            case "ok_소셜_연동실패":
                // Plain link failure needs no further action here.
                break;


            case "ok_소셜_연동실패_GameCenter":
                STM.I.PopupOk(this, transform, "연결 실패", "Game Center 로그인을 해주세요.", null, null);
                break;

            // Expects "key|type|id"; with fewer fields the Split indexing throws
            // IndexOutOfRangeException.
            case "ok_소셜로_재그인":
                {
                    Net_ST.I.ACCOUNT_Init();
                    Net_ST.I.Call_Logout(this);

                    var s_type = _type.Split('|')[1];
                    var s_id = _type.Split('|')[2];

                    // 이전 데이터를 날리기 전에 저장해둔다.
                    if (!string.IsNullOrEmpty(s_type) && !string.IsNullOrEmpty(s_id))
                    {
                        Net_ST.I.SAVETEXT("SOCIAL_TYPE", s_type);
                        Net_ST.I.SAVETEXT("SOCIAL_ID", s_id);
                    }

                    // Reloading CiScene restarts the flow with the account reset and the saved
                    // social identity in storage.
                    UnityEngine.SceneManagement.SceneManager.LoadScene("CiScene");
                }
                break;
        }
    }

    //----------------------------------------------------------------

    public void Button_BGM()
    {
        // Each toggle flips its stored flag, then ResetState redraws the matching On/Off children.
        STD.I.OPTION_BGM = !STD.I.OPTION_BGM;
        ResetState();
    }

    public void Button_FX()
    {
        STD.I.OPTION_FX = !STD.I.OPTION_FX;
        ResetState();
    }

    public void Button_NOTI()
    {
        STD.I.OPTION_NOTI = !STD.I.OPTION_NOTI;
        ResetState();
    }

    public void Button_Language()
    {
        Make_Popup(m_PopupLanguage);
    }
    private string GetSupportMail()
    {
        return G.BuildSettings.LinkUrl_SUPPORT_MAIL;
    }

    public void Button_Support()
    {
        string title = string.Empty;
        string body = string.Empty;
        // Falls back to "type - id" from the saved social values; with nothing saved at all the
        // user ID reads " - ".
        string login_uid = Net_ST.I.LOADTEXT("LOGIN_UID", string.Empty);
        if (string.IsNullOrEmpty(login_uid))
        {
            login_uid = Net_ST.I.LOADTEXT("SOCIAL_TYPE", string.Empty) + " - " + Net_ST.I.LOADTEXT("SOCIAL_ID", string.Empty);
        }
        // A Korean system language picks the Korean template and anything else the English one;
        // only Android adds the payment-receipt line.
        if (Application.systemLanguage == SystemLanguage.Korean)
        {
            title = EscapeURL("버그 리포트 / 기타 문의사항");
            body = EscapeURL("________\n\n"
                + "유저 ID : " + login_uid + "\n\n"
                + "유저 정보: 유저 닉네임 / 이용 국가\n\n"
                + "Device Model : " + SystemInfo.deviceModel + "\n\n"
                + "Device OS : " + SystemInfo.operatingSystem + "\n\n"
                + ((Application.platform == RuntimePlatform.Android) ? "결제 문제: 구글 결제 영수증 번호를 적어주세요.\n\n" : string.Empty)
                + "요청 사항: \n\n"
                + "________"
            );
        }
        else
        {
            title = EscapeURL("Bug report / Other inquiry");
            body = EscapeURL("________\n\n"
                + "※ Contents in only English writing\n\n"
                + "User ID : " + login_uid + "\n\n"
                + "User info: Nickname  / country \n\n"
                + "Device Model : " + SystemInfo.deviceModel + "\n\n"
                + "Device OS : " + SystemInfo.operatingSystem + "\n\n"
                + ((Application.platform == RuntimePlatform.Android) ? "Payment issue: Attach a google wallet receipt number.\n\n" : string.Empty)
                + "Requests : \n\n"
                + "________");
        }

        // Subject and body are already escaped, so the mailto URL is valid as built.
        Application.OpenURL("mailto:" + GetSupportMail() + "?subject=" + title + "&body=" + body);
    }

    public void Button_Tutorial()
    {
        Make_Popup(m_PopupTutorial);
    }

    public void Button_Social()
    {
        StartCoroutine(Check_Social());
    }

    IEnumerator Check_Social()
    {
        // The social type is always facebook here; only the id comes from the platform.
        var _s_type = "facebook";
        var _s_id = string.Empty;

        if (!G.Platform.IsAuth(ServiceType.Facebook))
        {
            // Login is attempted only on the editor, Android and iPhone; elsewhere an
            // unauthenticated user skips the rest.
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.Android:
                case RuntimePlatform.IPhonePlayer:
                    yield return StartCoroutine(ProcessStartAuth(ServiceType.Facebook, result =>
                    {
                        Debug.Log("페북 로그인:" + result.IsSuccess.ToString());
                    }));
                    break;
            }
        }

        // Rechecked because login may have failed, which ProcessStartAuth has already reported
        // through CallBack.
        if (G.Platform.IsAuth(ServiceType.Facebook))
        {
            // 서버 요청
            var info = new SocialInfo();
            yield return StartCoroutine(G.Platform.ProcessGetSocialInfo(ServiceType.Facebook, info));
            _s_id = info.Id;
            if (Debug.isDebugBuild)
                STM.I.ShowToast("페북아이디 : " + _s_id);

            // An empty id counts as a link failure.
            if (string.IsNullOrEmpty(_s_id))
            {
                CallBack("ok_소셜_연동실패");
                yield break;
            }

            Net_ST.QueueObj ret_Queue_obj = new Net_ST.QueueObj();

            // The request goes out first, then Receive_Coroutine waits and fills ret_Queue_obj
            // with the reply or an error.
            Net_ST.I.Call_SocialLink(this, _s_type, _s_id);
            yield return StartCoroutine(Net_ST.I.Receive_Coroutine(this, ret_Queue_obj));

            if (ret_Queue_obj.IsError != Net_ST.QueueObj.ERR_TYPE.NONE)
            {
                switch (ret_Queue_obj.m_netType)
                {
                    // The id already belongs to another account; choosing yes calls CallBack with
                    // "ok_소셜로_재그인|facebook|<id>", which starts the re-login flow.
                    case MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL: // 다른 계정으로 접속 확인
                        STM.I.PopupYesNo(this, transform, "사용중인 소셜아이디", "연결된 계정을 불러올까요?\n주의:현재 진행중인 게임은 소실됩니다."
                            , "CallBack", "ok_소셜로_재그인" + "|" + _s_type + "|" + _s_id, null, null);
                        break;

                    default:
                        Debug.LogWarning("네트워크 에러 Check_Social: " + ret_Queue_obj.m_netType + "[" + ret_Queue_obj.m_msg_sand + "]");
                        STM.I.Default_Event(this, transform, ret_Queue_obj.m_netType, ret_Queue_obj.m_msg_receive);
                        break;
                }
                yield break;
            }

            // The reply's first token must be "ok"; any other token is treated as a link failure.
            var token = ret_Queue_obj.m_msg_receive.NextToken();

            if (token == "ok")
            {
                if (!string.IsNullOrEmpty(_s_type) && !string.IsNullOrEmpty(_s_id))
                {
                    Net_ST.I.SAVETEXT("SOCIAL_TYPE", _s_type);
                    Net_ST.I.SAVETEXT("SOCIAL_ID", _s_id);
                }
                STM.I.PopupOk(this, transform, "연결 성공", "소셜 계정이 등록되었습니다.");
            }
            else
            {
                CallBack("ok_소셜_연동실패");
            }
        }
    }
    /// <summary>
    /// Runs platform authentication, hands the result to the optional completeAction first, then
    /// sends failures to CallBack with a Game Center-specific or general key.
    /// </summary>
    IEnumerator ProcessStartAuth(ServiceType serviceType, System.Action<AuthResult> completeAction = null)
    {
        AuthResult authResult = new AuthResult();

        yield return this.StartCoroutine(G.Platform.ProcessAuth(serviceType, authResult));

        if (completeAction != null)
            completeAction(authResult);

        if (!authResult.IsSuccess)
        {
            if (authResult.IsGameCenterFail)
            {
                CallBack("ok_소셜_연동실패_GameCenter");
            }
            else
            {
                CallBack("ok_소셜_연동실패");
            }
        }
    }

    private string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }


    /// <summary>
    /// The copy becomes a child of this popup with the same local scale, at z -1, with a panel
    /// depth 10 above this one so it draws on top.
    /// </summary>
    GameObject Make_Popup(GameObject _Prefab)
    {
        // 프리팹 인스턴트 객체 생성
        GameObject _Instance = Instantiate(_Prefab);
        _Instance.SetActive(true);

        // 레이아웃 조정
        _Instance.transform.parent = transform;
        _Instance.transform.localScale = transform.localScale;
        _Instance.transform.localPosition = new Vector3(0, 0, -1f); // -1 >> Z축
        _Instance.GetComponent<UIPanel>().depth = GetComponent<UIPanel>().depth + 10;

        return _Instance;
    }

    /// <summary>
    /// Throws if any group lacks an On or Off child, since Find would return null.
    /// </summary>
    void ResetState()
    {
        m_group_BGM.transform.Find("On").gameObject.SetActive(STD.I.OPTION_BGM);
        m_group_BGM.transform.Find("Off").gameObject.SetActive(!STD.I.OPTION_BGM);
        m_group_SFX.transform.Find("On").gameObject.SetActive(STD.I.OPTION_FX);
        m_group_SFX.transform.Find("Off").gameObject.SetActive(!STD.I.OPTION_FX);
        m_group_NOTI.transform.Find("On").gameObject.SetActive(STD.I.OPTION_NOTI);
        m_group_NOTI.transform.Find("Off").gameObject.SetActive(!STD.I.OPTION_NOTI);
    }
    //----------------------------------------------------------------

    public void Close()
    {
        // Ignored unless READY_TOUCH, so repeated presses or presses during the opening do not
        // restart the closing tween.
        if (m_UI_SATATE != UI_STATE.READY_TOUCH)
        {
            return;
        }

        m_UI_SATATE = UI_STATE.CLOSE_ANI;

        // Plays the UIPlayTween forward; Closed is the counterpart that later destroys the object.
        GetComponent<UIPlayTween>().Play(true);

        Debug.Log("옵션 닫기 요청");
    }

    public void Closed()
    {
        // Does nothing until the shadow alpha is below 0.1, so an early call leaves the popup in
        // place.
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
            m_UI_SATATE = UI_STATE.CLOSED;
            Destroy(gameObject);
        }
    }
}
