using App;
using CriWare;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rensaren;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

/// <summary>
/// Places the camera under a fixed parent or inside the mobile-mode chain from the character
/// holder. It is not created on Awake, so the owner must call Create(master) and then DeltaUpdate
/// every frame.
/// </summary>
public sealed class ChapterHomeCameraController : UXFormattedComponent
{
	#region Enums
	public enum PlacementMode
	{
		Fixed,
		Mobile
	}
	#endregion

	#region Private / protected variables

	private ChapterHome m_chapterHomeMaster;
	private bool m_bIsSkyboxActive;

	/// <summary>
	/// The placement mode that the parent ChapterHomeMenuController is currently requesting of this camera controller.
	/// </summary>
	private PlacementMode m_eMode = PlacementMode.Mobile;

	/// <summary>
	/// cached reference to local transform component.
	/// </summary>
	private Transform m_transform;

	/// <summary>
	///  cached reference to Camera component.
	/// </summary>
	[SerializeField] private Camera m_camera;

	private bool m_bCanUseInput = true;
	private GFCInput m_input;
	#endregion

	#region Zoom
	#region Zoom - Temp Vars - public
	public const float c_fDefaultMinZoom = 1.0f;
	public const float c_fDefaultMaxZoom = 2.0f;
	#endregion
	#region Zoom - Temp Vars - private
	private const float c_fDefaultZoomSpeed = 1.0f;
	private const float c_fDefaultZoomFollowSpeed = 20.0f;
	#endregion

	#region Zoom - Inspector-exposed Settings
	/// <summary>
	/// Serialized limits reach the m_f runtime fields only through the Recalculate*Basis methods,
	/// so Inspector edits apply on the next reset.
	/// </summary>
	[SerializeField] private float m_minZoom = c_fDefaultMinZoom;
	private float m_fMinZoom = c_fDefaultMinZoom;
	[SerializeField] private float m_maxZoom = c_fDefaultMaxZoom;
	private float m_fMaxZoom = c_fDefaultMaxZoom;
	[SerializeField] private float m_initialZoom = c_fDefaultMinZoom; // defaults to m_minZoom
	[SerializeField] private float m_zoomSpeed = c_fDefaultZoomSpeed;
	[SerializeField] private float m_zoomTargetFollowSpeed = c_fDefaultZoomFollowSpeed;
	#endregion
	#region Zoom - Runtime Calculations
	private float m_fDefaultZoom;
	[InspectorReadOnly]
	[SerializeField] private float m_zoom;
	private float m_fTargetZoom;
	#endregion
	#endregion // Zoom

	#region Height
	#region Height - Temp Vars - public
	public const float c_fDefaultMinHeight = 0.15f;
	public const float c_fDefaultMaxHeight = 1.5f;
	#endregion
	#region Height - Temp Vars - private
	private const float c_fDefaultHeightPanSpeed = 0.5f;
	private const float c_fDefaultHeightFollowSpeed = 20.0f;
	#endregion

	#region Height - Inspector-exposed Settings
	[SerializeField] private float m_minHeight = c_fDefaultMinHeight;
	private float m_fMinHeight = c_fDefaultMinHeight;
	[SerializeField] private float m_maxHeight = c_fDefaultMaxHeight;
	private float m_fMaxHeight = c_fDefaultMaxHeight;
	[SerializeField] private float m_initialHeight = 1.27f; // close to the height of an average NPC
	[SerializeField] private float m_heightPanSpeed = c_fDefaultHeightPanSpeed;
	[SerializeField] private float m_heightTargetFollowSpeed = c_fDefaultHeightFollowSpeed;
	#endregion
	#region Height - Runtime Calculations - private
	private float m_fDefaultHeight;
	private float m_fTargetHeight;
	[InspectorReadOnly]
	[SerializeField] private float m_height;
	#endregion
	#endregion // Height

	#region TiltDegrees

	#region TiltDegrees - Temp Vars - public
	private const float c_fAbsoluteMinTiltDegrees = -90.0f;
	private const float c_fAbsoluteMaxTiltDegrees = 90.0f;

	private const float c_fDefaultMinTiltDegrees = -30.0f;
	private const float c_fDefaultMaxTiltDegrees = 30.0f;
	#endregion
	#region TiltDegrees - Temp Vars - private
	// Speed at which the camera will transition from its older to newer tilt degrees.
	private const float c_fDefaultTiltSpeed = 100.0f;
	private const float c_fDefaultTiltFollowSpeed = 20.0f;
	#endregion

