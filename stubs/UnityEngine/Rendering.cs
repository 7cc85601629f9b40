// Stand-in for UnityEngine's rendering side (Camera, Material, Shader, Texture, Light, RenderSettings, ParticleSystem,
// TrailRenderer), Cursor and ScreenCapture: plain holders of their values that draw nothing; a screenshot writes a blank image.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Texture : Object { }

    public sealed class Light : Behaviour { }

    public class Shader : Object
    {
        // Property names get ids in the order they are first asked for, as the engine hands out its own.
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        static readonly Dictionary<int, object> s_globals = new Dictionary<int, object>();
        public static int PropertyToID(string name) { if (!s_ids.TryGetValue(name, out var id)) s_ids[name] = id = s_ids.Count + 1; return id; }
        public static void SetGlobalFloat(int nameID, float value) => s_globals[nameID] = value;
        public static void SetGlobalFloat(string name, float value) => SetGlobalFloat(PropertyToID(name), value);
        public static void SetGlobalColor(int nameID, Color value) => s_globals[nameID] = value;
        public static void SetGlobalColor(string name, Color value) => SetGlobalColor(PropertyToID(name), value);
        public static void SetGlobalVector(int nameID, Vector4 value) => s_globals[nameID] = value;
        public static void SetGlobalVector(string name, Vector4 value) => SetGlobalVector(PropertyToID(name), value);
    }

    // A material holds the values set on it (by property id); a copy made for a renderer starts with its source's values.
    public class Material : Object
    {
        [SerializeField] Color m_Color = Color.white;
        readonly Dictionary<int, object> m_values = new Dictionary<int, object>();
        public Material(Material source) { if (source != null) { m_Color = source.m_Color; foreach (var kv in source.m_values) m_values[kv.Key] = kv.Value; name = source.name; } }
        Material() { }
        public Color color { get => m_Color; set => m_Color = value; }
        public void SetFloat(int nameID, float value) => m_values[nameID] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int nameID) => m_values.TryGetValue(nameID, out var v) && v is float f ? f : 0f;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetColor(int nameID, Color value) => m_values[nameID] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public Color GetColor(int nameID) => m_values.TryGetValue(nameID, out var v) && v is Color c ? c : default;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
    }

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    // The lighting settings of the scene: values only.
    public static class RenderSettings
    {
        public static float ambientSkyboxAmount { get; set; }
        public static float haloStrength { get; set; } = 0.5f;
        public static int defaultReflectionResolution { get; set; } = 128;
        public static DefaultReflectionMode defaultReflectionMode { get; set; }
        public static int reflectionBounces { get; set; } = 1;
        public static float reflectionIntensity { get; set; } = 1f;
        public static Texture customReflection { get; set; }
        public static SphericalHarmonicsL2 ambientProbe { get; set; }
        public static Light sun { get; set; }
        public static Material skybox { get; set; }
        public static Color subtractiveShadowColor { get; set; }
        public static float flareStrength { get; set; } = 1f;
        public static Color ambientLight { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static AmbientMode ambientMode { get; set; }
        public static float fogDensity { get; set; } = 0.01f;
        public static Color fogColor { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogEndDistance { get; set; } = 300f;
        public static float fogStartDistance { get; set; }
        public static bool fog { get; set; }
        public static float ambientIntensity { get; set; } = 1f;
        public static float flareFadeSpeed { get; set; } = 3f;
    }

    public class Camera : Behaviour
    {
        [SerializeField] float m_NearClip = 0.3f, m_FarClip = 1000f, m_FieldOfView = 60f;
        public float nearClipPlane { get => m_NearClip; set => m_NearClip = value; }
        public float farClipPlane { get => m_FarClip; set => m_FarClip = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled && c.gameObject.m_tag == "MainCamera") return c;
                return null;
            }
        }
        public static float VerticalToHorizontalFieldOfView(float verticalFieldOfView, float aspectRatio)
            => 2f * (float)Math.Atan(Mathf.Tan(verticalFieldOfView * Mathf.Deg2Rad * 0.5f) * aspectRatio) * Mathf.Rad2Deg;
        public static float HorizontalToVerticalFieldOfView(float horizontalFieldOfView, float aspectRatio)
            => 2f * (float)Math.Atan(Mathf.Tan(horizontalFieldOfView * Mathf.Deg2Rad * 0.5f) / aspectRatio) * Mathf.Rad2Deg;
    }

    public sealed class ParticleSystem : Component { }

    public sealed class TrailRenderer : Renderer { }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class ScreenCapture
    {
        // Writes a blank (black) PNG of the screen's size.
        public static void CaptureScreenshot(string filename)
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(filename));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllBytes(filename, BlankPng(Screen.width, Screen.height));
        }

        static byte[] BlankPng(int width, int height)
        {
            var raw = new byte[(width * 3 + 1) * height];  // filter byte 0 and black RGB on each row
            byte[] zlib;
            using (var ms = new MemoryStream())
            {
                ms.WriteByte(0x78); ms.WriteByte(0x9C);
                using (var d = new DeflateStream(ms, CompressionMode.Compress, true)) d.Write(raw, 0, raw.Length);
                uint a = 1, b = 0;
                foreach (var x in raw) { a = (a + x) % 65521; b = (b + a) % 65521; }
                WriteBE(ms, (b << 16) | a);
                zlib = ms.ToArray();
            }
            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                var ihdr = new MemoryStream();
                WriteBE(ihdr, (uint)width); WriteBE(ihdr, (uint)height);
                ihdr.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
                Chunk(png, "IHDR", ihdr.ToArray());
                Chunk(png, "IDAT", zlib);
                Chunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }
        static void WriteBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static void Chunk(Stream s, string type, byte[] data)
        {
            WriteBE(s, (uint)data.Length);
            var td = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
            Buffer.BlockCopy(data, 0, td, 4, data.Length);
            s.Write(td, 0, td.Length);
            uint crc = 0xFFFFFFFFu;
            foreach (var x in td) { crc ^= x; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1; }
            WriteBE(s, ~crc);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum DefaultReflectionMode { Skybox, Custom }
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    // Spherical-harmonics lighting coefficients: held, not evaluated.
    public struct SphericalHarmonicsL2 { }
}
