/*
 * Base for skill board subsections that carry a title text. Subclasses implement Refresh from a
 * skill datum and chain to the OnCreate and DoDispose here, which manage the title.
 */
#define MALICE

using UnityEngine;

using App;
using App.Core;

using Rensaren.GameFrame;

public abstract class UXHSkillBoardDetailSubsectionBase : UXHSkillBoardDetailSectionBase {

    #region UXHSkillBoardDetailSubsectionBase

    /// <summary>
    /// Each subsection fills itself from the skill datum; the datum is passed by reference.
    /// </summary>
    public abstract void Refresh(ref DataTableSkill.DataPack _skillDatum);

    #endregion UXHSkillBoardDetailSubsectionBase

    #region Elements

    [SerializeField] UXDataTableText m_titleText;

    #endregion Elements

    #region UXPanel

    protected override void OnCreate() {
        base.OnCreate();

        // The title is created after the base section, and subclasses create their own elements
        // after calling this.
        m_titleText.Create();
    }

    protected override void DoDispose() {
        if (null != m_titleText) { m_titleText.Dispose(); m_titleText = null; }

        base.DoDispose();
    }

    #endregion UXPanel
        
}
