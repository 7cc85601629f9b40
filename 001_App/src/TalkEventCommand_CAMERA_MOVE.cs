/*
 * Moves the camera toward a character: parameter A is the character type, B the focus direction
 * and C a horizontal adjustment, all passed to ExecutionController.MoveCharacterToTransform. It
 * blocks the sequence and, unlike the other camera commands, waits on IsDoingCameraMove rather
 * than IsDoingCameraFade.
 */
using UnityEngine;

using Rensaren.GameFrame;

using App.Core;

public sealed class TalkEventCommand_CAMERA_MOVE : TalkEventCommandBase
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
    protected sealed override TalkEventCommandBase.ParameterType ParameterCType
    {
        get { return TalkEventCommandBase.ParameterType.Float; }
    }

    #endregion // Parameters
    //===========================================================

    public override void StartExecution()
    {
        TalkEventExecutionController.CharacterType charType = this.GetParameter<TalkEventExecutionController.CharacterType>( ParameterIndex.A );
        TalkEventCameraController.FocusDirection focusDirection = this.GetParameter<TalkEventCameraController.FocusDirection>( ParameterIndex.B );
        float fAdjustHorizontal;

        // The C float is the horizontal adjustment passed as the third argument; no conversion or
        // clamping happens here.
        fAdjustHorizontal = this.GetParameter<float>( ParameterIndex.C );

        ExecutionController.MoveCharacterToTransform( charType, focusDirection, fAdjustHorizontal );
    }

    protected sealed override bool DoesExecutionBlock
    {
        get { return true; }
    }

    protected sealed override bool IsExecutionComplete
    {
        // If MoveCharacterToTransform starts no camera move, the flag is false and the command
        // completes on the first poll.
        get { return ! ExecutionController.CameraController.IsDoingCameraMove; }
    }
}
