/*
 * Plays a character's voice line, shows its statement in the main message window and waits until
 * both the player and the voice are done. For a single character the voice plays with that
 * character's lip sync; for Multi it plays once per entry of MultiCharacterEventTargetList (filled
 * by CHARA_MULTI), silencing every copy after the first. The first CancelExecution stops the voice
 * and lips and starts a short safety window on the controller's shared
 * CommandCommonSequentialTimerTask, and the command completes once that timer has stopped and the
 * voice is no longer playing. The line is added to the message log once, when the voice is seen
 * finished or at EndExecution.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Rensaren.GameFrame;

using App;
using App.Core;

public sealed class TalkEventCommand_CHARA_TALK : TalkEventCommandBase
{
    //===========================================================
    #region Parameters

    protected sealed override TalkEventCommandBase.ParameterType ParameterAType
    {
        get { return TalkEventCommandBase.ParameterType.CharacterTypeCanBeMulti; }
    }
    public TalkEventExecutionController.CharacterType CharacterType
    {
        get { return this.GetParameter<TalkEventExecutionController.CharacterType>(ParameterIndex.A); }
    }

    protected sealed override TalkEventCommandBase.ParameterType ParameterBType
    {
        get { return TalkEventCommandBase.ParameterType.DataTableSEID;  }
    }

    protected sealed override TalkEventCommandBase.ParameterType ParameterCType
    {
        get { return TalkEventCommandBase.ParameterType.String; }
    }
    protected sealed override TalkEventCommandBase.ParameterType ParameterDType
    {
        get { return TalkEventCommandBase.ParameterType.String; }
    }
    protected sealed override TalkEventCommandBase.ParameterType ParameterEType
    {
        get { return TalkEventCommandBase.ParameterType.String; }
    }
    protected sealed override TalkEventCommandBase.ParameterType ParameterFType
    {
        get { return TalkEventCommandBase.ParameterType.String; }
    }
    protected sealed override TalkEventCommandBase.ParameterType ParameterGType
    {
        get { return TalkEventCommandBase.ParameterType.String; }
    }

    private DataTableSE.ID VoiceSEID
    {
        get { return this.GetParameter<DataTableSE.ID>(ParameterIndex.B); }
    }
    /// <summary>
    /// Picks the statement column by active language: C Japanese, D English, E traditional Chinese,
    /// F simplified Chinese, G Korean. Any other language logs a warning and falls through to the
    /// Japanese column by goto case.
    /// </summary>
    private string Statement
    {
        get
        {
            //Get language-dependent index for statement.
            ParameterIndex paramIndex;
            switch( GameManager.Instance.ActiveLanguage ) {
            default: UnityEngine.Debug.LogWarning( $"Unsupported ActiveLanguage: {GameManager.Instance.ActiveLanguage}!" ); goto case AppConsts.Options.Language.Japanese;
            case AppConsts.Options.Language.Japanese: paramIndex = ParameterIndex.C; break;
            case AppConsts.Options.Language.English:  paramIndex = ParameterIndex.D; break;
            case AppConsts.Options.Language.ChineseTraditional:  paramIndex= ParameterIndex.E; break;
            case AppConsts.Options.Language.ChineseSimplified:  paramIndex = ParameterIndex.F; break;
            case AppConsts.Options.Language.Korean: paramIndex = ParameterIndex.G; break;
            }

            return this.GetParameter<string>( paramIndex );
        }
    }
    #endregion // Parameters
    //===========================================================

    private bool m_bReceivedAdvanceInput;
    /// <summary>
    /// Length passed to the shared timer after a cancel, during which further cancels are ignored
    /// and completion is held back.
    /// </summary>
    private const float c_fPostCancelLipsSafetyDuration = 0.5f;

    /// <summary>
    /// Returns null, so the voice plays without lip sync, when there is no controller or lip sync
    /// has been turned off, for example by MOUTH_STOP.
    /// </summary>
    private LipSyncController GetLipSyncControllerForCharacterController( MenuSceneCharacterController _characterController )
    {
        if( null == _characterController ) { return null; }
        if( ! ExecutionController.IsLipSyncEnabled ) { return null; }
        return _characterController.LipSyncController;
    }

    public override void StartExecution()
    {
        DataTableSE.ID voiceID = this.VoiceSEID;
        TalkEventExecutionController.CharacterType characterType = this.CharacterType;

        //Handle special multi case separately.
        if( TalkEventExecutionController.CharacterType.Multi == characterType ) {
            List<TalkEventExecutionController.CharacterType> multiTypeList = ExecutionController.MultiCharacterEventTargetList;
            MenuSceneCharacterController characterController;

            // False on the first pass only, so the first listed character's voice is the primary
            // one and every later PlayVoice call passes true to make an attachment.
            bool bHasTransferedPrimaryVoiceMakingItAttachment = false;
            foreach( TalkEventExecutionController.CharacterType multiCharType in multiTypeList ) {
                characterController = ExecutionController.GetCharacterController( multiCharType );

                LipSyncController lipSyncController = GetLipSyncControllerForCharacterController( characterController );
                CriAtomSourceController spawnedVoiceController = ExecutionController.PlayVoice( voiceID, lipSyncController, bHasTransferedPrimaryVoiceMakingItAttachment );

                //Voices after the first are attachments and are set to 0 volume.
                if( bHasTransferedPrimaryVoiceMakingItAttachment && null != spawnedVoiceController ) {
                    // With targets [X, Y, Z], X's voice keeps its volume while the copies for Y
                    // and Z run at DynamicVolume 0, so only one voice is heard. An empty list
                    // plays no voice at all.
                    spawnedVoiceController.DynamicVolume = 0.0f;
                }

                bHasTransferedPrimaryVoiceMakingItAttachment = true;
            }

        //Default case for named characters.
        } else {
            TalkEventCharacterController characterController = ExecutionController.GetCharacterController( characterType );
            LipSyncController lipSyncController = GetLipSyncControllerForCharacterController( characterController );
            ExecutionController.PlayVoice( voiceID, lipSyncController );
        }

        // Turned back on after the voice has started, so a MOUTH_STOP only affects the next talk
        // command.
        ExecutionController.IsLipSyncEnabled = true;
        ExecutionController.RequestStatementToMainMessageWindow( characterType, Statement, voiceID );
    }

    protected sealed override bool DoesExecutionBlock
    {
        get { return true; }
    }
    protected sealed override bool IsExecutionComplete
    {
        get
        {
            // While the post-cancel window runs the command never completes, even if the voice has
            // already stopped.
            if( this.PostCancelLipsSafetyTimer.IsRunning ) {
                return false;
            }

            bool bIsFinished = ! SoundPlayerGF.Instance.IsPlayingSEFromTableID( this.VoiceSEID );
            if( bIsFinished ) {
                // Logs the line as soon as the voice is seen finished; the guard in
                // DoOnFinishedVoiceEvent keeps EndExecution from logging it again.
                this.DoOnFinishedVoiceEvent();
            }

            //In autoplay without advance input, a finished voice cancels itself.
            if( (ExecutionController.IsAutoplay && ! m_bReceivedAdvanceInput) && bIsFinished ) {
                this.CancelExecution();
                return false;
            }

            //Don't process voice state until we receive player advance input.
            if( ! m_bReceivedAdvanceInput ) return false;

            // Once input has arrived, completion is simply whether the voice has stopped.
            return bIsFinished;
        }
    }
    //===========================================================

    #region Implementation for Player Advance Input -- Cancel Execution
    //-------------------------
    private TimedTask PostCancelLipsSafetyTimer
    {
        get { return ExecutionController.CommandCommonSequentialTimerTask; }
    }

    public override void CancelExecution()
    {
        //Ignore voice cutoffs after starting one.
        if( this.PostCancelLipsSafetyTimer.IsRunning ) return;

        m_bReceivedAdvanceInput = true;
        SoundPlayerGF.Instance.StopSEFromTableID( this.VoiceSEID );
        ExecutionController.RequestCancelAllLipSyncUsage();
        this.PostCancelLipsSafetyTimer.RestartExec( c_fPostCancelLipsSafetyDuration );
    }
    //-------------------------
    #endregion // Player Advance Input -- Cancel Execution

    //===========================================================

    public override void EndExecution()
    {
        // Clears ShouldShowMessageWindowFromCommand, then makes sure the line reaches the log even
        // if the voice was never seen finished.
        ExecutionController.ShouldShowMessageWindowFromCommand = false;
        this.DoOnFinishedVoiceEvent();
    }

    //===========================================================

    private bool m_bHasExecutedFinishedVoiceEvent;

    //Called when we establish this event has ended.
    // Either due to IsExecutionComplete or autoplay cancel.
    private void DoOnFinishedVoiceEvent()
    {
        //Ignore double invocations.
        if( m_bHasExecutedFinishedVoiceEvent ) return;

        // CharacterType may be Multi when logged, and Statement is read again using the language
        // active at this moment.
        ExecutionController.ClearPlayingVoiceSEID();
        ExecutionController.RequestAddMessageToLog( this.CharacterType, this.Statement, this.VoiceSEID );

        // Set after the calls, so one command instance logs its line at most once.
        m_bHasExecutedFinishedVoiceEvent = true;
    }
}
