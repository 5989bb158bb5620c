using System.Collections.Generic;
using GoogleMobileAds.Api;

// AdMob test-device gate: a Test build shows AdMob ads only on registered test devices.
// Members only for now: the list of test device ids is not loaded yet.
public static class AdmobHelper
{
    private static readonly HashSet<string> _testDeviceIds = new HashSet<string>();

    public static bool IgnoreCheckAdmobTestDevice { get; set; }

    public static void LoadTestDeviceIds()
    {
    }

    public static string GetAdmobDeviceId()
    {
        return string.Empty;
    }

    public static bool CheckAdmobTestDevice()
    {
        if (IgnoreCheckAdmobTestDevice == true || BuildSettings.Build == BuildType.Live)
        {
            return true;
        }
        return _testDeviceIds.Contains(GetAdmobDeviceId());
    }

    public static AdRequest.Builder CheckRequest(AdRequest.Builder builder)
    {
        return builder;
    }
}
