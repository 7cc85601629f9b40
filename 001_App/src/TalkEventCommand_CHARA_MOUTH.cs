
/// <summary>
/// CHARA_MOUTHコマンド
/// </summary>
public sealed class TalkEventCommand_CHARA_MOUTH : TalkEventCommand_CHARA_ValidCharaAccess
{
    /// <summary>
    /// Parameter B is a facial expression that is applied to the mouth only.
    /// </summary>
    protected override ParameterType ParameterBType => ParameterType.FacialExpression;

    /// <summary>
    /// Sets only the mouth's expression. The eyes are changed by CHARA_EYES. Skipped without a
    /// controller.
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
        ocCharaController.SetFacialExpressionMouth(kExpression);
    }
}
