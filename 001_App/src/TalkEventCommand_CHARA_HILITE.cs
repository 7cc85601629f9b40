
/// <summary>
/// CHARA_HILITEコマンド
/// </summary>
public sealed class TalkEventCommand_CHARA_HILITE : TalkEventCommand_CHARA_ValidCharaAccess
{
    /// <summary>
    /// Parameter B is an eyes state rather than a facial expression.
    /// </summary>
    protected override ParameterType ParameterBType => ParameterType.EyesState;

    /// <summary>
    /// Passes the eyes state to SetEyesState. Does nothing if the character controller is not
    /// available.
    /// </summary>
    public override void StartExecution()
    {
        TalkEventExecutionController.CharacterType kType = CharacterType;
        TalkEventCharacterController ocCharaController = ExecutionController.GetCharacterController(kType);
        if (null == ocCharaController)
        {
            return;
        }
        MenuSceneCharacterController.EyesState kPaint = GetParameter<MenuSceneCharacterController.EyesState>(ParameterIndex.B);
        ocCharaController.SetEyesState(kPaint);
    }
}
