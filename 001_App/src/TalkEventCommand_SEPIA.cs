/// <summary>
/// Copies the Bool in parameter A into the execution controller's sepia flag, turning sepia on for
/// true and off for false.
/// </summary>
public sealed class TalkEventCommand_SEPIA : TalkEventCommandBase
{
    protected override TalkEventCommandBase.ParameterType ParameterAType => TalkEventCommandBase.ParameterType.Bool;

    public override void StartExecution()
    {
        var isSepiaEnabled = GetParameter<bool>(TalkEventCommandBase.ParameterIndex.A);
        ExecutionController.IsSepiaOn = isSepiaEnabled;
    }
}
