/*
 * Switches the camera to a fixed position chosen by the integer index in parameter A and blocks
 * until the camera controller's fade ends.
 */
using UnityEngine;

using Rensaren.GameFrame;

using App.Core;

public sealed class TalkEventCommand_CAMERA_FIX : TalkEventCommandBase
{
    //===========================================================
    #region Parameters

    protected sealed override TalkEventCommandBase.ParameterType ParameterAType
    {
        get { return TalkEventCommandBase.ParameterType.Int32CameraFixedPosition; }
    }

    #endregion // Parameters
    //===========================================================

    public override void StartExecution()
    {
        // The index is handed to the controller unchecked; its valid range is whatever
        // RequestChangeCameraToFixedPosition accepts.
        int cameraPosIndex = this.GetParameter<int>( ParameterIndex.A );
        ExecutionController.RequestChangeCameraToFixedPosition( cameraPosIndex );
    }

    protected sealed override bool DoesExecutionBlock
    {
        get { return true; }
    }
    protected sealed override bool IsExecutionComplete
    {
        get { return ! ExecutionController.CameraController.IsDoingCameraFade; }
    }
}
