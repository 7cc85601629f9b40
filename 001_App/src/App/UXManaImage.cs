/*
 * Plays a movie from the movie table on this Image through a CriMana movie controller, driven by a
 * per-frame state machine rather than direct calls. Callers only set TargetMovieID. Each update
 * moves the player on from Stop through Prepare, PrepareForRendering and Start. It stops the
 * player when the target differs from the movie last loaded. The controller is found and pointed
 * at the Image in OnCreate. Initialization waits for the shared movie player singleton to be
 * created.
 */
using System.Threading;
using CriWare;
using CriMana = CriWare.CriMana;
using Cysharp.Threading.Tasks;

namespace App
{
    /// <summary>
    /// UX_Mana_ 프리팹용 UX 스크립트
    /// </summary>
    public sealed class UXManaImage : UXFormattedImage
    {
        [UnityEngine.SerializeField]
        private DataTableMovie.ID m_targetMovieID = DataTableMovie.ID.NONE;

        public DataTableMovie.ID TargetMovieID
        {
            get
            {
                return m_targetMovieID;
            }
            set
            {
                m_targetMovieID = value;
            }
        }

        /// <summary>
        /// The ID last passed to SetFile; while playing, it is compared with m_targetMovieID to
        /// detect a changed request.
        /// </summary>
        private DataTableMovie.ID? m_ePlayingMovieID = null;

        private CriManaMovieControllerForUI m_movieController;

        public bool IsPlaying
        {
            get
            {
                if (null == m_movieController.player)
                    return false;

                return CriMana.Player.Status.Playing == m_movieController.player.status;
            }
        }

        public void RequestRelease()
        {
            // With the target reset to NONE, the Stop branch of the update loads nothing, so
            // playback stays stopped until a new TargetMovieID is set.
            m_movieController.player?.Stop();

            Image.enabled = true;
            m_targetMovieID = DataTableMovie.ID.NONE;
        }

        
        // 호출되는 시점은 Awake 다음에 Update 하기 전, 프리팹이 처음으로 순회되는 타이밍
        // 참조를 캐시해 둠
        protected override void OnCreate()
        {
            base.OnCreate();
            m_movieController = gameObject.SafeGetComponent<CriManaMovieControllerForUI>();

            m_movieController.target = this.Image;
            m_movieController.loop = true;
        }

        protected override System.Func<CancellationToken, UniTask> AsyncInitFunc => AsyncInit;

        private async UniTask AsyncInit(CancellationToken _cancellationToken)
        {
            CriMoviePlayer moviePlayer = CriMoviePlayer.Instance;
            // Initialization finishes only once the shared player reports IsCreated.
            await UniTask.WaitUntil(() => moviePlayer.IsCreated);
        }

        protected override System.Action<float> UpdateAction => _update;

        private void _update(float _fDeltaTime)
        {
            // Takes one step per frame, so a new target passes through Stop, Ready and
            // ReadyForRendering before it plays, over several updates. For example, switching the
            // target from A to B while A plays hits the Playing branch and stops A. Once the
            // player reports Stop, the next update loads and prepares B.
            switch (m_movieController.player.status)
            {
                // Stop 상태인데 요청할 MovieID가 설정되어 있다면
                case CriMana.Player.Status.Stop:
                {
                    if (DataTableMovie.ID.NONE != m_targetMovieID)
                    {
                        // 요청받은 MovieID로 다시 설정해서 실행해 줘야 함
                        m_movieController.player.SetFile(null, CriMoviePlayer.GetMoviePath(m_targetMovieID));
                        m_movieController.player.Prepare();

                        // Recorded when the movie is loaded, so the Playing branch can tell when
                        // the request has changed since then.
                        m_ePlayingMovieID = m_targetMovieID;
                    }
                    break;
                }
                // 준비 상태가 되면 다시 재생할 준비를 함
                case CriMana.Player.Status.Ready:
                {
                    m_movieController.player.PrepareForRendering();
                    break;
                }
                // 준비가 됐다면 재생함
                case CriMana.Player.Status.ReadyForRendering:
                {
                    m_movieController.player.Start();
                    break;
                }
                // 재생하는 도중일 때
                case CriMana.Player.Status.Playing:
                {
                    // 재생 중인 ID가 요청한 ID와 다르다면
                    if (m_ePlayingMovieID != m_targetMovieID)
                    {
                        // 멈춰준 다음, 이미지 참조를 활성화해 줌
                        m_movieController.player.Stop();
                        // The Image is enabled again when the movie stops, the same as in
                        // RequestRelease.
                        Image.enabled = true;
                    }
                    break;
                }
            }
        }

        protected override void DoDispose()
        {
            if (null != m_movieController)
            {
                // Finalizes the player before the base disposal drops the Image reference.
                m_movieController.PlayerManualFinalize();
                m_movieController = null;
            }

            base.DoDispose();
        }
    }
}
