// Stand-in for UnityEngine.MonoBehaviour: the game's scripts. The lifecycle methods (Awake, OnEnable, Start, Update…) are
// called by reflection from Host; coroutines (StartCoroutine/StopCoroutine) and Invoke/InvokeRepeating run on the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableSent;
        internal readonly List<Coroutine> routines = new List<Coroutine>();
        internal readonly List<Host.Invocation> invokes = new List<Host.Invocation>();
        public bool useGUILayout = true;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(routine, this);
            routines.Add(co);
            co.Step();
            return co;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Host.Find(GetType(), methodName, value == null ? 0 : 1);
            var r = m?.Invoke(this, value == null ? null : new[] { value }) as IEnumerator;
            if (r == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var co = StartCoroutine(r);
            co.methodName = methodName;
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in routines.ToList()) if (c.Runs(routine)) c.Stop(); }
        public void StopCoroutine(string methodName) { foreach (var c in routines.ToList()) if (c.methodName == methodName) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in routines.ToList()) c.Stop(); }

        public void Invoke(string methodName, float time) => invokes.Add(new Host.Invocation { method = methodName, due = Time.time + time, repeat = -1 });
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            invokes.Add(new Host.Invocation { method = methodName, due = Time.time + time, repeat = repeatRate });
        public void CancelInvoke() => invokes.Clear();
        public void CancelInvoke(string methodName) => invokes.RemoveAll(i => i.method == methodName);
        public bool IsInvoking() => invokes.Count > 0;
        public bool IsInvoking(string methodName) => invokes.Any(i => i.method == methodName);

        // Calls a method of this script by name, as SendMessage does; a coroutine method is started. True when it exists.
        internal bool Call(string methodName, object value)
        {
            var m = Host.Find(GetType(), methodName, value == null ? -1 : 1) ?? (value != null ? Host.Find(GetType(), methodName, 0) : null);
            if (m == null) return false;
            var args = m.GetParameters().Length == 0 ? null : new[] { value };
            if (m.Invoke(this, args) is IEnumerator e && m.ReturnType == typeof(IEnumerator)) StartCoroutine(e);
            return true;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Step has no case for this yield, so it falls to the default branch and the coroutine resumes
    /// on the next frame, while in Unity it resumes after the next physics step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone and progress are fixed at true and 1, and allowSceneActivation is never read, so
        /// a loop that waits on them ends at once. In Unity they follow the load, and progress
        /// holds at 0.9 while allowSceneActivation is false.
        /// </summary>
        public bool isDone => true;
        public float progress => 1f;
        public bool allowSceneActivation = true;
    }

    // A running coroutine: a stack of nested IEnumerators, resumed by the frame loop.
    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly MonoBehaviour owner;
        internal string methodName;
        internal float resumeAt = -1;
        internal bool endOfFrame, done;
        internal Coroutine waitingFor;

        internal Coroutine(IEnumerator routine, MonoBehaviour owner) { stack.Push(routine); this.owner = owner; }
        internal bool Runs(IEnumerator e) => stack.Contains(e);
        internal void Stop() { done = true; owner.routines.Remove(this); }
        internal bool Ready(bool atEndOfFrame)
        {
            if (done) return false;
            if (waitingFor != null) { if (!waitingFor.done) return false; waitingFor = null; }
            if (endOfFrame != atEndOfFrame) return false;
            if (!endOfFrame && resumeAt < 0 && stepFrame >= Time.frameCount) return false;
            return resumeAt < 0 || Time.time >= resumeAt;
        }
        internal int stepFrame;
        internal void Step()
        {
            resumeAt = -1; endOfFrame = false; stepFrame = Time.frameCount;
            while (!done && stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Stop(); return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                switch (top.Current)
                {
                    case IEnumerator nested: stack.Push(nested); continue;
                    case WaitForSeconds w: resumeAt = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: endOfFrame = true; return;
                    case Coroutine c: if (!c.done) { waitingFor = c; return; } continue;
                    default: return;
                }
            }
            if (stack.Count == 0) Stop();
        }
    }
}
