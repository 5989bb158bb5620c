// Stand-in for UnityEngine's Application, Screen, SystemInfo, Debug, Time, Input, PlayerPrefs, Random, Handheld, CrashReport and their enums.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public sealed class Application
    {
        static SystemLanguage? lang;
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        const string companyName = "Pelnono", productName = "Maze Runner";
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string persistentDataPath
        {
            get { var p = ConfigDir(); Directory.CreateDirectory(p); return p; }
        }
        // Unity on Linux: $XDG_CONFIG_HOME or ~/.config, then unity3d/<company>/<product>.
        internal static string ConfigDir()
        {
            var b = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            if (string.IsNullOrEmpty(b))
                b = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
            return Path.Combine(b, "unity3d", companyName, productName);
        }

        public static SystemLanguage systemLanguage { get { return lang ??= LanguageFromEnvironment(); } }
        static SystemLanguage LanguageFromEnvironment()
        {
            var v = Environment.GetEnvironmentVariable("LC_ALL");
            if (string.IsNullOrEmpty(v)) v = Environment.GetEnvironmentVariable("LC_MESSAGES");
            if (string.IsNullOrEmpty(v)) v = Environment.GetEnvironmentVariable("LANG");
            var code = (v ?? "").Split('.', '@', ':')[0].Replace('-', '_');
            var parts = code.Split('_');
            var l = parts[0].ToLowerInvariant();
            var region = parts.Length > 1 ? parts[1].ToUpperInvariant() : "";
            if (l == "zh") return region == "TW" || region == "HK" || region == "MO" || region == "HANT" ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
            switch (l)
            {
                case "af": return SystemLanguage.Afrikaans; case "ar": return SystemLanguage.Arabic; case "eu": return SystemLanguage.Basque;
                case "be": return SystemLanguage.Belarusian; case "bg": return SystemLanguage.Bulgarian; case "ca": return SystemLanguage.Catalan;
                case "cs": return SystemLanguage.Czech; case "da": return SystemLanguage.Danish; case "nl": return SystemLanguage.Dutch;
                case "en": return SystemLanguage.English; case "et": return SystemLanguage.Estonian; case "fo": return SystemLanguage.Faroese;
                case "fi": return SystemLanguage.Finnish; case "fr": return SystemLanguage.French; case "de": return SystemLanguage.German;
                case "el": return SystemLanguage.Greek; case "he": case "iw": return SystemLanguage.Hebrew; case "hu": return SystemLanguage.Hungarian;
                case "is": return SystemLanguage.Icelandic; case "id": case "in": return SystemLanguage.Indonesian; case "it": return SystemLanguage.Italian;
                case "ja": return SystemLanguage.Japanese; case "ko": return SystemLanguage.Korean; case "lv": return SystemLanguage.Latvian;
                case "lt": return SystemLanguage.Lithuanian; case "no": case "nb": case "nn": return SystemLanguage.Norwegian; case "pl": return SystemLanguage.Polish;
                case "pt": return SystemLanguage.Portuguese; case "ro": return SystemLanguage.Romanian; case "ru": return SystemLanguage.Russian;
                case "sh": case "sr": case "hr": case "bs": return SystemLanguage.SerboCroatian; case "sk": return SystemLanguage.Slovak;
                case "sl": return SystemLanguage.Slovenian; case "es": return SystemLanguage.Spanish; case "sv": return SystemLanguage.Swedish;
                case "th": return SystemLanguage.Thai; case "tr": return SystemLanguage.Turkish; case "uk": return SystemLanguage.Ukrainian;
                case "vi": return SystemLanguage.Vietnamese;
            }
            return SystemLanguage.English;
        }

        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); Console.Out.Flush(); }
        public static void Quit() { EngineLoop.Quit(); }
    }

    public sealed class Screen
    {
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
        public static float dpi { get { return 320f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class SystemInfo
    {
        static string id;
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id != null) return id;
                var h = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.UserName + "@" + Environment.MachineName));
                return id = Convert.ToHexString(h).ToLowerInvariant();
            }
        }
        public static string deviceModel { get { return "Stand-in Phone"; } }
        public static string operatingSystem { get { return "Android OS 9 / API-28"; } }
        public static int systemMemorySize { get { return 4096; } }
    }

    public sealed class Debug
    {
        static readonly object gate = new object();
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Write(null, message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        static void Write(string prefix, object message)
        {
            lock (gate) { Console.Error.WriteLine(prefix + (message == null ? "Null" : message.ToString())); Console.Error.Flush(); }
        }
    }

    public sealed class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastReal;
        public const float maximumDeltaTime = 0.1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            double now = clock.Elapsed.TotalSeconds;
            float real = (float)(now - lastReal);
            lastReal = now;
            frameCount++;
            if (frameCount == 1) real = 0f;
            unscaledDeltaTime = real;
            unscaledTime = (float)now;
            deltaTime = Math.Min(real, maximumDeltaTime) * Math.Max(0f, timeScale);
            time += deltaTime;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323
    }

    public sealed class Input
    {
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly Queue<(bool down, Vector2 pos)> pendingMouse = new Queue<(bool, Vector2)>();
        static bool mouseDown, mouseUp, mouseHeld;
        static readonly object gate = new object();

        public static Vector3 mousePosition { get; private set; }

        // A key held for exactly the next frame (down, held and up in that frame).
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) || key == KeyCode.Mouse0 && mouseDown; }
        public static bool GetKey(KeyCode key) { return keys.Contains(key) || key == KeyCode.Mouse0 && (mouseHeld || mouseDown); }
        public static bool GetKeyUp(KeyCode key) { return keys.Contains(key) || key == KeyCode.Mouse0 && mouseUp; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }

        // Host API.
        public static void PressKey(KeyCode key) { lock (gate) pendingKeys.Add(key); }
        public static void Swipe(Vector2 from, Vector2 to)
        {
            lock (gate) { pendingMouse.Enqueue((true, from)); pendingMouse.Enqueue((false, to)); }
        }

        internal static void NextFrame()
        {
            lock (gate)
            {
                keys = new HashSet<KeyCode>(pendingKeys);
                pendingKeys.Clear();
                mouseDown = mouseUp = false;
                if (pendingMouse.Count > 0)
                {
                    var (down, pos) = pendingMouse.Dequeue();
                    mousePosition = pos;
                    if (down) { mouseDown = true; mouseHeld = true; } else { mouseUp = true; mouseHeld = false; }
                }
            }
        }
    }

    // PlayerPrefs kept in <config>/unity3d/<company>/<product>/prefs as JSON: key -> {"t": "i"|"f"|"s", "v": text}.
    public class PlayerPrefs
    {
        sealed class Entry { public string t { get; set; } public string v { get; set; } }
        static Dictionary<string, Entry> data;
        static string loadedFrom;
        static readonly object gate = new object();

        static string FilePath { get { return Path.Combine(Application.ConfigDir(), "prefs"); } }
        static Dictionary<string, Entry> Data()
        {
            var p = FilePath;
            if (data != null && p == loadedFrom) return data;
            loadedFrom = p;
            data = new Dictionary<string, Entry>();
            try { if (File.Exists(p)) data = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(p)) ?? data; }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable " + p + ": " + e.Message); }
            return data;
        }
        static void Put(string key, string t, string v) { lock (gate) { Data()[key] = new Entry { t = t, v = v }; Write(); } }
        static Entry Get(string key, string t) { lock (gate) { return Data().TryGetValue(key, out var e) && e.t == t ? e : null; } }
        static void Write()
        {
            var p = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(p));
            File.WriteAllText(p, JsonSerializer.Serialize(Data()));
        }

        public static void SetInt(string key, int value) { Put(key, "i", value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Put(key, "f", value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Put(key, "s", value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { var e = Get(key, "i"); return e == null ? defaultValue : int.Parse(e.v, CultureInfo.InvariantCulture); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { var e = Get(key, "f"); return e == null ? defaultValue : float.Parse(e.v, CultureInfo.InvariantCulture); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { var e = Get(key, "s"); return e == null ? defaultValue : e.v; }
        public static bool HasKey(string key) { lock (gate) return Data().ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) { if (Data().Remove(key)) Write(); } }
        public static void DeleteAll() { lock (gate) { Data().Clear(); Write(); } }
        public static void Save() { lock (gate) Write(); }
    }

    public sealed class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
        public static float value { get { return (float)rng.NextDouble(); } }
    }

    public sealed class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            Console.Out.WriteLine("PlayFullScreenMovie: " + path); Console.Out.Flush();
            return true;
        }
    }

    // No native crashes happen here: no reports.
    public sealed class CrashReport
    {
        public static CrashReport[] reports { get { return new CrashReport[0]; } }
        public static CrashReport lastReport { get { return null; } }
        public void Remove() { }
    }
}
