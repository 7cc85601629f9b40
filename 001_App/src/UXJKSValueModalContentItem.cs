using UnityEngine;

/// <summary>
/// A named modal content item that also shows a value text.
/// </summary>
public class UXJKSValueModalContentItem : UXJKSSelectableModalContentItem
{
	[SerializeField]
	UXFormattedText m_valueText;

	protected UXFormattedText ValueText  {
		get {
			return m_valueText;
		}
	}

	protected override void OnCreate()
	{
		base.OnCreate();

		m_valueText.Create();
	}

	protected override void DoDispose()
	{
		if (null != m_valueText) {
			m_valueText.Dispose();
			m_valueText = null;
		}
		base.DoDispose();
	}
}
