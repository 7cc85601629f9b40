/*
 * Parameter row with an optional second text box, which skill rows use for the skill name while
 * the weapon explanation goes to the primary box. A null field leaves SecondaryValueText null, and
 * creation and disposal then skip it.
 */
using UnityEngine;
using Rensaren.GameFrame;

public class UXHEquipmentDetailSkillParameterSection : UXHEquipmentDetailParameterSectionBase
{
    [SerializeField] private UXFormattedText m_secondaryValueText;

    protected override UXFormattedText SecondaryValueText { get { return m_secondaryValueText; } }

    protected override void OnCreate()
    {
        base.OnCreate();
        if (null != m_secondaryValueText)
        {
            m_secondaryValueText.Create();
        }
    }

    protected override void DoDispose()
    {
        if (null != m_secondaryValueText)
        {
            m_secondaryValueText.Dispose();
            m_secondaryValueText = null;
        }
        base.DoDispose();
    }
}
