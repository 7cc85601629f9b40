/*
 * Holds one player's saved progress: money, which buddies are open, buddy attack gauges, owned
 * weapons and clothes, the weapon and clothes each battle character has equipped, buddy item
 * slots, opened and available skills, and affection levels and points. Unity writes the plain
 * fields directly, but the dictionaries and hash sets are flattened into arrays by
 * OnBeforeSerialize and rebuilt by OnAfterDeserialize. Most queries read the shared data tables
 * through CartridgeBase<App.Core.DataTable>. Additions of weapons and clothes are gated by DLC
 * entitlement, affection thresholds walk a linked chain of table rows, and equip skills are
 * recomputed by walking each equipped weapon's level chain.
 */
using System.Collections.Generic;
using Rensaren.GameFrame;
using UnityEngine;

namespace App
{
    /// <summary>
    /// Implements ISerializationCallbackReceiver so that the dictionaries and sets, which Unity
    /// cannot serialize, can be staged through the serialized arrays declared further down.
    /// </summary>
    [System.Serializable]
    public class ParameterPlayerBasic : ISerializationCallbackReceiver
    {
        /// <summary>
        /// Kept at or below Constants.kMoneyMax by the money setter; the setter sets no lower
        /// bound.
        /// </summary>
        [SerializeField]
        private int m_money;
        /// <summary>
        /// Backing field of activeBuddy.
        /// </summary>
        [SerializeField]
        private BuddyType m_buddyType;
        /// <summary>
        /// Builds a new-game state. The weapon and clothes dictionaries must exist before the
        /// per-character loop, because that loop adds each character's starting gear to them.
        /// </summary>
        public ParameterPlayerBasic()
        {
            m_money = 0;
            this.m_buddyType = BuddyType.NONE;
            // Every bit is cleared here, so every buddy starts locked until the SetBuddyOpen calls
            // further down set their bits.
            m_buddyLock = 0;
            // One gauge per buddy, indexed by the buddy type's integer value. Each gauge starts
            // from the same RatioParameter arguments.
            m_buddyAttackPoint = new RatioParameter[3];
            m_buddyAttackPoint[(int)(BuddyType.A)] = new RatioParameter(1.0f, 1.0f);
            m_buddyAttackPoint[(int)(BuddyType.B)] = new RatioParameter(1.0f, 1.0f);
            m_buddyAttackPoint[(int)(BuddyType.C)] = new RatioParameter(1.0f, 1.0f);
            m_weapon = new Dictionary<DataTableWeapon.ID, Weapon>();
            m_clothes = new Dictionary<DataTableClothes.ID, Clothes>();

            // Maps each buddy slot to the battle character whose equipment it uses. NONE maps to
            // NONE, so buddy lookups with NONE return NONE from getBattleCharacterActiveWeapon
            // instead of indexing m_battleCharacter.
            m_buddyBattleCharacterDictionary = new Dictionary<BuddyType, BattleCharacterType>(Constants.BuddyTypeWithNoneCount);
            m_buddyBattleCharacterDictionary.Add(BuddyType.A, BattleCharacterType.Iyo);
            m_buddyBattleCharacterDictionary.Add(BuddyType.B, BattleCharacterType.Hagane);
            m_buddyBattleCharacterDictionary.Add(BuddyType.C, BattleCharacterType.Komimi);
            m_buddyBattleCharacterDictionary.Add(BuddyType.NONE, BattleCharacterType.NONE);

            // One equipment record per battle character, indexed by the BattleCharacterType
            // integer value.
            m_battleCharacter = new ParameterBattleCharacter[Constants.BattleCharacterCount];

            for (int index = 0; index < Constants.BattleCharacterCount; ++index)
            {
                DataTableWeapon.ID weaponID;
                DataTableWeaponLevel.ID weaponLevelID;
                DataTableClothes.ID clothesID;

                // The default label shares the Tsumugi branch, so any index without its own case
                // gets the Tsumugi starting weapon, level and clothes.
                switch ((BattleCharacterType)index)
                {
                    default:
                    case BattleCharacterType.Tsumugi:
                        weaponID = DataTableWeapon.ID.HamanoKen;
                        weaponLevelID = DataTableWeaponLevel.ID.HamanoKen_Level01;
                        clothesID = DataTableClothes.ID.Tsumugi_Uniform_White;
                        break;
                    case BattleCharacterType.Iyo:
                        weaponID = DataTableWeapon.ID.KasenKunai;
                        weaponLevelID = DataTableWeaponLevel.ID.KasenKunai01;
                        clothesID = DataTableClothes.ID.Iyo_OdaClanOutfit_Black;
                        break;
                    case BattleCharacterType.Hagane:
                        weaponID = DataTableWeapon.ID.DenkaTekkou;
                        weaponLevelID = DataTableWeaponLevel.ID.DenkaTekkou01;
                        clothesID = DataTableClothes.ID.Hagane_ShogunateOutfit_Black;
                        break;
                    case BattleCharacterType.Komimi:
                        weaponID = DataTableWeapon.ID.SekkaTuti;
                        weaponLevelID = DataTableWeaponLevel.ID.SekkaTuti01;
                        clothesID = DataTableClothes.ID.Komimi_Kimono_White;
                        break;
                }

                // Records what the character has equipped. The two internal adds below also put
                // that same gear into the owned collections, so the equipped IDs resolve through
                // m_weapon and m_clothes.
                m_battleCharacter[index] = new ParameterBattleCharacter(weaponID, clothesID);


                Weapon initialWeapon = new Weapon(weaponID, weaponLevelID);
                // Uses the internal add so starting gear skips the DLC entitlement check. If two
                // characters shared a weapon ID, the second add would return false and the first
                // Weapon object would be kept.
                this.AddWeaponInternal(initialWeapon);

                Clothes initialClothes = new Clothes(clothesID);
                this.AddClothesInternal(initialClothes);
            }

            this.m_accessory = new Accessory();

            // The first slot starts with a TimeBomb and the others start empty.
            // getEquippedBuddyItem bounds its index by Constants.BuddyMaxEquippableItemCount, not
            // by this array's length.
            m_buddyItemSlot = new DataTableBuddyItem.ID[]
            {
                DataTableBuddyItem.ID.TimeBomb,
                DataTableBuddyItem.ID.NONE,
                DataTableBuddyItem.ID.NONE
            };

            // Sets the A, B and C bits in m_buddyLock, so all three buddies start open, and A
            // starts active.
            SetBuddyOpen(BuddyType.A, true);
            SetBuddyOpen(BuddyType.B, true);
            SetBuddyOpen(BuddyType.C, true);
            activeBuddy = BuddyType.A;

            // Both sets are built with DataTableSkill.EnumCompare. The sets rebuilt in
            // OnAfterDeserialize use the default comparer.
            m_skillOpen = new HashSet<DataTableSkill.ID>(new DataTableSkill.EnumCompare());
            m_skillAvailable = new HashSet<DataTableSkill.ID>(new DataTableSkill.EnumCompare());

            // Per-buddy affection arrays, indexed 0 to 2. Each level starts at 1 and each point
            // total starts at 0.
            m_affectionLevel = new int[3];
            m_affectionPoint = new int[3];
            m_affectionPointOld = new int[3];
            for (int ii = 0; ii <= 2; ii = ii + 1)
            {
                m_affectionLevel[ii] = 1;
                m_affectionPoint[ii] = 0;
                m_affectionPointOld[ii] = 0;
            }
            // -1 marks the maximum affection level as not yet read. GetAffectionLevelMax fills it
            // from the table on first use.
            m_affecttionLevelMaxCache = -1;
        }


