/*
 * Moves a pooled effect from a world-space start point toward a screen-space target along a curved
 * path over m_lerpTime seconds, ending at a fixed distance in front of the camera. SetTargetPoint
 * records the start point and its offset in camera space. Each pre-update adds to the lifetime,
 * projects the start onto the screen, bends the path toward the target and converts the result
 * back to world space. When the camera is gone, the start falls behind the camera, or the target
 * is reached, the object goes back to its pool or is destroyed, and both completion events fire
 * and are cleared. With IsCameraMove set, the late update carries the start point and the trail
 * points along with camera motion.
 */
using System;
using UnityEngine;
using Rensaren.GameFrame;
using Cysharp.Threading.Tasks;
using System.Threading;
using UniRx;
using App.Core;

using UnityEngine.Events;

[AddComponentMenu("App/Launcher/Cartridge/Effect2DLerpController")]
public class Effect2DLerpController : LauncherCartridgeBase<Effect2DLerpController>
{
	/// <summary>
	/// Hands the first-time, initialize, pre-update and late-update handlers to base.Entry; every
	/// other slot is passed as null.
	/// </summary>
	public override void Register()
    {
        base.Entry(
            this._firstTimeInitialize,
            this._initialize,
            this._preUpdate,
            null,
            this._lateUpdate,
            null,
            null,
            null,
            null
        );
    }

    /// <summary>
    /// Camera distance, in world units, that the effect reaches when t hits 1; it starts at the
    /// start point's own screen depth.
    /// </summary>
    private const float TARGET_DEPTH = 4.4f;

    /// <summary>
    /// Seconds from start to target: with 0.5, t reaches 1 after half a second of accumulated
    /// deltaTime.
    /// </summary>
    [SerializeField]
    private float m_lerpTime = 0.5f;
    
    private Vector2 m_targetPoint = Vector2.zero;
    private bool m_overFirstTime = false;
    private float m_lifeTime = 0.0f;
    /// <summary>
    /// Set once the effect has been handed back, so the behind-camera and arrival exits run only
    /// once; _initialize resets it for pool reuse.
    /// </summary>
    private bool m_isRecalling = false;
    private Vector3 m_sourcePosition = Vector3.zero;
    /// <summary>
    /// Start point in the camera's local space, captured by SetTargetPoint so _lateUpdate can
    /// rebuild the start point wherever the camera has moved.
    /// </summary>
    private Vector3 m_initialRelativePosition = Vector3.zero;
    private Camera m_mainCamera = null;
    private PooledEffectController m_pooledEffectController = null;
    [SerializeField]
    private TrailRenderer[] m_trailRenderers = null;
    public Vector2 TargetPoint => m_targetPoint;
    public bool IsCameraMove { get; set; }

    private UnityEvent m_onCompleteEvent = new UnityEvent();
    public UnityEvent OnCompleteEvent => m_onCompleteEvent;

    private UnityEvent<int> m_onCompleteEventInt = new UnityEvent<int>();
    public UnityEvent<int> OnCompleteEventInt => m_onCompleteEventInt;
    public int CompleteEventIntArg { get; set; }

    private void _firstTimeInitialize(UniRx.Unit a)
    {
    }

    private async UniTaskVoid AsyncFirstTimeInitialize(CancellationToken ctoken)
    {
        if (!GameFrame.IsAllReady())
        {
            await UniTask.WaitUntil(() => GameFrame.IsAllReady());
        }

        if (WorldObjects.Instance.camera != null)
        {
            m_mainCamera = WorldObjects.Instance.camera.GetComponent<Camera>();
        }
        else
        {
            m_mainCamera = UnityEngine.Object.FindObjectOfType<Camera>();
        }

        m_overFirstTime = true;
    }

    public void Initialize()
    {
        _initialize(false);
    }

