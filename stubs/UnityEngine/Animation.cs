// Stand-in for Unity's animation parts (AnimationCurve, Animator, Animation): they keep their parameters and play state; nothing moves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time)); }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        public int length => keys.Length;

        // Linear between keys, clamped at both ends.
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    // Unity interpolates between keys along their tangents, so its curves bend
                    // between keys; here the value is a straight line, which matches Unity only
                    // for curves whose tangents follow the slope, as AnimationCurve.Linear makes
                    // them.
                    Keyframe a = keys[i - 1], b = keys[i];
                    return b.time > a.time ? Mathf.LerpUnclamped(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value;
                }
            return keys[keys.Length - 1].value;
        }
    }

    public struct AnimatorStateInfo
    {
        public int nameHash, fullPathHash;
    }

    // Parameters are kept; the current state is the one last given to Play or reached by a transition. The clips' animation events
    // are listed as "trigger=Function": the state a trigger starts raises Function on this object, as its clip's event does. The
    // controller's transitions are listed as "From>trigger>To" (full state paths; no From: from any state), taken at once.
    public class Animator : Behaviour
    {
        public string[] events = new string[0], transitions = new string[0];
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        int state;
        public float speed = 1f;

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte c in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= c;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        T Get<T>(int id) => parameters.TryGetValue(id, out var v) && v is T t ? t : default;
        public void SetTrigger(string name)
        {
            parameters[StringToHash(name)] = true;
            foreach (var t in transitions.Select(t => t.Split('>')))
                if (t[1] == name && (t[0] == "" || StringToHash(t[0]) == state)) { state = StringToHash(t[2]); parameters[StringToHash(name)] = false; break; }
            foreach (var e in events) if (isActiveAndEnabled && e.StartsWith(name + "=")) SendMessage(e.Substring(name.Length + 1), SendMessageOptions.DontRequireReceiver);
        }
        public void ResetTrigger(string name) => parameters[StringToHash(name)] = false;
        public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => parameters[id] = value;
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
        public void Play(string stateName) => state = StringToHash(stateName);
        /// <summary>
        /// layerIndex is ignored, so every layer reports the same single state, while a Unity
        /// Animator keeps a separate current state for each layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { nameHash = state, fullPathHash = state };
    }

    public class AnimationClip : Object
    {
        public float length;
        public bool loop;
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        internal float startTime;
        internal bool playing;
        public float length => clip != null ? clip.length : 0f;
        public float time { get => playing ? (Time.time - startTime) * speed : 0f; set => startTime = Time.time - value / (speed == 0 ? 1 : speed); }
        internal bool running => playing && ((clip != null && clip.loop) || time < length);
    }

    // Clips have no content here, so a clip ends once its length (0 unless set) has passed in game time.
    public class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip;
        public bool playAutomatically = true;

        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : null;
        public void AddClip(AnimationClip c, string newName) => states[newName] = new AnimationState { name = newName, clip = c };
        public int GetClipCount() => states.Count;

        public bool Play() => Play(clip != null ? clip.name : null);
        public bool Play(string animation)
        {
            if (animation == null) return false;
            // A name that has no clip gets a new empty state here and Play returns true; Unity's
            // Animation.Play returns false when there is no clip of that name to play.
            if (!states.TryGetValue(animation, out var s)) states[animation] = s = new AnimationState { name = animation };
            foreach (var o in states.Values) o.playing = false;
            s.playing = true; s.time = 0;
            return true;
        }
        public void Stop() { foreach (var s in states.Values) s.playing = false; }
        public void Stop(string name) { if (states.TryGetValue(name, out var s)) s.playing = false; }
        public bool IsPlaying(string name) => states.TryGetValue(name, out var s) && s.running;
        public bool isPlaying { get { foreach (var s in states.Values) if (s.running) return true; return false; } }
        public IEnumerator GetEnumerator() => states.Values.GetEnumerator();
    }
}
