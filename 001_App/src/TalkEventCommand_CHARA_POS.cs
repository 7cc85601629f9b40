
/// <summary>
/// CHARA_POSコマンド
/// </summary>
public sealed class TalkEventCommand_CHARA_POS : TalkEventCommand_CHARA_ValidCharaAccess
{
    /// <summary>
    /// Parameter B chooses the holder position to move the character to.
    /// </summary>
    protected override ParameterType ParameterBType => ParameterType.CharacterPosition;

    /// <summary>
    /// Has no controller null check here. The move is requested through the execution controller by
    /// character type.
    /// </summary>
    public override void StartExecution()
    {
        TalkEventExecutionController.CharacterType kType = CharacterType;
        TalkEventCharacterHolderParent.Position kHolderPos = GetParameter<TalkEventCharacterHolderParent.Position>(ParameterIndex.B);
        ExecutionController.RequestMoveCharacterToHolder(kType, kHolderPos);
    }
}
