/*
 * Scales a character uniformly from the percentage in parameter B. Nothing happens if its
 * controller is not available.
 */
using UnityEngine;

/// <summary>
/// CHARA_SCLコマンド
/// </summary>
public sealed class TalkEventCommand_CHARA_SCL : TalkEventCommand_CHARA_ValidCharaAccess
{
    protected override ParameterType ParameterBType => ParameterType.Float;

    public override void StartExecution()
    {
        TalkEventExecutionController.CharacterType kType = CharacterType;
        TalkEventCharacterController ocCharaController = ExecutionController.GetCharacterController(kType);
        if (null == ocCharaController)
        {
            return;
        }
        // Converts the percentage through MathUtils.PercentageToCoefficient. The same factor goes
        // to all three axes, so the scale stays uniform.
        float fSclPercentage = MathUtils.PercentageToCoefficient(GetParameter<float>(ParameterIndex.B));
        ocCharaController.transform.localScale = fSclPercentage * Vector3.one;
    }
}
