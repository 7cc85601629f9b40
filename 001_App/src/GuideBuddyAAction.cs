/*
 * Places a guide marker in front of the in-game camera on each late update while this component's
 * buddy item is the active one; otherwise it calls DisableGuide and returns. The marker's reach
 * grows from the minimum to the maximum guide length at a speed that keeps increasing, and Restart
 * sets both back to their starting values. Raycasts first look forward for a surface and then drop
 * down from it, and the marker's own material copy is tinted to show whether a landing point was
 * found.
 */
using UnityEngine;
using Rensaren.Core;
using Rensaren.GameFrame;
using App;
using App.Core;

[RequireComponent(typeof(Launcher))]
public class GuideBuddyAAction : GuideBuddyBase
{
	[SerializeField] private DataTableBuddyItem.ID m_itemID = DataTableBuddyItem.ID.NONE;

	[SerializeField] private Material m_originalMaterial;
	[SerializeField] private Renderer m_renderer;

	private float emmision;
	private float guideSpeed;
	private RayCast3D.HitInfo hitResult;
	private Material m_material;
	private float guidLength;
	private WorldObjects m_wo;

	private Color color = Color.white;
	private Color enableColor = Color.white;
	private Color disableColor = Color.red;
	float kGuideAccPerSec = Constants.kBuddyAActionGuideLength * 2;


	protected override void OnInitialize()
	{
		hitResult = new RayCast3D.HitInfo();

		// Working on a copy keeps color and emission changes on this renderer alone, and
		// enableColor takes the material's starting color so SetEnableColor restores that color.
		m_material = new Material(m_originalMaterial);
		m_renderer.material = m_material;
		color = m_material.GetColor("_Color");
		enableColor = color;
		emmision = m_material.GetFloat("_Emission");

		m_wo = WorldObjects.Instance;
	}

	public void Restart()
	{
		guidLength = Constants.kBuddyAActionGuideLengthMin;
		guideSpeed = 0.0f;
	}

	protected override void OnLateUpdate()
	{
		if (!GameManager.isInstancing)
		{
			return;
		}

		// The renderer is hidden during pause, and the enabled checks avoid writing the same value
		// every frame.
		if (TimeKeeper.Instance.isPause)
		{
			if (m_renderer.enabled)
			{
				m_renderer.enabled = false;
			}
		}
		else
		{
			if (!m_renderer.enabled)
			{
				m_renderer.enabled = true;
			}
		}

		if (GameManager.Instance.ActiveBuddyItem != m_itemID)
		{
			DisableGuide();
			return;
		}

		Vector3 pos = transform.position;
		Vector3 cameraPos = inGameCamera.transform.position;
		Vector3 forward = inGameCamera.transform.forward;

		int hitLayer = (1 << 19) | (1 << 9) | (1 << 0);

		int hitLayerFrontWall = hitLayer | (1 << 18);
		// Speed rises by kGuideAccPerSec, twice the maximum length, per second, so from Restart
		// the reach goes from the minimum to the maximum length in under one second.
		guidLength = Mathf.Clamp(guidLength + Time.deltaTime * guideSpeed, Constants.kBuddyAActionGuideLengthMin, Constants.kBuddyAActionGuideLength);
		guideSpeed += Time.deltaTime * kGuideAccPerSec;

		// The forward ray starts one unit behind the camera and reaches one unit past guidLength,
		// with one extra layer bit in its mask; after a hit, the downward ray starts 0.01 back
		// toward the camera so it leaves from just off the surface.
		if (0 < RayCast3D.Raycast(out hitResult, cameraPos - forward, forward, guidLength + 1.0f, hitLayerFrontWall))
		{
			pos = hitResult.point;
			if (0 < RayCast3D.Raycast(out hitResult, pos - forward * 0.01f, Vector3.down, Constants.kBuddyAActionGuideDownLength, hitLayer))
			{
				pos = hitResult.point;
			}
			SetEnableColor();
		}else
		if (0 < RayCast3D.Raycast(out hitResult, cameraPos + forward * guidLength, Vector3.down, Constants.kBuddyAActionGuideDownLength, hitLayer))
		{
			pos = hitResult.point;
			SetEnableColor();
		}
		else
		{
			// With no hit, the marker sits at full length in the disable color.
			pos = cameraPos + (forward * Constants.kBuddyAActionGuideLength);
			SetDisableColor();
		}

		transform.position = pos;
		transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(forward,Vector3.up).normalized);

	}

	void SetDisableColor()
	{
		if (color != disableColor)
		{
			color = disableColor;
			m_material.SetColor("_Color", color);
		}
	}

	void SetEnableColor()
	{
		if (color != enableColor)
		{
			color = enableColor;
			m_material.SetColor("_Color", color);
		}
	}

	public bool IstEnableColor()
	{
		if (color == enableColor)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The comparison uses the unclamped argument, so calling SetEmission(25) stores 20, and each
	/// later call with 25 sets the material value again.
	/// </summary>
	public void SetEmission(float _emmision = 10.0f)
	{
		if (emmision != _emmision)
		{
			emmision = Mathf.Clamp(_emmision, 0.0f, 20.0f);
			m_material.SetFloat("_Emission", emmision);
		}
	}

}
