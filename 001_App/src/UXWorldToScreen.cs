using System;

using UnityEngine;

/// <summary>
/// Each late update, this places the transform at the screen position of a world point that follows
/// a target, and it can scale the transform by distance.
/// </summary>
public class UXWorldToScreen : UXFormattedTransform
{
    [SerializeField] Vector3 m_followOffset = Vector3.zero;
    [SerializeField] Vector2 m_screenSpaceOffset = Vector2.zero;
    [SerializeField] bool m_updateScale = true;
    [SerializeField] float m_scaleMultiplier = 10.0f;
    [SerializeField] float m_minScale = 0.1f;
    [SerializeField] float m_maxScale = 10.0f;

    Camera m_targetCamera;
    Transform m_targetCameraTransform;
    [SerializeField] Transform m_followTransform;
    [SerializeField] bool m_isFollowOffsetXCameraRelative = false;
    [SerializeField] bool m_isFollowOffsetYCameraRelative = false;
    [SerializeField] bool m_isFollowOffsetZCameraRelative = false;

    [SerializeField] private UXRectangularSafeArea m_safeArea;

    /// <summary>
    /// Accessor to cached assigned target camera.
    /// </summary>
    public Camera TargetCamera
    {
        get { return m_targetCamera; }
    }

    /// <summary>
    /// Assign which camera is used for WorldToScreen calculations for assigned world
    /// positions. Is automatically cached and assigned Camera.main on create as a
    /// default.
    /// </summary>
    /// <param name="_targetCamera"></param>
    public void SetTargetCamera(Camera _targetCamera)
    {
        if (null == _targetCamera)
        {
            Debug.LogError("null _targetCamera!");
            return;
        }

        m_targetCamera = _targetCamera;
        m_targetCameraTransform = m_targetCamera.transform;
    }

    public Vector2 ScreenSpaceOffset
    {
        get { return m_screenSpaceOffset; }
        set { m_screenSpaceOffset = value; }
    }

    /// <summary>
    /// Assign a transform to follow WITHOUT altering any offset settings.
    /// Offset should be assigned BEFORE Track target is called if custom
    /// offset is required, or a post-edit later SetFollowTarget command
    /// with include it.
    /// </summary>
    /// <param name="_followTransform"></param>
    public void SetFollowTargetDirect(Transform _followTransform)
    {
        m_followTransform = _followTransform;
    }

    /// <summary>
    /// Specify target follow point and ABSOLUTE offset from reference transform, their
    /// dependencies are serialized separately so if you change your follow target, you must
    /// specify the new relative offset each time. This overload sets your offset for you.
    /// </summary>
    /// <param name="_followTransform"></param>
    /// <param name="_v3FollowOffset"></param>
    public void SetFollowTargetDirect(Transform _followTransform, Vector3 _v3FollowOffset)
    {
        SetFollowTargetDirect(_followTransform);
        SetFollowOffsetDirect(_v3FollowOffset);
    }

    /// <summary>
    /// Specific current position followed and RELATIVE offset to that.
    /// </summary>
    /// <param name="_followTransform"></param>
    /// <param name="_v3FollowOffset"></param>
    public void SetFollowTargetRelativeOffset(Transform _followTransform, Vector3 _v3FollowOffset)
    {
        SetFollowTargetDirect(_followTransform);
        SetFollowOffsetRelative(_v3FollowOffset);
    }

    /// <summary>
    /// Set absolute offset from target WITHOUT altering target.
    /// </summary>
    /// <param name="_v3FollowOffset"></param>
    public void SetFollowOffsetDirect(Vector3 _v3FollowOffset)
    {
        m_followOffset = _v3FollowOffset;
    }

    /// <summary>
    /// Offset will be calculated based on CURRENT targed, so specify target befor set offset.
    /// </summary>
    /// <param name="_v3FollowOffset"></param>
    public void SetFollowOffsetRelative(Vector3 _v3FollowOffset)
    {
        // With no target, the offset is taken relative to the world origin.
        Vector3 v3ReferenceFollowTargetPosition = (null != m_followTransform) ? m_followTransform.position : Vector3.zero;
        m_followOffset = _v3FollowOffset - v3ReferenceFollowTargetPosition;
    }

    // First pass aggregate approach:
    // http://answers.unity.com/answers/665712/view.html
    //
    /// <summary>
    /// Test targeting point, made public so client can use in crosstalk for relative
    /// control of camera views.
    /// </summary>
    public static bool TestOutsideViewport(Camera _mainCamera, Transform _followTransform, Vector3 _v3FollowOffset)
    {
        Vector3 v3TargetPosWorld = _followTransform.position + _v3FollowOffset;
        return TestOutsideViewport(_mainCamera, v3TargetPosWorld);
    }

    public static bool TestOutsideViewport(Camera _mainCamera, Vector3 _v3TargetPosWorld)
    {
        // A negative z means the point is behind the camera, and then the x and y values are not
        // meaningful.
        Vector3 v3ScreenPos = _mainCamera.WorldToScreenPoint(_v3TargetPosWorld); // this is used instead of PointInCameraView for unit saving! 
        if (v3ScreenPos.z < 0)
            return true;
        if (v3ScreenPos.x > Screen.width)
            return true;
        if (v3ScreenPos.x < 0.0f)
            return true;
        if (v3ScreenPos.y > Screen.height)
            return true;
        if (v3ScreenPos.y < 0.0f)
            return true;
        return false;
    }

