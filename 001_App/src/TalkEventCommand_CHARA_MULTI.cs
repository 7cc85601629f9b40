/*
 * Sets up a group of characters for later multi-character commands. Up to four character types are
 * read from parameters A to D (C and D typed so they may be None), and every non-None one is
 * written, in parameter order, into ExecutionController.MultiCharacterEventTargetList, the shared
 * list CHARA_TALK walks when its character is Multi. The first non-None type becomes
 * MultiDisplayCharacterOverride.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class TalkEventCommand_CHARA_MULTI : TalkEventCommandBase
{
    //===========================================================
    #region Parameters

    protected sealed override TalkEventCommandBase.ParameterType ParameterAType
    {
        get { return TalkEventCommandBase.ParameterType.CharacterTypeValid; }
    }
    protected sealed override TalkEventCommandBase.ParameterType ParameterBType
    {
        get { return TalkEventCommandBase.ParameterType.CharacterTypeValid; }
    }
    protected sealed override TalkEventCommandBase.ParameterType ParameterCType
    {
        get { return TalkEventCommandBase.ParameterType.CharacterTypeCanBeNone; }
    }
    protected sealed override TalkEventCommandBase.ParameterType ParameterDType
    {
        get { return TalkEventCommandBase.ParameterType.CharacterTypeCanBeNone; }
    }
    /// <summary>
    /// Must match the cases in GetCharacterType; StartExecution loops over indices 0 to 3 with it.
    /// </summary>
    private const int c_nParameterCount = 4;

    public static int ParameterCount { get {  return TalkEventCommand_CHARA_MULTI.c_nParameterCount; } }

    /// <summary>
    /// Maps index 0 to 3 onto parameters A to D; any other index logs an error and returns None,
    /// which StartExecution treats as an empty slot.
    /// </summary>
    public TalkEventExecutionController.CharacterType GetCharacterType( int _nIdx )
    {
        switch( _nIdx ) {
        case 0: return this.GetParameter<TalkEventExecutionController.CharacterType>( ParameterIndex.A );
        case 1: return this.GetParameter<TalkEventExecutionController.CharacterType>( ParameterIndex.B );
        case 2: return this.GetParameter<TalkEventExecutionController.CharacterType>( ParameterIndex.C );
        case 3: return this.GetParameter<TalkEventExecutionController.CharacterType>( ParameterIndex.D );
        default:
            UnityEngine.Debug.LogError( $"_nIdx: {_nIdx} out of range!" );
            return TalkEventExecutionController.CharacterType.None;
        }
    }

    #endregion // Parameters
    //===========================================================

    public override void StartExecution()
    {
        List<TalkEventExecutionController.CharacterType> multiTypeList = ExecutionController.MultiCharacterEventTargetList;
        // The shared list is cleared first, so each CHARA_MULTI replaces the previous group rather
        // than adding to it. Duplicates are kept: A and B both X give a list holding X twice.
        multiTypeList.Clear();
        TalkEventExecutionController.CharacterType talkEventCharType = TalkEventExecutionController.CharacterType.None;

        //Compose list of character types
        {
            TalkEventExecutionController.CharacterType currCharType;
            for( int n = 0; n < c_nParameterCount; ++n ) {
                currCharType = GetCharacterType( n );
                if( TalkEventExecutionController.CharacterType.None != currCharType ) {
                    multiTypeList.Add( currCharType );

                    // Only the first non-None type is taken: for parameters X, Y, None, Z the list
                    // becomes [X, Y, Z] and the override is X.
                    if( TalkEventExecutionController.CharacterType.None == talkEventCharType ) {
                        talkEventCharType = currCharType;
                    }
                }
            }
        }

        //Do nothing if no valid characters are supplied.
        if( TalkEventExecutionController.CharacterType.None == talkEventCharType) {
            // Reached only when all four slots are None; the list has already been cleared and
            // stays empty, while the previous override is left unchanged.
            UnityEngine.Debug.LogError( "TalkEventCommand_CHARA_MULTI: No non-None characters supplied! Cannot override Multi!"  );
            return;
        }

        ExecutionController.MultiDisplayCharacterOverride = talkEventCharType;
    }
}
