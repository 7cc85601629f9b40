/*
 * Lists affection skills in three buddy tabs, shows the selected one in a detail pane and lets the
 * player unlock skills whose affection level is met. OnCreate builds each tab's rows from the
 * skill table. AsyncInit then creates the detail pane, the preview sprites and the skill-check
 * pop-up before selecting the default tab. Confirming a row writes the unlock to save data and
 * then either shows a result dialog and returns to the list, or stores the skill ID in GameManager
 * and closes to play talk events. When the panel shows again after those events, DoOnShowStart
 * reads that ID back, selects its row and shows the dialog there. Closing records an endpoint
 * action that OnCloseCompleted turns into going back or advancing the chapter.
 */
using App;
using App.Core;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

public sealed class UXHSkillBoardListPanel : UXJKSMultiContentListPanel<BuddyType, UXHSkillBoardListPanel.ListDatum>
{
  /// <summary>
  /// Layout requested for the home characters each time the panel starts showing.
  /// </summary>
  private const ChapterHomeCharacterController.CharacterLayoutMode c_eCharacterLayoutMode = ChapterHomeCharacterController.CharacterLayoutMode.Camp;

  private DataTableSkill                                                      m_skillTable;
  private DataTableAffectionSkillResult                                       m_affectionSkillResultTable;
  private List<DataTableSkill.ID>                                             m_affectionSkillIDList;
  private DataTableAssetManager<Sprite, DataTableSkill.ID>                    m_previewSpriteManager;
  /// <summary>
  /// Sorted skill IDs per buddy, indexed by (int)BuddyType and replaced each time that buddy's rows
  /// are built.
  /// </summary>
  private List<DataTableSkill.ID>[]                                           m_perBuddyAffectionSkillIDListArray;
  /// <summary>
  /// Tabs indexed like the content types; each carries the buddy's affection level and a changed
  /// mark.
  /// </summary>
  private UXHSkillBoardBuddyTab[]                                             m_buddyTabArray;

  [SerializeField]
  private UXDataTableText                                                     m_usernameText;
  [SerializeField]
  private UXHSkillBoardDetailPane                                             m_detailPane;

  private ComponentInstanceSingleAssetLoader<UXHSkillCheckPopUpPanel>         m_skillCheckPopUpPanelLoader;
  private UXHSkillCheckPopUpPanel                                             m_skillCheckPopUpPanel;
  private UXMenuPanelPopUpSequenceManager                                     m_popUpSequenceManager;

  /// <summary>
  /// The cast requires the master panel to be a ChapterHome; rows and confirms reach the buddy ID
  /// mapping and panel requests through it.
  /// </summary>
  public ChapterHome ChapterHomeMaster
  {
    get { return (ChapterHome)MasterPanel; }
  }

  static public ChapterHomeCharacterController.CharacterLayoutMode CharacterLayoutMode
  {
    get { return c_eCharacterLayoutMode; }
  }

  public DataTableSkill SkillTable
  {
    get { return m_skillTable; }
  }

  public DataTableAssetManager<Sprite, DataTableSkill.ID> PreviewSpriteManager
  {
    get { return m_previewSpriteManager; }
  }

  /// <summary>
  /// One content type, tab and row list per buddy; the loops over tabs, row data and the per-buddy
  /// arrays all use this count as their bound.
  /// </summary>
  protected override int ContentTypeCount
  {
    get { return 3; }
  }

  protected override BuddyType DefaultContentType
  {
    get { return BuddyType.A; }
  }

  /// <summary>
  /// Tab marks are refreshed on every content type change, since confirms can change the cached row
  /// states they summarize.
  /// </summary>
  protected override void DoOnSetContentTypeBeforeReplaceRowData(BuddyType _eContentType)
  {
    base.DoOnSetContentTypeBeforeReplaceRowData(_eContentType);

    RefreshBuddyTabIsChangedMarks();
  }

