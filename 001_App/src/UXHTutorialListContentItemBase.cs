/*
 * Base for tutorial list entries. It supplies the serialized name text and, when the platform's
 * legibility option is on, constrains its font size to the enhanced-legibility minimum at
 * creation.
 */
using App.Core;
using TMPro;
using UnityEngine;

public abstract class UXHTutorialListContentItemBase : UXJKSCommonModalContentItemBase
{
  [SerializeField]
  private TextMeshProUGUI m_nameText;

  public override TextMeshProUGUI NameText
  {
    get { return m_nameText; }
  }

  protected override void OnCreate()
  {
    base.OnCreate();

    if (PlatformSpecificGF.Instance.GenericManager.EnhanceTextLegibility)
      m_nameText.ConstrainFontSizeToEnhancedLegibilityMinimum();
  }

  protected override void DoDispose()
  {
    m_nameText = null;

    base.DoDispose();
  }
}
