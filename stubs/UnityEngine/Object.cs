// Stand-in for UnityEngine.Object: names, Unity's fake null, Destroy, DontDestroyOnLoad, Instantiate (serialised deep copy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal string nm = "";

        public string name
        {
            get { var c = this as Component; return c != null && c.go != null ? c.go.nm : nm; }
            set { var c = this as Component; if (c != null && c.go != null) c.go.nm = value; else nm = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public override bool Equals(object o) { return o is Object x ? this == x : (o == null && destroyed); }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj) EngineLoop.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (obj) EngineLoop.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.go;
            if (go != null) go.tf.root.go.dontDestroy = true;
        }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, true); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, false); }
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return Cloner.Clone(original, parent, worldPositionStays, false); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }

        internal Object ShallowCopy() { var o = (Object)MemberwiseClone(); o.destroyed = false; return o; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    // Copies objects the way Unity's serialiser does for Instantiate ([Serializable]/[NonSerialized] flags read as Unity does).
#pragma warning disable SYSLIB0050
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldStays, bool keepWorld)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.go;
            if (srcGo == null)
            {
                var copy = original.ShallowCopy();
                copy.nm = original.nm + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            var root = CopyTree(srcGo, map, pairs);
            root.nm = srcGo.nm + "(Clone)";
            foreach (var p in pairs) CopyFields(p.src, p.dst, map);
            var st = srcGo.tf; var t = root.tf;
            if (parent == null)
            {
                EngineLoop.AddSceneOrAsset(root);
                if (keepWorld) { t.lp = st.position; t.lr = st.rotation; }
            }
            else
            {
                t.parentT = parent; parent.children.Add(t);
                if (worldStays) { t.position = st.position; t.rotation = st.rotation; }
            }
            EngineLoop.Register(root);
            if (root.activeInHierarchy) EngineLoop.Activate(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CopyTree(GameObject s, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var d = new GameObject(s.nm, false);
            d.tag = s.tag; d.layer = s.layer; d.activeSelfF = s.activeSelfF;
            map[s] = d;
            d.tf.lp = s.tf.lp; d.tf.lr = s.tf.lr; d.tf.ls = s.tf.ls;
            map[s.tf] = d.tf;
            foreach (var c in s.comps)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = d; n.nm = c.nm; d.comps.Add(n);
                map[c] = n; pairs.Add((c, n));
            }
            foreach (var ch in s.tf.children)
            {
                var cd = CopyTree(ch.go, map, pairs);
                cd.tf.parentT = d.tf; d.tf.children.Add(cd.tf);
            }
            return d;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly object skip = new object();

        static FieldInfo[] SerializedFields(Type t)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(t, out var fs)) return fs;
                var list = new List<FieldInfo>();
                for (var b = t; b != null && b != typeof(Object) && b != typeof(object); b = b.BaseType)
                    foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || f.IsLiteral) continue;
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (!Serializable(f.FieldType, 0)) continue;
                        list.Add(f);
                    }
                return fieldCache[t] = list.ToArray();
            }
        }

        static bool Serializable(Type t, int depth)
        {
            if (depth > 2) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], depth + 1);
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsGenericTypeDefinition;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = CopyValue(f.GetValue(src), map, depth);
                if (v != skip) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Object o) return map.TryGetValue(o, out var r) ? r : o;
            if (depth > 10) return skip;
            if (t.IsArray)
            {
                var a = (Array)v; var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), map, depth + 1); if (e != skip) n.SetValue(e, i); }
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)v; var n = (IList)Activator.CreateInstance(t);
                foreach (var e in l) { var c = CopyValue(e, map, depth + 1); n.Add(c == skip ? null : c); }
                return n;
            }
            if (t.IsValueType && t.Namespace == "UnityEngine") return v;
            if (!Serializable(t, 0)) return skip;
            object copy;
            try { copy = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
#pragma warning restore SYSLIB0050
}
