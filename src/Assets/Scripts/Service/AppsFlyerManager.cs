/*
 * Configures and starts the AppsFlyer SDK when the build settings enable it, using the dev key
 * from AdsSettings. IsInitialized is set only after init has run.
 */
using UnityEngine;

public class AppsFlyerManager : MonoBehaviour
{
    public bool IsInitialized { get; private set; }

    public void Init()
    {
        if (G.BuildSettings.IsAppsFlyerEnabled == false)
        {
            return;
        }

        AppsFlyer.setAppsFlyerKey(G.AdsSettings.AppsFlyerDevKey);

        // Debug builds turn on the SDK's debug mode.
        if (BuildSettings.Build == BuildType.Test)
        {
            AppsFlyer.setIsDebug(true);
        }

        if (G.BuildSettings.PublisherType == PublisherType.Beltenexmolpay)
        {
            AppsFlyer.setPreinstallAttribution("gmobi_int", "MOL", "test");
        }

        AppsFlyer.setAppID(G.BuildSettings.AndroidBundleId);
        AppsFlyer.init(G.AdsSettings.AppsFlyerDevKey, "AppsFlyerTrackerCallbacks"); // AppsFlyerTrackerCallbacks
        IsInitialized = true;
    }


}
