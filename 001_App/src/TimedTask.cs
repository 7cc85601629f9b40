using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A timer that runs on the frames through UniTask. Each Update of a run adds the frame's time,
/// reports the progress (0 to 1) through OnRefreshTimerProgressEvent and, once the duration is
/// reached, fires OnCompleteEvent. By default it counts unscaled time, so it keeps running while
/// the time scale is 0 (a paused game, or a talk event entered from a paused mission); pass true
/// to count scaled time.
/// </summary>
public class TimedTask : IDisposable
{
    private float m_fDuration;
    private readonly bool m_bUseScaledTime;
    private float m_fElapsedTime = 0f;

    private readonly CancellableTask m_cancellableTask;

    private readonly UnityEvent m_onCompleteEvent = new UnityEvent();
    private readonly CommonEvents.FloatChangedEvent m_onRefreshTimerProgressEvent = new CommonEvents.FloatChangedEvent();

    public TimedTask(float _fDuration, bool _bUseScaledTime = false)
    {
        m_fDuration = _fDuration;
        m_bUseScaledTime = _bUseScaledTime;
        m_cancellableTask = new CancellableTask(ExecTimer);
    }

    /// <summary>
    /// Fired once when a run reaches its duration, after the last progress report of 1.
    /// </summary>
    public UnityEvent OnCompleteEvent => m_onCompleteEvent;

    /// <summary>
    /// Fired every frame of a run with the elapsed time over the duration, clamped to 0..1.
    /// </summary>
    public CommonEvents.FloatChangedEvent OnRefreshTimerProgressEvent => m_onRefreshTimerProgressEvent;

    public bool IsRunning => m_cancellableTask.IsRunning;

    /// <summary>
    /// The new duration applies to the run in progress and to later runs.
    /// </summary>
    public void ReplaceTimerDuration(float _fDuration)
    {
        m_fDuration = _fDuration;
    }

    /// <summary>
    /// Starts a new run from zero; a run in progress is dropped without completing.
    /// </summary>
    public void RestartExec()
    {
        m_cancellableTask.RestartExec();
    }

    public void RestartExec(float _fDuration)
    {
        ReplaceTimerDuration(_fDuration);
        RestartExec();
    }

    /// <summary>
    /// Stops the run in progress without reporting completion.
    /// </summary>
    public void StopExec()
    {
        m_cancellableTask.StopExec();
    }

    /// <summary>
    /// Ends the run in progress at once, reporting a progress of 1 and then completion. Nothing
    /// happens when no run is in progress.
    /// </summary>
    public void ForceCompleteExec()
    {
        if (!IsRunning)
        {
            return;
        }
        m_cancellableTask.StopExec();
        m_fElapsedTime = m_fDuration;
        Complete();
    }

    /// <summary>
    /// Stops the run and removes every listener.
    /// </summary>
    public void Dispose()
    {
        m_cancellableTask.Dispose();
        m_onCompleteEvent.RemoveAllListeners();
        m_onRefreshTimerProgressEvent.RemoveAllListeners();
    }

    private float Progress
    {
        get
        {
            if (m_fDuration <= 0f)
            {
                return 1f;
            }
            return Mathf.Clamp01(m_fElapsedTime / m_fDuration);
        }
    }

    private bool DeltaTick()
    {
        m_fElapsedTime += m_bUseScaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
        if (m_fElapsedTime >= m_fDuration)
        {
            return true;
        }
        m_onRefreshTimerProgressEvent.Invoke(Progress);
        return false;
    }

    private async UniTask ExecTimer(CancellationToken _cancellationToken)
    {
        m_fElapsedTime = 0f;
        await UniTask.WaitUntil(DeltaTick, PlayerLoopTiming.Update, _cancellationToken);
        Complete();
    }

    private void Complete()
    {
        m_onRefreshTimerProgressEvent.Invoke(1f);
        m_onCompleteEvent.Invoke();
    }
}
