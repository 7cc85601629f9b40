/*
 * Provides a base that looks up the Tsumugi character controller on each use, and one command
 * built on it that shows or hides Tsumugi's sword from bool parameter A.
 */
using UnityEngine;

using Rensaren.GameFrame;

using App.Core;

//Abstract class that attempts to get a valid character controller upon use.
public abstract class TalkEventCommand_TSUMUGI_ValidAccess : TalkEventCommandBase
{
    //===========================================================

    protected MenuSceneCharacterController TsumugiCharacterController
    {
        // Fetched afresh on every access and may be null, so each user checks it before use.
        get { return ExecutionController.GetCharacterController( TalkEventExecutionController.CharacterType.Tsumugi ); }
    }
}

//===========================================================

public sealed class TalkEventCommand_TSUMUGI_SHOW_SWORD : TalkEventCommand_TSUMUGI_ValidAccess
{
    protected sealed override TalkEventCommandBase.ParameterType ParameterAType
    {
        get { return TalkEventCommandBase.ParameterType.Bool; }
    }
    //===========================================================

    public override void StartExecution()
    {
        MenuSceneCharacterController tsumugiController = this.TsumugiCharacterController;
        // When no controller is returned the command does nothing and the parameter is not read.
        if( null == tsumugiController ) return;

        bool bShowFixedObjects = this.GetParameter<bool>( ParameterIndex.A );

        tsumugiController.SetTsumugiHasSword( bShowFixedObjects );
    }
}