  /// <summary>
  /// Keeps the affection skills whose target buddy is this tab's buddy, sorts them by the table's
  /// index field and numbers the rows 0, 1, 2 in that order; e.g. skills with index 7 and 3 become
  /// row 0 (index 3) and row 1 (index 7).
  /// </summary>
  protected override void BuildRowDataForContentType(BuddyType _eBuddyType, List<ListDatum> _contentTypeRowData)
  {
    _ = DataTable.Instance;
    DataTableBuddy.ID eTargetBuddyID = ChapterHomeMaster.BuddyTypeToID(_eBuddyType);

    var skillIDList = m_affectionSkillIDList.Where((eID) => (eTargetBuddyID == m_skillTable.Data(eID).targetBuddyID.IntCast<DataTableBuddy.ID>())).OrderBy((eID) => (m_skillTable.Data(eID).index)).ToList();
    // Stored on every rebuild, replacing this buddy's previous list.
    m_perBuddyAffectionSkillIDListArray[(int)_eBuddyType] = skillIDList;

    int nListIdx = 0;
    foreach (var eSkillID in skillIDList)
      _contentTypeRowData.Add(new ListDatum(nListIdx++, this, eSkillID));
  }

  public List<DataTableSkill.ID>[] PerBuddyAffectionSkillIDListArray
  {
    get { return m_perBuddyAffectionSkillIDListArray; }
  }

  /// <summary>
  /// Sets each tab's mark when any of its rows has the changed mark cached, that is, when a skill
  /// is in the InProgress state; a tab whose row data is null keeps its previous mark.
  /// </summary>
  private void RefreshBuddyTabIsChangedMarks()
  {
    for (int ii = 0; ii < ContentTypeCount; ++ii)
    {
      bool bEligibleExists = false;
      List<ListDatum> contentTypeRowData = GetContentTypeRowData(ii);

      if (null != contentTypeRowData)
      {
        int nNumListItems = contentTypeRowData.Count;
        for (int jj = 0; jj < nNumListItems; ++jj)
        {
          if (contentTypeRowData[jj].CachedIsChangedMarkActive)
          {
            bEligibleExists = true;
            break;
          }
        }

        m_buddyTabArray[ii].IsChangedMarkActive = bEligibleExists;
      }
    }
  }

  /// <summary>
  /// False until OnCreate has made the tabs and after DoDispose; null tab entries are skipped.
  /// </summary>
  public bool DoesAnyBuddyHaveChangedMarkActive
  {
    get
    {
      if (null == m_buddyTabArray)
        return false;

      for (int ii = 0; ii < ContentTypeCount; ++ii)
      {
        if (null == m_buddyTabArray[ii])
          continue;

        if (m_buddyTabArray[ii].IsChangedMarkActive)
          return true;
      }

      return false;
    }
  }

  public UXHSkillBoardDetailPane DetailPane
  {
    get { return m_detailPane; }
  }

  /// <summary>
  /// Picks one of two help bar profiles by whether the detail pane reports the selected skill ready
  /// to unlock, so the pane has to be refreshed first for the choice to match the current row.
  /// </summary>
  public void RefreshHelpBarForDetailPaneState()
  {
    DataTableHelpBarProfile.ID eHelpBarProfileID = m_detailPane.IsReadyToUnlock 
      ? (DataTableHelpBarProfile.ID)0x24000410 
      : unchecked((DataTableHelpBarProfile.ID)(int)0xA469E710);

    PersistentUIControllerGF.ObjectInstance.HelpBar.Show(eHelpBarProfileID);
  }

  private void RefreshSkillCheckPopUpElement(int _nBuddyIdx, DataTableSkill.ID _eSkillID, AffectionSkillState _eAffectionSkillState)
  {
    UXHSkillCheckBuddyGroup skillCheckBuddyGroup = m_skillCheckPopUpPanel.GetBuddyGroup(_nBuddyIdx);
    if (null == skillCheckBuddyGroup)
      return;

    skillCheckBuddyGroup.RefreshElement(_eSkillID, _eAffectionSkillState, true);
  }

  /// <summary>
  /// Pushes every row's cached state into the matching buddy group of the pop-up, then updates that
  /// group's progress text once after all its rows; buddies without a group or without row data are
  /// skipped.
  /// </summary>
  private void RefreshSkillCheckPopUpPanelAll()
  {
    for (int ii = 0; ii < ContentTypeCount; ++ii)
    {
      UXHSkillCheckBuddyGroup skillCheckBuddyGroup = m_skillCheckPopUpPanel.GetBuddyGroup(ii);
      if (null == skillCheckBuddyGroup)
        continue;

      List<ListDatum> contentTypeRowData = GetContentTypeRowData(ii);

      if (null != contentTypeRowData)
      {
        int nNumListItems = contentTypeRowData.Count;
        for (int jj = 0; jj < nNumListItems; ++jj)
        {
          ListDatum hSkillBoardListDatum = contentTypeRowData[jj];
          skillCheckBuddyGroup.RefreshElement(hSkillBoardListDatum.SkillID, hSkillBoardListDatum.CachedAffectionSkillState, false);
        }

        skillCheckBuddyGroup.RefreshProgressText();
      }
    }
  }