        /// <summary>
        /// Unity calls this before writing the object. Each set is copied into its array, and the
        /// weapon dictionary is split into two parallel arrays in which index i of the ID array
        /// pairs with index i of the Weapon array. The order of the entries only has to agree
        /// between those two arrays.
        /// </summary>
        public void OnBeforeSerialize()
        {
            this.m_skillOpenArray = new DataTableSkill.ID[m_skillOpen.Count];
            this.m_skillOpen.CopyTo(m_skillOpenArray);

            this.m_skillAvailableArray = new DataTableSkill.ID[m_skillAvailable.Count];
            this.m_skillAvailable.CopyTo(m_skillAvailableArray);

            m_weaponIDArray = new DataTableWeapon.ID[m_weapon.Count];
            m_weaponArray = new Weapon[m_weapon.Count];

            // One running index fills both weapon arrays, which keeps each key next to its value.
            int index = 0;
            foreach (var item in m_weapon)
            {
                m_weaponIDArray[index] = item.Key;
                m_weaponArray[index] = item.Value;
                ++index;
            }

            // Only clothes IDs are written. OnAfterDeserialize rebuilds each Clothes object from
            // its ID, so per-object Clothes state is not carried through this path.
            m_clothesIDArray = new DataTableClothes.ID[m_clothes.Count];

            index = 0;
            foreach (var item in m_clothes)
            {
                m_clothesIDArray[index] = item.Key;
                ++index;
            }
        }

        /// <summary>
        /// Unity calls this after loading the serialized fields. Each collection is rebuilt from
        /// its staging array, a null array yields an empty collection, and each array is then
        /// nulled. The arrays are filled again at the next OnBeforeSerialize.
        /// </summary>
        public void OnAfterDeserialize()
        {
            // m_skillOpenArrayの値をm_skillOpenに格納
            if (m_skillOpenArray != null)
            {
                this.m_skillOpen = new HashSet<DataTableSkill.ID>(m_skillOpenArray);
            }
            else
            {
                this.m_skillOpen = new HashSet<DataTableSkill.ID>();
            }
            // Clearing the array avoids holding a second copy of the skill list. The live set is
            // the only copy that is used until the next save.
            this.m_skillOpenArray = null;

            if (m_skillAvailableArray != null)
            {
                this.m_skillAvailable = new HashSet<DataTableSkill.ID>(m_skillAvailableArray);
            }
            else
            {
                this.m_skillAvailable = new HashSet<DataTableSkill.ID>();
            }
            this.m_skillAvailableArray = null;

            // Starts from an empty dictionary, so starting weapons added by a constructor are
            // replaced by the saved contents.
            this.m_weapon = new Dictionary<DataTableWeapon.ID, Weapon>();

            if (m_weaponIDArray != null)
            {
                // Pairs each ID with the Weapon at the same index, which assumes m_weaponArray is
                // at least as long as m_weaponIDArray. When an ID appears twice, the later entry
                // overwrites the earlier one.
                for (int index = 0; index < m_weaponIDArray.Length; ++index)
                {
                    if (!this.m_weapon.ContainsKey(m_weaponIDArray[index]))
                    {
                        this.m_weapon.Add(m_weaponIDArray[index], m_weaponArray[index]);
                    }
                    else
                    {
                        this.m_weapon[m_weaponIDArray[index]] = m_weaponArray[index];
                    }
                }
            }
            m_weaponIDArray = null;
            m_weaponArray = null;

            // Clothes are rebuilt as new Clothes objects from their IDs alone.
            this.m_clothes = new Dictionary<DataTableClothes.ID, Clothes>();

            if (m_clothesIDArray != null)
            {
                for (int index = 0; index < m_clothesIDArray.Length; ++index)
                {
                    // An ID is skipped when it is not a defined enum value, when it is NONE, or
                    // when it was already added, so bad or repeated saved IDs are dropped quietly.
                    // For example, saved IDs [X, NONE, X] give one entry, X.
                    if (EnumUtils.IsDefined(m_clothesIDArray[index])
                        && (DataTableClothes.ID.NONE != m_clothesIDArray[index])
                        && !this.m_clothes.ContainsKey(m_clothesIDArray[index]))
                    {
                        this.m_clothes.Add(m_clothesIDArray[index], new Clothes(m_clothesIDArray[index]));
                    }
                }
            }
            m_clothesIDArray = null;
        }


        /// <summary>
        /// A bit mask of open buddies. The bit for a buddy is 1 shifted left by the buddy type's
        /// integer value.
        /// </summary>
        [SerializeField]
        private int m_buddyLock;
        /// <summary>
        /// Per-buddy attack gauge. The t member is the amount that the buddy attack methods compare
        /// against and spend.
        /// </summary>
        [SerializeField]
        private RatioParameter[] m_buddyAttackPoint;

        /// <summary>
        /// Equipped weapon and clothes for each battle character, indexed by the
        /// BattleCharacterType integer value.
        /// </summary>
        [SerializeField]
        private ParameterBattleCharacter[] m_battleCharacter;
        /// <summary>
        /// Not serialized and filled only in the constructor. Buddy lookups depend on it being
        /// populated.
        /// </summary>
        private Dictionary<BuddyType, BattleCharacterType> m_buddyBattleCharacterDictionary;

        /// <summary>
        /// The live owned-weapon and owned-clothes collections. They are not serialized themselves
        /// and travel through the staging arrays below.
        /// </summary>
        private Dictionary<DataTableWeapon.ID, Weapon> m_weapon;
        private Dictionary<DataTableClothes.ID, Clothes> m_clothes;
        [SerializeField]
        private Accessory m_accessory;
        /// <summary>
        /// Buddy item slots. NONE marks an empty slot, which defragmentBuddyItemArray and
        /// getEquippedBuddyItemCount both rely on.
        /// </summary>
        [SerializeField]
        private DataTableBuddyItem.ID[] m_buddyItemSlot;
        /// <summary>
        /// Available and open are kept as separate sets and SetSkillUnlock changes both. Buddy
        /// attack costs and affection multipliers check the available set, while gauge bars,
        /// dependencies and AreLoyaltySkillsOpen check the open set.
        /// </summary>
        private HashSet<DataTableSkill.ID> m_skillAvailable;
        private HashSet<DataTableSkill.ID> m_skillOpen;


        /// <summary>
        /// All three affection arrays are indexed by the buddy type's integer value.
        /// </summary>
        [SerializeField]
        private int[] m_affectionLevel;
        [SerializeField]
        private int[] m_affectionPoint;
        /// <summary>
        /// Holds the point total from before the most recent SetAffection call. SetAffectionDirect
        /// and AddAffection leave it unchanged.
        /// </summary>
        [SerializeField]
        private int[] m_affectionPointOld;
        /// <summary>
        /// Cache for GetAffectionLevelMax, where -1 means not yet computed. Once set it is not
        /// refreshed.
        /// </summary>
        private int m_affecttionLevelMaxCache = -1;

