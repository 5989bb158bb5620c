using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using GoogleMobileAds.Api;
using UnityEngine;

// AdMob test-device gate: a Test build shows AdMob ads only on registered test devices
// (Resources/Settings/AdmobTestDeviceIds: one AdMob device id per line).
public static class AdmobHelper
{
    private static readonly HashSet<string> _testDeviceIds = new HashSet<string>();

    public static bool IgnoreCheckAdmobTestDevice { get; set; }

    public static void LoadTestDeviceIds()
    {
        _testDeviceIds.Clear();
        TextAsset asset = Resources.Load<TextAsset>("Settings/AdmobTestDeviceIds");
        if (asset == null)
        {
            return;
        }
        foreach (string line in asset.text.Split('\n'))
        {
            string id = line.Trim();
            if (id.Length > 0 && !id.StartsWith("#"))
            {
                _testDeviceIds.Add(id.ToUpperInvariant());
            }
        }
    }

    // AdMob's id of this device: the MD5 of the device id, upper-case hex.
    public static string GetAdmobDeviceId()
    {
        using (MD5 md5 = MD5.Create())
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier)))
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }

    public static bool CheckAdmobTestDevice()
    {
        if (IgnoreCheckAdmobTestDevice == true || BuildSettings.Build == BuildType.Live)
        {
            return true;
        }
        return _testDeviceIds.Contains(GetAdmobDeviceId());
    }

    // Test builds ask AdMob for test ads on this device.
    public static AdRequest.Builder CheckRequest(AdRequest.Builder builder)
    {
        if (BuildSettings.Build == BuildType.Test)
        {
            builder.AddTestDevice(AdRequest.TestDeviceSimulator);
            builder.AddTestDevice(GetAdmobDeviceId());
        }
        return builder;
    }
}
