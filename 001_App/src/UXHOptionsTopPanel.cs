/*
 * Top options menu in ChapterHome with Game, Controls, License, an optional Staff Roll entry and
 * Quit Game. Each entry's callback stores an endpoint action and closes the panel, and
 * OnCloseCompleted then either runs the panel change deferred in CloseAndQueueEndpointAction or
 * advances the chapter for the staff roll. QueuedAction is public, and the options list panel
 * reads it to choose which content to open. The triangle input resets options to defaults after
 * confirmation and reapplies volume, BGM, force feedback and key sprites. On Back, save data is
 * flushed, a camp map load is requested before hiding, and the out tween waits until that load
 * ends.
 */
#define MALICE

using System;
using System.Collections.Generic;

using UnityEngine;

using Rensaren.GameFrame;

using Rensaren.GameFrame.Cartridge;


using App;
using App.Core;
using App.UI;

public sealed class UXHOptionsTopPanel : UXEnumListPanel<UXHOptionsTopPanel.ListItem> {

    /// <summary>
    /// Game starts at 1 so Nothing stays 0; these values do not line up with ListItem, where Game
    /// is 0.
    /// </summary>
    public enum eEndpointAction {
        Nothing = 0,

        Game    = 1,
        Controls,
        License,
        StaffRoll,

        Back
    }

    /// <summary>
    /// Cast to int as list indices by RequestSelectListItemOnNextActive; Game, Controls and License
    /// are always added first and in this order, so their values match their positions, while
    /// StaffRoll may be absent.
    /// </summary>
    public enum ListItem {
        Game = 0,

        Controls,
        License,

        StaffRoll,
        QuitGame,
    }

    #region CharacterLayoutMode

    /// <summary>
    /// Layout mode for this panel, exposed statically; DoOnShowStart requests the same None value
    /// directly.
    /// </summary>
    private const ChapterHomeCharacterController.CharacterLayoutMode c_eCharacterLayoutMode = ChapterHomeCharacterController.CharacterLayoutMode.None;

    public static ChapterHomeCharacterController.CharacterLayoutMode CharacterLayoutMode {
        get {
            return c_eCharacterLayoutMode;
        }
    }

    #endregion CharacterLayoutMode

    private ChapterHome ChapterHomeMaster {
        get {
            return (ChapterHome)MasterPanel;
        }
    }

    #region ListItems

    /// <summary>
    /// Capacity for all five entries; only four are added when the staff roll has not been seen.
    /// </summary>
    private const    int                                          MaxListItemCount = 5;

    private          Dictionary<ListItem, UXEnumListItemDatum>    m_listItemData;

    /// <summary>
    /// 5 when the staff roll entry exists, otherwise 4.
    /// </summary>
    protected override int                                        ListItemCount {
        get {
            return m_listItemData.Count;
        }
    }

    protected override Dictionary<ListItem, UXEnumListItemDatum> ListItemData {
        get {
            return m_listItemData;
        }
    }

    /// <summary>
    /// Entries are added in the order Game, Controls, License, StaffRoll, QuitGame, each pairing a
    /// text ID with the callback run when it is chosen.
    /// </summary>
    protected override void CreateListItemData() {
        m_listItemData = new Dictionary<ListItem, UXEnumListItemDatum>(MaxListItemCount);

        m_listItemData.Add(
            ListItem.Game,
            new UXEnumListItemDatum(
                DataTableText.ID.Options_Category_Game,
                () => {
                    CloseAndQueueEndpointAction(eEndpointAction.Game);
                }
            )
        );

        m_listItemData.Add(
            ListItem.Controls,
            new UXEnumListItemDatum(
                DataTableText.ID.Options_Category_Controls,
                () => {
                    CloseAndQueueEndpointAction(eEndpointAction.Controls);
                }
            )
        );

        m_listItemData.Add(
            ListItem.License,
            new UXEnumListItemDatum(
                DataTableText.ID.Options_Category_License,
                () => {
                    CloseAndQueueEndpointAction(eEndpointAction.License);
                }
            )
        );

        // Save data is checked once here at creation; a staff roll seen later does not add the
        // entry to this instance.
        if (CartridgeBase<SaveDataOrganizer>.Instance.saveData.HasSeenStaffRoll) {
            m_listItemData.Add(
                ListItem.StaffRoll,
                new UXEnumListItemDatum(
                    DataTableText.ID.Options_Category_StaffRoll,
                    () => {
                        // Locks the staff roll load before closing; StaffRoll has no case in
                        // CloseAndQueueEndpointAction, so no deferred panel change is registered,
                        // and closing instead advances the chapter.
                        ChapterHomeMaster.LockLoadOptionsStaffRollSequence();
                        CloseAndQueueEndpointAction(eEndpointAction.StaffRoll);
                    }
                )
            );
        }

        m_listItemData.Add(
            ListItem.QuitGame,
            new UXEnumListItemDatum(
                DataTableText.ID.Options_Category_QuitGame,
                () => {
                    // Captured before the dialog opens so that cancelling can restore the scroll
                    // position.
                    int nSelectedIndex = SelectedIndex;

                    PersistentUIController persistentUIController = CartridgeBase<PersistentUIControllerGF>.Instance.PersistentUIController;

                    persistentUIController.ShowConfirm(
                        DataTableText.ID.QuitGame_CheckDialog.GetLocalizedText(),
                        DataTableText.ID.QuitGame_Confirm    .GetLocalizedText(),
                        DataTableText.ID.General_Cancel      .GetLocalizedText(),
                        false,
                        (object _eConfirmSelection) => {
                            UXSubmitCancelDialog.eSelection eSelection = (UXSubmitCancelDialog.eSelection)_eConfirmSelection;

                            // Any selection other than Negative counts as confirmation: loaded
                            // slot data is flushed first, then the application quits.
                            if (eSelection != UXSubmitCancelDialog.eSelection.Negative) {
                                CartridgeBase<SaveDataOrganizer>.Instance.RequestFlushLoadedSlotData();

                                Application.Quit();
                            } else {
                                // Cancelling turns input back on and restores the captured scroll
                                // index through SetScrollIndexWithoutSelectionSE.
                                AllowInput = true;

                                SetScrollIndexWithoutSelectionSE(nSelectedIndex);
                            }
                        }
                    );
                }
            )
        );
    }

