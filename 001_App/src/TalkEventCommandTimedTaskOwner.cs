/*
 * Gives a command its own TimedTask, which subclasses create through InitTimedTask and reach
 * through TimedTask. Disposal releases the task after base disposal.
 */
using UnityEngine;

/// <summary>
/// 自分自身のTimedTaskを持つ、TalkEventExecutionControllerで使われるコマンドのベースクラス
/// </summary>
public abstract class TalkEventCommandTimedTaskOwner : TalkEventCommandBase
{
    private TimedTask m_timedTask;

    protected TimedTask TimedTask => m_timedTask;

    #region Interface (Public)
    protected void InitTimedTask(float _fDuration)
    {
        m_timedTask = new TimedTask(_fDuration, false);
    }
    #endregion

    #region Interface Implemented (TalkEventCommandBase)
    protected override void DoDispose()
    {
        base.DoDispose();
        // The null check covers commands that never created a task, and nulling the field makes a
        // repeated dispose a no-op.
        if(null != m_timedTask)
        {
            m_timedTask.Dispose();
            m_timedTask = null;
        }
    }
    #endregion
}
