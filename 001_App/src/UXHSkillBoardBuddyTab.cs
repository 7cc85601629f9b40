/*
 * Skill board tab that adds an affection level label to the badged animator tab. Setting
 * AffectionLevel forwards the value to that label, which is created after the base tab and
 * disposed before it.
 */
using UnityEngine;

public sealed class UXHSkillBoardBuddyTab : UXBadgedAnimatorTab
{
    [SerializeField] private UXAffectionLevelText m_affectionLevelText;

    public int AffectionLevel
    {
        set { m_affectionLevelText.AffectionLevel = value; }
    } //~AffectionLevel

    protected override void OnCreate()
    {
        base.OnCreate();

        m_affectionLevelText.Create();
    }

    protected override void DoDispose()
    {
        if (null != m_affectionLevelText)
        {
            m_affectionLevelText.Dispose();
            m_affectionLevelText = null;
        }

        base.DoDispose();
    }
} //~class UXHSkillBoardBuddyTab
