/*
 * Holds the player's option settings as serialized fields, with properties on top that clamp
 * values on write. It covers volumes, camera direction and strength, buddy and cut-in choices,
 * controller preset and force feedback, camp and battle BGM overrides, and a camp background
 * override. Enum-typed settings are stored as ints and cast back in their getters. The constructor
 * runs ResetToDefaultAll and then sets the camera free strength. FixDLCDataIntegrityProblems
 * checks both BGM overrides against the platform manager's DLC entitlements and puts any override
 * the player does not hold back to NONE.
 */
using System;
using UnityEngine;

using Rensaren.GameFrame;

namespace App
{
	/// <summary>
	/// オプション設定データ
	/// </summary>
	[System.Serializable]
	public sealed class OptionsData
	{
        #region ENUM
        /// <summary>
        /// Choices for the camp and battle BGM overrides, where NONE (index 0) means no override.
        /// BGMOverrideCount below equals the 107 members here, so a member added without raising
        /// that count would be clamped down to the current last index by the setters.
        /// </summary>
        public enum BGMOverrideIndex
        {
            NONE,

            DivineTuning,

            Camp,

            Map001,
            Map002,
            Map003,
            Map004,
            Map005,
            Map006,
            Map007,
            Map008,

            PreBattle,
            PreBossBattle,
            KenshinBattle,
            ShingenBattle,
            KenshinShingenBattle,
            NobunagaBattle,
            DemonLordBattle,
            RegularBoss,
            BubbleSpaceIyo,
            BubbleSpaceHagane,
            BubbleSpaceKomimi,
            LoyaltyAttack,
            Pinch,

            Trapped001,
            Trapped002,
            Trapped003,
            Trapped004,
            Trapped005,
            Trapped006,

            Result,

            Blooming,

            TalkEvent001,
            TalkEvent002,
            TalkEvent003,
            TalkEvent004,
            TalkEvent005,
            TalkEvent006,
            TalkEvent007,
            TalkEvent008,
            TalkEvent009,
            TalkEvent010,
            TalkEvent011,
            TalkEvent012,
            TalkEvent013,
            TalkEvent014,
            TalkEvent015,
            TalkEvent016,
            TalkEvent017,
            TalkEvent018,
            TalkEvent019,
            TalkEvent020,
            TalkEvent021,
            TalkEvent022,
            TalkEvent023,
            TalkEvent024,
            TalkEvent025,
            TalkEvent026,
            TalkEvent027,
            TalkEvent028,
            TalkEvent029,
            TalkEvent030,
            TalkEvent031,
            TalkEvent032,
            TalkEvent033,
            TalkEvent034,
            TalkEvent035,
            TalkEvent036,
            TalkEvent037,
            TalkEvent038,
            TalkEvent039,
            TalkEvent040,
            TalkEvent041,
            TalkEvent042,
            TalkEvent043,
            TalkEvent044,
            TalkEvent045,
            TalkEvent046,
            TalkEvent047,
            TalkEvent048,
            TalkEvent049,
            TalkEvent050,
            TalkEvent051,
            TalkEvent052,
            TalkEvent053,
            TalkEvent054,
            TalkEvent055,
            TalkEvent056,
            TalkEvent057,
            TalkEvent058,
            TalkEvent059,
            TalkEvent060,

            BloomingSolo_Tsumugi,
            BloomingSolo_Iyo,
            BloomingSolo_Hagane,
            BloomingSolo_Komimi,

            BGSeries001,
            BGSeries002,
            BGSeries003,
            BGSeries004,
            BGSeries005,
            BGSeries006,
            BGSeries007,
            BGSeries008,
            BGSeries009,
            BGSeries010,
            BGSeries011,
        }

        /// <summary>
        /// The on/off setters below clamp to 0..1, so they can only store Off (0) or On (1).
        /// </summary>
        public enum OnOff
        {
            Off,
            On
        }

        public enum SelectDirection
        {
            Normal,
            Reversed
        }

