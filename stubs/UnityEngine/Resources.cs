// Stand-in for UnityEngine.Resources, ScriptableObject and TextAsset. Resources.Load reads the game's shipped data under
// Resources/ (copied next to the program): `<path>.json` fills a ScriptableObject's serialized fields (or describes a prefab:
// {"name": "...", "tag"/"layer": "...", "components": ["GameComponent", …], "fields": {"GameComponent": {field values}}}; a prefab field
// may name another shipped prefab); `<path>.txt`/`.bytes`/`.json`
// is a TextAsset (a TextAsset field in such data names one). Art and anything else
// it cannot have comes back as a blank placeholder of the asked type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Load caches one object per path and requested type. Make tries text files for a TextAsset,
    /// then JSON. JSON for a ScriptableObject is filled by Data.Fill, then FillDefaults, then Awake
    /// and OnEnable. Other JSON goes through Data.Read, which builds prefabs and loads nested
    /// references back through Resources.Load. With no file, a placeholder is returned where Unity
    /// would give null.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            Serialized.FillDefaults(so);
            Host.Find(type, "Awake", 0)?.Invoke(so, null);
            Host.Find(type, "OnEnable", 0)?.Invoke(so, null);
            return so;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        /// <summary>
        /// Unity returns the raw file bytes. Here the text is encoded again as UTF-8, and .bytes
        /// files are read as text, so binary content does not come back unchanged.
        /// </summary>
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
        public TextAsset(string text) { this.text = text; }
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, null);
        public static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out var hit) && hit) return hit;
            return cache[(path, type)] = Make(path, type);
        }
        /// <summary>
        /// Unlike Unity, this frees nothing. It only drops the cache entries, so the next Load of
        /// that path builds a new object.
        /// </summary>
        public static void UnloadAsset(Object asset) { foreach (var k in cache.Where(p => ReferenceEquals(p.Value, asset)).Select(p => p.Key).ToList()) cache.Remove(k); }

        static string FileFor(string path, params string[] extensions) =>
            extensions.Select(e => Path.Combine(Host.ResourcesFolder, path + e)).FirstOrDefault(File.Exists);

        static Object Make(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(TextAsset)) { var f = FileFor(path, ".txt", ".json", ".bytes"); return f == null ? null : new TextAsset(File.ReadAllText(f)) { name = name }; }
            var json = FileFor(path, ".json");
            if (json != null)
            {
                var root = JsonDocument.Parse(File.ReadAllText(json)).RootElement;
                var t = type ?? Host.FindType(name);
                if (t != null && typeof(ScriptableObject).IsAssignableFrom(t))
                {
                    var so = (ScriptableObject)Activator.CreateInstance(t, true);
                    so.name = name;
                    Data.Fill(so, root);
                    Serialized.FillDefaults(so);
                    Host.Find(t, "Awake", 0)?.Invoke(so, null);
                    Host.Find(t, "OnEnable", 0)?.Invoke(so, null);
                    return so;
                }
                return Data.Read(root, type ?? typeof(GameObject)) as Object;
            }
            return Data.Placeholder(name, type ?? typeof(GameObject));
        }
    }

    // Reads the shipped JSON data into the game's serialized fields.
    static class Data
    {
        public static void Fill(object target, JsonElement obj)
        {
            var fields = Serialized.Fields(target.GetType()).ToList();
            foreach (var p in obj.EnumerateObject())
            {
                var f = fields.FirstOrDefault(x => x.Name == p.Name);
                if (f != null) f.SetValue(target, Read(p.Value, f.FieldType));
            }
        }

        public static object Read(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            var u = Nullable.GetUnderlyingType(t) ?? t;
            if (u == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
            if (u.IsEnum)
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(u, e.GetString().Replace('|', ','), true) : Enum.ToObject(u, e.GetInt64());
            if (u == typeof(bool)) return e.GetBoolean();
            if (u.IsPrimitive || u == typeof(decimal)) return Convert.ChangeType(e.GetDouble(), u);
            if (u == typeof(Vector2)) return new Vector2(Num(e, "x"), Num(e, "y"));
            if (u == typeof(Vector3)) return new Vector3(Num(e, "x"), Num(e, "y"), Num(e, "z"));
            if (u == typeof(Color)) return new Color(Num(e, "r"), Num(e, "g"), Num(e, "b"), e.TryGetProperty("a", out _) ? Num(e, "a") : 1f);
            if (u.IsArray)
            {
                var items = e.EnumerateArray().Select(x => Read(x, u.GetElementType())).ToArray();
                var a = Array.CreateInstance(u.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                return a;
            }
            if (u.IsGenericType && u.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(u);
                foreach (var x in e.EnumerateArray()) l.Add(Read(x, u.GetGenericArguments()[0]));
                return l;
            }
            if (typeof(GameObject) == u || typeof(Component).IsAssignableFrom(u))
            {
                var go = e.ValueKind == JsonValueKind.Object ? Prefab(e) : Resources.Load<GameObject>(e.GetString());
                return u == typeof(GameObject) ? go : go.GetComponent(u) ?? go.AddComponent(u);
            }
            if ((typeof(ScriptableObject).IsAssignableFrom(u) || u == typeof(TextAsset)) && e.ValueKind == JsonValueKind.String) return Resources.Load(e.GetString(), u);
            if (typeof(Object).IsAssignableFrom(u)) return Placeholder(e.ValueKind == JsonValueKind.String ? e.GetString() : u.Name, u);
            var obj = Activator.CreateInstance(u, true);
            Fill(obj, e);
            Serialized.FillDefaults(obj);
            return obj;
        }
        static float Num(JsonElement e, string n) => e.TryGetProperty(n, out var v) ? v.GetSingle() : 0f;

        // A prefab asset: a GameObject outside the scene carrying the listed game components, its engine fields wired.
        static GameObject Prefab(JsonElement e)
        {
            var go = new GameObject(e.GetProperty("name").GetString(), true) { asset = true };
            if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("layer", out var layer)) go.layer = LayerMask.NameToLayer(layer.GetString());
            if (e.TryGetProperty("components", out var comps))
                foreach (var c in comps.EnumerateArray())
                {
                    var t = Host.FindType(c.GetString());
                    if (t == null) Debug.LogWarning("Prefab " + go.name + ": no component type " + c.GetString());
                    else if (go.GetComponent(t) == null) go.AddComponent(t);
                }
            if (e.TryGetProperty("fields", out var fields))
                foreach (var f in fields.EnumerateObject())
                    if (Host.FindType(f.Name) is Type t && go.GetComponent(t) is Component c) Fill(c, f.Value);
            Wiring.Wire(go, false);
            return go;
        }

        public static Object Placeholder(string name, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(name ?? "placeholder", true) { asset = true };
                if (type == typeof(GameObject)) return go;
                var c = go.AddComponent(type);
                if (c is SpriteRenderer sr) sr.sprite = new Sprite { name = name };
                return c;
            }
            if (type.IsAbstract) return null;
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
    }
}
