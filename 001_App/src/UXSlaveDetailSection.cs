/*
 * Base for a section inside a drop-down that keeps a reference to its master component and can
 * switch its GameObject on and off. It is never created on Awake, so the master has to be passed
 * through Create(master), which stores it before creation.
 */
using UnityEngine;
using Rensaren.GameFrame;

/// <summary>
/// ドロップダウンメニュー内の各セクションのベースクラス
/// </summary>
public abstract class UXSlaveDetailSection<TMaster> : UXFormattedComponent where TMaster : UXFormattedComponent
{
    /// <summary>
    /// default(TMaster) is null, since TMaster is a component type.
    /// </summary>
    private TMaster m_master = default(TMaster);
    protected TMaster Master { get { return m_master; } }

    // アクティブ状態の取得と設定.
    public bool IsActive
    {
        set { gameObject.SetActive(value); }
        get { return gameObject.activeSelf; }
    }

    /// <summary>
    /// Sealed, so subclasses cannot turn on creation at Awake.
    /// </summary>
    protected sealed override bool RunCreateOnAwake { get { return false; } }

    public void Create(TMaster _master)
    {
        // Stored before Create so that OnCreate overrides can use Master.
        m_master = _master;

        Create();
    }

    protected override void OnCreate()
    {
        base.OnCreate();
    }

    protected override void DoDispose()
    {
        // Reset on dispose so the section no longer refers to its master.
        m_master = default(TMaster);

        base.DoDispose();
    }
}
