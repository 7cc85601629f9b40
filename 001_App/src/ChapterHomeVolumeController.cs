/*
 * Toggles the background volume's game object and the depth-of-field override that OnCreate looks
 * up in the volume's profile.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using App;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;

public class ChapterHomeVolumeController : UXFormattedComponent
{
	[SerializeField] private Volume m_backgroundVolume;

	private DepthOfField m_depthOfField;

	public bool IsVolumeActive
	{
		get => m_backgroundVolume.gameObject.activeSelf;
		set => m_backgroundVolume.gameObject.SetActive(value);
	}
	
	public bool IsDepthOfFieldActive
	{
		get => m_depthOfField.active;
		set
		{
			if (value == m_depthOfField.active)
			{
				return;
			}

			m_depthOfField.active = value;
		}
	}

	protected override bool RunCreateOnAwake => false;

	protected override void OnCreate()
	{
		base.OnCreate();
		
		// IsDepthOfFieldActive reads the cached override, so it must not be used before this
		// lookup has run.
		m_backgroundVolume.profile.TryGet<DepthOfField>(out m_depthOfField);
	}

	protected override void DoDispose()
	{
		base.DoDispose();
		
		m_backgroundVolume = null;
		m_depthOfField = null;
	}
}
