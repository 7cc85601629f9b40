/*
 * Abstract state pane that owns a data table text label. The label is created after the base pane
 * and disposed before it.
 */
using UnityEngine;

public abstract class UXHSkillBoardListItemStatePaneDataTableText : UXHSkillBoardListItemStatePaneBase
{
    [SerializeField] private UXDataTableText m_dataTableText;

    protected override void OnCreate()
    {
        base.OnCreate();

        m_dataTableText.Create();
    }

    protected override void DoDispose() 
    {
        if (null != m_dataTableText)
        {
            m_dataTableText.Dispose();
            m_dataTableText = null;
        }

        base.DoDispose();
    }
}
