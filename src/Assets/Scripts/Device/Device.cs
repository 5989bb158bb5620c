// Share sheet and other apps on the phone. Members only for now.
public static class Device
{
    public static void ShareText(string title, string text)
    {
    }

    public static void ShareCustom(string text)
    {
    }

    public static bool LaunchApp(string packageName)
    {
        return false;
    }

    public static bool CheckAppInstalled(string packageName)
    {
        return false;
    }
}
