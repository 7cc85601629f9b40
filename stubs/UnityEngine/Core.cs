// Stand-in for UnityEngine's Time, Application, Debug, PlayerPrefs, Screen, SystemInfo, QualitySettings and StackTraceUtility.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using StandIn;

namespace UnityEngine
{
    // A fixed step a frame, so runs repeat; realtimeSinceStartup is the wall clock.
    public static class Time
    {
        internal static float s_time, s_unscaledTime, s_delta, s_unscaledDelta;
        internal static int s_frameCount;
        internal static bool s_inFixed;
        static readonly Stopwatch s_clock = Stopwatch.StartNew();
        internal static void Reset()
        {
            s_time = s_unscaledTime = s_delta = s_unscaledDelta = 0f; s_frameCount = 0;
            fixedDeltaTime = 0.02f; timeScale = 1f; s_clock.Restart();
        }
        internal static void Advance()
        {
            s_unscaledDelta = fixedDeltaTime; s_delta = fixedDeltaTime * timeScale;
            s_time += s_delta; s_unscaledTime += s_unscaledDelta; s_frameCount++;
        }
        public static float deltaTime => s_inFixed ? fixedDeltaTime * timeScale : s_delta;
        public static float unscaledDeltaTime => s_unscaledDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float timeScale { get; set; } = 1f;
        public static float time => s_time;
        public static float unscaledTime => s_unscaledTime;
        public static int frameCount => s_frameCount;
        public static float realtimeSinceStartup => (float)s_clock.Elapsed.TotalSeconds;
    }

    public static class Application
    {
        // Files of the run stay beside the binaries, away from the user's home.
        public static string persistentDataPath { get { var p = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StandInData", "persistent"); Directory.CreateDirectory(p); return p; } }
        public static int targetFrameRate { get; set; } = -1;
        public static event Action quitting;
        public static void Quit() { World.Broadcast("OnApplicationQuit", null); quitting?.Invoke(); }
        internal static void Reset() => targetFrameRate = -1;
    }

    public static class Debug
    {
        static void Write(string kind, object message) => Console.WriteLine(kind + (message?.ToString() ?? "Null"));
        public static void Log(object message) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("[Warning] ", string.Format(format, args));
        public static void LogError(object message) { Engine.ErrorCount++; Write("[Error] ", message); }
        public static void LogException(Exception exception) { Engine.ErrorCount++; Write("[Exception] ", exception); }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() => new StackTrace(1, true).ToString();
    }

    // Kept in memory; Save writes them to a file under persistentDataPath, read back on first use.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Prefs => s_prefs ?? (s_prefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>());
        internal static void Reset() => s_prefs = new Dictionary<string, string>();
        public static void SetString(string key, string value) => Prefs[key] = value ?? "";
        public static string GetString(string key) => Prefs.TryGetValue(key, out var v) ? v : "";
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) => Prefs.Remove(key);
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs));
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class SystemInfo
    {
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string processorType => "StandIn CPU";
        public static int processorCount => Environment.ProcessorCount;
        public static int processorFrequency => 0;
        public static string graphicsDeviceName => "Null Device";
        public static int graphicsMemorySize => 0;
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
        public static int graphicsShaderLevel => 0;
        public static bool graphicsMultiThreaded => false;
        public static bool supportsInstancing => false;
        public static bool supports2DArrayTextures => false;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null = 4 }
}