    /// <summary>
    /// Convenience test for marker hide enable.
    /// </summary>
    /// <returns></returns>
    public bool TestOutsideViewportInstance()
    {
        // This requires a camera and a follow target that are not null.
        return TestOutsideViewport(m_targetCamera, m_followTransform, m_followOffset);
    }


    private void Refresh()
    {
        // Early relative offset calc.
        Vector3 v3FollowOffsets = Vector3.zero;

        // X offset for screen space offset.
        if (m_isFollowOffsetXCameraRelative)
        {
            // The camera-relative axes use the camera's current orientation, so the offset turns
            // along with the camera.
            v3FollowOffsets += m_targetCameraTransform.right.normalized * m_followOffset.x;
        }
        else
        {
            v3FollowOffsets.x += m_followOffset.x;
        }

        // Y offset for screen space offset.
        if (m_isFollowOffsetYCameraRelative)
        {
            v3FollowOffsets += m_targetCameraTransform.up.normalized * m_followOffset.y;
        }
        else
        {
            v3FollowOffsets.y += m_followOffset.y;
        }

        // Z offset for screen space offset.
        if (m_isFollowOffsetZCameraRelative)
        {
            v3FollowOffsets += m_targetCameraTransform.forward.normalized * m_followOffset.z;
        }
        else
        {
            v3FollowOffsets.z += m_followOffset.z;
        }

        // Calculate target follow point in worldspace.
        Vector3 v3FollowTargetPos = (null != m_followTransform ? m_followTransform.position : Vector3.zero) + v3FollowOffsets;

        // WorldToScreen
        Vector3 v3ScreenSpacePositionWithOffsets = m_targetCamera.WorldToScreenPoint(v3FollowTargetPos);
        
        // UI offset.
        Vector3 v3ScreenPos = new Vector2(v3ScreenSpacePositionWithOffsets.x, v3ScreenSpacePositionWithOffsets.y) + m_screenSpaceOffset;

        if (IsSafeAreaEnabled)
        {
            // The point is clamped inside the safe area after the screen-space offset is applied.
            m_safeArea.LimitPointPositionInsideAbs(ref v3ScreenPos);
        }
        
        m_transform.position = v3ScreenPos;

        if (m_updateScale)
        {
            // The scale falls off with inverse depth. For example, with a multiplier of 10 at
            // depth 20, the scale is 0.5.
            float fScaleToBeApplied = m_scaleMultiplier * MathUtils.DivideByZeroSafe(1.0f, v3ScreenSpacePositionWithOffsets.z);
            // A point behind the camera collapses to zero scale instead of being clamped to the
            // minimum, so the marker is hidden.
            if (fScaleToBeApplied < 0)
            {
                fScaleToBeApplied = 0.0f;
            }
            else
            {
                fScaleToBeApplied = Mathf.Clamp(fScaleToBeApplied, m_minScale, m_maxScale);
            }
            m_transform.localScale = fScaleToBeApplied * Vector3.one;
        }
    }

    /// <summary>
    /// Public external accessor for manual refresh when needed.
    /// </summary>
    public void RequestRefresh()
    {
        Refresh();
    }

    /// <summary>
    /// Independently control refresh parameters.
    /// </summary>
    /// <param name="_fScaleMultiplier"></param>
    /// <param name="_fMinScale"></param>
    /// <param name="_fMaxScale"></param>
    public void RefreshFollowParameters(float _fScaleMultiplier, float _fMinScale, float _fMaxScale)
    {
        m_scaleMultiplier = _fScaleMultiplier;
        m_minScale = _fMinScale;
        m_maxScale = _fMaxScale;
    }

    //////////////////////////////////////////////////////////////////
    //                                                              //
    //  LIFECYCLE                                                   //
    //                                                              //
    //////////////////////////////////////////////////////////////////

    private bool HasSafeArea => null != m_safeArea;
    private bool IsSafeAreaEnabled => (HasSafeArea && m_safeArea.enabled);

    /// <summary>
    /// Validated and cache references in method instead of awake
    /// so referencing monobehaviours can manage creation order.
    /// </summary>
    protected override void OnCacheReferences()
    {
        base.OnCacheReferences();

        // Set default camera.
        if (null == m_targetCamera)
        {
            // The main camera is used only when no camera has been assigned yet. It can be null,
            // in which case only an error is logged.
            SetTargetCamera(Camera.main);
        }
      
        if (HasSafeArea)
        {
            m_safeArea.Create();
        }
    }

    protected override System.Action<float> LateUpdateAction
    {
        get { return _lateUpdate; }
    }

    private void _lateUpdate(float _fDeltaTime)
    {
        Refresh();
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        m_targetCamera = null;
        m_followTransform = null;

        if (null != m_safeArea)
        {
            m_safeArea.Dispose();
            m_safeArea = null;
        }
    }
}
