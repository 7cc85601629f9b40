/*
 * Maps a normalized value onto a sub-range of the underlying image fill, so a gauge can use only
 * part of its sprite. The range lives in a serializable datum that can be edited in the inspector
 * or replaced as a whole. The getter and setter pair Normalize and InverseNormalize over that same
 * range.
 */
using System;
using UnityEngine;

[Serializable]
public class NormalizedFillGaugeDatum
{
	[Range(0f, 1f)]
	[SerializeField]
	public float m_normalizedStart;

	[Range(0f, 1f)]
	[SerializeField]
	public float m_normalizedEnd = 1f;

	public void DoOnValidate()
	{
	}
}
public class UXNormalizedFillGauge : UXFormattedGaugeImage
{
	[SerializeField]
	private NormalizedFillGaugeDatum m_datum = new NormalizedFillGaugeDatum();

	public void ReplaceDatum(NormalizedFillGaugeDatum _datum)
	{
		if (_datum == null)
		{
			Debug.LogError("Null _datum!");
		}
		// The datum is cloned, so later edits to the caller's object do not change this gauge.
		m_datum = ObjectCloner.Clone(_datum);
	}

	public float NormalizedStart
	{
		get
		{
			return m_datum.m_normalizedStart;
		}
		set
		{
			m_datum.m_normalizedStart = value;
		}
	}

	public float NormalizedEnd
	{
		get
		{
			return m_datum.m_normalizedEnd;
		}
		set
		{
			m_datum.m_normalizedEnd = value;
		}
	}

	public float NormalizedFillAmount
	{
		get
		{
			// The range bounds are read on every access, so changing NormalizedStart or
			// NormalizedEnd does not move the current raw fill.
			return MathUtils.Normalize(Gauge.fillAmount, m_datum.m_normalizedStart, m_datum.m_normalizedEnd);
		}
		set
		{
			Gauge.fillAmount = MathUtils.InverseNormalize(value, m_datum.m_normalizedStart, m_datum.m_normalizedEnd);
		}
	}

	protected override void DoDispose()
	{
		base.DoDispose();
		m_datum = null;
	}
}
