/*
 * Keeps static debug-camera state and builds the debug-camera menu section. The state covers the
 * player and three buddies (eye and mouth facial IDs, lip ID and wink flag) plus five on/off
 * switches for UI, effects, enemies, buddy movement and aiming, and each value is paired with a
 * UnityEvent for its changes. Values are read through static getters, but the events stay null
 * until Create runs, so listeners must subscribe after Create. Create first allocates every event,
 * then builds a debug camera directory under the menu's system node holding a camera info text and
 * four toggles. Each toggle writes its static field and then raises the matching event, and the
 * info text hands its TMP_Text to CameraInfoTextUpdater listeners so other code fills in its
 * contents.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using Rensaren.Core;

namespace Rensaren.GameFrame
{
    /// <summary>
    /// All state lives in static fields, so every reader in the program sees one shared set of
    /// values.
    /// </summary>
    public static class DebugMenuDebugCamera
    {
        // プレイヤーのFacialID
        public enum FacialID
        {
            //! 通常
            Pain = 0,

            //! 喜
            Joy,

            //! 怒
            Angly,

            //! 哀
            Sad,

            //! 楽
            Happy,

            //! 驚
            Surprise,

            //! 真剣
            Serious,

            //! 疲れ
            Tired,

            //! 呆れ
            Disappointment,

            //! 恐怖
            Fear,

            //! 無し
            None = -1
        }

        // プレイヤーのLipID
        public enum LipID
        {
            /// <summary>
            /// Vowel mouth shapes are numbered A = 0 through O = 4; None = -1 lies outside that
            /// range so it can mark that no lip shape is selected.
            /// </summary>
            A = 0,
            I,
            U,
            E,
            O,

            // 無し
            None = -1
        }

        /// <summary>
        /// Stored as int rather than FacialID; the enum members count up from Pain = 0, so Happy
        /// gives 4, and listeners receive these raw numbers.
        /// </summary>
        private static int m_playerEyeFacialID = (int)FacialID.Happy;
        /// <summary>
        /// Null until Create assigns a new UnityEvent, so OnPlayerEyeFacialIDChanged returns null
        /// before then; the same holds for every event field in this class.
        /// </summary>
        private static UnityEvent<int> m_playerEyeFacialIDChanged = null;
        public static int PlayerEyeFacialID { get { return m_playerEyeFacialID; } }
        public static UnityEvent<int> OnPlayerEyeFacialIDChanged { get { return m_playerEyeFacialIDChanged; } }

        private static int m_playerMouthFacialID = (int)FacialID.Happy;
        private static UnityEvent<int> m_playerMouthFacialIDChanged = null;
        public static int PlayerMouthFacialID { get { return m_playerMouthFacialID; } }
        public static UnityEvent<int> OnPlayerMouthFacialIDChanged { get { return m_playerMouthFacialIDChanged; } }

        /// <summary>
        /// Starts at LipID.None (-1), meaning no mouth shape, unlike the facial IDs, which start at
        /// Happy.
        /// </summary>
        private static int m_playerLipID = (int)LipID.None;
        private static UnityEvent<int> m_playerLipIDChanged = null;
        public static int PlayerLipID { get { return m_playerLipID; } }
        public static UnityEvent<int> OnPlayerLipIDChanged { get { return m_playerLipIDChanged; } }

        /// <summary>
        /// The wink flags for the player and buddies start false and follow the same field, event
        /// and getter pattern as the ID fields above.
        /// </summary>
        private static bool m_playerIsWink = false;
        private static UnityEvent<bool> m_playerIsWinkChanged = null;
        public static bool PlayerIsWink { get { return m_playerIsWink; } }
        public static UnityEvent<bool> OnPlayerIsWinkChanged { get { return m_playerIsWinkChanged; } }

        private static int m_buddyAEyeFacialID = (int)FacialID.Happy;
        private static UnityEvent<int> m_buddyAEyeFacialIDChanged = null;
        public static int BuddyAEyeFacialID { get { return m_buddyAEyeFacialID; } }
        public static UnityEvent<int> OnBuddyAEyeFacialIDChanged { get { return m_buddyAEyeFacialIDChanged; } }

        private static int m_buddyAMouthFacialID = (int)FacialID.Happy;
        private static UnityEvent<int> m_buddyAMouthFacialIDChanged = null;
        public static int BuddyAMouthFacialID { get { return m_buddyAMouthFacialID; } }
        public static UnityEvent<int> OnBuddyAMouthFacialIDChanged { get { return m_buddyAMouthFacialIDChanged; } }

        private static int m_buddyALipID = (int)LipID.None;
        private static UnityEvent<int> m_buddyALipIDChanged = null;
        public static int BuddyALipID { get { return m_buddyALipID; } }
        public static UnityEvent<int> OnBuddyALipIDChanged { get { return m_buddyALipIDChanged; } }

        private static bool m_buddyAIsWink = false;
        private static UnityEvent<bool> m_buddyAIsWinkChanged = null;
        public static bool BuddyAIsWink { get { return m_buddyAIsWink; } }
        public static UnityEvent<bool> OnBuddyAIsWinkChanged { get { return m_buddyAIsWinkChanged; } }

        private static int m_buddyBEyeFacialID = (int)FacialID.Happy;
        private static UnityEvent<int> m_buddyBEyeFacialIDChanged = null;
        public static int BuddyBEyeFacialID { get { return m_buddyBEyeFacialID; } }
        public static UnityEvent<int> OnBuddyBEyeFacialIDChanged { get { return m_buddyBEyeFacialIDChanged; } }

        private static int m_buddyBMouthFacialID = (int)FacialID.Happy;
        private static UnityEvent<int> m_buddyBMouthFacialIDChanged = null;
        public static int BuddyBMouthFacialID { get { return m_buddyBMouthFacialID; } }
        public static UnityEvent<int> OnBuddyBMouthFacialIDChanged { get { return m_buddyBMouthFacialIDChanged; } }

        private static int m_buddyBLipID = (int)LipID.None;
        private static UnityEvent<int> m_buddyBLipIDChanged = null;
        public static int BuddyBLipID { get { return m_buddyBLipID; } }
        public static UnityEvent<int> OnBuddyBLipIDChanged { get { return m_buddyBLipIDChanged; } }

        private static bool m_buddyBIsWink = false;
        private static UnityEvent<bool> m_buddyBIsWinkChanged = null;
        public static bool BuddyBIsWink { get { return m_buddyBIsWink; } }
        public static UnityEvent<bool> OnBuddyBIsWinkChanged { get { return m_buddyBIsWinkChanged; } }

        private static int m_buddyCEyeFacialID = (int)FacialID.Happy;
        private static UnityEvent<int> m_buddyCEyeFacialIDChanged = null;
        public static int BuddyCEyeFacialID { get { return m_buddyCEyeFacialID; } }
        public static UnityEvent<int> OnBuddyCEyeFacialIDChanged { get { return m_buddyCEyeFacialIDChanged; } }

        private static int m_buddyCMouthFacialID = (int)FacialID.Happy;
        private static UnityEvent<int> m_buddyCMouthFacialIDChanged = null;
        public static int BuddyCMouthFacialID { get { return m_buddyCMouthFacialID; } }
        public static UnityEvent<int> OnBuddyCMouthFacialIDChanged { get { return m_buddyCMouthFacialIDChanged; } }

        private static int m_buddyCLipID = (int)LipID.None;
        private static UnityEvent<int> m_buddyCLipIDChanged = null;
        public static int BuddyCLipID { get { return m_buddyCLipID; } }
        public static UnityEvent<int> OnBuddyCLipIDChanged { get { return m_buddyCLipIDChanged; } }

        private static bool m_buddyCIsWink = false;
        private static UnityEvent<bool> m_buddyCIsWinkChanged = null;
        public static bool BuddyCIsWink { get { return m_buddyCIsWink; } }
        public static UnityEvent<bool> OnBuddyCIsWinkChanged { get { return m_buddyCIsWinkChanged; } }

        /// <summary>
        /// These switches start true; Create passes the current field to each toggle it builds as
        /// that toggle's default state.
        /// </summary>
        private static bool m_isUIEnabled = true;
        private static UnityEvent<bool> m_uiEnableChanged = null;
        public static bool IsUIEnabled { get { return m_isUIEnabled; } }
        public static UnityEvent<bool> OnUIEnableChanged { get { return m_uiEnableChanged; } }

        private static bool m_isEffectEnabled = true;
        private static UnityEvent<bool> m_effectEnableChanged = null;
        public static bool IsEffectEnabled { get { return m_isEffectEnabled; } }
        public static UnityEvent<bool> OnEffectEnableChanged { get { return m_effectEnableChanged; } }

        private static bool m_isEnemyEnabled = true;
        private static UnityEvent<bool> m_enemyEnableChanged = null;
        public static bool IsEnemyEnabled { get { return m_isEnemyEnabled; } }
        public static UnityEvent<bool> OnEnemyEnableChanged { get { return m_enemyEnableChanged; } }

        private static bool m_isBuddyEnabled = true;
        private static UnityEvent<bool> m_buddyEnableChanged = null;
        public static bool IsBuddyEnabled { get { return m_isBuddyEnabled; } }
        public static UnityEvent<bool> OnBuddyEnableChanged { get {return m_buddyEnableChanged; } }

        private static bool m_isAimingEnabled = true;
        private static UnityEvent<bool> m_aimingEnableChanged = null;
        public static bool IsAimingEnabled { get { return m_isAimingEnabled; } }
        public static UnityEvent<bool> OnAimingEnableChanged { get { return m_aimingEnableChanged; } }

        /// <summary>
        /// The info text node raises this with its own TMP_Text, so subscribers write camera
        /// details straight into the displayed text.
        /// </summary>
        private static UnityEvent<TMP_Text> m_cameraInfoTextUpdater = null;
        public static UnityEvent<TMP_Text> CameraInfoTextUpdater { get { return m_cameraInfoTextUpdater; } }

        /// <summary>
        /// Call once before subscribing to any event: each call assigns fresh UnityEvent instances,
        /// so listeners added to the earlier instances are no longer raised.
        /// </summary>
        public static void Create()
        {
            m_playerEyeFacialIDChanged = new UnityEvent<int>();
            m_playerMouthFacialIDChanged = new UnityEvent<int>();
            m_playerLipIDChanged = new UnityEvent<int>();
            m_playerIsWinkChanged = new UnityEvent<bool>();

            m_buddyAEyeFacialIDChanged = new UnityEvent<int>();
            m_buddyAMouthFacialIDChanged = new UnityEvent<int>();
            m_buddyALipIDChanged = new UnityEvent<int>();
            m_buddyAIsWinkChanged = new UnityEvent<bool>();

            m_buddyBEyeFacialIDChanged = new UnityEvent<int>();
            m_buddyBMouthFacialIDChanged = new UnityEvent<int>();
            m_buddyBLipIDChanged = new UnityEvent<int>();
            m_buddyBIsWinkChanged = new UnityEvent<bool>();

            m_buddyCEyeFacialIDChanged = new UnityEvent<int>();
            m_buddyCMouthFacialIDChanged = new UnityEvent<int>();
            m_buddyCLipIDChanged = new UnityEvent<int>();
            m_buddyCIsWinkChanged = new UnityEvent<bool>();

            m_uiEnableChanged = new UnityEvent<bool>();
            m_effectEnableChanged = new UnityEvent<bool>();
            m_enemyEnableChanged = new UnityEvent<bool>();
            m_buddyEnableChanged = new UnityEvent<bool>();
            m_aimingEnableChanged = new UnityEvent<bool>();

            m_cameraInfoTextUpdater = new UnityEvent<TMP_Text>();


            // Every node below attaches to the shared debug menu; the camera section hangs off its
            // system node, and the info text sits one level deeper.
            DebugMenu dbgMenu = GameFrame.GetDebugMenu();

            DebugMenuNodeDirectory debugCameraDira = dbgMenu.CreateDirectory(dbgMenu.systemNode, "デバッグカメラ");
            DebugMenuNodeDirectory debugCameraInfoDira = dbgMenu.CreateDirectory(debugCameraDira, "デバッグカメラ情報");
            // The text starts empty, with font size 15 and height 92. The lambda reads
            // m_cameraInfoTextUpdater each time it runs instead of holding one instance, so it
            // always forwards to the event set by the latest Create; the null-conditional skips
            // the call if no event exists.
            dbgMenu.CreateText(debugCameraInfoDira, "", 15, (t) => { m_cameraInfoTextUpdater?.Invoke(t); }, 92);

            // The field is written before the event fires, so a listener that reads IsUIEnabled
            // inside its handler already sees the new value; the last argument hands the current
            // field to the toggle as its default.
            dbgMenu.CreateToggle(debugCameraDira, "UI 表示/非表示", (bCondition) =>
            {
                m_isUIEnabled = bCondition;
                m_uiEnableChanged?.Invoke(bCondition);
            }, m_isUIEnabled);

            // The effect, buddy and aiming toggles below follow the same order: write the field,
            // then raise the event.
            dbgMenu.CreateToggle(debugCameraDira, "エフェクト 表示/非表示", (bCondition) =>
            {
                m_isEffectEnabled = bCondition;
                m_effectEnableChanged?.Invoke(bCondition);
            }, m_isEffectEnabled);

            dbgMenu.CreateToggle(debugCameraDira, "バディ移動 ON/OFF", (bCondition) =>
            {
                m_isBuddyEnabled = bCondition;
                m_buddyEnableChanged?.Invoke(bCondition);
            }, m_isBuddyEnabled);

            dbgMenu.CreateToggle(debugCameraDira, "視線制御 ON/OFF", (bCondition) =>
            {
                m_isAimingEnabled = bCondition;
                m_aimingEnableChanged?.Invoke(bCondition);
            }, m_isAimingEnabled);
        }
    }
}
