/*
 * Sends the talk camera to the character holder position named by parameter A through
 * ExecutionController, then blocks the command sequence until the camera controller reports that
 * its camera fade has ended.
 */
using UnityEngine;

using Rensaren.GameFrame;

using App.Core;

public sealed class TalkEventCommand_CAMERA : TalkEventCommandBase
{
    //===========================================================
    #region Parameters

    protected sealed override TalkEventCommandBase.ParameterType ParameterAType
    {
        get { return TalkEventCommandBase.ParameterType.CharacterPosition; }
    }

    #endregion // Parameters
    //===========================================================

    public override void StartExecution()
    {
        TalkEventCharacterHolderParent.Position holderPos = this.GetParameter<TalkEventCharacterHolderParent.Position>( ParameterIndex.A );
        ExecutionController.RequestChangeCameraToCharacterHolderPosition( holderPos );
    }

    protected sealed override bool DoesExecutionBlock
    {
        get { return true; }
    }
    protected sealed override bool IsExecutionComplete
    {
        // Completion is polled from IsDoingCameraFade, so if the request starts no fade the
        // command completes on the first poll.
        get { return ! ExecutionController.CameraController.IsDoingCameraFade; }
    }
}
