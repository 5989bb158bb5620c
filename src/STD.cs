/*
 * Keeps player session data and options in one lazily created instance. The private constructor
 * loads the sound, notification and progress values through Net_ST.I.LOADTEXT, and each property
 * setter writes its value back through SAVETEXT, so the cached field and stored text stay the
 * same. MAINMENU_POLICY has no cached field and reads storage on every get. Turning OPTION_NOTI on
 * or off runs Local_Push, which cancels all pending local notifications and then schedules one per
 * weekday if notifications are on.
 */
using System;

using UnityEngine;

public class STD
{
    /**
     * data
     */
    public string m_myNick = string.Empty;
    public string m_myNewMail = "0";
    public string m_skeleton_json = string.Empty;

    /**
     * VIEW_STATE
     */
    public VIEW_STATE m_isView_MainPolicy;
    public VIEW_STATE m_isView_MainNotice;
    public VIEW_STATE m_isView_MainAttendance;
    public VIEW_STATE m_isView_MainOthergame;
    
    /**
     * static init
     */
    private static STD instance;
    private STD()
    {
        m_isBGM = Net_ST.I.LOADTEXT("OPTION_BGM","true") == "true";
        m_isFX = Net_ST.I.LOADTEXT("OPTION_FX","true") == "true";
        m_isNOTI = Net_ST.I.LOADTEXT("OPTION_NOTI","true") == "true";

        m_textSTAGE = Net_ST.I.LOADTEXT("PLAYING_STAGE","- / -");
        m_textRANK = int.Parse(Net_ST.I.LOADTEXT("PLAYING_RANK","0"));
        m_textPOINT = int.Parse(Net_ST.I.LOADTEXT("PLAYING_POINT","100"));
    }
    public static STD I
    {
        get
        {
            if (instance == null) instance = new STD();
            return instance;
        }
    }

    /**
     * 이벤트, 출석체크 데이터
     */
    public int m_attendanceCount;
    public int m_server_app_ver;
    
    /**
     * 자동저장 텍스트
     */
    public bool MAINMENU_POLICY
    {
        // The default "false" makes an unset key read as false.
        get { return Net_ST.I.LOADTEXT("MAINMENU_POLICY","false") == "true";}
        set { Net_ST.I.SAVETEXT("MAINMENU_POLICY",value == true ? "true" : "false"); }
    }
    /// <summary>
    /// Field initializers run before the constructor body, so these defaults are replaced by the
    /// loaded values.
    /// </summary>
    private bool m_isBGM = true, m_isFX = true, m_isNOTI = true;
    public bool OPTION_BGM
    {
        get { return m_isBGM; }
        set { m_isBGM = value; Net_ST.I.SAVETEXT("OPTION_BGM", value == true ? "true" : "false"); }
    }
    public bool OPTION_FX
    {
        get { return m_isFX; }
        set { m_isFX = value; Net_ST.I.SAVETEXT("OPTION_FX", value == true ? "true" : "false"); }
    }
    public bool OPTION_NOTI
    {
        get { return m_isNOTI; }
        // Local_Push reads OPTION_NOTI, which now holds the new value, so switching it off only
        // cancels notifications.
        set { m_isNOTI = value; Net_ST.I.SAVETEXT("OPTION_NOTI", value == true ? "true" : "false"); Local_Push(); }
    }

