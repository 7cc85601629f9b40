/*
 * A content item with a name label. On creation it records the label's starting local X and, with
 * enhanced legibility on, constrains the label's font size and colour. SetMaximizeSpaceUsage lets
 * subclasses shift the label by an offset from that recorded X. The shift applies only with
 * enhanced legibility on and English active; otherwise the label is left where it is.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UXJKSNamedModalContentItem : UXJKSCommonModalContentItemBase
{
	[SerializeField]
	TextMeshProUGUI m_nameText;


	Transform m_nameTextTransform;
	float m_fNameTextInitialLocalPosX;

	public override TextMeshProUGUI NameText  {
		get {
			return m_nameText;
		}
	}


	protected void SetMaximizeSpaceUsage(float _fMaximizeSpaceUsageXOffset)
	{
		if (!App.Core.PlatformSpecificGF.Instance.GenericManager.EnhanceTextLegibility) {
			return;
		}
		if (AppConsts.Options.Language.English != App.Core.GameManager.Instance.ActiveLanguage) {
			return;
		}

		// The offset is added to the X recorded at creation, not the current X, so repeated calls
		// do not add up; for example, 10 and offset 5 give 15 every time.
		float a__fLocalXPos = m_fNameTextInitialLocalPosX + _fMaximizeSpaceUsageXOffset;
		m_nameText.transform.SetLocalPositionX(a__fLocalXPos);
	}


	protected override void OnCreate()
	{
		base.OnCreate();

		m_nameTextTransform = m_nameText.transform;
		m_fNameTextInitialLocalPosX = m_nameTextTransform.localPosition.x;

		// Enhanced Legibility
		if (App.Core.PlatformSpecificGF.Instance.GenericManager.EnhanceTextLegibility) {
			m_nameText.ConstrainFontSizeToEnhancedLegibilityMinimum();
			m_nameText.ConstrainToEnhancedLegibilityLightColor();
		}
	}
	protected override void DoDispose()
	{
		m_nameTextTransform = null;
		m_nameText = null;
		base.DoDispose();
	}
}
