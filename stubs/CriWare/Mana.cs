// Stand-in for CRIWARE's Unity plugin (CriWare), movies (Sofdec, CriMana): plain, nothing is decoded or drawn. Prepare and
// PrepareForRendering are ready at once; a movie that starts plays this frame and reads as ended from the next one, unless it loops.
using UnityEngine;
using UnityEngine.UI;

namespace CriWare.CriMana
{
    public class Player
    {
        public enum Status { Stop, Ready, ReadyForRendering, Playing, PlayEnd }

        Status m_Status = Status.Stop;
        int m_StartFrame;
        bool m_Paused;
        internal CriManaMovieMaterialBase m_Owner;   // its loop setting

        public Status status
        {
            get
            {
                if (m_Status == Status.Playing && !(m_Owner != null && m_Owner.loop) && !m_Paused && Time.frameCount > m_StartFrame) m_Status = Status.PlayEnd;
                return m_Status;
            }
        }

        public bool SetFile(CriFsBinder binder, string moviePath) => true;
        public void SetVolume(float volume) { }
        public void Prepare() { if (m_Status == Status.Stop || m_Status == Status.PlayEnd) m_Status = Status.Ready; }
        public void PrepareForRendering() { if (m_Status == Status.Ready) m_Status = Status.ReadyForRendering; }
        public void Start() { m_Status = Status.Playing; m_StartFrame = Time.frameCount; m_Paused = false; }
        public void Stop() { m_Status = Status.Stop; m_Paused = false; }
        public void Pause(bool sw) { m_Paused = sw; }
    }
}

namespace CriWare
{
    public class CriManaMovieMaterialBase : MonoBehaviour
    {
        // The frames a movie may drop (the callers cast a count, or -1 for no limit).
        public enum MaxFrameDrop { }

        [SerializeField] bool m_loop;

        public CriMana.Player player { get; private set; }
        public bool loop { get => m_loop; set => m_loop = value; }
        public MaxFrameDrop maxFrameDrop { get; set; }

        protected CriManaMovieMaterialBase() { player = new CriMana.Player { m_Owner = this }; }

        public void Play() => player?.Start();
        public void Stop() => player?.Stop();
        public void Pause(bool sw) => player?.Pause(sw);
        // The player is given up (the component has none after).
        public void PlayerManualFinalize() { player?.Stop(); player = null; }
    }

    // Draws its movie into a UI graphic (nothing is drawn here).
    public class CriManaMovieControllerForUI : CriManaMovieMaterialBase
    {
        [SerializeField] Graphic m_target;
        public Graphic target { get => m_target; set => m_target = value; }
    }
}
