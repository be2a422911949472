// Stand-in for UnityEngine.Object: name, Unity's null rules after Destroy, Instantiate as a deep clone of a GameObject tree,
// Destroy at the end of the frame, DontDestroyOnLoad, FindObjectOfType(s) over the live scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;
        static int nextId;
        readonly int instanceId = ++nextId;

        public virtual string name { get => objectName; set => objectName = value; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => instanceId;
        public override string ToString() => (name ?? "") + " (" + GetType().Name + ")";
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && destroyed);
        public override int GetHashCode() => instanceId;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null)) return;
            Host.QueueDestroy(obj, delay);
        }
        public static void DestroyImmediate(Object obj) { if (!ReferenceEquals(obj, null)) Host.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            // Any object inside a hierarchy marks its root here. Unity applies DontDestroyOnLoad
            // only to root GameObjects or components on them, and for other objects it only logs a
            // warning.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in Host.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                // When the requested type is Object itself, this adds each active GameObject and
                // skips its components, while Unity returns the components as well.
                if (type.IsAssignableFrom(typeof(GameObject))) { found.Add(go); continue; }
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabled)) found.Add(c);
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var copy = Instantiate((Object)original, position, rotation);
            var go = copy as GameObject ?? ((Component)copy).gameObject;
            go.transform.SetParent(parent, true);
            return (T)copy;
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var copy = Clone(original, null, false);
            var t = (copy as GameObject ?? ((Component)copy).gameObject).transform;
            t.position = position; t.rotation = rotation;
            Host.AwakeTree(t.gameObject);
            return copy;
        }
        public static Object Instantiate(Object original) => Instantiate(original, null);
        public static Object Instantiate(Object original, Transform parent)
        {
            var copy = Clone(original, parent, true);
            if (copy is GameObject g) Host.AwakeTree(g);
            else if (copy is Component c) Host.AwakeTree(c.gameObject);
            return copy;
        }

        static Object Clone(Object original, Transform parent, bool keepLocal)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                var srcGo = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var copy = CloneTree(srcGo, map);
                copy.name = srcGo.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, false);
                else Host.AddRoot(copy);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
                return original is GameObject ? copy : (Object)map[original];
            }
            var plain = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, plain, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            plain.name = original.name + "(Clone)";
            return plain;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, true) { tag = src.tag, layer = src.layer };
            go.activeSelfValue = src.activeSelf;
            map[src] = go;
            var t = go.transform; var st = src.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            map[st] = t;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                if (nc is Behaviour nb) nb.enabledValue = ((Behaviour)c).enabledValue;
                map[c] = nc;
            }
            foreach (Transform child in st)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(t, false);
            }
            return go;
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var type = src.GetType(); type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                bool engine = type.Assembly == typeof(Object).Assembly;
                if (type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) continue;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && !Serialized.IsSerialized(f)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, engine));
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool engine)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
            if (t.IsArray)
            {
                var a = (Array)v; var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, engine), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) l.Add(CopyValue(e, map, engine));
                return l;
            }
            if (t.IsValueType) return v;
            if (!t.IsSerializable && !engine) return null;
            if (!t.IsSerializable || t.Namespace?.StartsWith("System") == true) return v;
            if (map.TryGetValue(v, out var done)) return done;
            var copy = Activator.CreateInstance(t, true);
            map[v] = copy;
            CopyFields(v, copy, map);
            return copy;
        }
    }

    /// <summary>
    /// Only five members are defined. Unity's HideFlags also has DontSaveInEditor (4), NotEditable
    /// (8), DontSaveInBuild (16) and DontUnloadUnusedAsset (32), whose bits make up DontSave and
    /// HideAndDontSave.
    /// </summary>
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }
}
