/*
 * Layers a basis fill gauge, a delta gauge and an optional mask gauge so a change can be drawn on
 * top of a base amount. OnCreate builds an array indexed by the eGauge constants. With
 * renormalising on, it also builds a matching array of UXNormalizedFillGauge components. Every
 * fill read and write goes through the NormalizeSafe pair, which targets either the raw gauge or
 * its normaliser. Setting either the basis or the delta refreshes the mask fill from the basis.
 * IsDeltaActive shows or hides the delta and mask objects together.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("App/Launcher/Cartridge/UXDeltaFillGauge")]
public class UXDeltaFillGauge : UXFormattedComponent
{
	/// <summary>
	/// Indices into m_gaugeArray and m_gaugeNormalizerArray. The counts are the array lengths
	/// without and with a mask gauge.
	/// </summary>
	public static class eGauge
	{
		public const int	Basis		= 0;
		public const int	DeltaRender	= 1;
		public const int	DeltaMask	= 2;

		public const int	NoMaskCount = 2;
		public const int	HasMaskCount = 3;
	}

	[SerializeField]
	private UXFormattedComponent m_basisGauge;
	[SerializeField]
	private UXFormattedComponent m_deltaRenderGauge;
	[SerializeField]
	private UXFormattedComponent m_deltaMaskGauge;

	private bool	m_bHasMask;
	/// <summary>
	/// Either 2 or 3. Every loop uses this as its bound, so the DeltaMask slot exists only when a
	/// mask gauge is assigned.
	/// </summary>
	private int		m_nMaskCorrectedGaugeCount;
	private IUXGauge[] m_gaugeArray;
	private bool	m_bIsDeltaActive;

	[SerializeField]
	private NormalizedFillGaugeDatum	m_normalizedFillDatum = new NormalizedFillGaugeDatum();

	[SerializeField]
	private bool	m_renormalizeGauges;
	[SerializeField]
	private UXNormalizedFillGauge[] m_gaugeNormalizerArray;

	[SerializeField]
	private bool	m_basisFillClockwise = true;
	[SerializeField]
	private bool	m_preserveAspect;

	[HideInInspector]
	[SerializeField]
	private Image.FillMethod	m_fillMethod	= Image.FillMethod.Radial360;	//Unused
	[HideInInspector]
	[SerializeField]
	private int		m_fillOrigin;

	private float BasisGaugeFillAmount
	{
		get
		{
			return GetGaugeFillAmountNormalizeSafe(eGauge.Basis);
		}

		set
		{
			SetGaugeFillAmountNormalizeSafe(eGauge.Basis, value);
		}
	}

	private float DeltaRenderGaugeFillAmount
	{
		get
		{
			return GetGaugeFillAmountNormalizeSafe(eGauge.DeltaRender);
		}

		set
		{
			SetGaugeFillAmountNormalizeSafe(eGauge.DeltaRender, value);
		}
	}

	private float DeltaMaskGaugeFillAmount
	{
		get
		{
			return GetGaugeFillAmountNormalizeSafe(eGauge.DeltaMask);
		}

		set
		{
			SetGaugeFillAmountNormalizeSafe(eGauge.DeltaMask, value);
		}
	}

	// ==================

	private	void InitGaugeArray()
	{
		m_basisGauge.Create();
		m_deltaRenderGauge.Create();

		// The mask gauge is optional. Code that touches index DeltaMask checks m_bHasMask first,
		// because the array then has only two slots.
		m_bHasMask = null != m_deltaMaskGauge;
		m_nMaskCorrectedGaugeCount = m_bHasMask ? eGauge.HasMaskCount : eGauge.NoMaskCount;

		if(m_bHasMask)
		{
			m_deltaMaskGauge.Create();
		}

		// The array is rebuilt only when it is missing or its length no longer matches the mask
		// count. Only on a rebuild is a Mask component added if absent and the cached delta flag
		// read from the delta object's own active state.
		if(null == m_gaugeArray || m_nMaskCorrectedGaugeCount != m_gaugeArray.Length)
		{
			m_gaugeArray = new IUXGauge[m_nMaskCorrectedGaugeCount];

			m_gaugeArray[eGauge.Basis] = m_basisGauge as IUXGauge;
			m_gaugeArray[eGauge.DeltaRender] = m_deltaRenderGauge as IUXGauge;

			if(m_bHasMask)
			{
				m_gaugeArray[eGauge.DeltaMask] = m_deltaMaskGauge as IUXGauge;
			}

			if(m_bHasMask && null == m_deltaMaskGauge.GetComponent<Mask>())
			{
				m_deltaMaskGauge.gameObject.AddComponent<Mask>();
			}

			m_bIsDeltaActive = m_deltaRenderGauge.gameObject.activeSelf;
		}

		if(m_renormalizeGauges)
		{
			// A gauge whose rectTransform is null leaves its normaliser slot null.
			if(null == m_gaugeNormalizerArray || m_nMaskCorrectedGaugeCount != m_gaugeNormalizerArray.Length)
			{
				m_gaugeNormalizerArray = new UXNormalizedFillGauge[m_nMaskCorrectedGaugeCount];
				for(int i = 0; i < m_nMaskCorrectedGaugeCount; ++i)
				{
					var rectTransform = m_gaugeArray[i].rectTransform;
					if(null == rectTransform)
					{
						continue;
					}

					m_gaugeNormalizerArray[i] = rectTransform.ObtainComponent<UXNormalizedFillGauge>();
				}
			}
		}
	}

	private void ReflectSettingsToGaugeArray()
	{
		for(int i = 0; i < m_nMaskCorrectedGaugeCount; ++i)
		{
			if(null == m_gaugeArray[i])
			{
				continue;
			}

			m_gaugeArray[i].fillMethod = m_fillMethod;
			m_gaugeArray[i].fillOrigin = m_fillOrigin;
			// The mask gauge fills in the opposite direction to the basis and delta gauges.
			m_gaugeArray[i].fillClockwise = eGauge.DeltaMask == i ? !m_basisFillClockwise : m_basisFillClockwise;
			m_gaugeArray[i].preserveAspect = m_preserveAspect;

			if(m_renormalizeGauges)
			{
				m_gaugeNormalizerArray[i].ReplaceDatum(m_normalizedFillDatum);
			}
		}
	}

	public float	DeltaAbsoluteFillAmount
	{
		get
		{
			return DeltaRenderGaugeFillAmount;
		}

		set
		{
			// A value of approximately zero hides the delta and returns early, so the stored delta
			// fill keeps its old value.
			IsDeltaActive = !Mathf.Approximately(value, 0.0f) || value > BasisFillAmount;
			if(!IsDeltaActive)
			{
				return;
			}

			value = MathUtils.ClampToTSpace(value);
			DeltaRenderGaugeFillAmount = value;

			RefreshDeltaMaskFillAmount();
		}
	}

	private void RefreshDeltaMaskFillAmount()
	{
		if(!m_bHasMask)
		{
			return;
		}
		if(!IsDeltaActive)
		{
			return;
		}

		// The mask fill is set from the inverted basis fill. It changes only while a mask exists
		// and the delta is shown.
		DeltaMaskGaugeFillAmount = MathUtils.InvertInTSpace(BasisFillAmount);
	}

	public bool		IsDeltaActive
	{
		get
		{
			return m_bIsDeltaActive;
		}

		set
		{
			// The cached flag, not the GameObject state, decides whether anything changes.
			// Activating the objects elsewhere goes unseen here.
			if(m_bIsDeltaActive == value)
			{
				return;
			}

			m_deltaRenderGauge.gameObject.SetActive(value);
			if(m_bHasMask)
			{
				m_deltaMaskGauge.gameObject.SetActive(value);
			}

			m_bIsDeltaActive = value;
		}
	}

	public float	BasisFillAmount
	{
		get
		{
			return BasisGaugeFillAmount;
		}

		set
		{
			BasisGaugeFillAmount = value;

			RefreshDeltaMaskFillAmount();
		}
	}

	/// <summary>
	/// Routes through the normaliser when m_renormalizeGauges is set, and otherwise reads
	/// IUXGauge.fillAmount directly. The setter below mirrors this.
	/// </summary>
	private float GetGaugeFillAmountNormalizeSafe(int _eGauge)
	{
		if(!m_renormalizeGauges)
		{
			return m_gaugeArray[_eGauge].fillAmount;
		}

		return m_gaugeNormalizerArray[_eGauge].NormalizedFillAmount;
	}

	private void SetGaugeFillAmountNormalizeSafe(int _eGauge, float _fValue)
	{
		if(m_renormalizeGauges)
		{
			m_gaugeNormalizerArray[_eGauge].NormalizedFillAmount = _fValue;
			return;
		}

		m_gaugeArray[_eGauge].fillAmount = _fValue;
	}

	// ==================

	protected override void OnCreate()
	{
		base.OnCreate();

		InitGaugeArray();

		// Runs after InitGaugeArray, because that is where the normaliser array is filled.
		if(m_renormalizeGauges)
		{
			for(int i = 0; i < m_nMaskCorrectedGaugeCount; ++i)
			{
				m_gaugeNormalizerArray[i].Create();
			}
		}
	}

	protected override void DoDispose()
	{
		base.DoDispose();

		// Normalisers are disposed before the gauge array is dropped and the three component
		// gauges are disposed.
		if(null != m_gaugeNormalizerArray)
		{
			for(int i = 0; i < m_gaugeNormalizerArray.Length; ++i)
			{
				if(null == m_gaugeNormalizerArray[i])
				{
					continue;
				}

				m_gaugeNormalizerArray[i].Dispose();
				m_gaugeNormalizerArray[i] = null;
			}
		}
		m_normalizedFillDatum = null;

		if(null != m_gaugeArray)
		{
			for(int i = 0; i < m_gaugeArray.Length; ++i)
			{
				m_gaugeArray[i] = null;
			}
			m_gaugeArray = null;
		}

		if(null != m_basisGauge)
		{
			m_basisGauge.Dispose();
			m_basisGauge = null;
		}
		if(null != m_deltaRenderGauge)
		{
			m_deltaRenderGauge.Dispose();
			m_deltaRenderGauge = null;
		}
		if(null != m_deltaMaskGauge)
		{
			m_deltaMaskGauge.Dispose();
			m_deltaMaskGauge = null;
		}
	}

	// ==================
}