        /// <summary>
        /// FixedMaxLevel (0) is both the default for every buddy and the fallback value of
        /// GetBattleCutInToPlayForBuddy.
        /// </summary>
        public enum BattleCutInToPlayForBuddy
        {
            FixedMaxLevel,
            Random
        }

        public enum ControllerPreset
        {
            A,
            B,
            C
        }

        /// <summary>
        /// SteamData's setter clamps this to 0..4, where SwitchController is index 4.
        /// GuideHelpDisplayCount matches these five members.
        /// </summary>
        public enum GuideHelpDisplay
        {
            XInputController,
            Keyboard,
            PS4Controller,
            PS5Controller,
            SwitchController,
        }
        #endregion ENUM

        #region VALUE
        #region BGM
        public const int OnOffCount = 2;
        public const SelectDirection DefaultSelectDirection = SelectDirection.Normal;
        public const int SelectDirectionCount = 2;


        /// <summary>
        /// BGM, SE and voice share these bounds, and each volume starts at the maximum of 100.
        /// </summary>
        public const int VolumeMinAbsolute = 0;
        public const int VolumeMaxAbsolute = 100;
        public const int VolumeDefaultAbsolute = 100;

        [SerializeField]
        private float m_bgmVolumeAbsolute;
		/// <summary>
		/// Setting 130 stores 100 and setting -5 stores 0. Serialization writes straight to the
		/// field, so the clamp only covers assignments made through this property.
		/// </summary>
		public float BGMVolumeAbsolute
		{
			get { return m_bgmVolumeAbsolute; }
			set { m_bgmVolumeAbsolute = Mathf.Clamp(value, VolumeMinAbsolute, VolumeMaxAbsolute); }
		}
        /// <summary>
        /// Passes the absolute value with bounds 0 and 100 to MathUtils.Normalize. The SE and voice
        /// properties below follow the same pattern.
        /// </summary>
        public float BGMVolumeNormalized
        {
            get { return MathUtils.Normalize(BGMVolumeAbsolute, VolumeMinAbsolute, VolumeMaxAbsolute); }
        }

        [SerializeField]
        private float m_seVolumeAbsolute;
        public float SEVolumeAbsolute
        {
            get { return m_seVolumeAbsolute; }
            set { m_seVolumeAbsolute = Mathf.Clamp(value, VolumeMinAbsolute, VolumeMaxAbsolute); }
        }
        public float SEVolumeNormalized
        {
            get { return MathUtils.Normalize(SEVolumeAbsolute, VolumeMinAbsolute, VolumeMaxAbsolute); }
        }

        [SerializeField]
        private float m_voiceVolumeAbsolute;
        public float VoiceVolumeAbsolute
        {
            get { return m_voiceVolumeAbsolute; }
            set { m_voiceVolumeAbsolute = Mathf.Clamp(value, VolumeMinAbsolute, VolumeMaxAbsolute); }
        }
        public float VoiceVolumeNormalized
        {
            get { return MathUtils.Normalize(VoiceVolumeAbsolute, VolumeMinAbsolute, VolumeMaxAbsolute); }
        }
        #endregion BGM

        #region CAMERA
        /// <summary>
        /// Regular camera strength is kept within 50..150, with 100 as the default. It is
        /// normalized against bounds 0..100, so the default sits at the upper bound passed to the
        /// normalizer and 101..150 lie past it.
        /// </summary>
        public const int CameraRegularStrengthMinAbsolute = 50;
        public const int CameraRegularStrengthMaxAbsolute = 150;
        public const int CameraRegularStrengthDefaultAbsolute = 100;
        private const int CameraRegularStrengthNormalizeMin = 0;
        private const int CameraRegularStrengthNormalizeMax = 100;

        [SerializeField]
        private int m_cameraVerticalDirection;
        [SerializeField]
        private float m_cameraVerticalStrengthAbsolute;
        [SerializeField]
        private int m_cameraHorizontalDirection;
        [SerializeField]
        private float m_cameraHorizontalStrengthAbsolute;

