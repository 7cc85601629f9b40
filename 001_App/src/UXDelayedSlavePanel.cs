/*
 * Delays a sub-panel's appearance by m_showDelay seconds and its hiding by m_hideDelay, cancelling
 * running tweens first. The object stays inactive until its in-tween actually starts.
 */
using UnityEngine;
using App;
using App.UI;

public class UXDelayedSlavePanel : UXSlavePanel
{
    [SerializeField]
    private float m_showDelay = 0.5f;
    [SerializeField]
    private float m_hideDelay = 0.0f;

    public void ShowWithStandardDelay() {
        if (Tweening) {
            CancelInProgressTweens();
        }
        Show(m_showDelay);
        // Deactivates the object right after the delayed show is queued; OnInTweenStart below
        // turns it back on when the in-tween begins.
        this.gameObject.SetActive(false);
    }

    public void HideWithStandardDelay() {
        if (Tweening) {
            CancelInProgressTweens();
        }
        Hide(m_hideDelay, false);
    }

    protected override void OnInTweenStart() {
        base.OnInTweenStart();
        this.gameObject.SetActive(true);
    }
}
