using Cysharp.Threading.Tasks;

/// <summary>
/// CUE_STARTコマンド
/// </summary>
public sealed class TalkEventCommand_CUE_START : TalkEventCommandBase
{
    // Loads the sound sheets the script's CUE_SHEET rows name, and holds the script until they are in.
    public override void StartExecution() { App.Core.SoundPlayerGF.Instance.RequestLoadSESheets(ExecutionController.CueSheetIDArray); }

    protected override bool DoesExecutionBlock => true;

    protected override bool IsExecutionComplete => App.Core.SoundPlayerGF.Instance.AreSESheetsLoaded(ExecutionController.CueSheetIDArray);
}
