/*
 * Three-row save slot list shown under a chapter title master panel. Each row caches whether its
 * slot holds save data, along with the progress and last-saved time, and copies these to its list
 * item. Confirming a used slot loads it and advances the chapter, an empty slot first asks for
 * new-game confirmation, and triangle offers to delete a used slot. Every exit stores an endpoint
 * action, closes the panel and hides the master's screen title panel. OnCloseCompleted then
 * dispatches on that action to the master and resets it to Nothing.
 */
using App;
public sealed class UXTSaveDataSelectPanel : UXJKSCommonListPanel<UXTSaveDataSelectPanel.ListDatum>, IUXRelocalizablePanel, IUXRelocalizable // 章タイトルに付属して表示されるセーブデータの選択パネル
{
    // 必要な主従パネル
    private ChapterTitle ChapterTitleMaster => (ChapterTitle)MasterPanel;

    // | IUXRelocalizable |
    public bool IsLocalizationDirty { get; set; }
    public async Cysharp.Threading.Tasks.UniTask RequestRelocalize(System.Threading.CancellationToken _cancellationToken)
    {
        // Fonts are applied first, then the master's screen title sprites are relocalized, and the
        // rows are refreshed last without changing the selection.
        App.Core.PersistentUIControllerGF.Instance.FontLanguageController.RequestApplyFontOverrideToHierarchySection(
            transform, _bIsInternalCall: false, _bForceRelocalizeForDefaultLanguageIfLoaded: true);

        await ChapterTitleMaster.ScreenTitlePanel.RequestRelocalize(_cancellationToken);

        ForceRefreshListContentNoSelectionChange();
    }

    public enum eEndpointAction // 最後に何して終わったか
    {
        Nothing,
        Back,
        AdvanceChapter,
        ActivityGameIntent
    }

    /// <summary>
    /// Converts the zero-based slot used by the save organizer to the number shown to the player,
    /// so slot 0 shows as 1 and slot 2 as 3.
    /// </summary>
    public static int LogicalSaveSlotToDisplaySaveSlot(int _nIdx)
    {
        return _nIdx + 1 ;
    }

    /// <summary>
    /// Set by CloseAndQueueEndpointAction, then read and reset to Nothing in OnCloseCompleted.
    /// </summary>
    private eEndpointAction QueuedAction { get; set; }

    /// <summary>
    /// Re-reads each row's save slot state and redraws every non-null row.
    /// </summary>
    private void RebuildAllRowContentData()
    {
        for (int nIdx = 0; nIdx < RowDataCount; ++nIdx)
        {
            ListDatum rowDatum = GetRowDatum(nIdx);
            if (null != rowDatum)
            {
                rowDatum.RebuildContent();
                // Refreshする
                RefreshRowData(nIdx);
            }
        }
    }

    /// <summary>
    /// Fixed at false, so square input gets no handler and the help bar keeps the base profile.
    /// </summary>
    private bool SupportsPS4SaveImport => false;

    // オーバーライドする系

    protected override System.Action OnCancelInputAction => OnCancelInput;
    /// <summary>
    /// Cancel closes with Back, which returns the master to panel 0 once the close completes.
    /// </summary>
    private void OnCancelInput()
    {
        CloseAndQueueEndpointAction(eEndpointAction.Back);
    }

    protected override System.Action OnSquareInputAction => SupportsPS4SaveImport ? OnSquareInput : null;
    private void OnSquareInput()
    {
    }