    /// <summary>
    /// Runs on each launch: once the frame is ready it resolves the camera, or swaps to
    /// WorldObjects' camera if that has changed. It then caches the pool controller and zeroes the
    /// lifetime and recall flag, so a reused effect starts over.
    /// </summary>
    private void _initialize(bool a)
    {
        if (GameFrame.IsAllReady())
        {
            if (m_mainCamera == null)
            {
                if (WorldObjects.Instance.camera != null)
                {
                    m_mainCamera = WorldObjects.Instance.camera.GetComponent<Camera>();
                }
                else
                {
                    m_mainCamera = UnityEngine.Object.FindObjectOfType<Camera>();
                }
            }
            else if (WorldObjects.Instance.camera != null && m_mainCamera.transform != WorldObjects.Instance.camera.transform)
            {
                m_mainCamera = WorldObjects.Instance.camera.GetComponent<Camera>();
            }
        }

        if (m_pooledEffectController == null)
        {
            m_pooledEffectController = gameObject.GetComponent<PooledEffectController>();
        }
        m_lifeTime = 0.0f;
        m_isRecalling = false;
    }

    private async UniTaskVoid AsyncInitialize(CancellationToken ctoken)
    {
        while (!m_overFirstTime)
        {
            await UniTask.DelayFrame(0, PlayerLoopTiming.Update, ctoken);
        }

        this.enabled = true;
    }

    private void _fixedUpdate(float fixedDeltaTime)
    {

    }

    private void _preUpdate(float deltaTime)
    {
        // cameraがいなくなったら即消す
        if (m_mainCamera == null)
        {
            if (m_pooledEffectController != null)
            {
                m_pooledEffectController.RequestReturnToPoolInstant();
            }
            else
            {
                var tPool = DataTableAddressablePoolManager.Instance.GetPool<DataTableAddressablePoolEffect>() as DataTableAddressablePoolEffect;
                if (!tPool.RequestRecallTarget(gameObject))
                {
                    UnityEngine.Object.Destroy(gameObject);
                }
            }

            m_onCompleteEvent?.Invoke();
            m_onCompleteEvent?.RemoveAllListeners();
            m_onCompleteEventInt?.Invoke(CompleteEventIntArg);
            m_onCompleteEventInt?.RemoveAllListeners();

            m_isRecalling = true;
            return;
        }

        m_lifeTime += deltaTime;
        // x and y are screen pixels, and z is the depth in front of the camera, so a z of zero or
        // less means the start point is on or behind the camera plane.
        var worldCenter = m_mainCamera.WorldToScreenPoint(m_sourcePosition);

        // 行き過ぎて戻ってきた場合は即消す
        if (!m_isRecalling && 0.0f >= worldCenter.z)
        {
            if (m_pooledEffectController != null)
            {
                m_pooledEffectController.RequestReturnToPoolInstant();
            }
            else
            {
                var tPool = DataTableAddressablePoolManager.Instance.GetPool<DataTableAddressablePoolEffect>() as DataTableAddressablePoolEffect;
                if (!tPool.RequestRecallTarget(gameObject))
                {
                    UnityEngine.Object.Destroy(gameObject);
                }
            }

            m_onCompleteEvent?.Invoke();
            m_onCompleteEvent?.RemoveAllListeners();
            m_onCompleteEventInt?.Invoke(CompleteEventIntArg);
            m_onCompleteEventInt?.RemoveAllListeners();

            m_isRecalling = true;
        }

        // t is not clamped here, but BezierLerp and Mathf.Lerp both clamp it, so after m_lerpTime
        // the effect rests on the target; e.g. lerp time 0.5 and lifetime 0.25 give t 0.5, halfway
        // along the curve and halfway to depth 4.4.
        var t = m_lifeTime / m_lerpTime;
        var currentPos = BezierLerp(worldCenter, m_targetPoint, t);

        transform.position = m_mainCamera.ScreenToWorldPoint(new Vector3(currentPos.x, currentPos.y, Mathf.Lerp(worldCenter.z, TARGET_DEPTH, t)));

        if (!m_isRecalling)
        {
            // At t 1 the curve returns the target exactly, so this squared-distance test under
            // 0.0001 (0.01 pixel) passes at the latest once t clamps.
            var isRangeCorrect = ((m_targetPoint - currentPos).sqrMagnitude < 0.0001f); 
            if (isRangeCorrect)
            {
                // On arrival a pooled effect fades out, while the two earlier exits return it
                // instantly.
                if (m_pooledEffectController != null)
                {
                    m_pooledEffectController.RequestFadeOut(0.16666666666666666666666666666667f); // 1/6
                }
                else
                {
                    var tPool = DataTableAddressablePoolManager.Instance.GetPool<DataTableAddressablePoolEffect>() as DataTableAddressablePoolEffect;
                    if (!tPool.RequestRecallTarget(gameObject))
                    {
                        UnityEngine.Object.Destroy(gameObject);
                    }
                }
                
                m_onCompleteEvent?.Invoke();
                m_onCompleteEvent.RemoveAllListeners();
                m_onCompleteEventInt?.Invoke(CompleteEventIntArg);
                m_onCompleteEventInt?.RemoveAllListeners();

                m_isRecalling = true;
            }
        }
    }