        /// <summary>
        /// Stored strengths go up to 150, above the 100 bound passed here. This call goes through
        /// NormalizeAllowOverflow rather than the Normalize used for volumes.
        /// </summary>
        private float NormalizeCameraRegularStrength(float _fCameraRegularStrengthMaxAbsolute)
        {
            return MathUtils.NormalizeAllowOverflow(_fCameraRegularStrengthMaxAbsolute, CameraRegularStrengthNormalizeMin, CameraRegularStrengthNormalizeMax);
        }

        /// <summary>
        /// The setter clamps the enum's int to 0..1, so any out-of-range cast ends up as Normal or
        /// Reversed. The getter casts the raw field, which serialization can fill with any int.
        /// </summary>
        public SelectDirection CameraVerticalDirection
        {
            get { return (SelectDirection)m_cameraVerticalDirection; }
            set { m_cameraVerticalDirection = Mathf.Clamp((int)value, 0, (int)SelectDirection.Reversed); }
        }
        public bool IsCameraInvertedVertical
        {
            get { return (SelectDirection.Reversed == CameraVerticalDirection); }
        }

        /// <summary>
        /// Setting 30 stores 50 and setting 200 stores 150. The horizontal strength below behaves
        /// the same way.
        /// </summary>
        public float CameraVerticalStrengthAbsolute
        {
            get { return m_cameraVerticalStrengthAbsolute; }
            set { m_cameraVerticalStrengthAbsolute = Mathf.Clamp(value, CameraRegularStrengthMinAbsolute, CameraRegularStrengthMaxAbsolute); }
        }
        public float CameraVerticalStrengthNormalized
        {
            get { return NormalizeCameraRegularStrength(CameraVerticalStrengthAbsolute); }
        }

        public SelectDirection CameraHorizontalDirection
        {
            get { return (SelectDirection)m_cameraHorizontalDirection; }
            set { m_cameraHorizontalDirection = Mathf.Clamp((int)value, 0, (int)SelectDirection.Reversed); }
        }
        public bool IsCameraInvertedHorizontal
        {
            get { return (SelectDirection.Reversed == CameraHorizontalDirection); }
        }

        public float CameraHorizontalStrengthAbsolute
        {
            get { return m_cameraHorizontalStrengthAbsolute; }
            set { m_cameraHorizontalStrengthAbsolute = Mathf.Clamp(value, CameraRegularStrengthMinAbsolute, CameraRegularStrengthMaxAbsolute); }
        }
        public float CameraHorizontalStrengthNormalized
        {
            get { return NormalizeCameraRegularStrength(CameraHorizontalStrengthAbsolute); }
        }

        /// <summary>
        /// Free camera strength runs from 1 to 20 and defaults to 20. Only the constructor applies
        /// this default; ResetToDefaultOptionsTop does not touch it.
        /// </summary>
        private const int CameraFreeStrengthMinAbsolute = 1;
        private const int CameraFreeStrengthMinNormalized = 0;
        private const int CameraFreeStrengthMaxAbsolute = 20;
        private const int CameraFreeStrengthDefaultAbsolute = 20;

        [SerializeField]
        private int m_cameraFreeStrengthAbsolute;
        #endregion CAMERA

        #region PLAY
        [SerializeField]
        private int m_buddySelectDirection;
        public SelectDirection BuddySelectDirection
        {
            get { return (SelectDirection)m_buddySelectDirection; }
            set { m_buddySelectDirection = Mathf.Clamp((int)value, 0, (int)SelectDirection.Reversed); }
        }
        public bool IsBuddySelectInverted
        {
            get { return (SelectDirection.Reversed == BuddySelectDirection); }
        }

        [SerializeField]
        private int m_buddyItemSelectDirection;
        public SelectDirection BuddyItemSelectDirection
        {
            get { return (SelectDirection)m_buddyItemSelectDirection; }
            set { m_buddyItemSelectDirection = Mathf.Clamp((int)value, 0, (int)SelectDirection.Reversed); }
        }
        public bool IsBuddyItemSelectInverted
        {
            get { return (SelectDirection.Reversed == BuddyItemSelectDirection); }
        }

