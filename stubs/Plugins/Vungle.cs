// Stand-in for the Vungle Unity SDK (global Vungle, AdFinishedEventArgs): a video ad that is always cached after init and plays for
// two seconds on the phone's full-screen ad view (AdScreen); closed before its end, the view is not completed.
using System;

public class AdFinishedEventArgs : EventArgs
{
    public bool IsCompletedView { get; set; }
}

public class Vungle
{
    public static event Action onAdStartedEvent;
    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;
    public static event Action<bool> adPlayableEvent;
    public static event Action<string> onLogEvent;

    static bool initialized, cached, playing, logEnabled;

    public static void init(string androidAppId, string iosAppId, string winAppId = "")
    {
        if (initialized) return;
        initialized = true;
        Log("init " + androidAppId);
        PluginLoop.Post(() => { cached = true; adPlayableEvent?.Invoke(true); });
    }

    public static void setLogEnable(bool enable) { logEnabled = enable; }

    public static bool isAdvertAvailable() { return initialized && cached && !playing; }

    // Plays on the ad view; when it closes, the next ad is cached.
    public static void playAd(bool incentivized = false, string user = "", int orientation = 6)
    {
        if (!isAdvertAvailable()) { Log("playAd: no ad available"); return; }
        playing = true; cached = false;
        AdScreen.Open("Vungle video ad" + (incentivized ? " (incentivized)" : ""), 2f,
            () => { adPlayableEvent?.Invoke(false); onAdStartedEvent?.Invoke(); },
            null,
            completed =>
            {
                playing = false;
                onAdFinishedEvent?.Invoke(new AdFinishedEventArgs { IsCompletedView = completed });
                cached = true;
                adPlayableEvent?.Invoke(true);
            });
    }

    public static void onPause() { Log("onPause"); }
    public static void onResume() { Log("onResume"); }

    static void Log(string s) { if (logEnabled) onLogEvent?.Invoke(s); }
}
