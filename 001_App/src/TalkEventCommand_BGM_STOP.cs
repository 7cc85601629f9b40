/*
 * Reads a BGM table ID and a float from parameters A and B and asks
 * ExecutionController.RequestStopBGM to stop that track over the given duration.
 */
using UnityEngine;

using App.Core;

public sealed class TalkEventCommand_BGM_STOP : TalkEventCommandBase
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

    #endregion // Parameters
    //===========================================================

    public override void StartExecution()
    {
        App.DataTableBGM.ID bgmID = this.GetParameter<App.DataTableBGM.ID>( ParameterIndex.A );
        // Passed as is, with no percentage conversion, unlike the volume values of the BGM and
        // BGM_VOL commands.
        float fDuration = this.GetParameter<float>( ParameterIndex.B );

        ExecutionController.RequestStopBGM( bgmID, fDuration );
    }
}
