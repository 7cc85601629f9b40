// Stand-in for CRIWARE's Unity plugin (CriWare), audio (ADX): plain, no sound is made. Cue sheets register by name at once;
// a cue that starts plays this frame and reads as ended from the next one, unless the player loops (then until it is stopped).
using System.Collections.Generic;
using StandIn;
using UnityEngine;

namespace CriWare
{
    // The file binder a cue sheet or movie may be read through (none here).
    public class CriFsBinder { }

    public class CriAtomCueSheet
    {
        public string name;
    }

    public class CriAtom : MonoBehaviour
    {
        static readonly Dictionary<string, CriAtomCueSheet> s_cueSheets = new Dictionary<string, CriAtomCueSheet>();
        static CriAtom() { Engine.Resetting += s_cueSheets.Clear; }

        // No sheet is ever still loading: AddCueSheetAsync registers it at once.
        public static bool CueSheetsAreLoading => false;

        public static CriAtomCueSheet AddCueSheetAsync(string name, string acbFile, string awbFile, CriFsBinder binder = null, bool loadAwbOnMemory = false)
        {
            if (!s_cueSheets.TryGetValue(name, out var sheet)) s_cueSheets[name] = sheet = new CriAtomCueSheet { name = name };
            return sheet;
        }
        public static CriAtomCueSheet GetCueSheet(string name) => name != null && s_cueSheets.TryGetValue(name, out var sheet) ? sheet : null;
        public static void RemoveCueSheet(string name) { if (name != null) s_cueSheets.Remove(name); }
    }

    public static class CriAtomEx
    {
        // The mixer's DSP bus snapshot (no mixing here).
        public static void ApplyDspBusSnapshot(string snapshot_name, int time_ms) { }
    }

    public class CriAtomExPlayer
    {
        public enum Status { Stop, Prep, Playing, PlayEnd, Error }

        Status m_Status = Status.Stop;
        int m_StartFrame;
        bool m_Loop;
        internal bool m_Paused;

        public Status GetStatus()
        {
            if (m_Status == Status.Playing && !m_Loop && !m_Paused && Time.frameCount > m_StartFrame) m_Status = Status.PlayEnd;
            return m_Status;
        }
        public void Loop(bool sw) { m_Loop = sw; }
        public void SetSelectorLabel(string selector, string label) { }
        public void ClearSelectorLabels() { }

        internal void Start() { m_Status = Status.Playing; m_StartFrame = Time.frameCount; }
        internal void Stop() { m_Status = Status.Stop; }
    }

    public class CriAtomSourceBase : MonoBehaviour
    {
        public enum Status { Stop, Prep, Playing, PlayEnd, Error }

        [SerializeField] string m_cueSheet = "";
        [SerializeField] string m_cueName = "";
        [SerializeField] float m_volume = 1f;
        [SerializeField] float m_pitch;
        [SerializeField] bool m_use3dPositioning = true;

        public CriAtomExPlayer player { get; } = new CriAtomExPlayer();
        public string cueSheet { get => m_cueSheet; set => m_cueSheet = value; }
        public string cueName => m_cueName;
        public float volume { get => m_volume; set => m_volume = value; }
        public float pitch { get => m_pitch; set => m_pitch = value; }
        public bool use3dPositioning { get => m_use3dPositioning; set => m_use3dPositioning = value; }
        public Status status => (Status)player.GetStatus();

        public void Play(int cueId) => player.Start();
        public void Stop() => player.Stop();
        public void Pause(bool sw) => player.m_Paused = sw;
        public bool IsPaused() => player.m_Paused;
    }

    public class CriAtomSource : CriAtomSourceBase { }

    // The ears of 3D sound (plain).
    public class CriAtomListener : MonoBehaviour { }

    // The library's start-up and error report components (plain).
    public class CriWareInitializer : MonoBehaviour { }
    public class CriWareErrorHandler : MonoBehaviour { }
}
