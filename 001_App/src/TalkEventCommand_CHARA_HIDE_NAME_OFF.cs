/*
 * Counterpart of CHARA_HIDE_NAME: passes false to SetCharacterNameIsHidden for the character taken
 * from the base class's CharacterType.
 */
using UnityEngine;

public sealed class TalkEventCommand_CHARA_HIDE_NAME_OFF : TalkEventCommand_CHARA_ValidCharaAccess
{
    //===========================================================

    public override void StartExecution()
    {
        TalkEventExecutionController.CharacterType characterType = this.CharacterType;
        ExecutionController.SetCharacterNameIsHidden( characterType, false );
    }
}
