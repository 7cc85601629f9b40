/*
 * Drives Time.timeScale each frame from pause state, hit stops and slow-motion effects. The
 * request methods only set timers and target scales. _Update applies them and counts the timers
 * down in unscaled time, so they keep running while the scale is 0. Frame counts are turned into
 * seconds with the fixed unscaled step captured in Entry.
 */
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using UniRx;
using UnityEngine;

namespace App.Core {
    /// <summary>
    /// 時間の流れを管理する
    /// </summary>
    public class TimeKeeper : CartridgeBase<TimeKeeper> {
        /// <summary>
        /// Any value not above 0 means the timer is idle.
        /// </summary>
        float m_hitStopTimer = -1f;
        float m_timeScaleEffectTimer = -1f;
        float m_hitStopDelayTimer = -1f;
        float m_fixedUnscaledDeltaTime;
        bool m_isPause = false;
        bool m_pauseEnable = false;
        float m_timeScaleEffect  = 1.0f;
        float m_timeScaleEffectRequest  = 1.0f;

        const float kSlowRatio = 0.25f; //スロー演出のスケール値
        /// <summary>
        /// Applied once per frame, not per second: recovering from 0.25 to 1.0 takes 38 frames
        /// (0.75 / 0.02 = 37.5).
        /// </summary>
        const float kSlowRevertRatio = 0.02f; //スロー演出の回復

        public override void Entry( GameFrame gameFrame ) {
            gameFrame.entryPoints.onUpdate.Subscribe( ( dt ) => {
                _Update( dt );
            } );
            m_fixedUnscaledDeltaTime = Time.fixedUnscaledDeltaTime;
            base.SetReady();
        }

        public override void Remove() {
        }

        void internalSetPause( bool bPause, bool sendMessage = true ) {
            if (!bPause) {
                if(sendMessage) {
                    CartridgeBase<GameManager>.Instance.Send( new GameManagerMessage.Packet( DataTableMessage.ID.System_Pause, 0 ) );
                }
                // Resumes at the current slow-motion scale rather than 1, so a slow effect that
                // was interrupted by a pause carries on afterwards.
                Time.timeScale = m_timeScaleEffect;
            }else {
                Time.timeScale = 0.0f;
                if(sendMessage) {
                    CartridgeBase<GameManager>.Instance.Send( new GameManagerMessage.Packet( DataTableMessage.ID.System_Pause, 1 ) );
                }
                CartridgeBase<GFCInput>.Instance.StopVibration();
            }
        }

        void _Update( float deltaTime ) {
            if ( !CartridgeBase<GFCInput>.isInstancing) {
                return;
            }

            // パーク等で無効化されるため毎フレーム監視、ゲーム内のタイムスケールの更新
            if (!pauseEnable) {
                // pauseEnable starts false. While it is false the scale is forced to 1 every
                // frame, and the early return stops every timer from counting down.
                Time.timeScale = 1.0f;
                return;
            }

            if (isPause) {
                // While paused the timers are frozen, since the countdown at the end is skipped.
                return;
            }

            // スロー演出中
            if (m_timeScaleEffectTimer > 0.0f ) {
                m_timeScaleEffect = m_timeScaleEffectRequest;
            }else {
                // Clamp01 also pulls a requested scale above 1 back down: 1.5 becomes 1 on the
                // first frame after the effect ends.
                m_timeScaleEffect = Mathf.Clamp01( m_timeScaleEffect + kSlowRevertRatio );
            }

            // ヒットストップ中
            if (m_hitStopTimer > 0.0f ) {
                // The hit stop timer keeps counting down during the delay, so the freeze lasts
                // about time minus delay: 0.1 s with a 0.03 s delay freezes for roughly 0.07 s.
                if(m_hitStopDelayTimer <= 0f) {
                    Time.timeScale = 0.0f;
                } else {
                    m_hitStopDelayTimer -= Time.unscaledDeltaTime;
                }
            } else {
                Time.timeScale = m_timeScaleEffect;
                m_hitStopDelayTimer = -1f;
            }

            m_hitStopTimer -= Time.unscaledDeltaTime;
            m_timeScaleEffectTimer -= Time.unscaledDeltaTime;
        }

        public void RequestHitStop( float time, float delayTime ) {
            // A longer request replaces the current one, including its delay; a shorter one is
            // ignored while the current one runs.
            if (time > m_hitStopTimer) {
                m_hitStopTimer = time;
                m_hitStopDelayTimer = delayTime;
            }
        }

        public void RequestHitStopByFrame( int frame, int delayFrame = 1 ) {
            if(frame <= 0) {
                return;
            }

            // With a 0.02 s fixed step, 5 frames and the default delay of 1 give 0.1 s and 0.02 s.
            RequestHitStop( frame * m_fixedUnscaledDeltaTime, delayFrame * m_fixedUnscaledDeltaTime );
        }

        public void RequestTimeScaleEffect( float time, float timeScale = 0.5f ) {
            if (time > m_timeScaleEffectTimer) {
                m_timeScaleEffectTimer = time;
                m_timeScaleEffectRequest = timeScale;
            }
        }

        public void RequestTimeScaleEffectByFrame( int frame, float timeScale = 0.5f ) {
            RequestTimeScaleEffect( frame * m_fixedUnscaledDeltaTime, timeScale );
        }

        //! ポーズを外部から設定する
        public bool isPause {
            get {
                return m_isPause;
            }
            set {
                m_isPause = value;
                // The setter reapplies the scale and sends the message even when the value is
                // unchanged; isSequencePause shares this flag but sends nothing.
                internalSetPause( m_isPause );
            }
        }

        //! シーケンスからポーズを設定する
        public bool isSequencePause {
            get {
                return m_isPause;
            }
            set {
                m_isPause = value;
                internalSetPause( m_isPause, false );
            }
        }

        //! ポーズできるかどうか
        public bool pauseEnable {
            get {
                return m_pauseEnable;
            }
            set {
                m_pauseEnable = value;
                if (!m_pauseEnable) {
                    CartridgeBase<GFCInput>.Instance.StopVibration();
                }
            }
        }
        //! FixedUnscaledDeltaTime
        public float fixedUnscaledDeltaTime {
            get {
                return m_fixedUnscaledDeltaTime;
            }
        }
    }
}
