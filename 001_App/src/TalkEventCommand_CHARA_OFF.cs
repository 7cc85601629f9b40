
/// <summary>
/// CHARA_OFFコマンド
/// </summary>
public sealed class TalkEventCommand_CHARA_OFF : TalkEventCommand_CHARA_ValidCharaAccess
{
    /// <summary>
    /// Only hides the character, so a later CHARA for the same type shows it again instead of
    /// loading it.
    /// </summary>
    public override void StartExecution()
    {
        TalkEventExecutionController.CharacterType kType = CharacterType;
        ExecutionController.RequestShowCharacter(kType, false);
    }
}