    protected override System.Action OnTriangleInputAction => OnTriangleInput;
    private void OnTriangleInput()
    {
        int nSelectedIndex = SelectedIndex;
        // A negative SelectedIndex means nothing is selected, so nothing happens.
        if (nSelectedIndex < 0) { return; }

        // The clamped 0 to 2 value is used for the organizer and the displayed number, while the
        // row itself is fetched by the unclamped index.
        int nSelectedLogicalSlot = UnityEngine.Mathf.Clamp(nSelectedIndex, 0, 2);
        ListDatum selectedDatum = GetRowDatum(nSelectedIndex);

        // An empty slot has nothing to delete, so no dialog appears and input stays enabled.
        if (false == selectedDatum.IsSlotUsed) {
            // NOP
            return;
        }

        AllowInput = false; // なんか入力が漏れてるかもしれないので

        PersistentUIController persistentUIController = App.Core.PersistentUIControllerGF.Instance.PersistentUIController;

        // The prompt shows the one-based slot number, so logical slot 1 is shown as 2.
        persistentUIController.ShowConfirm(
            string.Format(
                DataTableExtensions.GetLocalizedText(App.DataTableText.ID.SaveDataSelect_CheckDeleteDialog),
                UXTSaveDataSelectPanel.LogicalSaveSlotToDisplaySaveSlot(nSelectedLogicalSlot)
            ),
            DataTableExtensions.GetLocalizedText(App.DataTableText.ID.General_Yes),
            DataTableExtensions.GetLocalizedText(App.DataTableText.ID.General_No),
            _bInitSelectPositive: true,
            (object eConfirmSelection) => {
                UXSubmitCancelDialog.eSelection eCheckAddOnConfirmSelection = (UXSubmitCancelDialog.eSelection)eConfirmSelection;

                switch (eCheckAddOnConfirmSelection)
                {
                    // Any result other than Negative, including an unexpected value, goes ahead
                    // with deletion.
                    case UXSubmitCancelDialog.eSelection.Positive:
                    default:
                        // 削除する
                        persistentUIController.ShowAlert(
                            DataTableExtensions.GetLocalizedText(App.DataTableText.ID.SaveDataSelect_DeleteResultDialog),
                            DataTableExtensions.GetLocalizedText(App.DataTableText.ID.General_Check),
                            (object b) =>
                            {
                                // Deletion happens only after the player dismisses the result
                                // alert. The slot is checked again, and if data is still there it
                                // is deleted, common data is flushed, and the row is rebuilt and
                                // redrawn.
                                App.Core.SaveDataOrganizer checkSaveDataOrganizer = Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.Instance;
                                App.SaveData deletingSaveData = checkSaveDataOrganizer.CheckSaveDataInSlot(nSelectedLogicalSlot);
                                if (null != deletingSaveData)
                                {
                                    deletingSaveData.Delete();
                                    checkSaveDataOrganizer.RequestFlushCommonData();
                                    selectedDatum.RebuildContent();
                                    ForceRefreshForSelectedIndex();
                                }
                                // Input comes back on and the scroll returns to the row whether or
                                // not anything was deleted.
                                AllowInput = true;
                                SetScrollIndexWithoutSelectionSE(nSelectedIndex);
                            }
                        );
                        break;
                    case UXSubmitCancelDialog.eSelection.Negative:
                    {
                        // Declining only re-enables input and puts the scroll back on the same
                        // row.
                        AllowInput = true;
                        SetScrollIndexWithoutSelectionSE(nSelectedIndex);
                    }
                    break;
                }
            }
        );
    }

    protected override void DoOnShowStart()
    {
        // Showing this list asks the master to show the screen title panel, and every close hides
        // it again.
        ChapterTitleMaster.RequestShowScreenTitlePanel(true);
    }

    private void CloseAndQueueEndpointAction(eEndpointAction _eQueuedAction)
    {
        // The action is stored before Close so that it is in place when OnCloseCompleted runs.
        QueuedAction = _eQueuedAction;
        Close();

        ChapterTitleMaster.RequestShowScreenTitlePanel(false);
    }

    protected override void OnDeltaTick(float _fDeltaTick)
    {
        // A pending activity game intent closes the panel only when no dialog is open and no
        // action is queued yet. On that frame the base tick is skipped.
        bool isAnyDialogShowing = App.Core.PersistentUIControllerGF.Instance.PersistentUIController.IsAnyDialogOpen;
        bool isActivityGameIntentToQueue = App.Core.PlatformSpecificGF.Instance.GenericManager.HasStartFromActivityGameIntent;
        bool hasPendingAction = eEndpointAction.Nothing != QueuedAction;

        if (!isAnyDialogShowing && isActivityGameIntentToQueue && !hasPendingAction)
        {
            CloseAndQueueEndpointAction(eEndpointAction.ActivityGameIntent);
            return;
        }

        base.OnDeltaTick(_fDeltaTick);
    }

