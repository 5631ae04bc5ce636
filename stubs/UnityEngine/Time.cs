// Part of a plain stand-in for the Unity engine: Time. Game time advances by EngineHost.FrameStep (scaled by timeScale) each frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static float levelLoadTime;
        internal static int frameCount;
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get { return EngineHost.FrameStep * timeScale; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }

        internal static void Reset() { frameCount = 0; time = levelLoadTime = 0f; timeScale = 1f; }
    }
}
