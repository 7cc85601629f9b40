/*
 * Base for a pane inside a drop-down that keeps a reference to its master component. The master is
 * stored before creation so that subclass OnCreate code can use Master.
 */
using UnityEngine;

using Rensaren.GameFrame;

/// <summary>
/// ドロップダウンメニュー内に配置される屏のベースクラス
/// </summary>
public abstract class UXSlaveDetailPane<TMaster> : UXLockRectPane where TMaster : UXFormattedComponent
{
    private TMaster m_master = null;
    protected TMaster Master { get { return m_master; } }

    public void Create(TMaster _master)
    {
        // The master is set first because Create runs OnCreate, which may read Master.
        m_master = _master;

        Create();
    }

    protected override void OnCreate()
    {
        base.OnCreate();
    }

    protected override void DoDispose()
    {
        // The master is cleared before the base teardown.
        m_master = null;

        base.DoDispose();
    }
}
