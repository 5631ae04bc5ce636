// Part of a plain stand-in for the Unity engine: Resources (assets are files under <Application.dataPath>/Resources/), TextAsset, WWW, AssetBundle.
//
// An asset is found by its path without extension (any extension, case ignored) and becomes, by extension:
// png/jpg/tga/psd/bmp/tif/gif/exr: Texture2D (size from a PNG header, else 64x64); wav/ogg/mp3/aif: AudioClip;
// ogv/mov/mp4: MovieTexture; anim: AnimationClip (a clip's or movie's length: from a WAV header, or the number of seconds
// written in the file, else 1 s); mat: Material; guiskin: GUISkin; ttf/otf/fontsettings: Font; shader: Shader;
// prefab: a GameObject outside the scene carrying the components whose type names the file lists one a line, each
// followed by its serialized values if any ("EntityComponent Id=20");
// anything else: TextAsset. The same path gives the same object until it is unloaded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out var known) && known != null) return known;
            var root = Path.Combine(Application.dataPath, "Resources");
            if (!Directory.Exists(root)) return null;
            var file = Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => string.Equals(Path.ChangeExtension(Path.GetRelativePath(root, f), null).Replace('\\', '/'), path.Replace('\\', '/'), StringComparison.OrdinalIgnoreCase));
            return file == null ? null : loaded[path] = Asset(file);
        }
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return GameObject.FindAll(type, true).Concat(loaded.Values.Where(type.IsInstanceOfType)).ToArray();
        }
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var key in loaded.Where(p => p.Value == assetToUnload).Select(p => p.Key).ToList()) loaded.Remove(key);
        }
        public static AsyncOperation UnloadUnusedAssets() { loaded.Clear(); return new AsyncOperation { isDone = true }; }
        internal static void Reset() { loaded.Clear(); }

        static readonly string[] images = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".tif", ".tiff", ".gif", ".exr" };
        internal static Object Asset(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            if (images.Contains(ext)) asset = Texture2D.FromFile(file);
            else if (ext == ".wav" || ext == ".ogg" || ext == ".mp3" || ext == ".aif" || ext == ".aiff") asset = AudioSamples.ReadWav(new AudioClip { length = Seconds(file) }, file);
            else if (ext == ".ogv" || ext == ".mov" || ext == ".mp4") asset = new MovieTexture { duration = Seconds(file) };
            else if (ext == ".anim") asset = new AnimationClip { length = Seconds(file) };
            else if (ext == ".mat") asset = new Material();
            else if (ext == ".guiskin") asset = new GUISkin();
            else if (ext == ".ttf" || ext == ".otf" || ext == ".fontsettings") asset = new Font();
            else if (ext == ".shader") asset = Shader.Find(name);
            else if (ext == ".prefab") asset = Prefab(file);
            else asset = new TextAsset(file);
            asset.name = name;
            return asset;
        }
        static GameObject Prefab(string file)
        {
            var prefab = new GameObject(Path.GetFileNameWithoutExtension(file), true);
            foreach (var words in File.ReadAllLines(file).Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).Where(w => w.Length > 0))
            {
                var line = words[0];
                var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                    .FirstOrDefault(t => (t.FullName == line || t.Name == line) && typeof(Component).IsAssignableFrom(t));
                if (type == null) { Debug.LogWarning("Prefab " + file + ": no component type " + line); continue; }
                var component = prefab.GetComponent(type) ?? prefab.AddComponent(type);
                foreach (var setting in words.Skip(1)) SetSerialized(component, setting);
            }
            return prefab;
        }
        // A prefab line's "name=value" settings: the component's serialized values, as a prefab holds them.
        static void SetSerialized(Component component, string setting)
        {
            string name = setting.Split('=')[0], text = setting.Substring(name.Length + 1);
            const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            var property = component.GetType().GetProperty(name, all);
            var field = component.GetType().GetField(name, all);
            var valueType = property != null ? property.PropertyType : field.FieldType;
            object value = valueType.IsEnum ? Enum.Parse(valueType, text) : Convert.ChangeType(text, valueType, CultureInfo.InvariantCulture);
            if (property != null) property.SetValue(component, value); else field.SetValue(component, value);
        }
        // A WAV header gives the length; a placeholder may hold its length in seconds as text; else 1 s.
        static float Seconds(string file)
        {
            var bytes = File.ReadAllBytes(file);
            if (bytes.Length >= 44 && Encoding.ASCII.GetString(bytes, 0, 4) == "RIFF")
            {
                int channels = BitConverter.ToInt16(bytes, 22), rate = BitConverter.ToInt32(bytes, 24), bits = BitConverter.ToInt16(bytes, 34);
                for (int i = 12; i + 8 <= bytes.Length; i += 8 + BitConverter.ToInt32(bytes, i + 4))
                    if (Encoding.ASCII.GetString(bytes, i, 4) == "data" && channels * rate * bits > 0)
                        return BitConverter.ToInt32(bytes, i + 4) / (float)(channels * rate * bits / 8);
            }
            return float.TryParse(Encoding.UTF8.GetString(bytes).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float s) ? s : 1f;
        }
    }

    public sealed class TextAsset : Object
    {
        readonly string file;
        internal TextAsset(string file) { this.file = file; }
        public string text { get { return File.ReadAllText(file); } }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
    }

    // Reads file:// addresses at once (relative paths are taken from the current directory; "file://./" before a full path
    // reads that path, as Unity does).
    public sealed class WWW : IDisposable
    {
        readonly string path;
        public WWW(string url)
        {
            path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
            if (path.StartsWith("./")) path = Path.Combine(".", path.Substring(2));
            if (!File.Exists(path)) error = "Couldn't open file " + path;
        }
        public bool isDone { get { return true; } }
        public string error { get; private set; }
        public Texture2D texture { get { return error == null ? Texture2D.FromFile(path) : new Texture2D(8, 8, TextureFormat.RGB24, false); } }
        public AssetBundle assetBundle { get { return error == null ? new AssetBundle(path) : null; } }
        public void Dispose() { }
    }

    // A stand-in bundle file lists its assets' file names (with extension), one a line; the files lie beside it.
    public sealed class AssetBundle : Object
    {
        readonly string folder;
        readonly List<string> files;
        internal AssetBundle(string file)
        {
            folder = Path.GetDirectoryName(Path.GetFullPath(file));
            files = File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
        }
        string Find(string name) { return files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileName(name), StringComparison.OrdinalIgnoreCase)); }
        public bool Contains(string name) { return Find(name) != null; }
        public Object Load(string name)
        {
            var f = Find(name);
            return f == null || !File.Exists(Path.Combine(folder, f)) ? null : Resources.Asset(Path.Combine(folder, f));
        }
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }
}