        /// <summary>
        /// Defaults to On (1). The setter clamps to 0..1, so only Off and On can be stored through
        /// it.
        /// </summary>
        public const OnOff DefaultPlayBattleCutIn = OnOff.On;
        [SerializeField]
        private int m_playBattleCutIn;
        public OnOff PlayBattleCutInOnOff
        {
            get { return (OnOff)m_playBattleCutIn; }
            set { m_playBattleCutIn = Mathf.Clamp((int)value, 0, 1); }
        }
        public bool IsPlayBattleCutInOn { get { return (OnOff.On == PlayBattleCutInOnOff); } }

        /// <summary>
        /// Each buddy's cut-in choice defaults to FixedMaxLevel. The three setters clamp to 0..1,
        /// which matches BattleCutInToPlayForBuddyCount of 2.
        /// </summary>
        public const BattleCutInToPlayForBuddy DefaultBattleCutInToPlayForBuddy = BattleCutInToPlayForBuddy.FixedMaxLevel;
        public const int BattleCutInToPlayForBuddyCount = 2;
        [SerializeField]
        private int m_battleCutInToPlayForIyo;
        public BattleCutInToPlayForBuddy BattleCutInToPlayForIyo
        {
            get { return (BattleCutInToPlayForBuddy)m_battleCutInToPlayForIyo; }
            set { m_battleCutInToPlayForIyo = Mathf.Clamp((int)value, 0, 1); }
        }

        [SerializeField]
        private int m_battleCutInToPlayForHagane;
        public BattleCutInToPlayForBuddy BattleCutInToPlayForHagane
        {
            get { return (BattleCutInToPlayForBuddy)m_battleCutInToPlayForHagane; }
            set { m_battleCutInToPlayForHagane = Mathf.Clamp((int)value, 0, 1); }
        }

        [SerializeField]
        private int m_battleCutInToPlayForKomimi;
        public BattleCutInToPlayForBuddy BattleCutInToPlayForKomimi
        {
            get { return (BattleCutInToPlayForBuddy)m_battleCutInToPlayForKomimi; }
            set { m_battleCutInToPlayForKomimi = Mathf.Clamp((int)value, 0, 1); }
        }

        /// <summary>
        /// Maps BuddyType.A, B and C to the Iyo, Hagane and Komimi settings, in that order. Any
        /// other value logs an error and returns FixedMaxLevel, the same value as the default.
        /// </summary>
        public BattleCutInToPlayForBuddy GetBattleCutInToPlayForBuddy(BuddyType _eBuddyType)
        {
            switch (_eBuddyType)
            {
                case BuddyType.A: return BattleCutInToPlayForIyo;
                case BuddyType.B: return BattleCutInToPlayForHagane;
                case BuddyType.C: return BattleCutInToPlayForKomimi;
            }

            Debug.LogError(string.Format("Unsupported _eBuddyType: {0}!", _eBuddyType));
            return BattleCutInToPlayForBuddy.FixedMaxLevel;
        }

        public const OnOff DefaultControllerForceFeedback = OnOff.On;
        [SerializeField]
        private int m_controllerForceFeedback;
        public OnOff ControllerForceFeedbackOnOff
        {
            get { return (OnOff)m_controllerForceFeedback; }
            set { m_controllerForceFeedback = Mathf.Clamp((int)value, 0, 1); }
        }
        public bool IsControllerForceFeedbackOn { get { return (OnOff.On == ControllerForceFeedbackOnOff); } }

        /// <summary>
        /// Defaults to preset A. The setter clamps to 0..2, which covers A through C.
        /// </summary>
        public const ControllerPreset DefaultControllerPreset = ControllerPreset.A;
        public const int ControllerPresetCount = 3;
        [SerializeField]
        private int m_controllerPreset;
        public ControllerPreset ActiveControllerPreset
        {
            get { return (ControllerPreset)m_controllerPreset; }
            set { m_controllerPreset = Mathf.Clamp((int)value, 0, (int)ControllerPreset.C); }
        }
        /// <summary>
        /// A shares its case with default, so a stored int outside 0..2, such as one read straight
        /// from serialized data, resolves to PresetA.
        /// </summary>
        public DataTableGamePadPreset.ID ActiveControllerPresetID
        {
            get
            {
                switch (ActiveControllerPreset)
                {
                    case ControllerPreset.A: default: return DataTableGamePadPreset.ID.PresetA;
                    case ControllerPreset.B: return DataTableGamePadPreset.ID.PresetB;
                    case ControllerPreset.C: return DataTableGamePadPreset.ID.PresetC;
                }
            }
        }

