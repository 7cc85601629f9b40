using UnityEngine;
using TMPro;

/// <summary>
/// A named modal content item that also shows a value text.
/// </summary>
public class UXJKSValueModalContentItem : UXJKSSelectableModalContentItem
{
	[SerializeField]
	TextMeshProUGUI m_valueText;

	protected TextMeshProUGUI ValueText  {
		get {
			return m_valueText;
		}
	}

	protected override void DoDispose()
	{
		m_valueText = null;
		base.DoDispose();
	}
}
