using App.DataTableTalkEventCommand;
using App.DataTableSESheet;
using X2Audio;
using Cysharp.Threading.Tasks;

/// <summary>
/// CUE_STARTコマンド
/// </summary>
public sealed class TalkEventCommand_CUE_START : TalkEventCommandBase
{
}
