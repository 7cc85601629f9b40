/*
 * Fade commands that block the sequence until a fader stops fading. TalkEventCommandFaderUsageBase
 * reads a duration from parameter A, picks a fader, calls the subclass's FadeImplementation and
 * then polls that fader's IsFadeExec for completion. The fader is the global Fader cartridge when
 * its filler is active, otherwise the execution controller's own fader, and it is chosen again on
 * every access. IN commands fade only when the chosen fader's filler is active, OUT commands only
 * when it is not, and only OUT commands shorten their duration.
 */
using UnityEngine;

using Rensaren.GameFrame;

using App.Core;

public abstract class TalkEventCommandFaderUsageBase : TalkEventCommandBase
{
    //===========================================================

    abstract protected void FadeImplementation( Rensaren.GameFrame.Cartridge.IFader _fader, float _fDuration );

    //===========================================================
    #region Parameters

    protected override TalkEventCommandBase.ParameterType ParameterAType
    {
        get { return TalkEventCommandBase.ParameterType.Float; }
    }

    #endregion // Parameters
    //===========================================================

    protected virtual bool ShortenDurationForRaceCondition { get { return false; } }

    private float Duration
    {
        get {
            float fDuration = this.GetParameter<float>( ParameterIndex.A );

            //Shorten duration slightly when requested- this avoids race condition issues.
            if( ! this.ShortenDurationForRaceCondition ) return fDuration;

            // Example: a scripted 2.0 becomes 1.9; only WHITE_OUT and BLACK_OUT opt in.
            return fDuration * 0.95f;
        }
    }

    //If the global fader's filler is active, uses it, else the controller's fader.
    private Rensaren.GameFrame.Cartridge.IFader UsedFader
    {
        get {
            Rensaren.GameFrame.Cartridge.IFader fader;

            if( ! CartridgeBase<Rensaren.GameFrame.Cartridge.Fader>.Instance.IsFillerActive ) {
                fader = this.ExecutionController.Fader;
            } else {
                fader = CartridgeBase<Rensaren.GameFrame.Cartridge.Fader>.Instance;
            } 

            return fader;
        }
    }

    public override void StartExecution() { this.FadeImplementation( UsedFader, Duration ); }

    protected override bool DoesExecutionBlock { get { return true; } }

    /// <summary>
    /// UsedFader is evaluated again on each poll, so if the global filler turns on during a fade of
    /// the controller's fader, later polls check the global fader instead.
    /// </summary>
    protected override bool IsExecutionComplete { get { return ! UsedFader.IsFadeExec(); } }
}

//-------------------------------------------------------------

public sealed class TalkEventCommand_WHITE_IN : TalkEventCommandFaderUsageBase
{
    protected sealed override void FadeImplementation( Rensaren.GameFrame.Cartridge.IFader _fader, float _fDuration ) {
        // When the filler is not active no fade starts, and the command completes as soon as the
        // fader reports no fade running.
        if( _fader.IsFillerActive ) _fader.FadeInWhiteWithReset( _fDuration );
    }
}

//-------------------------------------------------------------

public sealed class TalkEventCommand_WHITE_OUT : TalkEventCommandFaderUsageBase
{
    protected sealed override bool ShortenDurationForRaceCondition
    {
        get { return true; }
    }

    protected sealed override void FadeImplementation( Rensaren.GameFrame.Cartridge.IFader _fader, float _fDuration )
    {
        // Skipped when the filler is already active; the duration arrives already shortened by
        // ShortenDurationForRaceCondition.
        if( ! _fader.IsFillerActive ) _fader.FadeOutWhiteWithReset( _fDuration );
    }
}
//-------------------------------------------------------------

public sealed class TalkEventCommand_BLACK_IN : TalkEventCommandFaderUsageBase
{
    protected sealed override void FadeImplementation( Rensaren.GameFrame.Cartridge.IFader _fader, float _fDuration ) {
        // Same guard as WHITE_IN, starting the black fade instead.
        if( _fader.IsFillerActive ) _fader.FadeInBlackWithReset( _fDuration );
    }
}

//-------------------------------------------------------------

public sealed class TalkEventCommand_BLACK_OUT : TalkEventCommandFaderUsageBase
{
    protected sealed override bool ShortenDurationForRaceCondition
    {
        get { return true; }
    }

    protected sealed override void FadeImplementation( Rensaren.GameFrame.Cartridge.IFader _fader, float _fDuration )
    {
        // Same guard and shortened duration as WHITE_OUT, starting the black fade instead.
        if( ! _fader.IsFillerActive ) _fader.FadeOutBlackWithReset( _fDuration );
    }
}
