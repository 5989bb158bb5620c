// The host: does the Unity player's part. It builds each scene and prefab in code (Scenes, Prefabs), starts CiScene, runs
// frames in real time and reads commands from standard input, one a line:
//   tap PATH | type PATH TEXT | key NAME | swipe up|down|left|right | wait SECONDS | show | open PATH | scene | quit
//   pause | resume (the phone leaves the app, e.g. for a page it opened, and comes back)
//   answer BUTTON (the button the next native dialog is answered with; else its first)
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    static int Main(string[] args)
    {
        Console.OutputEncoding = new UTF8Encoding(false);
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        SceneManager.SceneBuilder = Scenes.Build;
        Prefabs.Register();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "CiScene");

        var clock = Stopwatch.StartNew();
        double waitUntil = 0;
        while (!EngineLoop.QuitRequested)
        {
            EngineLoop.Frame();
            if (clock.Elapsed.TotalSeconds >= waitUntil)
            {
                if (lines.TryTake(out var line)) waitUntil = clock.Elapsed.TotalSeconds + Run(line.Trim());
                else if (lines.IsCompleted) break;
            }
            Console.Out.Flush();
            Thread.Sleep(15);
        }
        Console.Out.WriteLine("bye");
        Console.Out.Flush();
        return 0;
    }

    // Runs one command; returns the seconds to let frames run before the next one.
    static double Run(string line)
    {
        if (line.Length == 0 || line.StartsWith("#")) return 0;
        Console.Out.WriteLine("> " + line);
        var parts = line.Split(' ', 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "wait":
                if (double.TryParse(arg, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out double seconds)) return seconds;
                Console.Out.WriteLine("wait: no seconds " + arg);
                break;
            case "show": Display.Print(); break;
            case "scene": Console.Out.WriteLine("scene " + SceneManager.GetActiveScene().name); break;
            case "quit": Application.Quit(); break;
            case "pause": case "resume": EngineLoop.ApplicationPause(parts[0] == "pause"); break;
            case "answer": VoxelBusters.NativePlugins.UI.NextAlertButtons.Enqueue(arg); break;
            case "key":
                if (Enum.TryParse(arg, true, out KeyCode key)) Input.PressKey(key);
                else Console.Out.WriteLine("key: no key " + arg);
                break;
            case "swipe": Swipe(arg); break;
            case "tap":
                {
                    var go = Display.Find(arg);
                    if (go != null) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                    break;
                }
            case "type":
                {
                    int cut = arg.IndexOf(' ');
                    var go = Display.Find(cut < 0 ? arg : arg.Substring(0, cut));
                    var input = go != null ? go.GetComponent<UIInput>() : null;
                    if (input != null) input.value = cut < 0 ? "" : arg.Substring(cut + 1);
                    else if (go != null) Console.Out.WriteLine("type: no input at " + arg);
                    break;
                }
            case "open": Open(arg); break;
            default: Console.Out.WriteLine("unknown command: " + parts[0]); break;
        }
        return 0;
    }

    static void Swipe(string dir)
    {
        var from = new Vector2(360, 640);
        Vector2 by;
        switch (dir)
        {
            case "up": by = new Vector2(0, 200); break;
            case "down": by = new Vector2(0, -200); break;
            case "left": by = new Vector2(-200, 0); break;
            case "right": by = new Vector2(200, 0); break;
            default: Console.Out.WriteLine("swipe: up, down, left or right"); return;
        }
        Input.Swipe(from, from + by);
    }

    // Puts a registered prefab under the popup parent, as a scene button wired to it would.
    static void Open(string path)
    {
        var prefab = Resources.Load<GameObject>(path);
        var parent = GameObject.FindWithTag("PopupParent");
        if (prefab == null || parent == null) { Console.Out.WriteLine("open: no prefab " + path + " or no popup parent"); return; }
        var popup = UnityEngine.Object.Instantiate(prefab);
        popup.SetActive(true);
        popup.transform.parent = parent.transform;
        popup.transform.localScale = parent.transform.localScale;
    }
}
