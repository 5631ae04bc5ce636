// Part of a plain stand-in for the Unity engine: legacy Animation (clips play for their length), AnimationState, AnimationClip, AnimationCurve.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2 }   // 0: the Animation's default (Once)

    // length: 1 s unless the host sets it (or a Resources .anim file holds a number of seconds).
    public sealed class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        /// <summary>
        /// Always 30 here, whereas in Unity frameRate belongs to each clip and scripts can set it.
        /// </summary>
        public float frameRate { get { return 30f; } }
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        public void AddEvent(AnimationEvent evt) { events.Add(evt); }
    }

    public sealed class AnimationState
    {
        internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }
        public string name { get; private set; }
        public AnimationClip clip { get; private set; }
        public bool enabled { get; internal set; }
        public float time { get; internal set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public void AddMixingTransform(Transform mix) { }   // no bones are animated
        internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();

        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
        public bool isPlaying { get { return states.Any(s => s.enabled); } }
        public bool IsPlaying(string name) { var s = this[name]; return s != null && s.enabled; }
        public int GetClipCount() { return states.Count; }
        public AnimationClip GetClip(string name) { return this[name]?.clip; }
        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState(newName, clip));
        }

        // Play stops the other clips of the same layer; a clip that is already playing goes on.
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null) return false;
            foreach (var s in states) if (s != state && s.layer == state.layer) Stop(s);
            if (!state.enabled) { state.enabled = true; state.time = 0f; }
            return true;
        }
        public void CrossFade(string animation) { Play(animation); }
        /// <summary>
        /// fadeLength is ignored and the switch is instant, unlike Unity, which blends the clips
        /// over the fade time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        static void Stop(AnimationState s) { s.enabled = false; s.time = 0f; }

        internal override Component CloneComponent()
        {
            var a = (Animation)base.CloneComponent();
            a.states = states.Select(s => s.Copy()).ToList();
            return a;
        }

        internal override void EngineUpdate(float dt)
        {
            foreach (var s in states)
            {
                if (!s.enabled) continue;
                float from = s.time;
                s.time += dt * s.speed;
                foreach (var e in s.clip.events.ToArray())
                    if (e.PassedBetween(from, s.time, s.clip.length, s.wrapMode == WrapMode.Loop)) gameObject.Message(e.functionName, e.stringParameter);
                if (s.wrapMode != WrapMode.Loop && (s.speed >= 0 ? s.time >= s.clip.length : s.time <= 0)) Stop(s);
            }
        }
    }

    public struct Keyframe
    {
        /// <summary>
        /// time and value are internal fields here, unlike Unity's public properties, and no
        /// tangents are kept.
        /// </summary>
        internal float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    // Keys joined by eased (flat-tangent) segments; constant before the first and after the last key.
    public sealed class AnimationCurve
    {
        readonly List<Keyframe> keyList = new List<Keyframe>();
        public Keyframe[] keys { get { return keyList.ToArray(); } }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            var c = new AnimationCurve();
            c.AddKey(new Keyframe(timeStart, valueStart));
            c.AddKey(new Keyframe(timeEnd, valueEnd));
            return c;
        }
        public int AddKey(Keyframe key)
        {
            if (keyList.Any(k => k.time == key.time)) return -1;
            int i = keyList.Count(k => k.time < key.time);
            keyList.Insert(i, key);
            return i;
        }
        public int MoveKey(int index, Keyframe key)
        {
            keyList.RemoveAt(index);
            int i = AddKey(key);
            return i < 0 ? index : i;
        }
        public float Evaluate(float time)
        {
            if (keyList.Count == 0) return 0f;
            if (time <= keyList[0].time) return keyList[0].value;
            for (int i = 1; i < keyList.Count; i++)
                if (time <= keyList[i].time)
                {
                    Keyframe a = keyList[i - 1], b = keyList[i];
                    float t = (time - a.time) / (b.time - a.time);
                    return a.value + (b.value - a.value) * t * t * (3f - 2f * t);
                }
            return keyList[keyList.Count - 1].value;
        }
    }
}
