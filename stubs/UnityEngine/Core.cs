// Stand-in for UnityEngine's Time, Application, Debug, PlayerPrefs, Screen, SystemInfo, QualitySettings, StackTraceUtility, the legacy
// Input manager (no axes: the parts read the Input System), KeyCode and UnityEngine.Profiling.Profiler (no profiler attached).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using StandIn;

namespace UnityEngine
{
    // A fixed step a frame, so runs repeat (the fixed step goes by scaled time, as the engine's: none while time stands still);
    // realtimeSinceStartup is the wall clock.
    public static class Time
    {
        internal static float s_time, s_unscaledTime, s_delta, s_unscaledDelta, s_fixedAhead;
        internal static int s_frameCount;
        internal static bool s_inFixed;
        static readonly Stopwatch s_clock = Stopwatch.StartNew();
        internal static void Reset()
        {
            s_time = s_unscaledTime = s_delta = s_unscaledDelta = s_fixedAhead = 0f; s_frameCount = 0;
            fixedDeltaTime = 0.02f; timeScale = 1f; s_clock.Restart();
        }
        internal static void Advance()
        {
            s_unscaledDelta = fixedDeltaTime; s_delta = fixedDeltaTime * timeScale;
            s_time += s_delta; s_unscaledTime += s_unscaledDelta; s_frameCount++;
        }
        // The fixed steps the frame's scaled time covers (what is left over waits for the next frame).
        internal static int FixedSteps()
        {
            int n = 0;
            for (s_fixedAhead += s_delta; s_fixedAhead >= fixedDeltaTime * 0.999f; s_fixedAhead -= fixedDeltaTime) n++;
            return n;
        }
        public static float deltaTime => s_inFixed ? fixedDeltaTime : s_delta;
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
        public static bool isPlaying => true;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// A fixed text in this stub, unlike Unity, which returns the engine's version.
        /// </summary>
        public static string unityVersion => "StandIn";
        public static event Action quitting;
        /// <summary>
        /// The process keeps running here: this only sends OnApplicationQuit to the scripts and
        /// raises quitting, unlike Unity's player, which shuts down.
        /// </summary>
        public static void Quit() { World.Broadcast("OnApplicationQuit", null); quitting?.Invoke(); }
        internal static void Reset() => targetFrameRate = -1;
    }

    public static class Debug
    {
        static void Write(string kind, object message) => Console.WriteLine(kind + (message?.ToString() ?? "Null"));
        public static void Log(object message) => Write("", message);
        /// <summary>
        /// The context is dropped here, unlike Unity, which links the message to that object.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("[Warning] ", string.Format(format, args));
        public static void LogError(object message) { Engine.ErrorCount++; Write("[Error] ", message); }
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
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
        /// <summary>
        /// The fullscreen flag is ignored in this stub, unlike Unity, which also switches the
        /// window in or out of fullscreen.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class SystemInfo
    {
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string processorType => "StandIn CPU";
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// Always 0 here, unlike Unity, which reports the processor's frequency in MHz.
        /// </summary>
        public static int processorFrequency => 0;
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVersion => "Null";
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

    // The legacy input manager has no axes set up (the parts read devices through the Input System).
    public static class Input
    {
        public static float GetAxis(string axisName) => 0f;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, At = 64, LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9,
        CapsLock = 301, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Print = 316,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }
}

namespace UnityEngine.Profiling
{
    // Samples go nowhere; the allocated memory is the managed heap's size.
    public static class Profiler
    {
        public static void BeginSample(string name) { }
        public static void EndSample() { }
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null = 4 }
}
