using Cysharp.Threading.Tasks;

/// <summary>
/// CUE_ENDコマンド
/// </summary>
public sealed class TalkEventCommand_CUE_END : TalkEventCommandBase
{
}
