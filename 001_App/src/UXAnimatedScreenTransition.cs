using UnityEngine;

/// <summary>
/// The animated screen transition of the persistent UI: an animator that covers the screen (FadeOut)
/// or uncovers it (FadeIn) around a loading sequence.
/// </summary>
public sealed class UXAnimatedScreenTransition : UXCommonBase
{
    [SerializeField]
    private UXAnimatedScreenTransitionAnimator m_transitionAnimator;

    public bool IsActive
    {
        get => gameObject.activeSelf;
        set => gameObject.SetActive(value);
    }

    public bool IsAnimationComplete => m_transitionAnimator.IsAnimationComplete;

    public void StartAnim(UXAnimatedScreenTransitionAnimator.AnimType _eAnimType)
    {
        IsActive = true;
        m_transitionAnimator.StartAnim(_eAnimType);
    }
}
