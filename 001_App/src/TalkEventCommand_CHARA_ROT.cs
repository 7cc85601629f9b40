/*
 * Sets all three local Euler angles of a character at once from B, C and D, with no animation,
 * unlike the timed CHARA_*_MOVE commands. The previous rotation is replaced entirely. Nothing
 * happens if the character's controller is not available.
 */
using UnityEngine;

/// <summary>
/// CHARA_ROTコマンド
/// </summary>
public sealed class TalkEventCommand_CHARA_ROT : TalkEventCommand_CHARA_ValidCharaAccess
{
    protected override ParameterType ParameterBType => ParameterType.Float;

    protected override ParameterType ParameterCType => ParameterType.Float;

    protected override ParameterType ParameterDType => ParameterType.Float;

    public override void StartExecution()
    {
        TalkEventExecutionController.CharacterType kType = CharacterType;
        TalkEventCharacterController ocCharaController = ExecutionController.GetCharacterController(kType);
        if (null == ocCharaController)
        {
            return;
        }
        float fX = GetParameter<float>(ParameterIndex.B);
        float fY = GetParameter<float>(ParameterIndex.C);
        float fZ = GetParameter<float>(ParameterIndex.D);
        // For example, B=0, C=180 and D=0 turn the character around its local Y axis.
        ocCharaController.transform.localEulerAngles = new Vector3(fX, fY, fZ);
    }
}
