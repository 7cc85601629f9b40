
/// <summary>
/// 一般のキャラクターで使えるのTalkEventCommandクラスのベースクラス
/// </summary>
public abstract class TalkEventCommand_CHARA_ValidCharaAccess : TalkEventCommandBase
{
    /// <summary>
    /// Sealed so that every subclass keeps A as a valid character, which the compiler checks
    /// against earlier CHARA declarations.
    /// </summary>
    protected sealed override ParameterType ParameterAType => ParameterType.CharacterTypeValid;

    public TalkEventExecutionController.CharacterType CharacterType => GetParameter<TalkEventExecutionController.CharacterType>(ParameterIndex.A);
}

/// <summary>
/// CHARAコマンド
/// </summary>
public sealed class TalkEventCommand_CHARA : TalkEventCommand_CHARA_ValidCharaAccess
{
    /// <summary>
    /// The first CHARA for a type requests a load. Later ones only show an already loaded
    /// character, for example after CHARA_OFF.
    /// </summary>
    public override void StartExecution()
    {
        TalkEventExecutionController.CharacterType kType = CharacterType;
        if (!ExecutionController.IsCharacterControllerLoaded(kType))
        {
            ExecutionController.RequestLoadCharacterController(kType);
        }
        else
        {
            ExecutionController.RequestShowCharacter(kType, true);
        }
    }

    /// <summary>
    /// Blocks script execution until IsExecutionComplete reports true.
    /// </summary>
    protected override bool DoesExecutionBlock => true;

    protected override bool IsExecutionComplete
    {
        get
        {
            TalkEventExecutionController.CharacterType kType = GetParameter<TalkEventExecutionController.CharacterType>(ParameterIndex.A);
            // Completes once the controller for parameter A is loaded, and at once if it already
            // was.
            return ExecutionController.IsCharacterControllerLoaded(kType);
        }
    }
}
