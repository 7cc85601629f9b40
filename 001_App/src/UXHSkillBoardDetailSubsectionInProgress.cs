using UnityEngine;

using App;
using App.Core;

using Rensaren.GameFrame;

/// <summary>
/// Subsection for a skill still in progress that lists one row per condition slot and shows either
/// the can-unlock or cannot-unlock marker. Refresh updates every row, counts the existing and
/// fulfilled conditions, and from those counts chooses a marker and fills the progress text.
/// OnCreate gives each row its slot index and creates both markers with the same master.
/// </summary>
public sealed class UXHSkillBoardDetailSubsectionInProgress : UXHSkillBoardDetailSubsectionBase {

    public bool AreAllConditionsFulfilled {
        get {
            // Empty slots report fulfilled, so only existing conditions can return false here.
            for (int i = 0; i < Constants.AffectionSkillMaxConditionCount; i++) {
                if (!m_conditionElementArray[i].IsConditionFulfilled) {
                    return false;
                }
            }

            return true;
        }
    }

    #region Conditions

    /// <summary>
    /// Loops run up to AffectionSkillMaxConditionCount, so the serialized array must hold at least
    /// that many elements.
    /// </summary>
    [SerializeField] UXHSkillBoardDetailInProgressConditionElement[]    m_conditionElementArray = new UXHSkillBoardDetailInProgressConditionElement[Constants.AffectionSkillMaxConditionCount];

    #endregion Conditions

    [SerializeField] UXHSkillBoardDetailCanUnlockMarker                 m_canUnlockMarker;

    [SerializeField] UXHSkillBoardDetailCannotUnlockMarker              m_cannotUnlockMarker;

    #region UXHSkillBoardDetailSubsectionBase

    public override void Refresh(ref DataTableSkill.DataPack _skillDatum) {
        int nMetCount      = 0;
        int nConditionCount = 0;

        for (int i = 0; i < Constants.AffectionSkillMaxConditionCount; i++) {
            UXHSkillBoardDetailInProgressConditionElement conditionElement = m_conditionElementArray[i];

            // Each row is refreshed first, so its existence and checkmark reflect this skill
            // before they are counted.
            conditionElement.Refresh(ref _skillDatum);

            if (conditionElement.DoesConditionExist) {
                ++nConditionCount;

                if (conditionElement.IsConditionFulfilled) {
                    ++nMetCount;
                }
            }
        }

        // Unlockable when every existing condition is met; for example, 2 of 3 is not, and a skill
        // with no conditions gives 0 >= 0, which is.
        bool bCanUnlock = (nMetCount >= nConditionCount);

        // Exactly one marker is active at a time.
        m_canUnlockMarker.IsActive   =  bCanUnlock;
        m_cannotUnlockMarker.IsActive = !bCanUnlock;

        if (!bCanUnlock) {
            // Progress text is written only when the cannot-unlock marker is shown.
            m_cannotUnlockMarker.RefreshProgressText(nMetCount, nConditionCount);
        }
    }

    protected override void OnCreate() {
        base.OnCreate();

        for (int i = 0; i < Constants.AffectionSkillMaxConditionCount; i++) {
            // Slot i tells each row which condition of the skill it reads.
            m_conditionElementArray[i].Create(Master, i);
        }

        m_canUnlockMarker.Create(Master);
        m_cannotUnlockMarker.Create(Master);
    }

    protected override void DoDispose() {
        if (null != m_canUnlockMarker  ) { m_canUnlockMarker  .Dispose(); m_canUnlockMarker   = null; }
        if (null != m_cannotUnlockMarker) { m_cannotUnlockMarker.Dispose(); m_cannotUnlockMarker = null; }

        // Each row is disposed and cleared, then the array is dropped.
        if (m_conditionElementArray != null) {
            for (int i = 0; i < m_conditionElementArray.Length; i++) {
                if (null != m_conditionElementArray[i]) {
                    m_conditionElementArray[i].Dispose(); m_conditionElementArray[i] = null;
                }
            }

            m_conditionElementArray = null;
        }

        base.DoDispose();
    }

    #endregion UXHSkillBoardDetailSubsectionBase

}
