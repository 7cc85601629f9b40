/*
 * Splits one bond fill value between 0 and 1 across up to three subsection gauges, turns on the
 * filled animation of full subsections once enough of them are full, and plays a ready animation
 * when the first subsection becomes full. The ActiveSubsectionCount and fillAmount setters store
 * the new value and rerun their Reflect method only when the value changes. The fill range is
 * divided evenly among the active subsections. Create(master) must be called before use: OnCreate
 * creates the children, pushes the current count and fill to them, and hides the recovery
 * animation.
 */
using System;
using UnityEngine;

namespace App.Core
{
    /// <summary>
    /// inheritance: UXFormattedAnimator, UXFormattedComponent
    /// \brief Represents the bond gauge of a buddy on the owner's buddy party
    /// <prefab:path>Assets/UnityDev/App/00_ResourcesExt/02_UI/prefab/02_PartyStatus/BuddyStatusList/UX_BuddyBondGauge.prefab</prefab:path>
    /// </summary>
    public sealed class UXBBuddyBondGauge
        : UXFormattedAnimator, IUXGaugeMinimal
    {
        #region Constant
        /// <summary>
        /// Fixed size of both the subsection array and the recovery object array;
        /// ReflectActiveSubsectionCount and OnCreate index both from 0 to 2, so each array needs at
        /// least three entries.
        /// </summary>
        private const int c_nMaxSubsectionCount = 3;

        // count of full subsections needed before the filled animation is played
        private const int c_nDefaultSubsectionsFilledNeededForAnimationCount = 1;

        // count of full subsections needed when a subsection holds 200 points
        private const int c_nPlusSubsectionsFilledNeededForAnimationCount = 2;

        /// <summary>
        /// initial index of the bond gauge
        /// </summary>
        private const int c_nInitialGaugeIndex = 0;

        #endregion // Constant

        #region Declaration

        /// <summary>
        /// Only the first m_nActiveSubsectionCount entries receive fill values and filled-animation
        /// updates.
        /// </summary>
        [SerializeField] private UXBBuddyBondGaugeSubsection[] m_subsectionArray = default;

        /// <summary>
        /// parent object of the recovery animation
        /// </summary>
        [SerializeField] private GameObject m_recoveryGroupParent = default;

        /// <summary>
        /// recovery object of each subsection, active together with its subsection
        /// </summary>
        [SerializeField] private GameObject[] m_subsectionRecoveryObject = default;

        /// <summary>
        /// Looked up on this GameObject in OnCreate and created with the master pane, not assigned
        /// in the inspector.
        /// </summary>
        private UXSynchronizedSlaveAnimator m_slaveAnimator;

        /// <summary>
        /// played when the first subsection becomes full
        /// </summary>
        [SerializeField] private UXBBuddyBondGaugeReadyAnimator m_gaugeReadyAnimator = default;

        /// <summary>
        /// Forwarded to every subsection and to the slave animator during OnCreate, so it has to be
        /// stored before creation runs.
        /// </summary>
        private UXBPartyStatusPane m_master;

        /// <summary>
        /// Starts at the maximum, so all three subsections are shown until a caller lowers the
        /// count.
        /// </summary>
        private int m_nActiveSubsectionCount = c_nMaxSubsectionCount;
        private int m_nSubsectionsFilledNeededForAnimationCount = c_nDefaultSubsectionsFilledNeededForAnimationCount;
        /// <summary>
        /// Starts at 1, so after OnCreate every active subsection shows full until a caller sets a
        /// lower value.
        /// </summary>
        private float m_fFillAmount = 1f;

        #endregion // Declaration

        #region Function

        /// <summary>
        /// used to control show the images on the bond subsection
        /// </summary>
        /// <value>count</value>
        public int ActiveSubsectionCount
        {
            get
            {
                return this.m_nActiveSubsectionCount;
            }
            set
            {
                // Only visibility is updated for a new count; the fill split across subsections is
                // recomputed on the next fillAmount change.
                if (this.m_nActiveSubsectionCount == value)
                {
                    return;
                }

                this.m_nActiveSubsectionCount = value;
                this.ReflectActiveSubsectionCount();
            }
        }

        private void ReflectActiveSubsectionCount()
        {
            bool bIsActive;
            // Walks all three slots rather than only the active ones, so slots past the count are
            // hidden together with their recovery objects; for example, a count of 2 shows slots 0
            // and 1 and hides slot 2.
            for (int i = 0; i < c_nMaxSubsectionCount; ++i)
            {
                bIsActive = (i < this.m_nActiveSubsectionCount);
                this.m_subsectionArray[i].IsActive = bIsActive;
                this.m_subsectionRecoveryObject[i].SetActive(bIsActive);
            }
        }

        /// <summary>
        /// sets how many full subsections are needed for the filled animation, depending on the
        /// points the buddy attack Lv1 of the given buddy type needs
        /// </summary>
        public void RefreshSubsectionsFilledNeededForFilledAnimationCount(App.BuddyType _eBuddyType)
        {
            // Reads the Lv1 buddy attack point cost for this buddy type from save data and tests
            // it against 200 with a 0.01 threshold. A match means two full subsections are needed
            // before filled animations play; otherwise one is enough. The new requirement only
            // takes effect at the next ReflectFillAmount.
            bool bHas200PerSubsection = MathUtils.ApproximatelyThreshold(
                                            App.Core.SaveDataOrganizer.Instance.saveData.playerBasic.GetBuddyAttack1NeedPoint(BuddyAttackType.Lv1, _eBuddyType),
                                            200,
                                            0.01f);
            this.m_nSubsectionsFilledNeededForAnimationCount
                = bHas200PerSubsection ? c_nPlusSubsectionsFilledNeededForAnimationCount : c_nDefaultSubsectionsFilledNeededForAnimationCount;
        }

        /// <summary>
        /// shows or hides the recovery animation
        /// </summary>
        /// <param name="_bShow">whether the recovery animation is shown</param>
        public void ShowRecoveryAnimation(bool _bShow)
        {
            // Toggles the recovery group and this gauge's Animator together; OnCreate calls this
            // with false so the recovery animation starts off.
            this.m_recoveryGroupParent.gameObject.SetActive(_bShow);
            this.Animator.enabled = _bShow;
        }

        /// <summary>
        /// control gauge percentage for UI parts
        /// </summary>
        /// <value>percentage</value>
        public float fillAmount
        {
            get
            {
                return this.m_fFillAmount;
            }
            set
            {
                // Uses an exact float comparison, so an equal value skips both the subsection
                // update and the ready-animation check.
                if (this.m_fFillAmount == value)
                {
                    return;
                }

                this.m_fFillAmount = value;
                this.ReflectFillAmount();
            }
        }

        private void ReflectFillAmount()
        {
            // The first subsection's full state is sampled before the update, so the ready
            // animation fires only on the change from not full to full, not on every refresh while
            // it stays full.
            UXBBuddyBondGaugeSubsection firstSubsection = this.m_subsectionArray[c_nInitialGaugeIndex];
            bool bWasFirstSubsectionFull = Mathf.Approximately(firstSubsection.fillAmount, 1f);

            // Width of one subsection in overall fill terms, for example 1/3 with three active
            // subsections; the loops below do not run for a count of zero.
            float fFillAmountPerSubsection = MathUtils.DivideByZeroSafe(1f, (float)this.m_nActiveSubsectionCount);
            float fLowerLimitAmount;
            float fSubsectionFillAmount;
            float fLocalFillAmount = 0f;
            float fFillAmountPreviousLowerLimit = 0;
            int nFilledSubsectionCount = 0;

            // Example with three active subsections and a fill of 0.5: the bounds are 1/3, 2/3 and
            // 1. Subsection 0 gets 1 because 0.5 >= 1/3. Subsection 1 gets a partial value from
            // Normalize(0.5 - 1/3, 0, 1/3). Subsection 2 gets 0 because 0.5 <= 2/3.
            for (int i = 0; i < this.m_nActiveSubsectionCount; ++i)
            {
                // Upper bound of subsection i. At the end of the iteration it is carried into
                // fFillAmountPreviousLowerLimit and becomes the next subsection's lower bound.
                fLowerLimitAmount = MathUtils.DivideByZeroSafe(i + 1, (float)this.m_nActiveSubsectionCount);

                if (this.m_fFillAmount <= fFillAmountPreviousLowerLimit)
                {
                    fLocalFillAmount = 0f;
                }
                else if (this.m_fFillAmount >= fLowerLimitAmount)
                {
                    fLocalFillAmount = 1f;
                }
                else
                {
                    // Reads the fillAmount property, which returns the same field, and measures
                    // the part above this subsection's lower bound against one subsection width.
                    fLocalFillAmount = MathUtils.Normalize(fillAmount - fFillAmountPreviousLowerLimit, 0f, fFillAmountPerSubsection);
                }

                this.m_subsectionArray[i].fillAmount = fLocalFillAmount;

                // Only subsections that came out full by Mathf.Approximately count toward the
                // animation threshold.
                if (Mathf.Approximately(fLocalFillAmount, 1f))
                {
                    ++nFilledSubsectionCount;
                }

                fFillAmountPreviousLowerLimit = fLowerLimitAmount;
            }

            // With the two-subsection requirement and three active subsections, a fill of 0.5
            // leaves only one subsection full, so nothing animates; at 0.7 two are full and both
            // animate.
            bool bIsAnimationShown = (nFilledSubsectionCount >= this.m_nSubsectionsFilledNeededForAnimationCount);
            for (int n = 0; n < this.m_nActiveSubsectionCount; ++n)
            {
                // A subsection animates only when the threshold is met and its own fill is within
                // 0.01 of 1; partial subsections get false, which turns their animation off.
                // Inactive subsections are not touched.
                this.m_subsectionArray[n].ShowFilledAnimation(
                    bIsAnimationShown && MathUtils.ApproximatelyThreshold(this.m_subsectionArray[n].fillAmount, 1f, 0.01f));
            }

            bool bIsFirstSubsectionFull = Mathf.Approximately(firstSubsection.fillAmount, 1f);
            if (!bWasFirstSubsectionFull && bIsFirstSubsectionFull)
            {
                // Plays once on the change from not full to full of the first subsection; later
                // refreshes while it stays full do not replay it.
                this.m_gaugeReadyAnimator.PlayHardReset();
            }
        }

        #endregion // Function

        #region Create

        protected override bool RunCreateOnAwake { get { return false; } }

        /// <summary>
        /// used to control this UI in the bond gauge header
        /// </summary>
        /// <param name="_master"></param>
        public void Create(UXBPartyStatusPane _master)
        {
            // The master is stored before Create() because OnCreate passes it to the subsections
            // and the slave animator.
            this.m_master = _master;
            this.Create();
        }

        /// <summary>
        /// UI parts setting
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();

            // Creates all three subsections regardless of the active count, so hidden ones are
            // ready when the count rises.
            for (int i = 0; i < c_nMaxSubsectionCount; ++i)
            {
                this.m_subsectionArray[i].Create(this.m_master);
            }

            this.m_slaveAnimator = this.gameObject.SafeGetComponent<UXSynchronizedSlaveAnimator>();
            this.m_slaveAnimator.Create(this.m_master);

            this.m_gaugeReadyAnimator.Create();

            // Pushes the initial count and fill to the children only after they are created, since
            // ReflectFillAmount reads and writes the subsections' fillAmount.
            this.ReflectActiveSubsectionCount();
            this.ReflectFillAmount();
            this.ShowRecoveryAnimation(false);
        }

