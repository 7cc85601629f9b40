/*
 * Menu button image whose material shows a selection blend and a scrolling UV offset. Locking sets
 * the target blend to 0 and unlocking sets it to 1. Each update eases the current blend toward
 * that target, advances the UV offset at a speed scaled by the blend, and writes both values to
 * the material. Disposal puts both material values back to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using App;

public class UXMenuButton
:	UXFormattedImage
,	IUXLockable
{
	public bool IsLocked
	{
		set
		{
			m_fTargetSelectedStateT				= (value ? 0.0f : 1.0f);
		}
	}
	
	public void Finish()
	{
		// Writes the current state to the material without advancing it.
		ReflectAnalogState();
	}

	private void ReflectAnalogState()
	{
		Material				mat				= Image.material;
		if (null == mat) return;

		mat.SetFloat("Vector1_LerpSelectedColorT", m_fCurrentSelectedStateT);
		mat.SetVector("_UVOffset", m_v2CumulativeShift);
	}


	protected override System.Action<float> UpdateAction
	{
		get { return _update; }
	}
	private void _update(float _fDeltaTime)
	{
		// With speed 1 and a 0.1 s step, each update closes a tenth of the gap, so the blend
		// approaches its target gradually.
		m_fCurrentSelectedStateT				=
		Mathf.Lerp(m_fCurrentSelectedStateT, m_fTargetSelectedStateT, m_stateReflectSpeed * _fDeltaTime);

		float				fCurrentMoveSpeed
		=									Mathf.Lerp(0.0f, m_selectedShiftSpeed, m_fCurrentSelectedStateT);

		// A fully locked button (blend 0) stops scrolling; an unlocked one scrolls at
		// m_selectedShiftSpeed on both axes.
		m_v2CumulativeShift					+= fCurrentMoveSpeed * _fDeltaTime * Vector2.one;
		MathUtils.Repeat(ref m_v2CumulativeShift, 1.0f);

		ReflectAnalogState();
	}
	
	protected override void			DoDispose()
	{
		if (null != Image && null != Image.material)
		{
			Image.material.SetFloat("Vector1_LerpSelectedColorT", 0.0f);
			Image.material.SetVector("_UVOffset", Vector2.zero);
		}
		
		base.DoDispose();
	}


	
	[SerializeField]
	private float				m_stateReflectSpeed					= 1.0f;

	[SerializeField]
	private float				m_selectedShiftSpeed				= 1.0f;
	
	private float				m_fCurrentSelectedStateT			= 0.0f;
	private float				m_fTargetSelectedStateT				= 1.0f;
	
	private Vector2				m_v2CumulativeShift					= Vector2.zero;
	
}
