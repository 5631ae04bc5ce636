// Part of a plain stand-in for the Unity engine: Component, Behaviour, MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public override string name { get { return go?.name; } set { go.name = value; } }

        // Unity 4's shortcut properties
        public Animation animation { get { return go.animation; } }
        public AudioSource audio { get { return go.audio; } }
        public Camera camera { get { return go.camera; } }
        public Collider collider { get { return go.collider; } }
        public GUIText guiText { get { return go.guiText; } }
        public GUITexture guiTexture { get { return go.guiTexture; } }
        public Light light { get { return go.light; } }
        public ParticleSystem particleSystem { get { return go.GetComponent<ParticleSystem>(); } }
        public Renderer renderer { get { return go.renderer; } }
        public Rigidbody rigidbody { get { return go.rigidbody; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }

        internal override void DestroyNow()
        {
            // Destroying a Transform is skipped silently here, whereas Unity logs an error for it.
            if (destroyed || this is Transform) return;
            EngineHost.Deactivate(this);
            if (this is MonoBehaviour m && m.awoken) EngineHost.Call(m, "OnDestroy", null, false);
            destroyed = true;
            go.components.Remove(this);
        }
        internal override Object Clone() { var map = new Dictionary<Object, Object>(); go.Clone(map); return map[this]; }
        /// <summary>
        /// MemberwiseClone copies fields shallowly, so a copy shares lists, arrays and other
        /// reference fields with the original, whereas Unity's Instantiate gives the copy its own
        /// serialized values.
        /// </summary>
        internal virtual Component CloneComponent() { return (Component)MemberwiseClone(); }
        // after Instantiate: references to objects of the copied hierarchy point at their copies
        internal void Remap(Dictionary<Object, Object> map)
        {
            // Only fields whose type is an Object are redirected; references held in arrays or
            // lists keep pointing at the originals, where Unity would point them at the copies
            // too.
            for (var t = GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(this) is Object o && map.TryGetValue(o, out var copy))
                        f.SetValue(this, copy);
        }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                // as in Unity, OnDisable already reads enabled as false (and may enable the script again)
                enabledValue = value;
                if (!value) EngineHost.Deactivate(this);
                else if (go != null && !go.isAsset && go.activeInHierarchy) EngineHost.Activate(this);
            }
        }
        internal virtual void EngineUpdate(float dt) { }
        internal bool isEnabledInScene { get { return enabledValue && !destroyed && go != null && !go.isAsset && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnableSent;
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal List<KeyValuePair<float, string>> invokes = new List<KeyValuePair<float, string>>();

        internal override Component CloneComponent()
        {
            var c = (MonoBehaviour)base.CloneComponent();
            c.awoken = c.started = c.onEnableSent = false;
            c.coroutines = new List<Coroutine>();
            c.invokes = new List<KeyValuePair<float, string>>();
            return c;
        }

        // Runs the routine at once up to its first yield; it then goes on each frame after Update.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }
        /// <summary>
        /// value has no default here, so the one-argument StartCoroutine(string) that Unity offers
        /// is absent.
        /// </summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = EngineHost.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null));
        }
        public void StopAllCoroutines() { foreach (var c in coroutines) c.done = true; coroutines.Clear(); }

        public void Invoke(string methodName, float time) { invokes.Add(new KeyValuePair<float, string>(Time.time + time, methodName)); }
    }

    public sealed class WaitForSeconds { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame { }

    public sealed class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        object waitFor;
        Coroutine waiter;   // the coroutine that yielded this one: it goes on as soon as this one ends
        float resumeAt;
        int steppedIn = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        // Is it due this frame? endOfFrame: the pass after OnGUI, which resumes only WaitForEndOfFrame.
        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (waitFor is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || steppedIn == Time.frameCount) return false;   // a routine goes on once a frame
            if (waitFor is WaitForSeconds) return Time.time >= resumeAt;
            if (waitFor is Coroutine c) return c.done;
            if (waitFor is AsyncOperation op) return op.isDone;
            return true;
        }

        internal void Step()
        {
            bool more;
            steppedIn = Time.frameCount;
            try { more = routine.MoveNext(); }
            catch (Exception e) { EngineHost.Report(e); more = false; }
            if (!more)
            {
                done = true;
                owner.coroutines.Remove(this);
                if (waiter != null && !waiter.done) waiter.Step();
                return;
            }
            waitFor = routine.Current;
            if (waitFor is WaitForSeconds w) resumeAt = Time.time + w.seconds;
            else if (waitFor is IEnumerator nested) waitFor = owner.StartCoroutine(nested);
            if (waitFor is Coroutine c && !c.done) c.waiter = this;
        }
    }
}
