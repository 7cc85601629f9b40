/*
 * Builds the camp top menu of the chapter home: six buttons each lead to a sub panel, cancel goes
 * back a chapter, and the triangle input plays a random camp voice line. A button press stores an
 * endpoint action. For sub panels it also asks the chapter home for a deferred panel change before
 * closing. When the close finishes, the stored action is carried out. OnCreate builds the badge
 * array, the voice list, the one-time unlock dialogs and the tutorial pop-up queue. Every show
 * refreshes the badges, and the pop-up sequence is checked once the show animation ends.
 */
using App.Core;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace App
{
    public sealed class UXHCampTopPanel : UXMutableButtonGroupPanel
    {
        /// <summary>
        /// Indices into the button array; each entry must match the serialized button order, and
        /// Count is the value ExpectedButtonCount reports.
        /// </summary>
        public static class MainButtonIndex
        {
            public const int Mission = 0;
            public const int Equipment = 1;
            public const int SkillBoard = 2;
            public const int Album = 3;
            public const int Tutorial = 4;
            public const int Options = 5;

            public const int Count = 6;
            public const int Undefined = -1;
        }

        /// <summary>
        /// Action stored by CloseAndQueueEndpointAction and carried out in OnCloseCompleted;
        /// Nothing is the default value, and a close that completes with it only logs an error.
        /// </summary>
        public enum eEndpointAction
        {
            Nothing = 0,
            RegressChapter,
            MissionSelect,
            EquipmentTop,
            SkillBoard,
            Album,
            Tutorial,
            Options
        }

        private const ChapterHomeCharacterController.CharacterLayoutMode c_eCharacterLayoutMode = ChapterHomeCharacterController.CharacterLayoutMode.Camp;

        /// <summary>
        /// The same buttons as m_mutableButtonArray seen as badged buttons, filled index by index
        /// in OnCreate, so MainButtonIndex values address both arrays.
        /// </summary>
        private UXJKSBadgedAnimButton[] m_badgedButtonArray;

        [SerializeField]
        private UXLocalizedAddressableSpriteImage m_titleImage;

        /// <summary>
        /// Voice statement IDs of the active camp characters, filtered to camp-talk-selectable
        /// entries; built once in OnCreate and read by the triangle input.
        /// </summary>
        private List<DataTableVoicedStatement.ID> m_campTalkVoicedStatementIDList;

        /// <summary>
        /// Created at the end of OnCreate and null before that, which IsInPopUpSequence tolerates
        /// but OnEndAnim does not.
        /// </summary>
        private UXMenuPanelPopUpSequenceManager m_popUpSequenceManager;

        /// <summary>
        /// Explicit cast of the master panel, so this panel must be hosted by a ChapterHome or
        /// every access throws.
        /// </summary>
        private ChapterHome ChapterHomeMaster => (ChapterHome)MasterPanel;

        public static ChapterHomeCharacterController.CharacterLayoutMode CharacterLayoutMode => c_eCharacterLayoutMode;

        protected override int ExpectedButtonCount => MainButtonIndex.Count;

        /// <summary>
        /// Attaches one endpoint value to each of the six buttons. Every submit listener only
        /// queues its action; the actual panel switch waits until the close has completed. The
        /// button array must already hold at least Count entries.
        /// </summary>
        protected override void CreateTopStructure()
        {
            UXMutableValue mutableMission = new UXMutableValue(UXMutableValue.eContentType.Endpoint);
            mutableMission.onSubmit.AddListener(() =>
            {
                CloseAndQueueEndpointAction(eEndpointAction.MissionSelect);
            });
            m_mutableButtonArray[MainButtonIndex.Mission].MutableValue = mutableMission;

            UXMutableValue mutableEquipment = new UXMutableValue(UXMutableValue.eContentType.Endpoint);
            mutableEquipment.onSubmit.AddListener(() =>
            {
                CloseAndQueueEndpointAction(eEndpointAction.EquipmentTop);
            });
            m_mutableButtonArray[MainButtonIndex.Equipment].MutableValue = mutableEquipment;

            UXMutableValue mutableSkillBoard = new UXMutableValue(UXMutableValue.eContentType.Endpoint);
            mutableSkillBoard.onSubmit.AddListener(() =>
            {
                CloseAndQueueEndpointAction(eEndpointAction.SkillBoard);
            });
            m_mutableButtonArray[MainButtonIndex.SkillBoard].MutableValue = mutableSkillBoard;

            UXMutableValue mutableAlbum = new UXMutableValue(UXMutableValue.eContentType.Endpoint);
            mutableAlbum.onSubmit.AddListener(() =>
            {
                CloseAndQueueEndpointAction(eEndpointAction.Album);
            });
            m_mutableButtonArray[MainButtonIndex.Album].MutableValue = mutableAlbum;

            UXMutableValue mutableTutorial = new UXMutableValue(UXMutableValue.eContentType.Endpoint);
            mutableTutorial.onSubmit.AddListener(() =>
            {
                CloseAndQueueEndpointAction(eEndpointAction.Tutorial);
            });
            m_mutableButtonArray[MainButtonIndex.Tutorial].MutableValue = mutableTutorial;

            UXMutableValue mutableOptions = new UXMutableValue(UXMutableValue.eContentType.Endpoint);
            mutableOptions.onSubmit.AddListener(() =>
            {
                CloseAndQueueEndpointAction(eEndpointAction.Options);
            });
            m_mutableButtonArray[MainButtonIndex.Options].MutableValue = mutableOptions;
        }

        private IUXMutableValue CreateUnimplementedDummyIMutable()
        {
            UXMutableValue mutableDummy = new UXMutableValue(UXMutableValue.eContentType.Endpoint);
            mutableDummy.onSubmit.AddListener(OnUnimplementedDummy);

            return mutableDummy;
        }

        /// <summary>
        /// Chooses the initial focus from the panel the chapter home showed last, so returning from
        /// a sub panel lands on the button that opened it. For example, PreviousPanel SkillBoard
        /// gives index 2. Mission select and any panel not listed fall back to the Mission button.
        /// </summary>
        public override Selectable FirstSelectable
        {
            get {
                int iTargetIndex;
                switch (ChapterHomeMaster.PreviousPanel) {
                    case ChapterHome.SubPanel.EquipmentTop:
                        iTargetIndex = MainButtonIndex.Equipment;
                        break;
                    case ChapterHome.SubPanel.SkillBoard:
                        iTargetIndex = MainButtonIndex.SkillBoard;
                        break;
                    case ChapterHome.SubPanel.Album:
                        iTargetIndex = MainButtonIndex.Album;
                        break;
                    case ChapterHome.SubPanel.Tutorial:
                        iTargetIndex = MainButtonIndex.Tutorial;
                        break;
                    case ChapterHome.SubPanel.OptionsTop:
                        iTargetIndex = MainButtonIndex.Options;
                        break;
                    default:
                        iTargetIndex = MainButtonIndex.Mission;
                        break;
                }
                return m_mutableButtonArray[iTargetIndex];
            }
        }

        /// <summary>
        /// True as soon as one battle character type, checked from 0 up to BattleCharacterCount
        /// minus one, has an affordable strengthen for its equipped weapon. False when the
        /// equipment panel is absent or no character qualifies.
        /// </summary>
        private bool DoesAnyBattleCharacterHaveAffordableStrengthenForEquippedWeapon
        {
            get {
                UXHEquipmentTopPanel operatingPanel = ChapterHomeMaster?.EquipmentTopPanel;
                if (null != operatingPanel) {
                    for (int iType = 0; Constants.BattleCharacterCount > iType; ++iType) {
                        if (operatingPanel.DoesBattleCharacterHaveAffordableStrengthenForEquippedWeapon((BattleCharacterType)iType)) {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Recomputes two badges. When the skill board list panel is absent, that badge keeps its
        /// previous state, while the equipment badge is always rewritten. The other buttons keep
        /// the false set in OnCreate.
        /// </summary>
        private void RefreshButtonBadgeState()
        {
            UXHSkillBoardListPanel operatingPanel = ChapterHomeMaster?.SkillBoardListPanel;
            if (null != operatingPanel) {
                m_badgedButtonArray[MainButtonIndex.SkillBoard].IsBadgeActive = operatingPanel.DoesAnyBuddyHaveChangedMarkActive;
            }
            m_badgedButtonArray[MainButtonIndex.Equipment].IsBadgeActive = DoesAnyBattleCharacterHaveAffordableStrengthenForEquippedWeapon;
        }

        /// <summary>
        /// Set before Close and read in OnCloseCompleted; it is never reset, so the last queued
        /// value remains.
        /// </summary>
        private eEndpointAction QueuedAction { get; set; }

        /// <summary>
        /// False while the pop-up manager has not been created yet.
        /// </summary>
        public bool IsInPopUpSequence => m_popUpSequenceManager?.IsInPopUpSequence == true;

        /// <summary>
        /// Cancel is blocked when the base class blocks it or when the chapter home reports it
        /// cannot regress a chapter, so RegressChapter is only queued when regression is allowed.
        /// </summary>
        protected override bool BlockOnCancelAdditional
        {
            get {
                if (base.BlockOnCancelAdditional) {
                    return true;
                }
                return !ChapterHomeMaster.CanRegressChapter;
            }
        }

        protected override Action OnCancelInputAction => OnCancelInput;

        /// <summary>
        /// RegressChapter registers no deferred panel change; OnCloseCompleted calls
        /// RequestRegressChapter directly.
        /// </summary>
        private void OnCancelInput()
        {
            CloseAndQueueEndpointAction(eEndpointAction.RegressChapter);
        }

        protected override Action OnTriangleInputAction => OnTriangleInput;

        /// <summary>
        /// Picks a random line from the camp-talk list built in OnCreate.
        /// </summary>
        private void OnTriangleInput()
        {
            ChapterHomeMaster.RequestRandomVoicedStatement(m_campTalkVoicedStatementIDList, false, true);
        }

        /// <summary>
        /// Runs on every show, so the badges reflect the current state of the equipment and skill
        /// board panels each time this menu reappears. The layout passed is the same Camp value
        /// that CharacterLayoutMode exposes.
        /// </summary>
        protected override void DoOnShowStart()
        {
            base.DoOnShowStart();

            ChapterHomeMaster.RequestChangeCharacterLayoutMode(ChapterHomeCharacterController.CharacterLayoutMode.Camp);

            RefreshButtonBadgeState();
        }

        /// <summary>
        /// The pop-up sequence is checked only after the show animation ends. The manager from
        /// OnCreate must exist by this point.
        /// </summary>
        protected override void OnEndAnim()
        {
            base.OnEndAnim();

            m_popUpSequenceManager.CheckStartPopUpSequence();
        }

        /// <summary>
        /// Sub-panel actions register their target with RequestChangeActivePanelDeferred before
        /// Close, and OnCloseCompleted later runs it with RequestExecuteDeferredChangePanel; these
        /// two steps must stay paired. EquipmentTop also clears the backed-up focal character ID
        /// first. RegressChapter and Nothing register no change here.
        /// </summary>
        private void CloseAndQueueEndpointAction(eEndpointAction _eQueuedAction)
        {
            QueuedAction = _eQueuedAction;

            switch (QueuedAction) {
                case eEndpointAction.MissionSelect:
                    ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.MissionSelect);
                    break;
                case eEndpointAction.EquipmentTop:
                    ChapterHomeMaster.ClearBackupFocalCharacterID();
                    ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.EquipmentTop);
                    break;
                case eEndpointAction.SkillBoard:
                    ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.SkillBoard);
                    break;
                case eEndpointAction.Album:
                    ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.Album);
                    break;
                case eEndpointAction.Tutorial:
                    ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.Tutorial);
                    break;
                case eEndpointAction.Options:
                    ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.OptionsTop);
                    break;
            }

            Close();
        }

        /// <summary>
        /// Completes the action queued before Close: regression is requested directly, and any
        /// sub-panel action runs the change registered earlier. Nothing or any other value only
        /// logs an error.
        /// </summary>
        protected override void OnCloseCompleted()
        {
            base.OnCloseCompleted();

            switch (QueuedAction) {
                case eEndpointAction.RegressChapter:
                    ChapterHomeMaster.RequestRegressChapter();
                    break;
                case eEndpointAction.MissionSelect:
                case eEndpointAction.EquipmentTop:
                case eEndpointAction.SkillBoard:
                case eEndpointAction.Album:
                case eEndpointAction.Tutorial:
                case eEndpointAction.Options:
                    ChapterHomeMaster.RequestExecuteDeferredChangePanel();
                    break;
                default:
                    Debug.LogError($"Close completed with unsupported QueuedAction: {QueuedAction}!");
                    break;
            }
        }

        /// <summary>
        /// Each mutable button must be a UXJKSBadgedAnimButton, since a failed as-cast stores null
        /// and setting IsBadgeActive on it would throw.
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();

            m_badgedButtonArray = new UXJKSBadgedAnimButton[m_mutableButtonArray.Length];
            for (int iButton = 0; m_badgedButtonArray.Length > iButton; ++iButton) {
                m_badgedButtonArray[iButton] = m_mutableButtonArray[iButton] as UXJKSBadgedAnimButton;
                m_badgedButtonArray[iButton].IsBadgeActive = false;
            }

            m_titleImage.Create();

            DataTable dataTableRepository = DataTable.Instance;

            // Only statements flagged as camp-talk selectable go into the list used by the
            // triangle input.
            m_campTalkVoicedStatementIDList = ChapterHomeMaster.CreateActiveCampCharactersStatementList((DataTableVoicedStatement.DataPack statementDatum) => {
                return statementDatum.isCampTalkSelectable;
            });

            // Unlock dialog titles; a capacity of 5 fits the four normal-clear titles plus the one
            // hard-clear title.
            List<DataTableText.ID> defaultConfirmationTextIDList = new List<DataTableText.ID>(5);

            // The static flags on ChapterHome are cleared once they are read, so each set of clear
            // dialogs is queued for only one creation of this menu.
            if (ChapterHome.ShowNormalGameClearDialogs) {
                defaultConfirmationTextIDList.Add(DataTableText.ID.UnlockDialog_Title_CampBGM);
                defaultConfirmationTextIDList.Add(DataTableText.ID.UnlockDialog_Title_BattleBGM);
                defaultConfirmationTextIDList.Add(DataTableText.ID.UnlockDialog_Title_StaffRoll);
                defaultConfirmationTextIDList.Add(DataTableText.ID.UnlockDialog_Title_Hard);
                ChapterHome.ShowNormalGameClearDialogs = false;
            }
            if (ChapterHome.ShowHardGameClearDialogs) {
                defaultConfirmationTextIDList.Add(DataTableText.ID.UnlockDialog_Title_Demonic);
                ChapterHome.ShowHardGameClearDialogs = false;
            }

            // Tutorial pages to pop up, in the order they are added; every check below skips a
            // page that the save data already marks as shown.
            List<DataTableTutorialPage.ID> popUpPageIDList = new List<DataTableTutorialPage.ID>(16);

            SaveDataOrganizer saveDataOrganizer = SaveDataOrganizer.Instance;
            GameManager gameManager = GameManager.Instance;

            SaveData saveData = saveDataOrganizer.saveData;
            TutorialData tutorialData = saveData.tutorialData;
            ParameterPlayerBasic playerBasic = saveData.playerBasic;
            MissionProgress missionProgress = saveData.missionProgress;

            // Only Tsumugi's active weapon is used below, by the Taimatoh and Advice1 checks.
            DataTableWeapon.ID equippedWeaponID = gameManager.GetBattleCharacterActiveWeapon(BattleCharacterType.Tsumugi);

            // Queues GuideAlbum at most once. The loop scans every skill ID except NONE and stops
            // at the first affection skill whose target buddy has an affection level at or above
            // the skill's required level. If no skill qualifies, nothing is added.
            if (!tutorialData.IsPageShown(DataTableTutorialPage.ID.GuideAlbum)) {
                DataTableSkill dataTableSkill = dataTableRepository.GetTable<DataTableSkill>();
                foreach (DataTableSkill.ID enumeratedSkillID in EnumUtils.GetValues<DataTableSkill.ID>()) {
                    if (DataTableSkill.ID.NONE != enumeratedSkillID) {
                        DataTableSkill.DataPack enumeratedSkillDatum = dataTableSkill.Data(enumeratedSkillID);
                        if (enumeratedSkillDatum.IsAffectionSkill()) {
                            DataTableBuddy.ID enumeratedTargetBuddyID = (DataTableBuddy.ID)enumeratedSkillDatum.targetBuddyID;
                            BuddyType enumeratedTargetBuddyType = ChapterHomeMaster.BuddyIDToType(enumeratedTargetBuddyID);
                            if (playerBasic.GetAffectionLevel(enumeratedTargetBuddyType) >= enumeratedSkillDatum.affectionLevel) {
                                popUpPageIDList.Add(DataTableTutorialPage.ID.GuideAlbum);
                                break;
                            }
                        }
                    }
                }
            }

            // Queued once the player's money reaches the constant threshold, with no mission
            // condition.
            if (!tutorialData.IsPageShown(DataTableTutorialPage.ID.GuideReinforcingWeapons) && gameManager.Money >= Constants.MoneyNeededForGuideReinforcingWeapons) {
                popUpPageIDList.Add(DataTableTutorialPage.ID.GuideReinforcingWeapons);
            }

            // Needs MISSION_0006 cleared on the initial difficulty and Denkotaimato as the active
            // weapon.
            if (!tutorialData.IsPageShown(DataTableTutorialPage.ID.Taimatoh)
                && missionProgress.IsMissionClearedOnInitialDifficulty(DataTableMission.ID.MISSION_0006)
                && DataTableWeapon.ID.Denkotaimato == equippedWeaponID
            ) {
                popUpPageIDList.Add(DataTableTutorialPage.ID.Taimatoh);
            }
            if (!tutorialData.IsPageShown(DataTableTutorialPage.ID.WeaponSkill) && missionProgress.IsMissionClearedOnInitialDifficulty(DataTableMission.ID.MISSION_0001)) {
                popUpPageIDList.Add(DataTableTutorialPage.ID.WeaponSkill);
            }
            // Queued when MISSION_0004 is cleared on the initial difficulty and the active
            // weapon's current level value is 3 or lower; for example, level 3 qualifies and level
            // 4 does not.
            if (!tutorialData.IsPageShown(DataTableTutorialPage.ID.Advice1)) {
                DataTableWeaponLevel.ID equippedWeaponCurrentLevelID = equippedWeaponID.GetCurrentLevelID();
                DataTableWeaponLevel dataTableWeaponLevel = dataTableRepository.GetTable<DataTableWeaponLevel>();
                if (missionProgress.IsMissionClearedOnInitialDifficulty(DataTableMission.ID.MISSION_0004)
                    && dataTableWeaponLevel.Data(equippedWeaponCurrentLevelID).intLevel <= 3
                ) {
                    popUpPageIDList.Add(DataTableTutorialPage.ID.Advice1);
                }
            }
            // Needs MISSION_0005 cleared on the initial difficulty and at most 3 unlocked
            // affection skills.
            if (!tutorialData.IsPageShown(DataTableTutorialPage.ID.Advice2)) {
                if (missionProgress.IsMissionClearedOnInitialDifficulty(DataTableMission.ID.MISSION_0005) && playerBasic.CalcUnlockedAffectionSkillCount() <= 3) {
                    popUpPageIDList.Add(DataTableTutorialPage.ID.Advice2);
                }
            }
            // Advice3 and Advice4 both depend on entering the chapter home after a failed mission;
            // Advice4 also needs the Decoy buddy item to be unlocked.
            if (!tutorialData.IsPageShown(DataTableTutorialPage.ID.Advice3)
                && ChapterHome.EntryStateId.ReturnFromMissionFailure == ChapterHome.EntryState
            ) {
                popUpPageIDList.Add(DataTableTutorialPage.ID.Advice3);
            }
            if (!tutorialData.IsPageShown(DataTableTutorialPage.ID.Advice4)
                && DataTableBuddyItem.ID.Decoy.IsUnlocked()
                && ChapterHome.EntryStateId.ReturnFromMissionFailure == ChapterHome.EntryState
            ) {
                popUpPageIDList.Add(DataTableTutorialPage.ID.Advice4);
            }
            // Onsen has no further condition and is queued on every creation until it is marked as
            // shown.
            if (!tutorialData.IsPageShown(DataTableTutorialPage.ID.Onsen)) {
                popUpPageIDList.Add(DataTableTutorialPage.ID.Onsen);
            }

            // The manager receives this panel, the dialog titles and the page list; OnEndAnim
            // starts its check.
            m_popUpSequenceManager = UXMenuPanelPopUpSequenceManager.FactoryCreate(this, defaultConfirmationTextIDList, popUpPageIDList, 0f);
        }
        
        protected override Func<CancellationToken, UniTask> AsyncInitFunc => AsyncInit;

        /// <summary>
        /// Holds initialization until the title image has finished loading, polled once per Update;
        /// the token is not passed to the wait.
        /// </summary>
        private async UniTask AsyncInit(CancellationToken _cancellationToken)
        {
            await UniTask.WaitUntil(() => {
                return !m_titleImage.IsLoading;
                }, PlayerLoopTiming.Update);
        }

        /// <summary>
        /// Releases the owned objects before base.DoDispose. Each one is null-checked and then
        /// nulled, so a repeated call skips work already done.
        /// </summary>
        protected override void DoDispose()
        {
            if (m_popUpSequenceManager != null) {
                m_popUpSequenceManager.Dispose();
                m_popUpSequenceManager = null;
            }

            if (m_campTalkVoicedStatementIDList != null) {
                m_campTalkVoicedStatementIDList.Clear();
                m_campTalkVoicedStatementIDList = null;
            }

            if (null != m_titleImage) {
                m_titleImage.Dispose();
                m_titleImage = null;
            }

            if (m_badgedButtonArray != null) {
                for (int iButton = 0; m_badgedButtonArray.Length > iButton; ++iButton) {
                    m_badgedButtonArray[iButton] = null;
                }
                m_badgedButtonArray = null;
            }

            base.DoDispose();
        }
    }
}
