/*
 * Shows one battle character's overview in the equipment screen: name, role, active clothes with a
 * category label, and the active weapon handed to the shared weapon section. Setting
 * TargetCharacterID caches the ID and rebuilds the display only when the ID changes; NONE means
 * nothing is cached. ClearCacheAndForceRefresh clears the cache to NONE and reassigns the same ID,
 * which forces a rebuild. The data tables are fetched in OnCreate, so the ID must not be set
 * before that.
 */
using App.Core;
using UnityEngine;
using UniTask = Cysharp.Threading.Tasks.UniTask;

namespace App
{
    public sealed class UXHEquipmentOverviewDetailPane : UXHEquipmentDetailPaneBase
    {
        /// <summary>
        /// Tables looked up once in OnCreate and dropped in DoDispose.
        /// </summary>
        private DataTableBattleCharacter m_dataTableBattleCharacter;
        private DataTableMenuCharacter m_dataTableMenuCharacter;
        private DataTableClothes m_dataTableClothes;
        private DataTableEquipableItemCategory m_dataTableEquipableItemCategory;

        private const DataTableBattleCharacter.ID c_eUncachedBattleCharacterID = DataTableBattleCharacter.ID.NONE;
        /// <summary>
        /// The last applied character ID; NONE means cleared, so the next assignment of any real ID
        /// refreshes the display.
        /// </summary>
        private DataTableBattleCharacter.ID m_eCachedTargetCharacterID = DataTableBattleCharacter.ID.NONE;

        [SerializeField]
        private UXDataTableText m_characterNameText;
        [SerializeField]
        private UXDataTableText m_characterRoleText;
        [SerializeField]
        private UXDataTableText m_clothesNameText;
        [SerializeField]
        private UXDataTableText m_clothesCategoryText;

        /// <summary>
        /// Adds a reset of the cached ID to the base clearing of the weapon section.
        /// </summary>
        protected override void DoClearCache()
        {
            base.DoClearCache();

            m_eCachedTargetCharacterID = DataTableBattleCharacter.ID.NONE;
        }

        /// <summary>
        /// Does nothing when nothing is cached. Otherwise, with a cached character X, ClearCache
        /// sets the cache to NONE, so assigning X passes the equality check in the setter and
        /// rebuilds every text and the weapon.
        /// </summary>
        public void ClearCacheAndForceRefresh()
        {
            DataTableBattleCharacter.ID eTempCachedTargetCharacterID = TargetCharacterID;

            if (DataTableBattleCharacter.ID.NONE != eTempCachedTargetCharacterID) {
                ClearCache();
                TargetCharacterID = eTempCachedTargetCharacterID;
            }
        }

        public DataTableBattleCharacter.ID TargetCharacterID
        {
            get => m_eCachedTargetCharacterID;
            // An equal value returns early, so repeated assignments cost nothing. Setting NONE
            // over a real ID stores NONE, and the refresh only logs an error, so the earlier texts
            // stay in place.
            set {
                if (m_eCachedTargetCharacterID == value) {
                    return;
                }

                m_eCachedTargetCharacterID = value;
                ReflectCachedTargetCharacterID();
            }
        }

        private void ReflectCachedTargetCharacterID()
        {
            if (DataTableBattleCharacter.ID.NONE == m_eCachedTargetCharacterID) {
                Debug.LogError($"{nameof(m_eCachedTargetCharacterID)} is NONE!");
                return;
            }

            // The battle character row gives the menu character ID, used for the name. Its own
            // index, cast to BattleCharacterType, is used to ask the GameManager for the active
            // clothes and weapon.
            DataTableBattleCharacter.DataPack dataPack = m_dataTableBattleCharacter.Data(m_eCachedTargetCharacterID);

            DataTableMenuCharacter.ID eMenuCharacterID = EnumUtils.IntCast<DataTableMenuCharacter.ID>(dataPack.menuCharacterID);
            DataTableMenuCharacter.DataPack dataPackMenuCharacter = m_dataTableMenuCharacter.Data(eMenuCharacterID);

            BattleCharacterType eBattleCharacterType = (BattleCharacterType)dataPack.index;

            m_characterNameText.DataTableTextIDAsInt = dataPackMenuCharacter.nameTextID;
            m_characterRoleText.DataTableTextIDAsInt = dataPack.roleTextID;

            DataTableClothes.ID eEquippedClothesID = GameManager.GetBattleCharacterActiveClothes(eBattleCharacterType);
            DataTableClothes.DataPack clothesDataPack = m_dataTableClothes.Data(eEquippedClothesID);

            m_clothesNameText.DataTableTextIDAsInt = clothesDataPack.nameTextID;
            // The category label always comes from the Clothes category entry, whatever clothes
            // are equipped.
            m_clothesCategoryText.DataTableTextIDAsInt = m_dataTableEquipableItemCategory.Data(DataTableEquipableItemCategory.ID.Clothes).nameTextID;

            // Setting the weapon section's target refreshes the weapon part from this character's
            // active weapon.
            WeaponSection.TargetWeaponID = GameManager.GetBattleCharacterActiveWeapon(eBattleCharacterType);
        }

        protected override void OnCreate()
        {
            base.OnCreate();

            DataTable dataTableRepository = DataTable.Instance;

            m_dataTableBattleCharacter = dataTableRepository.GetTable<DataTableBattleCharacter>();
            m_dataTableMenuCharacter = dataTableRepository.GetTable<DataTableMenuCharacter>();
            m_dataTableClothes = dataTableRepository.GetTable<DataTableClothes>();
            m_dataTableEquipableItemCategory = dataTableRepository.GetTable<DataTableEquipableItemCategory>();

            m_characterNameText.Create();
            m_characterRoleText.Create();
            m_clothesNameText.Create();
            m_clothesCategoryText.Create();
        }

        /// <summary>
        /// Releases the texts in reverse order of creation and then the table references, before
        /// the base disposes the weapon section.
        /// </summary>
        protected override void DoDispose()
        {
            if (null != m_clothesCategoryText) {
                m_clothesCategoryText.Dispose();
                m_clothesCategoryText = null;
            }

            if (null != m_clothesNameText) {
                m_clothesNameText.Dispose();
                m_clothesNameText = null;
            }

            if (null != m_characterRoleText) {
                m_characterRoleText.Dispose();
                m_characterRoleText = null;
            }

            if (null != m_characterNameText) {
                m_characterNameText.Dispose();
                m_characterNameText = null;
            }

            m_dataTableEquipableItemCategory = null;
            m_dataTableClothes = null;
            m_dataTableMenuCharacter = null;
            m_dataTableBattleCharacter = null;

            base.DoDispose();
        }
    }
}
