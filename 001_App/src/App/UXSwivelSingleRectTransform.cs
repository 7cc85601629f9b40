/*
 * Plays a swivel as an in-transition followed by an out-transition, firing SwivelMidwayEvent
 * between the two. StartSwivel starts the in-transition, or jumps straight to the out-transition
 * when the in-tween has no duration. OnTweenComplete starts the out-transition once the
 * in-transition finishes.
 */
namespace App
{
    using UnityEngine;
    using Rensaren.GameFrame;

    public class UXSwivelSingleRectTransform : UXEjectableRectTransform
    {
        [SerializeField]
        private bool m_clearTweenCacheOnSwivel;

        protected CommonEvents.BasicEvent m_swivelMidwayEvent = new CommonEvents.BasicEvent();
        public CommonEvents.BasicEvent SwivelMidwayEvent
        {
            get { return m_swivelMidwayEvent; }
        }

        public void StartSwivel()
        {
            // Nothing is started on an object that is inactive in the hierarchy.
            if (false == gameObject.activeInHierarchy)
                return;

            // Clear tween cache (nullify) to use updated value
            if (m_clearTweenCacheOnSwivel)
                ClearTweenCache();

            // Stop all playing transition effects.
            if (IsTransitioning)
                RequestCancelTransitions();

            if (0f < m_inTween.ScriptableTween.Duration)
            {
                // Swivel by starting in-transition
                Show(true);
            }
            else
            {
                // In-transition is instant => Skip starting in-transition
                StartOutTween();
            }
        }

        /// <summary>
        /// Overrides the base without calling it, so finishing the out-transition never deactivates
        /// the object here.
        /// </summary>
        protected override void OnTweenComplete()
        {
            if (null != m_tweenCompleteEvent)
                m_tweenCompleteEvent.Invoke(m_isShowing);

            if (m_isShowing)
            {
                // In-transition is completed => Start out-transition
                StartOutTween();
            }
        }

        /// <summary>
        /// In-transition is completed => Start out-transition
        /// </summary>
        private void StartOutTween()
        {
            m_swivelMidwayEvent.Invoke();
            Show(false);
        }

        public void RequestCompleteSwivel()
        {
            // Called twice so that, if completing the in-transition reaches OnTweenComplete and
            // starts the out-transition, that transition is completed as well.
            RequestCompleteTransitions();
            RequestCompleteTransitions();
        }

        public void RequestCancelSwivel()
        {
            RequestCancelTransitions();
            RequestCancelTransitions();
        }
    }
}
