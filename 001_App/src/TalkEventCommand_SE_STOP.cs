/*
 * Stops the sound effect with the SE table ID in parameter A directly through SoundPlayerGF, the
 * same call CHARA_TALK uses when a voice is cut off. The command does not block.
 */
using UnityEngine;

using Rensaren.GameFrame;

using App;
using App.Core;

public sealed class TalkEventCommand_SE_STOP : TalkEventCommandBase
{
    //===========================================================
    #region Parameters

    protected sealed override TalkEventCommandBase.ParameterType ParameterAType
    {
        get { return TalkEventCommandBase.ParameterType.DataTableSEID; }
    }

    #endregion // Parameters
    //===========================================================

    public override void StartExecution()
    {
        DataTableSE.ID seID = this.GetParameter<DataTableSE.ID>( ParameterIndex.A );
        SoundPlayerGF.Instance.StopSEFromTableID( seID );
    }
}
