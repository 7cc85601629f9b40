using Cysharp.Threading.Tasks;

/// <summary>
/// CUE_STARTコマンド
/// </summary>
public sealed class TalkEventCommand_CUE_START : TalkEventCommandBase
{
}
