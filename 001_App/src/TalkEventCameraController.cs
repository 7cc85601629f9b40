/*
 * Drives the talk-event main camera. It places and aims the camera at a character from one of five
 * preset side angles, either at once or with a tweened move. It can also run a faded change: a
 * second camera copies the main camera's pose, renders once after a one-frame wait and is switched
 * off, while a raw image is shown and its alpha faded from 1 to 0. Focus offsets are built from
 * serialized distances in OnCreate, so OnCreate must run before either focus method. Each new move
 * cancels the previous one through a replaced token source, and IsDoingCameraMove and
 * IsDoingCameraFade report progress to callers.
 */
using System.Threading;
using App;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public sealed class TalkEventCameraController : UXFormattedComponent
{
    /// <summary>
    /// Base vertical field of view in degrees. The fade camera always uses it unchanged, while the
    /// main camera gets an aspect-adjusted value derived from it.
    /// </summary>
    private const float c_fFov = 40.0f;

    [SerializeField]
    private Camera            m_mainCamera;
    [SerializeField]
    private Camera            m_fadeCamera;
    [SerializeField]
    private RawImage          m_fadeCameraRawImage;
    /// <summary>
    /// Fetched from the raw image's GameObject in OnCreate; this controller calls its Create and
    /// its Dispose.
    /// </summary>
    private UXFormattedAspectRatioFitter m_fadeCameraRawImageAspectRatioFitter;
    [SerializeField]
    private float             m_cameraChangeFadeDuration = 0.2f;
    private CancellationTokenSource m_fadedCameraChangeCancellationTokenSource = new CancellationTokenSource();
    /// <summary>
    /// Cleared by the first DoFadedChangeCamera call, which renders once and then disables the raw
    /// image without fading it.
    /// </summary>
    private bool                    m_bIsFirstCameraChange = true;

    /// <summary>
    /// The main camera's field of view is recomputed from 40 for the current aspect ratio, while
    /// the fade camera keeps exactly 40.
    /// </summary>
    private void RefreshFovFromAspectRatio()
    {
        float fAdjustedFov = PersistentUIController.CalcAspectRatioAdjustedVerticalFov(c_fFov);
        m_mainCamera.fieldOfView = fAdjustedFov;
        m_fadeCamera.fieldOfView = c_fFov;
    }

    public Transform MainCameraTransform
    {
        get
        {
            return m_mainCamera.transform;
        }
    }

    public Transform FadeCameraTransform
    {
        get
        {
            return m_fadeCamera.transform;
        }
    }

    private bool IsFadeCameraActive
    {
        get
        {
            return m_fadeCamera.gameObject.activeSelf;
        }
        set
        {
            m_fadeCamera.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Starts a fade run with the token source's token and does not await it, so the call returns
    /// before the fade ends.
    /// </summary>
    public void RequestFadedCameraChange()
    {
        m_fadedCameraChangeCancellationTokenSource.Cancel();
        DoFadedChangeCamera(m_fadedCameraChangeCancellationTokenSource.Token);
    }

    private async UniTask DoFadedChangeCamera(CancellationToken _cancellationToken)
    {
        // The fade camera takes the main camera's position and rotation but not its adjusted field
        // of view.
        IsFadeCameraActive = true;
        FadeCameraTransform.position = MainCameraTransform.position;
        FadeCameraTransform.rotation = MainCameraTransform.rotation;
        m_fadeCamera.fieldOfView = c_fFov;

        m_fadeCameraRawImage.enabled = true;
        m_fadeCameraRawImage.color = Color.white;
        // Waits one Update frame before the manual Render call, with the raw image already enabled
        // and fully opaque.
        await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
        m_fadeCamera.Render();

        // The fade camera is deactivated right after the single manual render, so it does not keep
        // rendering every frame.
        IsFadeCameraActive = false;

        if (m_bIsFirstCameraChange)
        {
            m_bIsFirstCameraChange = false;
        }
        else
        {
            // fT tweens from 0 to 1 over m_cameraChangeFadeDuration and alpha is 1 - fT. With the
            // default 0.2 s, alpha is 0.5 at 0.1 s and 0 at the end.
            float fT = 0.0f;
            await DOTween.To(() => fT, x =>
            {
                fT = x;
                // DoDispose clears this reference, and a tween may still be running afterwards, so
                // it is checked for null on every step.
                if (null != m_fadeCameraRawImage)
                {
                    m_fadeCameraRawImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - fT);
                }
            }, 1.0f, m_cameraChangeFadeDuration);
        }

        // Disabling the image here is what makes IsDoingCameraFade return false again.
        if (null != m_fadeCameraRawImage)
        {
            m_fadeCameraRawImage.enabled = false;
        }
    }

    /// <summary>
    /// True from the start of a faded change until its fade ends, or on the first change until its
    /// single render is done.
    /// </summary>
    public bool IsDoingCameraFade
    {
        get
        {
            return m_fadeCameraRawImage.enabled;
        }
    }

    /// <summary>
    /// Preset side angles for framing a character. Each value indexes m_focusDirectionArray, so the
    /// order must match the array built in OnCreate; Count is only the member total.
    /// </summary>
    public enum FocusDirection
    {
        FarLeft = 0,
        CenterLeft,
        Center,
        CenterRight,
        FarRight,

        Count,
    }

    private const int         c_nFocusDirectionCount = (int)FocusDirection.Count;

    [SerializeField]
    private float             m_characterFocusHeightOffset = 1.2f;
    [SerializeField]
    private float             m_characterFocusDistanceOffset = 1.3f;
    [SerializeField]
    private float             m_characterFocusTargetHeight = 1.25f;
    private Vector3[]         m_focusDirectionArray;

    /// <summary>
    /// Returns -1 and logs for any value outside 0..4, including Count itself; callers treat -1 as
    /// "do nothing".
    /// </summary>
    private int GetDirectionIndex(FocusDirection _eFocusDirection)
    {
        int nFocusDirectionIdx = (int)_eFocusDirection;
        if (nFocusDirectionIdx < 0 || nFocusDirectionIdx >= c_nFocusDirectionCount)
        {
            Debug.LogError($"_eFocusDirection out of range: {_eFocusDirection}!");
            return -1;
        }

        return nFocusDirectionIdx;
    }

    /// <summary>
    /// Snaps the main camera at once, with no tween and no scaling by the target's size. It does
    /// not cancel a running DoMoveCamera, whose tween keeps writing the same transform.
    /// </summary>
    public void FocusOnCharacterTransform(Transform _targetTransform, FocusDirection _eFocusDirection)
    {
        int nFocusDirectionIdx = GetDirectionIndex(_eFocusDirection);
        if (-1 == nFocusDirectionIdx)
        {
            return;
        }

        var vDirection = m_focusDirectionArray[nFocusDirectionIdx];
        if (null == _targetTransform)
        {
            Debug.LogError("null _targetTransform!");
            return;
        }

        // The camera is placed at the target position, plus the height offset along the target's
        // up, plus the direction offset turned from world forward into the target's forward.
        // Example: a target at the origin facing +Z, with Center and the defaults, puts the camera
        // at (0, 1.2, 1.3) looking at (0, 1.25, 0).
        MainCameraTransform.position = _targetTransform.position + _targetTransform.up * m_characterFocusHeightOffset + Quaternion.FromToRotation(Vector3.forward, _targetTransform.forward) * vDirection;
        var vTargetPosition = _targetTransform.position + _targetTransform.up * m_characterFocusTargetHeight;
        MainCameraTransform.LookAt(vTargetPosition);
    }

    [SerializeField]
    private Transform         m_lightSetParent;
    public Transform LightSetParent
    {
        get
        {
            return m_lightSetParent;
        }
    }

    /// <summary>
    /// Replaced on every MoveCharacterToTransform call after the old source is cancelled, so only
    /// the latest move holds a live token.
    /// </summary>
    private CancellationTokenSource m_moveCameraCancellationTokenSource = new CancellationTokenSource();
    private bool              m_bIsDoingCameraMove = false;
    public bool IsDoingCameraMove
    {
        get
        {
            return m_bIsDoingCameraMove;
        }
    }

    public void MoveCharacterToTransform(Transform _targetTransform, FocusDirection _eFocusDirection, float _fDuration)
    {
        int nFocusDirectionIdx = GetDirectionIndex(_eFocusDirection);
        if (-1 == nFocusDirectionIdx)
        {
            return;
        }

        var vDirection = m_focusDirectionArray[nFocusDirectionIdx];
        if (null == _targetTransform)
        {
            Debug.LogError("null _targetTransform!");
            return;
        }

        // Both height offsets are scaled by the target's local X scale, but the side offset from
        // m_focusDirectionArray is not. With scale 2 and the defaults, the camera height is 2.4
        // and the look-at height is 2.5.
        float fScale = _targetTransform.localScale.x;

        var vEndCameraPosition = _targetTransform.position + _targetTransform.up * fScale * m_characterFocusHeightOffset + Quaternion.FromToRotation(Vector3.forward, _targetTransform.forward) * vDirection;
        var vEndTargetPosition = _targetTransform.position + _targetTransform.up * fScale * m_characterFocusTargetHeight;
        // The end rotation faces the look-at point from the end position. DoMoveCamera
        // interpolates toward it instead of re-aiming on each step.
        var qEndCameraRotation = Quaternion.LookRotation(vEndTargetPosition - vEndCameraPosition);

        m_moveCameraCancellationTokenSource.Cancel();
        m_moveCameraCancellationTokenSource = new CancellationTokenSource();
        // Starts from the camera's current pose, so a move that interrupts another continues from
        // wherever the camera was left; the returned task is not awaited.
        DoMoveCamera(MainCameraTransform.position, MainCameraTransform.rotation, vEndCameraPosition, qEndCameraRotation, _fDuration, m_moveCameraCancellationTokenSource.Token);
    }

    private async UniTask DoMoveCamera(Vector3 _vStartPos, Quaternion _qStartRot, Vector3 _vEndPos, Quaternion _qEndRot, float _fDuration, CancellationToken _cancellationToken)
    {
        m_bIsDoingCameraMove = true;
        float fT = 0.0f;
        // Position is lerped linearly and rotation with Quaternion.Lerp as fT goes from 0 to 1.
        // Kill stops the tween when the token is cancelled.
        await DOTween.To(() => fT, x =>
        {
            fT = x;
            MainCameraTransform.SetPositionAndRotation(Vector3.Lerp(_vStartPos, _vEndPos, fT), Quaternion.Lerp(_qStartRot, _qEndRot, fT));
        }, 1.0f, _fDuration).ToUniTask(TweenCancelBehaviour.Kill, _cancellationToken);
        // A cancelled move returns without clearing the flag; the move that cancelled it has
        // already set the flag and clears it when it finishes.
        if (_cancellationToken.IsCancellationRequested)
        {
            return;
        }
        m_bIsDoingCameraMove = false;
    }

    /// <summary>
    /// Returns false, so creation waits for an explicit Create call from the owner.
    /// </summary>
    protected override bool RunCreateOnAwake
    {
        get
        {
            return false;
        }
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        m_fadeCameraRawImageAspectRatioFitter = m_fadeCameraRawImage.SafeGetComponent<UXFormattedAspectRatioFitter>();
        m_fadeCameraRawImageAspectRatioFitter.Create();

        m_fadeCameraRawImage.enabled = false;
        m_fadedCameraChangeCancellationTokenSource.Cancel();

        RefreshFovFromAspectRatio();

        // Built once from m_characterFocusDistanceOffset in FocusDirection order: 60, 30, 0, -30
        // and -60 degrees about world up. With the default 1.3, FarLeft is (1.13, 0, 0.65) and
        // Center is (0, 0, 1.3). Later changes to the distance do not rebuild the array.
        m_focusDirectionArray = new[]
        {
            Quaternion.AngleAxis(60.0f, Vector3.up) * Vector3.forward * m_characterFocusDistanceOffset,
            Quaternion.AngleAxis(30.0f, Vector3.up) * Vector3.forward * m_characterFocusDistanceOffset,
            Vector3.forward * m_characterFocusDistanceOffset,
            Quaternion.AngleAxis(-30.0f, Vector3.up) * Vector3.forward * m_characterFocusDistanceOffset,
            Quaternion.AngleAxis(-60.0f, Vector3.up) * Vector3.forward * m_characterFocusDistanceOffset,
        };

        m_moveCameraCancellationTokenSource.Cancel();
    }

    /// <summary>
    /// Disposes the fitter this controller created and drops its references to the cameras, raw
    /// image, light parent and direction array.
    /// </summary>
    protected override void DoDispose()
    {
        m_mainCamera = null;

        if (null != m_fadeCameraRawImageAspectRatioFitter)
        {
            m_fadeCameraRawImageAspectRatioFitter.Dispose();
            m_fadeCameraRawImageAspectRatioFitter = null;
        }

        m_fadeCamera = null;
        m_fadeCameraRawImage = null;
        m_fadedCameraChangeCancellationTokenSource.Cancel();
        m_lightSetParent = null;
        m_focusDirectionArray = null;

        base.DoDispose();
    }
}
