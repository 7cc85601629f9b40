
/// <summary>
/// CUE_SHEETコマンド
/// </summary>
public sealed class TalkEventCommand_CUE_SHEET : TalkEventCommandBase
{
    /// <summary>
    /// Has no StartExecution override. It only carries a sound sheet ID for other code to read.
    /// </summary>
    protected override ParameterType ParameterAType => ParameterType.DataTableSESheetID;

    public App.DataTableSESheet.ID SheetID => GetParameter<App.DataTableSESheet.ID>(ParameterIndex.A);
}
