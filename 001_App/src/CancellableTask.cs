using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Runs an async body on the frames through UniTask, with a fresh CancellationToken each run.
/// Stopping or restarting cancels the token of the run in progress; a body that awaits with the
/// token ends there, and its cancellation is not reported as an error.
/// </summary>
public class CancellableTask : IDisposable
{
    private readonly Func<CancellationToken, UniTask> m_taskFunc;
    private CancellationTokenSource m_cancellationTokenSource;
    // Each run gets a new id, so a run that was stopped or replaced cannot clear the state of the
    // run that follows it when it ends.
    private int m_nRunId = 0;
    private bool m_bIsRunning = false;
    private bool m_bIsDisposed = false;

    public CancellableTask(Func<CancellationToken, UniTask> _taskFunc)
    {
        m_taskFunc = _taskFunc;
    }

    /// <summary>
    /// True from the start of a run until its body ends or it is stopped.
    /// </summary>
    public bool IsRunning => m_bIsRunning;

    /// <summary>
    /// Stops any run in progress and starts the body again from its beginning.
    /// </summary>
    public void RestartExec()
    {
        StopExec();
        StartExec();
    }

    /// <summary>
    /// Starts the body only when no run is in progress; a running body is left as it is.
    /// </summary>
    public void StartExecIfNotRunning()
    {
        if (m_bIsRunning)
        {
            return;
        }
        StartExec();
    }

    /// <summary>
    /// Cancels the token of the run in progress. Nothing happens when no run is in progress.
    /// </summary>
    public void StopExec()
    {
        ++m_nRunId;
        m_bIsRunning = false;
        if (null != m_cancellationTokenSource)
        {
            var cancellationTokenSource = m_cancellationTokenSource;
            m_cancellationTokenSource = null;
            cancellationTokenSource.Cancel();
            cancellationTokenSource.Dispose();
        }
    }

    /// <summary>
    /// Stops any run; the task cannot be started again afterwards.
    /// </summary>
    public void Dispose()
    {
        StopExec();
        m_bIsDisposed = true;
    }

    private void StartExec()
    {
        if (m_bIsDisposed)
        {
            Debug.LogError("CancellableTask is disposed!");
            return;
        }

        m_cancellationTokenSource = new CancellationTokenSource();
        int nRunId = ++m_nRunId;
        m_bIsRunning = true;
        Exec(nRunId, m_cancellationTokenSource.Token).Forget();
    }

    private async UniTaskVoid Exec(int _nRunId, CancellationToken _cancellationToken)
    {
        try
        {
            await m_taskFunc(_cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // Stopped or restarted: not an error.
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        finally
        {
            if (_nRunId == m_nRunId)
            {
                m_bIsRunning = false;
                if (null != m_cancellationTokenSource)
                {
                    m_cancellationTokenSource.Dispose();
                    m_cancellationTokenSource = null;
                }
            }
        }
    }
}
