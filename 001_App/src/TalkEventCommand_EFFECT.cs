/*
 * Checks out effects and tags them with a script-chosen integer ID. TalkEventCommand_EFFECT_Base
 * reads that ID from parameter B and calls CheckOutEffect with the effect table ID the subclass
 * supplies; EFFECT takes the table ID from parameter A, while DARKNESS_EFFECT always uses
 * EFF_AURA_DARK and uses A for the character whose spine gets the new effect. The same script ID
 * is how EFFECT_SCL, EFFECT_POS, EFFECT_ROT and EFFECT_OFF find the effect later.
 */
using System;
using UnityEngine;

using Rensaren.GameFrame;

using App.Core;

public abstract class TalkEventCommand_EFFECT_Base : TalkEventCommandBase
{
    //===========================================================
    #region Parameters

    public abstract App.DataTableEffect.ID DataTableEffectID { get; }

    /// <summary>
    /// Not sealed, but neither subclass here overrides it, so B is the integer script ID for both.
    /// </summary>
    protected override TalkEventCommandBase.ParameterType ParameterBType
    {
        get { return TalkEventCommandBase.ParameterType.Int32; }
    }

    public int ScriptEffectID
    {
        get {  return this.GetParameter<int>( ParameterIndex.B ); }
    }

    #endregion // Parameters
    //===========================================================

    public override void StartExecution()
    {
        ExecutionController.CheckOutEffect( this.DataTableEffectID, ScriptEffectID );
    }
}
//===========================================================

public sealed class TalkEventCommand_EFFECT : TalkEventCommand_EFFECT_Base
{
    protected sealed override TalkEventCommandBase.ParameterType ParameterAType
    {
        get { return TalkEventCommandBase.ParameterType.DataTableEffectID; }
    }
    public override App.DataTableEffect.ID DataTableEffectID
    {
        get { return this.GetParameter<App.DataTableEffect.ID>( ParameterIndex.A ); }
    }
}
//===========================================================

public sealed class TalkEventCommand_DARKNESS_EFFECT : TalkEventCommand_EFFECT_Base
{
    protected sealed override TalkEventCommandBase.ParameterType ParameterAType
    {
        get { return TalkEventCommandBase.ParameterType.CharacterTypeValid; }
    }
    public TalkEventExecutionController.CharacterType CharacterType 
    {
        get { return this.GetParameter<TalkEventExecutionController.CharacterType>( ParameterIndex.A ); }
    }

    public override App.DataTableEffect.ID DataTableEffectID
    {
        get { return App.DataTableEffect.ID.EFF_AURA_DARK; }
    }

    public override void StartExecution()
    {
        base.StartExecution();

        // Fetched by script ID right after base.StartExecution checks it out, so these two calls
        // must stay in this order.
        GameObject effectObj = ExecutionController.GetCheckedOutEffect( this.ScriptEffectID );

        TalkEventExecutionController.CharacterType charType = this.CharacterType;
        TalkEventCharacterController characterController = ExecutionController.GetCharacterController( charType );
        // When no character controller is found the effect stays checked out but is not attached.
        if( null == characterController ) return;

        characterController.AttachGameObjectToSpine( effectObj );
    }
}
