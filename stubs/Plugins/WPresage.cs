// Stand-in for the Ogury Presage Unity plug-in (global WPresage): an interstitial that loads and shows locally, with the SDK's errors when not started.
using UnityEngine;

public class WPresage
{
    public interface IADHandler
    {
        void OnAdAvailable();
        void OnAdNotAvailable();
        void OnAdLoaded();
        void OnAdClosed();
        void OnAdError(int code);
        void OnAdDisplayed();
    }

    const int ErrorNotStarted = 5; // Presage: "start method not called"

    static string apiKey;
    static bool loaded, loading;

    public static void Initialize(string key)
    {
        apiKey = key;
        Debug.Log("[Presage] started with " + key);
    }

    // Next frame: OnAdAvailable then OnAdLoaded (or OnAdError when not started).
    public static void Load(IADHandler handler)
    {
        if (string.IsNullOrEmpty(apiKey)) { PluginLoop.Post(() => handler?.OnAdError(ErrorNotStarted)); return; }
        if (loading) return;
        loading = true;
        PluginLoop.Post(() =>
        {
            loading = false; loaded = true;
            if (handler != null) { handler.OnAdAvailable(); handler.OnAdLoaded(); }
        });
    }

    public static bool CanShow() { return !string.IsNullOrEmpty(apiKey) && loaded; }

    // Shows the loaded ad on the phone's ad view (AdScreen) for a second: OnAdDisplayed, then OnAdClosed.
    public static void AdToServe(IADHandler handler)
    {
        if (string.IsNullOrEmpty(apiKey)) { PluginLoop.Post(() => handler?.OnAdError(ErrorNotStarted)); return; }
        if (!loaded) { PluginLoop.Post(() => handler?.OnAdNotAvailable()); return; }
        loaded = false;
        AdScreen.Open("Ogury interstitial ad", 1f, () => handler?.OnAdDisplayed(), null, completed => handler?.OnAdClosed());
    }
}
