/*
 * Turns off lip sync on the execution controller; the next CHARA_TALK plays its voice without lip
 * sync and then turns it back on.
 */
using UnityEngine;

using Rensaren.GameFrame;

using App.Core;

public sealed class TalkEventCommand_MOUTH_STOP : TalkEventCommandBase
{
    //===========================================================

    public override void StartExecution()
    {
        ExecutionController.IsLipSyncEnabled = false;
    }
}
