/*
 * Builds one gauge from three pieces (start, middle, end), each an IUXGauge. The two caps keep
 * their authored length and only the middle stretches. A single fill amount is then spread across
 * the pieces in proportion to their lengths. InitGaugeArray runs once: it creates the pieces,
 * records their sizes along the fill axis, and derives the basis and fixed sizes.
 * RebuildGaugeNormalized resizes and repositions the pieces and frames, recomputes each piece's
 * cumulative limit, and reapplies the fill. In counter-clockwise mode the pieces are walked end
 * first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UXSlicedGauge : UXFormattedComponent, IUXGauge, IUXGaugeMinimal
{
	/// <summary>
	/// These are indices into the three-entry piece arrays; Max is the last valid index.
	/// </summary>
	public static class eGauge
	{
		public const int Start = 0;

		public const int Middle = 1;

		public const int End = 2;

		public const int Count = 3;

		public const int Max = 2;
	}

	[SerializeField]
	private bool m_fillClockwise = true;

	[SerializeReference]
	private UXFormattedComponent m_startGauge;

	[SerializeReference]
	[SerializeField]
	private UXFormattedComponent m_middleGauge;

	[SerializeField]
	[SerializeReference]
	private UXFormattedComponent m_endGauge;

	/// <summary>
	/// The pieces are cast with as, so a piece that does not implement IUXGauge becomes a null
	/// entry.
	/// </summary>
	private IUXGauge[] m_gaugeArray;

	/// <summary>
	/// Length of each piece along the fill axis. RebuildGauge overwrites the middle entry with the
	/// stretched length.
	/// </summary>
	private float[] m_gaugeSizeArray;

	/// <summary>
	/// Cumulative fraction of the total length at which each piece is completely filled, in fill
	/// order.
	/// </summary>
	private float[] m_gaugeNormalizedLimitArray;

	private float m_fBasisGaugeSize;

	private float m_fCurrentGaugeSize;

	private float m_fFixedAreaSize;

	[SerializeField]
	private UnityEngine.UI.Image[] m_frameArray;

	/// <summary>
	/// How far the frames extend past the authored gauge length. It is kept so resized frames keep
	/// the same overhang.
	/// </summary>
	private float m_fFrameSizeBeyondGauge;

	[Range(0f, 1f)]
	[SerializeField]
	private float m_fillAmount = 1f;

	[SerializeField]
	private UnityEngine.UI.Image.FillMethod m_fillMethod = UnityEngine.UI.Image.FillMethod.Horizontal;

	/// <summary>
	/// This requires m_frameArray to be non-null.
	/// </summary>
	private bool HasFrames => m_frameArray.Length != 0;

	private void InitGaugeArray()
	{
		// The guard makes initialization run once, although caching, creation and every fill
		// update call this method.
		if (m_gaugeArray != null)
		{
			return;
		}
		m_startGauge.Create();
		m_middleGauge.Create();
		m_endGauge.Create();
		m_gaugeArray = new IUXGauge[3]
		{
			m_startGauge as IUXGauge,
			m_middleGauge as IUXGauge,
			m_endGauge as IUXGauge
		};
		m_gaugeSizeArray = new float[3];
		m_gaugeNormalizedLimitArray = new float[3];
		if (m_fillMethod == UnityEngine.UI.Image.FillMethod.Horizontal)
		{
			for (int j = 0; j < m_gaugeArray.Length; j++)
			{
				m_gaugeSizeArray[j] = m_gaugeArray[j].rectTransform.sizeDelta.x;
			}
		}
		else
		{
			for (int k = 0; k < m_gaugeArray.Length; k++)
			{
				m_gaugeSizeArray[k] = m_gaugeArray[k].rectTransform.sizeDelta.y;
			}
		}
		m_fBasisGaugeSize = 0f;
		foreach (float size in m_gaugeSizeArray)
		{
			m_fBasisGaugeSize += size;
		}
		m_fCurrentGaugeSize = m_fBasisGaugeSize;
		// Example: pieces of 20, 100 and 20 give a basis of 140 and a fixed area of 40.
		m_fFixedAreaSize = m_gaugeSizeArray[0] + m_gaugeSizeArray[2];
		RecalcGaugeNormalizedLimits();
		if (HasFrames)
		{
			for (int l = 0; l < m_frameArray.Length; l++)
			{
				if (m_fillMethod == UnityEngine.UI.Image.FillMethod.Horizontal)
				{
					// Each pass overwrites the value, so the last frame's overhang is kept.
					// RebuildGauge then applies it to every frame.
					m_fFrameSizeBeyondGauge = m_frameArray[l].rectTransform.sizeDelta.x - m_fBasisGaugeSize;
				}
				else
				{
					m_fFrameSizeBeyondGauge = m_frameArray[l].rectTransform.sizeDelta.y - m_fBasisGaugeSize;
				}
			}
		}
	}

	private void RebuildGauge(float _fRealSize)
	{
		if (_fRealSize < m_fFixedAreaSize)
		{
			Debug.LogWarning($"_fRealSize: {_fRealSize} is shorter than minimum (m_fFixedAreaSize) {m_fFixedAreaSize}! Forced to clamp!");
			// Example: with a fixed area of 40, a request for 30 becomes 40 and the middle
			// collapses to 0.
			_fRealSize = m_fFixedAreaSize;
		}
		float middleSize = _fRealSize - m_fFixedAreaSize;
		m_gaugeSizeArray[1] = middleSize;
		float direction = (m_fillClockwise ? 1 : (-1));
		bool isHorizontal = m_fillMethod == UnityEngine.UI.Image.FillMethod.Horizontal;
		Vector3 lossyScale = base.transform.lossyScale;
		// Lengths are scaled by lossyScale because positions are set in world space. The zero
		// component keeps all movement on the fill axis.
		Vector2 axisScale = (isHorizontal ? new Vector2(lossyScale.x, 0f) : new Vector2(0f, lossyScale.y));
		m_fCurrentGaugeSize = 0f;
		// The start piece is never moved, so its world position anchors the whole layout.
		Vector2 origin = m_gaugeArray[0].rectTransform.position;
		if (!m_fillClockwise)
		{
			// Counter-clockwise reaches the start piece last, so the walk begins the middle and end
			// lengths beyond it, where the end piece goes.
			origin += axisScale * (middleSize + m_gaugeSizeArray[2]);
		}
		for (int i = 0; i < 3; i++)
		{
			int pieceIndex = (m_fillClockwise ? i : (2 - i));
			if (pieceIndex == 0)
			{
				// The origin is reset rather than the piece moved. Clockwise, the start piece
				// comes first, so this changes nothing.
				origin = m_gaugeArray[pieceIndex].rectTransform.position;
			}
			else
			{
				RectTransform rectTransform = m_gaugeArray[pieceIndex].rectTransform;
				// Clockwise trace with 20, 60, 20 at scale 1 and start at p: middle at p+20, end
				// at p+80. Counter-clockwise: end at p+80, middle at p+60.
				rectTransform.position = origin + axisScale * m_fCurrentGaugeSize;
				if (1 == pieceIndex)
				{
					if (isHorizontal)
					{
						rectTransform.SetWidth(middleSize);
					}
					else
					{
						rectTransform.SetHeight(middleSize);
					}
				}
			}
			// The sign makes counter-clockwise sums negative; the absolute value below turns the
			// sum back into a length.
			m_fCurrentGaugeSize += direction * m_gaugeSizeArray[pieceIndex];
		}
		m_fCurrentGaugeSize = Mathf.Abs(m_fCurrentGaugeSize);
		RecalcGaugeNormalizedLimits();
		if (HasFrames)
		{
			// New gauge length plus the overhang recorded at init.
			float frameSize = m_fCurrentGaugeSize + m_fFrameSizeBeyondGauge;
			if (m_fillMethod == UnityEngine.UI.Image.FillMethod.Horizontal)
			{
				for (int j = 0; j < m_frameArray.Length; j++)
				{
					m_frameArray[j].rectTransform.SetWidth(frameSize);
				}
				// The return skips the vertical loop once the horizontal frames are done.
				return;
			}
			for (int k = 0; k < m_frameArray.Length; k++)
			{
				m_frameArray[k].rectTransform.SetHeight(frameSize);
			}
		}
	}

	private void RecalcGaugeNormalizedLimits()
	{
		float limit = 0f;
		for (int i = 0; i < 3; i++)
		{
			int pieceIndex = (m_fillClockwise ? i : (2 - i));
			// Example: sizes 20, 100, 20 clockwise give limits of about 0.143, 0.857 and then 1.
			limit += m_gaugeSizeArray[pieceIndex] / m_fCurrentGaugeSize;
			m_gaugeNormalizedLimitArray[pieceIndex] = limit;
		}
		// The last piece in fill order is pinned to exactly 1, so a fill of 1 fills it despite
		// float rounding.
		m_gaugeNormalizedLimitArray[m_fillClockwise ? 2 : 0] = 1f;
	}

	public void RebuildGaugeNormalized(float _fNormalizedSize)
	{
		_fNormalizedSize = MathUtils.ClampToTSpace(_fNormalizedSize);
		// The size is a fraction of the authored basis. Example: 0.5 with a basis of 140 requests
		// 70.
		RebuildGauge(_fNormalizedSize * m_fBasisGaugeSize);
		ReflectFillAmount();
	}

	public bool fillClockwise
	{
		get
		{
			return m_fillClockwise;
		}
		set
		{
			// This only stores the flag. Positions and limits follow it on the next
			// RebuildGaugeNormalized.
			m_fillClockwise = value;
		}
	}

	public float fillAmount
	{
		get
		{
			return m_fillAmount;
		}
		set
		{
			m_fillAmount = value;
			ReflectFillAmount();
		}
	}

	private void ReflectFillAmount()
	{
		InitGaugeArray();
		float lowerLimit = 0f;
		for (int i = 0; i < 3; i++)
		{
			int pieceIndex = (m_fillClockwise ? i : (2 - i));
			// Example with limits 0.143, 0.857 and 1 and a fill of 0.5: start is full, middle is
			// partial, and end is 0 because 0.5 does not exceed its lower limit of 0.857.
			if (m_fillAmount <= lowerLimit)
			{
				m_gaugeArray[pieceIndex].fillAmount = 0f;
			}
			else if (m_fillAmount >= m_gaugeNormalizedLimitArray[pieceIndex])
			{
				m_gaugeArray[pieceIndex].fillAmount = 1f;
			}
			else
			{
				// The piece's share of the fill is rescaled to that piece's own 0–1 range.
				m_gaugeArray[pieceIndex].fillAmount = MathUtils.Normalize(m_fillAmount - lowerLimit, 0f, m_gaugeNormalizedLimitArray[pieceIndex] - lowerLimit);
			}
			lowerLimit = m_gaugeNormalizedLimitArray[pieceIndex];
		}
	}

	public UnityEngine.UI.Image.FillMethod fillMethod
	{
		get
		{
			return m_fillMethod;
		}
		set
		{
			if (UnityEngine.UI.Image.FillMethod.Horizontal != m_fillMethod && UnityEngine.UI.Image.FillMethod.Vertical != m_fillMethod)
			{
				Debug.LogError($"Unsupported m_fillMethod: {m_fillMethod}!");
			}
			else
			{
				m_fillMethod = value;
			}
		}
	}

	public int fillOrigin
	{
		get
		{
			return 0;
		}
		set
		{
		}
	}

	public bool preserveAspect
	{
		get
		{
			return false;
		}
		set
		{
		}
	}

	public RectTransform rectTransform
	{
		get
		{
			// The gauge spans three separate rects, so this logs and returns null; callers need
			// the pieces' own rects.
			Debug.LogError("Unsupported!");
			return null;
		}
	}

	protected override void OnCacheReferences()
	{
		base.OnCacheReferences();
		// It is called from both caching and creation; the guard in InitGaugeArray makes the
		// second call a no-op.
		InitGaugeArray();
	}

	protected override void OnCreate()
	{
		base.OnCreate();
		InitGaugeArray();
	}

	protected override void DoDispose()
	{
		base.DoDispose();
		// The bool cast uses Unity's destroyed-object check before disposing each piece.
		if ((bool)m_startGauge)
		{
			m_startGauge.Dispose();
			m_startGauge = null;
		}
		if ((bool)m_middleGauge)
		{
			m_middleGauge.Dispose();
			m_middleGauge = null;
		}
		if ((bool)m_endGauge)
		{
			m_endGauge.Dispose();
			m_endGauge = null;
		}
		if (m_gaugeArray != null)
		{
			for (int i = 0; i < m_gaugeArray.Length; i++)
			{
				m_gaugeArray[i] = null;
			}
			m_gaugeArray = null;
		}
		m_gaugeSizeArray = null;
		m_gaugeNormalizedLimitArray = null;
		if (m_frameArray != null)
		{
			for (int j = 0; j < m_frameArray.Length; j++)
			{
				m_frameArray[j] = null;
			}
			m_frameArray = null;
		}
	}
}
