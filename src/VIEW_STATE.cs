// Shown state of a lobby popup (STD.m_isView_*)
public enum VIEW_STATE
{
    NONE,
    SHOWING,
    OPENED,
}
