using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using App;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;

/// <summary>
/// The camp's mission list, one tab for the main missions and one for the sub missions, each
/// listing the missions the progress has opened, in their order. Selecting a row makes it the
/// focal mission and shows its world map; confirming goes to the mission preview; cancel goes back
/// to the camp top.
/// </summary>
public sealed class UXHMissionSelectPanel : UXJKSMultiContentListPanel<UXHMissionSelectPanel.ContentType, UXHMissionSelectPanel.ListDatum>
{
    private const ChapterHomeCharacterController.CharacterLayoutMode c_eCharacterLayoutMode = ChapterHomeCharacterController.CharacterLayoutMode.None;

    public static ChapterHomeCharacterController.CharacterLayoutMode CharacterLayoutMode => c_eCharacterLayoutMode;

    private ChapterHome ChapterHomeMaster => (ChapterHome)MasterPanel;

    private eEndpointAction QueuedAction { get; set; }

    #region Content Type

    /// <summary>
    /// Count must stay last. Tab order matches this order.
    /// </summary>
    public enum ContentType
    {
        Main,
        Sub,
        Count
    }

    protected override int ContentTypeCount => (int)ContentType.Count;
    protected override ContentType DefaultContentType => ContentType.Main;

    private static ContentType GetContentTypeForMission(DataTableMission.ID _eMissionID)
    {
        return _eMissionID.IsSubScenario() ? ContentType.Sub : ContentType.Main;
    }

    /// <summary>
    /// Debug missions never show; the others show once opened on the initial difficulty, sorted by
    /// their order index.
    /// </summary>
    protected override void BuildRowDataForContentType(ContentType _eContentType, List<ListDatum> _contentTypeRowData)
    {
        DataTableMission missionTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableMission>();
        MissionProgress missionProgress = CartridgeBase<SaveDataOrganizer>.Instance.saveData.missionProgress;

        List<DataTableMission.ID> missionIDList = EnumUtils.GetValues<DataTableMission.ID>().Where(eID =>
            DataTableMission.ID.NONE != eID &&
            !missionTable.Data(eID).debugMission &&
            _eContentType == GetContentTypeForMission(eID) &&
            missionProgress.IsOpenedMissionOnInitialDifficulty(eID)).ToList();

        missionIDList.Sort((eX, eY) => missionTable.Data(eX).orderIndex - missionTable.Data(eY).orderIndex);

        for (int i = 0; i < missionIDList.Count; ++i)
        {
            _contentTypeRowData.Add(new ListDatum(i, this, missionIDList[i]));
        }
    }

    /// <summary>
    /// Builds the lists again from the progress (a skill may have opened a sub mission) and shows
    /// the active tab's list.
    /// </summary>
    public void RequestRebuildContentTypeRowData()
    {
        BuildContentTypeRowData();
        SetContentType(ActiveContentType, true);
    }

    /// <summary>
    /// A tab with no opened mission (the sub missions before any is opened) keeps the current list.
    /// The switched list's selection is set without a change, so its row is announced as the focal mission.
    /// </summary>
    protected override void OnTabChanged(int _nTabIdx)
    {
        List<ListDatum> rowData = GetContentTypeRowData(_nTabIdx);
        if (null == rowData || 0 == rowData.Count)
        {
            return;
        }

        base.OnTabChanged(_nTabIdx);
        ForceRefreshForSelectedIndex();
    }

    /// <summary>
    /// Switches to the focal mission's tab and puts the cursor on it.
    /// </summary>
    private void SelectFocalMission()
    {
        if (!ChapterHomeMaster.HasValidFocalMissionID)
        {
            // The opened list's selection, set without a change and so unannounced, becomes the focal mission.
            ForceRefreshForSelectedIndex();
            return;
        }

        DataTableMission.ID eFocalMissionID = ChapterHomeMaster.FocalMissionID;
        ContentType eContentType = GetContentTypeForMission(eFocalMissionID);

        SetContentType(eContentType, true);
        SetScrollIndex(SearchListDynamicIndex(eContentType, datum => eFocalMissionID == datum.MissionID));
    }

    #endregion

    #region List Data

    public sealed class ListDatum : UXListDatum
    {
        private UXHMissionSelectPanel m_master;
        private DataTableMission.ID m_eMissionID;

        public DataTableMission.ID MissionID => m_eMissionID;

        public ListDatum(int _nIndex, UXHMissionSelectPanel _master, DataTableMission.ID _eMissionID) : base(_nIndex)
        {
            m_master = _master;
            m_eMissionID = _eMissionID;
        }

