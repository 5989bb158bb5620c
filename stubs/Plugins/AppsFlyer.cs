// Stand-in for the AppsFlyer Unity SDK (global AppsFlyer): keeps its settings and records the tracked events.
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyer : MonoBehaviour
{
    // Hosts/tests: the events tracked so far, as "name {json values}".
    public static readonly List<string> TrackedEvents = new List<string>();

    static string devKey, appId;
    static bool debug, started;

    public static void setAppsFlyerKey(string key) { devKey = key; }
    public static void setAppID(string id) { appId = id; }
    public static void setIsDebug(bool isDebug) { debug = isDebug; }

    public static void setPreinstallAttribution(string mediaSource, string campaign, string siteId)
    {
        Debug.Log("[AppsFlyer] preinstall attribution " + mediaSource + "/" + campaign + "/" + siteId);
    }

    public static void init(string key, string callbackObject = null)
    {
        devKey = key; started = true;
        Debug.Log("[AppsFlyer] started app " + appId + (debug ? " (debug)" : ""));
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        string line = eventName + " " + Newtonsoft.Json.JsonConvert.SerializeObject(eventValues ?? new Dictionary<string, string>());
        TrackedEvents.Add(line);
        Debug.Log("[AppsFlyer] " + (started ? "" : "(not started) ") + "event " + line);
    }
}
