/*
 * Character viewer sub-panel of ChapterHome that shows one character in the Single layout. Each
 * submit press asks the master for a random voiced line. Those lines come from a per-character
 * statement dictionary that OnCreate builds with only statements flagged
 * isCharacterViewerSelectable. Cancel records a Back action, queues a deferred switch to the
 * master's previous panel and closes. OnCloseCompleted then executes that queued switch. DoDispose
 * hands the dictionary to ChapterHome to clear before dropping it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

using App;
using App.Core;

public sealed class UXHCharacterViewerPanel : UXSlavePanel
{
    //-------------------------------- Const -----------------------------
    private const ChapterHomeCharacterController.CharacterLayoutMode c_eCharacterLayoutMode = ChapterHomeCharacterController.CharacterLayoutMode.Single;

    //-------------------------------- Non-serialized --------------------
    private Dictionary<DataTableBattleCharacter.ID, List<DataTableVoicedStatement.ID>> m_voicedStatementDictionary;

    //-------------------------------- Properties --------------------
    /// <summary>
    /// Shortcut to the master with the master's data type.
    /// </summary>
    private ChapterHome ChapterHomeMaster
    {
        get { return (ChapterHome)MasterPanel; }
    }
    public static ChapterHomeCharacterController.CharacterLayoutMode CharacterLayoutMode
    {
        get { return c_eCharacterLayoutMode; }
    }
    /// <summary>
    /// Written just before Close and read in OnCloseCompleted. Until then it holds the enum
    /// default, Nothing (0).
    /// </summary>
    private eEndpointAction QueuedAction { get; set; }

    // Override from UXSlavePanel
    protected override Action OnSubmitInputAction
    {
        get
        {
            return this.OnSubmitInput;
        }
    }

    /// <summary>
    /// Action to take in response to player submit input.
    /// </summary>
    private void OnSubmitInput()
    {
        // Uses the filtered dictionary from OnCreate, so only viewer-selectable statements can be
        // picked.
        ChapterHomeMaster.RequestRandomVoicedStatementForActiveCharacter(m_voicedStatementDictionary, true, true);
    }

    // Override from UXSlavePanel
    protected override Action OnCancelInputAction
    {
        get
        {
            return this.OnCancelInput;
        }
    }

    /// <summary>
    /// Action to take in response to player cancel input.
    /// </summary>
    private void OnCancelInput()
    {
        CloseAndQueueEndpointAction(eEndpointAction.Back);
    }

    // Override from UXSlavePanel
    protected override void DoOnShowStart()
    {
        base.DoOnShowStart();

        // Show character layout
        ChapterHomeMaster.RequestChangeCharacterLayoutMode(ChapterHomeCharacterController.CharacterLayoutMode.Single);
    }

    private void CloseAndQueueEndpointAction(eEndpointAction _eQueuedAction)
    {
        QueuedAction = _eQueuedAction;
        switch (QueuedAction)
        {
        case eEndpointAction.Back:
            // The panel switch is only queued here; it is carried out in OnCloseCompleted through
            // RequestExecuteDeferredChangePanel, after this panel has finished closing.
            ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHomeMaster.PreviousPanel);
            break;
        }

        // Close must come after QueuedAction is set, because OnCloseCompleted reads it.
        Close();
    }

    // Override from UXSlavePanel
    protected override void OnCloseCompleted()
    {
        base.OnCloseCompleted();

        switch (QueuedAction)
        {
        case eEndpointAction.Back:
            ChapterHomeMaster.RequestExecuteDeferredChangePanel();
            break;
        default:
            // A close that does not go through CloseAndQueueEndpointAction leaves QueuedAction at
            // Nothing and lands here, so no panel change happens.
            Debug.LogErrorFormat("Close completed with unsupported QueuedAction: {0}!", QueuedAction);
            break;
        }
    }

    // Override from UXSlavePanel
    protected override void OnCreate()
    {
        base.OnCreate();

        // The predicate keeps only statements whose isCharacterViewerSelectable flag is set.
        this.m_voicedStatementDictionary = ChapterHomeMaster.CreateBattleCharacterStatementDict((statementDatum) => statementDatum.isCharacterViewerSelectable);
    }

    // Override from UXSlavePanel
    protected override Func<CancellationToken, UniTask> AsyncInitFunc
    {
        get
        {
            return this.AsyncInit;
        }
    }

    private async UniTask AsyncInit(CancellationToken _cancellationToken)
    {
        // Initialisation only waits for the master's screen title panel to load.
        await ChapterHomeMaster.LoadScreenTitlePanelTask();
    }

    // Override from UXSlavePanel
    protected override void DoDispose()
    {
        if (null != m_voicedStatementDictionary)
        {
            // The dictionary came from ChapterHomeMaster.CreateBattleCharacterStatementDict, so it
            // is cleared through ChapterHome rather than directly.
            ChapterHome.ClearBattleCharacterStatementDict(m_voicedStatementDictionary);
            m_voicedStatementDictionary = null;
        }

        base.DoDispose();
    }

    //-------------------------------- Nested Types --------------------------
    public enum eEndpointAction
    {
        Nothing = 0,
        Back,
    }
}