  /// <summary>
  /// The skill ID is kept in GameManager so that DoOnShowStart can select it and show the unlock
  /// dialog when this panel shows again after the talk events; the panel then closes with
  /// AdvanceChapter.
  /// </summary>
  private void StartTalkEventUnlockSequence(DataTableSkill.ID _eUnlockSkillID, params DataTableTalkEvent.ID[] _eTalkEventIDs)
  {
    GameManager.Instance.UnlockAffectionSequenceSkillID = _eUnlockSkillID;
    ChapterHomeMaster.LockLoadIndependentTalkEventSequence(ChapterHome.EntryStateId.ReturnFromSkillBoardTalkEvent, _eTalkEventIDs);
    CloseAndQueueEndpointAction(eEndpointAction.AdvanceChapter);
  }

  /// <summary>
  /// The selected index is captured before the alert so the list can scroll back to the same row
  /// once the alert is confirmed. The callback refreshes tab marks because a confirm may have
  /// changed a row's state, restores the input blocked in OnItemConfirmedImmediate, and only then
  /// runs the optional follow-up.
  /// </summary>
  private void ShowDialogAndReturnToList(string _sDialogContent, Action _onCompleteAction = null)
  { 
    int nReselectDatumIdx = SelectedIndex;
    PersistentUIControllerGF.Instance.PersistentUIController.ShowAlert(
      _sDialogContent, 
      DataTableExtensions.GetLocalizedText(DataTableText.ID.General_Check), 
      (eConfirmSelection) => 
      {
        RefreshBuddyTabIsChangedMarks();
        AllowInput = true;
        SetScrollIndexWithoutSelectionSE(nReselectDatumIdx);
        _onCompleteAction?.Invoke();
      });
  }

  /// <summary>
  /// Builds the unlock message from the result's localized format. Mission, general and strengthen
  /// results fill {0} with the buddy name and {1} with the skill name, and gauge growth fills only
  /// the buddy name. Ninja technique unlocks use the skill's own dialog text instead of the format.
  /// Any other result logs an error and returns an empty string.
  /// </summary>
  private string ConstructSkillUnlockDialogContent(DataTableSkill.ID _eSkillID)
  {
    var skillData = m_skillTable.Data(_eSkillID);
    string sBuddyName = DataTableExtensions.GetLocalizedText(DataTableExtensions.GetNameTextID(skillData.targetBuddyID.IntCast<DataTableBuddy.ID>()));

    DataTableAffectionSkillResult.ID eResultID = skillData.unlockResultID.IntCast<DataTableAffectionSkillResult.ID>();
    string sTextFormat = DataTableExtensions.GetLocalizedText(m_affectionSkillResultTable.Data(eResultID).textID.IntCast<DataTableText.ID>());

    switch (eResultID)
    {
      case DataTableAffectionSkillResult.ID.MissionUnlock:
      case DataTableAffectionSkillResult.ID.GeneralUnlock:
      case DataTableAffectionSkillResult.ID.Strengthen:
        DataTableText.ID eNameTextID = skillData.nameTextID.IntCast<DataTableText.ID>();
        string sSkillName = DataTableExtensions.GetLocalizedText(eNameTextID);
        return string.Format(sTextFormat, sBuddyName, sSkillName);
      case DataTableAffectionSkillResult.ID.NinjaTechniqueUnlock:
        return DataTableExtensions.GetLocalizedText(skillData.ninjaTechniqueUnlockDialogTextID.IntCast<DataTableText.ID>());
      case DataTableAffectionSkillResult.ID.GaugeGrowth:
        return string.Format(sTextFormat, sBuddyName);
    }

    Debug.LogError($"Unsupported eResultID: {eResultID}!");
    return string.Empty;
  }

