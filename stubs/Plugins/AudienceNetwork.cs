// Stand-in for Facebook Audience Network's Unity SDK (AudienceNetwork): native ads filled locally with plain text and a blank image.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AudienceNetwork
{
    public delegate void FBNativeAdBridgeCallback();
    public delegate void FBNativeAdBridgeErrorCallback(string error);

    public static class AdSettings
    {
        static readonly List<string> testDevices = new List<string>();

        public static void AddTestDevice(string deviceID) { if (!testDevices.Contains(deviceID)) testDevices.Add(deviceID); }
    }

    public sealed class NativeAd : IDisposable
    {
        static int served;

        public string PlacementId { get; private set; }
        public string Title { get; private set; }
        public string Subtitle { get; private set; }
        public string Body { get; private set; }
        public string CallToAction { get; private set; }
        public string SocialContext { get; private set; }
        public string IconImageURL { get; private set; }
        public string CoverImageURL { get; private set; }
        public string AdChoicesImageURL { get; private set; }
        public string AdChoicesLinkURL { get; private set; }

        public FBNativeAdBridgeCallback NativeAdDidLoad { internal get; set; }
        public FBNativeAdBridgeCallback NativeAdWillLogImpression { internal get; set; }
        public FBNativeAdBridgeErrorCallback NativeAdDidFailWithError { internal get; set; }
        public FBNativeAdBridgeCallback NativeAdDidClick { internal get; set; }

        bool loaded, disposed, impressionLogged;
        MonoBehaviour registered;

        public NativeAd(string placementId) { PlacementId = placementId; }

        public bool IsValid() { return loaded && !disposed; }

        // Loads on the next frame: fills the fields and calls NativeAdDidLoad (or NativeAdDidFailWithError).
        public void LoadAd()
        {
            PluginLoop.Post(() =>
            {
                if (disposed) return;
                if (string.IsNullOrEmpty(PlacementId)) { NativeAdDidFailWithError?.Invoke("Invalid placement id"); return; }
                int n = ++served;
                Title = "Local test ad " + n;
                Subtitle = "Audience Network stand-in";
                Body = "A native ad served locally for placement " + PlacementId + ".";
                CallToAction = "Learn More";
                SocialContext = "Sponsored";
                IconImageURL = CoverImageURL = AdChoicesImageURL = PluginLoop.BlankImageUrl;
                AdChoicesLinkURL = "about:blank";
                loaded = true;
                NativeAdDidLoad?.Invoke();
                LogImpression();
            });
        }

        // The ad's view: its impression is logged once the ad is loaded; a click on it (OnClick) calls NativeAdDidClick.
        public void RegisterGameObjectForImpression(MonoBehaviour gameObject, Camera camera = null)
        {
            registered = gameObject;
            if (gameObject != null)
            {
                AddRelay(gameObject.gameObject);
                foreach (Component c in gameObject.GetComponentsInChildren<UIButton>(true)) AddRelay(c.gameObject);
            }
            if (loaded) PluginLoop.Post(LogImpression);
        }

        void AddRelay(GameObject go)
        {
            NativeAdClickRelay r = go.GetComponent<NativeAdClickRelay>();
            if (r == null) r = go.AddComponent<NativeAdClickRelay>();
            r.ad = this;
        }

        void LogImpression()
        {
            if (impressionLogged || disposed || !loaded || registered == null) return;
            impressionLogged = true;
            NativeAdWillLogImpression?.Invoke();
        }

        internal void Click() { if (loaded && !disposed) NativeAdDidClick?.Invoke(); }

        public void Dispose() { disposed = true; registered = null; }
    }

    // Put on the registered view: passes its clicks to the ad.
    internal sealed class NativeAdClickRelay : MonoBehaviour
    {
        [NonSerialized] internal NativeAd ad;

        void OnClick() { if (ad != null) ad.Click(); }
    }
}
