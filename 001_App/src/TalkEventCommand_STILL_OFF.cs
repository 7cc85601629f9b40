
/// <summary>
/// STILL_OFFコマンド
/// </summary>
public sealed class TalkEventCommand_STILL_OFF : TalkEventCommandBase
{
    /// <summary>
    /// Clears only the active flag. The assigned still sprite is left in place.
    /// </summary>
    public override void StartExecution()
    {
        ExecutionController.IsStillImageActive = false;
    }
}
