/*
 * Asks the execution controller to stop the quake started by QUAKE; it takes no parameters.
 */
using UnityEngine;

public sealed class TalkEventCommand_QUAKE_STOP : TalkEventCommandBase
{
    //===========================================================

    public override void StartExecution()
    {
        ExecutionController.RequestStopQuake();
    }
}