	#region TiltDegrees - Inspector-exposed Settings
	/// <summary>
	/// These ranges keep the minimum at or below zero and the maximum at or above it, so the
	/// default initial tilt of 0 is always inside the range.
	/// </summary>
	[SerializeField, Range(c_fAbsoluteMinTiltDegrees, 0.0f)] private float m_minTiltDegrees = c_fDefaultMinTiltDegrees;
	private float m_fMinTiltDegrees = c_fDefaultMinTiltDegrees;
	[SerializeField, Range(0.0f, c_fAbsoluteMaxTiltDegrees)] private float m_maxTiltDegrees = c_fDefaultMaxTiltDegrees;
	private float m_fMaxTiltDegrees = c_fDefaultMaxTiltDegrees;
	[SerializeField, Range(c_fAbsoluteMinTiltDegrees, c_fAbsoluteMaxTiltDegrees)] private float m_initialTiltDegrees;
	[SerializeField] private float m_tiltSpeed = c_fDefaultTiltSpeed;
	[SerializeField] private float m_tiltTargetFollowSpeed = c_fDefaultTiltFollowSpeed;
	#endregion
	#region TiltDegrees - Runtime Calculations - private
	private float m_fDefaultTiltDegrees;
	private float m_fTargetTiltDegrees;
	[InspectorReadOnly]
	[SerializeField] private float m_tiltDegrees;
	#endregion
	#endregion // TiltDegrees

	#region Fov
	#region Fov - Temp Vars - public
	// Initial Field of View for zoom
	public const float c_fDefaultFov = 40.0f; // fallback
	public const float c_fDefaultMinFov = 40.0f;
	public const float c_fDefaultMaxFov = 40.0f;
	#endregion

	#region Fov - Temp Vars - private
	[SerializeField] private float m_minFov = c_fDefaultMinFov;
	[SerializeField] private float m_maxFov = c_fDefaultMaxFov;
	#endregion
	#region Fov - Runtime Calculations - private
	private float m_fFov = c_fDefaultFov;
	#endregion
	#endregion // Fov

	#region Camera Tweening

	private Sequence m_cameraTweenSequence;
	private Tweener m_cameraBasisTweener;

	#endregion

	#region Properties - private

	/// <summary>
	/// Cached master of this controller.
	/// </summary>
	private ChapterHome ChapterHomeMaster => m_chapterHomeMaster;

	private ChapterHomeCharacterHolderController CharacterHolderController => ChapterHomeMaster?.CharacterHolderController;

	public bool IsSkyboxActive
	{
		get => m_bIsSkyboxActive;
		set
		{
			// The early return only skips redundant work. OnCreate calls ApplyIsSkyboxActive
			// directly to push the initial value.
			if (value == m_bIsSkyboxActive)
			{
				return;
			}

			m_bIsSkyboxActive = value;
			ApplyIsSkyboxActive();
		}
	}

	private void ApplyIsSkyboxActive()
	{
		m_camera.clearFlags = m_bIsSkyboxActive ? CameraClearFlags.Skybox : CameraClearFlags.SolidColor;
	}

	private PlacementMode Mode
	{
		get => m_eMode;
		set
		{
			// Assigning the current mode does nothing. Because the field starts as Mobile, the
			// first assignment of Mobile does not reparent the camera.
			if (value == m_eMode)
			{
				return;
			}

			m_eMode = value;
			RefreshPlacementMode();
		}
	}

	/// <summary>
	/// Call this method whenever the parent mode is set to e_eMode, which may just be a refresh.
	/// </summary>
	private void RefreshPlacementMode()
	{
		// Determine parent and rotation depending on placement mode.
		Transform localParent = null;
		Vector3 localEulerAngles = Vector3.zero;
		switch (m_eMode)
		{
			case PlacementMode.Fixed:
				// Unlike the mobile accessors, this path does not tolerate a missing master or
				// character holder.
				localParent = CharacterHolderController.FixedModeCameraParent;
				localEulerAngles = Vector3.zero;
				break;

			case PlacementMode.Mobile:
				localParent = MobileModeZoom;
				// The camera sits under the zoom node and copies the top node's local rotation.
				localEulerAngles = CharacterHolderController.MobileModeTop.localEulerAngles;
				break;

			default:
				Debug.LogError($"Unsupported m_eMode: {m_eMode}!");
				return;
		}

		Transform transformCache = m_camera.transform;

		// Apply parent
		transformCache.SetParent(localParent, false);
		// SetParent with worldPositionStays false, plus a zeroed local position, snaps the camera
		// onto the new parent's origin.
		transformCache.localPosition = Vector3.zero;

		// Apply extra localRotation to place it in a proper local orientation.
		transformCache.localEulerAngles = localEulerAngles;
	}

