// Stand-in for the Google Mobile Ads Unity plug-in (GoogleMobileAds.Api): ad requests, banner views that "load" locally, and the
// interstitial and rewarded video ads, shown on the phone's full-screen ad view (AdScreen).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    // The SDK's helper that runs an ad callback on the main thread (in Update).
    public static class MobileAdsEventExecutor
    {
        public static void ExecuteInUpdate(Action action) { PluginLoop.Post(action); }
    }
}

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";
        public List<string> TestDevices { get; private set; }

        AdRequest(Builder b) { TestDevices = new List<string>(b.testDevices); }

        public class Builder
        {
            internal readonly List<string> testDevices = new List<string>();
            public Builder AddTestDevice(string deviceId) { testDevices.Add(deviceId); return this; }
            public AdRequest Build() { return new AdRequest(this); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);

        public int Width { get; private set; }
        public int Height { get; private set; }

        public AdSize(int width, int height) { Width = width; Height = height; }

        public override string ToString() { return Width + "x" + Height; }
    }

    public class AdFailedToLoadEventArgs : EventArgs { public string Message { get; set; } }

    // A banner. LoadAd raises OnAdLoaded on the next frame; Show/Hide/Destroy keep its state for the host's screen dump.
    public class BannerView
    {
        // For the host's screen dump: every banner that is not destroyed.
        public static readonly List<BannerView> Live = new List<BannerView>();

        public string AdUnitId { get; private set; }
        public AdSize Size { get; private set; }
        public AdPosition Position { get; private set; }
        public bool IsLoaded { get; private set; }
        public bool IsShown { get; private set; }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        bool destroyed;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            AdUnitId = adUnitId; Size = adSize; Position = position;
            IsShown = true; // a new banner view shows itself once loaded, as the SDK does
            Live.Add(this);
        }

        public void LoadAd(AdRequest request)
        {
            PluginLoop.Post(() =>
            {
                if (destroyed) return;
                if (string.IsNullOrEmpty(AdUnitId)) { OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "Invalid ad unit id" }); return; }
                IsLoaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Show() { IsShown = true; }
        public void Hide() { IsShown = false; }

        public void Destroy()
        {
            destroyed = true; IsShown = false;
            Live.Remove(this);
        }

        public override string ToString() { return "[Banner " + AdUnitId + " " + Size + " " + Position + (IsShown && IsLoaded ? " shown" : " hidden") + "]"; }
    }

    // An interstitial: loads on the next frame (fails without an ad unit id), shows once for a second; a click on it leaves the app.
    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        readonly string adUnitId;
        bool loaded, destroyed, test;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            PluginLoop.Post(() =>
            {
                if (destroyed) return;
                if (string.IsNullOrEmpty(adUnitId)) { OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "Invalid ad unit id" }); return; }
                loaded = true; test = request.TestDevices.Count > 0;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded && !destroyed; }

        public void Show()
        {
            if (!IsLoaded()) return;
            loaded = false;
            AdScreen.Open(test ? "AdMob Test Ad (interstitial)" : "AdMob interstitial ad", 1f,
                () => OnAdOpening?.Invoke(this, EventArgs.Empty),
                () => OnAdLeavingApplication?.Invoke(this, EventArgs.Empty),
                completed => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }

        public void Destroy() { destroyed = true; }
    }

    public class Reward : EventArgs { }

    // The rewarded video (one per app): loads on the next frame, plays for two seconds; OnAdRewarded only when watched to the end.
    public class RewardBasedVideoAd
    {
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        bool loaded, test;

        RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            PluginLoop.Post(() =>
            {
                if (string.IsNullOrEmpty(adUnitId)) { OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "Invalid ad unit id" }); return; }
                loaded = true; test = request.TestDevices.Count > 0;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            AdScreen.Open(test ? "AdMob Test Ad (rewarded video)" : "AdMob rewarded video ad", 2f,
                () => OnAdOpening?.Invoke(this, EventArgs.Empty),
                () => OnAdLeavingApplication?.Invoke(this, EventArgs.Empty),
                completed =>
                {
                    if (completed) OnAdRewarded?.Invoke(this, new Reward());
                    OnAdClosed?.Invoke(this, EventArgs.Empty);
                });
        }
    }
}
