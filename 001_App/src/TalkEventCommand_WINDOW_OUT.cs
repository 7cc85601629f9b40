/// <summary>
/// Stores the inverse of the Bool in parameter A, so true asks for the message window to be hidden
/// and false for it to be shown.
/// </summary>
public sealed class TalkEventCommand_WINDOW_OUT : TalkEventCommandBase
{
    protected override TalkEventCommandBase.ParameterType ParameterAType => TalkEventCommandBase.ParameterType.Bool;

    public override void StartExecution()
    {
        var isWindowOut = GetParameter<bool>(TalkEventCommandBase.ParameterIndex.A);
        ExecutionController.ShouldShowMessageWindowFromWindowOut = !isWindowOut;
    }
}
