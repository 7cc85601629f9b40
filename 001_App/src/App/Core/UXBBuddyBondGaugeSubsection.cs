using UnityEngine;
using UnityEngine.UI;

namespace App.Core
{
    /// <summary>
    /// inheritance: UXFormattedAnimator, UXFormattedComponent
    /// One subsection of the bond gauge
    /// </summary>
    /// <remarks>
    /// Provides filled animation on its filled amound is 1. The animation can be skipped by Component::ShowFilledAnimation.
    /// </remarks>
    public sealed class UXBBuddyBondGaugeSubsection
        : UXFormattedAnimator, IUXGaugeMinimal
    {
        [SerializeField] private UXFormattedGaugeImage m_gaugeImage = default;
        [SerializeField] private Image[] m_filledAnimatedImageArray = default;

        private UXSynchronizedSlaveAnimator m_slaveAnimator;

        /// <summary>
        /// whether the subsection is shown
        /// </summary>
        /// <value>active flag</value>
        public bool IsActive
        {
            get
            {
                return this.gameObject.activeSelf;
            }
            set
            {
                this.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// display filled animation
        /// </summary>
        public void ShowFilledAnimation(bool _bShow)
        {
            // The images and the animator are switched together. With false, the images are
            // hidden, so whatever state the disabled animator leaves them in is not seen.
            for (int i = 0; i < this.m_filledAnimatedImageArray.Length; ++i)
            {
                this.m_filledAnimatedImageArray[i].enabled = _bShow;
            }

            this.Animator.enabled = _bShow;
        }

        /// <summary>
        /// get and set the gauge level
        /// </summary>
        /// <value>gauge level</value>
        public float fillAmount
        {
            get
            {
                return this.m_gaugeImage.fillAmount;
            }
            // The value goes straight to the gauge image with no clamp or change check. The bond
            // gauge passes 0..1.
            set
            {
                this.m_gaugeImage.fillAmount = value;
            }
        }

        protected override bool RunCreateOnAwake { get { return false; } }

        private UXBPartyStatusPane m_master; // only used to inject to slave animator.

        public void Create(UXBPartyStatusPane _master)
        {
            this.m_master = _master;
            this.Create();
        }

        protected override void OnCreate()
        {
            base.OnCreate();

            // The gauge image is created before the slave animator. The master must come through
            // Create(master) so the slave animator receives it.
            this.m_gaugeImage.Create();
            // Set slave animator
            this.m_slaveAnimator = this.gameObject.SafeGetComponent<UXSynchronizedSlaveAnimator>();
            this.m_slaveAnimator.Create(this.m_master);
        }

        protected override void DoDispose()
        {
            if (null != this.m_gaugeImage)
            {
                this.m_gaugeImage.Dispose();
                this.m_gaugeImage = null;
            }

            if (null != this.m_filledAnimatedImageArray)
            {
                // Only the references are cleared; the images themselves are not destroyed.
                for (int i = 0; i < this.m_filledAnimatedImageArray.Length; ++i) this.m_filledAnimatedImageArray[i] = null;
                this.m_filledAnimatedImageArray = null;
            }

            if (null != this.m_slaveAnimator)
            {
                this.m_slaveAnimator.Dispose();
                this.m_slaveAnimator = null;
            }

            this.m_master = null;
            base.DoDispose();
        }
    }
}
