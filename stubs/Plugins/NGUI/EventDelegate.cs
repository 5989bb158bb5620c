// Stand-in for NGUI's EventDelegate: a serialisable "target + method name" call, or a plain callback.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
        public string field;
        [NonSerialized] object mValue;
        [NonSerialized] public Type expectedType = typeof(void);

        public Parameter() { }
        public Parameter(UnityEngine.Object obj, string field) { this.obj = obj; this.field = field; }
        public Parameter(object val) { mValue = val; }

        // The fixed value, else the field/property `field` of obj, else obj itself.
        public object value
        {
            get
            {
                if (mValue != null) return mValue;
                if (obj != null && !string.IsNullOrEmpty(this.field))
                {
                    const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                    for (Type t = obj.GetType(); t != null; t = t.BaseType)
                    {
                        PropertyInfo p = t.GetProperty(this.field, f | BindingFlags.DeclaredOnly);
                        if (p != null) return p.GetValue(obj, null);
                        FieldInfo fi = t.GetField(this.field, f | BindingFlags.DeclaredOnly);
                        if (fi != null) return fi.GetValue(obj);
                    }
                    return null;
                }
                if (obj != null) return obj;
                return null;
            }
            set { mValue = value; }
        }
    }

    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [SerializeField] Parameter[] mParameters;
    public bool oneShot = false;

    [NonSerialized] Callback mCachedCallback;
    [NonSerialized] MethodInfo mMethod;

    public EventDelegate() { }
    public EventDelegate(Callback call) { mCachedCallback = call; }
    public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

    public MonoBehaviour target { get { return mTarget; } set { mTarget = value; mMethod = null; mParameters = null; } }
    public string methodName { get { return mMethodName; } set { mMethodName = value; mMethod = null; mParameters = null; } }

    // One Parameter per argument of the target method, as NGUI caches them.
    public Parameter[] parameters { get { Cache(); return mParameters; } }

    public bool isValid { get { return mCachedCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }

    bool Cache()
    {
        if (mCachedCallback != null) return true;
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        if (mMethod == null)
        {
            const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(f))
                    if (m.Name == mMethodName && (mMethod == null || (mParameters != null && m.GetParameters().Length == mParameters.Length))) mMethod = m;
            if (mMethod == null) { Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType()); return false; }
            ParameterInfo[] info = mMethod.GetParameters();
            if (mParameters == null || mParameters.Length != info.Length)
            {
                mParameters = new Parameter[info.Length];
                for (int i = 0; i < info.Length; i++) mParameters[i] = new Parameter();
            }
            for (int i = 0; i < info.Length; i++) if (mParameters[i] != null) mParameters[i].expectedType = info[i].ParameterType;
        }
        return true;
    }

    public bool Execute()
    {
        if (!Cache()) return false;
        if (mCachedCallback != null) { mCachedCallback(); return true; }
        object[] args = null;
        if (mParameters != null && mParameters.Length > 0)
        {
            args = new object[mParameters.Length];
            for (int i = 0; i < args.Length; i++)
            {
                object v = mParameters[i] != null ? mParameters[i].value : null;
                Type t = mParameters[i] != null ? mParameters[i].expectedType : null;
                if (v == null && t != null && t.IsValueType) v = Activator.CreateInstance(t);
                args[i] = v;
            }
        }
        try { mMethod.Invoke(mTarget, args); }
        catch (TargetInvocationException ex) { throw ex.InnerException ?? ex; }
        return true;
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return !isValid;
        if (obj is Callback cb) return mCachedCallback != null && mCachedCallback.Equals(cb);
        if (obj is EventDelegate d)
        {
            if (mCachedCallback != null || d.mCachedCallback != null) return Equals(mCachedCallback, d.mCachedCallback);
            return mTarget == d.mTarget && mMethodName == d.mMethodName;
        }
        return false;
    }

    public override int GetHashCode() { return mCachedCallback != null ? mCachedCallback.GetHashCode() : (mMethodName ?? "").GetHashCode(); }

    public override string ToString()
    {
        if (mCachedCallback != null) return mCachedCallback.Method.Name;
        return mTarget != null ? mTarget.GetType() + "/" + mMethodName : "[delegate]";
    }

    // Runs every delegate of the list; one-shot ones are removed after running.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count;)
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                try { del.Execute(); }
                catch (Exception ex) { Debug.LogError(ex.ToString()); }
                if (i >= list.Count) break;
                if (list[i] != del) continue;
                if (del.oneShot) { list.RemoveAt(i); continue; }
            }
            ++i;
        }
    }

    public static bool IsValid(List<EventDelegate> list)
    {
        if (list != null) foreach (EventDelegate d in list) if (d != null && d.isValid) return true;
        return false;
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        EventDelegate del = new EventDelegate(callback);
        list.Clear();
        list.Add(del);
        return del;
    }

    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null) return;
        list.Clear();
        list.Add(del);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) return null;
        foreach (EventDelegate d in list) if (d != null && d.Equals(callback)) return d;
        EventDelegate ed = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(ed);
        return ed;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }

    // Adds a copy (sharing the Parameter objects), unless an equal delegate is there already.
    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (ev.mCachedCallback != null || ev.mTarget == null || string.IsNullOrEmpty(ev.mMethodName)) { Add(list, ev.mCachedCallback, oneShot); return; }
        if (list == null) return;
        foreach (EventDelegate d in list) if (d != null && d.Equals(ev)) return;
        EventDelegate copy = new EventDelegate(ev.mTarget, ev.mMethodName) { oneShot = oneShot };
        if (ev.mParameters != null && ev.mParameters.Length > 0) copy.mParameters = (Parameter[])ev.mParameters.Clone();
        list.Add(copy);
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list != null) for (int i = 0; i < list.Count; i++) if (list[i] != null && list[i].Equals(callback)) { list.RemoveAt(i); return true; }
        return false;
    }

    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        if (list != null) for (int i = 0; i < list.Count; i++) if (list[i] != null && list[i].Equals(ev)) { list.RemoveAt(i); return true; }
        return false;
    }
}
