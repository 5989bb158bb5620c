// Used by PVP_INFO.AsPvpStat (Net_00.cs), which nothing calls.
public class PVP_STAT
{
    public int playerNo;
    public int weaponLevel;
    public int weaponCount;
    public int weaponPart;
    public int armorLevel;
    public int sideWeaponLevel;
    public int boss;
}

public class ST
{
    private static readonly ST _status = new ST();

    public static ST status
    {
        get { return _status; }
    }

    // No PvP level table in this game.
    public int PVP_LevelTable_Get(string uid, PVP_INFO info)
    {
        return 0;
    }
}
