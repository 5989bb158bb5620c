// Stand-in for the phone's full-screen ad view (the ad SDKs' own activity over the game), shared by the ad plug-in stand-ins.
// It shows as the object "AdScreen": the ad's text, the ad itself to click ("Ad_Click") and its close button ("Ad_Close").
// It closes itself once the ad has run its time (completed), or earlier by its close button (not completed).
using System;
using UnityEngine;

public sealed class AdScreen : MonoBehaviour
{
    float endTime;
    Action clicked;
    Action<bool> closed;

    // Opens on the next frame (as the SDK's activity starts), then calls opened.
    public static void Open(string text, float seconds, Action opened, Action clicked, Action<bool> closed)
    {
        PluginLoop.Post(() =>
        {
            var go = new GameObject("AdScreen");
            DontDestroyOnLoad(go);
            var s = go.AddComponent<AdScreen>();
            s.endTime = Time.realtimeSinceStartup + seconds;
            s.clicked = clicked;
            s.closed = closed;
            Child(go, "Label_Ad").AddComponent<UILabel>().text = text;
            Child(go, "Ad_Click").AddComponent<UIButton>().onClick.Add(new EventDelegate(s.Click));
            Child(go, "Ad_Close").AddComponent<UIButton>().onClick.Add(new EventDelegate(() => s.Close(false)));
            opened?.Invoke();
        });
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    void Click() { clicked?.Invoke(); }

    void Update()
    {
        if (Time.realtimeSinceStartup >= endTime) Close(true);
    }

    void Close(bool completed)
    {
        if (closed == null) return;
        var done = closed;
        closed = null;
        Destroy(gameObject);
        done(completed);
    }
}
