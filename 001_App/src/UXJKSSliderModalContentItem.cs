using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A slider over the datum's range. Left and right move it by one step (the range divided by
/// StepCount); every change is handed to SliderOnRawValueChangedAction and shown with ValueFormat.
/// </summary>
public class UXJKSSliderModalContentItem : UXJKSValueModalContentItem
{
	[SerializeField]
	Slider m_slider;

	IUXJKSSliderModalContentDatum m_datum;
	bool m_bIsSettingDatum = false;

	public override bool HasHorizontalAxis  {
		get {
			return true;
		}
	}

	float StepSize  {
		get {
			if (m_datum.StepCount <= 0) {
				return (m_datum.RangeMax - m_datum.RangeMin);
			}
			return (m_datum.RangeMax - m_datum.RangeMin) / m_datum.StepCount;
		}
	}

	public void SetDatum(IUXJKSSliderModalContentDatum _datum)
	{
		m_datum = _datum;
		if (null == m_datum) {
			Debug.LogError("null _datum!");
			return;
		}

		SetMaximizeSpaceUsage(m_datum.MaximizeSpaceUsageXOffset);

		// Filling the slider from the datum is not a change made by the player, so it is not
		// handed back to the datum.
		m_bIsSettingDatum = true;
		m_slider.minValue = m_datum.RangeMin;
		m_slider.maxValue = m_datum.RangeMax;
		m_slider.value = m_datum.BackupValue;
		m_bIsSettingDatum = false;

		RefreshValueText();
	}

	public override void RequestSetOnMoveEvent(bool _bPositive)
	{
		if (null == m_datum) {
			return;
		}

		float a__fValue = m_slider.value + (_bPositive ? StepSize : -StepSize);
		m_slider.value = Mathf.Clamp(a__fValue, m_datum.RangeMin, m_datum.RangeMax);
	}

	void OnSliderValueChanged(float _fValue)
	{
		if (m_bIsSettingDatum || null == m_datum) {
			return;
		}

		if (null != m_datum.SliderOnRawValueChangedAction) {
			m_datum.SliderOnRawValueChangedAction.Invoke(_fValue);
		}
		RefreshValueText();
	}

	void RefreshValueText()
	{
		ValueText.SetTextBasic(string.Format(m_datum.ValueFormat, m_slider.value));
	}

	protected override void OnCreate()
	{
		base.OnCreate();

		m_slider.onValueChanged.AddListener(OnSliderValueChanged);
	}

	protected override void DoDispose()
	{
		if (null != m_slider) {
			m_slider.onValueChanged.RemoveListener(OnSliderValueChanged);
			m_slider = null;
		}
		m_datum = null;
		base.DoDispose();
	}
}
