using Cysharp.Threading.Tasks;

/// <summary>
/// CUE_ENDコマンド
/// </summary>
public sealed class TalkEventCommand_CUE_END : TalkEventCommandBase
{
    // Releases the sound sheets CUE_START loaded.
    public override void StartExecution() { App.Core.SoundPlayerGF.Instance.RequestUnloadSESheets(ExecutionController.CueSheetIDArray); }
}