    private string m_textSTAGE = string.Empty;
    private int m_textRANK = 0, m_textPOINT = 100;
    public string PLAYING_STAGE
    {
        get { return m_textSTAGE; }
        set { m_textSTAGE = value; Net_ST.I.SAVETEXT("PLAYING_STAGE", value); }
    }
    public int PLAYING_RANK
    {
        get { return m_textRANK; }
        set { m_textRANK = value; Net_ST.I.SAVETEXT("PLAYING_RANK", value.ToString()); }
    }
    public int PLAYING_POINT
    {
        get { return m_textPOINT; }
        set { m_textPOINT = value; Net_ST.I.SAVETEXT("PLAYING_POINT", value.ToString()); }
    }
    /**
     * 로컬푸시 알림설정
     */
    public void Local_Push()
    {
        // Cancelling first makes repeated calls replace the schedule instead of adding duplicates.
        STM.I.Local_PUSH_CancelAll();
        if (OPTION_NOTI)
        {
            // Saturday and Sunday are scheduled for 12:30 and weekdays for 18:00, giving seven
            // notifications in all.
            WeekendPush(System.DayOfWeek.Saturday, "Maze Runner", "SOS!나를 도와줘! 탈출하고 싶어!");
            WeekendPush(System.DayOfWeek.Sunday, "Maze Runner", "SOS!나를 도와줘! 탈출하고 싶어!");
            WeekPush(System.DayOfWeek.Monday, "Maze Runner", "루팡이 길을 잃고 헤메고 있습니다.");
            WeekPush(System.DayOfWeek.Tuesday, "Maze Runner", "루팡이 길을 잃고 헤메고 있습니다.");
            WeekPush(System.DayOfWeek.Wednesday, "Maze Runner", "루팡이 길을 잃고 헤메고 있습니다.");
            WeekPush(System.DayOfWeek.Thursday, "Maze Runner", "루팡이 길을 잃고 헤메고 있습니다.");
            WeekPush(System.DayOfWeek.Friday, "Maze Runner", "루팡이 길을 잃고 헤메고 있습니다.");
        }
    }
    private void WeekendPush(System.DayOfWeek dayofWeek, string title, string text)
    {
        // Finds the next 12:30 on the given weekday. If today is that day and it is already 12:30
        // or later, it jumps a week; otherwise it steps a day at a time until the weekday matches,
        // taking zero steps if today is that day before 12:30. Example: on Thursday at 09:00, the
        // loop steps two days to Saturday.
        System.DateTime now = System.DateTime.Now;
        //최초푸시 날짜계산
        if (now.DayOfWeek == dayofWeek && (now.Hour > 12 || (now.Hour == 12 && now.Minute >= 30)))
        {
            now = now.AddDays(7d);
        }
        else
            for (; now.DayOfWeek != dayofWeek; now = now.AddDays(1d)) { }
        // AddDays keeps the current time of day, so only the date is kept and the time is set to
        // 12:30.
        System.DateTime fstTime = new System.DateTime(now.Year, now.Month, now.Day, 12, 30, 0);

        //스트링 설정
        string _title = STM.I.Trans(title);
        string _text = STM.I.Trans(text);
        // On iPhone the body gets the title prepended, separated by CRLF.
        if (Application.platform == RuntimePlatform.IPhonePlayer) _text = _title + "\r\n" + _text;

        // The id is "weekPush0" plus the day name, for example "weekPush0Saturday". The delay is
        // whole seconds from now, truncated by the int cast.
        STM.I.Local_PUSH("weekPush0" + dayofWeek, _title, _text, (int)(fstTime - System.DateTime.Now).TotalSeconds);
    }
    private void WeekPush(System.DayOfWeek dayofWeek, string title, string text)
    {
        System.DateTime now = System.DateTime.Now;
        //최초푸시 날짜계산
        if (now.DayOfWeek == dayofWeek && now.Hour >= 18)
        {
            now = now.AddDays(7d);
        }
        else
            for (; now.DayOfWeek != dayofWeek; now = now.AddDays(1d)) { }
        System.DateTime fstTime = new System.DateTime(now.Year, now.Month, now.Day, 18, 0, 0);

        //스트링 설정
        string _title = STM.I.Trans(title);
        string _text = STM.I.Trans(text);
        if (Application.platform == RuntimePlatform.IPhonePlayer) _text = _title + "\r\n" + _text;

        STM.I.Local_PUSH("weekPush0" + dayofWeek, _title, _text, (int)(fstTime - System.DateTime.Now).TotalSeconds);
    }
    /// <summary>
    /// Schedules four notifications at 12:30 on the given weekday, one week apart, with ids
    /// weekPush0 to weekPush3 plus the day name. The weekPush0 id is the same one the other two
    /// methods use for that day.
    /// </summary>
    private void FourWeekPush(System.DayOfWeek dayofWeek)
    {
        System.DateTime now = System.DateTime.Now;
        //최초푸시 날짜계산
        if (now.DayOfWeek == dayofWeek && (now.Hour > 12 || (now.Hour == 12 && now.Minute >= 30)))
        {
            now = now.AddDays(7d);
        }
        else
            for (; now.DayOfWeek != dayofWeek; now = now.AddDays(1d)) { }
        System.DateTime fstTime = new System.DateTime(now.Year, now.Month, now.Day, 12, 30, 0);

        //스트링 설정
        string _title = "100 " + STM.I.Trans("별");
        string _text = STM.I.Trans("(Push) '환경설정'에서 ON/OFF 가능");
        if (Application.platform == RuntimePlatform.IPhonePlayer) _text = _title + "\r\n" + _text;

        STM.I.Local_PUSH("weekPush0" + dayofWeek, _title, _text, (int)(fstTime - System.DateTime.Now).TotalSeconds);
        // 604800 seconds, one week.
        int _sec = 7 * 24 * 3600;
        STM.I.Local_PUSH("weekPush1" + dayofWeek, _title, _text, (int)(fstTime - System.DateTime.Now).TotalSeconds + _sec);
        STM.I.Local_PUSH("weekPush2" + dayofWeek, _title, _text, (int)(fstTime - System.DateTime.Now).TotalSeconds + _sec * 2);
        STM.I.Local_PUSH("weekPush3" + dayofWeek, _title, _text, (int)(fstTime - System.DateTime.Now).TotalSeconds + _sec * 3);
    }
}