	/// <summary>
	/// Whether this flavor of the controller is the kind that is placed in a static position.
	/// </summary>
	public bool IsFixedPlacementMode
	{
		get => Mode == PlacementMode.Fixed;
		set => Mode = value ? PlacementMode.Fixed : PlacementMode.Mobile;
	}

	/// <summary>
	/// Public accessor for m_camera reference. Used for input raycasting.
	/// </summary>
	public Camera Camera
	{
		get
		{
			// Erroring if not already instantiated to help find GChapterHomeMenu miscreants.
			if (null == m_camera)
			{
				Debug.LogError("null m_camera!");
				return null;
			}

			return m_camera;
		}
	}

	public bool CanUseInput
	{
		// Input is refused if either this flag or the master's block is set. Reading this requires
		// the master to be assigned.
		private get => m_bCanUseInput && !ChapterHomeMaster.BlockCharacterCameraInput;

		set => m_bCanUseInput = value;
	}

	private bool EnableCamControlTranslation
	{
		get
		{
			if (CamTweening)
			{
				return false;
			}

			return true;
		}
	}

	private Transform MobileModeZoom => CharacterHolderController?.MobileModeCameraZoom;

	/// <summary>
	/// Zoom distance between the target and the camera.
	/// </summary>
	public float Zoom
	{
		get => m_zoom;
		set
		{
			// Until RecalculateZoomBasis runs, the clamp uses the defaults, 1 to 2.
			m_zoom = Mathf.Clamp(value, m_fMinZoom, m_fMaxZoom);

			// Zoom is the zoom node's local Z. Without a holder, only the cached value changes.
			MobileModeZoom?.SetLocalPositionZ(m_zoom);
		}
	}

	/// <summary>
	/// Zoom distance between the target and the camera in normalized space (where 0.0f is Min Zoom and 1.0f is Max Zoom).
	/// </summary>
	private float ZoomNormalized => MathUtils.Normalize(m_zoom, m_fMinZoom, m_fMaxZoom);

	/// <summary>
	/// Cached value of the Zoom target.
	/// </summary>
	public float TargetZoom
	{
		get => m_fTargetZoom;
		set => m_fTargetZoom = Mathf.Clamp(value, m_fMinZoom, m_fMaxZoom);
	}

	/// <summary>
	/// Intended to be re-set when a mobile mode flavor of this controller is activated, and changed by the header event controller.
	/// </summary>
	/// <param name="_bResetToMin"></param>
	private void RecalculateZoomBasis(bool _bResetToMin = false)
	{
		// The initial value is written back clamped. For example, 3 with a range of 1 to 2
		// permanently becomes 2.
		m_initialZoom = Mathf.Clamp(m_initialZoom, m_minZoom, m_maxZoom);

		m_fMinZoom = m_minZoom;
		m_fMaxZoom = m_maxZoom;
		m_fDefaultZoom = Mathf.Clamp(m_initialZoom, m_fMinZoom, m_fMaxZoom);
		// Current and target are set to the same value, so no easing follows a reset. _bResetToMin
		// uses the minimum instead of the default.
		TargetZoom = Zoom = _bResetToMin ? m_fMinZoom : m_fDefaultZoom;
	}

	private Transform MobileModeTurntable => CharacterHolderController?.MobileModeCameraTurntable;

	/// <summary>
	/// Cached value of the Height target.
	/// </summary>
	public float TargetHeight
	{
		get => m_fTargetHeight;
		set
		{
			// During tweening, just set target height directly.
			// UpdateInput() will check for tweening to stop updating m_height.
			if (CamTweening)
			{
				// During a tween the target is stored unclamped. The Height setter still clamps
				// whatever is applied.
				m_fTargetHeight = value;
				return;
			}

			m_fTargetHeight = Mathf.Clamp(value, m_fMinHeight, m_fMaxHeight);
		}
	}

	/// <summary>
	/// Vertical offset of the camera turntable.
	/// </summary>
	private float Height
	{
		get => m_height;
		set
		{
			m_height = Mathf.Clamp(value, m_fMinHeight, m_fMaxHeight);

			// Height is the turntable's local Y.
			MobileModeTurntable?.SetLocalPositionY(m_height);
		}
	}