        /// <summary>
        /// Clamped to 1..20: setting 0 stores 1, and setting 25 stores 20.
        /// </summary>
        public int CameraFreeStrengthAbsolute
        {
            get { return m_cameraFreeStrengthAbsolute; }
            set { m_cameraFreeStrengthAbsolute = Mathf.Clamp(value, CameraFreeStrengthMinAbsolute, CameraFreeStrengthMaxAbsolute); }
        }
        /// <summary>
        /// Normalized with a lower bound of 0 instead of the absolute minimum of 1, and an upper
        /// bound of 20.
        /// </summary>
        public float CameraFreeStrengthNormalized
        {
            get { return MathUtils.Normalize(CameraFreeStrengthAbsolute, CameraFreeStrengthMinNormalized, CameraFreeStrengthMaxAbsolute); }
        }
        #endregion PLAY

        #region BGM EX
        /// <summary>
        /// Both override setters clamp to MinBGMOverride..MinBGMOverride + BGMOverrideCount - 1,
        /// which is 0..106. Index 106 is BGSeries011, and NONE (0) is the default.
        /// </summary>
        public const BGMOverrideIndex DefaultBGMOverride = BGMOverrideIndex.NONE;
        public const int MinBGMOverride = 0;
        public const int BGMOverrideCount = 107;
        [SerializeField]
        private int m_campBGMOverrideIndex;
        public BGMOverrideIndex CampBGMOverrideIndex
        {
            get { return (BGMOverrideIndex)m_campBGMOverrideIndex; }
            set { m_campBGMOverrideIndex = Mathf.Clamp((int)value, MinBGMOverride, MinBGMOverride + BGMOverrideCount - 1); }
        }
        [SerializeField]
        private int m_battleBGMOverrideIndex;
        public BGMOverrideIndex BattleBGMOverrideIndex
        {
            get { return (BGMOverrideIndex)m_battleBGMOverrideIndex; }
            set { m_battleBGMOverrideIndex = Mathf.Clamp((int)value, MinBGMOverride, MinBGMOverride + BGMOverrideCount - 1); }
        }

        /// <summary>
        /// Looks up the DLC entitlement tied to the current index. If the platform manager reports
        /// that the entitlement is not held, the index is set to NONE through the setter and the
        /// method returns true. Otherwise it returns false and leaves the value as it is. The
        /// getter and setter delegates let this one routine serve both the camp field and the
        /// battle field.
        /// </summary>
        private bool FixBGMOverrideIndexDLCIntegrity(Func<BGMOverrideIndex> _indexGetter, Action<BGMOverrideIndex> _indexSetter)
        {
            DataTableDLCEntitlement.ID eDLCEntitlementID = DataTableExtensions.GetDLCEntitlementID(_indexGetter.Invoke());
            if (false == CartridgeBase<Core.PlatformSpecificGF>.Instance.GenericManager.HasDLCEntitlement(eDLCEntitlementID))
            {
                _indexSetter.Invoke(BGMOverrideIndex.NONE);
                return true;
            }

            return false;
        }
        #endregion BGM EX

        #region EV
        private const DataTableCampMap.ID DefaultCampBackgroundOverrideID = DataTableCampMap.ID.NONE;
        [SerializeField]
        private DataTableCampMap.ID m_campBackgroundOverrideID = DataTableCampMap.ID.NONE;
        /// <summary>
        /// A stored value with no matching member in DataTableCampMap.ID reads back as NONE. The
        /// setter stores any value without checking it.
        /// </summary>
        public DataTableCampMap.ID CampBackgroundOverrideID
        {
            get { return EnumUtils.IsDefined<DataTableCampMap.ID>(m_campBackgroundOverrideID) ? m_campBackgroundOverrideID : DataTableCampMap.ID.NONE; }
            set { m_campBackgroundOverrideID = value; }
        }
        #endregion EV

