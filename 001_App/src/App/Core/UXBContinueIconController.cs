using UnityEngine;

namespace App.Core
{
    /// <summary>
    /// inheritance: UXDisplayClonelistController, UXDisplayPlayOnOffController, UXDisplayController, UXFormattedController, UXFormattedComponent
    /// </summary>
    public sealed class UXBContinueIconController
        : UXDisplayClonelistController<UXBContinueIconAnimator>
    {
        /// <summary>
        /// how far between 2 icons is the horizontal space
        /// </summary>
        [SerializeField] private int m_perIconHorizontalOffset = -48;

        /// <summary>
        /// store the local state of data in the controller
        /// </summary>
        private int m_nCachedShowIconCount;

        /// <summary>
        /// use this to control how many icons should be animated
        /// </summary>
        public void RequestShowIconCount(int _nCount, bool _bForceRefresh = false)
        {
            // The count is clamped to 0..ElementCount, so a negative request hides every icon and
            // an oversized one shows every clone.
            _nCount = Mathf.Clamp(_nCount, 0, this.ElementCount);

            // Returning early keeps icons that are already playing from being hard-reset. Pass
            // force refresh to restart them anyway.
            if (!_bForceRefresh && _nCount == this.m_nCachedShowIconCount)
            {
                return;
            }

            int nLastShownElementIndex = _nCount - 1;
            UXBContinueIconAnimator element;
            for (int i = 0; i < this.ElementCount; ++i)
            {
                element = this.ElementArray[i];
                if (i < _nCount)
                {
                    element.PlayHardReset();
                    // Every shown icon except the last uses the dummy loop. With a count of 3,
                    // icons 0 and 1 loop and icon 2 does not. The flag is set after PlayHardReset.
                    element.SetUseDummyLoop(nLastShownElementIndex != i);
                }
                else
                {
                    element.IsPlaying = false;
                }
            }

            this.m_nCachedShowIconCount = _nCount;
        }
        protected override bool RunCreateOnAwake { get { return false; } }

        /// <summary>
        /// use this to mange the spacing among the different clone objects
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();

            Transform baseTrans;
            for (int i = 0; i < this.ElementCount; ++i)
            {
                baseTrans = this.ElementArray[i]?.transform;
                if (null != baseTrans)
                {
                    // Clone i moves from its own prefab position by i times the offset. With the
                    // default -48, clone 2 moves 96 units left. This runs only from OnCreate, and
                    // each run adds the shift again.
                    baseTrans.SetLocalPositionX(baseTrans.localPosition.x + (i * m_perIconHorizontalOffset));
                }
            }
        }
    }
}
