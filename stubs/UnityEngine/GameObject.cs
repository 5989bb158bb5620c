// Stand-in for UnityEngine.GameObject: name, tag, layer, active state, components, Find, tags, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal readonly Transform tf;
        internal bool activeSelfF = true;
        internal bool dontDestroy, isAsset;
        string tagF = "Untagged";

        public GameObject(string name) : this(name, false) { EngineLoop.AddSceneOrAsset(this); }
        internal GameObject(string name, bool _)
        {
            nm = name ?? "";
            tf = new Transform { go = this };
            comps.Add(tf);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return tf; } }
        public string tag { get { return tagF; } set { tagF = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfF; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfF || destroyed) return false;
                var p = tf.parentT;
                return p == null ? !isAsset : p.go.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfF == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfF = value;
            bool now = activeInHierarchy;
            if (was != now) { if (now) EngineLoop.Activate(this); else EngineLoop.Deactivate(this); }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return tf;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            EngineLoop.Register(c);
            if (activeInHierarchy) EngineLoop.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t && !c.destroyed) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in comps) if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return comps.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var g in Walk(includeInactive)) { var c = g.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var r = new List<T>();
            foreach (var g in Walk(includeInactive)) r.AddRange(g.GetComponents<T>());
            return r.ToArray();
        }

        // Pre-order walk of this object and its children (only active ones unless includeInactive).
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var ch in tf.children.ToArray())
                foreach (var g in ch.go.Walk(includeInactive)) yield return g;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in comps.ToArray())
                if (!c.destroyed && !(c is Transform)) any |= EngineLoop.Send(c, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Scene search: active objects of the loaded scene and of DontDestroyOnLoad.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (var r in EngineLoop.roots.ToArray())
                    foreach (var g in r.Walk(false)) if (g.nm == name) return g;
                return null;
            }
            bool anchored = name[0] == '/';
            var parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            var rest = string.Join("/", parts.Skip(1));
            foreach (var r in EngineLoop.roots.ToArray())
                foreach (var g in anchored ? new[] { r } : r.Walk(false))
                {
                    if (g.nm != parts[0] || !g.activeInHierarchy) continue;
                    var t = rest.Length == 0 ? g.tf : g.tf.Find(rest);
                    if (t != null && t.go.activeInHierarchy) return t.go;
                }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var r in EngineLoop.roots.ToArray())
                foreach (var g in r.Walk(false)) if (g.tagF == tag) return g;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            foreach (var r in EngineLoop.roots.ToArray())
                foreach (var g in r.Walk(false)) if (g.tagF == tag) l.Add(g);
            return l.ToArray();
        }
    }
}
