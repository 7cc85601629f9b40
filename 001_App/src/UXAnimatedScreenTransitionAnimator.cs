using UnityEngine;

/// <summary>
/// Plays the animator state of a screen transition, named as its AnimType, and tells when it has ended.
/// </summary>
public sealed class UXAnimatedScreenTransitionAnimator : UXFormattedAnimator
{
    public enum AnimType
    {
        FadeIn,
        FadeOut,
    }

    private AnimType m_eAnimType;
    private bool m_bIsPlaying;

    public void StartAnim(AnimType _eAnimType)
    {
        m_eAnimType = _eAnimType;
        m_bIsPlaying = true;
        Animator.Play(_eAnimType.ToString(), 0, 0.0f);
    }

    /// <summary>Complete once the state it started has played to its end.</summary>
    public bool IsAnimationComplete
    {
        get
        {
            if (!m_bIsPlaying) { return true; }
            var stateInfo = Animator.GetCurrentAnimatorStateInfo(0);
            if (stateInfo.IsName(m_eAnimType.ToString()) && stateInfo.normalizedTime >= 1.0f)
            {
                m_bIsPlaying = false;
            }
            return !m_bIsPlaying;
        }
    }
}
