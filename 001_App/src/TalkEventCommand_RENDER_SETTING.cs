/*
 * Passes the render setting ID read from parameter A to the execution controller as a request when
 * the command starts, with no completion condition of its own.
 */
using App;

public sealed class TalkEventCommand_RENDER_SETTING : TalkEventCommandBase
{
    protected override TalkEventCommandBase.ParameterType ParameterAType => TalkEventCommandBase.ParameterType.DataTableTalkEventRenderSettingID;

    public DataTableTalkEventRenderSetting.ID RenderSettingID
    {
        get { return GetParameter<DataTableTalkEventRenderSetting.ID>(TalkEventCommandBase.ParameterIndex.A); }
    }

    public override void StartExecution()
    {
        ExecutionController.RequestSetRenderSetting(RenderSettingID);
    }
}
