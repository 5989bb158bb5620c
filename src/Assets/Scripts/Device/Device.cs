using VoxelBusters.NativePlugins;

// Share sheet and other apps on the phone, through the native plug-in.
public static class Device
{
    public static void ShareText(string title, string text)
    {
        ShareCustom(string.IsNullOrEmpty(title) ? text : title + "\n" + text);
    }

    public static void ShareCustom(string text)
    {
        ShareSheet sheet = new ShareSheet();
        sheet.Text = text;
        NPBinding.Sharing.ShowView(sheet, null);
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
