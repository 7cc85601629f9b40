/*
 * Measures average frame time over a real-time window and, once that window exceeds
 * m_UpdateInterval seconds, writes a status block to a UI Text. The block holds milliseconds per
 * frame, the engine version, the graphics device type and version, the frame count, and the
 * accumulated scaled time. It ends with whatever text the static log handlers leave in a shared
 * LogEventArgs. Text output happens only when a Text was assigned before Start ran.
 */
using UnityEngine.UI;

namespace PS5ShareSample
{
    public class FrameTimer : UnityEngine.MonoBehaviour
    {
        #region const definition

        #endregion

        #region Serialized Field
        public UnityEngine.UI.Text m_UIText;
        public bool m_ShowCameraStates = true;
        public bool m_ShowQualitySettings = true;
        public bool m_ShowVideoOutSettings = true;
        public float m_UpdateInterval = 0.5f;
        #endregion

        #region NonSerialized Field
        /// <summary>
        /// Running total of scaled deltaTime since Start; it is never reset, unlike the frame
        /// counter.
        /// </summary>
        private float m_Time;
        private float m_LastInterval;
        /// <summary>
        /// Frames counted since the last report; as a float it makes the ms division below
        /// floating-point.
        /// </summary>
        private float m_Frames;
        /// <summary>
        /// Cached once in Start, so a Text assigned after Start never enables output.
        /// </summary>
        private bool m_HasUIText;
        #endregion

        #region EventHandler
        public class LogEventArgs
        {
            public string logText;
        }

        public delegate void LogEventHandler(LogEventArgs eventArgs);

        /// <summary>
        /// Static multicast delegate shared by all FrameTimer instances; every subscriber receives
        /// the same LogEventArgs, so later handlers can read or overwrite logText set by earlier
        /// ones.
        /// </summary>
        public static LogEventHandler sm_LogEventHandlers;
        #endregion

        void Start()
        {
            m_LastInterval = UnityEngine.Time.realtimeSinceStartup;
            m_Frames = 0;
            if (m_UIText != null)
            {
                m_HasUIText = true;
            }
        }

        // Update is called once per frame
        void Update()
        {
            m_Time += UnityEngine.Time.deltaTime;
            ++m_Frames;
            float timenow = UnityEngine.Time.realtimeSinceStartup;
            // The window is measured in real time, so it is unaffected by Time.timeScale.
            if (timenow > m_LastInterval + m_UpdateInterval)
            {
                if (m_HasUIText)
                {
                    // Average frame time over the window; for example 0.5 s and 30 frames give 0.5
                    // / 30 * 1000 = 16.67 ms.
                    float ms = (timenow - m_LastInterval) / m_Frames * 1000.0f;
                    string fpstext = ms.ToString("f2") + "ms";
                    string unitytext = ", unity " + UnityEngine.Application.unityVersion;
                    string gfxtext = $"{", "} gfx type {UnityEngine.SystemInfo.graphicsDeviceType}, gfx version {UnityEngine.SystemInfo.graphicsDeviceVersion}";
                    string timetext = "\n";
                    timetext += "Frame count: " + UnityEngine.Time.frameCount.ToString() + "\n";
                    timetext += $"Time: {m_Time}{"\n"}";

                    LogEventArgs eventArgs = new LogEventArgs();
                    // With no subscribers, logText stays null and the concatenation adds nothing
                    // after the trailing newline.
                    if (sm_LogEventHandlers != null)
                    {
                        sm_LogEventHandlers(eventArgs);
                    }
                    m_UIText.text = fpstext + unitytext + gfxtext + timetext + "\n" + eventArgs.logText;
                }
                // The counters reset even when there is no Text, so each window starts fresh.
                m_Frames = 0;
                m_LastInterval = timenow;
            }
        }
    }
}
