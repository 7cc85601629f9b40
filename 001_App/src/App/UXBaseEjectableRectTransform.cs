/*
 * Base for UI rect transforms that move in and out through tweens, with the tween work supplied by
 * subclasses through the Do* hooks. Show cancels whatever is running, may activate the object,
 * fires TweenStartedEvent, starts the new transition, and only then records the direction in
 * m_isShowing. Subclasses call OnTweenComplete when a transition ends. That call can deactivate
 * the object after an out-transition, and it fires TweenCompleteEvent. Tween references are cached
 * once during OnCacheReferences, and they can be cleared so that the next cache call builds them
 * again.
 */
namespace App
{
    using DG.Tweening;
    using UnityEngine;
    using Rensaren.GameFrame;

    public abstract class UXBaseEjectableRectTransform : UXFormattedRectTransform
    {
        protected CommonEvents.BoolChangedEvent m_tweenStartedEvent = new CommonEvents.BoolChangedEvent();
        public CommonEvents.BoolChangedEvent TweenStartedEvent
        {
            get { return m_tweenStartedEvent; }
        }

        protected CommonEvents.BoolChangedEvent m_tweenCompleteEvent = new CommonEvents.BoolChangedEvent();
        public CommonEvents.BoolChangedEvent TweenCompleteEvent
        {
            get { return m_tweenCompleteEvent; }
        }

        /// <summary>
        /// When true, finishing an out-transition deactivates the rect transform, as long as
        /// ControlActive is also true.
        /// </summary>
        private bool m_bHideGameObjectOnOutComplete = true;
        public bool HideGameObjectOnOutComplete
        {
            get { return m_bHideGameObjectOnOutComplete; }
            set { m_bHideGameObjectOnOutComplete = value; }
        }
        

        /// <summary>
        /// Only stored here; subclasses read it through OverrideDuration and OverrideDurationValue.
        /// </summary>
        private bool m_overrideDuration = false;

        private float m_overrideDurationValue = 0.0f;

        // Callback from the subclass =================================

        protected virtual void OnTweenComplete()
        {
            // All four conditions are needed. Only a finished out-transition (m_isShowing false)
            // hides the object, and only when this component controls activation and the hide
            // option is on.
            if (false == m_isShowing && m_bControlActive && null != m_rectTransform && HideGameObjectOnOutComplete)
                m_rectTransform.SetActive(false);

            if (null != m_tweenCompleteEvent)
                m_tweenCompleteEvent.Invoke(m_isShowing);
        }

        public bool IsFullyIn { get { return m_isShowing && !IsTransitioning; } }

        public bool IsTransitioningIn { get { return IsTransitioning && m_isShowing; } }

        public bool IsTransitioningOut { get { return IsTransitioning && !m_isShowing; } }

        // Abstract properties ========================================================

        public abstract bool IsTransitioning { get; }

        public abstract DG.Tweening.UpdateType updateType { get; set; }

        // InOutPopup overrides =======================================================

        protected bool OverrideDuration { get { return m_overrideDuration; } }

        protected float OverrideDurationValue { get { return m_overrideDurationValue; } }

        public void SetOverrideDurationOn(float _fOverrideDurationValue)
        {
            m_overrideDurationValue = _fOverrideDurationValue;
            m_overrideDuration = true;
        }

        public void SetOverrideDurationOff()
        {
            m_overrideDuration = false;
        }

        public bool IsShowing
        {
            get
            {
                return m_isShowing;
            }
            set
            {
                m_isShowing = value;
            }
        }
        
        /// <summary>
        /// Cancel transition tween instantly.
        /// </summary>
        public void RequestCancelTransitions()
        {
            DoCancelTransitions();
        }
        
        /// <summary>
        /// Complete playing transition tween by moving it to the end instantly.
        /// </summary>
        public void RequestCompleteTransitions()
        {
            DoCompleteTransitions();
        }

        public void Show(bool _bShow)
        {
            // Ignores a repeated request for a direction already in progress. When idle, the same
            // direction is restarted, so Show(true) on an object that is already shown replays its
            // in-transition.
            if (IsTransitioning && _bShow == m_isShowing)
                return;

            //Do Cancle transitions
            DoCancelTransitions();

            // The object is activated before the transition starts, so the tween plays on an
            // active object. This is also what brings back an object that OnTweenComplete
            // deactivated.
            if (m_bControlActive)
                m_rectTransform.SetActive(true);

            m_tweenStartedEvent.Invoke(_bShow);

            DoStartTransitions(_bShow);

            // Set last, so inside DoStartTransitions m_isShowing still holds the previous
            // direction and the new one is only in _bShow.
            m_isShowing = _bShow;
        }

        public bool MaintainShow
        {
            // Unlike Show, this only starts a transition when the requested direction differs from
            // m_isShowing, and both branches come down to that. For example, an idle object that
            // is shown does nothing on MaintainShow = true, while Show(true) would replay the
            // in-transition.
            set
            {
                if (IsTransitioning == true)
                {
                    if (value == m_isShowing)
                        return;
                    Show(value);
                    return;
                }

                if (value != m_isShowing)
                    Show(value);
            }
        }

        // Virtual Functions ============================================================
        protected abstract void DoCancelTransitions();

        protected abstract void DoCompleteTransitions();

        protected abstract void DoStartTransitions(bool _bShow);

        // Member Variables =============================

        protected bool m_isShowing = true;

        /// <summary>
        /// When false, neither Show nor OnTweenComplete changes the object's active state.
        /// </summary>
        private bool m_bControlActive = true;

        public bool ControlActive
        {
            get {
                return m_bControlActive;
            }

            set {
                m_bControlActive = value;
            }
        }

        protected DG.Tweening.UpdateType m_updateType = DG.Tweening.UpdateType.Normal;

        private bool m_bCachedTweenReferences = false;

        // Interface

        /// <summary>
        /// Cancel playing tweens and reset the showing state.
        /// </summary>
        public void ResetTransitions()
        {
            DoCancelTransitions();
            // Only the flag changes, and the visual state stays wherever the cancelled tween left
            // it.
            m_isShowing = false;
        }

        /// <summary>
        /// Cache tween references.
        /// </summary>
        public void CacheTweenReferences()
        {
            // The flag turns repeated calls into no-ops until ClearTweenCache resets it.
            if (true == m_bCachedTweenReferences)
                return;

            DoCacheTweenReferences();
            m_bCachedTweenReferences = true;
        }

        /// <summary>
        /// Clear tween cache (nullify) on destroying object for safety.
        /// </summary>
        protected void ClearTweenCache()
        {
            // Disables "if" routing in CacheTweenReferences() and allows new caching.
            m_bCachedTweenReferences = false;

            // Clear tween cache variables into null.
            DoClearTweenCache();
        }

        /// <summary>
        /// Returns to m_initialX/Y/Position/Rotation/Alpha immediately.
        /// </summary>
        public abstract void ReturnToBaseStateInstant();

        /// <summary>
        /// Moves to m_outX/Y/Position/Rotation/Alpha immediately.
        /// </summary>
        public abstract void GoToOutStateInstant();

        /// <summary>
        /// Alias of cache call. Use this on initialization.
        /// </summary>
        protected override void OnCacheReferences()
        {
            // Base references are cached first, then the tween references, once per cache cycle.
            base.OnCacheReferences();
            CacheTweenReferences();
        }

        public abstract void DoCacheTweenReferences();
        protected abstract void DoClearTweenCache();
    }
}
