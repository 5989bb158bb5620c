/*
 * Holds the plain data records and numeric codes that the networking side passes around. These are
 * per-character and weapon stat records, ranking rows and the PVP opponent record, plus enums for
 * message, ad, PVP result, upgrade, fusion and socket state codes. The only logic is
 * PVP_INFO.AsPvpStat, which builds a PVP_STAT by asking ST.status for a player number and
 * splitting the packed weapon level into level, count and part. Many MSG_TYPE members carry
 * explicit numbers, so code matching them compares by the number and not by the name.
 */
using System.Collections.Generic;
using UnityEngine;

#region Net_List

/// <summary>
/// Chat_Net 무기 status
/// </summary>
public struct WEAPON_stat
{
    public int s_atk;
    public int s_def;
    public int s_atk2;
    public int s_def2;
    public int s_atk3;
    public int s_def3;
    public int s_hp;
    public int s_cri;
    public int level;
}
/// <summary>
/// Chat_Net 일반 status
/// </summary>
public struct NET_stat
{
    public int hp;
    public int atk;
    public int lvl;
    public int exp;
}

/// <summary>
/// <para>pvp 시 상대측 정보</para>
/// 배틀씬에서 사용. NetBattle.otherInfo
/// </summary>
public class OtherInfo
{
    public string otherUID;
    /// <summary>
    /// me and other are structs stored by value, so reading otherInfo.me gives a copy; changing
    /// that copy leaves the stored record as it was until the whole field is assigned back.
    /// </summary>
    public PVP_INFO me;
    public PVP_INFO other;
}

/// <summary>
/// <para>캐릭터 1개의 정보</para>
/// 배틀씬에서 사용 + 다른 곳에서도 사용. NetBattle.otherInfo
/// </summary>
public struct PVP_INFO
{
    /// <summary>
    /// UID # 이다
    /// </summary>
    public string uid;
    /// <summary>
    /// 상대방의 닉네임
    /// </summary>
    public string nickname;
    /// <summary>
    /// 무기 퀄리티 int
    /// </summary>
    public int weaponLevel;
    /// <summary>
    /// 갑옷 퀄리티 int
    /// </summary>
    public int armorLevel;
    /// <summary>
    /// 보조무기 퀄리티
    /// </summary>
    public int sideWeaponLevel;
    /// <summary>
    /// 포인트 int
    /// </summary>
    public int point;
    public int characterLevel;
    public int boss;

    /// <summary>
    /// PVP_Info 를 PVP_STAT 로 반환한다.
    /// </summary>
    public PVP_STAT AsPvpStat()
    {
        PVP_STAT stat = new PVP_STAT();
        // The player number comes from ST.status, which receives both the uid and a copy of this
        // whole record.
        stat.playerNo = ST.status.PVP_LevelTable_Get(uid, this);
        // The weapon level is offset by 20 and the remainder by 4 gives the level: weaponLevel 27
        // gives 7, and 7 % 4 = 3. Below 20 the offset is negative and C# keeps the dividend's
        // sign, so 18 gives -2 % 4 = -2.
        stat.weaponLevel = (weaponLevel - 20) % 4;
        // The count is 0 while the offset is under 4 (weaponLevel below 24) and 2 from 24 up, so
        // 22 gives 0 and 27 gives 2.
        stat.weaponCount = (weaponLevel - 20 < 4) ? 0 : 2;
        // Integer division truncates toward zero, so offset 7 gives part 1, offset 3 gives part 0,
        // and a small negative offset such as -2 also gives 0.
        stat.weaponPart = (weaponLevel - 20) / 4;
        stat.armorLevel = armorLevel;
        stat.sideWeaponLevel = sideWeaponLevel;
        // boss is set to 0 here instead of being taken from this record's boss field.
        stat.boss = 0;
        return stat;
    }
}

public struct RANK
{
    public int num;
    public string uid;
    public string nick;
    public string rank;
    public string r;
    public int value;

