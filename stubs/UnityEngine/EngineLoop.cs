// Stand-in for the Unity player loop: lifecycle messages, the frame order, coroutines, Invoke, destroys, triggers, scene loads.
// EngineLoop's public members are the host API (only the host and tests call them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Routine, Async }
        internal sealed class PendingInvoke { public MonoBehaviour owner; public string method; public float at; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // Host API.
        public static bool QuitRequested { get; internal set; }
        public static IReadOnlyList<GameObject> Roots { get { return roots.ToArray(); } }
        public static bool IsDontDestroyOnLoad(GameObject go) { return go != null && go.tf.root.go.dontDestroy; }
        public static void ApplicationPause(bool paused)
        {
            foreach (var b in behaviours.ToArray())
                if (b.isActiveAndEnabled)
                {
                    var m = Messages.Of(b.GetType());
                    Call(b, m.OnApplicationPause, paused);
                    Call(b, m.OnApplicationFocus, !paused);
                }
        }

        public static void Frame()
        {
            Time.Advance();
            Input.NextFrame();
            foreach (var b in behaviours.ToArray())
                if (!b.started && b.awakened && b.isActiveAndEnabled) { b.started = true; Call(b, Messages.Of(b.GetType()).Start); }
            foreach (var b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) Call(b, Messages.Of(b.GetType()).Update);
            RunInvokes();
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.wait != Wait.EndOfFrame && Ready(c)) Step(c);
            foreach (var b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) Call(b, Messages.Of(b.GetType()).LateUpdate);
            CheckTriggers();
            int f = Time.frameCount;
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.wait == Wait.EndOfFrame && c.waitFrame <= f) Step(c);
            coroutines.RemoveAll(c => c.done);
            RunDestroys();
            SceneManager.LoadPending();
        }

        // --- scene membership ---
        internal static void AddRoot(GameObject g) { if (!roots.Contains(g)) roots.Add(g); }
        internal static void RemoveRoot(GameObject g) { roots.Remove(g); }
        internal static int buildingAssets;
        // Objects made while the host builds a prefab are assets: out of the scene, never awakened.
        internal static void AddSceneOrAsset(GameObject g) { if (buildingAssets > 0) g.isAsset = true; else AddRoot(g); }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour b) behaviours.Add(b);
            else if (c is Collider k) colliders.Add(k);
        }
        internal static void Register(GameObject tree)
        {
            foreach (var g in tree.Walk(true)) foreach (var c in g.comps) if (!(c is Transform)) Register(c);
        }

        // --- lifecycle ---
        internal static void Wake(Component c)
        {
            if (c.destroyed) return;
            var m = Messages.Of(c.GetType());
            if (!c.awakened) { c.awakened = true; Call(c, m.Awake); }
            if (!c.destroyed && c.EnabledCore && c.go.activeInHierarchy) Call(c, m.OnEnable);
        }

        internal static void Activate(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
            {
                if (!g.activeInHierarchy) return;
                if (!(c is Transform)) Wake(c);
            }
            foreach (var ch in g.tf.children.ToArray())
                if (ch.go.activeSelfF && ch.parentT == g.tf && g.activeInHierarchy) Activate(ch.go);
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (var ch in g.tf.children.ToArray())
                if (ch.go.activeSelfF && !ch.go.destroyed) Deactivate(ch.go);
            foreach (var c in g.comps.ToArray())
            {
                if (c.destroyed || c is Transform) continue;
                if (c.awakened && c.EnabledCore) Call(c, Messages.Of(c.GetType()).OnDisable);
                if (c is MonoBehaviour b) b.StopAllCoroutines();
            }
        }

        internal static void ScheduleDestroy(Object o, float t) { destroys.Add((o, Time.time + Math.Max(0f, t))); }

        static void RunDestroys()
        {
            if (destroys.Count == 0) return;
            var due = destroys.Where(d => d.at <= Time.time).ToList();
            destroys.RemoveAll(d => d.at <= Time.time);
            foreach (var d in due) if (d.obj) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) Deactivate(g);
                if (g.tf.parentT != null) g.tf.parentT.children.Remove(g.tf); else RemoveRoot(g);
                Kill(g);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                if (c.awakened && c.EnabledCore && c.go.activeInHierarchy) Call(c, Messages.Of(c.GetType()).OnDisable);
                if (c.awakened) Call(c, Messages.Of(c.GetType()).OnDestroy);
                Forget(c);
                c.go.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Kill(GameObject g)
        {
            foreach (var ch in g.tf.children.ToArray()) Kill(ch.go);
            foreach (var c in g.comps.ToArray())
                if (c.awakened && !(c is Transform)) Call(c, Messages.Of(c.GetType()).OnDestroy);
            foreach (var c in g.comps) Forget(c);
            g.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour b)
            {
                behaviours.Remove(b);
                foreach (var k in coroutines) if (k.owner == b) k.Stop();
                invokes.RemoveAll(i => i.owner == b);
            }
            else if (c is Collider k) colliders.Remove(k);
        }

        internal static void Quit()
        {
            foreach (var b in behaviours.ToArray()) if (b.isActiveAndEnabled) Call(b, Messages.Of(b.GetType()).OnApplicationQuit);
            QuitRequested = true;
        }

        // --- messages ---
        internal static object Call(Component target, MethodInfo m, object arg = null)
        {
            if (m == null || target.destroyed) return null;
            try
            {
                var r = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && target is MonoBehaviour b && b.go.activeInHierarchy) b.StartCoroutine(e);
                return r;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            catch (Exception ex) { Debug.LogException(ex); }
            return null;
        }

        internal static bool Send(Component c, string name, object arg)
        {
            var m = arg != null ? Messages.Find(c.GetType(), name, 1) ?? Messages.Find(c.GetType(), name, 0)
                                : Messages.Find(c.GetType(), name, 0) ?? Messages.Find(c.GetType(), name, 1);
            if (m == null) return false;
            Call(c, m, arg);
            return true;
        }

        internal sealed class Messages
        {
            public MethodInfo Awake, Start, Update, LateUpdate, OnEnable, OnDisable, OnDestroy,
                OnApplicationPause, OnApplicationFocus, OnApplicationQuit, OnTriggerEnter;
            static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
            static readonly Dictionary<(Type, string, int), MethodInfo> found = new Dictionary<(Type, string, int), MethodInfo>();

            public static Messages Of(Type t)
            {
                if (cache.TryGetValue(t, out var m)) return m;
                m = new Messages
                {
                    Awake = Find(t, "Awake", 0), Start = Find(t, "Start", 0), Update = Find(t, "Update", 0),
                    LateUpdate = Find(t, "LateUpdate", 0), OnEnable = Find(t, "OnEnable", 0), OnDisable = Find(t, "OnDisable", 0),
                    OnDestroy = Find(t, "OnDestroy", 0), OnApplicationQuit = Find(t, "OnApplicationQuit", 0),
                    OnApplicationPause = Find(t, "OnApplicationPause", 1) ?? Find(t, "OnApplicationPause", 0),
                    OnApplicationFocus = Find(t, "OnApplicationFocus", 1) ?? Find(t, "OnApplicationFocus", 0),
                    OnTriggerEnter = Find(t, "OnTriggerEnter", 1),
                };
                return cache[t] = m;
            }

            // A method by name on the script's own classes (any access, base classes too); argCount -1 = any.
            public static MethodInfo Find(Type t, string name, int argCount)
            {
                var key = (t, name, argCount);
                if (found.TryGetValue(key, out var r)) return r;
                for (var b = t; b != null && b != typeof(MonoBehaviour) && b != typeof(Behaviour) && b != typeof(Component) && b != typeof(Object) && r == null; b = b.BaseType)
                    foreach (var m in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !m.IsGenericMethodDefinition && (argCount < 0 || m.GetParameters().Length == argCount)) { r = m; break; }
                return found[key] = r;
            }
        }

        // --- coroutines ---
        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case Wait.NextFrame: return Time.frameCount > c.waitFrame;
                case Wait.Seconds: return Time.frameCount > c.waitFrame && Time.time >= c.waitUntil;
                case Wait.Routine: return ((Coroutine)c.waitObj).done;
                case Wait.Async: return ((AsyncOperation)c.waitObj).isDone;
            }
            return false;
        }

        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { Finish(c); return; }
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(c); return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                c.waitFrame = Time.frameCount;
                c.waitObj = null;
                switch (y)
                {
                    case null: c.wait = Wait.NextFrame; return;
                    case WaitForSeconds w: c.wait = Wait.Seconds; c.waitUntil = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: c.wait = Wait.EndOfFrame; return;
                    case Coroutine r:
                        if (r.done) { c.wait = Wait.NextFrame; return; }
                        c.wait = Wait.Routine; c.waitObj = r; (r.waiters ??= new List<Coroutine>()).Add(c); return;
                    case AsyncOperation a: c.wait = Wait.Async; c.waitObj = a; return;
                    case IEnumerator e: c.stack.Push(e); continue;
                    default: c.wait = Wait.NextFrame; return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            c.Stop();
            if (c.waiters == null) return;
            foreach (var w in c.waiters.ToArray())
                if (!w.done && w.wait == Wait.Routine && w.waitObj == c) Step(w);
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.at > Time.time) continue;
                if (!invokes.Contains(i)) continue;
                invokes.Remove(i);
                if (!i.owner) continue;
                var m = Messages.Find(i.owner.GetType(), i.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Call(i.owner, m);
            }
        }

        // --- triggers: BoxCollider bounds in world space, rotation ignored ---
        static void CheckTriggers()
        {
            if (colliders.Count < 2 && touching.Count == 0) return;
            var live = colliders.Where(k => k.enabled && k.go.activeInHierarchy).ToArray();
            var recv = live.Select(Receives).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            var hits = new List<(Collider, Collider)>();
            if (recv.Any(r => r))
            {
                var bounds = live.Select(k => k.WorldBounds()).ToArray();
                for (int i = 0; i < live.Length; i++)
                {
                    if (!recv[i]) continue;
                    for (int j = 0; j < live.Length; j++)
                    {
                        if (j == i || recv[j] && j < i || live[i].go == live[j].go) continue;
                        if (!bounds[i].Intersects(bounds[j])) continue;
                        var pair = i < j ? (live[i], live[j]) : (live[j], live[i]);
                        if (now.Add(pair) && !touching.Contains(pair)) hits.Add(pair);
                    }
                }
            }
            touching = now;
            foreach (var (a, b) in hits)
            {
                SendTrigger(a.go, b);
                SendTrigger(b.go, a);
            }
        }

        static bool Receives(Collider k)
        {
            foreach (var c in k.go.comps) if (c is MonoBehaviour && Messages.Of(c.GetType()).OnTriggerEnter != null) return true;
            return false;
        }

        static void SendTrigger(GameObject g, Collider other)
        {
            if (g.destroyed || !g.activeInHierarchy) return;
            foreach (var c in g.comps.ToArray())
                if (c is MonoBehaviour b) Call(b, Messages.Of(b.GetType()).OnTriggerEnter, other); // sent to disabled scripts too, as Unity
        }
    }
}
