using UnityEngine;

namespace App.Core
{
    /// <summary>
    /// inheritance: UXFormattedAnimator, UXFormattedComponent
    /// Describes a buddy status pane in party status and battle party status.
    /// prefab:Assets/UnityDev/App/00_ResourcesExt/02_UI/prefab/02_PartyStatus/BuddyStatusList/UX_BuddyBondStatusPane.prefab
    /// </summary>
    public sealed class UXBBuddyStatusPane
        : UXFormattedAnimator
    {
        /// <summary>
        /// These must match bool parameters in the pane's animator controller.
        /// </summary>
        private const string c_sIsSelectedParamName = "IsSelected";
        private const string c_sIsSelectedInstantParamName = "IsSelectedInstant";

        #region Declaration

        private bool m_bIsSelected;
        private bool m_bTransitionIsSelectedInstant;

        [SerializeField] private UXSpriteSetStateImage m_faceSpriteSetImage = default;
        [SerializeField] private UXBBuddyBondGauge m_bondGauge = default;
        private float m_fCachedBondRatio;

        private App.BuddyType m_eCachedBuddyType = App.BuddyType.NONE;

        [SerializeField] private UXBBuddyAffectionAnimator m_buddyAffectionAnimator = default;

        private GameManager m_gameManager;
        private UXBPartyStatusPane m_master;

        #endregion // Declaration

        #region Function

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
        /// get the select state of the pane
        /// </summary>
        /// <value>select flag</value>
        public bool IsSelected { get { return this.m_bIsSelected; } }

        /// <summary>
        /// whether the card is selected or not
        /// </summary>
        /// <param name="_bIsSelected">select flag</param>
        /// <param name="_bInstant">Whether the selection state should change instantly</param>
        public void SetSelected(bool _bIsSelected, bool _bInstant)
        {
            // The state is stored before it is applied, so it survives while the animator is
            // inactive. OnEnable applies it again.
            this.m_bIsSelected = _bIsSelected;
            this.m_bTransitionIsSelectedInstant = _bInstant;
            this.ReflectIsSelectedStateToAnimator();
        }

        /// <summary>
        /// Nothing is written while there is no animator or it is inactive. The cached values wait
        /// for OnEnable.
        /// </summary>
        private void ReflectIsSelectedStateToAnimator()
        {
            if (null == this.Animator)
            {
                return;
            }

            if (!this.Animator.isActiveAndEnabled)
            {
                return;
            }

            // At most one bool is true. Selecting with a transition sets IsSelected, selecting
            // instantly sets IsSelectedInstant, and deselecting clears both.
            this.Animator.SetBool(c_sIsSelectedParamName, this.m_bIsSelected && !this.m_bTransitionIsSelectedInstant);
            this.Animator.SetBool(c_sIsSelectedInstantParamName, this.m_bIsSelected && this.m_bTransitionIsSelectedInstant);
        }

        /// <summary>
        /// the buddy type shown in the pane
        /// </summary>
        /// <value>buddy type</value>
        public App.BuddyType BuddyType
        {
            get
            {
                return this.m_eCachedBuddyType;
            }
            set
            {
                // The gauge's animation threshold is recomputed only when the type changes.
                // Because the cache starts at NONE, setting NONE leaves the gauge's default of one
                // subsection.
                if (this.m_eCachedBuddyType == value)
                {
                    return;
                }

                this.m_eCachedBuddyType = value;
                this.m_bondGauge.RefreshSubsectionsFilledNeededForFilledAnimationCount(this.m_eCachedBuddyType);
            }
        }

        /// <summary>
        /// used to switch face data
        /// </summary>
        /// <param name="_spriteSet"></param>
        public void ReplaceFaceSpriteSet(UXSpriteSet _spriteSet)
        {
            this.m_faceSpriteSetImage.ReplaceSpriteSet(_spriteSet);
        }

        /// <summary>
        /// change the facial expression of the face image
        /// </summary>
        public void SetFacialExpression(AppConsts.UI.eFacialExpression _eFacialExpression)
        {
            // Count is ignored, and the face keeps its current state.
            if (AppConsts.UI.eFacialExpression.Count == _eFacialExpression)
            {
                return;
            }

            // The enum value is used directly as the sprite set state, so the enum order must
            // match the sprite set order.
            this.m_faceSpriteSetImage.State = (int)_eFacialExpression;
        }

        /// <summary>
        /// affection gauge pertentage
        /// <params name="_bondRatio">0 to 1</params>
        /// </summary>
        public float BondRatio
        {
            private get
            {
                return this.m_fCachedBondRatio;
            }
            set
            {
                // This is an exact float comparison; only a different value is pushed to the
                // gauge.
                if (value == this.m_fCachedBondRatio)
                {
                    return;
                }

                this.m_fCachedBondRatio = value;
                this.ReflectBondRatioToSelectedGauge();
            }
        }

        private void ReflectBondRatioToSelectedGauge()
        {
            // OnCreate also calls this with the cached ratio, which is 0 until set. The gauge
            // starts full, so this makes it match the pane.
            this.m_bondGauge.fillAmount = this.m_fCachedBondRatio;
        }

        /// <summary>
        /// how many bar is useable, e.g. 2 means only 2 bar can be buddy bond gauge
        /// </summary>
        /// <value>bond gauge count</value>
        public int BondGaugeBarCount
        {
            get
            {
                return this.m_bondGauge.ActiveSubsectionCount;
            }
            // Valid values are 0..3, matching the gauge's subsection count.
            set
            {
                this.m_bondGauge.ActiveSubsectionCount = value;
            }
        }

        /// <summary>
        /// plays the affection animation
        /// </summary>
        /// <param name="_nAffectionPointCount">(unused) how many bond gauge bar should recovery</param>
        public void RequestAddAffection(int _nAffectionPointCount)
        {
            // Each call restarts the affection animation from its start.
            this.m_buddyAffectionAnimator.PlayHardReset();
        }

        #endregion // Function

        /// <summary>
        /// make sure the panel is correctly displayed
        /// </summary>
        private void OnEnable()
        {
            // On enable, the stored selection is applied as instant, so a pane that becomes
            // visible jumps to its state without a transition. This overwrites the instant flag
            // from the last SetSelected.
            this.m_bTransitionIsSelectedInstant = true;
            this.ReflectIsSelectedStateToAnimator();
        }

        #region Create

        protected override bool RunCreateOnAwake { get { return false; } }

        public void Create(GameManager _gameManager, UXBPartyStatusPane _master)
        {
            this.m_gameManager = _gameManager;
            // The master is passed on to the bond gauge, which hands it to its subsections and
            // slave animators.
            this.m_master = _master;

            this.Create();
        }

        /// <summary>
        /// use this to display the ui widget for certain page
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();

            this.m_faceSpriteSetImage.Create();
            this.m_bondGauge.Create(this.m_master);
            this.m_buddyAffectionAnimator.Create();

            // This runs after the bond gauge is created, because it writes the gauge's fill.
            this.ReflectBondRatioToSelectedGauge();
        }

        /// <summary>
        /// use this to clean the memory
        /// </summary>
        protected override void DoDispose()
        {
            if (null != this.m_buddyAffectionAnimator)
            {
                this.m_buddyAffectionAnimator.Dispose();
                this.m_buddyAffectionAnimator = null;
            }

            if (null != this.m_faceSpriteSetImage)
            {
                this.m_faceSpriteSetImage.Dispose();
                this.m_faceSpriteSetImage = null;
            }

            if (null != this.m_bondGauge)
            {
                this.m_bondGauge.Dispose();
                this.m_bondGauge = null;
            }

            this.m_gameManager = null;
            this.m_master = null;
            base.DoDispose();
        }

        #endregion // Create
    }
}
