using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using App.Core;

namespace App.Core
{
    /// <summary>
    /// inheritance: UXFormattedComponent
    /// Shows the gold earned in the mission with a rolling counter and a drop effect
    /// prefab:Assets/UnityDev/App/App.Core/UI/Component/Common/UXB_MissionGoldCounter.prefab
    /// </summary>
    public sealed class UXBMissionGoldCounter
        : UXFormattedComponent
    {
        /// <summary>
        /// the text showing the mission gold
        /// </summary>
        [SerializeField] private UXFormattedText m_text = default;

        /// <summary>
        /// This is null until OnCreate builds it around the created text.
        /// </summary>
        private IntTextRollingCounterTask m_rollingCounterTask;

        /// <summary>
        /// the target position of the gold drop effect
        /// </summary>
        [SerializeField] private RectTransform m_dropEffectTarget = default;
        [SerializeField] private UXBGoldDropEffectDisplayController m_dropEffectDisplayController = default;

        /// <summary>
        /// This is the cap handed to the rolling counter. The default is 999999.
        /// </summary>
        [SerializeField] private int m_displayMaxValue = 999999;
        private GameManager m_gameManager;

        /// <summary>
        /// called when the mission gold changes
        /// </summary>
        /// <param name="_nMissionGold"></param>
        private void OnMissionGoldAdded(int _nMissionGold)
        {
            this.RefreshTextRolling(_nMissionGold);
            this.m_dropEffectDisplayController.RequestDisplay();
        }

        /// <summary>
        /// adjust the coin number to display desired number
        /// </summary>
        /// <param name="_nMissionGold"></param>
        private void RefreshTextRolling(int _nMissionGold)
        {
            m_rollingCounterTask.StartContinuous(_nMissionGold);
        }

        private void RefreshTextInstant(int _nMissionGold)
        {
            m_rollingCounterTask.FinishInstant();
            m_rollingCounterTask.CachedLerpValue = _nMissionGold;
        }

        /// <summary>
        /// make sure the display spot is accurate
        /// </summary>
        private void RefreshDropEffectTargetPos()
        {
            // The target's world position is cached. Converting to Vector2 drops z.
            this.m_v2DropEffectTargetPosCached = this.m_dropEffectTarget.position;
        }

        /// <summary>
        /// refreshes the cached drop effect target position, e.g. when resolution is changed
        /// </summary>
        public void RequestRefreshDropEffectTargetPos()
        {
            this.RefreshDropEffectTargetPos();
        }

        private Vector2 m_v2DropEffectTargetPosCached = Vector2.zero;

        /// <summary>
        /// the cached drop effect target position
        /// </summary>
        public Vector2 DropEffectTargetPos
        {
            get
            {
                return this.m_v2DropEffectTargetPosCached;
            }
        }

        /// <summary>
        /// when component is made to be seen again, restore the data
        /// </summary>
        private void OnEnable()
        {
            // Awake does not run Create, so OnEnable can run before OnCreate. This is fine because
            // the refresh reads only the serialized target.
            this.RefreshDropEffectTargetPos();
        }

        protected override bool RunCreateOnAwake { get { return false; } }

        /// <summary>
        /// The game manager must be supplied before creation. OnCreate reads its money and
        /// subscribes to its event, so calling the parameterless Create directly would fail.
        /// </summary>
        public void Create(GameManager _gameManager)
        {
            this.m_gameManager = _gameManager;
            this.Create();
        }

        /// <summary>
        /// use to initialize the setting for the logic and UI
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();
            this.m_text.Create();

            // "{0:n0}" groups thousands with no decimals. For example, 12345 shows as 12,345 under
            // an English culture.
            this.m_rollingCounterTask = new IntTextRollingCounterTask(this.m_text.Text, "{0:n0}", 1f);
            this.m_rollingCounterTask.MaxValue = this.m_displayMaxValue;
            // Seeding with the current total makes the first change roll from that total rather
            // than from zero.
            this.m_rollingCounterTask.CachedLerpValue = this.m_gameManager.MoneyInGame;

            this.m_gameManager.MoneyInGameChangedEvent.AddListener(OnMissionGoldAdded);
            this.m_dropEffectDisplayController.Create();
            this.RefreshDropEffectTargetPos();
        }

        /// <summary>
        /// release the memory
        /// </summary>
        protected override void DoDispose()
        {
            // The listener is removed before the text and counter are disposed, so no late event
            // reaches them. The guard lets disposal run even if Create never did.
            if ((null != this.m_gameManager) && (null != this.m_gameManager.MoneyInGameChangedEvent))
            {
                this.m_gameManager.MoneyInGameChangedEvent.RemoveListener(OnMissionGoldAdded);
            }

            if (null != this.m_dropEffectDisplayController)
            {
                this.m_dropEffectDisplayController.Dispose();
                this.m_dropEffectDisplayController = null;
            }

            this.m_dropEffectTarget = null;

            if (null != this.m_text)
            {
                this.m_text.Dispose();
                this.m_text = null;
            }

            if (null != this.m_rollingCounterTask)
            {
                this.m_rollingCounterTask.Dispose();
                this.m_rollingCounterTask = null;
            }

            this.m_gameManager = null;

            base.DoDispose();
        }
    }
}
