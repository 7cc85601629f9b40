/*
 * A UI Image that implements IUXGauge and IUXGaugeMinimal explicitly. Each interface member reads
 * or writes the matching Image fill setting, so code holding the interfaces controls the image
 * directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class UXGaugeImage : Image, IUXGauge, IUXGaugeMinimal
{
	bool IUXGauge.fillClockwise
	{
		get
		{
			return base.fillClockwise;
		}
		set
		{
			base.fillClockwise = value;
		}
	}

	Image.FillMethod IUXGauge.fillMethod
	{
		get
		{
			return base.fillMethod;
		}
		set
		{
			base.fillMethod = value;
		}
	}

	int IUXGauge.fillOrigin
	{
		get
		{
			return base.fillOrigin;
		}
		set
		{
			base.fillOrigin = value;
		}
	}

	bool IUXGauge.preserveAspect
	{
		get
		{
			return base.preserveAspect;
		}
		set
		{
			base.preserveAspect = value;
		}
	}

	/// <summary>
	/// This is the only member IUXGaugeMinimal needs; the others belong to IUXGauge.
	/// </summary>
	float IUXGaugeMinimal.fillAmount
	{
		get
		{
			return base.fillAmount;
		}
		set
		{
			base.fillAmount = value;
		}
	}
}
