// The Player's commands (see README): scene, wait, frames, screen, click, type, touch, drag, set, editor, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace GamePlayer
{
    public class Runner
    {
        readonly TextWriter output;

        public Runner(string dataFolder, TextWriter output)
        {
            this.output = output;
            Host.Reset();
            Host.DataFolder = dataFolder;
            Directory.CreateDirectory(dataFolder);
            Host.SceneLoader = Build;
            Host.BeforeGUI = () => GUI.Drawn.Clear();
        }

        /// <summary>Loads the game's first scene, as the player does at start.</summary>
        public void Boot() => Host.LoadScene(Scenes.Boot, false);

        static bool Build(string name, bool replace)
        {
            if (!Scenes.Table.TryGetValue(name, out var types)) return false;
            if (replace) Host.UnloadScene(name);
            Host.BeginBuild();
            var made = new List<GameObject>();
            foreach (var entry in types) Make(entry, null, made);
            foreach (var go in made) Wiring.Wire(go, true);
            Host.EndBuild();
            return true;
        }

        static void Make(SceneObject spec, Transform parent, List<GameObject> made)
        {
            var first = spec.Components[0];
            var go = new GameObject(first == typeof(Camera) ? "Main Camera" : first.Name);
            if (first == typeof(Camera)) go.tag = "MainCamera";
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var t in spec.Components) go.AddComponent(t);
            foreach (var f in spec.Fields) { var c = go.GetComponents<Component>().First(x => x.GetType().GetField(f.Key) != null); c.GetType().GetField(f.Key).SetValue(c, f.Value); }
            made.Add(go);
            foreach (var child in spec.Children) Make(child, go.transform, made);
        }

        public void Frames(int n)
        {
            for (int i = 0; i < n; i++) { Host.Step(); Input.EndFrame(); }
        }

        /// <summary>Runs one command line; false on quit.</summary>
        public bool Run(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            string rest = line.Trim().Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "quit": return false;
                case "scene": Host.LoadScene(rest, false); break;
                case "frames": Frames(int.Parse(rest)); break;
                case "wait": Frames((int)Math.Ceiling(float.Parse(rest, CultureInfo.InvariantCulture) / Host.FixedStep)); break;
                case "screen": output.Write(Screen()); break;
                case "click": Click(rest); break;
                case "type": Type(words[1], rest.Substring(words[1].Length).Trim()); break;
                case "touch": Touch(P(words[1], words[2]), P(words[1], words[2]), 1); break;
                case "drag": Touch(P(words[1], words[2]), P(words[3], words[4]), words.Length > 5 ? int.Parse(words[5]) : 10); break;
                case "set": Set(words[1], words[2], rest.Substring(words[1].Length).Trim().Substring(words[2].Length).Trim()); break;
                case "editor": Host.IsEditor = rest == "on"; break;
                default: output.WriteLine("unknown command: " + words[0]); break;
            }
            return true;
        }
        static Vector3 P(string x, string y) => new Vector3(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture), 0);

        public static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        /// <summary>The object at that path (from a root, or the end of a path); active ones first.</summary>
        public static GameObject Find(string path, bool includeInactive = false)
        {
            var all = Host.AllGameObjects().Where(g => includeInactive || g.activeInHierarchy).OrderBy(g => g.activeInHierarchy ? 0 : 1).ToList();
            return all.FirstOrDefault(g => PathOf(g) == path) ?? all.FirstOrDefault(g => PathOf(g).EndsWith("/" + path));
        }

        /// <summary>The active objects as paths, with the state of their widgets, then what IMGUI drew.</summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            foreach (var go in Host.AllGameObjects().Where(g => g.activeInHierarchy))
            {
                sb.Append(PathOf(go));
                foreach (var c in go.GetComponents<Component>())
                {
                    if (!Wiring.IsLibraryType(c.GetType()) || c is Transform) continue;
                    var state = new List<string>();
                    foreach (var member in new[] { "text", "spriteName", "value", "isChecked" })
                    {
                        var v = Read(c, member);
                        if (v != null && !(v is string s && s.Length == 0)) state.Add(member + "=" + (v is float f ? f.ToString("0.##", CultureInfo.InvariantCulture) : v.ToString().Replace("\n", "\\n")));
                    }
                    if (state.Count > 0) sb.Append("  [" + c.GetType().Name + " " + string.Join(" ", state) + "]");
                }
                sb.AppendLine();
            }
            foreach (var d in GUI.Drawn) sb.AppendLine("GUI " + d);
            return sb.ToString();
        }
        static object Read(object c, string member)
        {
            var t = c.GetType();
            var p = t.GetProperty(member, BindingFlags.Public | BindingFlags.Instance);
            if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(c);
            return t.GetField(member, BindingFlags.Public | BindingFlags.Instance)?.GetValue(c);
        }

        /// <summary>A tap on the object at PATH (its OnClick handlers); else, for OBJECT/Method, on the button that the editor
        /// wired to that public method of a script on OBJECT; else on the IMGUI button with that caption.</summary>
        public void Click(string path)
        {
            var go = Find(path);
            if (go != null) { go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver); Frames(1); return; }
            int cut = path.LastIndexOf('/');
            var owner = cut > 0 ? Find(path.Substring(0, cut)) : null;
            var handler = (owner?.GetComponents<MonoBehaviour>() ?? new MonoBehaviour[0])
                .Select(c => (c, m: c.GetType().GetMethod(path.Substring(cut + 1), System.Type.EmptyTypes))).FirstOrDefault(x => x.m != null);
            if (handler.m != null) { handler.m.Invoke(handler.c, null); Frames(1); return; }
            GUI.PendingClick = path;
            Frames(1);
            if (GUI.PendingClick != null) { GUI.PendingClick = null; output.WriteLine("nothing to click at " + path); }
        }

        /// <summary>Types TEXT into the input at PATH and submits it.</summary>
        public void Type(string path, string text)
        {
            var input = Find(path)?.GetComponents<Component>().FirstOrDefault(c => c.GetType().GetMethod("Submit") != null);
            if (input == null) { output.WriteLine("no input at " + path); return; }
            input.GetType().GetProperty("value").SetValue(input, text);
            input.GetType().GetMethod("Submit").Invoke(input, null);
            Frames(1);
        }

        /// <summary>Presses at one screen point, moves over the frames, releases at the other.</summary>
        public void Touch(Vector3 from, Vector3 to, int frames)
        {
            Input.Feed(from, 0, true);
            Frames(1);
            for (int i = 1; i <= frames; i++) { Input.Feed(Vector3.Lerp(from, to, i / (float)frames), 0, null); Frames(1); }
            Input.Feed(to, 0, false);
            Frames(1);
        }

        /// <summary>Sets a serialized field (or property) of a component on the object at PATH, as the inspector would.</summary>
        public void Set(string path, string field, string value)
        {
            var go = Find(path, true);
            foreach (var c in go?.GetComponents<Component>() ?? new Component[0])
                for (var t = c.GetType(); t != null; t = t.BaseType)
                {
                    var f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    if (f != null) { f.SetValue(c, Convert(value, f.FieldType)); return; }
                    var p = t.GetProperty(field, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    if (p != null && p.CanWrite) { p.SetValue(c, Convert(value, p.PropertyType)); return; }
                }
            output.WriteLine("nothing to set: " + path + " " + field);
        }
        static object Convert(string value, System.Type t)
        {
            if (t == typeof(string)) return value;
            if (t == typeof(TextAsset)) return new TextAsset(File.ReadAllText(value)) { name = Path.GetFileNameWithoutExtension(value) };
            if (t.IsEnum) return Enum.Parse(t, value, true);
            if (t.IsArray) return value.Split(',').Select(v => Convert(v.Trim(), t.GetElementType())).ToArray() is var items
                ? ToArray(items, t.GetElementType()) : null;
            return System.Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }
        static Array ToArray(object[] items, System.Type element)
        {
            var a = Array.CreateInstance(element, items.Length);
            for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
            return a;
        }
    }
}
