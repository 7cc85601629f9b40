/*
 * Plays the sound effect with the SE table ID in parameter A directly through SoundPlayerGF,
 * without going through the execution controller. The command does not block, so the sequence
 * moves on while the sound plays.
 */
using UnityEngine;

using Rensaren.GameFrame;

using App;
using App.Core;

public sealed class TalkEventCommand_SE : TalkEventCommandBase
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
        SoundPlayerGF.Instance.PlaySEFromTableID( seID );
    }
}