    public void RequestSelectListItemOnNextActive(ListItem _eListItem) {
        // Stored index is applied on the next show start; for example, License selects index 2
        // when returning from the license panel.
        SelectIndexOnShowStart = (int)_eListItem;
    }

    #endregion ListItems

    #region UXHOptionsTopPanel

    /// <summary>
    /// Set only inside this class, and read by the options list panel during its show start.
    /// </summary>
    public eEndpointAction QueuedAction {
        get;
        private set;
    }

    #endregion UXHOptionsTopPanel

    #region UXScrollingColorSwitchPanel

    protected override Action OnCancelInputAction {
        get {
            return OnCancelInput;
        }
    }

    private void OnCancelInput() {
        CloseAndQueueEndpointAction(eEndpointAction.Back);
    }

    protected override Action OnTriangleInputAction {
        get {
            return OnTriangleInput;
        }
    }

    private void OnTriangleInput() {
        // Captured so the list can return to the same row after either dialog outcome.
        int nSelectedIndex = SelectedIndex;

        PersistentUIController persistentUIController = CartridgeBase<PersistentUIControllerGF>.Instance.PersistentUIController;

        persistentUIController.ShowConfirm(
            DataTableText.ID.Options_ResetCheckDialog.GetLocalizedText(),
            DataTableText.ID.General_Yes             .GetLocalizedText(),
            DataTableText.ID.General_No              .GetLocalizedText(),
            true,
            (object _eConfirmSelection) => {
                UXSubmitCancelDialog.eSelection eSelection = (UXSubmitCancelDialog.eSelection)_eConfirmSelection;

                // Any selection other than Negative resets; the steps below run after the reset so
                // each one reads the default values.
                if (eSelection != UXSubmitCancelDialog.eSelection.Negative) {
                SaveData saveData = CartridgeBase<SaveDataOrganizer>.Instance.saveData;

                    saveData.RequestResetToDefaultOptionsTop();

                    // Applies the default system volume to the sound player.
                    CartridgeBase<SoundPlayerGF>.Instance.RequestReflectSystemVolume();

                    // Plays a random line from the reset list built in OnCreate.
                    ChapterHomeMaster.RequestRandomVoicedStatement(m_onResetVoicedStatementIDList, false, true);

                    ChapterHome.ReapplyCampBGMIfNotPlaying();

                    // Force feedback reads from the freshly reset optionsData.
                    CartridgeBase<GFCInput>.Instance.EnableControllerForceFeedback(saveData.optionsData.IsControllerForceFeedbackOn);

                    CartridgeBase<PersistentUIControllerGF>.Instance.KeySpriteController.ReflectActiveInputUITypeFromSavedData();

                    persistentUIController.ShowAlert(
                        DataTableText.ID.Options_ResetResultDialog.GetLocalizedText(),
                        DataTableText.ID.General_Check            .GetLocalizedText(),
                        (object dialogSelectIdx) => {
                            AllowInput = true;

                            SetScrollIndexWithoutSelectionSE(nSelectedIndex);
                        }
                    );
                } else {
                    // Cancelling only restores input and scroll; options are left unchanged.
                    AllowInput = true;

                    SetScrollIndexWithoutSelectionSE(nSelectedIndex);
                }
            }
        );
    }