	/// <summary>
	/// Intended to be re-set when a mobile mode flavor of this controller is activated, and changed by the header event controller.
	/// </summary>
	private void RecalculateHeightBasis()
	{
		// As with zoom, the initial height is written back clamped into the Inspector range.
		m_initialHeight = Mathf.Clamp(m_initialHeight, m_minHeight, m_maxHeight);

		m_fMinHeight = m_minHeight;
		m_fMaxHeight = m_maxHeight;
		m_fDefaultHeight = Mathf.Clamp(m_initialHeight, m_minHeight, m_maxHeight);
		Height = TargetHeight = m_fDefaultHeight;
	}

	private Transform MobileModePivot => CharacterHolderController?.MobileModeCameraPivot;

	/// <summary>
	/// Cached value of the TiltDegrees target.
	/// </summary>
	public float TargetTiltDegrees
	{
		get => m_fTargetTiltDegrees;
		set
		{
			// During tweening, just set target tilt degrees directly.
			// UpdateInput() will check for tweening to stop updating m_tiltDegrees.
			if (CamTweening)
			{
				// As with height, the target is stored unclamped while a tween runs.
				m_fTargetTiltDegrees = value;
				return;
			}

			m_fTargetTiltDegrees = Mathf.Clamp(value, m_fMinTiltDegrees, m_fMaxTiltDegrees);
		}
	}

	/// <summary>
	/// Vertical tilt degrees at which the camera looks at its target
	/// </summary>
	private float TiltDegrees
	{
		get => m_tiltDegrees;
		set
		{
			m_tiltDegrees = Mathf.Clamp(value, m_fMinTiltDegrees, m_fMaxTiltDegrees);

			// Tilt is the pivot's local X rotation in degrees.
			MobileModePivot?.SetLocalEulerAnglesX(m_tiltDegrees);
		}
	}

	/// <summary>
	/// Intended to be re-set when a mobile mode flavor of this controller is activated, and changed by the header event controller.
	/// </summary>
	private void RecalculateTiltBasis()
	{
		m_initialTiltDegrees = Mathf.Clamp(m_initialTiltDegrees, m_minTiltDegrees, m_maxTiltDegrees);

		m_fMinTiltDegrees = m_minTiltDegrees;
		m_fMaxTiltDegrees = m_maxTiltDegrees;
		m_fDefaultTiltDegrees = Mathf.Clamp(m_initialTiltDegrees, m_minTiltDegrees, m_maxTiltDegrees);
		TiltDegrees = TargetTiltDegrees = m_fDefaultTiltDegrees;
	}

	private float Fov
	{
		get => m_fFov;
		set
		{
			m_fFov = value;

			if (null != m_camera)
			{
				m_camera.fieldOfView = m_fFov;
			}
		}
	}

	private void RefreshFovFromAspectRatio()
	{
		// The FOV is derived only from c_fDefaultFov (40), adjusted for the screen aspect ratio.
		// m_minFov and m_maxFov play no part.
		float fFovCalcd = PersistentUIController.CalcAspectRatioAdjustedVerticalFov(c_fDefaultFov);

		Fov = fFovCalcd;
	}

	/// <summary>
	/// While this is true, stick input is ignored and the easing in DeltaUpdateMobile is skipped.
	/// </summary>
	private bool CamTweening => m_cameraBasisTweener != null && m_cameraBasisTweener.active;
	#endregion // Properties

	#region Methods - public
	public void ForceCompleteCameraTween()
	{
		// Jumps the sequence to its end state. Does nothing when no sequence is assigned.
		m_cameraTweenSequence?.Complete();
	}

	/// <summary>
	/// Non-createOnAwake components should handle late requests for Create.
	/// </summary>
	public void RequestReset()
	{
		// Before Create there is nothing to reset, and OnCreate performs the same reset itself.
		if (!IsCreated)
		{
			return;
		}

		ResetToInitialSettings();
	}
	#endregion

	#region Methods - private
	/// <summary>
	/// Fixed mode has no adjustable basis, so only Mobile resets.
	/// </summary>
	private void ResetToInitialSettings()
	{
		switch (m_eMode)
		{
			case PlacementMode.Fixed:
				break;

			case PlacementMode.Mobile:
				ResetToInitialMobileSettings();
				break;

			default:
				Debug.LogError($"Unsupported m_eMode: {m_eMode}!");
				break;
		}
	}

	private void ResetToInitialMobileSettings()
	{
		RecalculateHeightBasis();
		RecalculateZoomBasis();
		RecalculateTiltBasis();
	}
	#endregion

	#region UXFormattedComponent implementation
	/// <summary>
	/// Because Create is not run on Awake, the master is cached before OnCreate runs.
	/// </summary>
	protected override bool RunCreateOnAwake => false;

