/*
 * Shows the remaining mission time as two-digit minutes and seconds, updated from the game
 * manager's seconds-changed event. Create(gameManager) must be called first. OnCreate caches each
 * text's GameObject and active state, shows 00 in both texts and then subscribes to the event. The
 * minutes and seconds visibility setters compare against a cached flag and skip SetActive when
 * nothing changes; the colon follows the minutes. DoDispose unsubscribes before releasing the
 * texts.
 */
using UnityEngine;
using UnityEngine.Events;
using App.Core;

namespace App.Core
{
    /// <summary>
    /// inheritance: UXFormattedComponent
    /// Use this Controller to create the time counter item in battle(HUD partial)
    /// <prefab:path>Assets/UnityDev/App/00_ResourcesExt/00_Scenario/30_Battle/UX_BattleHud/UX_TimeCounter/UX_TimeCounter</prefab:path>
    /// </summary>
    public class UXBRemainingTimeCounter
        : UXFormattedComponent
    {
        # region Declaration

        /// <summary>
        /// Pads to two digits, so 5 prints as 05; a value above 99 prints in full, for example 123.
        /// </summary>
        private const string c_sNumberFormat = "{0:00}";
        [SerializeField] private UXFormattedText m_secondsText = default;
        private GameObject m_secondsGO;
        /// <summary>
        /// Cached copy of the seconds object's active state, used by the setter to skip repeated
        /// SetActive calls; seeded in OnCreate.
        /// </summary>
        private bool m_bIsSecondsActive;

        /// <summary>
        /// Shown and hidden together with the minutes text.
        /// </summary>
        [SerializeField] private GameObject m_colon = default;

        [SerializeField] private UXFormattedText m_minutesText = default;
        private GameObject m_minutesGO;
        private bool m_bIsMinutesActive;

        /// <summary>
        /// Supplies the rest time and the seconds-changed event; set by Create(gameManager) and
        /// needed by OnCreate and the IsActive setter.
        /// </summary>
        private GameManager m_gameManager;

        #endregion // Declaration

        #region Function 

        /// <summary>
        /// show
        /// </summary>
        private bool IsActive
        {
            get
            {
                return base.gameObject.activeSelf;
            }
            set
            {
                // On a switch from hidden to shown, the text is refreshed from the current mission
                // rest time, converted to seconds, before activation, so an old value is not shown
                // when the counter appears.
                if (value && !this.IsActive)
                {
                    this.RefreshTime(UXBRootUIController.ConvertRawRemainingMissionTimeToSecs(this.m_gameManager.MissionRestTime));
                }
                base.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Used this to call RefreshTime to get new data
        /// </summary>
        /// <param name="_nRemainingMissionTimeSecs"></param>
        private void OnRemainingMissionTimeSecsChanged(int _nRemainingMissionTimeSecs)
        {
            this.RefreshTime(_nRemainingMissionTimeSecs);
        }

        /// <summary>
        /// handle the second text show
        /// </summary>
        private bool IsSecondsActive
        {
            get
            {
                return this.m_secondsGO.activeSelf;
            }
            set
            {
                // Compares against the cached flag rather than activeSelf, so a change made
                // directly on the GameObject elsewhere is not noticed here.
                if (this.m_bIsSecondsActive == value)
                {
                    return;
                }

                this.m_secondsGO.SetActive(value);

                this.m_bIsSecondsActive = value;
            }
        }

        /// <summary>
        /// handle the minite text show
        /// </summary>
        private bool IsMinutesActive
        {
            get
            {
                return this.m_minutesGO.activeSelf;
            }
            set
            {
                if (this.m_bIsMinutesActive == value)
                {
                    return;
                }

                this.m_minutesGO.SetActive(value);
                // Hiding the minutes also hides the colon, leaving only the seconds.
                this.m_colon.SetActive(value);

                this.m_bIsMinutesActive = value;
            }
        }

        /// <summary>
        /// Set the text formatted to update new time
        /// </summary>
        /// <param name="_nTimeSecs">time</param>
        private void RefreshTime(int _nTimeSecs)
        {
            int remainingTimeMinutes, remainingTimeSecs;
            // The total seconds are split into minutes and remaining seconds, then each part is
            // written with the two-digit format; for example, 2 minutes and 5 seconds read 02 and
            // 05.
            UXTextFormatUtility.SplitDurationMinutes(_nTimeSecs, out remainingTimeMinutes, out remainingTimeSecs);
            this.m_minutesText.SetTextFormatted(c_sNumberFormat, remainingTimeMinutes);
            this.m_secondsText.SetTextFormatted(c_sNumberFormat, remainingTimeSecs);
        }

        #endregion //Function

        #region Create

        protected override bool RunCreateOnAwake { get { return false; } }

        public void Create(GameManager _gameManager)
        {
            this.m_gameManager = _gameManager;
            this.Create();
        }

        /// <summary>
        /// separate the date into second and minite, which are two components for our date display design
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();

            this.m_secondsText.Create();
            this.m_secondsGO = this.m_secondsText.gameObject;
            // The getter reads m_secondsGO, so that field must be assigned on the line above
            // before the cache is seeded.
            this.m_bIsSecondsActive = this.IsSecondsActive;

            this.m_minutesText.Create();
            this.m_minutesGO = this.m_minutesText.gameObject;
            this.m_bIsMinutesActive = this.IsMinutesActive;

            // Both texts show 00 until the first change event or an activation refresh.
            this.RefreshTime(0);

            // Subscribed last, once both texts have been created, because the handler writes to
            // both of them.
            this.m_gameManager.MissionRestTimeSecondsChangedEvent.AddListener(OnRemainingMissionTimeSecsChanged);
        }

        protected override void DoDispose()
        {
            // The null checks let dispose run even when Create(gameManager) was never called.
            if ((null != this.m_gameManager) && (null != this.m_gameManager.MissionRestTimeSecondsChangedEvent))
            {
                this.m_gameManager.MissionRestTimeSecondsChangedEvent.RemoveListener(OnRemainingMissionTimeSecsChanged);
            }

            if (null != this.m_secondsText) 
            {
                this.m_secondsText.Dispose();
                this.m_secondsText = null;
            }
            // The GameObject references are cleared without being destroyed.
            this.m_secondsGO = null;

            if (null != this.m_minutesText)
            {
                this.m_minutesText.Dispose();
                this.m_minutesText = null;
            }
            this.m_minutesGO = null;

            this.m_gameManager = null;

            base.DoDispose();
        }

        #endregion // Create
    }
}
