
/// <summary>
/// CHARA_BLUSHコマンド
/// </summary>
public sealed class TalkEventCommand_CHARA_BLUSH : TalkEventCommand_CHARA_ValidCharaAccess
{
    /// <summary>
    /// Parameter B is the blush level.
    /// </summary>
    protected override ParameterType ParameterBType => ParameterType.FacialConditionLevel;

    /// <summary>
    /// Sets the character's blush level. Does nothing if the character controller is not available.
    /// </summary>
    public override void StartExecution()
    {
        TalkEventExecutionController.CharacterType kType = CharacterType;
        TalkEventCharacterController ocCharaController = ExecutionController.GetCharacterController(kType);
        if (null == ocCharaController)
        {
            return;
        }
        MenuSceneCharacterController.FacialConditionLevel kLevel = GetParameter<MenuSceneCharacterController.FacialConditionLevel>(ParameterIndex.B);
        ocCharaController.SetBlushLevel(kLevel);
    }
}