	/// <summary>
	/// Starts initializing components.
	/// </summary>
	public void Create(ChapterHome _chapterHomeMaster)
	{
		// Cache the master reference first so that it's available for the Create process.
		m_chapterHomeMaster = _chapterHomeMaster;
		Create();
	}

	protected override void OnCreate()
	{
		base.OnCreate();

		m_transform = transform;

		// Needed because the IsSkyboxActive setter returns early when the value is unchanged.
		ApplyIsSkyboxActive();

		// Need to cache values before ResetToInitialSettings.
		RefreshFovFromAspectRatio();

		// Ensures values are initialized correctly from designers' Inspector values.
		ResetToInitialSettings();
	}

	protected override Func<CancellationToken, UniTask> AsyncInitFunc => AsyncInit;

	private async UniTask AsyncInit(CancellationToken _cancellationToken)
	{
		// Prevent errors before SettingManager enters instancing state.
		enabled = false;
		// Waits on the app-wide token, not the one passed in. The component stays disabled until
		// the wait ends.
		await GameFrame.AllReadyWaitTask().WithCancellation(GameFrame.appCancelToken);
		// A zero-frame delay resumes at the next Update point before input is fetched.
		await UniTask.DelayFrame(0, PlayerLoopTiming.Update);

		// Cache input anyway as it's used when the parent calls DeltaUpdate.
		m_input = GameFrame.GetCartridge<GFCInput>();

		// Prevent errors before SettingManager enters instancing state.
		enabled = true;
	}

	protected override void DoDispose()
	{
		m_transform = null;
		m_camera = null;
		m_input = null;
		m_chapterHomeMaster = null;

		base.DoDispose();
	}
	#endregion

	#region Interface - public

	/// <summary>
	/// Called from the parent controller because this component is not createOnAwake.
	/// </summary>
	public void DeltaUpdate(float _fDeltaTime)
	{
		if (!IsCreated)
		{
			return;
		}

		switch (Mode)
		{
			case PlacementMode.Fixed:
				break;

			case PlacementMode.Mobile:
				DeltaUpdateMobile(_fDeltaTime);
				break;
		}
	}

	private void DeltaUpdateMobile(float _fDeltaTime)
	{
		if (EnableCamControlTranslation)
		{
			Vector2 v2Move;
			if (!CanUseInput)
			{
				v2Move = Vector2.zero;
			}
			else
			{
				v2Move = m_input.Axis(GFCInput.AxisType.LeftAxis);
			}

			var v2Panning = CanUseInput ? m_input.Axis(GFCInput.AxisType.RightAxis) : Vector2.zero;

			// Left stick X drives zoom and Y drives height, both negated. Right stick Y drives
			// tilt. At full deflection, with a speed of 1 and 0.5 s elapsed, the target moves by
			// 0.5.
			float fZoomInput = -v2Move.x;
			if (!Mathf.Approximately(0.0f, fZoomInput))
			{
				TargetZoom += fZoomInput * _fDeltaTime * m_zoomSpeed;
			}

			float fHeightPanInput = -v2Move.y;
			if (!Mathf.Approximately(0.0f, fHeightPanInput))
			{
				TargetHeight += fHeightPanInput * _fDeltaTime * m_heightPanSpeed;
			}

			float fTiltPanInput = -v2Panning.y;
			if (!Mathf.Approximately(0.0f, fTiltPanInput))
			{
				TargetTiltDegrees += fTiltPanInput * _fDeltaTime * m_tiltSpeed;
			}
		}

		if (!CamTweening)
		{
			// Height : Smoothly proceed to target value.
			float fHeightDiff = MathUtils.Diff(Height, TargetHeight);
			// Each step is proportional to the remaining difference, so easing slows near the
			// target, and MoveTowards never overshoots. For example, a diff of 0.5, follow speed
			// 20 and dt 1/60 give a step of about 0.167.
			Height = Mathf.MoveTowards(Height, TargetHeight, _fDeltaTime * m_heightTargetFollowSpeed * fHeightDiff);

			// Zoom : Smoothly proceed to target value.
			var fZoomDiff = MathUtils.Diff(Zoom, TargetZoom);
			Zoom = Mathf.MoveTowards(Zoom, TargetZoom, _fDeltaTime * m_zoomTargetFollowSpeed * fZoomDiff);

			// TiltDegrees : Smoothly proceed to target value.
			var fTiltDegreesDiff = MathUtils.Diff(TiltDegrees, TargetTiltDegrees);
			TiltDegrees = Mathf.MoveTowards(TiltDegrees, TargetTiltDegrees, _fDeltaTime * m_tiltTargetFollowSpeed * fTiltDegreesDiff);
		}
	}
	#endregion // Interface - public
}