    /// <summary>
    /// A struct's reference fields start as null, so custom stays null until a list is assigned;
    /// add to it only after that.
    /// </summary>
    public List<string> custom; // 확장 목록
}

public struct CHARACTER_STAT
{
    public int atk;
    public int def;
    public int hp;
    public int cri;

    /// <summary>
    /// = point
    /// </summary>
    public int value;
    /// <summary>
    /// = boss >= 0
    /// </summary>
    public int b;
}
#endregion - Net_List

#region Net_Values
/// <summary>
/// Chat_Net 발송 타입
/// </summary>
public enum MSG_TYPE
{
    NONE = 0,

    /// <summary>
    /// The leading zeros in 01 and 02 are ordinary decimal literals in C#, so these members are
    /// simply 1 and 2.
    /// </summary>
    SERVER_CONNECT = 01,
    SERVER_ALERT = 02,

    SOCKET_DISCONNECT = 11,
    SOCKET_CONNECTING = 12,
    SOCKET_MSGREADY = 13,
    SOCKET_MSGWAITING = 14,
    SOCKET_TIMEOUT = 15,
    DETECT_HACKING = 16,
    CONNECT_BREAK = 21,

    JOIN = 111,
    LOGIN = 112,
    LOGIN_SOCIAL = 113,
    LOGIN_LOSTPASS = 114,
    LOGOUT = 121,

    SOCIAL_LINK = 130,

    PUBLIC_VALUE = 140,
    VALUE_GET_NICK = 150,
    VALUE_GET = 151,
    VALUE_GET_SOCIAL = 152,
    VALUE_SET = 153,
    VALUE_SET_HUSH = 154,
    ARRAY_VALUE_GET = 155,
    ARRAY_VALUE_SET = 156,

    VALUE_ADD = 160,
    VALUE_APPEND = 161,
    RESET_TIME = 162,

    LOG_ADD = 170,
    LOG_Mid = 171,
    LOG_MAX = 172,
    LOG_PATTERN = 173,

    PAKAGE_DB = 200,
    PAKAGE_BUY = 201,

    INVEN_DB = 210,
    INVEN_NOW = 211,
    INVEN_MONEY = 212,
    INVEN_BUY = 213,
    INVEN_ADD = 214,
    INVEN_USE = 215,
    INVEN_SELL = 216,
    INVEN_DEL = 217,

    MAIL_LIST = 220,
    MAIL_GET = 221,
    MAIL_GET_PART = 222,
    MAIL_READ = 223,
    MAIL_DEL = 224,
    MAIL_SAND = 225,
    MAIL_ADMIN = 226,

    FRIEND_CHECK = 230,
    PUSH = 231,

    NOTICE_1 = 300,
    NOTICE_2 = 301,

    FIND_ID = 400,

    PARENT = 500,
    COUPON = 501,
    COUPON_GET = 502,

    RANK_INFO = 600,
    RANK_MY = 601,

    GACHA_MSG = 700,
    GACHA = 701,

    FRIEND_FIND = 800,
    FRIEND_MY_LIST = 801,
    FRIEND_SAND = 802,
    FRIEND_REQ_LIST = 803,
    FRIEND_MAX_ADD = 804,
    FRIEND_ACCEPT = 805,
    FRIEND_DENIED = 806,
    FRIEND_DELETE = 807,
    FRIEND_MSG = 808,

    PVP_ROOMS = 900,
    PVP_IN = 901,
    PVP_OUT = 902,
    PVP_END = 903,
    PVP_MSG = 904,

    TIME = 999,

    PAY_LOG = 1100,
    PAY_LOG_FIND = 1110,
    PAY_AD_LOG = 1101,

    EXIST = 1111,

    OFFERWALL_VER = 2000,
    OFFERWALL_LIST = 2001,
    OFFERWALL_INSTALL = 2002,

