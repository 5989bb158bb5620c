// Builds in code what the scene and prefab files hold: objects, NGUI widgets, and buttons wired to the handlers they call.
using System;
using UnityEngine;

static class Ui
{
    // A scene root, built inactive so that every field is set before Awake runs (as a scene loads); Scenes activates it.
    public static GameObject Root(string name, string tag = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (tag != null) go.tag = tag;
        return go;
    }

    // A prefab root: registered under its Resources path, so it is never awakened and only its copies run.
    public static GameObject Prefab(string path, string name = null)
    {
        var go = new GameObject(name ?? path.Substring(path.LastIndexOf('/') + 1));
        Resources.Register(path, go);
        go.AddComponent<UIPanel>();
        return go;
    }

    public static GameObject Go(Component parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        if (!active) go.SetActive(false);
        return go;
    }

    public static T Add<T>(Component parent, string name, bool active = true) where T : Component
    {
        return Go(parent, name, active).AddComponent<T>();
    }

    public static UILabel Label(Component parent, string name, string text = "")
    {
        var l = Add<UILabel>(parent, name);
        l.text = text;
        return l;
    }

    public static UISprite Sprite(Component parent, string name, string sprite = null)
    {
        var s = Add<UISprite>(parent, name);
        s.spriteName = sprite ?? name;
        return s;
    }

    // A button: sprite, collider and UIButton whose onClick calls target.method; an optional label child.
    public static GameObject Button(Component parent, string name, MonoBehaviour target, string method, string label = null)
    {
        var s = Sprite(parent, name);
        s.gameObject.AddComponent<BoxCollider>();
        var b = s.gameObject.AddComponent<UIButton>();
        if (target != null) EventDelegate.Add(b.onClick, new EventDelegate(target, method));
        if (label != null) Label(s, "Label", label);
        return s.gameObject;
    }

    public static void OnClick(GameObject button, MonoBehaviour target, string method)
    {
        EventDelegate.Add(button.GetComponent<UIButton>().onClick, new EventDelegate(target, method));
    }

    // A fade-in on enable (tween group 0) and a fade-out for the close UIPlayTween (group 1), as the popups' shadows have.
    public static UISprite Shadow(Component parent, string name = "Sprite_Shadow")
    {
        var s = Sprite(parent, name, "shadow");
        var open = s.gameObject.AddComponent<TweenAlpha>();
        open.from = 0f; open.to = 1f; open.duration = 0.2f;
        var close = s.gameObject.AddComponent<TweenAlpha>();
        close.from = 1f; close.to = 0f; close.duration = 0.2f; close.tweenGroup = 1; close.enabled = false;
        return s;
    }

    // The close animation of a popup: plays group 1 of its children, then calls target.method (e.g. Closed).
    public static UIPlayTween CloseTween(GameObject popup, MonoBehaviour target, string method)
    {
        var p = popup.AddComponent<UIPlayTween>();
        p.trigger = AnimationOrTween.Trigger.Manual;
        p.includeChildren = true;
        p.tweenGroup = 1;
        if (target != null) EventDelegate.Add(p.onFinished, new EventDelegate(target, method));
        return p;
    }
}
