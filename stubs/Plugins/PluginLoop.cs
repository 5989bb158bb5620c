// Shared by the plug-in stand-ins: runs SDK callbacks on the next frame (as the real SDKs answer through the main thread), provides a
// blank image file for ad/profile pictures, and keeps what the phone's store and game-services accounts keep across starts.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

internal sealed class PluginLoop : MonoBehaviour
{
    static PluginLoop instance;
    static readonly List<Action> pending = new List<Action>();
    static string blankUrl;

    // Queues an action for the next frame.
    public static void Post(Action a)
    {
        lock (pending) pending.Add(a);
        if (instance == null)
        {
            GameObject go = new GameObject("PluginCallbacks");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<PluginLoop>();
        }
    }

    void Update()
    {
        Action[] now;
        lock (pending) { now = pending.ToArray(); pending.Clear(); }
        foreach (Action a in now)
        {
            try { a(); }
            catch (Exception ex) { Debug.LogError(ex.ToString()); }
        }
    }

    // file:// URL of a 1x1 white PNG, written once under the persistent data folder.
    public static string BlankImageUrl
    {
        get
        {
            if (blankUrl != null) return blankUrl;
            string path = PhoneFile("blank.png");
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, Convert.FromBase64String(
                    "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg=="));
            }
            return blankUrl = new Uri(path).AbsoluteUri;
        }
    }

    // A file of the phone under persistentDataPath/PluginStandIns.
    public static string PhoneFile(string name) { return Path.Combine(Application.persistentDataPath, "PluginStandIns", name); }

    // What an account keeps, as JSON in its phone file: read at start (new when there is none), written when it changes.
    public static T ReadKept<T>(string name) where T : new()
    {
        string path = PhoneFile(name);
        return File.Exists(path) ? Newtonsoft.Json.JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : new T();
    }

    public static void WriteKept(string name, object value)
    {
        string path = PhoneFile(name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, Newtonsoft.Json.JsonConvert.SerializeObject(value));
    }

    // A stable id for the person using this machine (for local sign-ins).
    public static string LocalUserId(string salt)
    {
        string s = salt + "|" + Environment.UserName + "|" + Environment.MachineName;
        ulong h = 14695981039346656037UL;
        foreach (char c in s) { h ^= c; h *= 1099511628211UL; }
        return (h % 9000000000000000UL + 1000000000000000UL).ToString();
    }
}