    RAND_NICK = 2020,
    /// <summary>
    /// KILL_ME has no explicit number and takes the one after RAND_NICK, which is 2021.
    /// </summary>
    KILL_ME,

    /// <summary>
    /// Members built from SERVER_MSG_START resolve to 1003, 1004, 1006, 1051 and 1052. Some numbers
    /// here belong to two names: 1003 is also SERVER_MSG_WRONG_VER, 1004 is also
    /// SERVER_MSG_FORBIDDEN_WORD, 1100 and 1101 are also PAY_LOG and PAY_AD_LOG, and 1111 is also
    /// EXIST. Each such pair compares equal, and a switch may hold only one case label per number.
    /// </summary>
    SERVER_MSG_START = 1000,
    SERVER_MSG_BAD_CHUNK = SERVER_MSG_START + 3,
    SERVER_MSG_NO_NET = SERVER_MSG_START + 4,
    SERVER_MSG_RELOGIN = SERVER_MSG_START + 6,
    SERVER_MSG_DEVICE_ID_ERROR = SERVER_MSG_START + 51,
    SERVER_MSG_DEVICE_ID_NONE = SERVER_MSG_START + 52,
    /// <summary>
    /// Explicit numbers from here on are not in ascending order, so check for a clash before adding
    /// a new code.
    /// </summary>
    SERVER_MSG_AUTH = 1001,
    SERVER_MSG_WRONG_VER = 1003,
    SERVER_MSG_FORBIDDEN_WORD = 1004,
    SERVER_MSG_NIEW_JOIN_NO = 1007,
    SERVER_MSG_NEW_JOIN_OVER = 1008,
    SERVER_MSG_ADD_LIMIT_OVER = 1009,
    SERVER_MSG_ADD_FRIEnd_LIMIT_OVER = 1010,
    SERVER_MSG_EXCEED_AD_LIMIT = 1011,
    SERVER_MSG_NO_GIVE_PARENT = 1020,
    SERVER_MSG_COUPON_FAIL_1 = 1021,
    SERVER_MSG_COUPON_FAIL_2 = 1022,
    SERVER_MSG_COUPON_FAIL_3 = 1023,
    SERVER_MSG_COUPON_FAIL_4 = 1024,
    SERVER_MSG_SAFE_FAIL_1 = 1025,
    SERVER_MSG_SAFE_FAIL_2 = 1026,
    SERVER_MSG_MY_LOG_FIND_FAIL_OR_SIX = 1028,
    SERVER_MSG_ACCESS_ID_IS_NONE = 1029,
    SERVER_MSG_EVENT_GEM_MAX = 1030,
    SERVER_MSG_EVENT_HEART_MAX = 1031,
    SERVER_MSG_NOT_FOUND_ID = 1040,
    SERVER_MSG_BAD_TOKEN = 1041,
    SERVER_MSG_WRONG_PASS = 1044,
    SERVER_MSG_FULL_SOCIAL_BLOCK = 1046,
    SERVER_MSG_INVEN_PRICE_LOAD_FAIL = 1050,
    SERVER_MSG_PAKAGE_ALEADY = 1052,
    SERVER_MSG_NET_BAD_QUERY = 1060,
    SERVER_MSG_TELEPHONE_IS_NO_NICK = 1061,
    SERVER_MSG_WEARLY_NICK = 1062,
    SERVER_MSG_SPILLEGAL_CHAR_NICK = 1063,
    SERVER_MSG_REGIST_SOCIAL_ID = 1070,
    SERVER_MSG_REGIST_EXIST_PASS = 1071,
    SERVER_MSG_REGIST_EXIST_ID = 1072,
    SERVER_MSG_REGIST_EXIST_NICK = 1073,
    SERVER_MSG_DUPLICATE_LOGIN = 1080,
    SERVER_MSG_TRADE_SMALL_GEM = 1083,
    SERVER_MSG_TRADE_SMALL_GOLD = 1084,
    SERVER_MSG_TRADE_SMALL_HEART = 1085,
    SERVER_MSG_TRADE_SMALL_HEART2 = 1086,
    SERVER_MSG_TRADE_LIMIT_OVER = 1087,
    SERVER_MSG_NET_V_NONE = 1100,
    SERVER_MSG_NET_V_OVER = 1101,
    SERVER_MSG_NET_V_NOT_NUM = 1102,
    SERVER_MSG_NET_V_FORBITTEN_WORD = 1103,
    SERVER_MSG_GONE_NICK = 1111,
    SERVER_MSG_WRONG_LONG_NICK = 1112,
    SERVER_MSG_NET_DISALLOWED = 1999,
    SERVER_MSG_LOGIN_FIRST = 1900,
    SERVER_NOTFOUND = 1012,
    SERVER_MSG_TYPE_NOT_FOUND = 1013,
    SERVER_MSG_EMPTY_PACKET = 1014,
    SERVER_MSG_SERVER_BUSY = 1015,
    SERVER_MSG_BLOCK_USER = 1016,
    SERVER_MSG_FAIL = 1017,
    SERVER_MSG_REQ_INVALID_VAL = 1018,
    SERVER_MSG_LOG_OUT_FIRST = 1019,
    SERVER_MSG_ALREADY_USE_VAL = 1032,
    SERVER_MSG_NO_PUSH_ID = 1033,
    SERVER_MSG_NO_OS_TYPE = 1034,
    SERVER_MSG_PASSWORD_WRONG = 1035,
    SERVER_MSG_NO_TASK_PERMISSION = 1036,
    SERVER_MSG_SOCIAL_TOKENS_EXPIRE = 1037,
    SERVER_MSG_DB_MAINTENANCE = 1038,
}

