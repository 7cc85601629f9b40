/*
 * Plays a movie full-screen through CriMoviePlayer and manages what it displaces. PopUpForMana
 * hides the help bar after saving its state, records the most recent BGM and stops it when BGM
 * restart is enabled, starts playback and pops up; hiding restores the help bar. Each update in
 * auto-close mode, button A pauses playback and asks whether to skip, and the end of playback
 * restarts BGM and closes. Outside that mode, RequestManualHide stops playback and the window
 * closes once the player reports the end. AsyncInit waits for the movie player to exist before
 * binding it to the target graphic.
 */
using System;
using DataTableBGM = App.DataTableBGM;
using DataTableMovie = App.DataTableMovie;
using DataTableText = App.DataTableText;
using SoundPlayerGF = App.Core.SoundPlayerGF;

using UnityEngine;
using UnityEngine.UI;

using CancellationToken = System.Threading.CancellationToken;
using PlayerLoopTiming = Cysharp.Threading.Tasks.PlayerLoopTiming;
using UniTask = Cysharp.Threading.Tasks.UniTask;
using GFCInput = Rensaren.GameFrame.Cartridge.GFCInput;
using App.Core;
using App;

public sealed class UXFullscreenManaWindow : UXFullscreenWindowBase
{
    [SerializeField]
    private UXFormattedAspectRatioFitter m_aspectRatioFitter = null;

    [SerializeField]
    private Graphic m_targetGraphic = default;

    // ========================================
    //  Play
    // ========================================
    private bool m_bIsAutoClose = true; // false: 호출자가 닫을것임.
    /// <summary>
    /// Help-bar visibility saved by PopUpForMana and written back in DoOnHide.
    /// </summary>
    private bool m_bBackupIsHelpBarVisible = true;
    /// <summary>
    /// Set when RequestManualHide stops playback; _update then closes once playback has ended, and
    /// DoBeforeHide uses it to skip a second Stop before clearing it.
    /// </summary>
    private bool m_bIsDoingManualHide;
    /// <summary>
    /// BGM recorded at pop-up; while it is NONE, RestartBGM plays nothing.
    /// </summary>
    private DataTableBGM.ID m_eBackupBGMID = DataTableBGM.ID.NONE;
    public void PopUpForMana(DataTableMovie.ID _eMovieID, System.Action<object> _callback = null, bool _bIsAutoClose = true, float _fVolume = 1.0f)
    {
        // A NONE movie ID logs and returns before any state is touched, so the help bar and BGM
        // stay as they were.
        if (DataTableMovie.ID.NONE == _eMovieID)
        {
            Debug.LogError("NONE _eMovieID!");
            return;
        }

        var persistentUIController = App.Core.PersistentUIControllerGF.ObjectInstance;
        m_bBackupIsHelpBarVisible = persistentUIController.IsHelpBarVisible;
        persistentUIController.IsHelpBarVisible = false;

        m_bIsAutoClose = _bIsAutoClose;
        m_bIsDoingManualHide = false;

        this.gameObject.SetActive(true);
        var soundPlayer = Rensaren.GameFrame.CartridgeBase<SoundPlayerGF>.Instance;
        m_eBackupBGMID = soundPlayer.MostRecentlyStartedBGMID;
        // Stopping the BGM uses the same flag that later restarts it, so with the flag off the
        // music keeps playing under the movie.
        if (m_bRestartBGMOnPlaybackEnded)
        {
            soundPlayer.StopBGMFromTableID(m_eBackupBGMID);
        }
        CriMoviePlayer.Play(_eMovieID, _fVolume);
        this.PopUp(_callback);
        SoundPlayerGF.EnableSERequests = true;
    }

    /// <summary>
    /// False while the window is inactive or a manual hide is already pending, so RequestManualHide
    /// stops playback only once.
    /// </summary>
    public bool CanStartManualHide
    {
        get
        {
            if (false == isActiveAndEnabled)
            {
                return false;
            }
            if (m_bIsDoingManualHide)
            {
                return false;
            }
            return true;
        }
    }
    public void RequestManualHide()
    {
        if (false == CanStartManualHide)
        {
            return;
        }
        CriMoviePlayer.Stop();
        m_bIsDoingManualHide = true;
    }
    public void RequestPause(bool _bIsPaused)
    {
        CriMoviePlayer.Pause(_bIsPaused);
    }
    public bool HasPlaybackEnded { get { return CriMoviePlayer.HasPlaybackEnded; } }
    public bool IsPlaying { get { return CriMoviePlayer.IsPlaying; } }

