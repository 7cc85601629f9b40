/*
 * Pauses the command sequence for the duration in parameter A by restarting the controller's
 * shared sequential timer and blocking until it stops.
 */
using UnityEngine;

public sealed class TalkEventCommand_WAIT_TIME : TalkEventCommandBase
{
    //===========================================================
    #region Parameters

    protected sealed override TalkEventCommandBase.ParameterType ParameterAType
    {
        get { return TalkEventCommandBase.ParameterType.Float; }
    }
    #endregion // Parameters
    //===========================================================

    public override void StartExecution()
    {
        float fDuration = this.GetParameter<float>( ParameterIndex.A );

        // This is the same timer CHARA_TALK uses for its post-cancel window, so restarting it here
        // replaces whatever countdown it held.
        ExecutionController.CommandCommonSequentialTimerTask.RestartExec( fDuration );
    }

    protected sealed override bool DoesExecutionBlock
    {
        get { return true; }
    }
    protected sealed override bool IsExecutionComplete
    {
        get { return ! ExecutionController.CommandCommonSequentialTimerTask.IsRunning; }
    }
}
