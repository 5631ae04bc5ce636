// Part of a plain stand-in for the Unity engine: Application, Screen, PlayerPrefs (kept in a file in the per-user folder), Debug (prints to the console).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        static readonly List<string> levels = new List<string> { "" };   // build indexes: the start scene is 0
        static AsyncOperation loading;

        // The game's data folder and the folder for user files: host-set (setting the latter reads the player prefs kept there).
        public static string dataPath { get; set; } = Environment.CurrentDirectory;
        static string persistent = Path.Combine(Path.GetTempPath(), "mynos-persistent");
        public static string persistentDataPath { get { Directory.CreateDirectory(persistent); return persistent; } set { persistent = value; PlayerPrefs.Load(); } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string loadedLevelName { get; private set; } = "";
        public static bool isLoadingLevel { get { return loading != null; } }
        public static readonly List<string> OpenedUrls = new List<string>();   // host side: what OpenURL asked for

        // The new level's name counts at once; the load completes at the start of the next frame (OnLevelWasLoaded).
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            loadedLevelName = levelName;
            if (!levels.Contains(levelName)) levels.Add(levelName);
            return loading = new AsyncOperation();
        }
        internal static int FinishLoading()
        {
            if (loading == null) return -1;
            loading.isDone = true;
            loading = null;
            Time.levelLoadTime = Time.time;
            return levels.IndexOf(loadedLevelName);
        }
        public static void Quit() { EngineHost.QuitRequested = true; }
        public static void OpenURL(string url) { OpenedUrls.Add(url); }
        /// <summary>
        /// Writes the PNG of a newly made Texture2D of the screen's size, not the rendered frame
        /// that Unity saves.
        /// </summary>
        public static void CaptureScreenshot(string filename) { File.WriteAllBytes(filename, new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false).EncodeToPNG()); }

        internal static void Reset() { loadedLevelName = ""; loading = null; levels.RemoveRange(1, levels.Count - 1); OpenedUrls.Clear(); }
    }

    public sealed class AsyncOperation
    {
        /// <summary>
        /// isDone is internal here, so scripts cannot poll it as they can Unity's isDone and
        /// progress.
        /// </summary>
        internal bool isDone;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    // The stand-in's screen: 1920x1080 unless the host (or the game) calls SetResolution.
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static bool showCursor { get; set; } = true;
        /// <summary>
        /// preferredRefreshRate is ignored, and the size changes at once rather than after the
        /// current frame as in Unity.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static Resolution[] resolutions
        {
            get
            {
                var all = new List<Resolution>();
                foreach (var s in new[] { new[] { 1280, 720 }, new[] { 1600, 900 }, new[] { 1920, 1080 } })
                    all.Add(new Resolution { width = s[0], height = s[1], refreshRate = 60 });
                if (!all.Contains(currentResolution)) all.Add(currentResolution);
                return all.ToArray();
            }
        }
        internal static void Reset() { width = 1920; height = 1080; fullScreen = true; showCursor = true; }
    }

    // Kept in memory; written to the per-user folder on quit (EngineHost), read from there at the host's start.
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        /// <summary>
        /// Save is internal here, so scripts cannot call it as they can in Unity; the file is
        /// written only on quit.
        /// </summary>
        internal static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(values)); }
        internal static void Load()
        {
            values.Clear();
            if (File.Exists(file))
                foreach (var v in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                    values[v.Key] = v.Value.ValueKind == JsonValueKind.Number ? v.Value.GetInt32() : (object)v.Value.GetString();
        }
        public static int GetInt(string key) { return values.TryGetValue(key, out var v) && v is int i ? i : 0; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static string GetString(string key) { return values.TryGetValue(key, out var v) && v is string s ? s : ""; }
        public static void SetString(string key, string value) { values[key] = value; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        /// <summary>
        /// context is ignored; in Unity it marks the object the message belongs to.
        /// </summary>
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}
