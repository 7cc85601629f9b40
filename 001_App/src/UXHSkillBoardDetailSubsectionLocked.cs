/*
 * Subsection for a locked skill; Refresh shows the skill's affection level as a plain integer, and
 * the level text is created and disposed alongside the section.
 */
using UnityEngine;

using Rensaren.GameFrame;

using App;
using App.Core;

public sealed class UXHSkillBoardDetailSubsectionLocked : UXHSkillBoardDetailSubsectionBase {

    #region UXHSkillBoardDetailSubsectionBase

    public override void Refresh(ref DataTableSkill.DataPack _skillDatum) {
        // Writes the affection level from the skill datum as an unformatted number.
        m_affectionLevelText.SetTextUnformattedInt(_skillDatum.affectionLevel);
    }

    #region UXPanel

    protected override void OnCreate() {
        base.OnCreate();

        // Created after the base creates the title, so it is ready before Refresh.
        m_affectionLevelText.Create();
    }

    protected override void DoDispose() {
        if (null != m_affectionLevelText) { m_affectionLevelText.Dispose(); m_affectionLevelText = null; }

        base.DoDispose();
    }

    #endregion UXPanel

    #endregion UXHSkillBoardDetailSubsectionBase

    #region Elements

    /// <summary>
    /// Level text created in OnCreate and released in DoDispose.
    /// </summary>
    [SerializeField] UXFormattedText m_affectionLevelText;

    #endregion Elements

}
