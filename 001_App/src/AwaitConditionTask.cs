using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine.Events;

/// <summary>
/// Waits on the frames through UniTask until a condition holds, then fires OnCompleteEvent. The
/// condition is checked at each Update of a run, starting with the first Update after the start.
/// </summary>
public class AwaitConditionTask : IDisposable
{
    private readonly Func<bool> m_condition;
    private readonly CancellableTask m_cancellableTask;
    private readonly UnityEvent m_onCompleteEvent = new UnityEvent();

    public AwaitConditionTask(Func<bool> _condition)
    {
        m_condition = _condition;
        m_cancellableTask = new CancellableTask(ExecAwaitCondition);
    }

    public UnityEvent OnCompleteEvent => m_onCompleteEvent;

    public bool IsRunning => m_cancellableTask.IsRunning;

    /// <summary>
    /// Starts waiting again; a wait in progress is dropped without completing.
    /// </summary>
    public void RestartExec()
    {
        m_cancellableTask.RestartExec();
    }

    /// <summary>
    /// Stops the wait in progress without reporting completion.
    /// </summary>
    public void StopExec()
    {
        m_cancellableTask.StopExec();
    }

    public void Dispose()
    {
        m_cancellableTask.Dispose();
        m_onCompleteEvent.RemoveAllListeners();
    }

    private async UniTask ExecAwaitCondition(CancellationToken _cancellationToken)
    {
        await UniTask.WaitUntil(m_condition, PlayerLoopTiming.Update, _cancellationToken);
        m_onCompleteEvent.Invoke();
    }
}
