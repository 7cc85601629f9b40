/*
 * Places the character at an absolute local position taken from B, C and D as x, y and z. It
 * replaces any earlier offset instead of adding to it. Nothing happens if the character's
 * controller is not available.
 */
using UnityEngine;

/// <summary>
/// CHARA_OFFSETコマンド
/// </summary>
public sealed class TalkEventCommand_CHARA_OFFSET : TalkEventCommand_CHARA_ValidCharaAccess
{
    protected override ParameterType ParameterBType => ParameterType.Float;

    protected override ParameterType ParameterCType => ParameterType.Float;

    protected override ParameterType ParameterDType => ParameterType.Float;

    public override void StartExecution()
    {
        TalkEventExecutionController.CharacterType kType = CharacterType;
        TalkEventCharacterController ocCharaController = ExecutionController.GetCharacterController(kType);
        if(null == ocCharaController)
        {
            return;
        }
        float fOffsetX = GetParameter<float>(ParameterIndex.B);
        float fOffsetY = GetParameter<float>(ParameterIndex.C);
        float fOffsetZ = GetParameter<float>(ParameterIndex.D);
        // For example, B=0, C=0.5 and D=-1 set the local position to (0, 0.5, -1).
        ocCharaController.transform.localPosition = new Vector3(fOffsetX, fOffsetY, fOffsetZ);
    }
}
