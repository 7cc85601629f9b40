/*
 * Focuses the talk camera on a character, with parameter A giving the character type and B the
 * focus direction, both passed to RequestChangeCameraToCharacterFocus. Like CAMERA and CAMERA_FIX
 * it blocks until CameraController.IsDoingCameraFade turns false.
 */
using UnityEngine;

using Rensaren.GameFrame;

using App.Core;

public sealed class TalkEventCommand_CAMERA_CHARA : TalkEventCommandBase
{
    //===========================================================
    #region Parameters

    protected sealed override TalkEventCommandBase.ParameterType ParameterAType
    {
        get { return TalkEventCommandBase.ParameterType.CharacterTypeValid; }
    }
    protected sealed override TalkEventCommandBase.ParameterType ParameterBType
    {
        get { return TalkEventCommandBase.ParameterType.CameraFocusDirection; }
    }

    #endregion // Parameters
    //===========================================================

    public override void StartExecution()
    {
        TalkEventExecutionController.CharacterType charType = this.GetParameter<TalkEventExecutionController.CharacterType>( ParameterIndex.A );
        TalkEventCameraController.FocusDirection focusDirection = this.GetParameter<TalkEventCameraController.FocusDirection>( ParameterIndex.B );

        ExecutionController.RequestChangeCameraToCharacterFocus( charType, focusDirection );
    }

    protected sealed override bool DoesExecutionBlock
    {
        get { return true; }
    }
    protected sealed override bool IsExecutionComplete
    {
        // Waits on the fade flag, not the move flag that CAMERA_MOVE polls, so completion tracks a
        // camera fade rather than a camera move.
        get { return ! ExecutionController.CameraController.IsDoingCameraFade; }
    }
}
