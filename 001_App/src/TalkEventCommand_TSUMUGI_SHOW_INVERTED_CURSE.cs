/*
 * Shows or hides Tsumugi's inverted curse through the controller from the TSUMUGI base, doing
 * nothing if that controller is null. Parameter A is three-way: FALSE, TRUE, or SAVESTATE, which
 * copies HasReceivedInvertedCurse from the save data held by SaveDataOrganizer.
 */
using UnityEngine;

using Rensaren.GameFrame;

using App.Core;

public sealed class TalkEventCommand_TSUMUGI_SHOW_INVERTED_CURSE : TalkEventCommand_TSUMUGI_ValidAccess
{
    protected sealed override TalkEventCommandBase.ParameterType ParameterAType
    {
        get { return TalkEventCommandBase.ParameterType.BoolOrSaveState; }
    }
    //===========================================================

    public override void StartExecution()
    {
        MenuSceneCharacterController tsumugiController = this.TsumugiCharacterController;
        if( null == tsumugiController ) return;

        TalkEventExecutionController.BoolOrSaveState paramType = this.GetParameter<TalkEventExecutionController.BoolOrSaveState>( ParameterIndex.A );

        bool bShowFixedObjects;
        switch( paramType ) {
        // FALSE and any value not listed both hide the curse.
        case TalkEventExecutionController.BoolOrSaveState.FALSE: default: bShowFixedObjects = false; break;
        case TalkEventExecutionController.BoolOrSaveState.TRUE: bShowFixedObjects = true; break;
        case TalkEventExecutionController.BoolOrSaveState.SAVESTATE:
            bShowFixedObjects = CartridgeBase<SaveDataOrganizer>.Instance.saveData.HasReceivedInvertedCurse;
            break;
        }

        tsumugiController.SetTsumugiHasInvertedCurse( bShowFixedObjects );
    }
}
