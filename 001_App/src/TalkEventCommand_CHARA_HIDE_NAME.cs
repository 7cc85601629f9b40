/*
 * Marks the name of the character resolved by the TalkEventCommand_CHARA_ValidCharaAccess base as
 * hidden via SetCharacterNameIsHidden with true.
 */
using UnityEngine;

public sealed class TalkEventCommand_CHARA_HIDE_NAME : TalkEventCommand_CHARA_ValidCharaAccess
{
    //===========================================================

    public override void StartExecution()
    {
        TalkEventExecutionController.CharacterType characterType = this.CharacterType;
        ExecutionController.SetCharacterNameIsHidden( characterType, true );
    }
}
