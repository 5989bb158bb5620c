// Stand-in for the Vungle Unity SDK (global Vungle, AdFinishedEventArgs): a video ad that is always cached after init and "plays" over two frames.
using System;
using UnityEngine;

public class AdFinishedEventArgs : EventArgs
{
    public bool WasCallToActionClicked { get; set; }
    public bool IsCompletedView { get; set; }
    public double TimeWatched { get; set; }
    public double TotalDuration { get; set; }
}

public class Vungle
{
    // Hosts/tests: set false to make the next ad be closed before its end (reset after each play).
    public static bool NextViewCompleted = true;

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

    // Start on the next frame, finish on the one after; then the next ad is cached.
    public static void playAd(bool incentivized = false, string user = "", int orientation = 6)
    {
        if (!isAdvertAvailable()) { Log("playAd: no ad available"); return; }
        playing = true; cached = false;
        bool completed = NextViewCompleted;
        NextViewCompleted = true;
        PluginLoop.Post(() =>
        {
            adPlayableEvent?.Invoke(false);
            onAdStartedEvent?.Invoke();
            Debug.Log("[Vungle] playing a video ad" + (incentivized ? " (incentivized)" : ""));
            PluginLoop.Post(() =>
            {
                playing = false;
                onAdFinishedEvent?.Invoke(new AdFinishedEventArgs { IsCompletedView = completed, TimeWatched = completed ? 15 : 3, TotalDuration = 15 });
                cached = true;
                adPlayableEvent?.Invoke(true);
            });
        });
    }

    public static void onPause() { Log("onPause"); }
    public static void onResume() { Log("onResume"); }

    static void Log(string s) { if (logEnabled) onLogEvent?.Invoke(s); }
}
