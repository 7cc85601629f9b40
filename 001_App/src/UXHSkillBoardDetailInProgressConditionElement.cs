/*
 * One condition row of a skill on the skill board, bound to a fixed condition slot. Create assigns
 * the slot index before base creation, and OnCreate caches the data tables. Refresh reads that
 * slot from the skill datum, hides the row when the slot holds NONE, and otherwise fills the
 * explanation from the condition's text plus context names, and the progress from save data. The
 * checkmark stores whether progress reached the target, and the in-progress subsection reads it
 * back through IsConditionFulfilled.
 */
using App;
using App.Core;

using Rensaren.GameFrame;

using UnityEngine;

public sealed class UXHSkillBoardDetailInProgressConditionElement : UXHSkillBoardDetailSectionBase {

    /// <summary>
    /// Tables cached in OnCreate and released in DoDispose.
    /// </summary>
    private DataTableAffectionSkillCondition    m_affectionSkillConditionTable;
    private DataTableMission                    m_missionTable;
    private DataTableWeapon                     m_weaponTable;
    private DataTableSkill                      m_skillTable;

    /// <summary>
    /// Slot index given by Create; stays -1 until Create runs.
    /// </summary>
    private int Index {
        get {
            return m_nIndex;
        }
    }

    [SerializeField] UXFormattedText m_explanationText;

    [SerializeField] GameObject m_checkmarkGO;

    private bool IsCheckmarkActive {
        get {
            return m_checkmarkGO.activeSelf;
        }

        set {
            m_checkmarkGO.SetActive(value);
        }
    }

    [SerializeField] UXFormattedText m_progressText;

    public void Refresh(ref DataTableSkill.DataPack _skillDatum) {
        DataTableAffectionSkillCondition.ID eConditionID = _skillDatum.GetAffectionSkillCondition(Index);

        // IsActive doubles as the existence flag read by DoesConditionExist.
        IsActive = (DataTableAffectionSkillCondition.ID.NONE != eConditionID);

        if (!IsActive) {
            return;
        }

        DataTableText.ID eConditionExplanationTextID = EnumUtils.IntCast<DataTableText.ID>(m_affectionSkillConditionTable.Data(eConditionID).textID);
        int              nConditionContextID         = _skillDatum.GetAffectionSkillConditionContextID(Index);
        int              nConditionValue             = _skillDatum.GetAffectionSkillConditionValue(Index);

        int              nProgressValue              = 0;
        // A zero condition value is treated as a target of 1, so yes/no conditions show 0/1 or
        // 1/1; other values are used as given.
        int              nTargetValue                = (0 == nConditionValue) ? 1 : nConditionValue;

        string           strLocalizedExplanationText = eConditionExplanationTextID.GetLocalizedText();

        switch (eConditionID) {
        // Progress is the current affection level with the buddy from the context ID; for example,
        // level 3 against value 5 shows 3/5 with no checkmark.
        case DataTableAffectionSkillCondition.ID.ReachAffectionLevel:       {
            DataTableBuddy.ID   eBuddyID  = EnumUtils.IntCast<DataTableBuddy.ID>(nConditionContextID);

            nProgressValue                = CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic.GetAffectionLevel(Master.ChapterHomeMaster.BuddyIDToType(eBuddyID));

            m_explanationText.SetTextFormatted(strLocalizedExplanationText, eBuddyID.GetNameTextID().GetLocalizedText(), nConditionValue);

            break;
        }

        case DataTableAffectionSkillCondition.ID.ClearMission:              {
            DataTableMission.ID eMissionID   = EnumUtils.IntCast<DataTableMission.ID>(nConditionContextID);

            DataTableText.ID eMissionNameID  = EnumUtils.IntCast<DataTableText.ID>(m_missionTable.Data(eMissionID).missionName);

            // Binary progress: 1 once the mission is cleared on the initial difficulty, otherwise
            // 0.
            nProgressValue                   = CartridgeBase<SaveDataOrganizer>.Instance.saveData.missionProgress.IsMissionClearedOnInitialDifficulty(eMissionID) ? 1 : 0;

            m_explanationText.SetTextFormatted(strLocalizedExplanationText, eMissionNameID.GetLocalizedText(), nConditionValue);

            break;
        }

        case DataTableAffectionSkillCondition.ID.UnlockAffectionSkill:      {
            DataTableSkill.ID eSkillID  = EnumUtils.IntCast<DataTableSkill.ID>(nConditionContextID);

            DataTableText.ID  eNameID   = EnumUtils.IntCast<DataTableText.ID>(m_skillTable.Data(eSkillID).nameTextID);

            // Binary progress: 1 once the skill named by the context ID is open.
            nProgressValue              = CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic.IsSkillOpen(eSkillID) ? 1 : 0;

            // The explanation takes only the skill name; no value argument is passed here.
            m_explanationText.SetTextFormatted(strLocalizedExplanationText, eNameID.GetLocalizedText());

            break;
        }

        // An unsupported condition logs an error and leaves progress at 0.
        default:                                        Debug.LogError($"Unsupported DataTableAffectionSkillCondition.ID: {eConditionID}");     break;
        }

        // The checkmark stores the fulfilled result that IsConditionFulfilled returns later.
        IsCheckmarkActive = (nProgressValue >= nTargetValue);

        m_progressText.SetTextFormatted(DataTableText.ID.SkillBoard_InProgressState.GetLocalizedText(), nProgressValue, nTargetValue);
    }

    public bool DoesConditionExist {
        get {
            return IsActive;
        }
    }

    /// <summary>
    /// An empty slot counts as fulfilled, so AreAllConditionsFulfilled is not blocked by unused
    /// slots.
    /// </summary>
    public bool IsConditionFulfilled {
        get {
            if (!IsActive) {
                return true;
            }

            return IsCheckmarkActive;
        }
    }

    /// <summary>
    /// The index is set before base.Create so it is already valid during creation.
    /// </summary>
    public void Create(UXHSkillBoardListPanel _master, int _nIdx) {
        m_nIndex = _nIdx;

        base.Create(_master);
    }

    protected override void OnCreate() {
        base.OnCreate();

        // Tables are fetched from the DataTable cartridge once per creation.
        DataTable dataTableCartridge = CartridgeBase<DataTable>.Instance;

        m_affectionSkillConditionTable = dataTableCartridge.GetTable<DataTableAffectionSkillCondition>();
        m_missionTable                 = dataTableCartridge.GetTable<DataTableMission>();
        m_weaponTable                  = dataTableCartridge.GetTable<DataTableWeapon>();
        m_skillTable                   = dataTableCartridge.GetTable<DataTableSkill>();

        m_explanationText.Create();
        m_progressText   .Create();
    }

    protected override void DoDispose() {
        if (null != m_progressText  ) { m_progressText  .Dispose();  m_progressText   = null; }
        if (null != m_explanationText) { m_explanationText.Dispose(); m_explanationText = null; }

        m_checkmarkGO = null;

        m_affectionSkillConditionTable = null;
        m_missionTable                 = null;
        m_weaponTable                  = null;
        m_skillTable                   = null;

        base.DoDispose();
    }

    /// <summary>
    /// Stays -1 until Create assigns the slot.
    /// </summary>
    private int m_nIndex = -1;

}
