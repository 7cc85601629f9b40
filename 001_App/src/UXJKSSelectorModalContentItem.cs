using UnityEngine;

/// <summary>
/// Steps through the datum's choices with left and right (or its arrows), wrapping at either end;
/// each step applies the choice through SelectorOnSelectedAction and shows its display text.
/// </summary>
public class UXJKSSelectorModalContentItem : UXJKSArrowShiftableValueModalContentItem
{
	IUXJKSSelectorModalContentDatum m_datum;

	public override bool HasHorizontalAxis  {
		get {
			return true;
		}
	}

	int ChoiceCount  {
		get {
			if (null == m_datum || null == m_datum.SelectorContentList) {
				return 0;
			}
			return m_datum.SelectorContentList.Count;
		}
	}

	/// <summary>
	/// The datum's BackupValueIndex is the position of the current choice in its list; a position
	/// outside the list reads as the first choice.
	/// </summary>
	int CurrentPosition  {
		get {
			int a__nPosition = m_datum.BackupValueIndex;
			if (a__nPosition < 0 || a__nPosition >= ChoiceCount) {
				return 0;
			}
			return a__nPosition;
		}
	}

	public void SetDatum(IUXJKSSelectorModalContentDatum _datum)
	{
		m_datum = _datum;
		if (null == m_datum) {
			Debug.LogError("null _datum!");
			return;
		}

		SetMaximizeSpaceUsage(m_datum.MaximizeSpaceUsageXOffset);

		RefreshValueText(CurrentPosition);
	}

	public override void RequestSetOnMoveEvent(bool _bPositive)
	{
		int a__nCount = ChoiceCount;
		if (0 == a__nCount) {
			return;
		}

		int a__nPosition = (CurrentPosition + (_bPositive ? 1 : -1) + a__nCount) % a__nCount;
		int a__nValue = m_datum.SelectorContentList[a__nPosition];

		if (null != m_datum.SelectorOnSelectedAction) {
			m_datum.SelectorOnSelectedAction.Invoke(a__nValue);
		}
		// A saved datum reads its position back from what the action stored; any other keeps the
		// position here.
		if (a__nPosition != m_datum.BackupValueIndex) {
			m_datum.BackupValueIndex = a__nPosition;
		}

		RefreshValueText(a__nPosition);
	}

	void RefreshValueText(int _nPosition)
	{
		if (0 == ChoiceCount || null == m_datum.SelectorDisplayFunc) {
			return;
		}
		ValueText.SetTextBasic(m_datum.SelectorDisplayFunc.Invoke(m_datum.SelectorContentList[_nPosition]));
	}

	protected override void DoDispose()
	{
		m_datum = null;
		base.DoDispose();
	}
}
