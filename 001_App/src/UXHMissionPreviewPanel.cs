/*
 * Previews the mission ChapterHome has in focus and lets the player pick a difficulty before
 * starting it. AsyncInit waits for the master's title and map background panels, creates the
 * preview pane, difficulty selector and buddy item widgets, then waits until the pane and selector
 * report created. Each show refreshes for the focal mission and the equipped items and opens the
 * selector. Every input that leaves the panel records an endpoint action and closes the selector
 * and the panel; OnCloseCompleted then carries the action out, as a deferred panel change for back
 * or buddy item select, or as a chapter advance after submit locked the mission sequence.
 */
using System;
using System.Threading;
using App;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;

/// <summary>
/// The focal mission's preview before it starts: its picture, texts, rank, sub-ranks and treasure
/// for the chosen difficulty, and the equipped buddy items. L1/R1 change the difficulty among the
/// ones the progress has opened; submit starts the mission on it; square opens the buddy item
/// select; cancel goes back to mission select.
/// </summary>
public sealed class UXHMissionPreviewPanel : UXSlavePanel
{
    /// <summary>
    /// The layout this panel asks ChapterHome for on each show; the static CharacterLayoutMode
    /// exposes it.
    /// </summary>
    private const ChapterHomeCharacterController.CharacterLayoutMode c_eCharacterLayoutMode = ChapterHomeCharacterController.CharacterLayoutMode.None;

    /// <summary>
    /// Step order for L1/R1; index 0 is the fallback when the chosen difficulty is not opened for
    /// the focal mission.
    /// </summary>
    private static readonly DataTableDifficulty.ID[] s_difficultyIDArray =
    {
        DataTableDifficulty.ID.Normal,
        DataTableDifficulty.ID.Hard,
        DataTableDifficulty.ID.Demonic,
    };

    [SerializeField]
    private UXHMissionPreviewPane m_previewPane;

    [SerializeField]
    private UXHDifficultySelectController m_difficultySelectController;

    /// <summary>
    /// One widget per buddy item slot, in slot order.
    /// </summary>
    [SerializeField]
    private UXHBuddyItemWidget[] m_buddyItemWidgetArray;

    /// <summary>
    /// Kept across shows and missions, so the last choice stays when the next mission has it
    /// opened.
    /// </summary>
    private DataTableDifficulty.ID m_eSelectedDifficultyID = DataTableDifficulty.ID.Normal;

    public DataTableDifficulty.ID SelectedDifficultyID => m_eSelectedDifficultyID;

    public static ChapterHomeCharacterController.CharacterLayoutMode CharacterLayoutMode => c_eCharacterLayoutMode;

    /// <summary>
    /// A direct cast, so it throws if the master panel is not a ChapterHome.
    /// </summary>
    private ChapterHome ChapterHomeMaster => (ChapterHome)MasterPanel;

    /// <summary>
    /// Nothing until the first close request; read in OnCloseCompleted.
    /// </summary>
    private eEndpointAction QueuedAction { get; set; }

    private MissionProgress MissionProgress => CartridgeBase<SaveDataOrganizer>.Instance.saveData.missionProgress;

    #region Mission & Difficulty

    public void RequestRefreshForMissionImageEarly(DataTableMission.ID _eMissionID)
    {
        if (DataTableMission.ID.NONE == _eMissionID) return;
        // Requests before AsyncInit has created the pane are dropped.
        if (!m_previewPane.IsCreated) return;

        m_previewPane.RefreshMissionImageEarly(_eMissionID);
    }

    private bool IsDifficultyOpened(DataTableDifficulty.ID _eDifficultyID)
    {
        return MissionProgress.IsOpenedMission(ChapterHomeMaster.FocalMissionID, _eDifficultyID);
    }

    /// <summary>
    /// Moves to the next (or previous) opened difficulty; at either end nothing changes.
    /// </summary>
    private void StepDifficulty(bool _bForward)
    {
        // Walks from the current index toward one end and takes the first opened difficulty.
        // Example: Normal selected, Hard closed, Demonic opened, forward: index 1 is skipped,
        // index 2 is chosen and the sound plays. With none found, no sound and no change.
        int nIdx = Array.IndexOf(s_difficultyIDArray, m_eSelectedDifficultyID);
        int nStep = _bForward ? 1 : -1;

        for (int i = nIdx + nStep; i >= 0 && i < s_difficultyIDArray.Length; i += nStep)
        {
            if (IsDifficultyOpened(s_difficultyIDArray[i]))
            {
                UXSEPlayer.Play(UXSEPlayer.eSE.ChangeValue);
                SetDifficulty(s_difficultyIDArray[i]);
                return;
            }
        }
    }

    private void SetDifficulty(DataTableDifficulty.ID _eDifficultyID)
    {
        m_eSelectedDifficultyID = _eDifficultyID;
        m_previewPane.RefreshForDifficulty(_eDifficultyID);
    }

    /// <summary>
    /// The last chosen difficulty stays when this mission has it opened; otherwise the initial one.
    /// </summary>
    private void RefreshForFocalMission()
    {
        DataTableMission.ID eMissionID = ChapterHomeMaster.FocalMissionID;
        m_previewPane.RefreshForMission(eMissionID);

        // Example: Hard was chosen on an earlier mission and the focal mission has only Normal
        // opened, so the choice falls back to Normal.
        if (!IsDifficultyOpened(m_eSelectedDifficultyID))
        {
            m_eSelectedDifficultyID = s_difficultyIDArray[0];
        }
        // Runs even when the difficulty is unchanged, so the pane always refreshes for the new
        // mission.
        SetDifficulty(m_eSelectedDifficultyID);
    }

