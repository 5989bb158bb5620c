// Column of the "lang" table (column 0 = Korean source text).
// Names are language codes, compared case-insensitively with Net_ST.m_LANG.
public enum TABLE_LANG_X
{
    KO = 0,
    EN = 1,
    JA = 2,
    ZH_CN = 3,
    ZH_TW = 4,
}
