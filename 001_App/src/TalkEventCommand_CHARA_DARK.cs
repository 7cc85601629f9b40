
/// <summary>
/// CHARA_DARKコマンド
/// </summary>
public sealed class TalkEventCommand_CHARA_DARK : TalkEventCommand_CHARA_ValidCharaAccess
{
    /// <summary>
    /// Parameter B is passed to SetPalenessLevel.
    /// </summary>
    protected override ParameterType ParameterBType => ParameterType.FacialConditionLevel;

    /// <summary>
    /// Applies the paleness level. Does nothing if the character controller is not available.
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
        ocCharaController.SetPalenessLevel(kLevel);
    }
}
