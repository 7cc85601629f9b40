/*
 * Marker section for a skill whose conditions are all met; it only creates and disposes its help
 * cell alongside its own lifecycle.
 */
using UnityEngine;

using Rensaren.GameFrame;

using App;

public class UXHSkillBoardDetailCanUnlockMarker    : UXHSkillBoardDetailSectionBase {
    #region Elements

    [SerializeField] UXHelpCellController     m_helpCell;

    #endregion Elements

    #region UXHSkillBoardDetailSectionBase

    #region UXPanel

    protected override void OnCreate() {
        base.OnCreate();

        // The help cell is created right after the section itself is created.
        m_helpCell.Create();
    }

    protected override void DoDispose() {
        // Disposed before the base so the child goes first.
        if (null != m_helpCell) { m_helpCell.Dispose(); m_helpCell = null; }

        base.DoDispose();
    }

    #endregion UXPanel

    #endregion UXHSkillBoardDetailSectionBase

}