  /// <summary>
  /// After the dialog closes, the help bar is refreshed for the pane's new state, and when the
  /// skill's unlock tutorial page isn't NONE it goes through ShowTutorialIfNew, whose callback
  /// again restores input and the row scroll.
  /// </summary>
  private void ShowSkillUnlockDialogAndReturnToList(DataTableSkill.ID _eSkillID)
  {
    int nReselectDatumIdx = SelectedIndex;
    string sSkillUnlockDialogContent = ConstructSkillUnlockDialogContent(_eSkillID);
    ShowDialogAndReturnToList(
      sSkillUnlockDialogContent,
      () =>
      {
        RefreshHelpBarForDetailPaneState();
        DataTableTutorialPage.ID eTutorialPageID = (DataTableTutorialPage.ID)m_skillTable.Data(_eSkillID).unlockTutorialID;
        if (DataTableTutorialPage.ID.NONE != eTutorialPageID)
        {
          PersistentUIControllerGF.Instance.PersistentUIController.ShowTutorialIfNew(eTutorialPageID, null, (selection) =>
          {
            AllowInput = true;
            SetScrollIndexWithoutSelectionSE(nReselectDatumIdx);
          });
        }
      });
  }

  /// <summary>
  /// Read in OnCloseCompleted to choose what happens once the close finishes; it is set only
  /// through CloseAndQueueEndpointAction.
  /// </summary>
  private eEndpointAction     QueuedAction { get; set; }

  protected override System.Action OnCancelInputAction
  {
    get { return OnCancelInput; }
  }

  private void OnCancelInput()
  {
    CloseAndQueueEndpointAction(eEndpointAction.Back);
  }

  protected override System.Action OnTriangleInputAction
  {
    get { return OnTriangleInput; }
  }

  /// <summary>
  /// Opens the skill-check pop-up, whose groups RefreshSkillCheckPopUpPanelAll keeps in step with
  /// the rows.
  /// </summary>
  private void OnTriangleInput()
  {
    m_skillCheckPopUpPanel.PopUp();
  }

  /// <summary>
  /// Input stays blocked from here until a dialog or tutorial callback, or the unsupported-result
  /// branch, restores it; the talk event paths close the panel instead.
  /// </summary>
  protected override void OnItemConfirmedImmediate(int _nIdx)
  {
    UXSEPlayer.Play(UXSEPlayer.eSE.OK);
    AllowInput = false;
  }

  /// <summary>
  /// Runs after OnItemConfirmedImmediate. A pane that isn't ready to unlock only gets the
  /// conditions dialog and a return to the list.
  /// </summary>
  protected override void OnItemConfirmed(int _nIdx)
  {
    if (!m_detailPane.IsReadyToUnlock)
    {
      ShowDialogAndReturnToList(
        DataTableExtensions.GetLocalizedText(DataTableText.ID.SkillBoard_UnlockConditionsNotMetDialog), null);
      return;
    }

    // -------------------------
    var listDatum = GetRowDatum(_nIdx);

    DataTableSkill.ID eSkillID = listDatum.SkillID;
    var skillData = m_skillTable.Data(eSkillID);

    // Taken before the unlock is written, so it reflects the save data as it was when the confirm
    // started.
    bool bNoMissionSkillUnlockedAtConfirmStart = !SaveDataOrganizer.Instance.saveData.missionProgress.CalcIsAnySubMissionUnlocked();

    SaveDataOrganizer.Instance.saveData.playerBasic.SetSkillUnlock(eSkillID, true);
    // Recalculated after the save write, so the row's cached state reflects this unlock when the
    // marks and the pop-up are next refreshed.
    listDatum.RequestRecalcAffectionSkillState();

    // -------------------------
    bool bInvalidate = false;
    DataTableAffectionSkillResult.ID eResultID = skillData.unlockResultID.IntCast<DataTableAffectionSkillResult.ID>();
    switch (eResultID)
    {
      case DataTableAffectionSkillResult.ID.MissionUnlock:
        // With no sub mission unlocked yet, the Sub00A talk event plays and the panel closes.
        // Otherwise the mission select rows are rebuilt, then the dialog is shown: the rebuild
        // selects the hidden list's row, which would take the focus from the dialog's button.
        if (bNoMissionSkillUnlockedAtConfirmStart)
        {
          StartTalkEventUnlockSequence(eSkillID, DataTableTalkEvent.ID.Sub00A);
        }
        else
        {
          ChapterHomeMaster.RequestRebuildMissionSelectPanelContentTypeRowData();

          ShowSkillUnlockDialogAndReturnToList(eSkillID);
        }
        break;
      case DataTableAffectionSkillResult.ID.GeneralUnlock:
      case DataTableAffectionSkillResult.ID.NinjaTechniqueUnlock:
      case DataTableAffectionSkillResult.ID.Strengthen:
      case DataTableAffectionSkillResult.ID.GaugeGrowth:
        // With a start talk event the unlock plays as talk events, followed by the end event when
        // one is set; without a start event the result dialog is shown in place.
        DataTableTalkEvent.ID eSkillStartTalkEventID = skillData.startTalkEventID.IntCast<DataTableTalkEvent.ID>();

        if (DataTableTalkEvent.ID.NONE != eSkillStartTalkEventID)
        {
          DataTableTalkEvent.ID eSkillEndTalkEventID = skillData.endTalkEventID.IntCast<DataTableTalkEvent.ID>();

          if (DataTableTalkEvent.ID.NONE != eSkillEndTalkEventID)
          {
            StartTalkEventUnlockSequence(eSkillID, eSkillStartTalkEventID, eSkillEndTalkEventID);
          }
          else
          {
            StartTalkEventUnlockSequence(eSkillID, eSkillStartTalkEventID);
          }
        }
        else
        {
          ShowSkillUnlockDialogAndReturnToList(eSkillID);
        }
        break;
      default:
        {
          Debug.LogError($"Unsupported eResultID: {eResultID}!");
          bInvalidate = true;
        }
        break;
    }

    // Only the unsupported-result branch sets this; it gives input back and reselects the current
    // row, since no dialog or close follows that branch.
    if (bInvalidate)
    {
      AllowInput = true;
      SetScrollIndexWithoutSelectionSE(SelectedIndex);
    }

    // Runs after every branch above, so trophy progress advances for each confirm that passed the
    // readiness check. The per-buddy trophy is unlocked once every affection skill of that buddy
    // is unlocked.
    PlatformSpecificManager genericManager = PlatformSpecificGF.Instance.GenericManager;

    genericManager.AdvanceTrophy(DataTableTrophy.ID.UnlockAnySkillBoardSkill, 1, true);

    DataTableBuddy.ID eTargetBuddyOfUnlockedSkill = (DataTableBuddy.ID)skillData.targetBuddyID;
    if (DataTableExtensions.CalcHasUnlockedEveryAffectionSkillForBuddy(eTargetBuddyOfUnlockedSkill))
    {
      genericManager.UnlockAllSkillBoardSkillsForBuddyTrophy(eTargetBuddyOfUnlockedSkill);
    }
  }

