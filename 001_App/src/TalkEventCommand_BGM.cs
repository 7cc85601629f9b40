/*
 * Reads a BGM table ID, a volume value and a loop flag from parameters A, B and C and passes them
 * in one call to ExecutionController.RequestPlayBGM. It does not override DoesExecutionBlock or
 * IsExecutionComplete as the camera and fade commands do.
 */
using UnityEngine;

using App.Core;

public sealed class TalkEventCommand_BGM : TalkEventCommandBase
{
    //===========================================================
    #region Parameters

    protected sealed override TalkEventCommandBase.ParameterType ParameterAType
    {
        get { return TalkEventCommandBase.ParameterType.DataTableBGMID; }
    }
    protected sealed override TalkEventCommandBase.ParameterType ParameterBType
    {
        get { return TalkEventCommandBase.ParameterType.Float; }
    }
    protected sealed override TalkEventCommandBase.ParameterType ParameterCType
    {
        get { return TalkEventCommandBase.ParameterType.Bool; }
    }

    #endregion // Parameters
    //===========================================================

    public override void StartExecution()
    {
        App.DataTableBGM.ID bgmID = this.GetParameter<App.DataTableBGM.ID>( ParameterIndex.A );
        // The B value goes through MathUtils.PercentageToCoefficient before it reaches the
        // controller, the same step BGM_VOL and EFFECT_SCL apply.
        float fVolumeCoefficient = MathUtils.PercentageToCoefficient( this.GetParameter<float>( ParameterIndex.B ) );
        bool bShouldLoop = this.GetParameter<bool>( ParameterIndex.C );

        ExecutionController.RequestPlayBGM( bgmID, fVolumeCoefficient, bShouldLoop );
    }
}
