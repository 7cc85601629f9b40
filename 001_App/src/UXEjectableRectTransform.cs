/*
 * Drives show and hide transitions for a drop-down panel with two tween players, one for showing
 * and one for hiding. The base class calls DoStartTransitions, DoCancelTransitions and
 * DoCompleteTransitions, and this class keeps the one DOTween tweener that is currently running in
 * m_transitionTweener. The update type and the tween caches are passed on to both players, and the
 * instant state jumps go to whichever player is present.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using App;

/// <summary>
/// ドロップダウン式のUI
/// </summary>
public class UXEjectableRectTransform : UXBaseEjectableRectTransform
{
    [SerializeField] protected UXScriptableTweenPlayer m_inTween  = null;   //!< カーブで再生するコンポーネント(表示)
    [SerializeField] protected UXScriptableTweenPlayer m_outTween = null;   //!< カーブで再生するコンポーネント(非表示)

    /// <summary>
    /// The tweener from the last started transition, or null when none is running.
    /// </summary>
    private Tweener m_transitionTweener = null;

    public UXScriptableTweenPlayer InTween { get { return m_inTween; } }
    public UXScriptableTweenPlayer OutTween { get { return m_outTween; } }
    /// <summary>
    /// Reports true only while a tweener is held and DOTween still reports it active.
    /// </summary>
    public override bool IsTransitioning { get { return (m_transitionTweener != null && m_transitionTweener.active); } }
    /// <summary>
    /// Both players are given the new update type so that show and hide tweens run on the same
    /// timing.
    /// </summary>
    public override UpdateType updateType { get { return m_updateType; }
        set
        {
            // 前回と同じ場合は処理しない.
            if (value == m_updateType)
            {
                return;
            }

            if (m_inTween != null)
            {
                m_inTween.UpdateType = value;
            }

            if (m_outTween != null)
            {
                m_outTween.UpdateType = value;
            }

            m_updateType = value;
        }
    }

    protected override void DoCancelTransitions()
    {
        if (m_transitionTweener != null)
        {
            m_transitionTweener.Kill();
            // Clearing the reference makes IsTransitioning false.
            m_transitionTweener = null;
        }
    }

    protected override void DoCompleteTransitions()
    {
        if (m_transitionTweener != null)
        {
            // Complete jumps the tween to its end state, while Kill in the cancel path leaves it
            // where it stopped.
            m_transitionTweener.Complete();
            m_transitionTweener = null;
        }
    }

    protected override void DoStartTransitions(bool _bShow)
    {
        // The show tween is used for a show and the out tween for a hide; with no player for that
        // direction, no transition starts.
        UXScriptableTweenPlayer source = _bShow ? m_inTween : m_outTween;

        if(source != null)
        {
            // The player's running tween is taken only after PlayTween, since that is when
            // ActiveTween refers to the new tween.
            source.PlayTween(0f, true, null);

            // 存在する場合はキル.
            if (m_transitionTweener != null)
            {
                m_transitionTweener.Kill();
            }

            m_transitionTweener = source.ActiveTween;

            if (m_transitionTweener != null)
            {
                // 再生時間のオーバーライドがある場合は、Tweenのイージング再生時間を書き換える.
                if(OverrideDuration)
                {
                    // Speeds up or slows down the tween so it lasts OverrideDurationValue: a 0.5 s
                    // tween with an override of 0.25 s gets its timeScale multiplied by 2.
                    m_transitionTweener.timeScale *= m_transitionTweener.Duration(false) / OverrideDurationValue;
                }

                // Tells the base class when the transition ends.
                m_transitionTweener.onComplete += OnTweenComplete;
            }
        }
    }

    public override void DoCacheTweenReferences()
    {
        if (m_inTween != null)
        {
            // Creates both players so their tweens are cached before any transition.
            m_inTween.Create();
        }

        if (m_outTween != null)
        {
            m_outTween.Create();
        }
    }

    protected override void DoClearTweenCache()
    {
        if (m_inTween != null)
        {
            m_inTween.ClearTweenCache();
        }

        if(m_outTween != null)
        {
            m_outTween.ClearTweenCache();
        }
    }

    public override void ReturnToBaseStateInstant()
    {
        if (m_inTween != null)
        {
            // The in player takes priority, and the out player is used only when there is no in
            // player.
            m_inTween.ReturnToBaseStateInstant();
        }
        else if (m_outTween != null)
        {
            m_outTween.ReturnToBaseStateInstant();
        }
    }

    public override void GoToOutStateInstant()
    {
        if (m_inTween != null)
        {
            m_inTween.GoToOutStateInstant();
        }
        else if (m_outTween != null)
        {
            m_outTween.GoToOutStateInstant();
        }
    }
}
