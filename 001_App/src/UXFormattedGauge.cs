/*
 * Base for components that forward every IUXGauge and IUXGaugeMinimal property to a gauge
 * component of type T on the same GameObject. The component is looked up in OnCacheReferences, so
 * the properties work only between caching and DoDispose.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class UXFormattedGauge<T> : UXFormattedComponent, IUXGauge, IUXGaugeMinimal where T : MonoBehaviour, IUXGauge
{
	private T m_gauge;

	public T Gauge => m_gauge;

	public bool fillClockwise
	{
		get
		{
			return m_gauge.fillClockwise;
		}
		set
		{
			m_gauge.fillClockwise = value;
		}
	}

	public float fillAmount
	{
		get
		{
			return m_gauge.fillAmount;
		}
		set
		{
			m_gauge.fillAmount = value;
		}
	}

	public UnityEngine.UI.Image.FillMethod fillMethod
	{
		get
		{
			return m_gauge.fillMethod;
		}
		set
		{
			m_gauge.fillMethod = value;
		}
	}

	public int fillOrigin
	{
		get
		{
			return m_gauge.fillOrigin;
		}
		set
		{
			m_gauge.fillOrigin = value;
		}
	}

	public bool preserveAspect
	{
		get
		{
			return m_gauge.preserveAspect;
		}
		set
		{
			m_gauge.preserveAspect = value;
		}
	}

	public RectTransform rectTransform => m_gauge.rectTransform;

	protected override void OnCacheReferences()
	{
		base.OnCacheReferences();
		// The lookup happens only while the field is unset, so repeated caching keeps the first
		// component found.
		if (m_gauge == null)
		{
			m_gauge = GetComponent<T>();
		}
	}

	protected override void DoDispose()
	{
		base.DoDispose();
		// After dispose the reference is dropped, and any forwarded property would then
		// dereference null.
		m_gauge = null;
	}
}