        /// <summary>
        /// The row shows the mission's name; the badge marks a mission not yet cleared on the
        /// initial difficulty.
        /// </summary>
        public override void Apply(UXListItem _target)
        {
            UXJKSCommonListItem target = _target as UXJKSCommonListItem;
            if (null == target) { return; }

            target.Index = DynamicIndex;

            DataTableMission.DataPack missionDatum = CartridgeBase<DataTable>.Instance.GetTable<DataTableMission>().Data(m_eMissionID);
            target.SetNameText(EnumUtils.IntCast<DataTableText.ID>(missionDatum.missionName).GetLocalizedText());

            MissionProgress missionProgress = CartridgeBase<SaveDataOrganizer>.Instance.saveData.missionProgress;
            target.IsBadgeActive = !missionProgress.IsMissionClearedOnInitialDifficulty(m_eMissionID);
        }

        public override void OnSelected()
        {
            if (m_master.IsReplacingContentType)
            {
                return;
            }

            m_master.OnMissionSelected(m_eMissionID);
        }

        protected override void DoDispose()
        {
            m_master = null;
        }
    }

    private void OnMissionSelected(DataTableMission.ID _eMissionID)
    {
        ChapterHomeMaster.FocalMissionID = _eMissionID;

        var worldMapBackgroundPanel = ChapterHomeMaster.WorldMapBackgroundPanel;
        if (null != worldMapBackgroundPanel && worldMapBackgroundPanel.IsCreated)
        {
            worldMapBackgroundPanel.RequestShowWorldMapForMission(_eMissionID);
        }
    }

    #endregion

    #region UI Event Responders

    protected override Action OnCancelInputAction => OnCancelInput;

    private void OnCancelInput()
    {
        UXSEPlayer.Play(UXSEPlayer.eSE.Cancel);
        CloseAndQueueEndpointAction(eEndpointAction.Back);
    }

    protected override void OnItemConfirmedImmediate(int _nIdx)
    {
        UXSEPlayer.Play(UXSEPlayer.eSE.OK);
        AllowInput = false;
    }

    protected override void OnItemConfirmed(int _nIdx)
    {
        ListDatum datum = GetRowDatum(_nIdx);
        ChapterHomeMaster.FocalMissionID = datum.MissionID;

        CloseAndQueueEndpointAction(eEndpointAction.MissionPreview);
    }

    #endregion

    #region App Flow

    public enum eEndpointAction
    {
        Nothing,
        Back,
        MissionPreview,
    }

    private void CloseAndQueueEndpointAction(eEndpointAction _eQueuedAction)
    {
        QueuedAction = _eQueuedAction;

        switch (QueuedAction)
        {
        case eEndpointAction.Back:
            ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.CampTop);
            break;
        case eEndpointAction.MissionPreview:
            ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.MissionPreview);
            break;
        }

        Close();
    }

    protected override void OnCloseCompleted()
    {
        base.OnCloseCompleted();

        switch (QueuedAction)
        {
        case eEndpointAction.Back:
            // The world map belongs to mission select and the preview; the camp has its own view.
            ChapterHomeMaster.RequestShowMapBackgroundPanel(false);
            ChapterHomeMaster.RequestExecuteDeferredChangePanel();
            break;
        case eEndpointAction.MissionPreview:
            ChapterHomeMaster.RequestExecuteDeferredChangePanel();
            break;
        default:
            Debug.LogError($"Close completed with unsupported QueuedAction: {QueuedAction}!");
            break;
        }
    }

    protected override void DoOnShowStart()
    {
        // The list's reset on show is announced and would make its row the focal mission, so the focal row is found first.
        SetSelectIndexOnShowStartForPredicate(datum => ChapterHomeMaster.FocalMissionID == datum.MissionID);
        base.DoOnShowStart();

        ChapterHomeMaster.RequestChangeCharacterLayoutMode(c_eCharacterLayoutMode);
        ChapterHomeMaster.RequestShowMapBackgroundPanel(true);

        SelectFocalMission();
    }

    #endregion

    #region Init & Dispose

    protected override Func<CancellationToken, UniTask> AsyncInitFunc => AsyncInit;

    private async UniTask AsyncInit(CancellationToken _cancellationToken)
    {
        await ChapterHomeMaster.LoadScreenTitlePanelTask();
        await ChapterHomeMaster.LoadWorldMapBackgroundPanelTask();

        await UniTask.WaitUntil(() => CartridgeBase<DataTable>.isInstancing, PlayerLoopTiming.Update, _cancellationToken);
        await UniTask.WaitUntil(() => CartridgeBase<DataTable>.Instance.IsReady(), PlayerLoopTiming.Update, _cancellationToken);
        await UniTask.WaitUntil(() => CartridgeBase<SaveDataOrganizer>.isInstancing, PlayerLoopTiming.Update, _cancellationToken);
        await UniTask.WaitUntil(() => CartridgeBase<SaveDataOrganizer>.Instance.IsReady(), PlayerLoopTiming.Update, _cancellationToken);

        BuildContentTypeRowData();
        SetContentType(DefaultContentType, true);
    }

    #endregion
}