        /// <summary>
        /// Staging arrays used only for serialization. OnBeforeSerialize fills them, and
        /// OnAfterDeserialize reads them and then sets them to null.
        /// </summary>
        [SerializeField]
        private DataTableWeapon.ID[] m_weaponIDArray;
        [SerializeField]
        private Weapon[] m_weaponArray;
        [SerializeField]
        private DataTableClothes.ID[] m_clothesIDArray;
        [SerializeField]
        private DataTableSkill.ID[] m_skillOpenArray;
        [SerializeField]
        private DataTableSkill.ID[] m_skillAvailableArray;



        /// <summary>
        /// Lazily built set of all equip-change skill IDs. It is not serialized, and once created
        /// it is reused for the life of the object.
        /// </summary>
        private HashSet<DataTableSkill.ID> equipSkillHashSet;




        /// <summary>
        /// Opens a skill and makes it available in one call, or removes it from both sets when
        /// onoff is false.
        /// </summary>
        public void SetSkillUnlock(DataTableSkill.ID skillID, bool onoff = true)
        {
            SetSkillOpen(skillID, onoff);
            SetSkillAvailable(skillID, onoff);
        }
        /// <summary>
        /// Adding a skill that is already open, or removing one that is absent, leaves the set
        /// unchanged.
        /// </summary>
        public void SetSkillOpen(DataTableSkill.ID skillID, bool onoff = true)
        {
            if (onoff)
            {
                this.m_skillOpen.Add(skillID);
            }
            else
            {
                this.m_skillOpen.Remove(skillID);
            }
        }
        public bool IsSkillOpen(DataTableSkill.ID skillID)
        {
            return this.m_skillOpen.Contains(skillID);
        }
        /// <summary>
        /// True once the FireLv1_HenshinMode skill is in the open set. That single skill is the
        /// marker this property checks.
        /// </summary>
        public bool AreLoyaltySkillsOpen
        {
            get { return this.m_skillOpen.Contains(DataTableSkill.ID.FireLv1_HenshinMode); }
        }


        /// <summary>
        /// Counts gauge bars from the buddy's two gauge-up skills. The count starts at
        /// BuddyAttackGaugeMinBarCount and adds 1 for each of the two skills that is open, so with
        /// both open it is min + 2 before clamping to [min, max]. Buddy types other than A, B and C
        /// log an error and return the minimum.
        /// </summary>
        public int CalcBuddyGaugeOpenBarCount(BuddyType _eBuddyType)
        {
            DataTableSkill.ID eBuddyGaugeMaxUpSkillID;
            DataTableSkill.ID eBuddyGaugeMaxUp2SkillID;
            switch (_eBuddyType)
            {
                default:
                    Debug.LogError(string.Format("Unsupported _eBuddyType: {0}!", _eBuddyType));
                    return Constants.BuddyAttackGaugeMinBarCount;
                case BuddyType.A:
                    eBuddyGaugeMaxUpSkillID = DataTableSkill.ID.ShinobiGaugeMaxUp_Iyo;
                    eBuddyGaugeMaxUp2SkillID = DataTableSkill.ID.ShinobiGaugeMaxUp2_Iyo;
                    break;
                case BuddyType.B:
                    eBuddyGaugeMaxUpSkillID = DataTableSkill.ID.ShinobiGaugeMaxUp_Hagane;
                    eBuddyGaugeMaxUp2SkillID = DataTableSkill.ID.ShinobiGaugeMaxUp2_Hagane;
                    break;
                case BuddyType.C:
                    eBuddyGaugeMaxUpSkillID = DataTableSkill.ID.ShinobiGaugeMaxUp_Komimi;
                    eBuddyGaugeMaxUp2SkillID = DataTableSkill.ID.ShinobiGaugeMaxUp2_Komimi;
                    break;
            }

            int gaugeCount = Constants.BuddyAttackGaugeMinBarCount;
            if (this.IsSkillOpen(eBuddyGaugeMaxUpSkillID))
            {
                gaugeCount++;
            }
            if (this.IsSkillOpen(eBuddyGaugeMaxUp2SkillID))
            {
                gaugeCount++;
            }

            return Mathf.Clamp(gaugeCount, Constants.BuddyAttackGaugeMinBarCount, Constants.BuddyAttackGaugeMaxBarCount);
        }


        /// <summary>
        /// Same add or remove behaviour as SetSkillOpen, but on the available set.
        /// </summary>
        public void SetSkillAvailable(DataTableSkill.ID skillID, bool onoff = true)
        {
            if (onoff)
            {
                this.m_skillAvailable.Add(skillID);
            }
            else
            {
                this.m_skillAvailable.Remove(skillID);
            }
        }
        public bool IsSkillAvailable(DataTableSkill.ID skillID)
        {
            return this.m_skillAvailable.Contains(skillID);
        }


