/*
 * Drives screen fades through one UI Image filler, which the game frame supplies at Entry. Each
 * public fade call builds a FadeColorExecuter, or takes one the caller built, and hands it to
 * FadeFromExecuter. That method finishes any running executer, hides the filler, stores the new
 * one and runs its first step. Each frame the onUpdate subscription steps the stored executer
 * until it reports completion, then drops it. IsFadeExec and FadeEndWait only read that stored
 * reference, so a fade counts as running for exactly as long as an executer is held.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Rensaren.GameFrame.Cartridge
{
    /// <summary>
    /// Fader
    /// </summary>
    [System.Serializable]
    public class Fader : CartridgeBase<Fader>, IFader
    {
        /// <summary>
        /// 所持FadeExecuter
        /// </summary>
        private FadeExecuterBase m_fadeExecuter;

        /// <summary>
        /// フェード用の塗りつぶしテクスチャ。
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Image m_filler;

        /// <summary>
        /// FadeStart呼び出しのキャンセルフラグ
        /// </summary>
        private bool fadeStartCallBan = false;

        //--------------------------------------------------------
        /**
         * 色でフェードする。
         * @param	time		フェード時間。
         * @param	_targetColor	フェードしたときのフィルター色。
         * @param	onFinish	フェード終了時に呼ばれるハンドラー
         */
        public void FadeColor(float _time, Color _targetColor, System.Action _onFinish = null, bool _isTimeUnscaled = false)
        {
            // The start colour is read from the filler here, before FadeFromExecuter finishes any
            // running fade, so the new fade blends from wherever the filler is now; a time of zero
            // or less jumps straight to the target.
            FadeColorExecuter executer = new FadeColorExecuter(_time, _targetColor, m_filler, _onFinish, _isTimeUnscaled);
            FadeFromExecuter(executer);
        }

        //--------------------------------------------------------
        /**
         * 黒でフェードする。
         * @param	time		フェード時間。
         * @param	onFinish	フェード終了時のハンドラー
         */
        public void FadeInBlack(float time, System.Action onFinish = null, bool isTimeUnscaled = false)
        {
            // Target alpha is 0. Blending from opaque black (0,0,0,1), half the time gives
            // (0,0,0,0.5), and once alpha reaches 0 the finish step hides the filler.
            FadeColor(time, new Color(0, 0, 0, 0), onFinish, isTimeUnscaled);
        }

        //--------------------------------------------------------
        /**
         * 白でフェードする。
         * @param	time		フェード時間。
         * @param	onFinish	フェード終了時のハンドラー
         */
        public void FadeInWhite(float time, System.Action onFinish = null, bool isTimeUnscaled = false)
        {
            // Same as FadeInBlack but clears toward transparent white, so only the RGB channels
            // differ from a black fade-in.
            FadeColor(time, new Color(1, 1, 1, 0), onFinish, isTimeUnscaled);
        }

        //--------------------------------------------------------
        /**
         * 黒でフェードする。
         * @param	time		フェード時間。
         * @param	onFinish	フェード終了時のハンドラー
         */
        public void FadeOutBlack(float time, System.Action onFinish = null, bool isTimeUnscaled = false)
        {
            // Target alpha is 1, so the filler ends opaque and stays shown after finish, covering
            // the screen until a later fade clears it.
            FadeColor(time, new Color(0, 0, 0, 1), onFinish, isTimeUnscaled);
        }

        //--------------------------------------------------------
        /**
         * 白でフェードする。
         * @param	time		フェード時間。
         * @param	onFinish	フェード終了時のハンドラー
         */
        public void FadeOutWhite(float time, System.Action onFinish = null, bool isTimeUnscaled = false)
        {
            FadeColor(time, new Color(1, 1, 1, 1), onFinish, isTimeUnscaled);
        }

        //--------------------------------------------------------
        /**
         * フィルターを不透明な黒に戻してから、黒でフェードインする。
         * @param	time		フェード時間。
         * @param	onFinish	フェード終了時のハンドラー
         */
        public void FadeInBlackWithReset(float time, System.Action onFinish = null, bool isTimeUnscaled = false)
        {
            // The running fade is finished first, then the filler starts from opaque black.
            CancelFinish();
            m_filler.color = new Color(0, 0, 0, 1);
            // FadeInBlack reads this opaque black as its start colour, so the fade always runs
            // alpha 1 to 0; the CancelFinish inside FadeFromExecuter then finds nothing running.
            FadeInBlack(time, onFinish, isTimeUnscaled);
        }

        //--------------------------------------------------------
        /**
         * フィルターを不透明な白に戻してから、白でフェードインする。
         * @param	time		フェード時間。
         * @param	onFinish	フェード終了時のハンドラー
         */
        public void FadeInWhiteWithReset(float time, System.Action onFinish = null, bool isTimeUnscaled = false)
        {
            CancelFinish();
            // Opaque white start, so the fade runs alpha 1 to 0 whatever colour an earlier fade
            // left.
            m_filler.color = new Color(1, 1, 1, 1);
            FadeInWhite(time, onFinish, isTimeUnscaled);
        }

        //--------------------------------------------------------
        /**
         * フィルターを透明な黒に戻してから、黒でフェードする。
         * @param	time		フェード時間。
         * @param	onFinish	フェード終了時のハンドラー
         */
        public void FadeOutBlackWithReset(float time, System.Action onFinish = null, bool isTimeUnscaled = false)
        {
            // The running fade is finished first, then the filler starts from clear black, so the
            // fade never blends from a colour an earlier fade left behind.
            CancelFinish();
            m_filler.color = new Color(0, 0, 0, 0);
            FadeOutBlack(time, onFinish, isTimeUnscaled);
        }

        //--------------------------------------------------------
        /**
         * フィルターを透明な白に戻してから、白でフェードする。
         * @param	time		フェード時間。
         * @param	onFinish	フェード終了時のハンドラー
         */
        public void FadeOutWhiteWithReset(float time, System.Action onFinish = null, bool isTimeUnscaled = false)
        {
            CancelFinish();
            // Clear white start, so the fade runs alpha 0 to 1 in white.
            m_filler.color = new Color(1, 1, 1, 0);
            FadeOutWhite(time, onFinish, isTimeUnscaled);
        }

        //--------------------------------------------------------
        /**
         * 指定したFadeExecuterでフェードを開始する
         */
        public void FadeFromExecuter(FadeExecuterBase executer, System.Action _onFinish = null)
        {
            // A fade started by the finish handler of a fade being cancelled is ignored.
            if (fadeStartCallBan)
                return;
            // The old executer's finish step and handler run before it is replaced, so an
            // interrupted fade still fires its handler and may hide the filler.
            CancelFinish();

            // テクスチャを一旦非表示にする。
            m_filler.gameObject.SetActive(false);
            // Stored before OnFirstUpdate, so a zero-length fade that finishes inside it still
            // counts as running until the next update tick sees t = 1 and clears it; its handler
            // does not run twice.
            m_fadeExecuter = executer;
            // The extra handler is chained after the one the executer was built with, and both run
            // on finish in that order.
            m_fadeExecuter.m_onFinish += _onFinish;
            // Shows the filler through startInitialize and draws the t = 0 frame, or draws the
            // final frame and finishes when the time is zero or less.
            m_fadeExecuter.OnFirstUpdate();
        }

        //--------------------------------------------------------
        /**
         * フェードの実行中かを取得する。
         */
        public bool IsFadeExec()
        {
            // True from FadeFromExecuter until the update subscription, FadeForceFinish,
            // CancelFinish or Remove drops the executer.
            if (m_fadeExecuter != null)
            {
                return true;
            }
            return false;
        }

        //--------------------------------------------------------
        /**
         * フェードの終了を待つ。
         */
        public System.Collections.IEnumerator FadeEndWait()
        {
            // Yields one frame at a time for use as a coroutine, and returns at once when no fade
            // is held.
            while (IsFadeExec())
            {
                yield return null;
            }
        }

        //--------------------------------------------------------
        /**
         * フェードを強制終了する。
         */
        public void FadeForceFinish()
        {
            if (m_fadeExecuter != null)
            {
                // Runs the finish step and handler immediately, leaving the filler at whatever
                // colour the fade had reached.
                m_fadeExecuter.OnFinish();
            }
            m_fadeExecuter = null;
        }

        //--------------------------------------------------------
        /**
         * 前回のフェードをキャンセルする
         */
        private void CancelFinish()
        {
            if (m_fadeExecuter != null)
            {
                // While this flag is set, FadeFromExecuter returns at once, so a handler that
                // starts a fade from inside this OnFinish cannot replace or recurse into the
                // executer being cancelled.
                fadeStartCallBan = true;
                m_fadeExecuter.OnFinish();
                fadeStartCallBan = false;
            }
            m_fadeExecuter = null;
        }

        //--------------------------------------------------------
        /**
         * エントリー
         */
        public override void Entry(GameFrame gameFrame)
        {
            // 実行関数を登録
            gameFrame.entryPoints.onUpdate.Subscribe(dt =>
            {
                // フェード実行
                if (m_fadeExecuter != null)
                {
                    // The executer is captured because OnUpdate may run a finish handler that
                    // starts another fade and replaces m_fadeExecuter.
                    FadeExecuterBase current = m_fadeExecuter;
                    // Cleared only if still the same executer, so a fade started from the finish
                    // handler survives this tick. Example: with time 1.0 and dt 0.5 each tick, the
                    // ticks see t = 0, 0.5, then 1, finishing on the third.
                    if (current.OnUpdate(dt) && m_fadeExecuter == current)
                        m_fadeExecuter = null;
                }
            });
            // The game frame's filler overwrites any serialized value.
            m_filler = gameFrame.fadeFiller;
            SetReady();
        }

        //--------------------------------------------------------
        /**
         * 削除
         */
        public override void Remove()
        {
            // Drops the executer without calling OnFinish, so a running fade's handler never runs
            // and the filler keeps its current colour and visibility.
            m_fadeExecuter = null;
        }

        //--------------------------------------------------------
        /**
         * FillerColorイズプロパティ
         */
        public Color FillerColor
        {
            get => m_filler.color;
            set => m_filler.color = value; 
        }

        //--------------------------------------------------------
        /**
         * IsFillerActive
         */
        public bool IsFillerActive
        {
            // Reports false, and the setter ignores writes, when no filler is set.
            get {
                if (null == m_filler)
                    return false;
                return m_filler.gameObject.activeSelf;
            }
            set {
                if (null == m_filler)
                    return;
                m_filler.gameObject.SetActive(value);
            }
        }

        //
        // FadeExecuter
        //
        public abstract class FadeExecuterBase
        {
            /// <summary>
            /// Duration in the same units as the update delta; zero or less ends the fade on its
            /// first step.
            /// </summary>
            protected float m_maxFadeTime;
            /// <summary>
            /// Accumulated time, which grows only after a step that did not finish.
            /// </summary>
            protected float m_currentFadeTime;
            /// <summary>
            /// Public so FadeFromExecuter can chain a second handler onto it.
            /// </summary>
            public System.Action m_onFinish;
            /// <summary>
            /// When true, the passed delta is replaced by Unity's unscaled delta, so the fade keeps
            /// running while Time.timeScale is 0.
            /// </summary>
            private bool m_isTimeUnscaled;
    
            //--------------------------------------------------------
            /**
             * コンストラクタ
             */
            protected FadeExecuterBase(float time, System.Action onFinish, bool isTimeUnscaled)
            {
                m_maxFadeTime = time;
                m_currentFadeTime = 0.0f;
                m_onFinish = onFinish;
                m_isTimeUnscaled = isTimeUnscaled;
            }

            //--------------------------------------------------------
            /**
             * 初回更新
             */
            public void OnFirstUpdate()
            {
                // Runs before the first draw so the subclass can show or set up what it draws to.
                startInitialize();
                if (m_maxFadeTime <= 0.0f)
                {
                    update(1.0f);
                    OnFinish();
                }
                else
                {
                    update(0.0f);
                }
            }

            //--------------------------------------------------------
            /**
             * 更新
             */
            public bool OnUpdate(float deltaTime)
            {
                // Progress uses the time accumulated before this tick's delta, so each step draws
                // the previous frame's progress. A zero duration gives t = 1, and Clamp01 turns an
                // overshoot such as 1.2 / 1.0 into 1.
                float t = Mathf.Approximately(0.0f, m_maxFadeTime) ? 1.0f : Mathf.Clamp01(m_currentFadeTime / m_maxFadeTime);

                if (update(t))
                {
                    // Completion is decided by the subclass's update, not by t alone.
                    OnFinish();
                    return true;
                }
                else
                {
                    if (m_isTimeUnscaled)
                        deltaTime = Time.unscaledDeltaTime;
                    m_currentFadeTime += deltaTime;
                    return false;
                }
            }

            //--------------------------------------------------------
            /**
             * 終了
             */
            public void OnFinish()
            {
                // The subclass finish step runs before the handler, so the handler sees the filler
                // already hidden or left shown.
                finish();
                // Handler is cleared before invoking, so repeated OnFinish calls run it at most
                // once.
                System.Action onFinish = m_onFinish;
                m_onFinish = null;
                onFinish?.Invoke();
            }

            //--------------------------------------------------------
            /**
             * 初期化処理
             */
            protected abstract void startInitialize();

            //--------------------------------------------------------
            /**
             * 更新
             */
            protected abstract bool update(float t);

            //--------------------------------------------------------
            /**
             * 終了
             */
            protected abstract void finish();
        }

        //--------------------------------------------------------
        /**
         * カラーフェードに利用するExecuter
         */
        public class FadeColorExecuter : FadeExecuterBase
        {
            private Color m_targetColor;
            /// <summary>
            /// Captured once at construction; every step lerps from this colour, not from the
            /// filler's current colour.
            /// </summary>
            private Color m_startColor;
            private UnityEngine.UI.Image m_fade_image;

            //--------------------------------------------------------
            /**
             * コンストラクタ
             */
            public FadeColorExecuter(float time, Color _color, UnityEngine.UI.Image fadeimage, System.Action onFinish, bool isTimeUnscaled) : base(time, onFinish, isTimeUnscaled)
            {
                m_fade_image = fadeimage;
                m_startColor = m_fade_image.color;
                m_targetColor = _color;
            }

            //--------------------------------------------------------
            /**
             * 初期化処理
             */
            protected override void startInitialize()
            {
                // Undoes the hide that FadeFromExecuter applies just before the first step.
                m_fade_image.gameObject.SetActive(true);
            }

            //--------------------------------------------------------
            /**
             * 更新
             */
            protected override bool update(float t)
            {
                // The exact target is written once t reaches 1, instead of a lerp result.
                if (t >= 1.0f)
                {
                    m_fade_image.color = m_targetColor;
                    return true;
                }
                else
                {
                    // Example: start (0,0,0,1), target (0,0,0,0) and t = 0.25 give alpha 0.75.
                    m_fade_image.color = Color.Lerp(m_startColor, m_targetColor, t);
                    return false;
                }
            }

            //--------------------------------------------------------
            /**
             * 終了
             */
            protected override void finish()
            {
                // テクスチャを非表示にする。
                if (m_fade_image.color.a <= 0.0f)
                {
                    // Only a fully transparent result is hidden, so a fade-out, or a fade
                    // cancelled partway, stays on screen.
                    m_fade_image.gameObject.SetActive(false);
                }
            }
        }

        //--------------------------------------------------------
        /**
         * Fader.Filterの値を変化するのではなく
         * テクスチャを塗って戻すという動作の際に使用するExecuter
         * なんか色々ありすぎたので追加したはいいが、見づらい上に使いずらいので注意
         */
        public abstract class FadeExecuterFixedFilterBase : FadeExecuterBase
        {
            /// <summary>
            /// These properties go through the Fader singleton's filler rather than an image passed
            /// in, so subclasses act on whatever filler that instance holds.
            /// </summary>
            protected bool FillerActive
            {
                get { return CartridgeBase<Fader>.Instance.m_filler.gameObject.activeSelf; }
                set { CartridgeBase<Fader>.Instance.m_filler.gameObject.SetActive(value); }
            }

            protected Color FillerColor
            {
                get { return CartridgeBase<Fader>.Instance.m_filler.color; }
                set { CartridgeBase<Fader>.Instance.m_filler.color = value;}
            }

            /// <summary>
            /// Passes the arguments straight through; subclasses still supply startInitialize,
            /// update and finish.
            /// </summary>
            public FadeExecuterFixedFilterBase(float time, System.Action onFinish = null, bool isTimeUnscaled = false) : base(time, onFinish, isTimeUnscaled)
            {
            }
        }
    }
}
