// The host's screen: prints every active object with what a player sees on it and the banner ads shown, and finds objects by path
// for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

static partial class Display
{
    public static void Print()
    {
        var sb = new StringBuilder();
        sb.Append("== screen: ").Append(SceneManager.GetActiveScene().name).Append(" ==\n");
        foreach (var root in EngineLoop.Roots)
            if (root.activeInHierarchy) Print(sb, root.transform, 0);
        foreach (var b in GoogleMobileAds.Api.BannerView.Live)
            if (b.IsShown && b.IsLoaded) sb.Append("[Banner] ").Append(b.Position).Append(' ').Append(b.Size).Append('\n');
        sb.Append("== end ==");
        Console.Out.WriteLine(sb.ToString());
    }

    static void Print(StringBuilder sb, Transform t, int depth)
    {
        sb.Append(' ', depth * 2).Append(t.name).Append(Describe(t.gameObject)).Append('\n');
        if (t.gameObject.tag == "MazeParent") { MazePicture(sb, t, depth + 1); return; }
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) Print(sb, t.GetChild(i), depth + 1);
    }

    static string Describe(GameObject go)
    {
        var sb = new StringBuilder();
        foreach (var c in go.GetComponents<Component>())
        {
            if (c is UIWidget hidden && !hidden.enabled) continue;     // a widget switched off is not drawn
            switch (c)
            {
                case UILabel l: sb.Append(" \"").Append((l.text ?? "").Replace("\r", "").Replace("\n", "\\n")).Append('"'); break;
                case UISprite s: sb.Append(" sprite=").Append(s.spriteName); break;
                case UI2DSprite s: sb.Append(" sprite2D=").Append(s.sprite2D != null ? s.sprite2D.name : "none"); break;
                case UITexture x: sb.Append(" texture=").Append(x.mainTexture != null ? x.mainTexture.name : "none"); break;
                case UIInput i: sb.Append(" input=\"").Append(i.value).Append('"'); break;
                case UIButton b: sb.Append(b.isEnabled ? " [button]" : " [button disabled]"); break;
                case UIEventTrigger _: sb.Append(" [button]"); break;
                case UIToggle g: sb.Append(g.value ? " [toggle on]" : " [toggle off]"); break;
                case AudioSource a: if (a.isPlaying) sb.Append(" [playing ").Append(a.clip.name).Append(']'); break;
                case UIProgressBar p: sb.Append(" [bar ").Append(p.value.ToString("0.00", CultureInfo.InvariantCulture)).Append(']'); break;
            }
            if (c is UIWidget w && w.alpha < 0.01f) sb.Append(" (transparent)");
        }
        return sb.ToString();
    }

    // An active object by its full path from a root, else the last active object whose path ends with PATH.
    public static GameObject Find(string path)
    {
        GameObject last = null;
        foreach (var root in EngineLoop.Roots)
            if (root.activeInHierarchy)
                foreach (var (go, full) in Walk(root.transform, root.name))
                {
                    if (full == path) return go;
                    if (full.EndsWith("/" + path, StringComparison.Ordinal) || go.name == path) last = go;
                }
        if (last == null) Console.Out.WriteLine("no active object " + path);
        return last;
    }

    static IEnumerable<(GameObject, string)> Walk(Transform t, string full)
    {
        yield return (t.gameObject, full);
        for (int i = 0; i < t.childCount; i++)
        {
            var c = t.GetChild(i);
            if (c.gameObject.activeSelf)
                foreach (var r in Walk(c, full + "/" + c.name)) yield return r;
        }
    }
}
