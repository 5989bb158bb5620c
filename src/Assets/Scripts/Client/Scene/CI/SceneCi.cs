/*
 * Runs the startup scene as a per-frame state machine in Update. CREATED waits for the sprite
 * animation to pause and the intro flag to be set, runs a one-time ad test-device check, shows the
 * build version and connects to the server. OPEN_ANI then starts the version and skeleton_json
 * requests, or skips to the policy step when offline. CHECK_POLICY shows the policy popup or loads
 * MainScene. Popup buttons report back through CallBack by string key and update STD.I's policy
 * state, which Show_Policy reads each frame. m_isEventSkip is shared by Event, CheckVer and
 * CallBack to mute network messages.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;


public class SceneCi : MonoBehaviour , MonoBehaviour_Event
{
    /// <summary>
    /// When true, Event drops every message. It is set by a SERVER_NOTFOUND message or after
    /// CheckVer parses a version reply, and cleared by the retry and update callbacks.
    /// </summary>
    private bool m_isEventSkip = false;

    /// <summary>
    /// The phases are entered in declared order; each frame Update runs only the branch for the
    /// current value.
    /// </summary>
    public enum UI_STATE
    {
        CREATED = 0,
        OPEN_ANI,
        CALL_VER,
        CHECK_POLICY,
    }

    public GameObject m_PopupPolicy;
    public GameObject m_PopupParent;
    public UI_STATE m_UI_SATATE = UI_STATE.CREATED;
    public UILabel m_VerText;
    public AF_SPRITE_ANI m_ani_ci;
    // Use this for initialization
    void Start()
    {
        m_UI_SATATE = UI_STATE.CREATED;
        // Resetting to NONE makes Show_Policy either skip straight to the next scene or show the
        // policy popup.
        STD.I.m_isView_MainPolicy = VIEW_STATE.NONE;

        // Only these two publisher types play the intro movie; for the rest the intro counts as
        // shown, so Update's CREATED branch does not wait on it.
        if (G.BuildSettings.PublisherType == PublisherType.Beltenex
            || G.BuildSettings.PublisherType == PublisherType.Beltenexmolpay)
        {
            _isShowedIntro = false;
            // Runs on G.App's coroutine host, so its lifetime follows that object rather than this
            // component.
            G.App.StartCoroutine(ProcessPlayVideo());
        }
        else
        {
            _isShowedIntro = true;
        }
    }

    IEnumerator ProcessPlayVideo()
    {
        Handheld.PlayFullScreenMovie("Movie/Ci.mp4", Color.black, FullScreenMovieControlMode.Hidden);
        yield return new WaitForEndOfFrame();
        // Update's CREATED branch waits for this flag, set one end-of-frame after the movie call.
        _isShowedIntro = true;
    }

    #region CallBack
    /// <summary>
    /// Receives popup button results by the key passed when the popup was opened; unknown keys do
    /// nothing.
    /// </summary>
    public void CallBack(string _type)
    {
        Debug.Log("CallBack: " + _type);

        switch (_type)
        {
            case "ok_재시도":
                m_isEventSkip = false;
                break;
            case "ok_업데이트":
                m_isEventSkip = false;
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        Application.OpenURL(G.BuildSettings.PatchUrl_APPLE);
                        break;
                    default:
                        Application.OpenURL(G.BuildSettings.PatchUrl_GOOGLE);
                        break;
                }

                // Re-running the version check after opening the store shows the update popup
                // again if the client is still older.
                StartCoroutine(CheckVer());
                break;
            case "ok_약관보기":
                // Back to NONE, so the next CHECK_POLICY frame calls Show_Policy, which reopens
                // the policy popup unless the skip condition holds.
                STD.I.m_isView_MainPolicy = VIEW_STATE.NONE;
                break;
            case "ok_약관동의":
                // OPENED makes Show_Policy load the next scene; MAINMENU_POLICY also makes the
                // NONE branch skip the popup on later runs.
                STD.I.m_isView_MainPolicy = VIEW_STATE.OPENED;
                STD.I.MAINMENU_POLICY = true;
                break;
            case "ok_약관거부":
                // The notice's OK reports ok_약관보기, which leads back to the policy popup.
                STM.I.PopupOk(this, m_PopupParent.transform,
                    "게임진행 안내", "약관 동의가 필요합니다.\r\n게임을 종료합니다.", "CallBack", "ok_약관보기");
                break;
            default:
                break;
        }
    }
    #endregion


    #region Event
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        if (m_isEventSkip)
        {
            return;
        }

        switch (_msg_type)
        {
            case MSG_TYPE.SERVER_NOTFOUND:
                {
                    // From here on, every message is ignored until a callback clears the flag.
                    m_isEventSkip = true;
                }
                break;
            default:
                STM.I.Default_Event(this, transform.parent, _msg_type, _msg);
                break;
        }
    }
    #endregion


    #region UPDATE
    /// <summary>
    /// Limits STD.I.Local_Push to one call even if Goto_Next_Scene runs on several frames.
    /// </summary>
    bool _isPushed = false;

    bool _isShowedIntro;
    /// <summary>
    /// Null means the check has not run, false means the alert is open and waiting for a button,
    /// and true means done.
    /// </summary>
    bool? _isCheckAdmobDeviceId;

    void Update()
    {
        switch (m_UI_SATATE)
        {
            case UI_STATE.CREATED:
                // 애니메이션이 완료 되면
                if (!m_ani_ci.m_isPause)
                    break;

                if (!_isShowedIntro)
                    break;

                // Runs only once: on the first frame where both the animation and intro waits have
                // passed.
                if (!_isCheckAdmobDeviceId.HasValue)
                {
                    if (AdmobHelper.CheckAdmobTestDevice())
                    {
                        _isCheckAdmobDeviceId = true;
                    }
                    else
                    {
                        NPBinding.UI.ShowAlertDialogWithMultipleButtons("애드몹 Test",
                            "애드몹 테스트 디바이스로 등록 되지않은 디바이스 입니다.\n" + string.Format("({0})", AdmobHelper.GetAdmobDeviceId()),
                            new string[] { "ID 확인", "임시로 추가" },
                            (result) =>
                            {
                                if (result == "ID 확인")
                                {
                                    Device.ShareCustom(AdmobHelper.GetAdmobDeviceId());
                                }
                                else if (result == "임시로 추가")
                                {
                                    AdmobHelper.IgnoreCheckAdmobTestDevice = true;
                                }

                                _isCheckAdmobDeviceId = true;
                            });

                        // Marks the alert as open. The button callback later sets true, and until
                        // then the return below ends each frame here.
                        _isCheckAdmobDeviceId = false;
                    }
                }

                if (_isCheckAdmobDeviceId.HasValue && !_isCheckAdmobDeviceId.Value)
                    return;

                // ============ VER ============
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        m_VerText.text = G.BuildSettings.ApkVersion_APPLE.ToString();
                        break;
                    default:
                        m_VerText.text = G.BuildSettings.ApkVersion_GOOGLE.ToString();
                        break;
                }


                // ============================

                STM.I.RequestLocalNotificationPermissions();

                // The state advances before Connect, and the animation is set to loop while the
                // network steps run.
                m_UI_SATATE = UI_STATE.OPEN_ANI;
                Net_ST.I.Connect(true, this);
                m_ani_ci.m_isLoop = true;
                m_ani_ci.m_isAutoUpdate = true;
                m_ani_ci.m_isPause = false;
                break;
            case UI_STATE.OPEN_ANI:
                {
                    // This check runs on the frame after Connect(true, this). If offline, the
                    // version check is skipped and the policy step follows directly.
                    if (!Net_ST.I.IsConnect())
                    {
                        if (Debug.isDebugBuild)
                        {
                            STM.I.ShowToast("[오프라인 감지] 버전체크 건너뜀");
                        }

                        m_UI_SATATE = UI_STATE.CHECK_POLICY;
                        break;
                    }

                    m_UI_SATATE = UI_STATE.CALL_VER;
                    // Both coroutines run side by side; only CheckVer moves the state to
                    // CHECK_POLICY, while Check_SK_json only stores data.
                    StartCoroutine(CheckVer());
                    StartCoroutine(Check_SK_json());
                }
                break;
            case UI_STATE.CALL_VER:
                // CheckVer's timeout path calls SetDisConnect and leaves the state unchanged. This
                // fallback moves on once IsConnect reports false.
                if (!Net_ST.I.IsConnect())
                {
                    m_UI_SATATE = UI_STATE.CHECK_POLICY;
                }

                break;
            case UI_STATE.CHECK_POLICY:
                // Runs every frame in this state; while the popup is SHOWING, Show_Policy does
                // nothing.
                Show_Policy();
                break;
        }
    }

    /// <summary>
    /// Requests the skeleton_json public value and stores the reply's second token. A wrong first
    /// token is only logged and parsing continues; on timeout nothing is stored.
    /// </summary>
    IEnumerator Check_SK_json()
    {
        Net_ST.QueueObj _result = new Net_ST.QueueObj(this);
        ScriptNet _sender = new ScriptNet();

        Net_ST.I.Call_PublicValue(_sender, "skeleton_json");
        Debug.Log("[IOS 버젼 콜]");



        yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));

        if (_result.m_netType == MSG_TYPE.SOCKET_TIMEOUT)
        {
            Net_ST.I.SetDisConnect(1.0f);
            STM.I.ShowToast("Server not found");
            yield break;
        }

        MSG_paser _msg = _result.m_msg_receive;

        string _type = _msg.NextToken();

        if (_type != "skeleton_json")
        {
            Debug.LogError("네트워크 에러 Check_SK_json : 원하지않는값 전달");
        }

        STD.I.m_skeleton_json = _msg.NextToken();
    }

    // ver_ios or ver_and
    IEnumerator CheckVer()
    {
        // Compares the build version for the current platform with the server's. For example, a
        // build at 12 with server 13 shows the update popup and the state stays CALL_VER. With
        // server 12 or lower, it goes on to login and the policy step.
        int _now_Ver = 0;

        Net_ST.QueueObj _result = new Net_ST.QueueObj(this);
        ScriptNet _sender = new ScriptNet();

        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                Net_ST.I.Call_PublicValue(_sender, "ver_ios");
                Debug.Log("[IOS 버젼 콜]");
                _now_Ver = G.BuildSettings.ApkVersion_APPLE;
                break;
            default:
                Net_ST.I.Call_PublicValue(_sender, "ver_and");
                Debug.Log("[안드로이드 버젼 콜]");
                _now_Ver = G.BuildSettings.ApkVersion_GOOGLE;
                break;
        }

        yield return StartCoroutine(Net_ST.I.Receive_Coroutine(_sender, _result));

        if (_result.m_netType == MSG_TYPE.SOCKET_TIMEOUT || _result.IsError != Net_ST.QueueObj.ERR_TYPE.NONE)
        {
            Net_ST.I.SetDisConnect(1.0f);
            STM.I.ShowToast("Server not found");
            yield break;
        }



        MSG_paser _msg = _result.m_msg_receive;
        string _ver_val = _msg.NextToken();

        if (!_ver_val.Contains("ver_"))
        {
            Debug.LogError("네트워크 에러 not ver_ios or ver_and : 원하지않는값 전달");
        }

        // After a version reply has been read, network events stay muted until a popup callback
        // clears the flag.
        m_isEventSkip = true;


        Debug.Log("[ver_and]:" + _msg.GetText());

        int _server_ver = STD.I.m_server_app_ver = int.Parse(_msg.NextToken());

        if (_now_Ver < _server_ver)
        {
            // 버젼 낮음
            STM.I.PopupOk(
                this,
                m_PopupParent.transform,
                "클라이언트 업데이트",
                "신규 클라이언트가 업로드 되었습니다.\n스토어로 이동합니다",
                "CallBack",
                "ok_업데이트");
        }
        else
        {
            string _s_type = Net_ST.I.LOADTEXT("SOCIAL_TYPE", string.Empty);
            string _id = Net_ST.I.LOADTEXT("LOGIN_UID", string.Empty);
            // A stored social login type skips quick join and login and goes straight to the
            // policy step.
            if (!string.IsNullOrEmpty(_s_type))
            {
                Net_ST.I.SAVETEXT("IS_FIRST_PLAY", "false");

                m_UI_SATATE = UI_STATE.CHECK_POLICY;
                yield break;
            }

            // QUICK_JOIN runs before QUICK_LOGIN only when no LOGIN_UID is stored.
            if (string.IsNullOrEmpty(_id))
                yield return StartCoroutine(Net_ST.I.QUICK_JOIN(null));

            yield return StartCoroutine(Net_ST.I.QUICK_LOGIN(null));


            // 실제 로그인
            m_UI_SATATE = UI_STATE.CHECK_POLICY;
        }
    }
    #endregion

    private void Goto_Next_Scene()
    {
        string _scene_name = "MainScene";
        if (!_isPushed)
        {
            _isPushed = true;
            STD.I.Local_Push();
        }

        SceneManager.LoadScene(_scene_name);
    }

    public void Show_Policy()
    {
        switch (STD.I.m_isView_MainPolicy)
        {
            case VIEW_STATE.NONE:
                {
                    // && binds tighter than ||, so the popup is skipped when the policy was
                    // already agreed, or on Android with a non-Korean system language.
                    if (STD.I.MAINMENU_POLICY || Application.platform == RuntimePlatform.Android && Application.systemLanguage != SystemLanguage.Korean)
                    {
                        Goto_Next_Scene();
                        break;
                    }

                    GameObject _Popup = Make_Popup(m_PopupPolicy);

                    // Make_Popup returns null while another popup is still under the parent, such
                    // as the refusal notice. The state stays NONE, so a later frame tries again.
                    if (_Popup == null)
                    {
                        break;
                    }


                    _Popup.GetComponent<ScriptPopupPolicy>().Init_Callback(
                        this,
                        "CallBack",
                        "ok_약관동의",
                        "ok_약관거부");
                    // SHOWING makes later frames do nothing until a callback sets NONE or OPENED.
                    STD.I.m_isView_MainPolicy = VIEW_STATE.SHOWING;
                }
                break;
            case VIEW_STATE.OPENED:
                {
                    Goto_Next_Scene();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Unless _isMust is true, no popup is created while the parent already has a child; the new
    /// popup is parented there and given the parent's local scale.
    /// </summary>
    GameObject Make_Popup(GameObject _Prefab, bool _isMust = false)
    {
        if (!_isMust && m_PopupParent.transform.childCount != 0)
        {
            return null;
        }

        GameObject _c = Instantiate<GameObject>(_Prefab);
        _c.SetActive(true);
        _c.transform.parent = m_PopupParent.transform;
        _c.transform.localScale = m_PopupParent.transform.localScale;
        return _c;
    }

    void OnDestroy()
    {
        // Runs when this scene object is destroyed, for example when LoadScene replaces the scene,
        // and clears the resources held by AF_STM.
        AF_STM.I.Resource_Clear();
    }
}
