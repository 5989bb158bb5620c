using UnityEngine;
using VoxelBusters.NativePlugins;

// Share sheet (native plug-in) and other apps on the phone (Android package manager).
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
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject intent = GetLaunchIntent(activity, packageName);
            if (intent == null)
            {
                return false;
            }
            activity.Call("startActivity", intent);
            return true;
        }
    }

    public static bool CheckAppInstalled(string packageName)
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            return GetLaunchIntent(unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"), packageName) != null;
        }
    }

    // The app's launch intent; null when it is not installed.
    private static AndroidJavaObject GetLaunchIntent(AndroidJavaObject activity, string packageName)
    {
        AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
        return packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", packageName);
    }
}
