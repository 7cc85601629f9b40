/*
 * Shows a still image: the sprite from parameter A is set first, then the still is marked active.
 * STILL_OFF only clears that flag.
 */
using UnityEngine;

/// <summary>
/// STILLコマンド
/// </summary>
public sealed class TalkEventCommand_STILL : TalkEventCommandBase
{
    protected override ParameterType ParameterAType => ParameterType.DataTableTalkEventStillID;

    public App.DataTableTalkEventStill.ID StillID => GetParameter<App.DataTableTalkEventStill.ID>(ParameterIndex.A);

    public override void StartExecution()
    {
        ExecutionController.SetStillImageSprite(StillID);
        ExecutionController.IsStillImageActive = true;
    }
}