    /// <summary>
    /// Rebuilds the start point from its stored camera-local offset so it rides with the camera,
    /// then recomputes this frame's curve position. The transform and every trail point are shifted
    /// by the same delta, so trails keep their shape across camera motion.
    /// </summary>
    private void _lateUpdate(float deltaTime)
    {
        if (!IsCameraMove)
        {
            return;
        }

        if (m_mainCamera == null)
        {
            return;
        }

        // カメラの移動分だけ移動量を減らす
        var currentPosition = m_mainCamera.transform.localToWorldMatrix.MultiplyPoint(m_initialRelativePosition);
        var moveVector = currentPosition - m_sourcePosition;
        // Adding the difference back is the same as assigning currentPosition.
        m_sourcePosition = m_sourcePosition + moveVector;

        var worldCenter = m_mainCamera.WorldToScreenPoint(currentPosition);
        var t = m_lifeTime / m_lerpTime;
        var currentPos = BezierLerp(worldCenter, m_targetPoint, t);
        var lerpPos = m_mainCamera.ScreenToWorldPoint(new Vector3(currentPos.x, currentPos.y, Mathf.Lerp(worldCenter.z, TARGET_DEPTH, t)));
        
        // 尻尾が引っ付かなくなるまでは、カメラの移動量を尻尾に加算する
        var tailMoveVector = lerpPos - transform.position;
        foreach(var trailRenderer in m_trailRenderers)
        {
            for (int i = 0; i < trailRenderer.positionCount; ++i)
            {
                var pos = trailRenderer.GetPosition(i);
                pos += tailMoveVector;
                trailRenderer.SetPosition(i, pos);
            }
        }
        transform.position += tailMoveVector;
    }

    /// <summary>
    /// Takes the current transform position as the start point, so place the effect first. The
    /// camera-local offset is captured only if the camera is already resolved, so call this after
    /// _initialize.
    /// </summary>
    public void SetTargetPoint(Vector2 target)
    {
        m_targetPoint = target;
        m_sourcePosition = transform.position;

        if (m_mainCamera != null)
        {
            m_initialRelativePosition = m_mainCamera.transform.worldToLocalMatrix.MultiplyPoint(m_sourcePosition);
        }
    }

    // ２次ベジエと線形補間で放物線を作る
    private Vector2 BezierLerp(Vector2 v1, Vector2 v2, float t)
    {
        // The control point lies at the target's x and the start's y, so the path leaves
        // horizontally; e.g. from (0,0) to (100,100) at t 0.5: a (50,0), b (100,50), result
        // (75,25).
        t = Mathf.Clamp01(t);

        // ２次ベジエ制御点
        var c = new Vector2(v2.x, v1.y);

        // 制御点を線形補間
        var a = v1 * (1f - t) + c * t;
        var b = c * (1f - t) + v2 * t;

        // ベジェし終わる
        return a * (1f - t) + b * t;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_mainCamera = null;
        m_trailRenderers = null;
        m_pooledEffectController = null;
        OnCompleteEvent?.RemoveAllListeners();
        OnCompleteEventInt?.RemoveAllListeners();
    }
}
