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
        [SerializeField] Shader m_Shader;
        [SerializeField] Color m_Color = Color.white;
        readonly Dictionary<int, object> m_values = new Dictionary<int, object>();
        public Material(Material source) { if (source != null) { m_Shader = source.m_Shader; m_Color = source.m_Color; foreach (var kv in source.m_values) m_values[kv.Key] = kv.Value; name = source.name; } }
        public Material(Shader shader) { m_Shader = shader; }
        Material() { }
        public Shader shader { get => m_Shader; set => m_Shader = value; }
        /// <summary>
        /// The color is stored apart from the property values, so SetColor and GetColor with any id
        /// never reach it. In Unity, this property reads and writes the shader's main color
        /// property.
        /// </summary>
        public Color color { get => m_Color; set => m_Color = value; }
        // A plain material takes every property.
        public bool HasProperty(int nameID) => true;
        /// <summary>
        /// Unity checks the material's shader and returns false for a property that shader lacks.
        /// This stub consults no shader and returns true for every name or id.
        /// </summary>
        public bool HasProperty(string name) => true;
        public void SetInt(int nameID, int value) => m_values[nameID] = value;
        public void SetInt(string name, int value) => SetInt(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => m_values[nameID] = value;
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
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

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    // A perspective camera over the whole screen; it renders nothing.
    public class Camera : Behaviour
    {
        [SerializeField] float m_NearClip = 0.3f, m_FarClip = 1000f, m_FieldOfView = 60f;
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }
        public void CopyFrom(Camera other) { m_NearClip = other.m_NearClip; m_FarClip = other.m_FarClip; m_FieldOfView = other.m_FieldOfView; m_ClearFlags = other.m_ClearFlags; transform.position = other.transform.position; transform.rotation = other.transform.rotation; }
        public void Render() { }
        // Screen pixels (origin lower left) and depth along the view, from the camera's transform and field of view.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float th = Mathf.Tan(m_FieldOfView * Mathf.Deg2Rad * 0.5f), aspect = (float)Screen.width / Screen.height;
            if (v.z == 0f) return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            return new Vector3((v.x / (v.z * th * aspect) + 1f) * 0.5f * Screen.width, (v.y / (v.z * th) + 1f) * 0.5f * Screen.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float th = Mathf.Tan(m_FieldOfView * Mathf.Deg2Rad * 0.5f), aspect = (float)Screen.width / Screen.height;
            float nx = position.x / Screen.width * 2f - 1f, ny = position.y / Screen.height * 2f - 1f;
            var v = new Vector3(nx * position.z * th * aspect, ny * position.z * th, position.z);
            return transform.position + transform.rotation * v;
        }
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

    // Emits nothing: no particle is ever alive.
    public sealed class ParticleSystem : Component
    {
        [SerializeField] float m_SimulationSpeed = 1f;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_EmissionEnabled = true;
        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem s) { m_System = s; }
            public float simulationSpeed { get => m_System.m_SimulationSpeed; set => m_System.m_SimulationSpeed = value; }
            public bool playOnAwake { get => m_System.m_PlayOnAwake; set => m_System.m_PlayOnAwake = value; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem s) { m_System = s; }
            public bool enabled { get => m_System.m_EmissionEnabled; set => m_System.m_EmissionEnabled = value; }
        }
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public int particleCount => 0;
        public void Play() { }
        public void Pause() { }
    }

    // Keeps the positions set on it.
    public sealed class TrailRenderer : Renderer
    {
        readonly List<Vector3> m_positions = new List<Vector3>();
        public int positionCount => m_positions.Count;
        public Vector3 GetPosition(int index) => m_positions[index];
        /// <summary>
        /// Nothing adds a point as the object moves, unlike Unity's trail, so the list stays empty.
        /// Any index passed here or to GetPosition is out of range.
        /// </summary>
        public void SetPosition(int index, Vector3 position) => m_positions[index] = position;
        public void Clear() => m_positions.Clear();
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        internal static void Reset() { visible = true; lockState = CursorLockMode.None; }
    }

    public static class ScreenCapture
    {
        // Writes a blank (black) PNG of the screen's size.
        public static void CaptureScreenshot(string filename)
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(filename));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            // The file is written at once here. Unity writes it only after the frame has rendered,
            // so it appears later there.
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
