using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using App;
using App.Core;

/// <summary>
/// Chapter launcher of a menu scene (logos, title, home, talk event, staff roll, debug menus). It
/// sits in the scene as the master panel of the scene's sub-panels. On start it runs the scene's
/// async init (DoAdditionalAsyncInit), then plays the chapter's BGM and uncovers the screen
/// (leaving the loading screen, or fading in from the fader's filler), and from then on runs
/// OnUpdate each frame. RequestAdvanceChapter moves on to the next chapter through
/// DoAdvanceChapter; RequestRegressChapter goes back to the previous chapter.
/// </summary>
public abstract class MenuSceneController : UXMasterPanel
{
    /// <summary>
    /// Seconds the chapter's BGM takes to fade out when the scene is left.
    /// </summary>
    public const float DefaultBGMFadeOutDuration = 1.0f;

    /// <summary>
    /// Seconds of the fade-in from the fader's filler when the scene starts without a loading
    /// screen.
    /// </summary>
    private const float c_fStartFadeInDuration = 1.0f;

    //
    //  Chapters
    //

    /// <summary>
    /// The chapter scene that follows this one, for scenes that advance by a fixed scene rather
    /// than by GameManager's scene progress sequence.
    /// </summary>
    [SerializeField]
    private AssetReference m_nextChapter = null;
    /// <summary>
    /// The chapter scene RequestRegressChapter goes back to; none means the scene cannot regress.
    /// </summary>
    [SerializeField]
    private AssetReference m_previousChapter = null;

    private bool m_bIsAsyncInitComplete = false;
    private bool m_bHasRequestedChapterChange = false;
    private bool m_bIsChangingScene = false;

    protected AssetReference NextChapter => m_nextChapter;

    /// <summary>
    /// True once DoAdditionalAsyncInit has finished and OnAsyncInitComplete has run.
    /// </summary>
    public bool IsAsyncInitComplete => m_bIsAsyncInitComplete;

    /// <summary>
    /// Whether this scene has somewhere to advance to; by default the serialized next chapter.
    /// </summary>
    protected virtual bool HasNextChapter => HasChapterScene(m_nextChapter);

    /// <summary>
    /// A chapter change can be requested once per scene, after its init, when there is a next
    /// chapter.
    /// </summary>
    public bool CanAdvanceChapter => m_bIsAsyncInitComplete && !m_bHasRequestedChapterChange && HasNextChapter;

    public bool CanRegressChapter => m_bIsAsyncInitComplete && !m_bHasRequestedChapterChange && HasChapterScene(m_previousChapter);

    private static bool HasChapterScene(AssetReference _chapterScene)
    {
        return null != _chapterScene && !string.IsNullOrEmpty(_chapterScene.AssetGUID);
    }

    /// <summary>
    /// Leaves the scene for the next chapter: the BGM starts fading out and DoAdvanceChapter
    /// requests the change. Returns false (and does nothing) when CanAdvanceChapter is false.
    /// </summary>
    public bool RequestAdvanceChapter()
    {
        if (!CanAdvanceChapter)
        {
            return false;
        }

        m_bHasRequestedChapterChange = true;
        StartFadeOutBGM();
        DoAdvanceChapter();
        return true;
    }

    /// <summary>
    /// Requests the change to the next chapter; called once by RequestAdvanceChapter. Implementations
    /// call DoOnSceneChangeGeneric right before the scene request.
    /// </summary>
    protected abstract void DoAdvanceChapter();

    /// <summary>
    /// Goes back to the previous chapter behind the loading screen. Returns false (and does
    /// nothing) when CanRegressChapter is false.
    /// </summary>
    public bool RequestRegressChapter()
    {
        if (!CanRegressChapter)
        {
            return false;
        }

        m_bHasRequestedChapterChange = true;
        StartFadeOutBGM();
        PersistentUIControllerGF.ObjectInstance.StartEnterLoadingSequence(() =>
        {
            OnBeforeRegressChapterSceneChange();
            DoOnSceneChangeGeneric();
            SceneOrganizer.Instance.RequestChapterScene(m_previousChapter);
        });
        return true;
    }

