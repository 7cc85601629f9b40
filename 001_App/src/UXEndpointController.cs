/*
 * Holds one pending endpoint action of an enum type for a panel. CloseAndQueueEndpointAction
 * records the action and then closes the panel, and ClearQueuedAction resets it to the enum value
 * converted from Nothing, which is 0.
 */
using System;

public abstract class UXEndpointBase
{
    public const int Nothing = 0;
}

public class UXEndpointController<TEndpointEnum> : UXEndpointBase, IDisposable
        where TEndpointEnum : Enum
{
    private UXSlavePanel m_panel = null;

    /// <summary>
    /// 最後に処理に使われたエンドポイントのアクションID
    /// </summary>
    protected TEndpointEnum m_eQueuedAction = EnumUtils.IntToEnum<TEndpointEnum>(Nothing);

    /// <summary>
    /// m_eQueuedActionの解消を行います
    /// こちらを意図せず行うことを許可するのは作りが雑になるため、原則Request及びOnMiniPanelClose以外から呼び出されないように
    /// </summary>
    public void ClearQueuedAction() { m_eQueuedAction = EnumUtils.IntToEnum<TEndpointEnum>(Nothing); }
    public TEndpointEnum QueuedAction { get { return m_eQueuedAction; } set { m_eQueuedAction = value; } }

    public void CloseAndQueueEndpointAction(TEndpointEnum _eQueuedAction)
    {
        // The action is stored before Close so it is already set when the panel closes.
        m_eQueuedAction = _eQueuedAction;
        m_panel.Close();
    }

    //--------------------------------------------------------------------------------

    /** コンストラクタ */
    public UXEndpointController(UXSlavePanel _panel)
    {
        m_panel = _panel;
    }

    public void Dispose()
    {
        m_panel = null;
    }
}
