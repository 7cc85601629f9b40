using UnityEngine;
using TMPro;

/// <summary>
/// A list row with a name text and an optional badge; its ListPanel is the master panel when that
/// panel is a UXJKS common list panel.
/// </summary>
public class UXJKSCommonListItem : UXListItem
{
	[SerializeField]
	TextMeshProUGUI m_nameText;

	[SerializeField]
	GameObject m_badgeParent;

	protected IUXJKSCommonListPanel ListPanel  {
		get {
			return MasterPanel as IUXJKSCommonListPanel;
		}
	}

	public TextMeshProUGUI NameText  {
		get {
			return m_nameText;
		}
	}

	/// <summary>
	/// A row without a badge object reads as having no badge and ignores writes.
	/// </summary>
	public bool IsBadgeActive  {
		get {
			return (null != m_badgeParent) && m_badgeParent.activeSelf;
		} set {
			if (null == m_badgeParent) {
				return;
			}
			m_badgeParent.SetActive(value);
		}
	}

	public void SetNameText(string _sName)
	{
		if (null == m_nameText) {
			return;
		}
		m_nameText.text = _sName;
	}

	/// <summary>
	/// Further SetNameText calls write to the given text, such as the name text of the mode
	/// content just made active.
	/// </summary>
	protected void ReplaceNameText(TextMeshProUGUI _nameText)
	{
		if (null == _nameText) {
			Debug.LogError("null _nameText!");
			return;
		}
		m_nameText = _nameText;
	}

	protected override void DoDispose()
	{
		m_nameText = null;
		m_badgeParent = null;
		base.DoDispose();
	}
}
