/*
 * Holds the inspector-assigned transforms that the chapter home camera is parented to or moves,
 * plus a character rotation speed, and drops those references on dispose.
 */
using UnityEngine;

public sealed class ChapterHomeCharacterHolderController : UXFormattedComponent
{
	#region Serialized Properties
	[SerializeField] private Transform m_fixedModeCameraParent;

	[SerializeField] private Transform m_mobileModeTop;
	/// <summary>
	/// In mobile mode the camera controller writes height to this turntable's local Y, tilt to the
	/// pivot's local X rotation and zoom to the zoom transform's local Z, and parents the camera
	/// under the zoom transform.
	/// </summary>
	[SerializeField] private Transform m_mobileModeCameraTurntable;
	[SerializeField] private Transform m_mobileModeCameraPivot;
	[SerializeField] private Transform m_mobileModeCameraZoom;
	#endregion

	#region Properties - public
	public Transform FixedModeCameraParent => m_fixedModeCameraParent;

	public Transform MobileModeTop => m_mobileModeTop;

	public Transform MobileModeCameraTurntable => m_mobileModeCameraTurntable;

	public Transform MobileModeCameraPivot => m_mobileModeCameraPivot;

	public Transform MobileModeCameraZoom => m_mobileModeCameraZoom;

	public float CharacterRotationSpeed => m_characterRotationSpeed;
	#endregion

	#region UXFormattedComponent implementation
	protected override bool RunCreateOnAwake => false;

	protected override void OnCreate()
	{
		base.OnCreate();
	}

	protected override void DoDispose()
	{
		// Once cleared, the camera controller's null-conditional accessors stop moving these
		// transforms.
		m_mobileModeCameraZoom = null;
		m_mobileModeCameraPivot = null;
		m_mobileModeCameraTurntable = null;
		m_mobileModeTop = null;
		m_fixedModeCameraParent = null;

		base.DoDispose();
	}
	#endregion

	#region Inspector-exposed Settings
	[SerializeField] private float m_characterRotationSpeed = 250.0f;
	#endregion
}