    protected override void OnCloseCompleted()
    {
        base.OnCloseCompleted();

        // Nothing or any unlisted value is logged as an error. The action is cleared afterwards in
        // every case, so a later close starts from Nothing.
        switch (QueuedAction)
        {
            case eEndpointAction.Back:
                ChapterTitleMaster.RequestChangeActivePanel(0);
                break;
            case eEndpointAction.AdvanceChapter:
                ChapterTitleMaster.RequestAdvanceChapter();
                break;
            case eEndpointAction.ActivityGameIntent:
                ChapterTitleMaster.RequestAdvanceChapterFromActivityGameIntent();
                break;
            default:
                UnityEngine.Debug.LogError($"Close completed with unsupported QueuedAction: {QueuedAction}!");
                break;
        }

        QueuedAction = eEndpointAction.Nothing;
    }

    /// <summary>
    /// SupportsPS4SaveImport is false, so this always gives the base profile.
    /// </summary>
    protected override App.DataTableHelpBarProfile.ID BaseHelpBarProfileID => SupportsPS4SaveImport ?
        App.DataTableHelpBarProfile.ID.Title_SaveDataSelect_PS5 :
        base.BaseHelpBarProfileID;

    protected override void OnItemConfirmedImmediate(int _nIdx)
    {
        // Input stays off from here. In OnItemConfirmed, only declining the new-game dialog turns
        // it back on.
        UXSEPlayer.Play(UXSEPlayer.eSE.OK);
        AllowInput = false; // なんか入力が漏れてるかもしれないので
    }

    protected override void OnItemConfirmed(int _nIdx)
    {
        int nLogicalSlot = UnityEngine.Mathf.Clamp(_nIdx, 0, 2); // いつもと違って流石に仕方ないのでここで丸める
        // Unlike the triangle path, the row is fetched by the clamped slot, so index 4 reads row 2
        // and loads slot 2.
        ListDatum datumInClickedSaveDataSlot = GetRowDatum(nLogicalSlot);

        if (datumInClickedSaveDataSlot.IsSlotUsed)
        {
            LoadSaveDataInSlotAndAdvanceChapter(nLogicalSlot);
        }
        else
        {
            int nReselectDatumIdx = SelectedIndex;  // 今選択されてるデータを一旦保存というか退避しておいて
            App.Core.PersistentUIControllerGF.Instance.PersistentUIController.ShowConfirm(
                string.Format(DataTableExtensions.GetLocalizedText(App.DataTableText.ID.SaveDataSelect_NewGameCheckDialog)),
                DataTableExtensions.GetLocalizedText(App.DataTableText.ID.General_Yes),
                DataTableExtensions.GetLocalizedText(App.DataTableText.ID.General_No),
                _bInitSelectPositive: false,
                (object eConfirmSelection) => {
                    UXSubmitCancelDialog.eSelection eCheckAddOnConfirmSelection = (UXSubmitCancelDialog.eSelection)eConfirmSelection;
                    switch (eCheckAddOnConfirmSelection)
                    {
                        // As with deletion, any result but Negative goes on to load the empty slot
                        // and advance.
                        case UXSubmitCancelDialog.eSelection.Positive:
                        default:
                            // 確認ダイアログを経たので現在選択されてるスロットをいく
                            LoadSaveDataInSlotAndAdvanceChapter(nLogicalSlot);
                            break;
                        case UXSubmitCancelDialog.eSelection.Negative:
                        {
                            // 選択し直し（退避したデータを再度渡す）
                            AllowInput = true;
                            SetScrollIndexWithoutSelectionSE(nReselectDatumIdx);
                        }
                        break;
                    }
                }
            );
        }
    }

    private void LoadSaveDataInSlotAndAdvanceChapter(int _nLogicalSlot)
    {
        // The slot is loaded first so that the sequence reads the organizer's save data after the
        // load.
        LoadSaveDataInSlot(_nLogicalSlot);
        DoAdvanceProgressSequence().Forget();
    }

