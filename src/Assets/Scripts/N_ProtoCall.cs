/*
 * Holds the client's single network hub. It builds pipe-delimited request strings and queues them
 * for the socket. Each reply is matched to the oldest queued request and handed to the requesting
 * MonoBehaviour_Event, and also to a short list that coroutines poll. Settings and cached values
 * go through SAVETEXT/LOADTEXT, which store each PlayerPrefs value with a hash that includes the
 * device identifier and with swapped character bits. Login, notice, public-value and inventory
 * replies are parsed here to refresh currency, heart timers and the item price table. OFF_Save and
 * OFF_Load keep local copies of private values plus a list of keys still to upload, and they flush
 * that list before any download.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Reached only through I. The private constructor runs once, when the static field is initialized,
/// so language detection and socket lookup happen on first access.
/// </summary>
public class Net_ST
{
    #region DATA - 변수
    /// <summary>
    /// The constructor always overwrites this initial value. It first uses the saved SELECT_LANG,
    /// then a code mapped from the system language when that is empty. The result is appended to
    /// login and notice requests.
    /// </summary>
    public string m_LANG = "en";
    /// <summary>
    /// Lower-cased saved SELECT_FLAG, or "none" when nothing valid is stored.
    /// </summary>
    public string m_FLAG = "none";
    /// <summary>
    /// 배틀 통합관리 데이터 클래스 - 멀티배틀에서 사용중
    /// </summary>
    NetBattle m_netBattle = new NetBattle();

    /// <summary>
    /// Last login request text, captured in Send before the build version is appended. It becomes
    /// m_Q_LoginMsg only after a login reply passes all checks in Receive_Parse.
    /// </summary>
    string m_login_msg = string.Empty;
    /// <summary>
    /// Q_LOGIN - 로그인으로 등록된 퀵로그인 메세지
    /// </summary>
    public string m_Q_LoginMsg = string.Empty;

    public IDictionary<string, Texture2D> eventImage = new Dictionary<string, Texture2D>();

    // 접속장애 판단 시각
    public DateTime m_Must_DisConnect = DateTime.MinValue;

    // 현재 보유한 재화
    public D_Int32 INVEN_GEM = 0;
    public D_Int32 INVEN_GOLD = 0;
    /// <summary>
    /// Heart counts and maxima come from the colon-separated heart field in Inven_DataUpdate, or
    /// from cached values in OFF_Load. The matching charge deadlines are written through
    /// INVEN_HEART_SEC and INVEN_HEART2_SEC.
    /// </summary>
    public D_Int32 INVEN_HEART = 0;
    public int INVEN_HEART_MAX = 0;
    /// <summary>
    /// Absolute time the next heart is due. INVEN_HEART_SEC turns it into seconds remaining.
    /// </summary>
    DateTime m_Time_Heart_Charge = DateTime.Now;

    public D_Int32 INVEN_HEART2 = 0;
    public int INVEN_HEART2_MAX = 0;
    DateTime m_Time_Heart2_Charge = DateTime.Now;

    /// <summary>
    /// Parsed inventory JSON. It is replaced only when Inven_DataUpdate finds a non-empty token
    /// after the heart field, so currency-only replies leave the previous value in place.
    /// </summary>
    public JsonData JSON_INVEN_NOW = null;
    /// <summary>
    /// Built from the "inven db" reply and keyed by each entry's uid. It is null before that reply
    /// and again after Acount_Clear.
    /// </summary>
    public Dictionary<int, JsonData> DIC_JSON_PRICE_DB = null;

    // 네트워크 발송 APPLY 버튼 등으로 연속된 전송을 막기위한 버퍼 큐
    List<QueueObj> m_msgQueue = new List<QueueObj>();
    /// <summary>
    /// m_msgQueue keeps sent requests in send order, and its head is the one whose reply
    /// Receive_Parse expects, so replies are matched by position rather than by an id.
    /// m_coroutineQueue holds answered requests, newest first and capped at 10 by Receive_Copy.
    /// Receive_Coroutine, OFF_Save and OFF_Load poll it and remove the entries belonging to their
    /// sender.
    /// </summary>
    List<QueueObj> m_coroutineQueue = new List<QueueObj>();
    #endregion - 변수

    /// <summary>
    /// Set from the first token of the text that follows a successful login reply.
    /// </summary>
    public string m_LoginId { get; private set; }

    #region SYSTEM - 기본구문
    public static Net_ST I { get { return instance; } }
    static Net_ST instance = new Net_ST();
    Net_ST()
    {
        // Both values pass through LOADTEXT, so a tampered or foreign entry fails the hash check
        // and yields the default. For SELECT_LANG that default is empty, which triggers the
        // system-language mapping below.
        m_LANG = LOADTEXT("SELECT_LANG", string.Empty).ToLower();
        m_FLAG = LOADTEXT("SELECT_FLAG", "none").ToLower();
        // Any system language not listed falls to "en". Chinese and ChineseSimplified both map to
        // "zh_cn".
        if (string.IsNullOrEmpty(m_LANG))
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Afrikaans: m_LANG = "af"; break;
                case SystemLanguage.Arabic: m_LANG = "ar"; break;
                case SystemLanguage.Basque: m_LANG = "eu"; break;
                case SystemLanguage.Belarusian: m_LANG = "be"; break;
                case SystemLanguage.Bulgarian: m_LANG = "bg"; break;
                case SystemLanguage.Catalan: m_LANG = "ca"; break;
                case SystemLanguage.Chinese: m_LANG = "zh_cn"; break;
                case SystemLanguage.Czech: m_LANG = "cs"; break;
                case SystemLanguage.Danish: m_LANG = "da"; break;
                case SystemLanguage.Dutch: m_LANG = "nl"; break;
                case SystemLanguage.English: m_LANG = "en"; break;
                case SystemLanguage.Estonian: m_LANG = "et"; break;
                case SystemLanguage.Faroese: m_LANG = "fo"; break;
                case SystemLanguage.Finnish: m_LANG = "fi"; break;
                case SystemLanguage.French: m_LANG = "fr"; break;
                case SystemLanguage.German: m_LANG = "de"; break;
                case SystemLanguage.Greek: m_LANG = "el"; break;
                case SystemLanguage.Hebrew: m_LANG = "he"; break;
                case SystemLanguage.Hungarian: m_LANG = "hu"; break;
                case SystemLanguage.Icelandic: m_LANG = "is"; break;
                case SystemLanguage.Indonesian: m_LANG = "id"; break;
                case SystemLanguage.Italian: m_LANG = "it"; break;
                case SystemLanguage.Japanese: m_LANG = "ja"; break;
                case SystemLanguage.Korean: m_LANG = "ko"; break;
                case SystemLanguage.Latvian: m_LANG = "lv"; break;
                case SystemLanguage.Lithuanian: m_LANG = "lt"; break;
                case SystemLanguage.Norwegian: m_LANG = "no"; break;
                case SystemLanguage.Polish: m_LANG = "pl"; break;
                case SystemLanguage.Portuguese: m_LANG = "pt"; break;
                case SystemLanguage.Romanian: m_LANG = "ro"; break;
                case SystemLanguage.Russian: m_LANG = "ru"; break;
                case SystemLanguage.SerboCroatian: m_LANG = "hr"; break;
                case SystemLanguage.Slovak: m_LANG = "sk"; break;
                case SystemLanguage.Slovenian: m_LANG = "sl"; break;
                case SystemLanguage.Spanish: m_LANG = "es"; break;
                case SystemLanguage.Swedish: m_LANG = "sv"; break;
                case SystemLanguage.Thai: m_LANG = "th"; break;
                case SystemLanguage.Turkish: m_LANG = "tr"; break;
                case SystemLanguage.Ukrainian: m_LANG = "uk"; break;
                case SystemLanguage.Vietnamese: m_LANG = "vi"; break;
                case SystemLanguage.ChineseSimplified: m_LANG = "zh_cn"; break;
                case SystemLanguage.ChineseTraditional: m_LANG = "zh_tw"; break;
                default: m_LANG = "en"; break;
            }
        }

        // Reuses a scene object with this name if one exists. A new object gets a NetSocket added,
        // but an existing object found here is not given one, so if it lacks NetSocket,
        // m_netSocket ends up null.
        GameObject go = GameObject.Find("Net Socket");
        if (go == null)
        {
            go = new GameObject("Net Socket");
            go.AddComponent<NetSocket>();
        }
        m_netSocket = go.GetComponent<NetSocket>();
    }

    /// <summary>
    /// Receiver for SERVER_ALERT system messages and for the duplicate-login MSG reply in
    /// Receive_Parse. Registering replaces the previous receiver.
    /// </summary>
    public void Regist_AlertForm(MonoBehaviour_Event _go)
    {
        m_alert_receiver = _go;
    }

    /// <summary>
    /// Receiver for PVP_MSG system messages. Without it, those messages fall through to
    /// m_last_sender.
    /// </summary>
    public void Regist_AlertForm_PVP(MonoBehaviour_Event _go)
    {
        m_pvp_receiver = _go;
    }

    /// <summary>
    /// Resets in-memory currency, timers, cached inventory and both login strings, so a later
    /// SERVER_CONNECT will not requeue an automatic login. PlayerPrefs are untouched, so
    /// Q_LOGIN_MSG stays saved and OFF_Set_Quick_Login can restore it.
    /// </summary>
    public void Acount_Clear()
    {
        INVEN_GEM = 0;
        INVEN_GOLD = 0;
        INVEN_HEART = 0;
        INVEN_HEART_MAX = 0;
        m_Time_Heart_Charge = DateTime.Now;

        INVEN_HEART2 = 0;
        INVEN_HEART2_MAX = 0;
        m_Time_Heart2_Charge = DateTime.Now;

        JSON_INVEN_NOW = null;
        DIC_JSON_PRICE_DB = null;

        m_login_msg = string.Empty;
        m_Q_LoginMsg = string.Empty;
    }

    /// <summary>
    /// Quotes a free-text field so its separators survive the pipe protocol. If the value contains
    /// a backtick or a pipe, backticks are escaped and the whole value is wrapped. Example: "a|b"
    /// becomes `a|b` and "x`y" becomes `x\`y`. Values without either character, and null, pass
    /// unchanged.
    /// </summary>
    public string CPC(string _val)
    {
        if (_val == null)
        {
            return null;
        }

        if (_val.Contains("`") || _val.Contains("|"))
        {
            return ('`' + _val.Replace("`", "\\`") + '`');
        }
        return _val;
    }

    NetSocket m_netSocket;

    #region PlayerPrefs_Save_Load
    /// <summary>
    /// Stores "hash,value", where hash is GetHash of the device identifier followed by the value.
    /// The whole string is passed through Invers_233, UTF-8 encoded and Base64 encoded. The key
    /// itself is only passed through Invers_233, so callers that delete entries directly must
    /// transform the key the same way.
    /// </summary>
    public void SAVETEXT(string _key, string _val)
    {
        string KEY = Invers_233(_key);
        string VAL = Invers_233(GetHash(SystemInfo.deviceUniqueIdentifier + _val).ToString() + "," + _val);
        PlayerPrefs.SetString(KEY, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(VAL)));
        if (Debug.isDebugBuild) Debug.LogWarning("[[SAVETEXT]] - " + _key);
    }

    /// <summary>
    /// Reverses SAVETEXT and returns the stored value only when its hash prefix matches a fresh
    /// hash of the device identifier plus that value. A missing key, a mismatching hash or any
    /// decoding exception returns _default.
    /// </summary>
    public string LOADTEXT(string _key, string _default)
    {
        try
        {
            string KEY = Invers_233(_key);
            if (!PlayerPrefs.HasKey(KEY)) return _default;

            // The default passed to GetString is never used here, because HasKey has already
            // confirmed the key exists.
            string val = Invers_233(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(PlayerPrefs.GetString(KEY, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(_default))))));
            // The hash is plain digits, so the first comma always ends it and the value itself may
            // contain commas. If there is no comma, idx is -1 and Substring(0, -1) throws, which
            // the catch turns into _default.
            int idx = val.IndexOf(",");
            string result = val.Substring(idx + 1);

            if (val.Substring(0, idx).Equals(GetHash(SystemInfo.deviceUniqueIdentifier + result).ToString()))
            {
                _default = result;
            }

            if (Debug.isDebugBuild) Debug.LogWarning("[[LOADTEXT]] - " + _key);
        }
        catch
        {
            if (Debug.isDebugBuild) Debug.LogError("Error LOADTEXT");
        }
        return _default;
    }

    /// <summary>
    /// Walks the UTF-8 bytes from last to first. Each byte is XORed into the hash after a left
    /// shift by a running sum of the bytes taken modulo 32. The result is then mixed with copies of
    /// itself shifted one bit left and one bit right, and negative results are negated. An empty
    /// string hashes to 0.
    /// </summary>
    public int GetHash(string text)
    {
        byte[] str = System.Text.Encoding.UTF8.GetBytes(text);
        if (str.Length == 0) return 0;
        int hash = 245245245;

        for (int i = str.Length - 1, j = hash; i >= 0; --i)
        {
            hash ^= ((str[i]) << ((j += str[i]) % 32));
        }

        hash = (int)(hash << 1 & 0xffffffff ^ hash >> 1 & 0xffffffff);
        return hash < 0 ? -hash : hash;
    }

    /// <summary>
    /// Swaps bits 0-2 of each character with bits 3-5 and keeps every higher bit. Applying it twice
    /// returns the input, which is why SAVETEXT and LOADTEXT use it in both directions. Example:
    /// 'A' (0x41) has low bits 001 and middle bits 000, so it becomes 0x48, 'H'.
    /// </summary>
    public string Invers_233(string result)
    {
        char[] ans = new char[result.Length];

        for (int i = 0; i < result.Length; i++)
        {
            ans[i] = (char)(((result[i] & 0x07) << 3) + ((result[i] & 0x38) >> 3) + (result[i] & 0xFFC0));
        }

        return new string(ans);
    }
    #endregion - PlayerPrefs_Save_Load
    #endregion - 기본구문

    #region NETWORK - 네트워크 취급하는 기본정보들
    #region NETWORK - 서버 메세지 전송처리
    /// <summary>
    /// Routes server-pushed messages. SERVER_ALERT goes to the alert receiver and PVP_MSG to the
    /// pvp receiver, each only when registered. Everything else, including SERVER_CONNECT after the
    /// login requeue, goes to m_last_sender.
    /// </summary>
    public void SYSTEM_MESSAGE(MSG_TYPE _type, string _msg)
    {
        if ((_type == MSG_TYPE.SERVER_CONNECT) && (!string.IsNullOrEmpty(m_Q_LoginMsg)))
        {
            // A saved login string with "|q" appended is queued directly, bypassing Send, so no
            // build version is added here.
            var tmp_Q_LoginMsg = new Net_ST.QueueObj(null, MSG_TYPE.NONE, m_Q_LoginMsg + "|q");
            // Walks backward so removals do not shift entries that are still to be checked. This
            // drops any earlier copy of the same automatic login.
            for (int i = m_msgQueue.Count - 1; 0 <= i; --i)
            {
                if (m_msgQueue[i].m_msg_sand == tmp_Q_LoginMsg.m_msg_sand)
                {
                    m_msgQueue.Remove(m_msgQueue[i]);
                }
            }
            // Putting the login at the head makes it the next message sent and the first reply
            // Receive_Parse expects, ahead of requests queued while disconnected.
            m_msgQueue.Insert(0, tmp_Q_LoginMsg);
        }

        if ((_type == MSG_TYPE.SERVER_ALERT) && (m_alert_receiver != null))
        {
            m_alert_receiver.Event(_type, new MSG_paser(_msg));
        }

        else if ((_type == MSG_TYPE.PVP_MSG) && (m_pvp_receiver != null))
        {
            m_pvp_receiver.Event(_type, new MSG_paser(_msg));
        }

        else
        {
            // If the last sender throws, for example because its object is gone, it is cleared.
            // Unrouted messages are then dropped until Send or Connect sets a new sender.
            try
            {
                if (m_last_sender != null)
                    m_last_sender.Event(_type, new MSG_paser(_msg));

            }
            catch (Exception)
            {
                m_last_sender = null;
            }
        }
    }

    /// <summary>
    /// Turns socket state changes into MSG_TYPE events for m_last_sender with a null payload. Any
    /// state not listed is ignored.
    /// </summary>
    public void SOCKET_MESSAGE(SOCKET_STATE _state)
    {
        if (m_last_sender == null)
            return;

        switch (_state)
        {
            case SOCKET_STATE.DISCONNECT:
                m_last_sender.Event(MSG_TYPE.SOCKET_DISCONNECT, null);
                break;
            case SOCKET_STATE.CONNECTING:
                m_last_sender.Event(MSG_TYPE.SOCKET_CONNECTING, null);
                break;
            case SOCKET_STATE.MSGREADY:
                m_last_sender.Event(MSG_TYPE.SOCKET_MSGREADY, null);
                break;
            case SOCKET_STATE.MSGWAITING:
                m_last_sender.Event(MSG_TYPE.SOCKET_MSGWAITING, null);
                break;
        }
    }

    /// <summary>
    /// Meant to be started as a coroutine right after a connect attempt. If the socket is still
    /// CONNECTING after 7 seconds, it closes the socket and blocks IsConnect for one minute.
    /// </summary>
    public IEnumerator ConnectTimeOut()
    {
        yield return new WaitForSeconds(7f);
        if (Net_ST.I.Get_State() == SOCKET_STATE.CONNECTING)
        {
            if (Debug.isDebugBuild) STM.I.ShowToast("[Net_st] ConnectTimeOut", string.Empty);
            m_netSocket.CloseSocket();
            SetDisConnect(1);
        }
    }

    /// <summary>
    /// -1 blocks IsConnect with no end date until this method is called again with a finite value.
    /// Any other value blocks for that many minutes from now, so 1 means IsConnect returns false
    /// for the next minute and 0 lifts the block at once.
    /// </summary>
    public void SetDisConnect(float _how_long_minute = -1)
    {
        if (_how_long_minute == -1)
        {
            m_Must_DisConnect = DateTime.MaxValue;
        }
        else
        {
            m_Must_DisConnect = DateTime.Now.AddMinutes(_how_long_minute);
        }
    }

    /// <summary>
    /// False while a SetDisConnect block is still in the future. Otherwise it needs both device
    /// reachability and a socket state other than DISCONNECT.
    /// </summary>
    public bool IsConnect()
    {
        if (m_Must_DisConnect > DateTime.Now)
        {
            return false;
        }
        return (Application.internetReachability != NetworkReachability.NotReachable && Get_State() != SOCKET_STATE.DISCONNECT);
    }


    public void Connect()
    {
        Connect(false, null);
    }

    /// <summary>
    /// Connects only when a reconnect is forced or the socket is disconnected, so repeated calls
    /// while connecting or connected do nothing. A non-null sender becomes m_last_sender even when
    /// no connect happens.
    /// </summary>
    public void Connect(bool isReconnect, MonoBehaviour_Event _sender = null)
    {
        if (_sender != null) m_last_sender = _sender;

        if (isReconnect || (Get_State() == SOCKET_STATE.DISCONNECT))
        {
            m_netSocket.Connect();
        }
    }

    /// <summary>
    /// Sends "exit" before closing the socket. It clears the quick-login string so a later
    /// SERVER_CONNECT does not log back in automatically.
    /// </summary>
    public void Exit()
    {
        m_netSocket.Send("exit");
        m_Q_LoginMsg = string.Empty;
        m_netSocket.CloseSocket();
    }

    public SOCKET_STATE Get_State() { return m_netSocket.STATE; }
    #endregion - 서버 메세지 전송처리

    #region SYSTEM_STATIC - 시스템
    /// <summary>
    /// Sends the cached notice version with the language. Receive_Parse replaces the cache only
    /// when the reply's version differs, and while offline OfflineException answers from the cached
    /// text.
    /// </summary>
    public void Call_Notice_1(MonoBehaviour_Event _sender) { Send(_sender, MSG_TYPE.NOTICE_1, "pv||notice1|" + LOADTEXT("NOTICE_VER1", string.Empty) + "|" + m_LANG); }
    public void Call_Notice_2(MonoBehaviour_Event _sender) { Send(_sender, MSG_TYPE.NOTICE_2, "pv||notice2|" + LOADTEXT("NOTICE_VER2", string.Empty) + "|" + m_LANG); }
    /// <summary>
    /// While disconnected, OfflineException answers this request from the PUBLIC_VALUE_ cache
    /// instead of queuing it.
    /// </summary>
    public void Call_PublicValue(MonoBehaviour_Event _sender, string _valName) { Send(_sender, MSG_TYPE.PUBLIC_VALUE, "ge_pu||" + _valName); }
    #endregion - SYSTEM_STATIC

    #region SYSTEM_JOIN - 회원가입
    // NET 회원가입 요청, Account[해시된 ID 들어옴]
    public void Call_Join(MonoBehaviour_Event _sender, string _id, string _pass, string _pw_qustion, string _pw_answer, string _storeType, string _referrer)
    {
        // Fields after "jo||" are id, pass, two empty fields, question, answer, the current local
        // time in milliseconds (ticks are 100 ns, so dividing by 10000 gives ms), store type and
        // referrer.
        Send(_sender, MSG_TYPE.JOIN, "jo||"
        + _id + "|"
        + _pass + "|||"
        + _pw_qustion + "|"
        + _pw_answer + "|"
        + (DateTime.Now.Ticks / 10000) + "|"
        + _storeType + "|"
        + _referrer
        );
    }
    // NET 사회관계망 계정 회원가입
    public void Call_Join_S(MonoBehaviour_Event _sender, string _social_type, string _social_id, string _storeType, string _referrer)
    {
        // Uses the same field positions as Call_Join. The social id fills the id slot, the
        // password is empty, the type and social id occupy the two fields Call_Join leaves empty,
        // and question and answer are empty.
        Send(_sender, MSG_TYPE.JOIN, "jo||"
        + _social_id + "||"
        + _social_type + "|"
        + _social_id + "|||"
        + (DateTime.Now.Ticks / 10000) + "|"
        + _storeType + "|"
        + _referrer
        );
    }
    #endregion - SYSTEM_JOIN

    #region SYSTEM_LOGIN - 로그인
    public void Call_Login(MonoBehaviour_Event _sender, string _id, string _pass, string _pushType)
    {
        // Send records this text in m_login_msg and then appends the platform build version before
        // queuing.
        Send(_sender, MSG_TYPE.LOGIN, "login||"
        + _id + "|"
        + _pass + "|"
        + m_LANG + "|"
        + _pushType
        );
    }

    // SOCIAL_LINK
    public void Call_SocialLink(MonoBehaviour_Event _sender, string _type, string _id, bool _isDel = false)
    {
        // Appending "|del" turns the link request into an unlink for the same type and id.
        Send(_sender, MSG_TYPE.SOCIAL_LINK, "li||"
        + _type + "|"
        + _id + (_isDel ? "|del" : string.Empty)
        );
    }

    // SOCIAL_Acount_Autoin
    public void Call_SocialLogin(MonoBehaviour_Event _sender, string _type, string _id, string _token, string _pushType)
    {
        // The token travels in its own field between id and language. Send then appends the build
        // version as for every login type.
        Send(_sender, MSG_TYPE.LOGIN_SOCIAL, "login_s||"
        + _type + "|"
        + _id + "|" + _token + "|"
        + m_LANG + "|"
        + _pushType
        );
    }


    /// <summary>
    /// Same layout as Call_Login, with the token in the password field.
    /// </summary>
    public void Call_LostPassLogin(MonoBehaviour_Event _sender, string _id, string _token, string _pushType)
    {
        Send(_sender, MSG_TYPE.LOGIN_LOSTPASS, "login_p||"
        + _id + "|"
        + _token + "|"
        + m_LANG + "|"
        + _pushType
        );
    }

    /// <summary>
    /// The quick-login string is cleared before sending, so a reconnect triggered by this or a
    /// later error does not log the user back in.
    /// </summary>
    public void Call_Logout(MonoBehaviour_Event _sender)
    {
        m_Q_LoginMsg = string.Empty;
        Send(_sender, MSG_TYPE.LOGOUT, "logout||");
    }

    /// <summary>
    /// Every request uses command||args. Receive_Parse drops a reply whose first token differs from
    /// the text before the first '|' of the sent string, so the command word must match what the
    /// server echoes.
    /// </summary>
    public void Call_PrivateValGet_Nick(MonoBehaviour_Event _sender, string _name, string _nick) { Send(_sender, MSG_TYPE.VALUE_GET_NICK, "ge_n||" + _nick + "|" + _name); }
    public void Call_PrivateValGet(MonoBehaviour_Event _sender, string _name) { Send(_sender, MSG_TYPE.VALUE_GET, "ge||" + _name); }
    public void Call_PrivateValGet_S(MonoBehaviour_Event _sender, string _name) { Send(_sender, MSG_TYPE.VALUE_GET_SOCIAL, "ge_s||" + _name); }
    public void Call_PrivateValSet(MonoBehaviour_Event _sender, string _name, string _val) { Send(_sender, MSG_TYPE.VALUE_SET, "se||" + _name + "|" + _val); }
    /// <summary>
    /// Takes a prebuilt "name|value|name|value..." list, the form OFF_Save and OFF_Load produce
    /// from pending uploads.
    /// </summary>
    public void Call_PrivateValSet(MonoBehaviour_Event _sender, string _order) { Send(_sender, MSG_TYPE.VALUE_SET, "se||" + _order); }
    public void Call_PrivateValSet_Hush(MonoBehaviour_Event _sender, string _name, string _val) { Send(_sender, MSG_TYPE.VALUE_SET_HUSH, "se_hush||" + _name + "|" + _val); }
    public void Call_PrivateValSet_Hush(MonoBehaviour_Event _sender, string _order) { Send(_sender, MSG_TYPE.VALUE_SET_HUSH, "se_hush||" + _order); }
    /// <summary>
    /// The amount is sent as a signed integer string, so a negative value is written with a leading
    /// minus.
    /// </summary>
    public void Call_PrivateValAdd(MonoBehaviour_Event _sender, string _name, int _val) { Send(_sender, MSG_TYPE.VALUE_ADD, "ad||" + _name + "|" + _val); }
    /// <summary>
    /// Only the appended value is passed through CPC. Names and the values of the other value calls
    /// are sent as given.
    /// </summary>
    public void Call_PrivateValAppend(MonoBehaviour_Event _sender, string _name, string _val) { Send(_sender, MSG_TYPE.VALUE_APPEND, "ap||" + _name + "|" + CPC(_val)); }

    public void Call_ArrayValGet(MonoBehaviour_Event _sender, string _array_name, string _val_name) { Send(_sender, MSG_TYPE.ARRAY_VALUE_GET, "ag||" + _array_name + "|" + _val_name); }
    /// <summary>
    /// Array name, value name and value are sent unescaped in that order.
    /// </summary>
    public void Call_ArrayValSet(MonoBehaviour_Event _sender, string _array_name, string _val_name, string _val) { Send(_sender, MSG_TYPE.ARRAY_VALUE_SET, "as||" + _array_name + "|" + _val_name + "|" + _val); }

    public void Call_P_Val_ResetTimeGet(MonoBehaviour_Event _sender, string _name) { Send(_sender, MSG_TYPE.RESET_TIME, "r_time||" + _name); }

    public void Call_LogAdd(MonoBehaviour_Event _sender, string _name, int _val) { Send(_sender, MSG_TYPE.LOG_ADD, "log_add||" + _name + "|" + _val); }
    public void Call_LogMid(MonoBehaviour_Event _sender, string _name, int _val) { Send(_sender, MSG_TYPE.LOG_Mid, "log_mid||" + _name + "|" + _val); }
    public void Call_LogMax(MonoBehaviour_Event _sender, string _name, int _val) { Send(_sender, MSG_TYPE.LOG_MAX, "log_max||" + _name + "|" + _val); }
    public void Call_LogPattern(MonoBehaviour_Event _sender, string _pattern_name, string _order) { Send(_sender, MSG_TYPE.LOG_PATTERN, "log_pattern||" + _pattern_name + "|" + _order); }

    /// <summary>
    /// Unlike the inventory calls below, this catalog request is queued directly without first
    /// flushing pending uploads.
    /// </summary>
    public void Call_PakageDB(MonoBehaviour_Event _sender) { Send(_sender, MSG_TYPE.PAKAGE_DB, "pakage||db"); }
    /// <summary>
    /// Runs through OFF_Load with no data. That only flushes pending private-value uploads when
    /// online and then runs the lambda, so the purchase is queued after the upload attempt ends or
    /// times out.
    /// </summary>
    public void Call_PakageBuy(MonoBehaviour_Event _sender, string _pid) { m_netSocket.StartCoroutine(OFF_Load(null, () => Send(_sender, MSG_TYPE.PAKAGE_BUY, "pakage||buy|" + _pid), false)); }
    /// <summary>
    /// Sends the cached INVEN_VER. Receive_Parse stores the new catalog only when the reply's
    /// version differs, then rebuilds DIC_JSON_PRICE_DB from the cache.
    /// </summary>
    public void Call_InvenDB(MonoBehaviour_Event _sender) { m_netSocket.StartCoroutine(OFF_Load(null, () => Send(_sender, MSG_TYPE.INVEN_DB, "inven||db|" + LOADTEXT("INVEN_VER", string.Empty)), false)); }
    public void Call_InvenNow(MonoBehaviour_Event _sender) { m_netSocket.StartCoroutine(OFF_Load(null, () => Send(_sender, MSG_TYPE.INVEN_NOW, "inven||now"), false)); }
    public void Call_InvenMoney(MonoBehaviour_Event _sender) { m_netSocket.StartCoroutine(OFF_Load(null, () => Send(_sender, MSG_TYPE.INVEN_MONEY, "inven||money"), false)); }
    public void Call_InvenBuy(MonoBehaviour_Event _sender, string _items) { m_netSocket.StartCoroutine(OFF_Load(null, () => Send(_sender, MSG_TYPE.INVEN_BUY, "inven||buy|" + _items), false)); }
    public void Call_InvenAdd(MonoBehaviour_Event _sender, string _items) { m_netSocket.StartCoroutine(OFF_Load(null, () => Send(_sender, MSG_TYPE.INVEN_ADD, "inven||add|" + _items), false)); }
    public void Call_InvenUse(MonoBehaviour_Event _sender, string _items) { m_netSocket.StartCoroutine(OFF_Load(null, () => Send(_sender, MSG_TYPE.INVEN_USE, "inven||use|" + _items), false)); }
    public void Call_InvenSell(MonoBehaviour_Event _sender, string _items) { m_netSocket.StartCoroutine(OFF_Load(null, () => Send(_sender, MSG_TYPE.INVEN_SELL, "inven||sell|" + _items), false)); }
    public void Call_InvenDel(MonoBehaviour_Event _sender, string _items) { m_netSocket.StartCoroutine(OFF_Load(null, () => Send(_sender, MSG_TYPE.INVEN_DEL, "inven||del|" + _items), false)); }

    public void Call_MailList(MonoBehaviour_Event _sender, int _startPos, int _length) { Send(_sender, MSG_TYPE.MAIL_LIST, "m_l||" + _startPos + "|" + _length); }
    /// <summary>
    /// After queuing the mail request, also calls Call_InvenMoney, which starts its own OFF_Load
    /// pass so the currency refresh is queued after the mail request.
    /// </summary>
    public void Call_MailGet(MonoBehaviour_Event _sender, string _mail_id) { m_netSocket.StartCoroutine(OFF_Load(null, () => { Send(_sender, MSG_TYPE.MAIL_GET, "m_g||" + _mail_id); Call_InvenMoney(null); }, false)); }
    public void Call_MailGetPart(MonoBehaviour_Event _sender, string _mail_id, string _item_id) { m_netSocket.StartCoroutine(OFF_Load(null, () => { Send(_sender, MSG_TYPE.MAIL_GET_PART, "m_gp||" + _mail_id + "|" + _item_id); Call_InvenMoney(null); }, false)); }
    public void Call_MailRead(MonoBehaviour_Event _sender, string _mail_ids) { m_netSocket.StartCoroutine(OFF_Load(null, () => { Send(_sender, MSG_TYPE.MAIL_READ, "m_r||" + _mail_ids); Call_InvenMoney(null); }, false)); }
    /// <summary>
    /// Deletion is queued directly with no upload flush or currency refresh.
    /// </summary>
    public void Call_MailDel(MonoBehaviour_Event _sender, string _mail_ids) { Send(_sender, MSG_TYPE.MAIL_DEL, "m_d||" + _mail_ids); }
    /// <summary>
    /// Title and text go through CPC. Receiver number, sender name and attachment data are sent as
    /// given.
    /// </summary>
    public void Call_MailSend(MonoBehaviour_Event _sender, string _fNum, string _senderName, string _title, string _text, string _data) { Send(_sender, MSG_TYPE.MAIL_SAND, "m_s||" + _fNum + "|" + _senderName + "|" + CPC(_title) + "|" + CPC(_text) + "|" + _data); }
    /// <summary>
    /// Same as Call_MailSend, but the receiver is addressed by name through a separate command.
    /// </summary>
    public void Call_MailSand_Nick(MonoBehaviour_Event _sender, string _receiverName, string _senderName, string _title, string _text, string _data) { Send(_sender, MSG_TYPE.MAIL_SAND, "m_s_nick||" + _receiverName + "|" + _senderName + "|" + CPC(_title) + "|" + CPC(_text) + "|" + _data); }
    /// <summary>
    /// The type comes before title and text, and an empty type leaves that field blank.
    /// </summary>
    public void Call_MailAdmin(MonoBehaviour_Event _sender, string _title, string _text, string _type = "") { Send(_sender, MSG_TYPE.MAIL_ADMIN, "m_s_admin||" + _type + "|" + CPC(_title) + "|" + CPC(_text)); }

    public void Call_SocialFriendCheck(MonoBehaviour_Event _sender, string _friends) { Send(_sender, MSG_TYPE.FRIEND_CHECK, "fc||" + _friends); }
    /// <summary>
    /// Receiver number, delay and message are sent unescaped.
    /// </summary>
    public void Call_Push(MonoBehaviour_Event _sender, string _fNum, string _delaySec, string _msg) { Send(_sender, MSG_TYPE.PUSH, "push||" + _fNum + "|" + _delaySec + "|" + _msg); }

    /// <summary>
    /// Layout id||user_id|| leaves the two social fields empty.
    /// </summary>
    public void Call_Find_id(MonoBehaviour_Event _sender, string _user_id) { Send(_sender, MSG_TYPE.FIND_ID, "id||" + _user_id + "||"); }
    /// <summary>
    /// Same three-field layout as Call_Find_id, with the user-id slot empty and the social type and
    /// id filled.
    /// </summary>
    public void Call_Find_id_s(MonoBehaviour_Event _sender, string _social_type, string _social_id) { Send(_sender, MSG_TYPE.FIND_ID, "id" + "|||" + _social_type + "|" + _social_id); }
    public void Call_Parent(MonoBehaviour_Event _sender, string _user_nick) { Send(_sender, MSG_TYPE.PARENT, "pa||" + _user_nick); }
    /// <summary>
    /// Six fields in order: pay name, amount, signatures, item JSON, order id and pay type. None is
    /// escaped.
    /// </summary>
    public void Call_PayLog(MonoBehaviour_Event _sender, string _pay_name, int _money, string _signatures, string _item_json, string _order_id, string _payType) { Send(_sender, MSG_TYPE.PAY_LOG, "pay||" + _pay_name + "|" + _money + "|" + _signatures + "|" + _item_json + "|" + _order_id + "|" + _payType); }
    public void Call_PayLog_Find(MonoBehaviour_Event _sender, string _pay_names) { Send(_sender, MSG_TYPE.PAY_LOG_FIND, "pay_find||" + _pay_names); }
    /// <summary>
    /// The ad type is sent by its enum name, and the count defaults to 1.
    /// </summary>
    public void Call_PayAdLog(MonoBehaviour_Event _sender, AD_TYPE _ad_type, string _ad_position, int _addVAl = 1) { Send(_sender, MSG_TYPE.PAY_AD_LOG, "pay_ad||" + _ad_type.ToString() + "|" + _ad_position + "|" + _addVAl); }

    public void Call_Exist(MonoBehaviour_Event _sender, string _name, string _val) { Send(_sender, MSG_TYPE.EXIST, "exist||" + _name + "|" + _val); }
    public void Call_UseCoupon(MonoBehaviour_Event _sender, string _sirial) { Send(_sender, MSG_TYPE.COUPON, "coupon||" + _sirial); }
    public void Call_GetCoupon(MonoBehaviour_Event _sender, string _sirial) { Send(_sender, MSG_TYPE.COUPON_GET, "coupon_get||" + _sirial); }

    public void Call_RankInfo(MonoBehaviour_Event _sender, string _type) { Send(_sender, MSG_TYPE.RANK_INFO, "rank_msg||" + _type); }
    /// <summary>
    /// The optional field is appended only when non-empty, so the server receives either four or
    /// five arguments.
    /// </summary>
    public void Call_RankMy(MonoBehaviour_Event _sender, string _type, int _startPos, int _length, string _more_info = null) { Send(_sender, MSG_TYPE.RANK_MY, "rank_my||" + _type + "|" + _startPos + "|" + _length + (string.IsNullOrEmpty(_more_info) ? string.Empty : "|" + _more_info)); }

    public void Call_GachaInfo(MonoBehaviour_Event _sender, string _type) { Send(_sender, MSG_TYPE.GACHA_MSG, "gacha_msg||" + _type); }
    public void Call_GachaUse(MonoBehaviour_Event _sender, string _type) { Send(_sender, MSG_TYPE.GACHA, "gacha||" + _type); }

    public void Friend_find(MonoBehaviour_Event _sender, string _nick) { Send(_sender, MSG_TYPE.FRIEND_FIND, "friend||find|" + _nick); }
    public void Friend_my_list(MonoBehaviour_Event _sender) { Send(_sender, MSG_TYPE.FRIEND_MY_LIST, "friend||my_list"); }
    public void Friend_send(MonoBehaviour_Event _sender, string _nick) { Send(_sender, MSG_TYPE.FRIEND_SAND, "friend||sand|" + _nick); }
    public void Friend_req_list(MonoBehaviour_Event _sender) { Send(_sender, MSG_TYPE.FRIEND_REQ_LIST, "friend||req_list"); }
    public void Friend_max_add(MonoBehaviour_Event _sender, string _val) { Send(_sender, MSG_TYPE.FRIEND_MAX_ADD, "friend||max_add|" + _val); }
    public void Friend_accept(MonoBehaviour_Event _sender, string _nick) { Send(_sender, MSG_TYPE.FRIEND_ACCEPT, "friend||accept|" + _nick); }
    public void Friend_denied(MonoBehaviour_Event _sender, string _nick) { Send(_sender, MSG_TYPE.FRIEND_DENIED, "friend||denied|" + _nick); }
    public void Friend_delete(MonoBehaviour_Event _sender, string _nick) { Send(_sender, MSG_TYPE.FRIEND_DELETE, "friend||delete|" + _nick); }
    public void Friend_msg(MonoBehaviour_Event _sender, string _nick) { Send(_sender, MSG_TYPE.FRIEND_MSG, "friend||msg|" + _nick); }

    public void Pvp_rooms(MonoBehaviour_Event _sender) { Send(_sender, MSG_TYPE.PVP_ROOMS, "pvp||rooms"); }
    public void Pvp_in(MonoBehaviour_Event _sender, string _room_id, string _more_info) { Send(_sender, MSG_TYPE.PVP_IN, "pvp||in|" + _room_id + "|" + _more_info); }
    public void Pvp_out(MonoBehaviour_Event _sender) { Send(_sender, MSG_TYPE.PVP_OUT, "pvp||out"); }
    /// <summary>
    /// The result is sent by its enum name, followed by the description, which may be empty.
    /// </summary>
    public void Pvp_end(MonoBehaviour_Event _sender, PVP_RESULT _result, string _description = "") { Send(_sender, MSG_TYPE.PVP_END, "pvp||end|" + _result + "|" + _description); }
    public void Pvp_msg(MonoBehaviour_Event _sender, string _text) { Send(_sender, MSG_TYPE.PVP_MSG, "pvp||msg|text|" + _text); }

    public void OfferWall_ver(MonoBehaviour_Event _sender) { Send(_sender, MSG_TYPE.OFFERWALL_VER, "offerwall||ver"); }
    public void OfferWall_list(MonoBehaviour_Event _sender, string _Store_Type) { Send(_sender, MSG_TYPE.OFFERWALL_LIST, "offerwall||list|" + _Store_Type); }
    public void OfferWall_install(MonoBehaviour_Event _sender, string _Package_Name) { Send(_sender, MSG_TYPE.OFFERWALL_INSTALL, "offerwall||install|" + _Package_Name); }

    public void Random_nick(MonoBehaviour_Event _sender) { Send(_sender, MSG_TYPE.RAND_NICK, "rand||"); }
    /// <summary>
    /// Clears the quick-login string first, as Call_Logout does, so no automatic re-login follows.
    /// </summary>
    public void KILL_ME(MonoBehaviour_Event _sender, string _testament) { m_Q_LoginMsg = string.Empty; Send(_sender, MSG_TYPE.KILL_ME, "KILL_ME||" + _testament); }

    /// <summary>
    /// Sends a caller-built message under a caller-chosen type. Receive_Parse still expects the
    /// reply's first token to equal the text before the first '|'.
    /// </summary>
    public void FREE_SET(MonoBehaviour_Event _sender, string _msg, MSG_TYPE _type) { Send(_sender, _type, _msg); }

    #endregion - SYSTEM_LOGIN

    #region NETBATTLE - PVE용 배틀들에서 받아온 정보 관리함
    /// <summary>
    /// Shared battle data object. The setter replaces the whole instance, so callers holding the
    /// old reference no longer see updates.
    /// </summary>
    public NetBattle PVP_INFO
    {
        get
        {
            return m_netBattle;
        }
        set
        {
            m_netBattle = value;
        }
    }

    #endregion

    #endregion - NETWORK

    #region ZWORD_ACCOUNT - 계정: 멤버변수 저장 및 업로드, 가져오기
    /// <summary>
    /// Wipes every PlayerPrefs entry but carries over the main-menu policy flag and the two banner
    /// entries by reading them first and writing them back after DeleteAll.
    /// </summary>
    public void ACCOUNT_Init() //계정 초기화
    {
        bool policy = STD.I.MAINMENU_POLICY;
        string banner = I.LOADTEXT("BIG_BANNER_OFFLIST", string.Empty);
        string time = I.LOADTEXT("BIG_BANNER_OFFTIME", "0");
        // This also removes the saved language, login UID and password, Q_LOGIN_MSG, notice and
        // inventory caches, and the pending upload list. In-memory fields such as m_LANG keep
        // their values.
        PlayerPrefs.DeleteAll();
        Debug.Log("[저장 정보 초기화] Join - PlayerPrefs");
        STD.I.MAINMENU_POLICY = policy;
        I.SAVETEXT("BIG_BANNER_OFFLIST", banner);
        I.SAVETEXT("BIG_BANNER_OFFTIME", time);
    }
    #endregion - ZWORD_ACCOUNT

    #region PROTOCOL
    /// <summary>
    /// Set by every Send and by Connect when given a sender. It receives socket-state events and
    /// any system message not routed to the alert or pvp receiver.
    /// </summary>
    public MonoBehaviour_Event m_last_sender;
    public MonoBehaviour_Event m_alert_receiver;
    public MonoBehaviour_Event m_pvp_receiver;

    /// <summary>
    /// While disconnected, OfflineException may answer from cache and stop here. Otherwise a
    /// connect is started and the request is still queued, to be sent once the socket is ready.
    /// _mustFirst is only passed to OfflineException.
    /// </summary>
    void Send(MonoBehaviour_Event _sender, MSG_TYPE _netType, string _msg, bool _mustFirst = false)
    {
        if (m_netSocket.STATE == SOCKET_STATE.DISCONNECT)
        {
            if (OfflineException(_sender, _netType, _msg, _mustFirst)) return;
            Connect();
        }

        switch (_netType)
        {
            // The three login types save the plain message as m_login_msg and then append the
            // build version. iPhone uses the Apple version, and Android and every other platform
            // use the Google one.
            case MSG_TYPE.LOGIN:
            case MSG_TYPE.LOGIN_SOCIAL:
            case MSG_TYPE.LOGIN_LOSTPASS:
                m_login_msg = _msg;
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                    default:
                        _msg += "|" + G.BuildSettings.ApkVersion_GOOGLE;
                        break;
                    case RuntimePlatform.IPhonePlayer:
                        _msg += "|" + G.BuildSettings.ApkVersion_APPLE;
                        break;
                }
                break;
        }

        // 전송큐(여기 들어간 순서대로 별도의 코루틴에 의해 주기적 체크되어 전송됨)에 해당 쿼리 입력
        QueueObj _receive = new QueueObj(_sender, _netType, _msg);
        // Appending keeps replies matched in send order. m_last_sender becomes this sender even
        // when it is null.
        m_msgQueue.Add(_receive);
        m_last_sender = _sender;
    }

    /// <summary>
    /// Sends the head without removing it. The entry leaves the queue only when Receive_Parse
    /// handles a reply, so calling this again resends the same text.
    /// </summary>
    public void Get_Sand_Msg()
    {
        if (m_msgQueue.Count >= 1)
        {
            m_netSocket.Send(m_msgQueue[0].m_msg_sand);
        }
    }

    /// <summary>
    /// Stamps the result type and notifies the sender immediately. It then keeps the entry at the
    /// front of m_coroutineQueue for polling coroutines.
    /// </summary>
    void Receive_Copy(MSG_TYPE _msg_type, QueueObj _ori)
    {
        _ori.m_netType = _msg_type;
        if (_ori.m_sender != null)
        {
            _ori.m_sender.Event(_msg_type, _ori.m_msg_receive);
        }

        m_coroutineQueue.Insert(0, _ori); // 최신 데이터가 리스트의 맨 앞에 오도록 조정
        // Keeps only the 10 newest entries. An 11th insert drops the oldest, and a coroutine whose
        // reply is pushed out this way waits until its timeout.
        if (m_coroutineQueue.Count > 10) m_coroutineQueue.RemoveRange(10, m_coroutineQueue.Count - 10); // 만개 필요하면 조정해야함
    }
    /// <summary>
    /// A null sender empties the list, and otherwise only that sender's entries go. Iterating a
    /// ToArray snapshot lets entries be removed during the loop.
    /// </summary>
    public void Clear_Coroutine(MonoBehaviour_Event _sender = null)
    {
        foreach (QueueObj _del in m_coroutineQueue.ToArray())
        {
            if (_sender == null) m_coroutineQueue.Remove(_del);
            else
            {
                if (_del.m_sender == _sender) m_coroutineQueue.Remove(_del);
            }
        }
    }
    #region NetAsync
    /// <summary>
    /// One request and its reply. m_msg_sand is the sent text, m_msg_receive is the reply parser,
    /// and m_netType is overwritten with the result type when the reply is copied out.
    /// </summary>
    public class QueueObj
    {
        /// <summary>
        /// ERR marks "ERR" replies, bad chunks and timeouts. MSG marks server "MSG" replies, and
        /// NONE marks normal replies.
        /// </summary>
        public enum ERR_TYPE { NONE, ERR, MSG, }
        public ERR_TYPE IsError = ERR_TYPE.NONE;
        public MonoBehaviour_Event m_sender = null;

        public MSG_TYPE m_netType = MSG_TYPE.NONE;
        public MSG_paser m_msg_receive = null;

        public string m_msg_sand = string.Empty;

        public QueueObj()
        {
        }
        public QueueObj(MonoBehaviour_Event _sender, MSG_TYPE _netType = MSG_TYPE.NONE, string _msg = "")
        {
            Init(_sender, _netType, _msg);
        }

        /// <summary>
        /// Resets every field so one object can be reused across several waits, as QUICK_JOIN does
        /// with _result.
        /// </summary>
        public QueueObj Init(MonoBehaviour_Event _sender, MSG_TYPE _netType = MSG_TYPE.NONE, string _msg = "")
        {
            m_sender = _sender;
            m_netType = _netType;
            m_msg_sand = _msg;
            m_msg_receive = null;
            IsError = ERR_TYPE.NONE;
            return this;
        }

        /// <summary>
        /// Copies field by field. The reply parser is the same instance afterwards, not a separate
        /// copy.
        /// </summary>
        public void DeepCopy(QueueObj _ori)
        {
            m_sender = _ori.m_sender;
            IsError = _ori.IsError;
            m_msg_receive = _ori.m_msg_receive;
            m_msg_sand = _ori.m_msg_sand;
            m_netType = _ori.m_netType;
        }

        /// <summary>
        /// A request counts as answered once any reply parser is attached, whether or not it
        /// carries an error.
        /// </summary>
        public bool IsDone
        {
            get
            {
                return (m_msg_receive != null);
            }
        }
    }

    /// <summary>
    /// Polls m_coroutineQueue every 0.1 unscaled seconds for about 7 seconds, looking for an entry
    /// from _sender. On a match it copies the entry into _result and removes it. On timeout,
    /// _result gets ERR, SOCKET_TIMEOUT and an empty parser, so IsDone is true either way.
    /// </summary>
    public IEnumerator Receive_Coroutine(MonoBehaviour_Event _sender, QueueObj _result)
    {
        _result.Init(_sender);  // result 값 리셋

        float _wait_sec = 7f; // * 0.1f   // 7초 기다림
        while (_wait_sec > 0)
        {
            QueueObj _del = null;
            // The list is newest first, so the first match is this sender's most recent reply.
            // Older replies from the same sender stay queued.
            foreach (var _iter in m_coroutineQueue)
            {
                if (_iter.m_sender == _sender)
                {
                    _result.DeepCopy(_iter);
                    _del = _iter;
                    break;
                }
            }
            if (_result.IsDone)
            {
                m_coroutineQueue.Remove(_del);
                yield break;
            }

            _wait_sec -= 0.1f;
            // Unscaled time keeps the timeout running while Time.timeScale is 0.
            yield return new WaitForUnscaledSeconds(0.1f);
        }

        _result.IsError = QueueObj.ERR_TYPE.ERR;
        _result.m_netType = MSG_TYPE.SOCKET_TIMEOUT;
        _result.m_msg_receive = new MSG_paser("");  // 내용 리셋
    }
    #endregion

    /// <summary>
    /// Handles one raw reply. It pops the head request, classifies the reply as ERR, MSG, bad
    /// chunk, mismatched command or a normal answer, updates cached state for login, public value,
    /// notice and inventory types, and copies the result to the sender. Any exception is only
    /// logged, and then the sender gets nothing and waiting coroutines time out.
    /// </summary>
    public void Receive_Parse(string _msg)
    {
        try
        {
            QueueObj _data;
            // With nothing queued, a blank entry with a null sender and empty sent text stands in,
            // so the reply is parsed but nobody is notified.
            if (m_msgQueue.Count < 1)
            {
                Debug.LogError("Net_ST.Receive_Parse : 메세지큐에 발신 Obj 가 하나도 남아있지 않습니다. 뭔가 잘못된듯함...");
                _data = new QueueObj();
            }
            else
            {
                _data = m_msgQueue[0];
                m_msgQueue.RemoveAt(0);
            }
            // Attaching the parser here makes the entry IsDone before any type check.
            MSG_paser _parser = _data.m_msg_receive = new MSG_paser(_msg);

            // *.서버발신 메세지에 대한 응답방식 구분
            string _rootMsg = _parser.NextToken();
            if (_rootMsg == "ERR")  // 1.Error
            {
                // The error code is an offset from SERVER_MSG_START. For example, "ERR|3" yields
                // SERVER_MSG_START + 3.
                MSG_TYPE _resultType = MSG_TYPE.SERVER_MSG_START + int.Parse(_parser.NextToken());
                _data.IsError = QueueObj.ERR_TYPE.ERR;

                Receive_Copy(_resultType, _data);   // 발신 창으로 에러코드 복사
                // CONNECT_BREAK is sent after the copied error so a sender showing a waiting
                // dialog can close it.
                if (_data.m_sender != null) _data.m_sender.Event(MSG_TYPE.CONNECT_BREAK, _data.m_msg_receive);    // 대기중인 대기창을 풀기위해

                // A duplicate login logs out without reconnecting. Every other error closes and
                // reopens the socket, and LOGIN_FIRST first restores the saved login string so the
                // reconnect can requeue it.
                if (_resultType == MSG_TYPE.SERVER_MSG_DUPLICATE_LOGIN)
                {
                    Call_Logout(null);
                }
                else
                {
                    if (_resultType == MSG_TYPE.SERVER_MSG_LOGIN_FIRST)
                    {
                        OFF_Set_Quick_Login();
                    }

                    // 서버와의 접속 끊고, 재 연결시도
                    m_netSocket.CloseSocket();
                    m_netSocket.Connect();
                }
                return;
            }
            else if (_rootMsg == "MSG") // 2.Error
            {
                // A duplicate-login MSG goes to the alert receiver with the full raw text and logs
                // out. Other codes become MSG-type results for the sender.
                int _num = int.Parse(_parser.NextToken());

                if (MSG_TYPE.SERVER_MSG_START + _num == MSG_TYPE.SERVER_MSG_DUPLICATE_LOGIN)
                {
                    m_alert_receiver.Event(MSG_TYPE.SERVER_MSG_DUPLICATE_LOGIN, new MSG_paser(_msg));
                    Call_Logout(null);
                    return;
                }

                _data.IsError = QueueObj.ERR_TYPE.MSG;
                Receive_Copy(MSG_TYPE.SERVER_MSG_START + _num, _data); // 발신 창으로 에러코드 복사
                return;
            }
            else if (!m_netSocket.IsTrueChunk(_parser))  // 3. 청크값 이상
            {
                // A reply failing the socket's chunk check is reported twice: once as BAD_CHUNK
                // and once as DETECT_HACKING, so a waiting sender receives two events.
                _data.IsError = QueueObj.ERR_TYPE.ERR;
                Receive_Copy(MSG_TYPE.SERVER_MSG_BAD_CHUNK, _data);
                Receive_Copy(MSG_TYPE.DETECT_HACKING, _data);    // 대기창 푸는 용도
                return;
            }
            else if (_rootMsg != _data.m_msg_sand.Split('|')[0])  // 4. 발신자와 수신자의 내용이 서로 다름
            {
                // A reply whose command differs from the head request is logged and dropped. The
                // head has already been removed, so that sender is never notified.
                Debug.LogError("Net_ST.Receive_Parse : 메세지큐의 발송과 수신 타입이 다름, 서버로직 버그가 의심됩니다!!!" + "\r\n" + "발신:" + _data.m_msg_sand.Split('|')[0] + "\r\n" + "수신:" + _rootMsg);
                return;
            }

            // *.발신자 정보에 대한 응답 처리
            //5.현재 응답메세지(_msg_receive)는 [발신메세지(_msg_sand)]에 대한 응답으로 정상적인 매칭
            switch (_data.m_netType)
            {
                #region Read_Login
                // The login string becomes the quick-login string and is saved, so later
                // reconnects and sessions can resend it.
                case MSG_TYPE.LOGIN:
                case MSG_TYPE.LOGIN_SOCIAL:
                case MSG_TYPE.LOGIN_LOSTPASS:
                    m_Q_LoginMsg = m_login_msg;
                    SAVETEXT("Q_LOGIN_MSG", m_Q_LoginMsg);

                    // Parses a fresh copy of the remaining text. The first token is the UID, five
                    // tokens are skipped, and the next three are joined as gem, gold and heart for
                    // Inven_DataUpdate. The optional inventory token is therefore empty on this
                    // path.
                    MSG_paser _parser_1 = new MSG_paser(_parser.GetText());
                    m_LoginId = _parser_1.NextToken();  // get UID

                    _parser_1.Skip(5);
                    Inven_DataUpdate(new MSG_paser(_parser_1.NextToken() + "|" + _parser_1.NextToken() + "|" + _parser_1.NextToken()));  // GEM, GOLD, HEART

                    Receive_Copy(_data.m_netType, _data);
                    break;
                #endregion - Read_Login
                #region Read_System
                case MSG_TYPE.PUBLIC_VALUE:
                    MSG_paser _parser_2 = new MSG_paser(_parser.GetText());
                    // Caches the whole remaining text under the value name, which is its first
                    // token. OfflineException reads this entry back when disconnected.
                    SAVETEXT("PUBLIC_VALUE_" + _parser_2.NextToken(), _parser.GetText());
                    Receive_Copy(_data.m_netType, _data);
                    break;

                case MSG_TYPE.NOTICE_1:
                case MSG_TYPE.NOTICE_2:
                    // Only replies that echo "pv" are handled. Other roots break out without
                    // calling Receive_Copy.
                    if (_rootMsg != "pv") break;

                    string _notice = (_data.m_netType == MSG_TYPE.NOTICE_1) ? "1" : "2";
                    string _notice_text = _parser.NextToken();
                    string _notice_ver = LOADTEXT("NOTICE_VER" + _notice, string.Empty);
                    string _notice_new_ver = _parser.NextToken();
                    // The cache is replaced only when the text is non-empty and the version
                    // changed. The reply text is then always swapped for the cached notice, with "
                    // " as the default, so the sender sees the same form online and offline.
                    if (!string.IsNullOrEmpty(_notice_text) && _notice_ver != _notice_new_ver)
                    {
                        SAVETEXT("NOTICE_VER" + _notice, _notice_new_ver);
                        SAVETEXT("NOTICE_TEXT" + _notice, _notice_text);
                    }
                    _data.m_msg_receive.SetText(LOADTEXT("NOTICE_TEXT" + _notice, " "));
                    Receive_Copy(_data.m_netType, _data);
                    break;
                #endregion - Read_System
                #region Read_Inven
                case MSG_TYPE.INVEN_DB:
                case MSG_TYPE.INVEN_NOW:
                case MSG_TYPE.INVEN_MONEY:
                case MSG_TYPE.INVEN_BUY:
                case MSG_TYPE.INVEN_ADD:
                case MSG_TYPE.INVEN_USE:
                case MSG_TYPE.INVEN_SELL:
                case MSG_TYPE.INVEN_DEL:
                    // Only replies that echo "inven" are handled. The next token picks the
                    // sub-command, and any unknown one is reported as "fail".
                    if (_rootMsg != "inven") break;

                    switch (_parser.NextToken())
                    {
                        case "db":
                            {
                                string _text = _parser.NextToken();
                                string _ver = I.LOADTEXT("INVEN_VER", string.Empty);
                                string _new_ver = _parser.NextToken();
                                // The catalog is rewritten only for a new, non-empty text. The
                                // table below is rebuilt from the cache either way, so an
                                // unchanged version still refreshes DIC_JSON_PRICE_DB.
                                if (!string.IsNullOrEmpty(_text) && _ver != _new_ver)
                                {
                                    SAVETEXT("INVEN_VER", _new_ver);
                                    SAVETEXT("INVEN_TEXT", _text);
                                }

                                // The default " " applies when no catalog was ever cached.
                                JsonData item_jd = JsonMapper.ToObject(I.LOADTEXT("INVEN_TEXT", " "));

                                // A fresh dictionary keyed by each entry's uid. A duplicate uid
                                // makes Add throw, which ends in the outer catch with no reply to
                                // the sender.
                                DIC_JSON_PRICE_DB = new Dictionary<int, JsonData>();
                                for (int i = 0, iend = item_jd.Count; i < iend; ++i)
                                {
                                    DIC_JSON_PRICE_DB.Add((int)item_jd[i]["uid"], item_jd[i]);
                                }

                                _data.m_msg_receive.SetText("ok");
                                Receive_Copy(_data.m_netType, _data);
                            }
                            break;
                        case "now":
                        case "money":
                            // The rest of the reply is gem, gold, the heart field and an optional
                            // inventory JSON. The sender only sees "ok".
                            Inven_DataUpdate(_parser);
                            _data.m_msg_receive.SetText("ok");
                            Receive_Copy(_data.m_netType, _data);
                            break;
                        case "buy":
                        case "add":
                        case "use":
                        case "sell":
                        case "del":
                            {
                                // The first token is either "ok", in which case currency follows,
                                // or a different status. That status becomes the reply text
                                // without updating currency.
                                string _okOrMoney = _parser.NextToken();
                                if (_okOrMoney == "ok")
                                    Inven_DataUpdate(_parser);

                                _data.m_msg_receive.SetText(_okOrMoney);
                                Receive_Copy(_data.m_netType, _data);
                            }
                            break;
                        default:
                            Debug.LogError("인벤 정보 오류 :" + _parser.GetText());
                            _data.m_msg_receive.SetText("fail");
                            Receive_Copy(_data.m_netType, _data);
                            break;

                    }
                    break;
                #endregion - Read_Inven
                default:
                    // All other request types are copied out as received, parser position
                    // included.
                    Receive_Copy(_data.m_netType, _data);   //일반 정보 - 다른곳으로 복사
                    break;
            }   // End switch
        }   // End try
        catch (Exception _log)
        {
            Debug.LogWarning("Receive_Parse : " + _log);
        }
    }

    /// <summary>
    /// Reads gem, gold and a heart field "h:sec:max:h2:sec2:max2", then an optional inventory JSON.
    /// Example: "5:120:10:2:60:3" sets 5 hearts due in 122 s with max 10, and 2 second hearts due
    /// in 62 s with max 3. Fields parsed before a failure keep their new values.
    /// </summary>
    public void Inven_DataUpdate(MSG_paser _parser)
    {
        try
        {
            INVEN_GEM = int.Parse(_parser.NextToken());
            INVEN_GOLD = int.Parse(_parser.NextToken());

            string _heart = _parser.NextToken();
            INVEN_HEART = int.Parse(_heart.Split(':')[0]);
            // Two extra seconds are added to each server countdown before it is stored as a
            // deadline.
            INVEN_HEART_SEC = int.Parse(_heart.Split(':')[1]) + 2;    // 접속 왕복속도에 따라 반드시 설정필요.
            INVEN_HEART_MAX = int.Parse(_heart.Split(':')[2]);

            INVEN_HEART2 = int.Parse(_heart.Split(':')[3]);
            INVEN_HEART2_SEC = int.Parse(_heart.Split(':')[4]) + 2;    // 접속 왕복속도에 따라 반드시 설정필요.
            INVEN_HEART2_MAX = int.Parse(_heart.Split(':')[5]);

            string _NowText = _parser.NextToken();
            // An empty token leaves JSON_INVEN_NOW as it was.
            if (!string.IsNullOrEmpty(_NowText))    // 참고 : 로그인시에 발생하며, 회원가입시나 기타 재화조회시엔 전송되지 않음.
            {
                JSON_INVEN_NOW = JsonMapper.ToObject(_NowText);
            }
        }
        catch (Exception)
        {
            Debug.LogError("Net_ST.Inven_DataUpdate : 재화 편집중 에러 발생!!!  프로토콜 변경이 의심됩니다.");
        }

    }

    /// <summary>
    /// Set once the countdown has expired and a refresh was requested, so the getter does not queue
    /// a money request on every read. The setter clears it.
    /// </summary>
    bool isCallHeart = false;
    /// <summary>
    /// Returns 0 when hearts are at or above max. Otherwise it returns whole seconds until
    /// m_Time_Heart_Charge. After the deadline it queues one currency refresh and keeps returning 0
    /// until a new value is set.
    /// </summary>
    public int INVEN_HEART_SEC
    {
        get
        {
            if ((INVEN_HEART) >= (INVEN_HEART_MAX)) return 0;

            double sec = (m_Time_Heart_Charge - DateTime.Now).TotalSeconds;
            if (sec >= 0)
            {
                return (int)sec;
            }
            else
            {
                if (!isCallHeart)
                {
                    Call_InvenMoney(null);
                    isCallHeart = true;
                }
                return 0;
            }
        }
        // Stores the deadline as now plus value seconds. For example, 122 sets it 122 seconds
        // ahead and re-arms the refresh.
        set
        {
            m_Time_Heart_Charge = DateTime.Now.AddSeconds(value);
            isCallHeart = false;
        }
    }

    bool isCallHeart2 = false;
    /// <summary>
    /// Same rules as INVEN_HEART_SEC, for the second heart type and its own deadline and flag.
    /// </summary>
    public int INVEN_HEART2_SEC
    {
        get
        {
            if ((INVEN_HEART2) >= (INVEN_HEART2_MAX)) return 0;

            double sec = (m_Time_Heart2_Charge - DateTime.Now).TotalSeconds;
            if (sec >= 0)
            {
                return (int)sec;
            }
            else
            {
                if (!isCallHeart2)
                {
                    Call_InvenMoney(null);
                    isCallHeart2 = true;
                }
                return 0;
            }
        }
        set
        {
            m_Time_Heart2_Charge = DateTime.Now.AddSeconds(value);
            isCallHeart2 = false;
        }
    }

    /// <summary>
    /// Strips whitespace outside JSON string literals and keeps quoted text, escapes included.
    /// Example: { "a b": 1 } becomes {"a b":1}.
    /// </summary>
    public string Json_minify(string result) {
        return System.Text.RegularExpressions.Regex.Replace(result, @"(""(?:[^""\\]|\\.)*"")|\s+", "$1");
    }

    /// <summary>
    /// True only when running in the Windows editor.
    /// </summary>
    public bool VIEW()
    {
        return Application.platform == RuntimePlatform.WindowsEditor;
    }

    /// <summary>
    /// Creates an account with no user input. It asks for the public value my_name and uses the
    /// returned token as the id. It then joins with a hashed password and store type, and on
    /// success saves the UID and the unhashed password. On any network error, completeAction
    /// receives _ar without IsSuccess set.
    /// </summary>
    public IEnumerator QUICK_JOIN(Action<Net_Result> completeAction = null)
    {
        // Reuses a saved password. Otherwise it defaults to the hash of the device identifier.
        string _pass = I.LOADTEXT("LOGIN_PASS", I.GetHash(SystemInfo.deviceUniqueIdentifier).ToString());

        QueueObj _result = new QueueObj();
        Net_Result _ar = new Net_Result();

        #region 1. My Account Check
        ScriptNet _sender = new ScriptNet();
        I.Call_PublicValue(_sender, "my_name");
        // Each wait runs as a coroutine on the socket object and reuses _result, which
        // Receive_Coroutine resets first.
        yield return m_netSocket.StartCoroutine(I.Receive_Coroutine(_sender, _result));
        if (_result.IsError != QueueObj.ERR_TYPE.NONE)
        {
            Debug.LogError("네트워크 에러 Check_Join_1: " + _result.m_netType + "[" + _result.m_msg_sand + "]");
            if (completeAction != null) completeAction(_ar);
            yield break;
        }

        MSG_paser _parser = _result.m_msg_receive;
        // An unexpected first token is only logged. The next token is still used as the id.
        if (!_parser.NextToken().Equals("my_name"))
        {
            Debug.LogError("네트워크 에러 my_name: 원하지않는값 전달");
        }
        string _id = _parser.NextToken();
        #endregion

        #region 2. Account Join
        string _storeType = string.Empty;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                _storeType = "google";
                break;
            case RuntimePlatform.IPhonePlayer:
                _storeType = "apple";
                break;

            default:
                _storeType = "pc";
                break;
        }

        Debug.Log("회원가입:리퍼러 스트링 받아오기");
        string _referrer = string.Empty;
        // Waits for the Android native referrer lookup before joining. The callback may leave
        // _referrer empty.
        yield return m_netSocket.StartCoroutine(G.AndroidNativeObject.ProcessRequestInstallReferrerString(referrerString => { _referrer = referrerString; }));
        if (Debug.isDebugBuild) STM.I.ShowToast("-----===== [리퍼러 값:" + _referrer + "] =====-----", string.Empty);
        else Debug.Log("-----===== [리퍼러 값:" + _referrer + "] =====-----");

        // Only the hash of the password is sent, while LOGIN_PASS keeps the unhashed value.
        // QUICK_LOGIN hashes it again, so both paths send the same hash.
        I.Call_Join(_sender, _id, I.GetHash(_pass).ToString(), string.Empty, string.Empty, _storeType, _referrer);

        yield return m_netSocket.StartCoroutine(I.Receive_Coroutine(_sender, _result));
        if (_result.IsError != QueueObj.ERR_TYPE.NONE)
        {
            Debug.LogError("네트워크 에러 Check_Join_2: " + _result.m_netType);
            if (completeAction != null) completeAction(_ar);
            yield break;
        }

        _parser = _result.m_msg_receive;
        string _uid = _parser.NextToken();
        I.SAVETEXT("LOGIN_UID", _uid);
        I.SAVETEXT("LOGIN_PASS", _pass);
        #endregion

        if (completeAction != null)
        {
            _ar.IsSuccess = true;
            completeAction(_ar);
        }
    }

    /// <summary>
    /// Logs in with the saved UID and password. On NOT_FOUND_ID it forgets both so the next start
    /// can join again. On success it reads the nickname and new-mail value from fixed token
    /// positions.
    /// </summary>
    public IEnumerator QUICK_LOGIN(Action<Net_Result> completeAction = null)
    {
        Net_Result _ar = new Net_Result();

        #region 3. Account Login
        ScriptNet _sender = new ScriptNet();
        string _id = I.LOADTEXT("LOGIN_UID", string.Empty);
        string _pass = I.LOADTEXT("LOGIN_PASS", I.GetHash(SystemInfo.deviceUniqueIdentifier).ToString());
        // Without a saved UID, it reports failure immediately and sends nothing.
        if (string.IsNullOrEmpty(_id))
        {
            Debug.LogWarning("로그인 아이디 없음!! Check_Login_1: [" + _id + "]");
            if (completeAction != null) completeAction(_ar);
            yield break;
        }

        // Becomes the push-type field of the login request.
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

        QueueObj _result = new QueueObj();
        I.Call_Login(_sender, _id, I.GetHash(_pass).ToString(), _apkType);
        yield return m_netSocket.StartCoroutine(I.Receive_Coroutine(_sender, _result));
        if (_result.IsError != QueueObj.ERR_TYPE.NONE)
        {
            if (_result.m_netType == MSG_TYPE.SERVER_MSG_NOT_FOUND_ID)
            {
                I.SAVETEXT("LOGIN_UID", string.Empty);
                // LOGIN_PASS was saved under the Invers_233 form of its key, so the raw
                // PlayerPrefs key has to be transformed the same way to delete it.
                PlayerPrefs.DeleteKey(I.Invers_233("LOGIN_PASS"));
            }
            Debug.LogError("네트워크 에러 Check_Login_2: " + _result.m_netType);
            if (completeAction != null) completeAction(_ar);
            yield break;
        }
        #endregion

        // Counting from the parser's current position after Receive_Parse, the nickname is the
        // fifth token and the new-mail value is the twelfth (4 skipped, 1 read, then 6 more
        // skipped).
        _result.m_msg_receive.Skip(4);
        STD.I.m_myNick = _result.m_msg_receive.NextToken();

        _result.m_msg_receive.Skip(6);
        STD.I.m_myNewMail = _result.m_msg_receive.NextToken();

        if (completeAction != null)
        {
            _ar.IsSuccess = true;
            completeAction(_ar);
        }
    }

    /// <summary>
    /// Restores the automatic login string from its saved copy. Receive_Parse calls this on
    /// LOGIN_FIRST before reconnecting.
    /// </summary>
    public void OFF_Set_Quick_Login()
    {
        m_Q_LoginMsg = LOADTEXT("Q_LOGIN_MSG", string.Empty);
    }

    /// <summary>
    /// Caches each value under PRIVATE_VALUE_key, mirrors gem, gold and heart counts into memory,
    /// and adds the key to the comma-separated pending list. When connected and logged in, it
    /// uploads all pending keys and waits up to about 4 s for the reply. A success clears the list,
    /// and otherwise the keys stay pending for the next save or load.
    /// </summary>
    public IEnumerator OFF_Save(Dictionary<string, string> _data, Action completeAction = null, bool _isHush = false)
    {

        List<string> m_must_UploadValue = LOADTEXT("PRIVATE_UP_LIST", string.Empty).Split(',').ToList();
        if (_data != null)
        {
            foreach (string _key in _data.Keys.ToList())
            {
                SAVETEXT("PRIVATE_VALUE_" + _key, _data[_key]);
                // A value that does not parse as a number leaves the in-memory field unchanged,
                // and the local copy is still saved.
                try
                {
                    switch (_key)
                    {
                        case "gem": INVEN_GEM = int.Parse(_data[_key]); break;
                        case "gold": INVEN_GOLD = int.Parse(_data[_key]); break;
                        case "heart": INVEN_HEART = int.Parse(_data[_key]); break;
                        case "heart2": INVEN_HEART2 = int.Parse(_data[_key]); break;
                    }
                }
                catch { }

                // Keys are recorded only once, so saving the same key twice uploads its latest
                // cached value once.
                if (!string.IsNullOrEmpty(_key) && !m_must_UploadValue.Contains(_key))
                {
                    m_must_UploadValue.Add(_key);
                }
            }
        }
        // Splitting an empty string yields one empty entry, which is removed here before the list
        // is saved or counted.
        m_must_UploadValue.Remove(string.Empty);
        SAVETEXT("PRIVATE_UP_LIST", string.Join(",", m_must_UploadValue.ToArray()));

        // An upload is attempted only when IsConnect is true, there is something pending and a
        // login string exists. Otherwise values stay cached until a later call.
        if (IsConnect() && (m_must_UploadValue.Count > 0) && (!string.IsNullOrEmpty(m_Q_LoginMsg)))
        {
            bool _isSucess = false;
            string _keys = string.Empty;
            foreach (string _key in m_must_UploadValue)
            {
                // Builds name|value pairs from the cache, not from _data, so earlier pending keys
                // are included. Example: pending gem=100 and gold=50 gives "gem|100|gold|50".
                _keys += ((string.IsNullOrEmpty(_keys)) ? string.Empty : "|") + _key + "|" + LOADTEXT("PRIVATE_VALUE_" + _key, string.Empty);
            }

            ScriptNet _sender = new ScriptNet();

            if (_isHush) Call_PrivateValSet_Hush(_sender, _keys);
            else Call_PrivateValSet(_sender, _keys);

            float _wait_sec = 4f; // * 0.1f   // 4초 기다림
            while (_wait_sec > 0)
            {
                foreach (var _iter in m_coroutineQueue)     // 메세지큐에 전송됨을 체크 후, 해당 메세지 작동
                {
                    // Matches on this call's private sender object and the command word of the
                    // sent text. An error reply stops the wait at once.
                    if (_iter.m_sender == _sender && _iter.m_msg_sand.Split('|')[0].Equals("se"))
                    {
                        if (_iter.IsError != QueueObj.ERR_TYPE.NONE)
                        {
                            Debug.LogError("네트워크 에러 OFF_Save :" + _iter.m_netType);
                            _wait_sec = 0;
                            break;
                        }
                        else if (_iter.IsDone)
                        {
                            _isSucess = true;
                        }
                        m_coroutineQueue.Remove(_iter);
                    }

                    if (_isSucess)
                    {
                        SAVETEXT("PRIVATE_UP_LIST", string.Empty);
                        if (completeAction != null) completeAction();
                        yield break;
                    }
                }

                _wait_sec -= 0.1f;
                yield return new WaitForUnscaledSeconds(0.1f);
            }
        }

        // Also reached when offline, with nothing pending, after an error, or on timeout, so
        // completeAction runs exactly once in every path.
        if (completeAction != null) completeAction();
    }

    /// <summary>
    /// First uploads any pending private values, because mixing uploads and downloads causes
    /// loading problems. It then fetches the keys of _data from the server when online. Otherwise,
    /// or if the fetch fails, it fills _data from the local cache and mirrors known keys into
    /// memory. With null _data, it only flushes and then calls completeAction.
    /// </summary>
    public IEnumerator OFF_Load(Dictionary<string, string> _data, Action completeAction = null, bool _isHush = false)
    {
        // Online status is taken once at the start and is not re-checked between the upload and
        // download steps.
        bool _online = IsConnect() && !string.IsNullOrEmpty(m_Q_LoginMsg);

        // 업로드, 다운로드 혼용시 로딩문제가 발생하기때문에, 먼저, 업로드 밀린 것을 먼저 체점 후 내려받는다.
        List<string> m_must_UploadValue = LOADTEXT("PRIVATE_UP_LIST", string.Empty).Split(',').ToList();
        m_must_UploadValue.Remove(string.Empty);
        if (_online && (m_must_UploadValue.Count > 0))
        {
            bool _isSucess = false;
            string _keys = string.Empty;
            foreach (string _key in m_must_UploadValue)
            {
                _keys += ((string.IsNullOrEmpty(_keys)) ? string.Empty : "|") + _key + "|" + LOADTEXT("PRIVATE_VALUE_" + _key, string.Empty);
            }

            ScriptNet _sender = new ScriptNet();
            if (_isHush) Call_PrivateValSet_Hush(_sender, _keys);
            else Call_PrivateValSet(_sender, _keys);

            float _wait_sec = 4f; // * 0.1f   // 4초 기다림
            while (_wait_sec > 0)
            {
                foreach (var _iter in m_coroutineQueue)     // 메세지큐에 전송됨을 체크 후, 해당 메세지 작동
                {
                    if (_iter.m_sender == _sender && _iter.m_msg_sand.Split('|')[0].Equals("se"))
                    {
                        if (_iter.IsError != QueueObj.ERR_TYPE.NONE)
                        {
                            Debug.LogError("네트워크 에러 OFF_Load 1 :" + _iter.m_netType);
                            _wait_sec = 0;
                            break;
                        }
                        else if (_iter.IsDone)
                        {
                            _isSucess = true;
                        }
                        m_coroutineQueue.Remove(_iter);
                    }

                    if (_isSucess)
                    {
                        SAVETEXT("PRIVATE_UP_LIST", string.Empty);
                        break;
                    }
                }
                // Leaves the wait loop as soon as the upload is confirmed. A failure or timeout
                // still continues to the download step.
                if (_isSucess) break;

                _wait_sec -= 0.1f;
                yield return new WaitForUnscaledSeconds(0.1f);
            }
        }

        bool _isSuccess = false;
        string _need_keyData = string.Empty;
        if (_data != null)
        {
            foreach (var _key in _data.Keys.ToList())
            {
                // Joins the requested keys with '|'. The reply tokens are later assigned by
                // walking _data.Keys in the same order.
                _need_keyData += (string.IsNullOrEmpty(_need_keyData) ? string.Empty : "|") + _key;
            }
        }


        if (_online && !string.IsNullOrEmpty(_need_keyData))
        {
            ScriptNet _sender = new ScriptNet();
            Call_PrivateValGet(_sender, _need_keyData);
            float _wait_sec = 4f; // * 0.1f   // 4초 기다림
            while (_wait_sec > 0)
            {
                foreach (var _iter in m_coroutineQueue)     // 메세지큐에 전송됨을 체크 후, 해당 메세지 작동
                {
                    if (_iter.m_sender == _sender && _iter.m_msg_sand.Split('|')[0].Equals("ge"))
                    {
                        if (_iter.IsError != QueueObj.ERR_TYPE.NONE)
                        {
                            Debug.LogError("네트워크 에러 OFF_Load 2 :" + _iter.IsError);
                            _wait_sec = 0;
                            break;
                        }
                        else if (_iter.IsDone)
                        {
                            _isSuccess = true;
                            // Fetched values overwrite _data and the cache. This path returns
                            // before the fallback loop, so gem, gold, heart and nick in memory are
                            // not updated from them.
                            foreach (string _key in _data.Keys.ToList())
                            {
                                _data[_key] = _iter.m_msg_receive.NextToken();
                                SAVETEXT("PRIVATE_VALUE_" + _key, _data[_key]);
                            }
                        }
                        m_coroutineQueue.Remove(_iter);
                    }
                    if (_isSuccess)
                    {
                        if (completeAction != null) completeAction();
                        yield break;
                    }
                }


                _wait_sec -= 0.1f;
                yield return new WaitForUnscaledSeconds(0.1f);
            }
        }
        // Offline or failed path. Each key takes its cached value, and the caller's current value
        // serves as the default when nothing valid is cached.
        if (_data != null)
        {
            foreach (string _key in _data.Keys.ToList())
            {
                _data[_key] = LOADTEXT("PRIVATE_VALUE_" + _key, _data[_key]);
                try
                {
                    switch (_key)
                    {
                        case "nick": STD.I.m_myNick = _data[_key]; break;
                        case "gem": INVEN_GEM = int.Parse(_data[_key]); break;
                        case "gold": INVEN_GOLD = int.Parse(_data[_key]); break;
                        case "heart":
                            {
                                // The colon form is "count:seconds:max". For example, "3:100:5"
                                // gives 3 hearts due in 102 s with max 5.
                                if (_data[_key].Contains(':'))
                                {
                                    INVEN_HEART = int.Parse(_data[_key].Split(':')[0]);
                                    INVEN_HEART_SEC = int.Parse(_data[_key].Split(':')[1]) + 2;    // 접속 왕복속도에 따라 반드시 설정필요.
                                    INVEN_HEART_MAX = int.Parse(_data[_key].Split(':')[2]);
                                }
                                else
                                {
                                    // A bare number sets both count and max to it with a 540 s
                                    // timer. Because count equals max, INVEN_HEART_SEC reports 0.
                                    INVEN_HEART = int.Parse(_data[_key]);
                                    INVEN_HEART_MAX = (int)INVEN_HEART;
                                    INVEN_HEART_SEC = 9 * 60;
                                }
                            }
                            break;
                        case "heart2":
                            if (_data[_key].Contains(':'))
                            {
                                INVEN_HEART2 = int.Parse(_data[_key].Split(':')[0]);
                                INVEN_HEART2_SEC = int.Parse(_data[_key].Split(':')[1]) + 2;    // 접속 왕복속도에 따라 반드시 설정필요.
                                INVEN_HEART2_MAX = int.Parse(_data[_key].Split(':')[2]);
                            }
                            else
                            {
                                INVEN_HEART2 = int.Parse(_data[_key]);
                                INVEN_HEART2_MAX = (int)INVEN_HEART2;
                                INVEN_HEART2_SEC = 9 * 60;
                            }
                            break;
                    }
                }
                catch { }
            }
        }

        if (completeAction != null) completeAction();
    }

    /// <summary>
    /// Answers some requests from cache while the socket is disconnected and returns true when it
    /// did, so Send does not queue them. Notices return the cached notice text, and public values
    /// return the cached PUBLIC_VALUE_ entry. Every other type returns false and is queued for
    /// after reconnecting.
    /// </summary>
    bool OfflineException(MonoBehaviour_Event _sender, MSG_TYPE _netType, string _msg, bool _mustFirst = false)
    {
        QueueObj _receive = new QueueObj(_sender, _netType);
        switch (_netType)
        {
            case MSG_TYPE.NOTICE_1:
            case MSG_TYPE.NOTICE_2:
                string _notice = (_receive.m_netType == MSG_TYPE.NOTICE_1) ? "1" : "2";
                _receive.m_msg_receive = new MSG_paser(LOADTEXT("NOTICE_TEXT" + _notice, " "));
                Receive_Copy(_receive.m_netType, _receive);
                return true;

            case MSG_TYPE.PUBLIC_VALUE:
                MSG_paser _parser_2 = new MSG_paser(_msg);
                // Two tokens are skipped and the next is used as the value name, the name
                // Call_PublicValue put after "ge_pu||".
                _parser_2.Skip(2);
                _receive.m_msg_receive = new MSG_paser(LOADTEXT("PUBLIC_VALUE_" + _parser_2.NextToken(), string.Empty));
                Receive_Copy(_receive.m_netType, _receive);
                return true;
        }
        return false;
    }
    #endregion
}
