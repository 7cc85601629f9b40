/*
 * Drives a cut-in timeline through a small state machine. Play moves Stopped to Initialize and
 * tries to start; Update retries until the binder is ready, then steps the director by hand each
 * frame until it is finished. Stopping advances one last frame, evaluates it and stops the
 * director before settling in Stopped. Callers poll the Is* properties to learn where playback is.
 */
using UnityEngine;
using UnityEngine.Playables;


namespace App.SpSkillCutIn
{
    /// <summary>
    /// シネマコンソール最小構成
    /// </summary>
    public class SpSkillCutInAnimationTracker : MonoBehaviour
    {
        [SerializeField]
        SpSkillCutInDirectorBinder m_binder;

        PlayState m_playState = PlayState.Stopped;
        public SpSkillCutInDirectorBinder Binder => m_binder;
        public bool IsAnimationPlaying => m_playState == PlayState.Playing;
        public bool IsAnimationStopping => m_playState == PlayState.Stopping;
        public bool IsAnimationStopped => m_playState == PlayState.Stopped;
        public PlayState CurrPlaySate => m_playState;

        /// <summary>
        /// Unsubscribes itself the first time the director reports stopped, so the handler added in
        /// TriggerPlay fires once per play.
        /// </summary>
        void _evStopped( PlayableDirector d )
        {
            d.stopped -= _evStopped;
        }

        void Update()
        {
            switch ( m_playState ) {
                
                // Initialize retries every frame until the binder exists and reports ready.
                case PlayState.Initialize:
                    {
                        TriggerPlay();
                    }
                    break;
                case PlayState.Playing:
                    {
                        if( m_binder ) {

                            var director = m_binder.Director;
                            // Finishing is judged differently per update mode. In manual mode it
                            // depends on time passing the duration; otherwise the director must
                            // not be playing and the binder's first three animator states must all
                            // be Stopped, so AnmBehaviourStates needs at least three entries.
                            bool bIsFinished = false;
                            if( director.timeUpdateMode == DirectorUpdateMode.Manual ) {
                                // Manualモードで強制的に更新する
                                director.time += Time.deltaTime;
                                director.Evaluate();

                                // Example: with duration 2.0 at 60 frames per second, time grows
                                // by about 0.0167 per frame; the ratio is still 1.0 after 120
                                // frames and exceeds 1 on the 121st.
                                bIsFinished = (director.time / director.duration) > 1.0f;
                            } else {    // サウンドがあると止まってしまう
                                //再生が終了したかどうかのチェック
                                bIsFinished =
                                     (director.state != UnityEngine.Playables.PlayState.Playing) &&
                                      m_binder.AnmBehaviourStates[0] == SpSkillCutInAnimatorStateBehaviour.State.Stopped &&
                                      m_binder.AnmBehaviourStates[1] == SpSkillCutInAnimatorStateBehaviour.State.Stopped &&
                                      m_binder.AnmBehaviourStates[2] == SpSkillCutInAnimatorStateBehaviour.State.Stopped;

                                //初期化前だと止まっていてもスルーする。アニメーター側の初期化が終わるまで待つ
                                if( bIsFinished && m_binder.Director.time > double.Epsilon ) {
                                    bIsFinished = false;
                                }
                            }

                            if( bIsFinished ) {
                                // Stopping is handled on the next Update, not here.
                                m_playState = PlayState.Stopping;
                            }
                        }
                    }
                    break;
                case PlayState.Stopping:
                    {
                        // Advancing one frame and evaluating before Stop applies the frame past
                        // the last checked time before the director halts.
                        m_binder.Director.time += Time.deltaTime;// 一回コマを進める

                        m_binder.Director.Evaluate();
                        m_binder.Director.Stop();
                        m_playState = PlayState.Stopped;
                    }
                    break;
                case PlayState.Stopped:
                    {
                        // 何もせず待機
                    }
                    break;
                default:
                    {
                        // 何もしない
                    }
                    break;
            }
        }

        void TriggerPlay()
        {
            // Does nothing until the binder exists and IsReady is true. The state then stays
            // Initialize, and Update calls this again next frame.
            if( m_binder && m_binder.IsReady ) {

                var director = m_binder.Director;

                director.stopped += _evStopped;
                // In manual mode the director only moves when this class adds Time.deltaTime and
                // calls Evaluate. Time is reset to 0 after Play and evaluated so the first frame
                // shows at once.
                director.timeUpdateMode = DirectorUpdateMode.Manual;
                director.Play();
                director.time = 0;
                director.Evaluate();

                m_playState = PlayState.Playing;
            }
        }

        public void Play()
        {
            // Ignored unless fully Stopped, so calling Play during playback or while stopping does
            // not restart it.
            if( m_playState == PlayState.Stopped ) {

                // 再生できる状態なら再生できる状態にする
                m_playState = PlayState.Initialize;

                TriggerPlay();
            }
        }

        public void Stop()
        {
            // Requires m_binder to be set. A manual director jumps to its end, and the Stopping
            // state then advances one more frame and evaluates it on the next Update.
            m_binder.Director.Stop();

            if( m_binder.Director.timeUpdateMode == DirectorUpdateMode.Manual ) {
                m_binder.Director.time = m_binder.Director.duration;
            }

            m_playState = PlayState.Stopping;
        }

        // DirectorControllerのライフサイクルから取得した必要なパラメータ類
        public enum PlayState
        {
            /// <summary>
            /// Play was requested, but the binder was not yet ready.
            /// </summary>
            Initialize,
            Playing,
            Stopping,
            Stopped,
        }
    }
}