    /// <summary>
    /// Reached from Close: stops the movie unless a manual hide already did, then clears the flag
    /// so the next showing starts without it.
    /// </summary>
    protected override void DoBeforeHide()
    {
        base.DoBeforeHide();
        if(false == m_bIsDoingManualHide)
        {
            CriMoviePlayer.Stop();
        }
        m_bIsDoingManualHide = false;
    }
    protected override void DoOnHide()
    {
        base.DoOnHide();
        App.Core.PersistentUIControllerGF.ObjectInstance.IsHelpBarVisible = m_bBackupIsHelpBarVisible;
    }


    // ========================================
    //  컨트롤
    // ========================================
    private bool m_bAllowControl = true;
    public bool AllowControl { get { return m_bAllowControl; } set { m_bAllowControl = value; } }

    // ========================================
    //  동영상 재생 종료 --> BGM 재시작
    // ========================================
    private bool m_bRestartBGMOnPlaybackEnded = true;
    public bool RestartBGMOnPlaybackEnded { get { return m_bRestartBGMOnPlaybackEnded; } set { m_bRestartBGMOnPlaybackEnded = value; } }
    #region Update
    private void ControllableUpdate()
    {
        if (false == AllowControllableUpdate)
        {
            return;
        }

        var input = GFCInput.Instance;
        if (null == input)
        {
            return;
        }

        // Skipping is offered only in auto-close mode; when the caller closes the window, button A
        // is ignored here.
        if (m_bIsAutoClose && input.ButtonDown(GFCInput.ButtonType.A))
        {
            CriMoviePlayer.Pause(true);

            // 다이얼로그창 열기
            bool bBackupIsInMouseBlockedSequence = DummyIsInMouseBlockedSequence;
            DummyIsInMouseBlockedSequence = false; // 처리완료 시점까지 반드시 false이어야 함

            // The callback gets the dialog's selection: only a non-null Positive stops the movie
            // and restarts BGM; anything else, including null, unpauses playback.
            App.Core.PersistentUIControllerGF.ObjectInstance.ShowConfirm(
                DataTableText.ID.Movie_SkipDialog.GetLocalizedText(),
                DataTableText.ID.General_Yes.GetLocalizedText(),
                DataTableText.ID.General_No.GetLocalizedText(),
                false,
                (object x) =>
                {
                    DummyIsInMouseBlockedSequence = bBackupIsInMouseBlockedSequence; // 복구 필수!

                    if (null != x && UXSubmitCancelDialog.eSelection.Positive == (UXSubmitCancelDialog.eSelection)x)
                    {
                        CriMoviePlayer.Stop();
                        RestartBGM();
                    }
                    else
                    {
                        CriMoviePlayer.Pause(false);
                    }
                }
                );

            return; // 이후의 내용(Additional) 실행 차단
        }

        UpdateAdditional();
    }
    #endregion

    #region Overrides
    /// <summary>
    /// Does not call base._update, so the inherited cancel-button handling does not run for this
    /// window; input goes through this class's ControllableUpdate, and only while AllowControl is
    /// set.
    /// </summary>
    protected override void _update(float _fDeltaTime)
    {
        if (AllowControl)
        {
            ControllableUpdate();
        }

        // Auto-close mode ends on its own: once playback has ended, the saved BGM is restarted and
        // the window closes.
        if (m_bIsAutoClose && CriMoviePlayer.HasPlaybackEnded)
        {
            RestartBGM();
            Close();
        }

        // After RequestManualHide, closing waits for the player to report the end rather than
        // happening in the same call.
        if (m_bIsDoingManualHide && CriMoviePlayer.HasPlaybackEnded)
        {
            Close();
        }
    }
    private void RestartBGM()
    {
        // Restarts only if restart is enabled and a BGM was recorded at pop-up; with
        // m_eBackupBGMID NONE nothing plays.
        if (m_bRestartBGMOnPlaybackEnded && DataTableBGM.ID.NONE != m_eBackupBGMID)
        {
            Rensaren.GameFrame.CartridgeBase<SoundPlayerGF>.Instance.PlayBGMFromTableID(m_eBackupBGMID);
        }
    }

    protected override System.Func<CancellationToken, UniTask> AsyncInitFunc { get { return AsyncInit; } }
    private async UniTask AsyncInit(CancellationToken _cancellationToken)
    {
        m_stealSelectionFocus = true; // presentation panel

        m_aspectRatioFitter.Create();

        var moviePlayer = CriMoviePlayer.Instance;
        // Polls on each Update until the shared movie player reports it is created, and only then
        // binds it to the target graphic.
        await UniTask.WaitUntil(() => { return moviePlayer.IsCreated; }, PlayerLoopTiming.Update);
        CriMoviePlayer.Initialize(m_targetGraphic, false);
    }
    protected override void DoDispose()
    {
        base.DoDispose();

        m_targetGraphic = null;
        if (null != m_aspectRatioFitter)
        {
            m_aspectRatioFitter.Dispose();
            m_aspectRatioFitter = null;
        }
    }
    #endregion
}
