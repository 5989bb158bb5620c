/*
 * A single shared helper object for UI and utility work. It builds popup prefabs under a parent
 * panel and turns server status codes into error popups. It reads CSV tables from streaming assets
 * into a cache keyed by file name, which the Trans localizer and the Lang_X column choice depend
 * on. It also schedules local notifications, blocks on small file reads, and downloads textures
 * with a cache on disk. The one instance comes from a static initializer whose constructor calls
 * the Unity API, so the first use of STM must happen on Unity's main thread.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using VoxelBusters.NativePlugins;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;

public class STM
{
    /// <summary>
    /// Result holder handed to the Load_Texture callback; m_texture is still null when the download
    /// reports an error, so callbacks check it before use.
    /// </summary>
    public class Texture2DResult
    {
        public Texture2D m_texture = null;
    }

    /// <summary>
    /// Set once in the constructor; it stays null when the lookup throws, for example when no
    /// GUI_Mgr object exists at that moment, and GetSOCKET then returns null.
    /// </summary>
    NetSocket NET_SOCKET = null;
    static STM instance = new STM();
    /// <summary>
    /// These two fields form the latch for Is_PRESS_BACK: whether Escape was released, and which
    /// caller saw it.
    /// </summary>
    bool m_pre_press_back = false;
    object m_last_press_popup = null;
    /// <summary>
    /// Parsed tables keyed by bare file name (no folder or extension), indexed as [row][column];
    /// filled by Table_Load and never cleared here.
    /// </summary>
    Dictionary<string, string[][]> Dic_DataTable = new Dictionary<string, string[][]>();
    /// <summary>
    /// -1 means the language column has not been resolved yet; Lang_X fills it on first read.
    /// </summary>
    int m_lang_x = -1;

    STM()
    {
        // Keeps the screen from dimming for as long as the app runs, because the constructor runs
        // only once.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        try
        {
            NET_SOCKET = GameObject.Find("GUI_Mgr").GetComponent<NetSocket>();
        }
        catch
        {
        }
    }

    public static STM I
    {
        get {
            return instance;
        }
    }

    /// <summary>
    /// Reports a back press one call late. On the frame Escape is released it stores the caller and
    /// returns false. A later call by that same object then returns true and clears the latch.
    /// Calls from other objects return false and leave the latch in place, so only the popup that
    /// saw the key consumes it.
    /// </summary>
    public bool Is_PRESS_BACK(object _obj)
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            m_pre_press_back = true;
            m_last_press_popup = _obj;
            return false;
        }
        else
        {
            if (m_pre_press_back &&
                m_last_press_popup == _obj)
            {
                m_last_press_popup = null;
                m_pre_press_back = false;
                return true;
            }
        }
        return false;
    }


#region 현재 언어 확인

    /// <summary>
    /// Column index into the lang table. It starts at 0, moves to the EN member of TABLE_LANG_X if
    /// one exists, then moves to the member whose name matches Net_ST.I.m_LANG ignoring case, so an
    /// unknown language falls back to EN. The result is cached; setting -1 forces the lookup to run
    /// again on the next read.
    /// </summary>
    public int Lang_X 
    {
        get {
            if (m_lang_x != -1) return m_lang_x;

            m_lang_x = 0;

            foreach (var val in Enum.GetValues(typeof(TABLE_LANG_X)))
            {
                if (val.ToString().ToUpper() == "EN") m_lang_x = (int)val;
            }

            foreach (var val in Enum.GetValues(typeof(TABLE_LANG_X)))
            {
                if (val.ToString().ToUpper() == Net_ST.I.m_LANG.ToUpper()) m_lang_x = (int)val;
            }

            return m_lang_x;
        }
        set {
            m_lang_x = value;
        }
    }
#endregion


    /// <summary>
    /// All popup builders follow one pattern: instantiate a prefab from Resources, attach it under
    /// the parent, copy the parent's local scale, and offset it one unit on z. The depth is raised
    /// 10 above the parent's UIPanel so it draws on top; the parent needs a UIPanel. This overload
    /// wires the yes and no buttons to EventDelegates.
    /// </summary>
    public GameObject PopupYesNo(MonoBehaviour _sender, Transform _parent, string _title, string _text, EventDelegate yes, EventDelegate no)
    {
        GameObject _obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupOk"));

        _obj.GetComponent<ScriptPopupOk>().init_yes_no(_sender, yes, no, _title, _text);

        _obj.SetActive(true);
        _obj.transform.parent = _parent;
        _obj.transform.localScale = _parent.localScale;
        // The offset is built from the parent's own localPosition, not from zero, and it moves the
        // popup one unit nearer on z.
        _obj.transform.localPosition = _parent.localPosition + new Vector3(0, 0, -1);
        ((UIPanel)_obj.GetComponent("UIPanel")).depth = ((UIPanel)_parent.GetComponent("UIPanel")).depth + 10;

        return _obj;
    }

    /// <summary>
    /// Fade overlay. Unlike the other popups it sets no position or depth, and Init gets the fade
    /// direction and an optional scene name.
    /// </summary>
    public GameObject PopupEyecatch(Transform _parent, bool _IsFadeOut, string _moveScene = null)
    {
        GameObject _obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupEyeCatch"));

        _obj.SetActive(true);
        _obj.transform.parent = _parent;
        _obj.transform.localScale = _parent.localScale;

        _obj.GetComponent<ScriptPopupEyeCatch>().Init(_IsFadeOut, _moveScene);

        return _obj;
    }

    /// <summary>
    /// Plain loading overlay with no script setup; the returned object is the only handle to it.
    /// </summary>
    public GameObject PopupLoading(Transform _parent)
    {
        GameObject _obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupLoading"));

        _obj.SetActive(true);
        _obj.transform.parent = _parent;
        _obj.transform.localScale = _parent.localScale;

        return _obj;
    }


    /// <summary>
    /// Parented to the sender's own transform rather than to a separate parent, so the sender must
    /// carry a UIPanel for the depth step. ScriptFlyItem runs the move and then calls _end_ED.
    /// </summary>
    public GameObject FlyItem(MonoBehaviour _sender, Vector3 _pos_start, Vector3 _pos_end, string _item_id, EventDelegate _end_ED)
    {
        GameObject _obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Ui_Popup/FlyItem"));

        _obj.SetActive(true);
        _obj.transform.parent = _sender.transform;
        _obj.transform.localScale = _sender.transform.localScale;
        _obj.transform.localPosition = _sender.transform.localPosition + new Vector3(0, 0, -1);
        _obj.GetComponent<UIPanel>().depth = _sender.GetComponent<UIPanel>().depth + 10;

        _obj.GetComponent<ScriptFlyItem>().init_fly(_sender, _pos_start, _pos_end, _item_id, _end_ED);

        return _obj;
    }



    /// <summary>
    /// OK and Cancel callbacks are passed as method-name strings plus return strings for
    /// ScriptPopupExit to invoke; the Cancel pair is optional, and the layout defaults to EXIT.
    /// </summary>
    public GameObject PopupExit(MonoBehaviour _sender, Transform _parent, string _title, string _text, string _Ok_method, string _Ok_return, string _Cancel_method = null, string _Cancel_return = null, ScriptPopupExit.POPUP_TYPE _view_type = ScriptPopupExit.POPUP_TYPE.EXIT)
    {
        GameObject _obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupExit"));

        _obj.GetComponent<ScriptPopupExit>().init_yes_no(_sender, _Ok_method, _Ok_return, _Cancel_method, _Cancel_return, _title, _text, _view_type);

        _obj.SetActive(true);
        _obj.transform.parent = _parent;
        _obj.transform.localScale = _parent.localScale;

        _obj.transform.localPosition = _parent.localPosition + new Vector3(0, 0, -1);
        _obj.GetComponent<UIPanel>().depth = ((UIPanel)_parent.GetComponent("UIPanel")).depth + 10;

        return _obj;
    }


    /// <summary>
    /// String-callback OK popup; with both callback arguments left null, the button gets no target.
    /// </summary>
    public GameObject PopupOk(MonoBehaviour _sender, Transform _parent, string _title, string _text, string _Ok_method = null, string _Ok_return = null)
    {
        GameObject _obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupOk"));

        _obj.GetComponent<ScriptPopupOk>().init_ok(_sender, _Ok_method, _Ok_return, _title, _text);

        _obj.SetActive(true);
        _obj.transform.parent = _parent;
        _obj.transform.localScale = _parent.localScale;
        _obj.transform.localPosition = _parent.localPosition + new Vector3(0, 0, -1);
        ((UIPanel)_obj.GetComponent("UIPanel")).depth = ((UIPanel)_parent.GetComponent("UIPanel")).depth + 10;

        return _obj;
    }
    /// <summary>
    /// Delegate variant of the OK popup; Default_Event uses it to attach MoveCi.
    /// </summary>
    public GameObject PopupOk(MonoBehaviour _sender, Transform _parent, string _title, string _text, EventDelegate _ok_ED)
    {
        GameObject _obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupOk"));

        _obj.GetComponent<ScriptPopupOk>().init_ok(_sender, _ok_ED, _title, _text);

        _obj.SetActive(true);
        _obj.transform.parent = _parent;
        _obj.transform.localScale = _parent.localScale;
        _obj.transform.localPosition = _parent.localPosition + new Vector3(0, 0, -1);
        ((UIPanel)_obj.GetComponent("UIPanel")).depth = ((UIPanel)_parent.GetComponent("UIPanel")).depth + 10;

        return _obj;
    }



    /// <summary>
    /// Yes/No built on the same PopupOk prefab as the OK popups, with string callbacks handed to
    /// init_yes_no.
    /// </summary>
    public GameObject PopupYesNo(MonoBehaviour _sender, Transform _parent, string _title, string _text, string _Ok_method, string _Ok_return, string _Cancel_method = null, string _Cancel_return = null)
    {
        GameObject _obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupOk"));

        _obj.GetComponent<ScriptPopupOk>().init_yes_no(_sender, _Ok_method, _Ok_return, _Cancel_method, _Cancel_return, _title, _text);

        _obj.SetActive(true);
        _obj.transform.parent = _parent;
        _obj.transform.localScale = _parent.localScale;
        _obj.transform.localPosition = _parent.localPosition + new Vector3(0, 0, -1);
        ((UIPanel)_obj.GetComponent("UIPanel")).depth = ((UIPanel)_parent.GetComponent("UIPanel")).depth + 10;

        return _obj;
    }

    /// <summary>
    /// Text popup; _order and _isMultiLine are passed straight to ScriptPopupText.init_ok.
    /// </summary>
    public GameObject PopupText(MonoBehaviour _sender, Transform _parent, string _Ok_method, string _Ok_return, string _title, string _text = "", string _order = "", bool _isMultiLine = true)
    {
        GameObject _obj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupText"));

        _obj.GetComponent<ScriptPopupText>().init_ok(_sender, _Ok_method, _Ok_return, _title, _text, _order, _isMultiLine);

        _obj.SetActive(true);
        _obj.transform.parent = _parent;
        _obj.transform.localScale = _parent.localScale;
        _obj.transform.localPosition = _parent.localPosition + new Vector3(0, 0, -1);
        ((UIPanel)_obj.GetComponent("UIPanel")).depth = ((UIPanel)_parent.GetComponent("UIPanel")).depth + 10;

        return _obj;
    }






    /// <summary>
    /// Turns a server status into an error popup on _parent. Types not listed return without any
    /// UI, and a null sender or parent does nothing. Bad chunk, duplicate login and log-out-first
    /// set _from_ci, so pressing OK sends the user back to CiScene.
    /// </summary>
    public void Default_Event(MonoBehaviour _sender, Transform _parent, MSG_TYPE _msg_type, MSG_paser _msg)
    {
        if (_sender == null) return;
        if (_parent == null) return;

        string _text = string.Empty;
        bool _from_ci = false;

        switch (_msg_type)
        {
        case MSG_TYPE.SERVER_MSG_BAD_CHUNK:
            _text = "청크값이 틀렸음";
            _from_ci = true;
            break;
        case MSG_TYPE.SERVER_MSG_TYPE_NOT_FOUND:
            _text = "없는 형식을 요청";
            break;
        case MSG_TYPE.SERVER_MSG_EMPTY_PACKET:
            _text = "빈 메세지를 보냈음";
            break;
        case MSG_TYPE.SERVER_MSG_SERVER_BUSY:
            _text = "서버 혼잡, 20초 뒤에 재시도 바람";
            break;
        case MSG_TYPE.SERVER_MSG_DUPLICATE_LOGIN:
            _text = "다른 기기에서 접속, 연결을 종료";
            _from_ci = true;
            break;
        case MSG_TYPE.SERVER_MSG_BLOCK_USER:
            // Reads two tokens in order: first the end time, which must match yyyy-MM-dd-HH-mm
            // exactly or ParseExact throws out of this method, then the reason text.
            System.DateTime date = System.DateTime.ParseExact(_msg.NextToken(), "yyyy-MM-dd-HH-mm", System.Globalization.CultureInfo.InvariantCulture);
            _text = "시스템에 의해 " + date.ToString("[yyyy년 MM월 dd일 HH시]") + " 까지\n 게임 접속을 제한 합니다.\n" + "사유 : " + _msg.NextToken();
            break;
        case MSG_TYPE.SERVER_MSG_FAIL:
            _text = "실패";
            break;
        case MSG_TYPE.SERVER_MSG_LOGIN_FIRST:
            _text = "로그인 먼저 해야함";
            break;
        case MSG_TYPE.SERVER_MSG_REQ_INVALID_VAL:
            _text = "잘못된 값을 요청하였음";
            break;
        case MSG_TYPE.SERVER_MSG_NOT_FOUND_ID:
            _text = "아이디를 찾을 수 없습니다.";
            break;
        case MSG_TYPE.SERVER_MSG_LOG_OUT_FIRST:
            _text = "로그아웃을 먼저 해야함";
            _from_ci = true;
            break;
        case MSG_TYPE.SERVER_MSG_ALREADY_USE_VAL:
            _text = "이미 등록된 값 [유니크 Value]";
            break;
        case MSG_TYPE.SERVER_MSG_NO_PUSH_ID:
            _text = "Push 값 미등록";
            break;
        case MSG_TYPE.SERVER_MSG_NO_OS_TYPE:
            _text = "OS 타입(1:and,2:ios) 값 미등록";
            break;
        case MSG_TYPE.SERVER_MSG_PASSWORD_WRONG:
            _text = "패스워드 틀렸음";
            break;
        case MSG_TYPE.SERVER_MSG_NO_TASK_PERMISSION:
            _text = "작업 권한이 없음";
            break;
        case MSG_TYPE.SERVER_MSG_SOCIAL_TOKENS_EXPIRE:
            _text = "Social 엑세스토큰 이 유효하지않음";
            break;
        case MSG_TYPE.SERVER_MSG_DB_MAINTENANCE:
            // Maintenance consumes one more token and shows it under the heading line.
            _text = "서버 점검중\n" + _msg.NextToken();
            break;
        case MSG_TYPE.SERVER_MSG_TRADE_SMALL_HEART2:    // 광고 보상(heart2) 소진
            _text = "오늘의 광고 보상을 모두 받았습니다.";
            break;
        default:
            return;
        }


        // Only the _from_ci cases get an OK action; the other cases just close the popup.
        if (_from_ci)
        {
            PopupOk(_sender, _parent, "오류", _text, new EventDelegate(MoveCi));
        }
        else
        {
            PopupOk(_sender, _parent, "오류", _text); 
        }
    }

    /// <summary>
    /// Loads CiScene by name, so that scene must be in the build list.
    /// </summary>
    public void MoveCi()
    {
        SceneManager.LoadScene("CiScene");
    }

    public string PATH_SA(string _filePath)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return Application.streamingAssetsPath + "/" + _filePath;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return "file://" + Application.streamingAssetsPath + "/" + _filePath;
        }
        else
        {
            return "file://" + Application.streamingAssetsPath + "/" + _filePath;
        }
    }


    public void RequestLocalNotificationPermissions()
    {
        NotificationManager.RequestPermissions();
    }

    /// <summary>
    /// Schedules a one-off notification _sec seconds from now with no repeat.
    /// </summary>
    public void Local_PUSH(string _id, string _title, string _msg, int _sec)
    {
        NotificationManager.ScheduleLocalNotification(_id, _title, _msg, _sec, null, eNotificationRepeatInterval.NONE);
    }

    public void Local_PUSH_CancelAll()
    {
        NotificationManager.CancelAllLocalNotifications();
    }

#region 유니캐릭터 스프레드시트 접근 방법
    /* 테이블 정보 로드 */

    /*
     *       컬럼(0) 컬럼(1) 컬럼(2) 컬럼(3)
     * 로우(0)  a       b    c       d
     * 로우(1)  e       f    g       h
     * 로우(2)  i       j    k       l
     * 
     * Table_Text("Database", 1, 1)
     * 이면 f 번값을 반환함
     * 
    */
    public int Table_Num(string _u8csv_fileName, int _x, int _y)
    {
        // Index order is [_y][_x], row first; int.Parse throws on any cell that is not a plain
        // integer.
        return int.Parse(Table_Load(_u8csv_fileName)[_y][_x]);
    }
    public string Table_Text(string _u8csv_fileName, int _x, int _y)
    {
        // When the table fails to load, Table_Load returns null and this indexing throws; Trans
        // relies on catching that.
        return Table_Load(_u8csv_fileName)[_y][_x];
    }

    /// <summary>
    /// Returns the first row, counting from 0 and including any header row, whose _targetX cell
    /// equals _findVal exactly, or -1 when none does.
    /// </summary>
    public int Table_FindRow(string _u8csv_fileName, int _targetX, string _findVal)
    {
        string[][] data = Table_Load(_u8csv_fileName);

        // Normalizes line breaks to match CRLF cells: all CRs are removed, then each LF becomes
        // CRLF, so both "a\nb" and "a\r\nb" become "a\r\nb".
        _findVal = _findVal.Replace("\r", string.Empty).Replace("\n", "\r\n");

        for (int i = 0; i < data.Length; i++)
        {
            if (_findVal.Equals(data[i][_targetX]))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Maps each row's key cell to its row index. Dictionary.Add throws on a repeated key, so the
    /// key column must be unique across all rows, header included.
    /// </summary>
    public Dictionary<string, int> Table_Make_RowKey(string _u8csv_fileName, int _keyColumn)
    {
        Dictionary<string, int> _key = new Dictionary<string, int>();
        string[][] data = Table_Load(_u8csv_fileName);

        for (int i = 0; i < data.Length; i++)
        {
            _key.Add(data[i][_keyColumn], i);
        }
        return _key;
    }

    /// <summary>
    /// Returns the cached array or loads and caches it. A null cache entry is removed and reloaded.
    /// Any failure is logged and gives null without caching anything, so the next call tries again.
    /// </summary>
    string[][] Table_Load(string _u8csv_fileName)
    {
        try
        {
            if (Dic_DataTable.ContainsKey(_u8csv_fileName))
            {
                if (Dic_DataTable[_u8csv_fileName] == null)
                {
                    Dic_DataTable.Remove(_u8csv_fileName);
                }
                else
                {
                    return Dic_DataTable[_u8csv_fileName];
                }
            }

            //스트림으로 테이블 값을 읽어온다
            WWW itemData = new WWW(STM.I.PATH_SA("table/" + _u8csv_fileName + ".u8csv"));
            // Blocks the calling thread until the read finishes, so callers get the table back in
            // the same call.
            while (!itemData.isDone) { }
            CsvParser itemCsvParser = new CsvParser();

            using (System.IO.StringReader itemReader = new System.IO.StringReader(itemData.text))
            {
                //CSV를 파싱해서 배열에 테이블 데이터를 둔다.
                string[][] _data = itemCsvParser.Parse(itemReader);

                // Added only after parsing succeeds, so an exception in Parse leaves no entry
                // behind.
                Dic_DataTable.Add(_u8csv_fileName, _data);

                return Dic_DataTable[_u8csv_fileName];
            }
        }
        catch (Exception e)
        {
            Debug.LogError("TableLoad 에러 : " + e.ToString());
        }
        return null;
    }
#endregion

    public string GetResource_String(string _filePath)
    {
        // Same blocking read as Table_Load, but for any URL; use PATH_SA to build paths into
        // streaming assets.
        WWW _www = new WWW(_filePath);
        while (!_www.isDone) { }

        return _www.text;
    }

    public AudioClip GetResource_Sound(string _filePath)
    {
        WWW _www = new WWW(_filePath);
        while (!_www.isDone) { }

        return _www.GetAudioClip();
    }


    public void SaveString(string _key, string _val)
    {
        PlayerPrefs.SetString(_key, _val);
    }

    public string LoadString(string _key)
    {
        // PlayerPrefs returns an empty string for a key that was never saved.
        return PlayerPrefs.GetString(_key);
    }

    /* 전역으로 진입가능한 SOCKET 연동 모듈 */
    public NetSocket GetSOCKET()
    {
        // May be null; see the constructor.
        return NET_SOCKET;
    }


    public string ReplaceHtmlTag(string orgText, string replaceStr)
    {
        // Replaces each <...> span with replaceStr. It then shrinks CRLF runs longest first: 5
        // CRLF become 2 after the first step and 1 after the last. Very long runs can still leave
        // 2.
        string strRegex = @"<[^>]+>";
        Regex regex = new Regex(strRegex);
        string replaceText = regex.Replace(orgText, replaceStr);
        replaceText = replaceText.Replace("\r\n\r\n\r\n\r\n", "\r\n");
        replaceText = replaceText.Replace("\r\n\r\n\r\n", "\r\n");
        replaceText = replaceText.Replace("\r\n\r\n", "\r\n");
        // Only &nbsp; is decoded; other entities stay as written.
        replaceText = replaceText.Replace("&nbsp;", " ");
        return replaceText;
    }


    /*
        타이틀값 null 값 넣어서 쓰지마
    */
    public void ShowToast(string messgae, string title = "")
    {
        // Always logs; a short native toast appears only on Android and iOS, and the title is used
        // only in the log line.
        Debug.Log("SHOW TOAST : " + messgae + " - " + title);

        if(Application.platform == RuntimePlatform.Android)
        {
            NPBinding.UI.ShowToast(messgae, eToastMessageLength.SHORT);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            NPBinding.UI.ShowToast(messgae, eToastMessageLength.SHORT);
        }
    }

    /* ***** 스트링 값 번역기 ***** */
    /*  lang 테이블의 0번 컬럼(원문)에서 찾은 행의 현재 언어 값을 반환,
     *  찾지 못하면 원문을 그대로 반환
     */
    public string Trans(string _origin_text)
    {
        // Any exception from the lookups, such as a missing lang table, is logged and the
        // untranslated text is returned.
        try
        {
            int ROW = STM.I.Table_FindRow("lang", 0, _origin_text);
            if (ROW >= 0)
            {
                _origin_text = STM.I.Table_Text("lang", STM.I.Lang_X, ROW);
                // Arabic reversal is applied only to text found in the table, never to the
                // fallback original.
                _origin_text = Invert_ArabicText(_origin_text);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Localization 에러:" + e.Message);
        }

        return _origin_text;
    }

    /// <summary>
    /// Reverses each run of Arabic-block characters in place. Encoding.Unicode is UTF-16
    /// little-endian, so byte 2k+1 is the high byte of char k. A high byte of 6 means U+0600 to
    /// U+06FF. Spaces end a run, so each word is reversed separately and the word order stays the
    /// same.
    /// </summary>
    static string Invert_ArabicText(string s)
    {
        byte[] OriString = System.Text.Encoding.Unicode.GetBytes(s);
        // Steps over odd bytes only, testing one char per step.
        for (int ii = 1; ii < OriString.Length; ii += 2)
        {
            if (OriString[ii] == 6)
            {
                char[] intermediate = s.ToCharArray();

                // Ziele to find the arabic word by looking for the end and the beginning
                // For the end
                int ziele = ii;
                // Extends ziele while the next char's high byte is also 6, ending on the last char
                // of the run.
                while (ziele + 2 < OriString.Length)
                {
                    if (OriString[ziele + 2] != 6)
                        break;
                    ziele += 2;
                }

                // Invert all of the arabic word
                for (int hh = 0; hh < ((ziele - ii) / 2 + 1) / 2; hh++)
                {
                    char temp = intermediate[ii / 2 + hh];
                    intermediate[ii / 2 + hh] = intermediate[ziele / 2 - hh];
                    intermediate[ziele / 2 - hh] = temp;
                }

                // Set the new string
                s = new string(intermediate);

                // Skip the arabic word
                ii = ziele;
            }
        }
        return s;
    }





#region LoadTexture AND Save

    /// <summary>
    /// Coroutine that gives the callback a texture, either from the Banner cache under
    /// persistentDataPath or by download, which is then saved to that cache. A cache hit returns
    /// without touching the network.
    /// </summary>
    public IEnumerator Load_Texture(string _textureUrl, Action<Texture2DResult> completeAction = null)
    {
        Debug.Log("[Load_Texture - 인터넷 경로] : " + _textureUrl);

        string _findPath = Path.Combine(PathHelper.persistentDataPath, "Banner/" + Net_ST.I.GetHash(_textureUrl)); // same name every run (string.GetHashCode is not)
        Texture2DResult _textureResult = new Texture2DResult();

        Debug.Log("[Load_Texture - 저장 경로] : " + _findPath);


        //어딘가에 저장됨
        try
        {
            if (File.Exists(_findPath))
            {
                byte[] bytes = File.ReadAllBytes(_findPath);

                // LoadImage resizes this 1x1 texture to the stored image's size.
                _textureResult.m_texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                _textureResult.m_texture.LoadImage(bytes);

                if (completeAction != null)
                {
                    completeAction(_textureResult);
                }
                yield break;
            }
        }
        catch
        {
        }

        //    인터넷
        if (_textureResult.m_texture == null)
        {
            using (WWW www = new WWW(_textureUrl))
            {
                while (!www.isDone)
                {
                    yield return www;
                }
                // On a network error the callback gets a null texture and nothing is written to
                // disk.
                if (www.error != null)
                {
                    if (completeAction != null)
                    {
                        completeAction(_textureResult);
                    }
                    yield break;
                }
                _textureResult.m_texture = www.texture;
            }

            //캐시에 저장
            FileInfo file = new FileInfo(_findPath);
            // Creates the Banner folder if it is missing, before writing into it.
            file.Directory.Create();

            // The file is always re-encoded as PNG, whatever format the server sent.
            File.WriteAllBytes(_findPath, _textureResult.m_texture.EncodeToPNG());

            if (completeAction != null)
            {
                completeAction(_textureResult);
            }
        }
        yield break;
    }

#endregion

#region 라디안 각도 처리
    public float VecToDeg(Vector3 _vec)
    {
        // Atan2 gives the angle of the XY part in (-180, 180], ignoring z. For example, (0,1)
        // gives 90 and (-1,0) gives 180.
        float rad = Mathf.Atan2(_vec.y, _vec.x);
        return rad * Mathf.Rad2Deg;
    }

    public Vector3 DegToVec(float _deg)
    {
        float _rad = _deg * (Mathf.PI / 180);
        // Unit vector in the XY plane; 90 gives about (0, 1, 0), with a tiny nonzero x from float
        // rounding.
        return new Vector3(System.Convert.ToSingle(Math.Cos(_rad)), System.Convert.ToSingle(Math.Sin(_rad)), 0);
    }




    #endregion
}