    /// <summary>
    /// Runs behind the loading screen just before the scene goes back to the previous chapter.
    /// </summary>
    protected virtual void OnBeforeRegressChapterSceneChange() { }

    /// <summary>
    /// What every menu scene does just before its scene is replaced: it stops updating, and its
    /// speech stops (the subtitle pane closes, the speaker stops talking).
    /// </summary>
    protected void DoOnSceneChangeGeneric()
    {
        m_bIsChangingScene = true;

        if (UseSpeechSystem)
        {
            m_ePendingStatementID = App.DataTableVoicedStatement.ID.NONE;
            if (PersistentUIControllerGF.isInstancing)
            {
                var persistentUIController = PersistentUIControllerGF.ObjectInstance;
                if (null != persistentUIController && persistentUIController.IsSubtitlePaneLoaded)
                {
                    persistentUIController.SubtitlePane.ClearCompleteSoundAction();
                    persistentUIController.ForceCloseSubtitlePane();
                }
            }
            ReleaseSpeakingCharacterController();
        }
    }

    //
    //  BGM
    //

    /// <summary>
    /// The BGM the chapter plays once its init is complete; NONE plays nothing and keeps what is
    /// playing.
    /// </summary>
    protected virtual App.DataTableBGM.ID FixedBGMID => App.DataTableBGM.ID.NONE;

    /// <summary>
    /// Fades out the most recently started BGM over DefaultBGMFadeOutDuration.
    /// </summary>
    protected void StartFadeOutBGM()
    {
        if (!SoundPlayerGF.isInstancing)
        {
            return;
        }

        var soundPlayerGF = SoundPlayerGF.Instance;
        if (!soundPlayerGF.IsReady() || !soundPlayerGF.IsPlayingMostRecentlyStartedBGM())
        {
            return;
        }

        soundPlayerGF.RequestFadeOutBGM(soundPlayerGF.MostRecentlyStartedBGMID, DefaultBGMFadeOutDuration);
    }

    /// <summary>
    /// Plays FixedBGMID unless it is already playing; any other BGM is stopped first.
    /// </summary>
    private void PlayFixedBGM()
    {
        var eFixedBGMID = FixedBGMID;
        if (App.DataTableBGM.ID.NONE == eFixedBGMID)
        {
            return;
        }

        var soundPlayerGF = SoundPlayerGF.Instance;
        if (soundPlayerGF.IsPlayingBGMFromTableID(eFixedBGMID))
        {
            return;
        }

        soundPlayerGF.StopAllBGM();
        soundPlayerGF.PlayBGMFromTableID(eFixedBGMID);
    }

    //
    //  Scene start
    //

    /// <summary>
    /// When true, the screen is uncovered as soon as the init is complete; when false, the scene
    /// leaves it covered and reveals it itself (a talk event fades in by its own commands).
    /// </summary>
    protected virtual bool DoesAutoFadeInOnStart => true;

    protected sealed override Func<CancellationToken, UniTask> AsyncInitFunc => MenuSceneAsyncInit;

    private async UniTask MenuSceneAsyncInit(CancellationToken _cancellationToken)
    {
        if (UseSpeechSystem)
        {
            await PersistentUIControllerGF.AwaitPreLoadAll(_cancellationToken);
            await UniTask.WaitUntil(() => DataTable.isInstancing, PlayerLoopTiming.Update, _cancellationToken);
            m_voicedStatementTable = DataTable.Instance.GetTable<App.DataTableVoicedStatement>();
        }

        await DoAdditionalAsyncInit(_cancellationToken);

        // The BGM and the screen are handled by the sound player and the persistent UI, which must
        // be ready before the init can complete.
        if (App.DataTableBGM.ID.NONE != FixedBGMID)
        {
            await UniTask.WaitUntil(() => SoundPlayerGF.isInstancing && SoundPlayerGF.Instance.IsReady(), PlayerLoopTiming.Update, _cancellationToken);
        }
        await UniTask.WaitUntil(() => PersistentUIControllerGF.isInstancing && PersistentUIControllerGF.Instance.IsReady(), PlayerLoopTiming.Update, _cancellationToken);

        OnAsyncInitComplete();
    }