  /// <summary>
  /// Snaps the detail pane to its current showing state without animation.
  /// </summary>
  protected override void DoOnForceSkipAnims()
  {
    m_detailPane.IsShowingInstant = m_detailPane.IsShowing;
  }

  /// <summary>
  /// Consumes the skill ID stored by StartTalkEventUnlockSequence, clearing it so later shows start
  /// normally.
  /// </summary>
  protected override void DoOnShowStart()
  {
    // -------------------------
    DataTableSkill.ID eUnlockingSequenceSkillID = DataTableSkill.ID.NONE;
    bool bIsInUnlockAffectionSkillSequence = GameManager.Instance.IsInUnlockAffectionSkillSequence;
    if (bIsInUnlockAffectionSkillSequence)
    {
      eUnlockingSequenceSkillID = GameManager.Instance.UnlockAffectionSequenceSkillID;
      GameManager.Instance.ClearUnlockAffectionSequenceSkillID();
    }

    // A stored ID means the panel is returning from an unlock sequence. The tabs are searched in
    // order for the row with that skill, and its tab and DynamicIndex become the entry selection.
    // If no row matches, an error is logged and the default tab with row 0 is used.
    bool bMustSelectButWasNone = DataTableSkill.ID.NONE != eUnlockingSequenceSkillID;
    int nEntryContentType = -1;
    if (bMustSelectButWasNone)
    {
      nEntryContentType = -1;
      SelectIndexOnShowStart = 0;

      // Dynamically select index of unlocked skill
      for (int ii = 0; ii < ContentTypeCount; ++ii)
      {
        List<ListDatum> contentTypeRowData = GetContentTypeRowData(ii);
        if (null != contentTypeRowData)
        {
          int nNumListData = contentTypeRowData.Count;
          for (int jj = 0; jj < nNumListData; ++jj)
          {
            ListDatum hSkillBoardListDatum = contentTypeRowData[jj];
            if (hSkillBoardListDatum.SkillID == eUnlockingSequenceSkillID)
            {
              nEntryContentType = ii;
              SelectIndexOnShowStart = hSkillBoardListDatum.DynamicIndex;
              break;
            }
          }

          if (-1 != nEntryContentType)
            break;
        }
      }

      if (-1 == nEntryContentType)
      {
        Debug.LogError($"Missing listDatum for eUnlockingSequenceSkillID: {eUnlockingSequenceSkillID}!");
      }
    }
    else
    {
      InternalTabField.SelectedTab = (int)DefaultContentType;
      SelectIndexOnShowStart = 0;
    }

    if (-1 != nEntryContentType)
      InternalTabField.SelectedTab = nEntryContentType;
    else
    {
      InternalTabField.SelectedTab = (int)DefaultContentType;
    }

    base.DoOnShowStart();
    // The opened list's selection is set without a change, so its skill is shown in the detail
    // pane here.
    ForceRefreshForSelectedIndex();

    ChapterHomeMaster.RequestChangeCharacterLayoutMode(c_eCharacterLayoutMode);
    m_detailPane.IsShowingInstant = false;
    m_detailPane.IsShowing = true;

    // Syncs the pop-up with the current row states on every show.
    RefreshSkillCheckPopUpPanelAll();

    // Shows the result dialog for a skill that was unlocked through talk events, on its reselected
    // row.
    if (bMustSelectButWasNone)
      ShowSkillUnlockDialogAndReturnToList(eUnlockingSequenceSkillID);

    // -------------------------
    m_bSkipTopTutorial = bMustSelectButWasNone;
  }
  /// <summary>
  /// Set on each show; when the show returns from an unlock sequence, OnEndAnim skips the usage
  /// tutorial pop-up sequence while the unlock dialog is up.
  /// </summary>
  private bool m_bSkipTopTutorial;

