/// <summary>
/// Copies the Bool in parameter A into the controller flag that records whether this command wants
/// the help bar shown.
/// </summary>
public sealed class TalkEventCommand_SHOW_HELP_BAR : TalkEventCommandBase
{
    protected override TalkEventCommandBase.ParameterType ParameterAType => TalkEventCommandBase.ParameterType.Bool;

    public override void StartExecution()
    {
        ExecutionController.ShouldShowHelpBarFromCommand = GetParameter<bool>(TalkEventCommandBase.ParameterIndex.A);
    }
}
