/*
 * Reads a BGM table ID, a target volume and a duration from parameters A, B and C and asks
 * ExecutionController.RequestFadeBGM to change that track's volume over the duration. It does not
 * declare itself blocking, so the sequence is not held for the fade.
 */
using UnityEngine;

using App.Core;

public sealed class TalkEventCommand_BGM_VOL : TalkEventCommandBase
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
        get { return TalkEventCommandBase.ParameterType.Float; }
    }

    #endregion // Parameters
    //===========================================================

    public override void StartExecution()
    {
        App.DataTableBGM.ID bgmID = this.GetParameter<App.DataTableBGM.ID>( ParameterIndex.A );
        // Volume goes through MathUtils.PercentageToCoefficient as in the BGM command, while the C
        // duration is used raw.
        float fVolumeCoefficient = MathUtils.PercentageToCoefficient( this.GetParameter<float>( ParameterIndex.B ) );
        float fDuration = this.GetParameter<float>( ParameterIndex.C );

        ExecutionController.RequestFadeBGM( bgmID, fVolumeCoefficient, fDuration );
    }
}
