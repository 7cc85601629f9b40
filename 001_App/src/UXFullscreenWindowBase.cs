using System;
using UnityEngine.UI;

public abstract class UXFullscreenWindowBase : UXControllableUpdatePopUpPanel
{
    /// <summary>
    /// True while the window is up; the value before PopUp is restored when it hides.
    /// </summary>
    protected bool DummyIsInMouseBlockedSequence { get; set; }
    private bool m_bBackupIsInMouseBlockedSequence;
    public override void PopUp(Action<object> callback = null)
    {
        base.PopUp(callback);
        m_bBackupIsInMouseBlockedSequence = DummyIsInMouseBlockedSequence;
        DummyIsInMouseBlockedSequence = true;
    }

    protected override void DoBeforeHide()
    {
        base.DoBeforeHide();
        DummyIsInMouseBlockedSequence = m_bBackupIsInMouseBlockedSequence;
    }
}
