
/// <summary>
/// CHARA_POSEコマンド
/// </summary>
public sealed class TalkEventCommand_CHARA_POSE : TalkEventCommand_CHARA_ValidCharaAccess
{
    /// <summary>
    /// Parameter B is an act table ID.
    /// </summary>
    protected override ParameterType ParameterBType => ParameterType.DataTableActID;

    /// <summary>
    /// Requests the act on the character's controller. Does nothing if no controller is available.
    /// </summary>
    public override void StartExecution()
    {
        TalkEventExecutionController.CharacterType kType = CharacterType;
        TalkEventCharacterController ocCharaController = ExecutionController.GetCharacterController(kType);
        if (null == ocCharaController)
        {
            return;
        }
        App.DataTableAct.ID kActID = GetParameter<App.DataTableAct.ID>(ParameterIndex.B);
        ocCharaController.RequestSetAct(kActID, false, false);
    }
}
