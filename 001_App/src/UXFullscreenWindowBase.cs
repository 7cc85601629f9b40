using System;
using UnityEngine.UI;

public abstract class UXFullscreenWindowBase : UXControllableUpdatePopUpPanel
{
    /// <summary>
    /// Always reads false and ignores writes, so the saves and restores around it have no effect.
    /// </summary>
    protected bool DummyIsInMouseBlockedSequence { get { return false; } set { } }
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