        /// <summary>
        /// Looks each opened skill up in the skill table and stops at the first affection skill.
        /// With no skills open it returns false without reading any rows.
        /// </summary>
        public bool CalcHasOpenedAnyAffectionSkill()
        {
            DataTableSkill skillDataTable = App.Core.DataTable.Instance.GetTable<DataTableSkill>();

            foreach (DataTableSkill.ID openedSkillID in this.m_skillOpen)
            {
                if (skillDataTable.Data(openedSkillID).IsAffectionSkill())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same scan as CalcHasOpenedAnyAffectionSkill, but it counts every affection skill instead
        /// of stopping at the first.
        /// </summary>
        public int CalcUnlockedAffectionSkillCount()
        {
            DataTableSkill skillDataTable = App.Core.DataTable.Instance.GetTable<DataTableSkill>();

            int sum = 0;

            foreach (DataTableSkill.ID openedSkillID in this.m_skillOpen)
            {
                if (skillDataTable.Data(openedSkillID).IsAffectionSkill())
                {
                    ++sum;
                }
            }

            return sum;
        }


        /// <summary>
        /// Values at or above kMoneyMax are stored as kMoneyMax. Negative values are stored
        /// unchanged.
        /// </summary>
        public int money { get { return this.m_money; } set { this.m_money = value; if (m_money >= Constants.kMoneyMax) { m_money = Constants.kMoneyMax; } } }



        /// <summary>
        /// NONE returns NONE without touching the array. Any other value indexes m_battleCharacter
        /// directly by its integer value.
        /// </summary>
        public DataTableWeapon.ID getBattleCharacterActiveWeapon(BattleCharacterType battleCharacterType)
        {
            if (BattleCharacterType.NONE == battleCharacterType)
            {
                return DataTableWeapon.ID.NONE;
            }
            return m_battleCharacter[(int)battleCharacterType].activeWeaponID;
        }
        /// <summary>
        /// NONE is ignored. For other characters the ID is stored whether or not the weapon is in
        /// m_weapon.
        /// </summary>
        public void setBattleCharacterActiveWeapon(BattleCharacterType battleCharacterType, DataTableWeapon.ID activeWeaponID)
        {
            if (BattleCharacterType.NONE == battleCharacterType)
            {
                return;
            }
            m_weapon.ContainsKey(activeWeaponID);

            m_battleCharacter[(int)battleCharacterType].activeWeaponID = activeWeaponID;
        }

        /// <summary>
        /// Reads and writes the Tsumugi entry of m_battleCharacter.
        /// </summary>
        public DataTableWeapon.ID activeWeaponID { get { return this.getBattleCharacterActiveWeapon(BattleCharacterType.Tsumugi); } set { this.setBattleCharacterActiveWeapon(BattleCharacterType.Tsumugi, value); } }
        /// <summary>
        /// Uses the dictionary indexer, so it throws KeyNotFoundException if Tsumugi's active
        /// weapon ID is not owned.
        /// </summary>
        public Weapon activeWeapon { get { return this.m_weapon[this.activeWeaponID]; } }

        /// <summary>
        /// Checks DLC entitlement first, then adds the weapon. It returns false both when the
        /// weapon is not entitled and when it is already owned.
        /// </summary>
        public bool AddWeapon(Weapon weapon)
        {
            if (!HasWeaponDLCEntitlement(weapon.weaponID))
            {
                Debug.Log(string.Format("Weapon: {0} not added because there is no DLC entitlement.", weapon.weaponID));
                return false;
            }

            return AddWeaponInternal(weapon);
        }

        /// <summary>
        /// Creates the weapon at the start level listed in its weapon table row. It returns false
        /// with an error when the DataTable cartridge is not instanced yet.
        /// </summary>
        private bool AddWeaponAtStartingLevel(DataTableWeapon.ID weaponID)
        {
            if (!CartridgeBase<App.Core.DataTable>.isInstancing)
            {
                Debug.LogError("DataTable not instancing!");
                return false;
            }

            return AddWeaponInternal(new Weapon(weaponID, (DataTableWeaponLevel.ID)CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableWeapon>().Data(weaponID).weaponLevelStartID));
        }

        /// <summary>
        /// The first weapon added for an ID is kept, and later adds with the same ID return false
        /// without replacing it.
        /// </summary>
        private bool AddWeaponInternal(Weapon weapon)
        {
            if (!this.m_weapon.ContainsKey(weapon.weaponID))
            {
                this.m_weapon.Add(weapon.weaponID, weapon);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the weapon's unlockDLCEntitlementID from its table row, casts it to an entitlement
        /// ID, and asks the platform manager whether the player holds it.
        /// </summary>
        private bool HasWeaponDLCEntitlement(DataTableWeapon.ID weaponID)
        {
            DataTableWeapon.DataPack weaponData = App.Core.DataTable.Instance.GetTable<DataTableWeapon>().Data(weaponID);
            return App.Core.PlatformSpecificGF.Instance.GenericManager.HasDLCEntitlement(EnumUtils.IntCast<DataTableDLCEntitlement.ID>(weaponData.unlockDLCEntitlementID));
        }

        /// <summary>
        /// Returns null for weapons the player does not own, unlike the activeWeapon properties,
        /// which throw.
        /// </summary>
        public Weapon GetWeapon(DataTableWeapon.ID weaponID)
        {
            if (this.m_weapon.ContainsKey(weaponID))
            {
                return this.m_weapon[weaponID];
            }

            return null;
        }

        /// <summary>
        /// Level data for Tsumugi's active weapon. It throws through activeWeapon if that weapon is
        /// not owned.
        /// </summary>
        public DataTableWeaponLevel.DataPack GetCurrentWeaponLevelData()
        {
            return App.Core.DataTable.Instance.GetTable<DataTableWeaponLevel>().Data(this.activeWeapon.currentLevel);
        }

        /// <summary>
        /// Returns the dictionary's live key view, so it reflects later additions and removals.
        /// Changing m_weapon while a caller enumerates the view throws.
        /// </summary>
        public Dictionary<DataTableWeapon.ID, Weapon>.KeyCollection GetUnlockedWeaponIDs()
        {
            return this.m_weapon.Keys;
        }

        /// <summary>
        /// Each buddy property reads and writes the equipped weapon of the battle character that
        /// buddy maps to in the constructor's dictionary.
        /// </summary>
        public DataTableWeapon.ID activeBuddyAWeaponID { get { return this.getBattleCharacterActiveWeapon(BattleCharacterType.Iyo); } set { this.m_weapon.ContainsKey(value); this.setBattleCharacterActiveWeapon(BattleCharacterType.Iyo, value); } }
        public DataTableWeapon.ID activeBuddyBWeaponID { get { return this.getBattleCharacterActiveWeapon(BattleCharacterType.Hagane); } set { this.m_weapon.ContainsKey(value); this.setBattleCharacterActiveWeapon(BattleCharacterType.Hagane, value); } }
        public DataTableWeapon.ID activeBuddyCWeaponID { get { return this.getBattleCharacterActiveWeapon(BattleCharacterType.Komimi); } set { this.m_weapon.ContainsKey(value); this.setBattleCharacterActiveWeapon(BattleCharacterType.Komimi, value); } }

        /// <summary>
        /// These use the indexer and throw when the buddy's equipped weapon is not owned.
        /// </summary>
        public Weapon activeBuddyAWeapon { get { return this.m_weapon[this.activeBuddyAWeaponID]; } }
        public Weapon activeBuddyBWeapon { get { return this.m_weapon[this.activeBuddyBWeaponID]; } }
        public Weapon activeBuddyCWeapon { get { return this.m_weapon[this.activeBuddyCWeaponID]; } }

        /// <summary>
        /// Maps the buddy to its battle character, then resolves that character's equipped weapon.
        /// For NONE the weapon ID is NONE, which GetWeapon resolves to null unless NONE is a key. A
        /// buddy type missing from the map throws.
        /// </summary>
        public Weapon GetBuddyWeapon(BuddyType buddyType)
        {
            DataTableWeapon.ID weaponID = getBattleCharacterActiveWeapon(m_buddyBattleCharacterDictionary[buddyType]);
            return GetWeapon(weaponID);
        }

        public DataTableWeapon.ID GetBuddyWeaponID(BuddyType buddyType)
        {
            return getBattleCharacterActiveWeapon(m_buddyBattleCharacterDictionary[buddyType]);
        }

        /// <summary>
        /// Expects the buddy's equipped weapon to be owned, because currentLevel is read from the
        /// value GetBuddyWeapon returns.
        /// </summary>
        public DataTableWeaponLevel.DataPack GetBuddyWeaponLevelData(BuddyType buddyType)
        {
            Weapon buddyWeapon = this.GetBuddyWeapon(buddyType);
            return App.Core.DataTable.Instance.GetTable<DataTableWeaponLevel>().Data(buddyWeapon.currentLevel);
        }

        /// <summary>
        /// True when any owned weapon's current level row has an intLevel above
        /// Constants.WeaponMinLevel. It is false when the data table is not instanced, when the
        /// level table is missing, or when no weapon is owned.
        /// </summary>
        public bool HasStrengthenedAnyWeapon
        {
            get
            {
                if (!CartridgeBase<App.Core.DataTable>.isInstancing)
                {
                    return false;
                }

                DataTableWeaponLevel weaponLevelTable = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableWeaponLevel>();

                if (null == weaponLevelTable)
                {
                    return false;
                }

                foreach (KeyValuePair<DataTableWeapon.ID, Weapon> weaponKeyValue in this.m_weapon)
                {
                    if (weaponLevelTable.Data(weaponKeyValue.Value.currentLevel).intLevel > Constants.WeaponMinLevel)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Mirrors the weapon getter: NONE returns NONE, and other values index m_battleCharacter.
        /// </summary>
        public DataTableClothes.ID getBattleCharacterActiveClothes(BattleCharacterType battleCharacterType)
        {
            if (BattleCharacterType.NONE == battleCharacterType)
            {
                return DataTableClothes.ID.NONE;
            }
            return m_battleCharacter[(int)battleCharacterType].activeClothesID;
        }
        /// <summary>
        /// NONE is ignored. For other characters the ID is stored whether or not the clothes are in
        /// m_clothes.
        /// </summary>
        public void setBattleCharacterActiveClothes(BattleCharacterType battleCharacterType, DataTableClothes.ID activeClothesID)
        {
            if (BattleCharacterType.NONE == battleCharacterType)
            {
                return;
            }
            m_clothes.ContainsKey(activeClothesID);

            m_battleCharacter[(int)battleCharacterType].activeClothesID = activeClothesID;
        }


        /// <summary>
        /// Keeps the first Clothes stored for an ID and returns false on a duplicate.
        /// </summary>
        private bool AddClothesInternal(Clothes clothes)
        {
            if (!this.m_clothes.ContainsKey(clothes.id))
            {
                this.m_clothes.Add(clothes.id, clothes);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks entitlement before adding. It returns false when the clothes are not entitled or
        /// are already owned.
        /// </summary>
        public bool AddClothes(DataTableClothes.ID clothesID)
        {
            if (!HasClothesDLCEntitlement(clothesID))
            {
                Debug.Log(string.Format("Clothes: {0} not added because there is no DLC entitlement.", clothesID));
                return false;
            }

            return AddClothesInternal(new Clothes(clothesID));
        }

        /// <summary>
        /// Same entitlement lookup as for weapons, but it reads the clothes row's
        /// unlockDLCEntitlementID.
        /// </summary>
        private bool HasClothesDLCEntitlement(DataTableClothes.ID clothesID)
        {
            DataTableClothes.DataPack clothesData = App.Core.DataTable.Instance.GetTable<DataTableClothes>().Data(clothesID);
            return App.Core.PlatformSpecificGF.Instance.GenericManager.HasDLCEntitlement(EnumUtils.IntCast<DataTableDLCEntitlement.ID>(clothesData.unlockDLCEntitlementID));
        }

        /// <summary>
        /// Returns null when the clothes are not owned.
        /// </summary>
        public Clothes GetClothes(DataTableClothes.ID clothesID)
        {
            if (this.m_clothes.ContainsKey(clothesID))
            {
                return this.m_clothes[clothesID];
            }

            return null;
        }

        public bool HasClothes(DataTableClothes.ID clothesID)
        {
            return this.m_clothes.ContainsKey(clothesID);
        }

        /// <summary>
        /// Live key view of owned clothes. Changing m_clothes during enumeration throws.
        /// </summary>
        public Dictionary<DataTableClothes.ID, Clothes>.KeyCollection GetUnlockedClothesIDs()
        {
            return this.m_clothes.Keys;
        }




        /// <summary>
        /// Valid indices run from 0 to BuddyMaxEquippableItemCount - 1. Out-of-range indices log an
        /// error and read as an empty slot.
        /// </summary>
        public DataTableBuddyItem.ID getEquippedBuddyItem(int index)
        {
            if (index < 0 || index >= Constants.BuddyMaxEquippableItemCount)
            {
                Debug.LogError(string.Format("index out of range: {0}", index));
                return DataTableBuddyItem.ID.NONE;
            }
            return this.m_buddyItemSlot[index];
        }
        /// <summary>
        /// Out-of-range indices log an error and write nothing.
        /// </summary>
        public void setEquippedBuddyItem(int index, DataTableBuddyItem.ID item)
        {
            if (index < 0 || index >= Constants.BuddyMaxEquippableItemCount)
            {
                Debug.LogError(string.Format("index out of range: {0}", index));
                return;
            }
            m_buddyItemSlot[index] = item;
        }


        /// <summary>
        /// A single left-to-right pass that moves an item into the empty slot just before it. With
        /// three slots, [NONE, X, Y] becomes [X, NONE, Y] and then [X, Y, NONE]. [NONE, NONE, X]
        /// only becomes [NONE, X, NONE], so the method returns true and a second call is needed.
        /// Repeating until it returns false fully packs the items.
        /// </summary>
        public bool defragmentBuddyItemArray()
        {
            bool updated = false;

            for (int indexToDefragment = 0; indexToDefragment < Constants.BuddyMaxEquippableItemCount - 1; ++indexToDefragment)
            {
                int indexAfterwards = indexToDefragment + 1;

                if (this.getEquippedBuddyItem(indexToDefragment) == DataTableBuddyItem.ID.NONE &&
                    this.getEquippedBuddyItem(indexAfterwards) != DataTableBuddyItem.ID.NONE)
                {
                    this.setEquippedBuddyItem(indexToDefragment, this.getEquippedBuddyItem(indexAfterwards));
                    this.setEquippedBuddyItem(indexAfterwards, DataTableBuddyItem.ID.NONE);

                    updated = true;
                }
            }

            return updated;
        }

        /// <summary>
        /// Counts the slots that are not NONE through the bounds-checked getter.
        /// </summary>
        public int getEquippedBuddyItemCount()
        {
            int inUse = 0;
            for (int index = 0; index < Constants.BuddyMaxEquippableItemCount; ++index)
            {
                if (this.getEquippedBuddyItem(index) != DataTableBuddyItem.ID.NONE)
                {
                    inUse += 1;
                }
            }
            return inUse;
        }


        /// <summary>
        /// IsBuddyOpen tests the buddy's bit in m_buddyLock, and SetBuddyOpen sets or clears it.
        /// For example, a buddy with integer value 2 uses bit 4. Opening a buddy that is already
        /// open leaves the mask unchanged.
        /// </summary>
        public Accessory accessory { get { return this.m_accessory; } }
        public BuddyType activeBuddy { get { return m_buddyType; } set { this.m_buddyType = value; } }
        public bool IsBuddyOpen(BuddyType no) { return ((m_buddyLock & (1 << (int)no)) != 0); }
        public void SetBuddyOpen(BuddyType no, bool bOpen = true) { if (bOpen) { this.m_buddyLock |= (1 << (int)no); } else { this.m_buddyLock &= ~(1 << (int)no); } }

        /// <summary>
        /// Returns the gauge entry for the buddy type's integer value. The index is not
        /// range-checked.
        /// </summary>
        public RatioParameter BuddyAttackRatioParameter(BuddyType buddyType)
        {
            return this.m_buddyAttackPoint[(int)buddyType];
        }
        /// <summary>
        /// バディ攻撃が発動可能かチェック
        /// </summary>
        /// <param name="buddyType">バディタイプ</param>
        /// <param name="buddyAttackType">バディ攻撃の種類</param>
        /// <returns>バディ攻撃が発動可能かどうか</returns>
        public bool IsBuddyAttackAvailable(BuddyType buddyType, BuddyAttackType buddyAttackType)
        {
            // Lv1 needs only enough points in the gauge. Lv2 needs enough points and also the
            // buddy's Hidenkaiho skill in the available set. Any other attack type returns false.
            if (buddyAttackType == BuddyAttackType.Lv1)
            {
                if (this.m_buddyAttackPoint[(int)buddyType].t >= GetBuddyAttack1NeedPoint(BuddyAttackType.Lv1, buddyType))
                {
                    return true;
                }
            }
            else if (buddyAttackType == BuddyAttackType.Lv2)
            {
                if (this.m_buddyAttackPoint[(int)buddyType].t >= GetBuddyAttack1NeedPoint(BuddyAttackType.Lv2, buddyType))
                {
                    // Indexed by the buddy type's integer value, so this lookup only handles buddy
                    // types 0 to 2.
                    DataTableSkill.ID[] skillID =
                    {
                        DataTableSkill.ID.HidenkaihoFire , DataTableSkill.ID.HidenkaihoErectric , DataTableSkill.ID.HidenkaihoIce
                    };
                    if (!this.IsSkillAvailable(skillID[(int)buddyType]))
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// バディ攻撃を試行し、発動出来たらtrueを返す。
        /// </summary>
        /// <param name="buddyAttackType">バディ攻撃タイプ</param>
        /// <returns>攻撃出来たかどうか</returns>
        public bool UseBuddyAttack(BuddyType buddyType, BuddyAttackType buddyAttackType)
        {
            // The availability check and the deduction use the same GetBuddyAttack1NeedPoint
            // value, so the gauge cannot be spent below that cost. Attack types other than Lv1 and
            // Lv2 return false and spend nothing.
            if (IsBuddyAttackAvailable(buddyType, buddyAttackType))
            {
                if (buddyAttackType == BuddyAttackType.Lv1)
                {
                    this.m_buddyAttackPoint[(int)buddyType].t -= this.GetBuddyAttack1NeedPoint(BuddyAttackType.Lv1, buddyType);
                    return true;
                }
                else if (buddyAttackType == BuddyAttackType.Lv2)
                {
                    this.m_buddyAttackPoint[(int)buddyType].t -= this.GetBuddyAttack1NeedPoint(BuddyAttackType.Lv2, buddyType);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// バディ攻撃が発動できるEPの量を返す。
        /// </summary>
        /// <param name="buddyAttackType">バディ攻撃のタイプ</param>
        /// <param name="buddyType">バディのタイプ</param>
        /// <returns>バディ攻撃のEPの量</returns>
        public float GetBuddyAttack1NeedPoint(BuddyAttackType attackType, BuddyType buddyType)
        {
            // Starts from the Lv1 cost. For Lv1, the A, B and C buddies each switch to
            // kBuddyAttackNeedPointLv1Plus when their own named skill is available. For Lv2 those
            // three buddies use kBuddyAttackNeedPointLv2. Any other combination returns the plain
            // Lv1 cost.
            float retval = Constants.kBuddyAttackNeedPointLv1;
            if (attackType == BuddyAttackType.Lv1)
            {
                if (buddyType == BuddyType.A)
                {
                    if (IsSkillAvailable(DataTableSkill.ID.Nature_Iyo))
                    {
                        retval = Constants.kBuddyAttackNeedPointLv1Plus;
                    }
                }
                else if (buddyType == BuddyType.B)
                {
                    if (IsSkillAvailable(DataTableSkill.ID.Personality_Hagane))
                    {
                        retval = Constants.kBuddyAttackNeedPointLv1Plus;
                    }
                }
                else if (buddyType == BuddyType.C)
                {
                    if (IsSkillAvailable(DataTableSkill.ID.Trust_Komimi))
                    {
                        retval = Constants.kBuddyAttackNeedPointLv1Plus;
                    }
                }
            }
            else if (attackType == BuddyAttackType.Lv2)
            {
                // 2022/1/27 スキルの有無に関わらず必要EPは同じ
                if (buddyType == BuddyType.A || buddyType == BuddyType.B || buddyType == BuddyType.C)
                {
                    retval = Constants.kBuddyAttackNeedPointLv2;
                }
            }
            return retval;
        }

    
        /// <summary>
        /// Reads the stored level without any bounds check on the buddy type.
        /// </summary>
        public int GetAffectionLevel(BuddyType buddyType)
        {
            return m_affectionLevel[(int)buddyType];
        }
        /// <summary>
        /// Clamps the level to between 1 and GetAffectionLevelMax. For example, 0 is stored as 1
        /// and max + 3 is stored as max. The first call reads the maximum level from the table.
        /// </summary>
        public void SetAffectionLevel(BuddyType buddyType, int level)
        {
            if (level < 1)
            {
                level = 1;
            }

            int levelMax = this.GetAffectionLevelMax();
            if (level > levelMax)
            {
                level = levelMax;
            }

            m_affectionLevel[(int)buddyType] = level;
        }

        public int GetAffection(BuddyType buddyType)
        {
            return m_affectionPoint[(int)buddyType];
        }
        public int GetAffectionOld(BuddyType buddyType)
        {
            return m_affectionPointOld[(int)buddyType];
        }
        /// <summary>
        /// Copies the current points into the old array before overwriting them, so GetAffectionOld
        /// returns the value from before this call.
        /// </summary>
        public void SetAffection(BuddyType buddyType, int value)
        {
            m_affectionPointOld[(int)buddyType] = m_affectionPoint[(int)buddyType];
            m_affectionPoint[(int)buddyType] = value;
        }

        /// <summary>
        /// Overwrites the points without updating the old value, unlike SetAffection.
        /// </summary>
        public void SetAffectionDirect(BuddyType buddyType, int value)
        {
            m_affectionPoint[(int)buddyType] = value;
        }

        /// <summary>
        /// トレーニング結果より、親密度を加算。
        /// </summary>
        /// <param name="buddyType">どのバディの親密度を加算するか</param>
        /// <param name="value">増加する値(修正なし)</param>
        public void AddAffection(BuddyType buddyType, int value)
        {
            // Skill checks read the playerBasic of the current save data, not necessarily this
            // instance.
            ParameterPlayerBasic myPlayerBasic = CartridgeBase<App.Core.SaveDataOrganizer>.Instance.saveData.playerBasic;
            DataTableSkill skillDataTable = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableSkill>();

            // Both multipliers default to 1, so without the skills the gain equals value.
            float fValueMagSumAll = 1.0f;
            float fValueMagSumTargetBuddy = 1.0f;

            // “絆の証”は最後に乗算してやる
            if (myPlayerBasic.IsSkillAvailable(DataTableSkill.ID.BondsOfAffection_All))
            {
                // The all-buddies multiplier comes from the arg00 of the BondsOfAffection_All
                // skill row.
                fValueMagSumAll = skillDataTable.Data(DataTableSkill.ID.BondsOfAffection_All).arg00;
            }

            int nValueUp; // 上昇する親密度
            {
                DataTableSkill.ID skillID_Iyo = DataTableSkill.ID.BondsOfAffection_Iyo;
                if (buddyType == BuddyType.A)
                {
                    if (myPlayerBasic.IsSkillAvailable(skillID_Iyo))
                    {
                        fValueMagSumTargetBuddy = skillDataTable.Data(skillID_Iyo).arg00;
                    }
                }

                DataTableSkill.ID skillID_Hagane = DataTableSkill.ID.BondsOfAffection_Hagane;
                if (buddyType == BuddyType.B)
                {
                    if (myPlayerBasic.IsSkillAvailable(skillID_Hagane))
                    {
                        fValueMagSumTargetBuddy = skillDataTable.Data(skillID_Hagane).arg00;
                    }
                }

                DataTableSkill.ID skillID_Komimi = DataTableSkill.ID.BondsOfAffection_Komimi;
                if (buddyType == BuddyType.C)
                {
                    if (myPlayerBasic.IsSkillAvailable(skillID_Komimi))
                    {
                        fValueMagSumTargetBuddy = skillDataTable.Data(skillID_Komimi).arg00;
                    }
                }

                // Multiplies value by both multipliers and rounds up. For example, value 10 with a
                // buddy multiplier of 1.25 and an all multiplier of 1 gives 12.5, which becomes
                // 13.
                nValueUp = Mathf.CeilToInt((float)value * fValueMagSumTargetBuddy * fValueMagSumAll);
            }

            // The party status pane receives the unmultiplied value, while the stored points grow
            // by the multiplied amount, so the displayed and stored gains can differ.
            CartridgeBase<App.Core.BattleUIManager>.Instance.partyStatusPane.RequestAddAffection(buddyType, value); // 表示上の親密度
            // Adds without any upper bound and leaves m_affectionPointOld unchanged.
            m_affectionPoint[(int)buddyType] += nValueUp; // 実パラ
        }

        /// <summary>
        /// 渡された親密度ポイントを元に親密度レベルを計算する。
        /// </summary>
        /// <param name="affection">親密度ポイント</param>
        /// <returns>親密度レベル</returns>
        public int CalculateAffectionLevel(int affection)
        {
            // Returns one less than the first level whose required value is above affection. For
            // example, if levels 1, 2 and 3 required 0, 100 and 250, then 150 stops at loop 3 and
            // returns 2. If affection is below level 1's requirement, the result is 0. If no
            // threshold is above affection, the result is the maximum level.
            int levelMax = GetAffectionLevelMax();
            for (int loop = 1; loop <= levelMax; ++loop)
            {
                if (affection < GetAffectionLevelValue(loop))
                {
                    return (loop - 1);
                }
            }
            return levelMax;
        }

        /// <summary>
        /// 親密度レベルの最大値を取得する。
        /// </summary>
        /// <returns>親密度レベルの最大値</returns>
        public int GetAffectionLevelMax()
        {
            // When the cache is -1, this walks the affection rows from Level1 by nextLevelID until
            // a row's next ID is NONE, then caches that row's levelNumeric. The walk only ends if
            // the chain reaches NONE.
            if (m_affecttionLevelMaxCache == -1) // キャッシュのセットを必要とするかチェック
            {
                DataTableAffection.ID current = DataTableAffection.ID.Level1;
                while (true)
                {
                    // The table is fetched again on each step. Each step only reads the table.
                    DataTableAffection pData = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableAffection>();
                    DataTableAffection.DataPack pPack = pData.Data(current);
                    if (pPack.nextLevelID == (int)DataTableAffection.ID.NONE) // 最大値が選ばれた
                    {
                        m_affecttionLevelMaxCache = pPack.levelNumeric; // キャッシュに書き込む
                        break;
                    }
                    current = (DataTableAffection.ID)pPack.nextLevelID; // 次のIDを選ぶ
                }
            }
            return m_affecttionLevelMaxCache;
        }

        /// <summary>
        /// 親密度Lvが持つID値を取得する。
        /// </summary>
        /// <param name="level">親密度Lv</param>
        /// <returns>ID値</returns>
        public DataTableAffection.ID GetAffectionID(int level)
        {
            // Walks the chain and returns the row whose range from its levelNumeric up to the next
            // row's levelNumeric contains level. Levels at or beyond the last row get the last
            // row. A level below the first row's levelNumeric matches no range, so it also ends at
            // the last row.
            DataTableAffection.ID current = DataTableAffection.ID.Level1;
            while (true)
            {
                DataTableAffection pData = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableAffection>();
                DataTableAffection.DataPack pPackCur = pData.Data(current);
                if (pPackCur.nextLevelID == (int)DataTableAffection.ID.NONE) // 最大値が選ばれた
                {
                    return current; // 最大値のIDを返してやる
                }
                DataTableAffection.DataPack pPackNext = pData.Data((DataTableAffection.ID)pPackCur.nextLevelID);
                if (level >= pPackCur.levelNumeric && level < pPackNext.levelNumeric) // レベルがその値
                {
                    return current;
                }
                current = (DataTableAffection.ID)pPackCur.nextLevelID; // 次のIDを選ぶ
            }
        }

        /// <summary>
        /// 親密度レベルの必要親密度値を取得する。
        /// </summary>
        /// <param name="level">親密度レベル</param>
        /// <returns>親密度レベルの必要親密度値</returns>
        public int GetAffectionLevelValue(int level)
        {
            // Only the upper end is clamped. Levels above the maximum use the maximum's
            // requirement, and lower levels pass through unchanged.
            int levelMax = GetAffectionLevelMax();
            if (level > levelMax)
            {
                level = levelMax;
            }
            return affectionLevelValue(level);
        }

        /// <summary>
        /// 本体を持つ内部関数。
        /// </summary>
        /// <param name="level">親密度レベル</param>
        /// <returns>親密度レベルの必要親密度値</returns>
        private int affectionLevelValue(int level)
        {
            // Interpolates linearly between the row containing level and the next row, then rounds
            // up. For example, rows at levels 1 and 5 needing 0 and 400 give level 3 a rate of 0.5
            // and a requirement of 200. The last row returns its own affection value.
            DataTableAffection.ID current = GetAffectionID(level);
            DataTableAffection pData = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableAffection>();
            DataTableAffection.DataPack pPackCur = pData.Data(current);
            if (pPackCur.nextLevelID == (int)DataTableAffection.ID.NONE)
            {
                return pPackCur.affection;
            }
            DataTableAffection.DataPack pPackNext = pData.Data((DataTableAffection.ID)pPackCur.nextLevelID);
            float rate = (float)(level - pPackCur.levelNumeric) / (pPackNext.levelNumeric - pPackCur.levelNumeric);
            return Mathf.CeilToInt(Mathf.Lerp(pPackCur.affection, pPackNext.affection, rate));
        }



        /// <summary>
        /// Rebuilds the skills granted by equipped weapons. Every equip-change skill is first
        /// removed from both sets, and then the level chains of Tsumugi's weapon and of each of the
        /// three buddies' weapons are walked to unlock their skills again. Clearing first means
        /// skills from gear that is no longer equipped stay locked.
        /// </summary>
        public void SkillUpdateFromWeaponEquip()
        {
            // The equip-skill set must exist before the loop below enumerates it.
            CreateEquipSkillHashSet();

            foreach (DataTableSkill.ID equipSkillID in equipSkillHashSet)
            {
                this.SetSkillUnlock(equipSkillID, false);
            }

            CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableWeaponLevel>();
            DataTableWeapon DataTableWeapon = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableWeapon>();

            Weapon currentWeapon = this.activeWeapon; // Tsumugi's weapon.
            DataTableWeaponLevel.ID nowLevel = currentWeapon.currentLevel;
            // The walk starts from the start level in the weapon's table row and stops at the
            // weapon's current level, so it covers every level already reached.
            DataTableWeaponLevel.ID startLevel = (DataTableWeaponLevel.ID)DataTableWeapon.Data(currentWeapon.weaponID).weaponLevelStartID;
            this._SetEquipSkill(startLevel, nowLevel);

            // Each buddy's equipped weapon has to be owned, because bw.currentLevel is read from
            // what GetBuddyWeapon returns.
            for (int indexBD = 0; indexBD <= 2; ++indexBD)
            {
                BuddyType bt = (BuddyType)indexBD;
                Weapon bw = this.GetBuddyWeapon(bt);
                DataTableWeaponLevel.ID nowLevel_Buddy = bw.currentLevel;
                DataTableWeaponLevel.ID startLevel_Buddy = (DataTableWeaponLevel.ID)DataTableWeapon.Data(bw.weaponID).weaponLevelStartID;
                this._SetEquipSkill(startLevel_Buddy, nowLevel_Buddy);
            }
        }

        /// <summary>
        /// Built only once. It collects every non-NONE skill table entry whose skillType is
        /// EquipChange.
        /// </summary>
        private void CreateEquipSkillHashSet()
        {
            if (this.equipSkillHashSet != null)
            {
                return;
            }

            this.equipSkillHashSet = new HashSet<DataTableSkill.ID>();

            DataTableSkill skillDataTable = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableSkill>();

            foreach (var idValuePair in skillDataTable.dictionary())
            {
                DataTableSkill.ID skillID = idValuePair.Key;

                if (skillID != DataTableSkill.ID.NONE
                    && skillDataTable.Data(skillID).skillType == (int)DataTableSkillType.ID.EquipChange)
                {
                    this.equipSkillHashSet.Add(skillID);
                }
            }
        }

        /// <summary>
        /// Follows nextLevelID from startid, handling the four skill slots of each level. It stops
        /// after handling endid, or when the next ID is NONE, which happens if endid is not on the
        /// chain from startid.
        /// </summary>
        private void _SetEquipSkill(DataTableWeaponLevel.ID startid, DataTableWeaponLevel.ID endid)
        {

            DataTableWeaponLevel weaponLevelTable = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableWeaponLevel>();
            CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableSkill>();

            DataTableWeaponLevel.ID id = startid;
            while (id != DataTableWeaponLevel.ID.NONE)
            {
                ref DataTableWeaponLevel.DataPack levelpack = ref weaponLevelTable.Data(id);
                foreach (DataTableSkill.ID skillid in new DataTableSkill.ID[]
                {
                    (DataTableSkill.ID)levelpack.skillAID ,
                    (DataTableSkill.ID)levelpack.skillBID ,
                    (DataTableSkill.ID)levelpack.skillCID ,
                    (DataTableSkill.ID)levelpack.skillDID ,
                })
                {
                    // A NONE slot is skipped. Any other skill is unlocked when its dependency is
                    // satisfied and explicitly locked when it is not.
                    if (skillid != DataTableSkill.ID.NONE)
                    {
                        // Dependencies are checked against the open set as it stands at this
                        // moment, so a skill unlocked earlier in this pass satisfies later ones. A
                        // dependency granted only at a later level or by a later weapon does not
                        // count for it.
                        bool bUnlock = this.SkillIsDependency(skillid);
                        this.SetSkillUnlock(skillid, bUnlock);
                    }
                }

                // The current level's skills have already been handled by the time endid is
                // compared, so endid's own skills are included.
                if (endid == id)
                {
                    break;
                }

                id = (DataTableWeaponLevel.ID)levelpack.nextLevelID;
            }

        }
        /// <summary>
        /// True when the skill has no dependency, or when its dependency skill is in the open set.
        /// </summary>
        public bool SkillIsDependency(DataTableSkill.ID skillid)
        {
            ref DataTableSkill.DataPack skillpack = ref CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableSkill>().Data(skillid);
            if (skillpack.dependSkill == (int)DataTableSkill.ID.NONE)
            {
                return true;
            }

            if (this.IsSkillOpen((DataTableSkill.ID)skillpack.dependSkill))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Grants every non-NONE clothes item the player lacks that is neither DLC nor sold in the
        /// game. It returns true if any such item was found. AddClothes still runs its entitlement
        /// check on each item.
        /// </summary>
        public bool AlterSaveDataForPatchChanges()
        {
            bool m_IsModified = false;
            {
                DataTableClothes cTable = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableClothes>();
                // ハイスコア未達成などの理由で解禁済みになっていない衣装があれば解禁済みにする。
                foreach (DataTableClothes.ID cID in EnumUtils.GetValues<DataTableClothes.ID>())
                {
                    if (DataTableClothes.ID.NONE != cID)
                    {
                        if (!HasClothes(cID))
                        {
                            var cPack = cTable.Data(cID);
                            {
                                if (!cPack.IsDLC() && !cPack.IsSoldInGame()) // 無料一般衣装
                                {
                                    Debug.Log(string.Format("Unlocking free clothes: {0}", cID));
                                    AddClothes(cID);
                                    m_IsModified = true;
                                }
                            }
                        }
                    }
                }
            }
            return m_IsModified;
        }

        /// <summary>
        /// Lets each of the first four battle characters repair its own DLC state, then makes
        /// ownership of each DLC weapon and DLC clothes item match the current entitlement. Missing
        /// entitled items are added, and owned items without entitlement are removed. The returned
        /// flag is set by the character fixes and by removals.
        /// </summary>
        public bool FixDLCDataIntegrityProblems()
        {
            bool m_IsModified = false;
            // A character's fix is called even when an earlier one already reported a change,
            // because the result is combined with |= rather than a short-circuit operator.
            for (int index = 0; index < 4; ++index)
            {
                m_IsModified |= m_battleCharacter[index].FixDLCDataIntegrityProblems((BattleCharacterType)index);
            }
            {
                App.Core.DataTable DataManager = CartridgeBase<App.Core.DataTable>.Instance;
                {
                    DataTableWeapon wTable = DataManager.GetTable<DataTableWeapon>();
                    {
                        foreach (DataTableWeapon.ID wID in EnumUtils.GetValues<DataTableWeapon.ID>())
                        {
                            if (DataTableWeapon.ID.NONE != wID)
                            {
                                DataTableWeapon.DataPack wPack = wTable.Data(wID);
                                if (wPack.IsDLC())
                                {
                                    bool dlc_unlock_for_weapon = HasWeaponDLCEntitlement(wID);
                                    bool myhave_weapon = m_weapon.ContainsKey(wID);
                                    
                                    // Nothing changes when ownership already matches entitlement.
                                    if (dlc_unlock_for_weapon != myhave_weapon)
                                    {
                                        if (dlc_unlock_for_weapon)
                                        {
                                            Debug.Log(string.Format("Unlocking DLC Weapon: {0}", wID));
                                            // A regranted DLC weapon starts at its table start
                                            // level.
                                            AddWeaponAtStartingLevel(wID);
                                        }
                                        else if (m_weapon.ContainsKey(wID))
                                        {
                                            // Removing here is allowed because the loop enumerates
                                            // the enum's values, not m_weapon itself.
                                            m_weapon.Remove(wID);
                                            m_IsModified = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    DataTableClothes cTable = DataManager.GetTable<DataTableClothes>();
                    {
                        foreach (DataTableClothes.ID cID in EnumUtils.GetValues<DataTableClothes.ID>())
                        {
                            if (DataTableClothes.ID.NONE != cID)
                            {
                                DataTableClothes.DataPack cPack = cTable.Data(cID);
                                if (cPack.IsDLC())
                                {
                                    bool dlc_unlock_for_clothes = HasClothesDLCEntitlement(cID);
                                    bool myhave_clothes = m_clothes.ContainsKey(cID);
                                    
                                    if (dlc_unlock_for_clothes != myhave_clothes)
                                    {
                                        if (dlc_unlock_for_clothes)
                                        {
                                            Debug.Log(string.Format("Unlocking DLC Clothes: {0}", cID));
                                            // AddClothes checks entitlement again before adding.
                                            AddClothes(cID);
                                        }
                                        else if (m_clothes.ContainsKey(cID))
                                        {
                                            m_clothes.Remove(cID);
                                            m_IsModified = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return m_IsModified;
        }
    }
}