  protected override void OnEndAnim()
  {
    base.OnEndAnim();

    if (!m_bSkipTopTutorial)
      m_popUpSequenceManager.CheckStartPopUpSequence();
  }

  /// <summary>
  /// QueuedAction is set before Close so that OnCloseCompleted can act on it. Back also flushes the
  /// save data and defers the switch to panel 0, which OnCloseCompleted then executes;
  /// AdvanceChapter is handled only in OnCloseCompleted.
  /// </summary>
  private void CloseAndQueueEndpointAction(eEndpointAction _eQueuedAction)
  {
    QueuedAction = _eQueuedAction;
    if (QueuedAction == eEndpointAction.Back)
    {
      SaveDataOrganizer.Instance.RequestFlushLoadedSlotData();
      ChapterHomeMaster.RequestChangeActivePanelDeferred(0);
    }

    Close();
  }

  /// <summary>
  /// Hides the detail pane along with the panel.
  /// </summary>
  protected override void DoOnHide()
  {
    base.DoOnHide();

    m_detailPane.IsShowing = false;
  }

  protected override void OnCloseCompleted()
  {
    base.OnCloseCompleted();

    // Nothing, the property's default value, falls to the default branch and only logs an error.
    switch (QueuedAction)
    {
      case eEndpointAction.Back:
        ChapterHomeMaster.RequestExecuteDeferredChangePanel();
        break;
      case eEndpointAction.AdvanceChapter:
        ChapterHomeMaster.RequestAdvanceChapter();
        break;
      default:
        Debug.LogError($"Close completed with unsupported QueuedAction: {QueuedAction}!");
        break;
    }
  }

  /// <summary>
  /// Order matters here: ListDatum reads the skill table, and BuildRowDataForContentType filters
  /// the affection skill list and writes into the per-buddy array. All three must therefore exist
  /// before BuildContentTypeRowData runs.
  /// </summary>
  protected override void OnCreate()
  {
    base.OnCreate();

    DataTable dataTable = DataTable.Instance;
    m_skillTable = dataTable.GetTable<DataTableSkill>();
    m_affectionSkillResultTable = dataTable.GetTable<DataTableAffectionSkillResult>();

    // Every DataTableSkill.ID value for which IsAffectionSkill is true; all tabs draw their rows
    // from this set.
    m_affectionSkillIDList = EnumUtils.GetValues<DataTableSkill.ID>().Where((eID) => eID.IsAffectionSkill()).ToList();
    m_perBuddyAffectionSkillIDListArray = new List<DataTableSkill.ID>[ContentTypeCount];

    BuildContentTypeRowData();

    m_buddyTabArray = new UXHSkillBoardBuddyTab[ContentTypeCount];
    
    ParameterPlayerBasic hPlayerBasic = SaveDataOrganizer.Instance.saveData.playerBasic;
    for (int ii = 0; ii < ContentTypeCount; ++ii)
    {
      // Each tab is cast to UXHSkillBoardBuddyTab and gets the buddy's affection level from save
      // data, with the tab index ii used as the BuddyType.
      m_buddyTabArray[ii] = InternalTabField.GetTab(ii) as UXHSkillBoardBuddyTab;
      m_buddyTabArray[ii].AffectionLevel = hPlayerBasic.GetAffectionLevel((BuddyType)ii);
    }

    m_usernameText.Create();

    // Pop-up sequence limited to the skill board usage tutorial page; OnEndAnim checks it.
    m_popUpSequenceManager = UXMenuPanelPopUpSequenceManager.FactoryCreate(this, new List<DataTableTutorialPage.ID>(1) { DataTableTutorialPage.ID.SkillboardUsage });
  }

