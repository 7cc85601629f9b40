/*
 * Adapts SlicedFilledImage to IUXGauge by translating Image-style fill settings into its
 * FillDirection. Only the Horizontal and Vertical fill methods are mapped. m_fillPositive picks
 * one of the two directions on each axis and is written by both fillClockwise and fillOrigin.
 * Every setter ends in RebuildFillDirection, so the direction is recomputed immediately.
 */
using UnityEngine;
using UnityEngine.UI;

public class UXSlicedFilledGaugeImage : SlicedFilledImage, IUXGauge, IUXGaugeMinimal
{
	private const UnityEngine.UI.Image.FillMethod c_eDefaultFillMethod = UnityEngine.UI.Image.FillMethod.Horizontal;

	[SerializeField]
	private bool m_fillPositive = true;

	/// <summary>
	/// This field is not serialized, so it starts as Horizontal, the first FillMethod value. A
	/// direction change made before fillMethod is set therefore rebuilds along the horizontal axis.
	/// </summary>
	private UnityEngine.UI.Image.FillMethod m_fillMethod;

	private void RebuildFillDirection()
	{
		switch (m_fillMethod)
		{
		case UnityEngine.UI.Image.FillMethod.Horizontal:
			fillDirection = ((!m_fillPositive) ? FillDirection.UpToLeft : FillDirection.LeftToUp);
			break;
		case UnityEngine.UI.Image.FillMethod.Vertical:
			fillDirection = ((!m_fillPositive) ? FillDirection.DownToRight : FillDirection.RightToDown);
			break;
		default:
			Debug.LogError($"Unsupported fillMethod: {m_fillMethod}!");
			// The fallback recurses once. Horizontal is handled by the first case, so the
			// recursion ends.
			m_fillMethod = UnityEngine.UI.Image.FillMethod.Horizontal;
			RebuildFillDirection();
			break;
		}
	}

	public bool fillClockwise
	{
		get
		{
			return m_fillPositive;
		}
		set
		{
			m_fillPositive = value;
			RebuildFillDirection();
		}
	}

	public UnityEngine.UI.Image.FillMethod fillMethod
	{
		get
		{
			// The getter derives the method from the current fillDirection rather than
			// m_fillMethod, so it also reflects a direction that was serialized on the image.
			return (fillDirection switch
			{
				FillDirection.UpToLeft => UnityEngine.UI.Image.FillMethod.Horizontal, 
				FillDirection.RightToDown => UnityEngine.UI.Image.FillMethod.Vertical, 
				FillDirection.LeftToUp => UnityEngine.UI.Image.FillMethod.Horizontal, 
				FillDirection.DownToRight => UnityEngine.UI.Image.FillMethod.Vertical, 
				_ => UnityEngine.UI.Image.FillMethod.Horizontal, 
			});
		}
		set
		{
			m_fillMethod = value;
			RebuildFillDirection();
		}
	}

	public int fillOrigin
	{
		get
		{
			// Positive maps to origin 1 and negative to 0. The setter treats any value other than
			// 1, for example 2, as negative.
			return (!m_fillPositive) ? 0 : 1;
		}
		set
		{
			m_fillPositive = 1 == value;
			RebuildFillDirection();
		}
	}

	public bool preserveAspect
	{
		get
		{
			// This is fixed to true, and writes are ignored.
			return true;
		}
		set
		{
		}
	}
}
