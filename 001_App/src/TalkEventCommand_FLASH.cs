/// <summary>
/// Reads an Int32 from parameter A, asks the execution controller to start a flash with it, and
/// blocks the talk event until the controller stops flashing.
/// </summary>
public sealed class TalkEventCommand_FLASH : TalkEventCommandBase
{
    protected override TalkEventCommandBase.ParameterType ParameterAType => TalkEventCommandBase.ParameterType.Int32;

    public override void StartExecution()
    {
        var flashParameter = GetParameter<int>(TalkEventCommandBase.ParameterIndex.A);
        ExecutionController.RequestStartFlash(flashParameter);
    }

    protected override bool DoesExecutionBlock => true;

    protected override bool IsExecutionComplete => !ExecutionController.IsFlashing;
}
