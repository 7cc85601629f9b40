/*
 * Animates a collected-money effect in two phases driven from Update: a quick rise above its start
 * point, then a flight toward a screen point. That screen point is turned back into a world point
 * through the scene camera on every frame. A caller sets the target screen point, places the
 * object, calls Initialize and registers completion listeners. On arrival both completion events
 * fire, the listeners and the int argument are cleared, and the object goes back to the effect
 * pool or is deactivated. Nothing moves until Initialize sets the playing flag.
 */
using App.Core;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.Events;

namespace App
{
    /// <summary>
    /// お金のエフェクト：出た所から跳ねてから、画面の所持金表示（スクリーン座標）へ飛んでいき、着いたら完了を知らせてプールに戻る
    /// </summary>
    public class GoldEffectController : GameFrameBehaviour
    {
        /// <summary>
        /// 跳ねる時間
        /// </summary>
        [SerializeField] private float m_popTime = 0.3f;
        /// <summary>
        /// 跳ねる高さ
        /// </summary>
        [SerializeField] private float m_popHeight = 1.0f;
        /// <summary>
        /// 飛んでいく時間
        /// </summary>
        [SerializeField] private float m_flyTime = 0.5f;
        /// <summary>
        /// 飛んでいく先の、カメラからの距離
        /// </summary>
        [SerializeField] private float m_targetDepth = 2.0f;

        private UnityEvent m_onCompleteEvent = new UnityEvent();
        private UnityEvent<int> m_onCompleteEventInt = new UnityEvent<int>();

        private Vector3 m_targetScreenPoint = Vector3.zero;
        private Vector3 m_startPosition = Vector3.zero;
        private Vector3 m_popPosition = Vector3.zero;
        private float m_timer = 0.0f;
        private bool m_isPlaying = false;

        /// <summary>
        /// 着いたとき
        /// </summary>
        public UnityEvent OnCompleteEvent => m_onCompleteEvent;

        /// <summary>
        /// 着いたとき（CompleteEventIntArg を渡す）
        /// </summary>
        public UnityEvent<int> OnCompleteEventInt => m_onCompleteEventInt;

        public int CompleteEventIntArg { get; set; } = 0;

        /// <summary>
        /// 飛んでいく先（スクリーン座標）
        /// </summary>
        public void SetTargetPoint(Vector3 targetScreenPoint)
        {
            m_targetScreenPoint = targetScreenPoint;
        }

        /// <summary>
        /// 今の位置から始める
        /// </summary>
        public void Initialize()
        {
            m_startPosition = transform.position;
            // Start and peak are captured from the current position, so the object must already be
            // placed when Initialize is called.
            m_popPosition = m_startPosition + Vector3.up * m_popHeight;
            m_timer = 0.0f;
            m_isPlaying = true;
        }

        private void Update()
        {
            if (!m_isPlaying)
            {
                return;
            }

            m_timer += Time.deltaTime;

            if (m_timer < m_popTime)
            {
                // 跳ねる
                float t = m_timer / m_popTime;
                // Ease-out: the curve 1-(1-t)^2 moves fast and then slows near the peak. At t =
                // 0.5 the object is 75% of the way up.
                transform.position = Vector3.Lerp(m_startPosition, m_popPosition, 1.0f - (1.0f - t) * (1.0f - t));
                return;
            }

            // Elapsed flight time as a fraction from 0 to 1. A flight time of zero or less gives
            // 1, so the effect completes at once instead of dividing by zero. Example: timer 0.55,
            // pop 0.3 and fly 0.5 give 0.5.
            float flyT = m_flyTime > 0.0f ? Mathf.Clamp01((m_timer - m_popTime) / m_flyTime) : 1.0f;
            // Squaring gives an ease-in, so 0.5 becomes 0.25. The target is recomputed every
            // frame, so the coin keeps heading for the same screen spot while the camera moves.
            transform.position = Vector3.Lerp(m_popPosition, TargetWorldPoint(), flyT * flyT);

            if (flyT >= 1.0f)
            {
                Complete();
            }
        }

        /// <summary>
        /// 飛んでいく先のワールド座標（カメラが無ければ跳ねた所）
        /// </summary>
        private Vector3 TargetWorldPoint()
        {
            var cameraActor = CartridgeBase<WorldObjects>.isInstancing ? CartridgeBase<WorldObjects>.Instance.camera : null;
            Camera camera = cameraActor != null ? cameraActor.GetComponent<Camera>() : null;
            if (camera == null)
            {
                return m_popPosition;
            }

            // The screen x and y are kept and z is replaced with the fixed depth, which
            // ScreenToWorldPoint treats as distance from the camera.
            return camera.ScreenToWorldPoint(new Vector3(m_targetScreenPoint.x, m_targetScreenPoint.y, m_targetDepth));
        }

        private void Complete()
        {
            // Cleared before the listeners run, so later Update calls do nothing even if the
            // object stays active.
            m_isPlaying = false;

            m_onCompleteEvent.Invoke();
            m_onCompleteEventInt.Invoke(CompleteEventIntArg);

            // プールから出すたびに登録し直されるので外しておく
            m_onCompleteEvent.RemoveAllListeners();
            m_onCompleteEventInt.RemoveAllListeners();
            // The argument is reset too, so a reused effect does not pass on a previous value.
            CompleteEventIntArg = 0;

            if (CartridgeBase<EffectPlayer>.isInstancing)
            {
                CartridgeBase<EffectPlayer>.Instance.RemoveAndToPool(gameObject);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
