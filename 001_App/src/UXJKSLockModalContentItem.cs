/*
 * Shows a lock state as text. SetDatum stores the datum, applies its name-text offset, binds the
 * datum's refresh event to OnRefreshText and draws once. Each refresh passes IsLocked to the
 * datum's DisplayTextFunc and writes the result to ValueText.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public sealed class UXJKSLockModalContentItem : UXJKSValueModalContentItem
{
	IUXJKSLockModalContentDatum m_datum;



	public void SetDatum(IUXJKSLockModalContentDatum _datum)
	{
		m_datum = _datum;

		SetMaximizeSpaceUsage(_datum.MaximizeSpaceUsageXOffset);

		// RemoveAllListeners leaves a single listener however often SetDatum is called, and it
		// also drops listeners added elsewhere.
		m_datum.RefreshTextEvent.RemoveAllListeners();
		m_datum.RefreshTextEvent.AddListener(OnRefreshText);
		OnRefreshText();
	}

	public override bool IsConfirmable  {
		get {
			return true;
		}
	}

	void OnRefreshText()
	{
		ValueText.SetTextBasic(m_datum.DisplayTextFunc.Invoke(m_datum.IsLocked));
	}

	protected override void DoDispose()
	{
		// The datum's own dispose may have dropped its event already.
		if (m_datum != null && m_datum.RefreshTextEvent != null)
			m_datum.RefreshTextEvent.RemoveListener(OnRefreshText);
		m_datum = null;
		base.DoDispose();
	}
}