    /// <summary>
    /// The scene's own loading, run once on start before the screen is uncovered.
    /// </summary>
    protected virtual UniTask DoAdditionalAsyncInit(CancellationToken _cancellationToken)
    {
        return default;
    }

    /// <summary>
    /// Called once the init is done: the chapter's BGM starts and the screen is uncovered. A
    /// panel changed before this call (ChangeActivePanelInstantOnEnter) is already in place when
    /// the screen shows, and takes input unless it holds it back (AllowInputOnInitComplete): no
    /// show animation ran to turn its input on.
    /// </summary>
    protected virtual void OnAsyncInitComplete()
    {
        m_bIsAsyncInitComplete = true;
        if (CurrentPanel is UXSlavePanel current && current.AllowInputOnInitComplete)
        {
            current.AllowInput = true;
        }

        PlayFixedBGM();
        StartUncoverScreen();
    }

    /// <summary>
    /// Coming through a loading sequence, the loading screen is left (fading in when
    /// DoesAutoFadeInOnStart); otherwise, with DoesAutoFadeInOnStart, the fader's filler fades
    /// away in its own colour.
    /// </summary>
    private void StartUncoverScreen()
    {
        var persistentUIController = PersistentUIControllerGF.ObjectInstance;
        if (persistentUIController.IsLoadingScreenActive)
        {
            persistentUIController.StartExitLoadingSequence(null, DoesAutoFadeInOnStart);
            return;
        }

        if (!DoesAutoFadeInOnStart)
        {
            return;
        }

        var fader = Fader.Instance;
        if (!fader.IsFillerActive)
        {
            return;
        }

        // A black filler (of any alpha) fades in from black, any other colour from white.
        var blackColor = Color.black;
        blackColor.a = fader.FillerColor.a;
        if (MathUtils.Approximately(fader.FillerColor, blackColor))
        {
            fader.FadeInBlack(c_fStartFadeInDuration);
        }
        else
        {
            fader.FadeInWhite(c_fStartFadeInDuration);
        }
    }

    /// <summary>
    /// Changes to the panel at once, without transition animations; used while the scene is being
    /// entered, before the screen is uncovered.
    /// </summary>
    protected void ChangeActivePanelInstantOnEnter(int _nNextPanelIdx)
    {
        ChangeActivePanel(_nNextPanelIdx, null, true, true);
    }

    //
    //  Update
    //

    /// <summary>
    /// The game frame's input cartridge (null until it exists).
    /// </summary>
    protected GFCInput Input { get { return GFCInput.isInstancing ? GFCInput.Instance : null; } }

    protected sealed override void _update(float _fDeltaTime)
    {
        // Nothing runs until the init is complete, and nothing once the scene is being replaced.
        if (!m_bIsAsyncInitComplete || m_bIsChangingScene)
        {
            return;
        }

        base._update(_fDeltaTime);

        if (UseSpeechSystem)
        {
            UpdateSpeechSystem();
        }

        OnUpdate(_fDeltaTime);
    }

    /// <summary>
    /// Runs each frame once the init is complete.
    /// </summary>
    protected virtual void OnUpdate(float _fDeltaTime) { }

    //
    //  Speech system
    //

    /// <summary>
    /// Scenes whose characters speak voiced statements (with the subtitle pane) return true.
    /// </summary>
    protected virtual bool UseSpeechSystem => false;

