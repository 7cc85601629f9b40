/*
 * Extends the grid list panel with a UXAnimationSynchronizer taken from the same game object at
 * creation. Its duration-change event is exposed through OnRefreshEnabledDuration, and the
 * synchronizer is disposed and released on dispose.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class UXJKSCommonListPanel<T> : UXGridScrollListPanel<T>
    , IUXJKSCommonListPanel
    , IUXAnimationSynchronizer
    where T : UXListDatum
{
    private UXAnimationSynchronizer m_animationSynchronizer = default;
    public CommonEvents.FloatChangedEvent OnRefreshEnabledDuration { get { return m_animationSynchronizer.OnRefreshEnabledDuration; } }

    #region Life Cycle
    protected override void OnCreate()
    {
        base.OnCreate();
        m_animationSynchronizer = gameObject.SafeGetComponent<UXAnimationSynchronizer>();
        m_animationSynchronizer.Create();
    }
    protected override void DoDispose()
    {
        base.DoDispose();
        if (null != m_animationSynchronizer)
        {
            m_animationSynchronizer.Dispose();
            m_animationSynchronizer = null;
        }
    }
    #endregion
}
