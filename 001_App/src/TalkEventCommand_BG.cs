/*
 * BG command: on execution, passes the background table ID from parameter A to the execution
 * controller to set the background sprite.
 */
using UnityEngine;

/// <summary>
/// BGコマンド
/// </summary>
public sealed class TalkEventCommand_BG : TalkEventCommandBase
{
    protected override ParameterType ParameterAType => ParameterType.DataTableTalkEventBGID;

    public App.DataTableTalkEventBG.ID BGID => GetParameter<App.DataTableTalkEventBG.ID>(ParameterIndex.A);

    public override void StartExecution()
    {
        ExecutionController.SetBGImageSprite(BGID);
    }
}