  protected override Func<CancellationToken, UniTask> AsyncInitFunc
  {
    get { return AsyncInit; }
  }

  /// <summary>
  /// Each step awaits the previous one on Update. The detail pane is created first, then the
  /// preview sprite manager, then the skill-check pop-up is loaded under the master's pop-up hanger
  /// and created. Only after all of that is the default tab selected.
  /// </summary>
  private async UniTask AsyncInit(CancellationToken _cancellationToken)
  {
    m_detailPane.Create(this);

    await UniTask.WaitUntil(() => m_detailPane.IsCreated,
      PlayerLoopTiming.Update, default(CancellationToken));

    // Preview sprites cover only affection skills, each loaded from the skill's preview image
    // address in the table.
    m_previewSpriteManager = new DataTableAssetManager<Sprite, DataTableSkill.ID>((_eID) => m_affectionSkillIDList.Contains(_eID),
                 (_eID) => m_skillTable.Data(_eID).previewImageAddress);

    await UniTask.WaitUntil(() => m_previewSpriteManager.IsAsyncInit,
        PlayerLoopTiming.Update, default(CancellationToken));

    // -------------------------
    m_skillCheckPopUpPanelLoader = new ComponentInstanceSingleAssetLoader<UXHSkillCheckPopUpPanel>();
    m_skillCheckPopUpPanelLoader.LoadAssetWithResourceID(DataTableResource.ID.UI_SKILLBOARDSKILLLIST, MasterPanel.PopUpPanelHanger);

    await UniTask.WaitUntil(() => !m_skillCheckPopUpPanelLoader.IsLoading, 
      PlayerLoopTiming.Update, default(CancellationToken));

    m_skillCheckPopUpPanel = m_skillCheckPopUpPanelLoader.Instance;
    m_skillCheckPopUpPanel.Create(this);

    // -------------------------
    SetContentType(DefaultContentType, true);
  }

  /// <summary>
  /// Disposes the owned objects and clears the references and lists before calling the base
  /// disposal last.
  /// </summary>
  protected override void DoDispose()
  {
    if (null != m_popUpSequenceManager)
    {
      m_popUpSequenceManager.Dispose();
      m_popUpSequenceManager = null;
    }

    m_skillCheckPopUpPanel = null;

    if (null != m_skillCheckPopUpPanelLoader)
    {
      m_skillCheckPopUpPanelLoader.Dispose();
      m_skillCheckPopUpPanelLoader = null;
    }

    if (null != m_detailPane)
    {
      m_detailPane.Dispose();
      m_detailPane = null;
    }

    if (null != m_usernameText)
    {
      m_usernameText.Dispose();
      m_usernameText = null;
    }

    if (null != m_buddyTabArray)
    {
      for(int ii = 0; ii < m_buddyTabArray.Length; ++ii)
        m_buddyTabArray[ii] = null;

      m_buddyTabArray = null;
    }
        
    if(null != m_perBuddyAffectionSkillIDListArray)
    {
      for (int ii = 0; ii < m_perBuddyAffectionSkillIDListArray.Length; ++ii)
      {
        if (null != m_perBuddyAffectionSkillIDListArray[ii])
        {
          m_perBuddyAffectionSkillIDListArray[ii].Clear();
          m_perBuddyAffectionSkillIDListArray[ii] = null;
        }
      }
      m_perBuddyAffectionSkillIDListArray = null;
    }
    
    if(null != m_previewSpriteManager)
    {
      m_previewSpriteManager.Dispose();
      m_previewSpriteManager = null;
    }
    
    if (null != m_affectionSkillIDList)
    {
      m_affectionSkillIDList.Clear();
      m_affectionSkillIDList = null;
    }
    m_affectionSkillResultTable = null;
    m_skillTable = null;

    base.DoDispose();
  }

