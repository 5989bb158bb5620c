using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the program as a user does: the game server stand-in and the player as processes, commands on the player's input,
// its screen read back. One at a time (fixed port, static singletons): a lock file serialises runs across processes too.
public sealed class Proc : IDisposable
{
    static readonly string Root = FindRoot();
    readonly Process p;
    readonly StringBuilder output = new StringBuilder(), errors = new StringBuilder();
    static FileStream gate;
    static int holders;

    Proc(string project, string dll, string home, string lang, string args)
    {
        if (holders == 0) gate = Lock();
        holders++;
        var dir = Path.IsPathRooted(project) ? project : Path.Combine(Root, project, "bin", "Debug", "net10.0");
        var info = new ProcessStartInfo("dotnet", dll + ".dll " + args)
        {
            WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8, UseShellExecute = false,
        };
        info.Environment["HOME"] = home;
        info.Environment["XDG_CONFIG_HOME"] = Path.Combine(home, ".config");
        info.Environment["LANG"] = lang;
        info.Environment["LC_ALL"] = lang;
        p = Process.Start(info);
        p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Append(e.Data).Append('\n'); };
        p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (errors) errors.Append(e.Data).Append('\n'); };
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();
    }

    // A fresh home (PlayerPrefs, saved data) per test unless one is handed on to play a "next start".
    public static string NewHome() { var d = Path.Combine(Path.GetTempPath(), "mazerunner-" + Guid.NewGuid().ToString("N")); Directory.CreateDirectory(d); return d; }

    // A copy of the server's data.json in home, changed; a data file for Server.
    public static string ServerData(string home, Action<System.Text.Json.Nodes.JsonNode> change)
    {
        var data = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(Root, "stubs", "GameServer", "data.json")));
        change(data);
        var path = Path.Combine(home, "data.json");
        File.WriteAllText(path, data.ToJsonString());
        return path;
    }

    // data: an optional data file seeding the server instead of its data.json.
    public static Proc Server(string home = null, string data = null)
    {
        var s = new Proc("stubs/GameServer", "GameServer", home ?? NewHome(), "C.UTF-8", data == null ? "" : "\"" + data + "\"");
        try { s.WaitOutput("listening on", 60); }
        catch (Exception) { s.Dispose(); throw; }
        return s;
    }

    // dir: a copy of the player's folder (PlayerCopy) to run instead of the built one.
    public static Proc Player(string home, string lang = "ko_KR.UTF-8", string scene = "", string dir = null)
    {
        return new Proc(dir ?? "player", "player", home, lang, scene);
    }

    // A copy of the player's folder, for a test that runs it with other settings (its Assets/Resources/Settings/*.json).
    public static string PlayerCopy()
    {
        var from = Path.Combine(Root, "player", "bin", "Debug", "net10.0");
        var to = Path.Combine(NewHome(), "player");
        foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            var t = Path.Combine(to, Path.GetRelativePath(from, f));
            Directory.CreateDirectory(Path.GetDirectoryName(t));
            File.Copy(f, t);
        }
        return to;
    }

    public string Output { get { lock (output) return output.ToString(); } }
    public string Errors { get { lock (errors) return errors.ToString(); } }   // standard error: the game's Debug log

    public void Send(string line) { p.StandardInput.WriteLine(line); p.StandardInput.Flush(); }

    public string WaitOutput(string text, double seconds = 30)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < until) { if (Output.Contains(text)) return Output; Thread.Sleep(100); }
        throw new Xunit.Sdk.XunitException("timed out waiting for \"" + text + "\" in:\n" + Tail(Output));
    }

    // The screen (output of one `show`).
    public string Show()
    {
        int from = Output.Length;
        Send("show");
        var until = DateTime.Now.AddSeconds(20);
        while (DateTime.Now < until)
        {
            var o = Output;
            int start = o.IndexOf("== screen:", from, StringComparison.Ordinal);
            int end = start < 0 ? -1 : o.IndexOf("== end ==", start, StringComparison.Ordinal);
            if (end >= 0) return o.Substring(start, end - start);
            Thread.Sleep(50);
        }
        throw new Xunit.Sdk.XunitException("no screen:\n" + Tail(Output));
    }

    // Polls the screen until it holds every text given.
    public string WaitScreen(double seconds, params string[] texts)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        string screen = "";
        while (DateTime.Now < until)
        {
            screen = Show();
            if (Array.TrueForAll(texts, t => screen.Contains(t))) return screen;
            Thread.Sleep(300);
        }
        throw new Xunit.Sdk.XunitException("screen lacks \"" + string.Join("\", \"", texts) + "\":\n" + screen);
    }

    public bool Exited(double seconds) { return p.WaitForExit((int)(seconds * 1000)); }

    public void Dispose()
    {
        try { if (!p.HasExited) { Send("quit"); if (!p.WaitForExit(3000)) p.Kill(true); } } catch (Exception) { }
        if (--holders == 0) gate.Dispose();
    }

    static string Tail(string s) { return s.Length > 4000 ? s.Substring(s.Length - 4000) : s; }

    static FileStream Lock()
    {
        var path = Path.Combine(Path.GetTempPath(), "mazerunner-tests.lock");
        for (var until = DateTime.Now.AddMinutes(10); ; Thread.Sleep(200))
            try { return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
            catch (IOException) when (DateTime.Now < until) { }
    }

    static string FindRoot()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) return d.FullName;
        throw new InvalidOperationException("Game.sln not found");
    }
}
