// The Player's commands (see README): scene, wait, frames, screen, click, press, type, touch, drag, set, editor, quit.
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
    /// <summary>
    /// Holds no scene state of its own; every command acts on the static Host, UICamera, Input and
    /// GUI, and advances time only through Frames.
    /// </summary>
    public class Runner
    {
        readonly TextWriter output;

        /// <summary>
        /// Host.Reset comes first so the data folder, scene loader and GUI hook are set on a clean
        /// host; BeforeGUI empties GUI.Drawn so Screen lists only what the latest GUI pass drew.
        /// </summary>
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

        /// <summary>
        /// Unknown names return false and build nothing. Objects are made in three passes: all
        /// objects with their children, then wiring of every one, then each Setup, so a Setup can
        /// rely on every object of the scene being made and wired.
        /// </summary>
        static bool Build(string name, bool replace)
        {
            if (!Scenes.Table.TryGetValue(name, out var types)) return false;
            if (replace) Host.UnloadScene(name);
            Host.BeginBuild();
            var made = new List<(GameObject, SceneObject)>();
            foreach (var entry in types) Make(entry, null, made);
            foreach (var (go, spec) in made) Wiring.Wire(go, true);
            foreach (var (go, spec) in made) spec.Setup?.Invoke(go);
            Host.EndBuild();
            return true;
        }

        /// <summary>
        /// Adds each spec and then its children depth first, so made lists parents before children.
        /// The name falls back to "Main Camera" when the first component is a Camera, else to that
        /// component's type name, so a spec with no Name needs at least one component. Templates
        /// are made and initialised like the rest, then deactivated.
        /// </summary>
        static void Make(SceneObject spec, Transform parent, List<(GameObject, SceneObject)> made)
        {
            var first = spec.Components.FirstOrDefault();
            var go = new GameObject(spec.Name ?? (first == typeof(Camera) ? "Main Camera" : first.Name));
            if (first == typeof(Camera)) go.tag = "MainCamera";
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var t in spec.Components) go.AddComponent(t);
            spec.Init?.Invoke(go);
            if (spec.Template) go.SetActive(false);
            made.Add((go, spec));
            foreach (var child in spec.Children) Make(child, go.transform, made);
        }

        /// <summary>
        /// Each frame is one Host.Step followed by Input.EndFrame; an n of zero or less runs
        /// nothing.
        /// </summary>
        public void Frames(int n)
        {
            for (int i = 0; i < n; i++) { Host.Step(); Input.EndFrame(); }
        }

        /// <summary>Runs one command line; false on quit.</summary>
        public bool Run(string line)
        {
            // A failing command is logged and reading goes on; a TargetInvocationException from a
            // reflected call is unwrapped so the log shows the handler's own exception.
            try { return Command(line); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); return true; }
        }

        bool Command(string line)
        {
            // Blank lines and lines whose first word starts with # do nothing. rest is the trimmed
            // line after the first word, so "scene Main Menu" gives "Main Menu".
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            string rest = line.Trim().Substring(words[0].Length).Trim();
            switch (words[0])
            {
                // Every active object gets OnApplicationQuit from a list taken first, then false
                // stops Main's read loop.
                case "quit": foreach (var go in Host.AllGameObjects().Where(g => g.activeInHierarchy).ToList()) go.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver); return false;
                case "scene": Host.LoadScene(rest, false); break;
                case "frames": Frames(int.Parse(rest)); break;
                // Seconds become frames rounded up: with a FixedStep of 0.02, "wait 0.05" runs 3
                // frames.
                case "wait": Frames((int)Math.Ceiling(float.Parse(rest, CultureInfo.InvariantCulture) / Host.FixedStep)); break;
                case "screen": output.Write(Screen()); break;
                case "click": Click(rest); break;
                // Without a second argument the press lasts 0.1 seconds.
                case "press": Press(words[1], words.Length > 2 ? float.Parse(words[2], CultureInfo.InvariantCulture) : 0.1f); break;
                // The text is all that follows the path, spaces included.
                case "type": Type(words[1], rest.Substring(words[1].Length).Trim()); break;
                // Touch starts and ends at the same point, so no drag happens and the target gets
                // OnClick.
                case "touch": Touch(P(words[1], words[2]), P(words[1], words[2]), 1); break;
                // A second word that is not a number is an object path, as in "drag Panel/Item 300
                // 200", which drags that object to the screen point.
                case "drag" when !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _): DragObject(words[1], P(words[2], words[3])); break;
                // A screen drag from x1 y1 to x2 y2, over 10 frames unless a sixth word gives the
                // count.
                case "drag": Touch(P(words[1], words[2]), P(words[3], words[4]), words.Length > 5 ? int.Parse(words[5]) : 10); break;
                // The value is everything after the path and the field name, so it may contain
                // spaces.
                case "set": Set(words[1], words[2], rest.Substring(words[1].Length).Trim().Substring(words[2].Length).Trim()); break;
                // Only "editor on" turns editor mode on; any other text turns it off.
                case "editor": Host.IsEditor = rest == "on"; break;
                default: output.WriteLine("unknown command: " + words[0]); break;
            }
            return true;
        }
        /// <summary>
        /// Coordinates parse with the invariant culture, so "1.5" reads the same under any locale;
        /// z is 0.
        /// </summary>
        static Vector3 P(string x, string y) => new Vector3(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture), 0);

        /// <summary>
        /// Root-to-object names joined by slashes, such as "UI Root/Panel/Button"; slashes inside
        /// names are not escaped.
        /// </summary>
        public static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        /// <summary>The object at that path (from a root, or the end of a path); active ones first. `[N]` after a part takes the
        /// N-th of the objects that the path so far matches (same-named entries of a list), and the rest of the path below it.</summary>
        public static GameObject Find(string path, bool includeInactive = false)
        {
            // Active objects are ordered first (OrderBy keeps the host's order within each group),
            // so a match among them wins. An exact full path is tried before a suffix that starts
            // after a slash: "Button" matches "UI Root/Panel/Button" but not "UI Root/MyButton".
            var all = Host.AllGameObjects().Where(g => includeInactive || g.activeInHierarchy).OrderBy(g => g.activeInHierarchy ? 0 : 1).ToList();
            // "List/Item[2]/Label" splits into "List/Item", 2 and "Label"; the lazy first group
            // stops at the first bracketed number.
            var nth = System.Text.RegularExpressions.Regex.Match(path, @"^(.+?)\[(\d+)\](?:/(.+))?$");
            if (!nth.Success) return all.FirstOrDefault(g => PathOf(g) == path) ?? all.FirstOrDefault(g => PathOf(g).EndsWith("/" + path));
            // N counts from 1 among all matches of the part before the bracket; 0 or a number past
            // the last match gives null.
            var go = all.Where(g => PathOf(g) == nth.Groups[1].Value || PathOf(g).EndsWith("/" + nth.Groups[1].Value)).ElementAtOrDefault(int.Parse(nth.Groups[2].Value) - 1);
            // The rest of the path is looked up under that object with Transform.Find; the result
            // still has to be active unless includeInactive is set.
            var below = nth.Groups[3].Success ? go?.transform.Find(nth.Groups[3].Value)?.gameObject : go;
            return below != null && (includeInactive || below.activeInHierarchy) ? below : null;
        }

        /// <summary>NGUI delivers no tap to an object whose collider is disabled, or whose button is.</summary>
        static bool Deaf(GameObject go) => go.GetComponent<Collider>() is { enabled: false } || go.GetComponent<UIButton>() is { isEnabled: false };

        /// <summary>The active objects as paths, with the state of their widgets, then what IMGUI drew.</summary>
        public string Screen()
        {
            // One line per active object: its path, then a bracket for each library component with
            // a readable state, such as "UI Root/Title  [UILabel text=Hello]".
            var sb = new StringBuilder();
            foreach (var go in Host.AllGameObjects().Where(g => g.activeInHierarchy))
            {
                sb.Append(PathOf(go));
                foreach (var c in go.GetComponents<Component>())
                {
                    // Components of the game's own types, and transforms, are left out.
                    if (!Wiring.IsLibraryType(c.GetType()) || c is Transform) continue;
                    var state = new List<string>();
                    foreach (var member in new[] { "text", "spriteName", "value", "isChecked" })
                    {
                        var v = Read(c, member);
                        // Null and empty-string values are dropped; floats show at most two
                        // decimals (0.333 becomes 0.33), and newlines are escaped so each object
                        // stays on one line.
                        if (v != null && !(v is string s && s.Length == 0)) state.Add(member + "=" + (v is float f ? f.ToString("0.##", CultureInfo.InvariantCulture) : v.ToString().Replace("\n", "\\n")));
                    }
                    if (state.Count > 0) sb.Append("  [" + c.GetType().Name + " " + string.Join(" ", state) + "]");
                }
                sb.AppendLine();
            }
            // IMGUI output follows, in the order GUI.Drawn holds it.
            foreach (var d in GUI.Drawn) sb.AppendLine("GUI " + d);
            return sb.ToString();
        }
        static object Read(object c, string member)
        {
            var t = c.GetType();
            var p = t.GetProperty(member, BindingFlags.Public | BindingFlags.Instance);
            // A public property wins over a field of the same name; indexers are skipped, and a
            // member that is neither gives null.
            if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(c);
            return t.GetField(member, BindingFlags.Public | BindingFlags.Instance)?.GetValue(c);
        }

        /// <summary>A tap on the object at PATH (its OnClick handlers); else, for OBJECT/Method, on the button that the editor
        /// wired to that public method of a script on OBJECT; else on the IMGUI button with that caption.</summary>
        public void Click(string path)
        {
            // Forms are tried in order: an object at the path, a parameterless public method
            // OBJECT/Method, a one-argument method with a target (ClickWith), then an IMGUI
            // caption.
            var go = Find(path);
            // A found but deaf object stops here with a message; the other forms are not tried.
            if (go != null && Deaf(go)) { output.WriteLine("nothing to click at " + path + " (disabled)"); return; }
            // OnClick goes to every component of the object, then one frame lets its effects run.
            if (go != null) { go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver); Frames(1); return; }
            int cut = path.LastIndexOf('/');
            // The last slash splits "Shop/OnBuy" into owner "Shop" and method "OnBuy"; a path
            // without a slash, or starting with one, finds no owner. The first script on the owner
            // with a public parameterless method of that name is invoked.
            var owner = cut > 0 ? Find(path.Substring(0, cut)) : null;
            var handler = (owner?.GetComponents<MonoBehaviour>() ?? new MonoBehaviour[0])
                .Select(c => (c, m: c.GetType().GetMethod(path.Substring(cut + 1), System.Type.EmptyTypes))).FirstOrDefault(x => x.m != null);
            if (handler.m != null) { handler.m.Invoke(handler.c, null); Frames(1); return; }
            if (ClickWith(path)) return;
            // PendingClick is left for the IMGUI code of the next frame; if it is still set
            // afterwards no drawn button took it, and it is cleared so it cannot fire later.
            GUI.PendingClick = path;
            Frames(1);
            if (GUI.PendingClick != null) { GUI.PendingClick = null; output.WriteLine("nothing to click at " + path); }
        }

        /// <summary>For `OBJECT/Method ARG`: the button that the editor wired to a method taking one object (as NGUI's EventDelegate
        /// passes one), given the component of that type on the object at path ARG.</summary>
        bool ClickWith(string line)
        {
            // Each space is tried in turn as the split between OBJECT/Method and ARG, since names
            // can contain spaces: for "Shop/Buy Item 2" first "Shop/Buy" with "Item 2", then
            // "Shop/Buy Item" with "2".
            for (int space = line.IndexOf(' '); space > 0; space = line.IndexOf(' ', space + 1))
            {
                int cut = line.LastIndexOf('/', space);
                // The owner may be inactive but ARG must be an active object; when either is
                // missing the next space is tried.
                var owner = cut > 0 ? Find(line.Substring(0, cut), true) : null;
                var arg = owner != null ? Find(line.Substring(space + 1)) : null;
                if (arg == null) continue;
                foreach (var c in owner.GetComponents<MonoBehaviour>())
                    foreach (var m in c.GetType().GetMethods().Where(m => m.Name == line.Substring(cut + 1, space - cut - 1) && m.GetParameters().Length == 1))
                    {
                        var t = m.GetParameters()[0].ParameterType;
                        // A GameObject parameter receives ARG itself, any other type the component
                        // of that type on ARG; a method whose type ARG lacks is passed over.
                        object value = t == typeof(GameObject) ? arg : arg.GetComponent(t);
                        if (value == null) continue;
                        // Only the first method that fits is invoked, followed by one frame.
                        m.Invoke(c, new[] { value });
                        Frames(1);
                        return true;
                    }
            }
            return false;
        }

        /// <summary>Holds a press on the object at PATH for SECONDS (NGUI OnPress down, then up).</summary>
        public void Press(string path, float seconds)
        {
            var go = Find(path);
            // A missing or deaf object gets no press.
            if (go == null || Deaf(go)) { output.WriteLine("nothing to press at " + path); return; }
            go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            // The hold is seconds over FixedStep rounded up and at least one frame, so "press X 0"
            // still holds for one frame.
            Frames(Math.Max(1, (int)Math.Ceiling(seconds / Host.FixedStep)));
            go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            Frames(1);
        }

        /// <summary>Types TEXT into the input at PATH and submits it.</summary>
        public void Type(string path, string text)
        {
            // The input is the first component with a public Submit method; its value property is
            // set before Submit is called, then one frame runs.
            var input = Find(path)?.GetComponents<Component>().FirstOrDefault(c => c.GetType().GetMethod("Submit") != null);
            if (input == null) { output.WriteLine("no input at " + path); return; }
            input.GetType().GetProperty("value").SetValue(input, text);
            input.GetType().GetMethod("Submit").Invoke(input, null);
            Frames(1);
        }

        /// <summary>Presses at one screen point, moves over the frames, releases at the other; as NGUI's UICamera, sends the
        /// object under the touch (its collider, else UICamera.fallThrough) OnPress, OnDrag, OnDragEnd or OnClick.</summary>
        public void Touch(Vector3 from, Vector3 to, int frames)
        {
            var cam = Camera.main;
            // The target is the first collider hit by a ray from the main camera through the start
            // point; with no main camera or no hit it is UICamera.fallThrough, and if that is null
            // the input is still fed but no messages are sent.
            var target = cam != null && Physics.Raycast(cam.ScreenPointToRay(from), out var hit) ? hit.collider.gameObject : UICamera.fallThrough;
            UICamera.hoveredObject = target;
            UICamera.lastTouchPosition = from;
            // Input.Feed gets true on the pressing frame, null on each moving frame and false on
            // release.
            Input.Feed(from, 0, true);
            target?.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            Frames(1);
            bool dragged = false;
            for (int i = 1; i <= frames; i++)
            {
                // With frames = 10, step i sits i/10 of the way; delta is the move since the last
                // position, so the deltas add up to the whole drag.
                var p = Vector3.Lerp(from, to, i / (float)frames);
                var delta = new Vector2(p.x, p.y) - UICamera.lastTouchPosition;
                UICamera.lastTouchPosition = p;
                Input.Feed(p, 0, null);
                if (target != null && delta.magnitude > 0)
                {
                    // OnDragStart is sent once, at the first step that actually moves.
                    if (!dragged) target.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
                    dragged = true;
                    target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
                }
                Frames(1);
            }
            Input.Feed(to, 0, false);
            target?.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            // A touch that moved ends with OnDragEnd, one that did not with OnClick, never both.
            target?.SendMessage(dragged ? "OnDragEnd" : "OnClick", SendMessageOptions.DontRequireReceiver);
            Frames(1);
            // hoveredObject is cleared only after the release frame, so handlers during the touch
            // see the target.
            UICamera.hoveredObject = null;
        }

        /// <summary>Drags the object at PATH (NGUI press, drag, release) from where it shows on screen to a screen point, where it
        /// drops on what NGUI finds there: the world (UICamera.fallThrough).</summary>
        public void DragObject(string path, Vector3 to)
        {
            var go = Find(path);
            if (go == null) { output.WriteLine("nothing to drag at " + path); return; }
            // The start is the object's world position seen through Camera.main, so a main camera
            // must exist.
            Vector3 from = Camera.main.WorldToScreenPoint(go.transform.position), at = from;
            UICamera.lastTouchPosition = from;
            go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            go.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
            // Ten fixed steps; each OnDrag delta is the move from the previous point, so they sum
            // to the whole move in x and y.
            for (int i = 1; i <= 10; i++)
            {
                var next = Vector3.Lerp(from, to, i / 10f);
                UICamera.lastTouchPosition = next;
                go.SendMessage("OnDrag", new Vector2(next.x - at.x, next.y - at.y), SendMessageOptions.DontRequireReceiver);
                at = next;
                Frames(1);
            }
            // hoveredObject is set to UICamera.fallThrough before OnDragEnd, so OnDragEnd handlers
            // see the world as the object under the drop.
            UICamera.hoveredObject = UICamera.fallThrough;
            go.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
            go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            Frames(1);
        }

        /// <summary>Sets a serialized field (or property) of a component on the object at PATH, as the inspector would.</summary>
        public void Set(string path, string field, string value)
        {
            // The object may be inactive. Each component is searched from its own type up through
            // its base types, DeclaredOnly so private fields of base classes are found; at each
            // level a field comes before a writable public property, and the first match is set.
            var go = Find(path, true);
            foreach (var c in go?.GetComponents<Component>() ?? new Component[0])
                for (var t = c.GetType(); t != null; t = t.BaseType)
                {
                    var f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    if (f != null) { f.SetValue(c, Convert(value, f.FieldType, go)); return; }
                    var p = t.GetProperty(field, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    if (p != null && p.CanWrite) { p.SetValue(c, Convert(value, p.PropertyType, go)); return; }
                }
            // With no object at the path, the path is taken as a type name and a public static
            // property or field of it is set.
            var sm = go == null ? Host.FindType(path)?.GetMember(field, BindingFlags.Public | BindingFlags.Static).FirstOrDefault() : null;
            if (sm is PropertyInfo sp) { sp.SetValue(null, Convert(value, sp.PropertyType, null)); return; }
            if (sm is FieldInfo sf) { sf.SetValue(null, Convert(value, sf.FieldType, null)); return; }
            output.WriteLine("nothing to set: " + path + " " + field);
        }
        /// <summary>A component value is the one on the object at that path, else on a new child of that name (a widget the inspector points at).</summary>
        static object Convert(string value, System.Type t, GameObject owner)
        {
            // Conversions are tried in order: string, TextAsset, component, enum, other Unity
            // object, array, then Convert.ChangeType.
            if (t == typeof(string)) return value;
            // A TextAsset value is a file path: "data/levels.json" is read in full and named
            // "levels".
            if (t == typeof(TextAsset)) return new TextAsset(File.ReadAllText(value)) { name = Path.GetFileNameWithoutExtension(value) };
            if (typeof(Component).IsAssignableFrom(t))
            {
                var at = Find(value, true);
                // A component path that finds nothing makes a new child of the owner named by the
                // value, and the component is added to it when missing.
                if (at == null) { at = new GameObject(value); at.transform.SetParent(owner.transform, false); }
                return at.GetComponent(t) ?? at.AddComponent(t);
            }
            // Enum names match case-insensitively.
            if (t.IsEnum) return Enum.Parse(t, value, true);
            // A GameObject or another Unity object is looked up by path, inactive ones included;
            // no match gives null.
            if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return t == typeof(GameObject) ? Find(value, true) : Find(value, true)?.GetComponent(t);
            // Arrays are comma-separated and each item is converted by these same rules: "1, 2, 3"
            // for an int[] gives three ints.
            if (t.IsArray) return value.Split(',').Select(v => Convert(v.Trim(), t.GetElementType(), owner)).ToArray() is var items
                ? ToArray(items, t.GetElementType()) : null;
            // Other types convert with the invariant culture, so "2.5" becomes 2.5f for a float
            // field.
            return System.Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }
        static Array ToArray(object[] items, System.Type element)
        {
            // Builds an array of the element type, since the object[] from Select could not be
            // stored in a field such as int[].
            var a = Array.CreateInstance(element, items.Length);
            for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
            return a;
        }
    }
}
