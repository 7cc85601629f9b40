/*
 * Adjusts effects checked out earlier by an EFFECT command, found through the integer script ID in
 * parameter A. The abstract base fixes A to that ID; EFFECT_SCL sets a uniform scale from B,
 * EFFECT_POS puts the effect under a character holder position from B, and EFFECT_ROT sets Euler
 * angles from B, C and D. Each edit does nothing when no effect object comes back for the ID.
 * EFFECT_OFF reads its own A the same way and passes it to RecallEffect.
 */
using System;
using UnityEngine;

using Rensaren.GameFrame;

using App.Core;

public abstract class TalkEventCommand_EFFECT_Edit : TalkEventCommandBase
{
    //===========================================================
    #region Parameters

    protected sealed override TalkEventCommandBase.ParameterType ParameterAType
    {
        get { return TalkEventCommandBase.ParameterType.Int32; }
    }

    /// <summary>
    /// Must equal the ID given as parameter B to the EFFECT or DARKNESS_EFFECT command that checked
    /// the effect out.
    /// </summary>
    public int ScriptEffectID
    {
        get { return this.GetParameter<int>( ParameterIndex.A ); }
    }

    #endregion // Parameters
    //===========================================================

}
//===========================================================

public sealed class TalkEventCommand_EFFECT_SCL : TalkEventCommand_EFFECT_Edit
{
    protected sealed override TalkEventCommandBase.ParameterType ParameterBType
    {
        get { return TalkEventCommandBase.ParameterType.Float; }
    }

    public override void StartExecution()
    {
        GameObject effectObj = ExecutionController.GetCheckedOutEffect( this.ScriptEffectID );
        // When no effect object is returned for the ID the edit is skipped without logging.
        if( null == effectObj ) return;

        // Scale is uniform on all three axes: a coefficient of 1.5 gives localScale (1.5, 1.5,
        // 1.5).
        float fScaleAsCoefficient = MathUtils.PercentageToCoefficient( this.GetParameter<float>( ParameterIndex.B ) );
        effectObj.transform.localScale = fScaleAsCoefficient * Vector3.one;
    }
}
//===========================================================

public sealed class TalkEventCommand_EFFECT_POS : TalkEventCommand_EFFECT_Edit
{
    protected sealed override TalkEventCommandBase.ParameterType ParameterBType
    {
        get { return TalkEventCommandBase.ParameterType.CharacterPosition; }
    }

    public override void StartExecution()
    {
        GameObject effectObj = ExecutionController.GetCheckedOutEffect( this.ScriptEffectID );
        if( null == effectObj ) return;

        TalkEventCharacterHolderParent.Position position = this.GetParameter<TalkEventCharacterHolderParent.Position>(ParameterIndex.B);

        // As a child of the holder, the effect moves with that holder afterwards; how its local
        // placement is set is left to SetTransformAsChildOfHolder.
        ExecutionController.CharacterHolderParent.SetTransformAsChildOfHolder( effectObj.transform, position );
    }
}
//===========================================================

public sealed class TalkEventCommand_EFFECT_ROT : TalkEventCommand_EFFECT_Edit
{
    protected sealed override TalkEventCommandBase.ParameterType ParameterBType
    {
        get { return TalkEventCommandBase.ParameterType.Float; }
    }
    protected sealed override TalkEventCommandBase.ParameterType ParameterCType
    {
        get { return TalkEventCommandBase.ParameterType.Float; }
    }
    protected sealed override TalkEventCommandBase.ParameterType ParameterDType
    {
        get { return TalkEventCommandBase.ParameterType.Float; }
    }

    public override void StartExecution()
    {
        GameObject effectObj = ExecutionController.GetCheckedOutEffect( this.ScriptEffectID );
        if( null == effectObj ) return;

        float fRotX = this.GetParameter<float>( ParameterIndex.B );
        float fRotY = this.GetParameter<float>( ParameterIndex.C );
        float fRotZ = this.GetParameter<float>( ParameterIndex.D );
        // eulerAngles sets world-space rotation in degrees, applied about Z, then X, then Y;
        // values 0, 90, 0 turn the effect a quarter turn about the world up axis.
        effectObj.transform.eulerAngles = new Vector3( fRotX, fRotY, fRotZ );
    }
}
//===========================================================

public sealed class TalkEventCommand_EFFECT_OFF : TalkEventCommandBase
{
    //===========================================================
    #region Parameters

    protected sealed override TalkEventCommandBase.ParameterType ParameterAType
    {
        get { return TalkEventCommandBase.ParameterType.Int32; }
    }

    public int ScriptEffectID
    {
        get { return this.GetParameter<int>( ParameterIndex.A ); }
    }

    #endregion // Parameters
    //===========================================================

    public override void StartExecution()
    {
        // Reads A directly rather than through ScriptEffectID; both give the same value.
        int scriptEffectID = this.GetParameter<int>( ParameterIndex.A );
        ExecutionController.RecallEffect( scriptEffectID );
    }
}