    private async Cysharp.Threading.Tasks.UniTaskVoid DoAdvanceProgressSequence()
    {
        App.Core.SaveDataOrganizer saveDataOrganizer = Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.Instance;
        // With the camp unlocked, the master's default scene sequence is locked in, and otherwise
        // the game manager's new-game scene sequence is. The panel then closes with AdvanceChapter
        // either way.
        if (saveDataOrganizer.saveData.HasUnlockedCamp)
        {
            ChapterTitleMaster.LockLoadDefaultSceneProgressSequence();
        }
        else
        {
            Rensaren.GameFrame.CartridgeBase<App.Core.GameManager>.Instance.LockLoadNewGameSceneProgressSequence();
        }

        CloseAndQueueEndpointAction(eEndpointAction.AdvanceChapter);
    }

    private void LoadSaveDataInSlot(int _nLogicalSlot)
    {
        App.Core.SaveDataOrganizer saveDataOrganizer = Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.Instance;
        saveDataOrganizer.LoadSlotData(_nLogicalSlot);
    }

    // | UXListPanel, UXSlaveAsyncInitializablePanel |
    protected override System.Func<System.Threading.CancellationToken, Cysharp.Threading.Tasks.UniTask> AsyncInitFunc => AsyncInit;
    private async Cysharp.Threading.Tasks.UniTask AsyncInit(System.Threading.CancellationToken _cancellationToken)
    {
        // ファクトリーから来たら遅延生成対応してるので飛ばしてもいい
        System.Func<bool> checkIfInstantiated = () => { return Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.isInstancing; };
        // Rows read the save organizer in RebuildContent, so they are built only once it is
        // instancing.
        await Cysharp.Threading.Tasks.UniTask.WaitUntil(checkIfInstantiated);

        // とにかく作る俺が全部
        for (int nIdx = 0; nIdx < 3; ++nIdx)
        {
            // Exactly three rows with fixed indices 0 to 2, matching the clamps used elsewhere.
            AddRowDatum(new ListDatum(nIdx));
        }

        RefreshRowData(0);

        // The init finishes only after the master's screen title panel has loaded.
        await ChapterTitleMaster.LoadScreenTitlePanelTask();
    }

    protected override void DoDispose()
    {
        base.DoDispose();
    }

    /// <summary>
    /// Cached view of one save slot, filled from the save organizer on construction and again
    /// whenever RebuildContent is called.
    /// </summary>
    public sealed class ListDatum : UXListDatum
    {
        public int SaveDataSlot => FixedIndex;
        public bool IsSlotUsed => m_bIsSlotUsed;

        private bool m_bIsSlotUsed;

        //以下スロット使用時のみ

        private int m_nProgressPercentage;
        /// <summary>
        /// When a slot becomes empty, progress and time keep their old values, which Apply does not
        /// use once IsNewFile is set.
        /// </summary>
        private System.DateTime m_lastPlayedDateTime = System.DateTime.MinValue;

        public ListDatum(int _nIndex) : base(_nIndex)
        {
            RebuildContent();
        }

        /// <summary>
        /// Clamps FixedIndex to 0 to 2 before asking the organizer, so index 5 would read slot 2. A
        /// null save marks the slot unused.
        /// </summary>
        public void RebuildContent()
        {
            // 保存するのは動的に変わらない固定のIndex
            int nThisSlotIndex = UnityEngine.Mathf.Clamp(FixedIndex, 0, 2);

            App.Core.SaveDataOrganizer saveDataOrganizer = Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.Instance;
            App.SaveData saveData = saveDataOrganizer.CheckSaveDataInSlot(nThisSlotIndex);
            m_bIsSlotUsed = null != saveData;
            if (m_bIsSlotUsed)
            {
                m_nProgressPercentage = saveData.missionProgress.CalcGameProgressPercentage();
                m_lastPlayedDateTime = saveData.info.LastSavedDateTimeLocalTime;
            }
        }

        public override void Apply(UXListItem _target)
        {
            // List items of any other type are left untouched.
            UXTSaveDataSelectListItem listItem = _target as UXTSaveDataSelectListItem;
            if (null == listItem) { return; }

            // とりあえずIndexを呼んでおこう
            listItem.Index = DynamicIndex;
            listItem.SetTitleTextFromIndex(FixedIndex);

            // Empty slots only set IsNewFile, and progress and date are written only for used
            // slots.
            listItem.IsNewFile = !IsSlotUsed;
            if (IsSlotUsed)
            {
                listItem.SetProgressValue(m_nProgressPercentage);

                listItem.SetLastPlayedDate(m_lastPlayedDateTime);
            }
        }
    }

}
