// Stand-in for NGUI's EventDelegate: a callback kept in a widget's list (onClick, onChange…), either a delegate
// or a method named on a target script (with parameters), run by reflection. Serializable, as NGUI's is, so a cloned
// prefab's link calls the clone's script.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [System.Serializable]
    public class Parameter
    {
        public Object obj;
        public string field;
        object mValue;
        bool mHasValue;
        public Parameter() { }
        public Parameter(Object obj, string field) { this.obj = obj; this.field = field; }
        public Parameter(object value) { this.value = value; }
        public object value
        {
            get
            {
                if (mHasValue) return mValue;
                if (obj == null || string.IsNullOrEmpty(@field)) return obj;
                var t = obj.GetType();
                var f = t.GetField(@field);
                return f != null ? f.GetValue(obj) : t.GetProperty(@field)?.GetValue(obj);
            }
            set { mValue = value; mHasValue = true; }
        }
    }

    public MonoBehaviour target;
    public string methodName;
    public Parameter[] parameters;
    readonly Callback mCallback;

    public EventDelegate() { }
    public EventDelegate(Callback call) { mCallback = call; }
    public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

    public bool Execute()
    {
        if (mCallback != null)
        {
            if (mCallback.Target is Object o && o == null) return false;
            mCallback();
            return true;
        }
        if (target == null || string.IsNullOrEmpty(methodName)) return false;
        int n = parameters?.Length ?? 0;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var m = t.GetMethods(flags).FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == n);
            if (m == null) continue;
            m.Invoke(target, parameters?.Select(p => p.value).ToArray());
            return true;
        }
        Debug.LogError("EventDelegate: no method " + methodName + " on " + target.GetType().Name);
        return false;
    }

    /// <summary>
    /// NGUI's version catches and logs an exception from each delegate and removes oneShot
    /// delegates after they run. This stub does neither, so an exception from one delegate stops
    /// the rest of the list from running.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count; ++i) list[i]?.Execute();
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        foreach (var d in list) if (d.mCallback != null && d.mCallback == callback) return d;
        var e = new EventDelegate(callback);
        list.Add(e);
        return e;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback) =>
        list != null && list.RemoveAll(d => d.mCallback != null && d.mCallback == callback) > 0;
}