    protected override void DoOnShowStart() {
        base.DoOnShowStart();

        // Requested on every show, so characters use the None layout whatever panel came before.
        ChapterHomeMaster.RequestChangeCharacterLayoutMode(ChapterHomeCharacterController.CharacterLayoutMode.None);

        // The entry voice line plays only when arriving from CampTop, not when returning from an
        // options sub-panel.
        if (ChapterHomeMaster.PreviousPanel == ChapterHome.SubPanel.CampTop) {
            ChapterHomeMaster.RequestRandomVoicedStatement(m_onEnterVoicedStatementIDList, true, true);
        }
    }

    private void CloseAndQueueEndpointAction(eEndpointAction _eQueuedAction) {
        QueuedAction = _eQueuedAction;

        // StaffRoll and Nothing have no case here, so they register no deferred panel change
        // before Close.
        switch (QueuedAction) {
        case eEndpointAction.Back: {
            // Flushing on Back writes option changes to the loaded slot before going back to
            // CampTop.
            CartridgeBase<SaveDataOrganizer>.Instance.RequestFlushLoadedSlotData();

            ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.CampTop);
            break;
        }

        case eEndpointAction.Game: {
            // Remembers the entry so that returning from the sub-panel selects it again.
            RequestSelectListItemOnNextActive(ListItem.Game);

            ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.OptionsMonotype);
            break;
        }

        case eEndpointAction.Controls: {
            RequestSelectListItemOnNextActive(ListItem.Controls);

            ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.OptionsMonotype);
            break;
        }

        case eEndpointAction.License: {
            RequestSelectListItemOnNextActive(ListItem.License);

            ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.OptionsLicense);
            break;
        }
        }

        Close();
    }

    protected override void DoBeforeHide() {
        base.DoBeforeHide();

        // On Back the camp map load starts before hiding, and ShouldEndOutTween keeps the out
        // tween running until loading finishes.
        if (eEndpointAction.Back == QueuedAction) {
            ChapterHomeMaster.RequestLoadSelectedCampMapIDIfNotActive();
        }
    }

    protected override Func<bool> CustomOutTweenCompleteCondition {
        get {
            return ShouldEndOutTween;
        }
    }

    /// <summary>
    /// The out tween may complete only while the master is not loading a map.
    /// </summary>
    private bool ShouldEndOutTween() {
        return !ChapterHomeMaster.IsLoadingMap;
    }

    protected override void OnCloseCompleted() {
        base.OnCloseCompleted();

        // Game, Controls, License and Back all execute the change deferred in
        // CloseAndQueueEndpointAction; StaffRoll advances the chapter instead.
        switch (QueuedAction) {
        case eEndpointAction.Game:
        case eEndpointAction.Controls:
        case eEndpointAction.License:
        case eEndpointAction.Back:          {
            ChapterHomeMaster.RequestExecuteDeferredChangePanel();
            break;
        }

        case eEndpointAction.StaffRoll:     {
            ChapterHomeMaster.RequestAdvanceChapter();
            break;
        }

        // Nothing, or any unhandled value, only logs an error.
        default:            Debug.LogError($"Close completed with unsupported QueuedAction: {QueuedAction}!"); break;
        }
    }

    #endregion UXScrollingColorSwitchPanel

#region VoicedStatements

    /// <summary>
    /// Voice line pools built once in OnCreate from the active camp characters.
    /// </summary>
    private List<DataTableVoicedStatement.ID>    m_onEnterVoicedStatementIDList;
    private List<DataTableVoicedStatement.ID>    m_onResetVoicedStatementIDList;

#endregion VoicedStatements

    #region UXPanel

    protected override void OnCreate() {
        base.OnCreate();

        // Keeps only statements flagged as usable on the options top; the reset list below uses
        // the reset flag.
        m_onEnterVoicedStatementIDList = ChapterHomeMaster.CreateActiveCampCharactersStatementList((DataTableVoicedStatement.DataPack statementDatum) => {
            return statementDatum.isOptionsTopSelectable;
        });

        m_onResetVoicedStatementIDList = ChapterHomeMaster.CreateActiveCampCharactersStatementList((DataTableVoicedStatement.DataPack statementDatum) => {
            return statementDatum.isOptionsResetSelectable;
        });
    }

    protected override void DoDispose() {
        // Lists are cleared and dropped before the base dispose.
        if (m_onResetVoicedStatementIDList != null) { m_onResetVoicedStatementIDList.Clear(); m_onResetVoicedStatementIDList = null; }
        if (m_onEnterVoicedStatementIDList != null) { m_onEnterVoicedStatementIDList.Clear(); m_onEnterVoicedStatementIDList = null; }

        base.DoDispose();

        // List item data is dropped after the base dispose has run.
        m_listItemData = null;
    }

    #endregion UXPanel

}