    public void RefreshBuddyItemWidgetContent()
    {
        if (null == m_buddyItemWidgetArray) return;

        GameManager gameManager = CartridgeBase<GameManager>.Instance;
        for (int i = 0; i < m_buddyItemWidgetArray.Length; ++i)
        {
            // Widget i shows the item in equip slot i; the number of slots read follows the array
            // length.
            m_buddyItemWidgetArray[i].RefreshForBuddyItem(gameManager.GetEquippedBuddyItem(i));
        }
    }

    #endregion

    #region UI Event Responders

    protected override Action OnSubmitInputAction => OnSubmitInput;
    protected override Action OnCancelInputAction => OnCancelInput;
    protected override Action OnSquareInputAction => OnSquareInput;
    protected override Action OnL1InputAction => () => StepDifficulty(false);
    protected override Action OnR1InputAction => () => StepDifficulty(true);

    private void OnSubmitInput()
    {
        // Without a valid focal mission or an opened difficulty, submit does nothing: no sound,
        // and the panel stays.
        if (!ChapterHomeMaster.HasValidFocalMissionID) return;
        if (!IsDifficultyOpened(m_eSelectedDifficultyID)) return;

        UXSEPlayer.Play(UXSEPlayer.eSE.OK);
        // Locked before closing so OnCloseCompleted can advance the chapter into this mission and
        // difficulty.
        ChapterHomeMaster.LockLoadMissionSequence(ChapterHomeMaster.FocalMissionID, m_eSelectedDifficultyID);
        CloseAndQueueEndpointAction(eEndpointAction.AdvanceChapter);
    }

    private void OnCancelInput()
    {
        UXSEPlayer.Play(UXSEPlayer.eSE.Cancel);
        CloseAndQueueEndpointAction(eEndpointAction.Back);
    }

    private void OnSquareInput()
    {
        UXSEPlayer.Play(UXSEPlayer.eSE.OK);
        CloseAndQueueEndpointAction(eEndpointAction.BuddyItemSelect);
    }

    #endregion

    #region App Flow

    public enum eEndpointAction
    {
        Nothing,
        Back,
        BuddyItemSelect,
        AdvanceChapter,
    }

    private void CloseAndQueueEndpointAction(eEndpointAction _eQueuedAction)
    {
        QueuedAction = _eQueuedAction;

        switch (QueuedAction)
        {
        case eEndpointAction.Back:
            // Only Back and BuddyItemSelect stage a panel change here; it is carried out after
            // closing ends.
            ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.MissionSelect);
            break;
        case eEndpointAction.BuddyItemSelect:
            ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.BuddyItemSelect);
            break;
        }

        // The selector is closed together with the panel.
        m_difficultySelectController.IsOpen = false;
        Close();
    }

    protected override void OnCloseCompleted()
    {
        base.OnCloseCompleted();

        // The queued action runs only after closing ends, so the next panel or the chapter advance
        // begins once this panel has closed.
        switch (QueuedAction)
        {
        case eEndpointAction.Back:
        case eEndpointAction.BuddyItemSelect:
            ChapterHomeMaster.RequestExecuteDeferredChangePanel();
            break;
        case eEndpointAction.AdvanceChapter:
            // The mission's scene progress sequence was created on submit.
            ChapterHomeMaster.RequestAdvanceChapter();
            break;
        default:
            // Nothing, or a close begun without a queued action, ends here with only a log.
            Debug.LogError($"Close completed with unsupported QueuedAction: {QueuedAction}!");
            break;
        }
    }

    protected override void DoOnShowStart()
    {
        base.DoOnShowStart();

        // Layout and map background are requested on every show, before the content refreshes.
        ChapterHomeMaster.RequestChangeCharacterLayoutMode(c_eCharacterLayoutMode);
        ChapterHomeMaster.RequestShowMapBackgroundPanel(true);

        RefreshForFocalMission();
        RefreshBuddyItemWidgetContent();

        // Opened last, after the content for the focal mission is in place.
        m_difficultySelectController.IsOpen = true;
    }

    #endregion

    #region Init & Dispose

    protected override Func<CancellationToken, UniTask> AsyncInitFunc => AsyncInit;

    private async UniTask AsyncInit(CancellationToken _cancellationToken)
    {
        // Awaited in turn: the title panel, then the map background.
        await ChapterHomeMaster.LoadScreenTitlePanelTask();
        await ChapterHomeMaster.LoadWorldMapBackgroundPanelTask();

        m_previewPane.Create(ChapterHomeMaster);
        m_difficultySelectController.Create();
        if (null != m_buddyItemWidgetArray)
        {
            // The widgets are created but not waited for; only the pane and the selector gate the
            // end of init.
            foreach (var widget in m_buddyItemWidgetArray) widget.Create();
        }

        // Cancelling the token ends this wait by cancellation instead of completion.
        await UniTask.WaitUntil(() => m_previewPane.IsCreated && m_difficultySelectController.IsCreated, PlayerLoopTiming.Update, _cancellationToken);
    }

    protected override void DoDispose()
    {
        // Disposed in the reverse of creation: widgets, then selector, then pane.
        if (null != m_buddyItemWidgetArray)
        {
            foreach (var widget in m_buddyItemWidgetArray)
            {
                if (null != widget) widget.Dispose();
            }
            m_buddyItemWidgetArray = null;
        }

        if (null != m_difficultySelectController)
        {
            m_difficultySelectController.Dispose();
            m_difficultySelectController = null;
        }

        if (null != m_previewPane)
        {
            m_previewPane.Dispose();
            m_previewPane = null;
        }

        base.DoDispose();
    }

    #endregion
}
