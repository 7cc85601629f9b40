
/// <summary>
/// CHARA_EYESコマンド
/// </summary>
public sealed class TalkEventCommand_CHARA_EYES : TalkEventCommand_CHARA_ValidCharaAccess
{
    /// <summary>
    /// Parameter B is a facial expression that is applied to the eyes only.
    /// </summary>
    protected override ParameterType ParameterBType => ParameterType.FacialExpression;

    /// <summary>
    /// Sets only the eyes' expression. The mouth is changed separately by CHARA_MOUTH. Skipped
    /// without a controller.
    /// </summary>
    public override void StartExecution()
    {
        TalkEventExecutionController.CharacterType kType = CharacterType;
        TalkEventCharacterController ocCharaController = ExecutionController.GetCharacterController(kType);
        if (null == ocCharaController)
        {
            return;
        }
        MenuSceneCharacterController.FacialExpression kExpression = GetParameter<MenuSceneCharacterController.FacialExpression>(ParameterIndex.B);
        ocCharaController.SetFacialExpressionEyes(kExpression);
    }
}
