/*
 * Stores one battle character's selected weapon id and clothes id in Unity-serialized private
 * fields, set through the constructor or the properties. FixDLCDataIntegrityProblems checks each
 * stored id in turn. An id that EnumUtils.IsDefined rejects, or one whose table row names an
 * entitlement that HasDLCEntitlement denies, is replaced with that character's default by
 * ResetActiveWeaponID or ResetActiveClothesID. The method returns true when any reset was
 * attempted.
 */
using System;

namespace App
{
    [Serializable]
    public class ParameterBattleCharacter
    {
        public ParameterBattleCharacter(
             DataTableWeapon.ID activeWeaponID,
             DataTableClothes.ID activeClothesID)
        {
            m_activeWeaponID = activeWeaponID;
            m_activeClothesID = activeClothesID;
        }

        [UnityEngine.SerializeField]
        private DataTableWeapon.ID m_activeWeaponID;
        public DataTableWeapon.ID activeWeaponID
        {
            get { return m_activeWeaponID; }
            set { m_activeWeaponID = value; }
        }

        [UnityEngine.SerializeField]
        private DataTableClothes.ID m_activeClothesID;

        public DataTableClothes.ID activeClothesID
        {
            get { return m_activeClothesID; }
            set { m_activeClothesID = value; }
        }

        /// <summary>
        /// DLCデータをすでに購入したか判定し、購入していない場合は初期化する関数
        /// </summary>
        public bool FixDLCDataIntegrityProblems(BattleCharacterType _eBCType)
        {
            // Weapon and clothes are checked independently, so one call can reset both, and the
            // call still returns a single flag.
            bool isNecessery = false;
            var tables = Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance;
            var platformSpecific = Rensaren.GameFrame.CartridgeBase<App.Core.PlatformSpecificGF>.Instance.GenericManager;

            // The table lookup runs only in the else branch, so Data is never asked for an id that
            // failed the IsDefined check.
            if (!EnumUtils.IsDefined<DataTableWeapon.ID>(m_activeWeaponID))
            {
                ResetActiveWeaponID(_eBCType);
                isNecessery = true;
            }
            else
            {
                var data = tables.GetTable<DataTableWeapon>().Data(m_activeWeaponID);
                // The row's unlockDLCEntitlementID is an int and is converted to the entitlement
                // enum before the platform manager is asked. A false answer resets the weapon.
                if (!platformSpecific.HasDLCEntitlement(EnumUtils.IntCast<DataTableDLCEntitlement.ID>(data.unlockDLCEntitlementID)))
                {
                    ResetActiveWeaponID(_eBCType);
                    isNecessery = true;
                }
            }

            if (!EnumUtils.IsDefined<DataTableClothes.ID>(m_activeClothesID))
            {
                ResetActiveClothesID(_eBCType);
                isNecessery = true;
            }
            else
            {
                var data = tables.GetTable<DataTableClothes>().Data(m_activeClothesID);
                if (!platformSpecific.HasDLCEntitlement(EnumUtils.IntCast<DataTableDLCEntitlement.ID>(data.unlockDLCEntitlementID)))
                {
                    ResetActiveClothesID(_eBCType);
                    isNecessery = true;
                }
            }
            return isNecessery;
        }

        /// <summary>
        /// These defaults equal Constants.DefaultPlayerWeaponID and the buddy A, B and C default
        /// weapon ids there. They are written out here separately, so a change in one place needs
        /// the same change in the other.
        /// </summary>
        void ResetActiveWeaponID(BattleCharacterType _eBCType)
        {
            switch (_eBCType)
            {
                case BattleCharacterType.Tsumugi:
                    {
                        m_activeWeaponID = DataTableWeapon.ID.HamanoKen;
                        break;
                    }
                case BattleCharacterType.Iyo:
                    {
                        m_activeWeaponID = DataTableWeapon.ID.KasenKunai;
                        break;
                    }
                case BattleCharacterType.Hagane:
                    {
                        m_activeWeaponID = DataTableWeapon.ID.DenkaTekkou;
                        break;
                    }
                case BattleCharacterType.Komimi:
                    {
                        m_activeWeaponID = DataTableWeapon.ID.SekkaTuti;
                        break;
                    }
                // An unsupported type only logs an error. The stored id keeps its value, while
                // FixDLCDataIntegrityProblems still returns true to its caller.
                default:
                    {
                        UnityEngine.Debug.LogError($"Unsupported _eBCType: {_eBCType}!");
                        break;
                    }
            }
        }

        /// <summary>
        /// These defaults equal DefaultPlayerClothesID and the buddy A, B and C default clothes ids
        /// in Constants, so they must be changed together.
        /// </summary>
        void ResetActiveClothesID(BattleCharacterType _eBCType)
        {
            switch (_eBCType)
            {
                case BattleCharacterType.Tsumugi:
                    {
                        m_activeClothesID = DataTableClothes.ID.Tsumugi_Uniform_White;
                        break;
                    }
                case BattleCharacterType.Iyo:
                    {
                        m_activeClothesID = DataTableClothes.ID.Iyo_OdaClanOutfit_Black;
                        break;
                    }
                case BattleCharacterType.Hagane:
                    {
                        m_activeClothesID = DataTableClothes.ID.Hagane_ShogunateOutfit_Black;
                        break;
                    }
                case BattleCharacterType.Komimi:
                    {
                        m_activeClothesID = DataTableClothes.ID.Komimi_Kimono_White;
                        break;
                    }
                default:
                    {
                        UnityEngine.Debug.LogError($"Unsupported _eBCType: {_eBCType}!");
                        break;
                    }
            }
        }
    }
}
