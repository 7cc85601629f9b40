/*
 * Owns the common save data and at most one loaded slot save. Entry loads the common data
 * synchronously and marks the cartridge ready. Slot data is loaded only by LoadSlotData and is
 * written back by RequestFlushLoadedSlotData or UnloadSlotData. CheckSaveDataInSlot reads a slot
 * into a separate object and leaves the loaded one in place.
 */
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;

namespace App.Core {
    public class SaveDataOrganizer : CartridgeBase<SaveDataOrganizer> {
        /// <summary>
        /// True while the action test scene (the one whose launcher is ActionTestUIManager) is
        /// loaded; the integrity check and input UI update in LoadSlotData are skipped there.
        /// </summary>
        public static bool IsActionTestScene {
            get {
                // FindObjectOfType scans the loaded scene on every read, so this is costly to call
                // often.
                return null != UnityEngine.Object.FindObjectOfType<ActionTestUIManager>();
            }
        }

        //! 内部で利用するデータ
        private SaveData m_saveData;    //!< セーブデータ
        private CommonSaveData m_commonSaveData; //<! 共通データ(スロット情報にかかわらないデータ)

        public override void Entry(GameFrame gameFrame) {
            LoadNonSlotSaveData();

            base.SetReady();
        }
        /// <summary>
        /// Drops both references without saving; changes are written only by the Save calls in the
        /// flush and unload methods.
        /// </summary>
        public override void Remove() {
            if(IsSlotDataLoaded) {
                m_saveData = null;
            }
            m_commonSaveData = null;
        }

        private void LoadNonSlotSaveData() {
            m_commonSaveData = new CommonSaveData();
            m_commonSaveData.Load();
        }

        //! 設定ファイルをリロードするときに、いったん記録されているインポートの履歴を残しておく必要があるため
        public void RequestReloadNonSlotSaveDataOnImport() {
            // The backup must be taken from the current instance before LoadNonSlotSaveData
            // replaces it, and is then written into the freshly loaded one.
            var importBackupSet = this.CommonSaveData.CreateImportBackupSet();
            LoadNonSlotSaveData();
            importBackupSet.ExportTo( this.CommonSaveData );
        }

        //! スロット
        public SaveData saveData => m_saveData;

        public bool IsSlotDataLoaded => m_saveData is not null;

        public void LoadSlotData( int _slot ) {
            m_saveData = new SaveData( _slot );
            m_saveData.Load();
            // Any developVersion other than 117 resets the whole slot to defaults and saves it at
            // once; only a slot already at 117 gets the integrity check and input UI refresh, and
            // not in the action test scene.
            if(m_saveData.info.developVersion != 117) {
                m_saveData.AllInitialize();
                m_saveData.Save();
            } else if(!IsActionTestScene) {
                m_saveData.CheckDataIntegrityPostLoad();
                CartridgeBase<PersistentUIControllerGF>.Instance.KeySpriteController.ReflectActiveInputUITypeFromSavedData();
            }

            // Runs in every branch, so force feedback always follows the loaded or just-reset
            // options.
            CartridgeBase<GFCInput>.Instance.EnableControllerForceFeedback( m_saveData.optionsData.IsControllerForceFeedbackOn );
        }
        public void RequestFlushLoadedSlotData() {
            if(IsSlotDataLoaded) {
                m_saveData.Save();
            }
        }

        public void UnloadSlotData() {
            if(IsSlotDataLoaded) {
                m_saveData.Save();
                m_saveData = null;
            }
        }

        /**
         * @brief そのスロットにデータがあるかチェックして、データがあったらそのデータを返す
         */
        public SaveData CheckSaveDataInSlot( int _slot ) {
            SaveData tempData = new SaveData( _slot );
            // A missing file returns null without loading anything.
            if(!tempData.DoesFileExist) {
                return null;
            }

            tempData.Load();
            return tempData;
        }

        public CommonSaveData CommonSaveData => m_commonSaveData;

        public void RequestFlushCommonData() {
            // Guarded because Remove sets m_commonSaveData to null.
            if(m_commonSaveData is not null) {
                m_commonSaveData.Save();
            }
        }

        public bool HasPlayedBefore {
            // No null guard here: reading or writing before Entry or after Remove throws
            // NullReferenceException.
            get {
                return m_commonSaveData.HasPlayedBefore;
            }
            set {
                m_commonSaveData.HasPlayedBefore = value;
            }
        }

        public AppConsts.Options.Language ActiveLanguage {
            get {
                return m_commonSaveData.ActiveLanguage;
            }
            set {
                m_commonSaveData.ActiveLanguage = value;
            }
        }

        /// <summary>
        /// Every language other than Japanese counts as foreign, so these two are always opposites.
        /// </summary>
        public bool IsActiveLanguageForeign => ActiveLanguage != AppConsts.Options.Language.Japanese;
        public bool IsActiveLanguageDefault => ActiveLanguage == AppConsts.Options.Language.Japanese;
    }
}