        #region OTHER
        [SerializeField]
        private int m_language;
        #endregion OTHER

        #region GUIDE HELP
        public const int GuideHelpDisplayCount = 5;
        public const GuideHelpDisplay DefaultGuideHelpDisplay = GuideHelpDisplay.XInputController;
        #endregion GUIDE HELP
        #endregion VALUE

        #region CONSTRUCT
        /// <summary>デフォルトコンストラクタ.</summary>
        public OptionsData()
        {
            // Runs the full reset first, then sets the camera free strength, which neither reset
            // method touches. That value goes through the property, so it is clamped to 1..20.
            ResetToDefaultAll();

            CameraFreeStrengthAbsolute = CameraFreeStrengthDefaultAbsolute;
        }
        #endregion CONSTRUCT

        #region FUNCTION
        private void ResetToDefaultAll()
        {
            ResetToDefaultOptionsTop();
            ResetToDefaultOthers();
        }

        /// <summary>
        /// Writes defaults straight to the backing fields, bypassing the setters. Every default
        /// written here lies within its setter's range. Camera free strength and language are not
        /// reset here.
        /// </summary>
        private void ResetToDefaultOptionsTop()
        {
            m_bgmVolumeAbsolute = VolumeDefaultAbsolute;
            m_seVolumeAbsolute = VolumeDefaultAbsolute;
            m_voiceVolumeAbsolute = VolumeDefaultAbsolute;

            m_cameraVerticalDirection = (int)DefaultSelectDirection;
            m_cameraVerticalStrengthAbsolute = CameraRegularStrengthDefaultAbsolute;
            m_cameraHorizontalDirection = (int)DefaultSelectDirection;
            m_cameraHorizontalStrengthAbsolute = CameraRegularStrengthDefaultAbsolute;

            m_buddySelectDirection = (int)DefaultSelectDirection;
            m_buddyItemSelectDirection = (int)DefaultSelectDirection;
            m_playBattleCutIn = (int)DefaultPlayBattleCutIn;
            m_battleCutInToPlayForIyo = (int)DefaultBattleCutInToPlayForBuddy;
            m_battleCutInToPlayForHagane = (int)DefaultBattleCutInToPlayForBuddy;
            m_battleCutInToPlayForKomimi = (int)DefaultBattleCutInToPlayForBuddy;
            m_controllerForceFeedback = (int)DefaultControllerForceFeedback;
            m_controllerPreset = (int)DefaultControllerPreset;

            // Both BGM overrides go back to NONE, so this reset needs no DLC entitlement check.
            m_campBGMOverrideIndex = (int)DefaultBGMOverride;
            m_battleBGMOverrideIndex = (int)DefaultBGMOverride;

            m_campBackgroundOverrideID = DefaultCampBackgroundOverrideID;
        }

        /// <summary>
        /// Public entry point for the top-level reset. It leaves language and camera free strength
        /// unchanged.
        /// </summary>
        public void RequestResetToDefaultOptionsTop()
        {
            ResetToDefaultOptionsTop();
        }

        private void ResetToDefaultOthers()
        {
            // Only the full reset, which runs from the constructor, puts language back to 0.
            m_language = 0;
        }

        /// <summary>
        /// Uses |= rather than || so the battle override is still checked after the camp override
        /// was fixed. Returns true if either override was reset to NONE.
        /// </summary>
        public bool FixDLCDataIntegrityProblems()
        {
            bool bDidFixAnything = false;

            bDidFixAnything |= FixBGMOverrideIndexDLCIntegrity(() => { return CampBGMOverrideIndex; }, (BGMOverrideIndex value) => { CampBGMOverrideIndex = value; });
            bDidFixAnything |= FixBGMOverrideIndexDLCIntegrity(() => { return BattleBGMOverrideIndex; }, (BGMOverrideIndex value) => { BattleBGMOverrideIndex = value; });


            return bDidFixAnything;
        }
        #endregion FUNCTION
    }
}