/// <summary>
/// Ad 종류
/// </summary>
public enum AD_TYPE
{
    /// <summary>
    /// These members have no explicit numbers and take 0 through 8 in the order listed.
    /// </summary>
    WATCH,
    CLICK,
    WATCH_END,
    CLICK_IGNORE,
    offerwall,
    movie_s,
    movie_e,
    band,
    full,
};

/// <summary>
/// PVP 결과
/// </summary>
public enum PVP_RESULT
{
    /// <summary>
    /// Values run from 0 to 8 in order. The upper-case and lower-case forms are separate members
    /// with different numbers, so WIN is 1 and win is 5, and the two do not compare equal.
    /// </summary>
    NONE,
    WIN,
    LOSE,
    DRAW,
    _DISCONNECT_,
    win,
    lost,
    draw,
    cancel,
};

/// <summary>
/// 서버에 보내는 강화 타입
/// </summary>
public enum UPGRADE_TYPE
{
    /// <summary>
    /// 기본
    /// </summary>
    NONE,
    /// <summary>
    /// 혼돈의 가루
    /// </summary>
    UP_STONE_1,
    /// <summary>
    /// 혼돈의 파편
    /// </summary>
    UP_STONE_2,
    /// <summary>
    /// 혼돈의 기운
    /// </summary>
    UP_STONE_3
}
/// <summary>
/// 서버에 보내는 연성 타입
/// </summary>
public enum FUSION_TYPE
{
    /// <summary>
    /// 기본
    /// </summary>
    NONE,
    /// <summary>
    /// 혼돈의 업화
    /// </summary>
    FUSION_FIX_1,
    /// <summary>
    /// 혼돈의 정화
    /// </summary>
    FUSION_FIX_2
}

/// <summary>
/// Net_UI 발송 타입
/// </summary>
public enum SOCKET_STATE
{
    /// <summary>
    /// These take 0 to 3 in the same order as the SOCKET_DISCONNECT through SOCKET_MSGWAITING
    /// codes, 11 to 14, in MSG_TYPE.
    /// </summary>
    DISCONNECT, CONNECTING, MSGREADY, MSGWAITING
}
#endregion - Net_Values