        /// <summary>
        /// Each owned child is disposed and its reference cleared; the null checks let this run
        /// even when a reference was never assigned.
        /// </summary>
        protected override void DoDispose()
        {
            if (null != this.m_gaugeReadyAnimator)
            {
                this.m_gaugeReadyAnimator.Dispose();
                this.m_gaugeReadyAnimator = null;
            }

            if (null != this.m_subsectionArray)
            {
                for (int i = 0; i < this.m_subsectionArray.Length; ++i)
                {
                    if (null != this.m_subsectionArray[i])
                    {
                        this.m_subsectionArray[i].Dispose();
                        this.m_subsectionArray[i] = null;
                    }
                }

                this.m_subsectionArray = null;
            }

            this.m_recoveryGroupParent = null;

            if (null != this.m_subsectionRecoveryObject)
            {
                // Recovery objects are only dereferenced here, not disposed or destroyed.
                for (int i = 0; i < this.m_subsectionRecoveryObject.Length; ++i) this.m_subsectionRecoveryObject[i] = null;
                this.m_subsectionRecoveryObject = null;
            }

            if (null != this.m_slaveAnimator)
            {
                this.m_slaveAnimator.Dispose();
                this.m_slaveAnimator = null;
            }

            this.m_master = null;
            base.DoDispose();
        }
        #endregion // Create
    }
}
