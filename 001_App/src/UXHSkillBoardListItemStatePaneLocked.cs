/*
 * Locked state pane that shows an affection level label. The list item writes the level here
 * through AffectionLevel. The label is created after the base pane and disposed before it.
 */
using UnityEngine;

public sealed class UXHSkillBoardListItemStatePaneLocked : UXHSkillBoardListItemStatePaneBase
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
} //UXHSkillBoardListItemStatePaneLocked
