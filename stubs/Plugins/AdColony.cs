// Stand-in for the AdColony Unity SDK (AdColony.Ads): zones configured for an app, full-screen ads requested per zone and shown
// for two seconds on the phone's ad view (AdScreen); an ad watched to its end grants the zone's reward.
using System;
using System.Collections.Generic;

namespace AdColony
{
    public class InterstitialAd
    {
        public string ZoneId { get; internal set; }
    }

    public static class Ads
    {
        public static event Action<InterstitialAd> OnRequestInterstitial;
        public static event Action<string> OnRequestInterstitialFailedWithZone;
        public static event Action<InterstitialAd> OnOpened;
        public static event Action<InterstitialAd> OnClicked;
        public static event Action<InterstitialAd> OnClosed;
        public static event Action<string, bool, string, int> OnRewardGranted; // zoneId, success, name, amount

        static readonly List<string> zones = new List<string>();
        static string appId;

        public static void Configure(string appId, params string[] zoneIds)
        {
            Ads.appId = appId;
            zones.Clear();
            foreach (string z in zoneIds) if (!string.IsNullOrEmpty(z)) zones.Add(z);
        }

        // Next frame: OnRequestInterstitial, or OnRequestInterstitialFailedWithZone for a zone not configured.
        public static void RequestInterstitialAd(string zoneId)
        {
            PluginLoop.Post(() =>
            {
                if (string.IsNullOrEmpty(appId) || !zones.Contains(zoneId)) OnRequestInterstitialFailedWithZone?.Invoke(zoneId);
                else OnRequestInterstitial?.Invoke(new InterstitialAd { ZoneId = zoneId });
            });
        }

        public static void ShowAd(InterstitialAd ad)
        {
            AdScreen.Open("AdColony video ad", 2f, () => OnOpened?.Invoke(ad), () => OnClicked?.Invoke(ad), completed =>
            {
                if (completed) OnRewardGranted?.Invoke(ad.ZoneId, true, "reward", 1);
                OnClosed?.Invoke(ad);
            });
        }
    }
}
