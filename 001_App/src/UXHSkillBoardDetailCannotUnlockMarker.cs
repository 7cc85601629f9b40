/*
 * Marker section for a skill that cannot be unlocked yet; it shows how many conditions are met out
 * of the total through a localized format string.
 */
using UnityEngine;

using Rensaren.GameFrame;

using App;

public class UXHSkillBoardDetailCannotUnlockMarker : UXHSkillBoardDetailSectionBase {

    #region Elements

    [SerializeField] UXFormattedText m_progressText;

    #endregion Elements

    #region Methods

    /// <summary>
    /// The counts come from the in-progress subsection; for example, 1 met of 3 passes 1 and 3 into
    /// the SkillBoard_UnlockProgress format.
    /// </summary>
    public void RefreshProgressText(int _nConditionsMetCount, int _nTotalConditionsCount) {
        m_progressText.SetTextFormatted(DataTableText.ID.SkillBoard_UnlockProgress.GetLocalizedText(), _nConditionsMetCount, _nTotalConditionsCount);
    }

    #endregion Methods

    #region UXPanel

    protected override void OnCreate() {
        base.OnCreate();

        // The text element must exist before RefreshProgressText is called.
        m_progressText.Create();
    }

    protected override void DoDispose() {
        if (null != m_progressText) { m_progressText.Dispose(); m_progressText = null; }

        base.DoDispose();
    }

    #endregion UXPanel

}
