/*
 * Gives subclasses the required Animator on the same GameObject, looked up once during reference
 * caching and dropped on dispose.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class UXFormattedAnimator : UXFormattedComponent
{
    private Animator m_animator;

    protected Animator Animator
    {
        get { return m_animator; }
    }

    protected override void OnCacheReferences()
    {
        base.OnCacheReferences();

        if (null == m_animator)
            m_animator = GetComponent<Animator>();
    }

    protected override void DoDispose()
    {
        m_animator = null;

        base.DoDispose();
    }
}
