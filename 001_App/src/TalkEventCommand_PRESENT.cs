/*
 * Shows a present through the execution controller, blocks until the present stops playing, and
 * clears it when execution ends.
 */
using App;

public sealed class TalkEventCommand_PRESENT : TalkEventCommandBase
{
    protected override TalkEventCommandBase.ParameterType ParameterAType => TalkEventCommandBase.ParameterType.DataTableTalkEventPresentID;

    public DataTableTalkEventPresent.ID PresentID
    {
        get { return GetParameter<DataTableTalkEventPresent.ID>(TalkEventCommandBase.ParameterIndex.A); }
    }

    public override void StartExecution()
    {
        ExecutionController.RequestShowPresent();
    }

    protected override bool DoesExecutionBlock => true;

    protected override bool IsExecutionComplete => !ExecutionController.IsPresentPlaying;

    public override void CancelExecution()
    {
        // Forcing the playing flag off makes IsExecutionComplete true without waiting for the
        // present to finish.
        ExecutionController.IsPresentPlaying = false;
    }

    public override void EndExecution()
    {
        ExecutionController.RequestClearPresent();
    }
}