    private App.DataTableVoicedStatement m_voicedStatementTable = null;
    private MenuSceneCharacterController m_speakingCharacterController = null;
    private App.DataTableVoicedStatement.ID m_ePendingStatementID = App.DataTableVoicedStatement.ID.NONE;
    private bool m_bPendingStatementPlayAnimation = false;
    private bool m_bPendingStatementIsPredefinedStory = false;
    private bool m_bPendingStatementIsExternal = false;

    /// <summary>
    /// The character in the scene who speaks the statement, or null when none is shown (the
    /// statement is then not spoken, unless it needs no speaker).
    /// </summary>
    protected virtual MenuSceneCharacterController GetStatementSpeakerCharacterController(ref App.DataTableVoicedStatement.DataPack _statementDatum)
    {
        return null;
    }

    /// <summary>
    /// Whether the speaker goes back to its default act and expression once the statement ends.
    /// </summary>
    protected virtual bool ShouldResetActAndExpressionOnCompleteStatement(MenuSceneCharacterController _characterController)
    {
        return true;
    }

    /// <summary>
    /// One statement of the list at random, or NONE for an empty list.
    /// </summary>
    protected App.DataTableVoicedStatement.ID SelectRandomVoicedStatement(List<App.DataTableVoicedStatement.ID> _statementIDList)
    {
        if (null == _statementIDList || 0 == _statementIDList.Count)
        {
            return App.DataTableVoicedStatement.ID.NONE;
        }

        return _statementIDList[UnityEngine.Random.Range(0, _statementIDList.Count)];
    }

    /// <summary>
    /// Speaks one statement of the list at random: its voice and subtitle play, and its speaker
    /// takes the statement's act (when _bPlayAnimation) and expression.
    /// Speech is muted while another statement is being spoken: the request is then dropped, or,
    /// with _bIgnoreTemporaryMute, kept and spoken as soon as the current statement ends.
    /// A predefined story statement is spoken even when its speaker is not shown in the scene; an
    /// external statement is heard from outside the scene (no speaker, no lip sync).
    /// </summary>
    public void RequestRandomVoicedStatement(List<App.DataTableVoicedStatement.ID> _statementIDList,
                                             bool _bIgnoreTemporaryMute = false,
                                             bool _bPlayAnimation = true,
                                             bool bIsPredefinedStoryAudibleStatement = false,
                                             bool bIsExternalAudibleStatement = false)
    {
        RequestVoicedStatementInternal(SelectRandomVoicedStatement(_statementIDList), _bIgnoreTemporaryMute, _bPlayAnimation, bIsPredefinedStoryAudibleStatement, bIsExternalAudibleStatement);
    }

    /// <summary>
    /// Speaks the statement as RequestRandomVoicedStatement speaks the one it picks.
    /// </summary>
    public void RequestVoicedStatement(App.DataTableVoicedStatement.ID _eStatementID, bool _bIgnoreTemporaryMute = false, bool _bPlayAnimation = true)
    {
        RequestVoicedStatementInternal(_eStatementID, _bIgnoreTemporaryMute, _bPlayAnimation, false, false);
    }

    private void RequestVoicedStatementInternal(App.DataTableVoicedStatement.ID _eStatementID, bool _bIgnoreTemporaryMute, bool _bPlayAnimation, bool _bIsPredefinedStory, bool _bIsExternal)
    {
        if (!UseSpeechSystem)
        {
            Debug.LogError("A voiced statement was requested in a scene without the speech system!");
            return;
        }
        if (m_bIsChangingScene || App.DataTableVoicedStatement.ID.NONE == _eStatementID)
        {
            return;
        }

        if (IsSpeechTemporarilyMuted)
        {
            if (_bIgnoreTemporaryMute)
            {
                m_ePendingStatementID = _eStatementID;
                m_bPendingStatementPlayAnimation = _bPlayAnimation;
                m_bPendingStatementIsPredefinedStory = _bIsPredefinedStory;
                m_bPendingStatementIsExternal = _bIsExternal;
            }
            return;
        }

        PlayVoicedStatement(_eStatementID, _bPlayAnimation, _bIsPredefinedStory, _bIsExternal);
    }

