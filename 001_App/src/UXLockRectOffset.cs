/*
 * Slides a UI element by an offset when it is locked and back when it is unlocked. The distance,
 * easing and duration come from a translate tween asset, and an updater component on the same
 * object does the per-frame motion. The lock setter only gives the updater new targets; Finish
 * snaps it to the target.
 */
using UnityEngine;

/// <summary>
/// オフセットを加算できるUXRectTransform
/// </summary>
public class UXLockRectOffset : UXFormattedRectTransform, IUXLockable
{
    [SerializeField] private UXTranslateScriptableTween m_translateScriptableTween = null;
    [SerializeField] private UXLockRectOffsetUpdater    m_offsetUpdater            = null;

    // ロックされているか.
    public bool IsLocked
    {
        set
        {
            m_offsetUpdater.Ease        = m_translateScriptableTween.Ease;
            // The speed is 1 / Duration because the updater moves its 0–1 progress by speed per
            // second, so Duration 0.25 gives 4 and a full slide takes 0.25 s.
            m_offsetUpdater.TrackSpeed  = MathUtils.DivideByZeroSafe(1f, m_translateScriptableTween.Duration);
            m_offsetUpdater.TargetOffset= m_translateScriptableTween.offset;
            // Locked aims at progress 1, which is the full offset; unlocked aims at 0, which is
            // the base position.
            m_offsetUpdater.TargetT     = value ? 1f : 0f;
        }
        get
        {
            // Reports the requested target, not the present position, so it is already true while
            // a slide is still running.
            return !(0f == m_offsetUpdater.TargetT);
        }
    }

    public void Finish()
    {
        m_offsetUpdater.Finish();
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        // オフセット更新が行えるコンポーネントを作成.
        m_offsetUpdater = ComponentExtensions.ObtainComponent<UXLockRectOffsetUpdater>(this);
        // Passing the offset lets the updater decide which axes it moves.
        m_offsetUpdater.Create(m_translateScriptableTween.offset);
        // Stays idle until a target is set.
        m_offsetUpdater.enabled = false;
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        m_translateScriptableTween = null;

        if(null != m_offsetUpdater)
        {
            m_offsetUpdater.Dispose();
            m_offsetUpdater = null;
        }
    }
}