  public enum eEndpointAction
  {
    Nothing,
    Back,
    AdvanceChapter,
  }

  /// <summary>
  /// Row for one skill. It caches the skill's affection state and changed mark, computed in the
  /// constructor and again on RequestRecalcAffectionSkillState.
  /// </summary>
  public sealed class ListDatum : UXListDatum
  {
    private UXHSkillBoardListPanel         m_master;
    private DataTableSkill.ID              m_eSkillID                      = DataTableSkill.ID.NONE;
    private DataTableSkill.DataPack        m_skillDatum;
    private AffectionSkillState            m_eCachedAffectionSkillState;
    private bool                           m_bCachedIsChangedMarkActive;

    public DataTableSkill.ID SkillID
    {
      get { return m_eSkillID; }
    }

    /// <summary>
    /// True when the ID matches either the skill's start or its end talk event.
    /// </summary>
    public bool IsTalkEventMatch(DataTableTalkEvent.ID _eTalkEventID)
    {
      if (_eTalkEventID == m_skillDatum.startTalkEventID.IntCast<DataTableTalkEvent.ID>())
        return true;

      if (_eTalkEventID == m_skillDatum.endTalkEventID.IntCast<DataTableTalkEvent.ID>())
        return true;

      return false;
    }

    public AffectionSkillState CachedAffectionSkillState
    {
      get { return m_eCachedAffectionSkillState; }
    }

    /// <summary>
    /// Locked while the buddy's saved affection level is below the skill's required level. At or
    /// above that level, the state is Complete if the skill is unlocked on the skill board and
    /// InProgress otherwise. E.g. required 3, level 5 and not unlocked gives InProgress, the only
    /// state that sets the changed mark.
    /// </summary>
    private void RecalcAffectionSkillState()
    {
      var eBuddyID = m_skillDatum.targetBuddyID.IntCast<DataTableBuddy.ID>();
      var eBuddyType = m_master.ChapterHomeMaster.BuddyIDToType(eBuddyID);
      int nRequiredAffectionLevel = m_skillDatum.affectionLevel;
      
      if (SaveDataOrganizer.Instance.saveData.playerBasic.GetAffectionLevel(eBuddyType) >= nRequiredAffectionLevel)
      {
        if (m_eSkillID.IsSkillBoardUnlocked())
          m_eCachedAffectionSkillState = AffectionSkillState.Complete;
        else
          m_eCachedAffectionSkillState = AffectionSkillState.InProgress;
      }
      else
        m_eCachedAffectionSkillState = AffectionSkillState.Locked;

      m_bCachedIsChangedMarkActive = (AffectionSkillState.InProgress == CachedAffectionSkillState);
    }

    public void RequestRecalcAffectionSkillState()
    {
      RecalcAffectionSkillState();
    }

    public bool CachedIsChangedMarkActive 
    { 
      get { return m_bCachedIsChangedMarkActive; } 
    }

    public ListDatum(int _nIndex, UXHSkillBoardListPanel _master, DataTableSkill.ID _eSkillID)
      : base(_nIndex)
    {
      m_master = _master;
      m_eSkillID = _eSkillID;
      m_skillDatum = m_master.SkillTable.Data(_eSkillID);

      RecalcAffectionSkillState();
    }

    /// <summary>
    /// Only UXHSkillBoardListItem targets are filled. The required level is shown only on Locked
    /// rows, and only InProgress rows can be confirmed.
    /// </summary>
    public override void Apply(UXListItem _target)
    {
      var target = _target as UXHSkillBoardListItem;
      if (null == target)
        return;

      target.Index = DynamicIndex;
      target.SetPreviewSprite(m_master.PreviewSpriteManager.GetAsset(SkillID));
      target.AffectionSkillState = CachedAffectionSkillState;
      if (AffectionSkillState.Locked == CachedAffectionSkillState)
        target.SetAffectionLevel(m_skillDatum.affectionLevel);
      target.IsChangedMarkActive = CachedIsChangedMarkActive;
      target.IsConfirmableDynamic = AffectionSkillState.InProgress == CachedAffectionSkillState;
    }

    /// <summary>
    /// The pane is refreshed first because the help bar choice reads its IsReadyToUnlock.
    /// </summary>
    public override void OnSelected()
    {
      m_master.DetailPane.Refresh(SkillID, CachedAffectionSkillState);
      m_master.RefreshHelpBarForDetailPaneState();
    }

    protected override void DoDispose()
    {
      m_master = null;
    }
  }
}
