// Part of a plain stand-in for the Unity engine: renderers, materials, shaders, textures, lights, meshes, particles and
// quality settings. Nothing is rendered: these keep the values they are given (a Texture2D keeps real pixels).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Texture2D's pixel array feeds bilinear sampling and a real PNG encoder, Material keeps its
    /// values in a name-keyed dictionary that clones copy, and the static quality settings keep
    /// plain values until Reset.
    /// </summary>
    public enum TextureFormat { RGB24 = 3 }
    public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }
    public enum ShadowProjection { CloseFit, StableFit }
    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }

    public class Texture : Object { }

    public sealed class Texture2D : Texture
    {
        Color[] pixels;
        int w, h;
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = width; h = height; this.format = format; pixels = new Color[w * h]; }
        public int width { get { return w; } }
        public int height { get { return h; } }
        public TextureFormat format { get; private set; }

        // From a PNG its size (pixels stay blank); anything else is a 64x64 placeholder.
        internal static Texture2D FromFile(string file)
        {
            int w = 64, h = 64;
            using (var f = File.OpenRead(file))
            {
                var b = new byte[24];
                if (f.Read(b, 0, 24) == 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                {
                    w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
                    h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
                }
            }
            return new Texture2D(w, h, TextureFormat.RGB24, false) { name = Path.GetFileNameWithoutExtension(file) };
        }

        public Color[] GetPixels(int miplevel) { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors, int miplevel) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        public Color GetPixelBilinear(float u, float v)
        {
            if (pixels.Length == 0) return new Color(0, 0, 0, 0);
            float x = Mathf.Clamp(u * w - 0.5f, 0, w - 1), y = Mathf.Clamp(v * h - 0.5f, 0, h - 1);
            int x0 = (int)x, y0 = (int)y, x1 = Math.Min(x0 + 1, w - 1), y1 = Math.Min(y0 + 1, h - 1);
            float fx = x - x0, fy = y - y0;
            return Color.Lerp(Color.Lerp(pixels[y0 * w + x0], pixels[y0 * w + x1], fx), Color.Lerp(pixels[y1 * w + x0], pixels[y1 * w + x1], fx), fy);
        }
        // The stand-in's screen has no pixels: reading it gives black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (x + destX < w && y + destY < h) pixels[(y + destY) * w + x + destX] = Color.black;
        }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, where Apply sends the pixel changes to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++)
                {
                    var c = pixels[y * w + x];
                    foreach (var v in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Mathf.Clamp(Mathf.Round(v * 255f), 0, 255));
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            Chunk(png, "IHDR", BigEndian(w, h).Cat(new byte[] { 8, 6, 0, 0, 0 }));
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static byte[] BigEndian(params int[] values)
        {
            var b = new byte[values.Length * 4];
            for (int i = 0; i < values.Length; i++) { b[i * 4] = (byte)(values[i] >> 24); b[i * 4 + 1] = (byte)(values[i] >> 16); b[i * 4 + 2] = (byte)(values[i] >> 8); b[i * 4 + 3] = (byte)values[i]; }
            return b;
        }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var typed = System.Text.Encoding.ASCII.GetBytes(type).Cat(data);
            s.Write(BigEndian(data.Length), 0, 4);
            s.Write(typed, 0, typed.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var b in typed) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1)); }
            s.Write(BigEndian((int)~crc), 0, 4);
        }
    }

    static class ByteArrays
    {
        public static byte[] Cat(this byte[] a, byte[] b) { var r = new byte[a.Length + b.Length]; a.CopyTo(r, 0); b.CopyTo(r, a.Length); return r; }
    }

    public sealed class RenderTexture : Texture { }

    // Plays for its duration (from the asset, see Resources; 1 s by default) in game time.
    public sealed class MovieTexture : Texture
    {
        float startedAt = -1f, pausedAt = -1f;
        internal float duration = 1f;
        public bool isPlaying { get { return startedAt >= 0 && Time.time - startedAt < duration; } }
        // Play after Pause goes on where the movie was paused.
        public void Play() { if (!isPlaying) startedAt = Time.time - System.Math.Max(pausedAt, 0f); pausedAt = -1f; }
        public void Stop() { startedAt = pausedAt = -1f; }
        public void Pause() { if (isPlaying) { pausedAt = Time.time - startedAt; startedAt = -1f; } }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, which returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        /// <summary>
        /// Always true here, while Unity reports whether the running graphics hardware can use the
        /// shader.
        /// </summary>
        public bool isSupported { get { return true; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        internal Material() { }
        public Material(Shader shader) { }   // (the stand-in keeps no shader)
        Material(Material source) { properties = new Dictionary<string, object>(source.properties); }
        public Color color { get { return properties.TryGetValue("_Color", out var c) ? (Color)c : Color.white; } set { properties["_Color"] = value; } }
        public Texture mainTexture { get { return properties.TryGetValue("_MainTex", out var t) ? (Texture)t : null; } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return properties.TryGetValue("_MainTex_Scale", out var v) ? (Vector2)v : new Vector2(1, 1); } set { properties["_MainTex_Scale"] = value; } }
        public void SetTexture(string name, Texture value) { properties[name] = value; }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public float GetFloat(string name) { return properties.TryGetValue(name, out var v) ? (float)v : 0f; }
        public Texture GetTexture(string name) { return properties.TryGetValue(name, out var t) ? (Texture)t : null; }
        public Vector2 GetTextureOffset(string name) { return properties.TryGetValue(name + "_ST", out var v) ? (Vector2)v : new Vector2(0, 0); }
        public void SetTextureOffset(string name, Vector2 offset) { properties[name + "_ST"] = offset; }
        internal override Object Clone() { return Copy(name + "(Clone)"); }
        internal Material Copy(string newName) { return new Material(this) { name = newName }; }
    }

    public class Renderer : Component
    {
        Material[] materials = new Material[1];
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get { return materials[0]; } set { materials[0] = value; } }
        // As in Unity, the first read of .material gives this renderer its own copy; an assigned material is shared until then.
        bool ownMaterial;
        public Material material
        {
            get
            {
                if (!ownMaterial && materials[0] != null) { materials[0] = materials[0].Copy(materials[0].name + " (Instance)"); ownMaterial = true; }
                return materials[0];
            }
            set { materials[0] = value; ownMaterial = false; }
        }
        internal override Component CloneComponent() { var r = (Renderer)base.CloneComponent(); r.materials = (Material[])materials.Clone(); r.ownMaterial = false; return r; }
    }
    public sealed class MeshRenderer : Renderer { }
    public sealed class SkinnedMeshRenderer : Renderer
    {
        /// <summary>
        /// Always empty and read-only in this stub, unlike Unity, where bones can be assigned and
        /// list the skinned mesh's bones.
        /// </summary>
        public Transform[] bones { get; } = new Transform[0];
    }

    internal sealed class Mesh : Object
    {
        public Bounds bounds;
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
        public int cullingMask { get; set; } = -1;
    }

    public sealed class ParticleSystem : Component
    {
        Particle[] particles = new Particle[0];
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
        }
        public bool enableEmission { get; set; } = true;
        public float emissionRate { get; set; } = 10f;
        public int particleCount { get { return particles.Length; } }
        /// <summary>
        /// withChildren is ignored here, unlike Unity, which then also checks child particle
        /// systems.
        /// </summary>
        public bool IsAlive(bool withChildren) { return enableEmission || particles.Length > 0; }
        public int GetParticles(Particle[] buffer) { int n = Math.Min(buffer.Length, particles.Length); Array.Copy(particles, buffer, n); return n; }
        public void SetParticles(Particle[] buffer, int size) { particles = new Particle[size]; Array.Copy(buffer, particles, size); }
    }

    public sealed class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
    }

    public static class Graphics
    {
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which draws source into dest through the
        /// material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects { get { return true; } }
    }

    public static class QualitySettings
    {
        static int level = 3;
        /// <summary>
        /// A fixed list of six names here, unlike Unity, which gives the levels set up in the
        /// project.
        /// </summary>
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static int GetQualityLevel() { return level; }
        /// <summary>
        /// Only the clamped index is stored and applyExpensiveChanges is ignored, while Unity also
        /// switches the other quality settings to that level's values.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, names.Length - 1); }
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static int antiAliasing { get; set; }
        public static BlendWeights blendWeights { get; set; } = BlendWeights.TwoBones;
        public static float lodBias { get; set; } = 1f;
        public static int maximumLODLevel { get; set; }
        public static int pixelLightCount { get; set; } = 2;
        public static int shadowCascades { get; set; } = 2;
        public static float shadowDistance { get; set; } = 40f;
        public static ShadowProjection shadowProjection { get; set; } = ShadowProjection.StableFit;
        public static int vSyncCount { get; set; } = 1;
        internal static void Reset()
        {
            level = 3; anisotropicFiltering = AnisotropicFiltering.Enable; antiAliasing = 0; blendWeights = BlendWeights.TwoBones; lodBias = 1f;
            maximumLODLevel = 0; pixelLightCount = 2; shadowCascades = 2; shadowDistance = 40f; shadowProjection = ShadowProjection.StableFit; vSyncCount = 1;
        }
    }
}
