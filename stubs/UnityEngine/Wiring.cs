// Stands in for the Unity editor's inspector work, since there are no scenes or prefabs: fills each null serialized field
// of a built object's scripts as the editor would have wired it. Engine and library types take the one on a
// child named after the field, or on the object, or a new child named after the field; game types (with gameTypes) take
// the child named after the field, else the instance the scene holds, else a new inactive child carrying one (a template).
// Fields hidden from the inspector ([HideInInspector]) are left alone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Wiring
    {
        const int MaxDepth = 3;

        public static bool IsLibraryType(Type t) => t.Assembly == typeof(Object).Assembly;

        public static void Wire(GameObject go, bool gameTypes) => Wire(go, gameTypes, 0);
        static void Wire(GameObject go, bool gameTypes, int depth)
        {
            foreach (var c in go.components.ToList())
            {
                if (IsLibraryType(c.GetType())) continue;
                var fields = Serialized.Fields(c.GetType()).Where(f => !f.IsDefined(typeof(HideInInspector), true)).ToList();
                foreach (var f in fields)
                {
                    if (f.IsDefined(typeof(HideInInspector), true) || f.GetValue(c) is object v && !(v is Object o && !o)) continue;
                    var t = f.FieldType;
                    object value = null;
                    if (t == typeof(GameObject)) value = Child(go, f.Name, null, depth, gameTypes, true)?.gameObject;
                    else if (t == typeof(Transform)) value = Child(go, f.Name, null, depth, gameTypes, true);
                    else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && IsLibraryType(t))
                    {
                        var named = go.transform.Find(f.Name)?.GetComponent(t);
                        bool single = fields.Count(x => x.FieldType == t) == 1;
                        value = named ?? (single ? go.GetComponent(t) : null) ?? Child(go, f.Name, t, depth, gameTypes, true)?.GetComponent(t);
                    }
                    else if (gameTypes && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType)
                    {
                        value = go.transform.Find(f.Name)?.GetComponent(t) ?? Host.AllGameObjects().Where(g => !g.destroyed).Select(g => g.GetComponent(t)).FirstOrDefault(x => x != null && x != c)
                                ?? Child(go, f.Name, t, depth, gameTypes, false)?.GetComponent(t);
                    }
                    else if (gameTypes && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
                        value = Resources.Load(t.Name, t);
                    if (value != null) f.SetValue(c, value);
                }
            }
        }

        static Transform Child(GameObject go, string name, Type component, int depth, bool gameTypes, bool active)
        {
            if (depth >= MaxDepth) return null;
            var child = go.transform.Find(name);
            if (child == null)
            {
                var cgo = new GameObject(name, true);
                cgo.activeSelfValue = active;
                cgo.transform.SetParent(go.transform, false);
                cgo.layer = go.layer;
                child = cgo.transform;
            }
            if (component != null && child.GetComponent(component) == null)
            {
                child.gameObject.AddComponent(component);
                Wire(child.gameObject, gameTypes, depth + 1);
            }
            return child;
        }
    }

    public static partial class Host
    {
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        /// <summary>The game or library class of that name (a prefab's component list names them so).</summary>
        public static Type FindType(string name)
        {
            if (typeCache.TryGetValue(name, out var t)) return t;
            t = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !a.FullName.StartsWith("System") && !a.FullName.StartsWith("Microsoft"))
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                .Where(x => x.Name == name || x.FullName == name).OrderBy(x => typeof(Object).IsAssignableFrom(x) ? 0 : 1).FirstOrDefault();
            return typeCache[name] = t;
        }
    }
}