    private bool IsSpeechTemporarilyMuted
    {
        get
        {
            var persistentUIController = PersistentUIControllerGF.ObjectInstance;
            if (null == persistentUIController || !persistentUIController.IsSubtitlePaneLoaded)
            {
                return true;
            }
            return persistentUIController.SubtitlePane.IsInUse;
        }
    }

    private void PlayVoicedStatement(App.DataTableVoicedStatement.ID _eStatementID, bool _bPlayAnimation, bool _bIsPredefinedStory, bool _bIsExternal)
    {
        App.DataTableVoicedStatement.DataPack statementDatum = m_voicedStatementTable.Data(_eStatementID);

        MenuSceneCharacterController speakerCharacterController = null;
        if (!_bIsExternal)
        {
            speakerCharacterController = GetStatementSpeakerCharacterController(ref statementDatum);
            if (null == speakerCharacterController && !_bIsPredefinedStory)
            {
                // The speaker is not shown, so the statement is not spoken.
                return;
            }
        }

        var persistentUIController = PersistentUIControllerGF.ObjectInstance;
        LipSyncController lipSyncController = (null != speakerCharacterController) ? speakerCharacterController.LipSyncController : null;
        var subtitlePane = persistentUIController.ShowSubtitlePane(_eStatementID, lipSyncController);
        if (null == subtitlePane || !subtitlePane.IsInUse)
        {
            // Subtitles are ignored, or the voice could not start.
            return;
        }

        ReleaseSpeakingCharacterController();
        if (null != speakerCharacterController)
        {
            speakerCharacterController.RequestVoicedStatementActAndExpression(ref statementDatum, _bPlayAnimation);
            m_speakingCharacterController = speakerCharacterController;
        }
        subtitlePane.SetCompleteSoundAction(OnCompleteVoicedStatement);
    }

    private void OnCompleteVoicedStatement()
    {
        var persistentUIController = PersistentUIControllerGF.ObjectInstance;
        if (null != persistentUIController && persistentUIController.IsSubtitlePaneLoaded)
        {
            persistentUIController.SubtitlePane.ClearCompleteSoundAction();
        }

        ReleaseSpeakingCharacterController();
    }

    /// <summary>
    /// The speaker of the last statement stops speaking and, where the scene wants it, goes back
    /// to its default act and expression.
    /// </summary>
    private void ReleaseSpeakingCharacterController()
    {
        var characterController = m_speakingCharacterController;
        m_speakingCharacterController = null;
        if (null == characterController || !characterController.IsCreated)
        {
            return;
        }

        characterController.IsSpeaking = false;
        if (ShouldResetActAndExpressionOnCompleteStatement(characterController))
        {
            characterController.RequestResetActAndExpressionState();
        }
    }

    /// <summary>
    /// A statement kept through the temporary mute is spoken once the current one has ended.
    /// </summary>
    private void UpdateSpeechSystem()
    {
        if (App.DataTableVoicedStatement.ID.NONE == m_ePendingStatementID || IsSpeechTemporarilyMuted)
        {
            return;
        }

        var eStatementID = m_ePendingStatementID;
        m_ePendingStatementID = App.DataTableVoicedStatement.ID.NONE;
        PlayVoicedStatement(eStatementID, m_bPendingStatementPlayAnimation, m_bPendingStatementIsPredefinedStory, m_bPendingStatementIsExternal);
    }

    //
    //  Dispose
    //

    protected override void DoDispose()
    {
        base.DoDispose();

        m_speakingCharacterController = null;
        m_voicedStatementTable = null;
        m_nextChapter = null;
        m_previousChapter = null;
    }
}
