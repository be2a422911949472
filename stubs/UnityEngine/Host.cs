// The stand-in's engine loop (no Unity counterpart by this name): keeps the live GameObjects, calls the scripts' lifecycle
// methods as Unity orders them, runs coroutines and invokes, destroys at the end of the frame and loads scenes through the
// scene table that the host program (Player/) sets in SceneLoader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Host
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<(string name, bool additive)> loadQueue = new List<(string, bool)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static List<MonoBehaviour> deferred;

        /// <summary>Builds the named scene's objects (after UnloadScene when not additive); false when the scene table has no
        /// such scene. Set by the host program.</summary>
        public static Func<string, bool, bool> SceneLoader;
        /// <summary>Folder of PlayerPrefs, persistentDataPath and the server stand-in's files. Set by the host program.</summary>
        public static string DataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin");
        /// <summary>Folder of the shipped Resources data.</summary>
        public static string ResourcesFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>True when the game should run as in the editor (Application.isEditor).</summary>
        public static bool IsEditor;
        /// <summary>Called before each OnGUI pass.</summary>
        public static Action BeforeGUI;
        static readonly List<Action> nextFrame = new List<Action>();
        /// <summary>Runs the action in the next frame, before the scripts' LateUpdate (as a network library delivers its answers).</summary>
        public static void NextFrame(Action action) => nextFrame.Add(action);
        /// <summary>Errors and exceptions logged since the start.</summary>
        public static readonly List<string> Errors = new List<string>();
        public const float FixedStep = 1f / 30f;

        internal class Invocation { public string method; public float due, repeat; }

        public static IEnumerable<GameObject> Roots() => roots.ToList();
        public static IEnumerable<GameObject> AllGameObjects() =>
            roots.ToList().SelectMany(r => r.transform.SelfAndDescendants()).Select(t => t.gameObject).Where(g => !g.destroyed);
        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);

        static IEnumerable<MonoBehaviour> Scripts(GameObject go) =>
            go.transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy)
              .SelectMany(t => t.gameObject.components.OfType<MonoBehaviour>()).ToList();

        /// <summary>While building, new scripts wait for EndBuild to be woken (scene objects are wired first).</summary>
        public static void BeginBuild() => deferred = new List<MonoBehaviour>();
        public static void EndBuild()
        {
            var list = deferred; deferred = null;
            foreach (var mb in list) if (!mb.destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy)
            {
                if (deferred != null) deferred.Add(mb); else Wake(mb);
            }
        }
        internal static void AwakeTree(GameObject go)
        {
            foreach (var mb in Scripts(go)) if (deferred != null) deferred.Add(mb); else Wake(mb);
        }
        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            if (mb.enabled && !mb.enableSent && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.enableSent = true; Send(mb, "OnEnable"); }
        }
        internal static void ActiveChanged(GameObject go, bool active)
        {
            var all = go.transform.SelfAndDescendants().SelectMany(t => t.gameObject.components.OfType<MonoBehaviour>()).ToList();
            foreach (var mb in all)
            {
                if (active && mb.gameObject.activeInHierarchy) { if (deferred != null && !mb.awoken) deferred.Add(mb); else Wake(mb); }
                else if (!active && !mb.gameObject.activeInHierarchy)
                {
                    mb.StopAllCoroutines();
                    if (mb.enableSent) { mb.enableSent = false; Send(mb, "OnDisable"); }
                }
            }
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled && !mb.enableSent) { mb.enableSent = true; Send(mb, "OnEnable"); }
            else if (!mb.enabled && mb.enableSent) { mb.enableSent = false; Send(mb, "OnDisable"); }
        }

        internal static MethodInfo Find(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (c.Name != name || c.IsGenericMethodDefinition) continue;
                    int n = c.GetParameters().Length;
                    if (argc >= 0 ? n == argc : n <= 1) { m = c; if (n == 0 || argc >= 0) break; }
                }
            return methods[key] = m;
        }
        static object Send(MonoBehaviour mb, string name)
        {
            var m = Find(mb.GetType(), name, 0);
            if (m == null) return null;
            try { return m.Invoke(mb, null); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
        }

        internal static void QueueDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time + delay));
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                // As Unity: every script of the tree is disabled, then destroyed, while its parts can still be found.
                var parts = go.transform.SelfAndDescendants().Reverse().SelectMany(t => t.gameObject.components).ToList();
                foreach (var c in parts) Dispose(c, "OnDisable");
                foreach (var c in parts) Dispose(c, "OnDestroy");
                foreach (var c in parts) c.destroyed = true;
                foreach (var t in go.transform.SelfAndDescendants().ToList()) t.gameObject.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform); else roots.Remove(go);
            }
            else if (obj is Component c && !(c is Transform)) { Dispose(c, "OnDisable"); Dispose(c, "OnDestroy"); c.destroyed = true; c.gameObject.components.Remove(c); }
            else obj.destroyed = true;
        }
        static void Dispose(Component c, string message)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (message == "OnDisable")
            {
                mb.StopAllCoroutines(); mb.invokes.Clear();
                if (mb.enableSent) { mb.enableSent = false; Send(mb, "OnDisable"); }
            }
            else if (mb.awoken) Send(mb, "OnDestroy");
        }

        internal static void QueueLoad(string name, bool additive) => loadQueue.Add((name, additive));
        /// <summary>Loads a scene now: all objects but those kept with DontDestroyOnLoad go, unless additive.</summary>
        public static bool LoadScene(string name, bool additive)
        {
            if (SceneLoader == null || !SceneLoader(name, !additive)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not in the scene table."); return false; }
            if (!additive) foreach (var r in roots.ToList()) r.transform.root.gameObject.BroadcastMessage("OnLevelWasLoaded", 0, SendMessageOptions.DontRequireReceiver);
            return true;
        }

        /// <summary>Destroys all objects but those kept with DontDestroyOnLoad, as a new scene replaces the old one.</summary>
        public static void UnloadScene(string next)
        {
            foreach (var r in roots.ToList()) if (!r.keepOnLoad) DestroyNow(r);
            Application.loadedLevelName = next;
        }

        /// <summary>Runs one frame of FixedStep seconds, in Unity's order.</summary>
        public static void Step()
        {
            Time.Advance(FixedStep);
            var scripts = AllGameObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var mb in scripts)
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    mb.started = true;
                    if (Send(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
                }
            Run(scripts, "FixedUpdate");
            Physics.Simulate(FixedStep);
            Run(scripts, "Update");
            foreach (var mb in scripts)
            {
                if (mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                foreach (var inv in mb.invokes.ToList())
                {
                    if (Time.time < inv.due || !mb.invokes.Contains(inv)) continue;
                    if (inv.repeat < 0) mb.invokes.Remove(inv); else inv.due += Math.Max(inv.repeat, 0.0001f);
                    mb.Call(inv.method, null);
                }
                foreach (var co in mb.routines.ToList()) if (co.Ready(false)) co.Step();
            }
            foreach (var a in nextFrame.ToList()) { nextFrame.Remove(a); try { a(); } catch (Exception e) { Debug.LogException(e); } }
            Run(scripts, "LateUpdate");
            BeforeGUI?.Invoke();
            Run(scripts, "OnGUI");
            foreach (var mb in scripts) foreach (var co in mb.routines.ToList()) if (co.Ready(true)) co.Step();
            DestroyDue();
            while (loadQueue.Count > 0)
            {
                var (name, additive) = loadQueue[0]; loadQueue.RemoveAt(0);
                LoadScene(name, additive);
            }
            DestroyDue(); // as Unity: what a loaded scene's Awake destroys is gone before its Start
        }
        static void DestroyDue()
        {
            foreach (var d in destroyQueue.ToList())
                if (Time.time >= d.at) { destroyQueue.Remove(d); if (!ReferenceEquals(d.obj, null)) DestroyNow(d.obj); }
        }
        static void Run(List<MonoBehaviour> scripts, string name)
        {
            foreach (var mb in scripts)
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Send(mb, name);
        }

        /// <summary>Forgets every object and pending call, for a fresh start (tests).</summary>
        public static void Reset()
        {
            foreach (var r in roots.ToList()) DestroyNow(r);
            roots.Clear(); destroyQueue.Clear(); loadQueue.Clear(); Errors.Clear(); nextFrame.Clear();
            Time.Reset(); PlayerPrefs.Reload();
            Application.loadedLevelName = "";
        }
    }
}
