// Part of a plain stand-in for the Unity engine: EngineHost, the engine's frame loop, driven by the host program or a test.
//
// Host API:
//   EngineHost.RunFrame()          runs one frame the way Unity does (order below).
//   EngineHost.Run(int maxFrames)  runs frames until Application.Quit() or maxFrames; returns the frames run.
//   EngineHost.FrameStep           game seconds per frame (1/30), scaled by Time.timeScale.
//   EngineHost.FrameCount          frames run so far (= Time.frameCount).
//   EngineHost.QuitRequested       set by Application.Quit().
//   EngineHost.Drawn               what the last frame drew (the stand-in's screen): GUIText and GUITexture objects, then
//                                  GUI.Label/DrawTexture/... calls in OnGUI order (GUI.depth: higher first). Rects are in GUI
//                                  coordinates (pixels, origin top left).
//   EngineHost.Exceptions          exceptions thrown by scripts' messages and coroutines (logged, the frame goes on).
//   EngineHost.Reset()             forgets every object, time, input, player prefs, screen size, level, loaded assets and
//                                  the drawn list (Application.dataPath and persistentDataPath stay; the prefs' file is
//                                  not read again: setting persistentDataPath, the host's start, reads it).
//   Other host-side calls: Input.SetMousePosition/SetMouseButton/SetKey/SetAxis, Screen.SetResolution(w, h, full, hz),
//   Application.dataPath and .persistentDataPath (settable), Application.OpenedUrls, AnimationClip.length and
//   AudioClip.length (settable).
//   Resources.cs tells how asset files become objects.
//
// One frame: the level load that LoadLevelAsync began completes (OnLevelWasLoaded(index)); Start for scripts not started;
// FixedUpdate (per elapsed fixed step); trigger enter/exit; Update; due Invokes; coroutines; nav-mesh agents, animations
// and audio advance; LateUpdate; OnRenderImage of the cameras' scripts; drawing (GUIText/GUITexture, OnGUI); WaitForEndOfFrame coroutines; due Destroy calls;
// OnApplicationQuit after Quit, then the player prefs are written. Awake and OnEnable run when a component is added to (or its object becomes) active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class DrawnItem
    {
        public string Kind;      // Label, Texture, GUIText, GUITexture
        public string Text;
        public Texture Texture;
        public Rect Rect;
        public Color Color;
        internal int Depth;
        public override string ToString() { return Kind + " " + (Text ?? Texture?.name) + " " + Rect; }
    }

    public static class EngineHost
    {
        public static float FrameStep = 1f / 30f;
        public static int FrameCount { get { return Time.frameCount; } }
        public static bool QuitRequested { get; internal set; }
        public static IList<DrawnItem> Drawn { get; private set; } = new List<DrawnItem>().AsReadOnly();
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static bool inFrame;
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static List<DrawnItem> drawing = new List<DrawnItem>();
        static float fixedTime;
        static bool quitSent;

        public static int Run(int maxFrames)
        {
            int n = 0;
            while (!QuitRequested && n < maxFrames) { RunFrame(); n++; }
            return n;
        }

        public static void RunFrame()
        {
            inFrame = true;
            try
            {
                Time.frameCount++;
                if (Time.frameCount > 1) Time.time += Time.deltaTime;
                int level = Application.FinishLoading();
                if (level >= 0) Send("OnLevelWasLoaded", level);
                foreach (var m in Live()) StartIfNeeded(m);
                for (; fixedTime + Time.fixedDeltaTime <= Time.time; fixedTime += Time.fixedDeltaTime) Send("FixedUpdate", null);
                Physics.UpdateTriggers();
                foreach (var m in Live()) { StartIfNeeded(m); if (m.isEnabledInScene) Call(m, "Update", null, false); }
                foreach (var m in Live())
                    foreach (var inv in m.invokes.ToArray())
                        if (inv.Key <= Time.time && m.invokes.Remove(inv)) Call(m, inv.Value, null, false);
                RunCoroutines(false);
                foreach (var b in Components<Behaviour>()) b.EngineUpdate(Time.deltaTime);
                Send("LateUpdate", null);
                // rendering: each camera hands its (blank) image through the image effects on its object
                foreach (var cam in Components<Camera>())
                    foreach (var m in cam.gameObject.GetComponents<MonoBehaviour>())
                        if (m.isEnabledInScene && m.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is MethodInfo render)
                            try { render.Invoke(m, new object[] { new RenderTexture(), new RenderTexture() }); } catch (Exception e) { Report(e); }
                var screen = Components<GUIElement>().OrderBy(e => e.transform.position.z).Select(e => e.Draw()).Where(d => d != null).ToList();
                var gui = new List<DrawnItem>();
                foreach (var m in Live())
                {
                    if (!m.isEnabledInScene) continue;
                    drawing = new List<DrawnItem>();
                    GUI.BeginScript();
                    Call(m, "OnGUI", null, false);
                    foreach (var d in drawing) d.Depth = GUI.depth;
                    gui.AddRange(drawing);
                }
                screen.AddRange(gui.OrderByDescending(d => d.Depth));
                Drawn = (drawing = screen).AsReadOnly();
                RunCoroutines(true);
                foreach (var d in destroyQueue.ToArray()) { destroyQueue.Remove(d); d.DestroyNow(); }
                if (QuitRequested && !quitSent) { quitSent = true; Send("OnApplicationQuit", null); PlayerPrefs.Save(); }
            }
            finally { inFrame = false; }
        }

        public static void Reset()
        {
            foreach (var g in GameObject.scene.ToArray()) { foreach (var c in g.components) c.destroyed = true; g.destroyed = true; }
            GameObject.scene.Clear();
            behaviours.Clear(); destroyQueue.Clear(); Exceptions.Clear();
            Drawn = new List<DrawnItem>().AsReadOnly(); drawing = new List<DrawnItem>();
            QuitRequested = quitSent = false; fixedTime = 0;
            Time.Reset(); Input.Reset(); Screen.Reset(); Application.Reset(); PlayerPrefs.values.Clear(); Resources.Reset(); GUI.Reset(); Physics.Reset();
            QualitySettings.Reset();
        }

        // ---- used by the other parts of the stand-in
        internal static void Draw(string kind, string text, Texture texture, Rect rect, Color color)
        {
            drawing.Add(new DrawnItem { Kind = kind, Text = text, Texture = texture, Rect = rect, Color = color });
        }
        internal static void QueueDestroy(Object o) { destroyQueue.Add(o); }
        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour m) || m.destroyed) return;
            if (!m.awoken) { m.awoken = true; behaviours.Add(m); Call(m, "Awake", null, false); }
            if (m.isEnabledInScene && !m.onEnableSent) { m.onEnableSent = true; Call(m, "OnEnable", null, false); }
        }
        internal static void Deactivate(Component c)
        {
            if (c is MonoBehaviour m && m.onEnableSent) { m.onEnableSent = false; Call(m, "OnDisable", null, false); }
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            behaviours.RemoveAll(m => m.destroyed);
            return behaviours.ToArray().Where(m => !m.destroyed);
        }
        internal static IEnumerable<T> Components<T>() where T : Behaviour
        {
            return GameObject.scene.ToArray().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<T>().ToArray()).Where(c => c.isEnabledInScene);
        }
        static void StartIfNeeded(MonoBehaviour m)
        {
            if (m.started || !m.isEnabledInScene) return;
            m.started = true;
            Call(m, "Start", null, false);
        }
        static void Send(string message, object value)
        {
            foreach (var m in Live()) if (m.isEnabledInScene) Call(m, message, value, value != null);
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var m in Live())
            {
                if (!m.go.activeInHierarchy) { m.StopAllCoroutines(); continue; }
                foreach (var c in m.coroutines.ToArray()) if (c.Ready(endOfFrame)) c.Step();
            }
        }

        // Unity calls its messages by name, public or not; Start may be a coroutine.
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, bool withValue = true)
        {
            var key = type.AssemblyQualifiedName + "|" + name + "|" + withValue;
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(mi => mi.Name == name && mi.GetParameters().Length <= 1)
                    .OrderBy(mi => mi.GetParameters().Length == (withValue ? 1 : 0) ? 0 : 1).FirstOrDefault();
            return methods[key] = found;
        }
        internal static bool Call(MonoBehaviour m, string name, object value, bool withValue)
        {
            var mi = FindMethod(m.GetType(), name, withValue);
            if (mi == null) return false;
            var ps = mi.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
                args = new[] { value == null && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : value };
            try
            {
                if (mi.Invoke(m, args) is IEnumerator routine) m.StartCoroutine(routine);
            }
            catch (Exception e) { Report(e); }
            return true;
        }
    }
}
