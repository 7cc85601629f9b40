/*
 * Starts a quake with frequency, amplitude and duration read from parameters A, B and C and passed
 * unconverted to RequestStartQuake. It does not block, so later commands run while the quake
 * continues; QUAKE_STOP requests a stop.
 */
using UnityEngine;

public sealed class TalkEventCommand_QUAKE : TalkEventCommandBase
{
    //===========================================================
    #region Parameters

    protected sealed override TalkEventCommandBase.ParameterType ParameterAType
    {
        get { return TalkEventCommandBase.ParameterType.Float; }
    }
    protected sealed override TalkEventCommandBase.ParameterType ParameterBType
    {
        get { return TalkEventCommandBase.ParameterType.Float; }
    }
    protected sealed override TalkEventCommandBase.ParameterType ParameterCType
    {
        get { return TalkEventCommandBase.ParameterType.Float; }
    }

    #endregion // Parameters
    //===========================================================

    public override void StartExecution()
    {
        float fFrequency = this.GetParameter<float>( ParameterIndex.A );
        float fAmplitude = this.GetParameter<float>( ParameterIndex.B );
        float fDuration = this.GetParameter<float>( ParameterIndex.C );

        ExecutionController.RequestStartQuake( fFrequency, fAmplitude, fDuration );
    }
}
