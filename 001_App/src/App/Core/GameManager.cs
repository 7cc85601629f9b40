/*
 * Holds one game session's shared state and acts as the front for the player's save data. Most
 * members read or write through the SaveDataOrganizer cartridge, and setters for money, the active
 * buddy, buddy item slots and buddy availability raise change events after storing the value. Some
 * state lives only in this object and is not written to save data: buddy item held counts, buddy
 * open flags, in-game money, defeat snapshots, revive data and the scene progress queue. Entry
 * hooks initialization, and Initialization must run before members that dereference m_so or the
 * held-count array are used. Scene progress sequences are queues of talk, mission, staff roll and
 * home steps, and each step advances only through the loading transition. Remove disposes the
 * input bindings manager and detaches every event, so event-raising setters must not be called
 * after it.
 */
using static CommonEvents;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using Rensaren.Tool.DataTable;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UniRx;
using Cysharp.Text;

namespace App.Core
{
    public class GameManager : CartridgeBase<GameManager>
    {
        /// <summary>
        /// Subscribes to the frame's initialization stream and keeps the handle so Initialization
        /// can dispose it. SetReady is called without waiting for that callback to fire.
        /// </summary>
        public override void Entry(Rensaren.GameFrame.GameFrame gameFrame)
        {
            hInitialization = gameFrame.entryPoints.onInitialization.Subscribe(dt =>
            {
                Initialization();
            });
            SetReady();
        }

        /// <summary>
        /// Resolves the save data cartridge, gives each of the three held-count slots the default
        /// count and creates the input bindings manager. Until this runs, m_so is null and members
        /// such as Money throw NullReferenceException.
        /// </summary>
        private void Initialization()
        {
            m_so = Rensaren.GameFrame.GameFrame.GetCartridge<SaveDataOrganizer>();

            m_buddyItemSlotHeldCount = new int[] { Constants.BuddyItemDefaultHeldCount, Constants.BuddyItemDefaultHeldCount, Constants.BuddyItemDefaultHeldCount };
            m_inputBindingsManager = new InputBindingsManager();

            // Disposing the subscription here means this setup runs at most once for each Entry.
            hInitialization.Dispose();
        }

        public static string GetActiveSceneName()
        {
            return SceneManager.GetActiveScene().name;
        }

        /// <summary>
        /// Disposes the bindings manager, then strips listeners from each change event and nulls
        /// it. After this, setters that invoke an event (Money, MoneyInGame, ActiveBuddyItemIndex
        /// and others) would throw NullReferenceException.
        /// </summary>
        public override void Remove()
        {
            if (m_inputBindingsManager != null)
            {
                m_inputBindingsManager.Dispose();
                m_inputBindingsManager = null;
            }

            if (m_moneyChangedEvent != null)
            {
                m_moneyChangedEvent.RemoveAllListeners();
                m_moneyChangedEvent = null;
            }

            if (m_moneyInGameChangedEvent != null)
            {
                m_moneyInGameChangedEvent.RemoveAllListeners();
                m_moneyInGameChangedEvent = null;
            }

            if (m_activeBuddyItemIndexChangedEvent != null)
            {
                m_activeBuddyItemIndexChangedEvent.RemoveAllListeners();
                m_activeBuddyItemIndexChangedEvent = null;
            }

            if (m_buddyItemHeldCountChangedEvent != null)
            {
                m_buddyItemHeldCountChangedEvent.RemoveAllListeners();
                m_buddyItemHeldCountChangedEvent = null;
            }

            if (m_buddyItemEquippedStateChangedEvent != null)
            {
                m_buddyItemEquippedStateChangedEvent.RemoveAllListeners();
                m_buddyItemEquippedStateChangedEvent = null;
            }

            if (m_activeBuddyChangedEvent != null)
            {
                m_activeBuddyChangedEvent.RemoveAllListeners();
                m_activeBuddyChangedEvent = null;
            }

            if (m_buddyOpenChangedEvent != null)
            {
                m_buddyOpenChangedEvent.RemoveAllListeners();
                m_buddyOpenChangedEvent = null;
            }

            // The talk event and staff roll helpers are only dropped, not disposed.
            m_talkEvent = null;
            m_staffRoll = null;
        }

        #region ゲーム内お金

        public IntChangedEvent MoneyChangedEvent { get { return m_moneyChangedEvent; } }

        public IntChangedEvent MoneyInGameChangedEvent { get { return m_moneyInGameChangedEvent; } }

        /// <summary>
        /// Persistent money in save data. The setter applies no clamp, unlike MoneyInGame, and
        /// listeners receive the value read back from save data.
        /// </summary>
        public int Money
        {
            get
            {
                return m_so.saveData.playerBasic.money;
            }
            set
            {
                m_so.saveData.playerBasic.money = value;
                m_moneyChangedEvent.Invoke(m_so.saveData.playerBasic.money);
            }
        }

        /// <summary>
        /// The null-conditional chain returns null before Initialization instead of throwing.
        /// </summary>
        public ParameterCollectionPlayer PlayerParameter
        {get
                { return m_so?.saveData?.playerData; }
        }

        #endregion ゲーム内お金

        #region 武器

        /// <summary>
        /// The weapon and clothes members below forward straight to the save data's playerBasic and
        /// raise no events of their own.
        /// </summary>
        public DataTableWeapon.ID GetBattleCharacterActiveWeapon(BattleCharacterType battleCharacterType)
        {
            return m_so.saveData.playerBasic.getBattleCharacterActiveWeapon(battleCharacterType);
        }

        public void SetBattleCharacterActiveWeapon(BattleCharacterType battleCharacterType, DataTableWeapon.ID activeWeaponID)
        {
            m_so.saveData.playerBasic.setBattleCharacterActiveWeapon(battleCharacterType, activeWeaponID);
        }

        public Weapon GetWeapon(DataTableWeapon.ID weaponID)
        {
            return m_so.saveData.playerBasic.GetWeapon(weaponID);
        }

        /// <summary>
        /// A KeyCollection is a live view over its dictionary, so enumerating it while weapons are
        /// being unlocked throws InvalidOperationException.
        /// </summary>
        public Dictionary<DataTableWeapon.ID, Weapon>.KeyCollection GetUnlockedWeaponIDs()
        {
            return m_so.saveData.playerBasic.GetUnlockedWeaponIDs();
        }

        #endregion 武器

        #region 服(衣装)

        public DataTableClothes.ID GetBattleCharacterActiveClothes(BattleCharacterType battleCharacterType)
        {
            return m_so.saveData.playerBasic.getBattleCharacterActiveClothes(battleCharacterType);
        }

        public void SetBattleCharacterActiveClothes(BattleCharacterType battleCharacterType, DataTableClothes.ID activeClothesID)
        {
            m_so.saveData.playerBasic.setBattleCharacterActiveClothes(battleCharacterType, activeClothesID);
        }

        public Clothes GetClothes(DataTableClothes.ID clothesID)
        {
            return m_so.saveData.playerBasic.GetClothes(clothesID);
        }

        public System.Collections.Generic.Dictionary<DataTableClothes.ID, Clothes>.KeyCollection GetUnlockedClothesIDs()
        {
            return m_so.saveData.playerBasic.GetUnlockedClothesIDs();
        }

        public void AddClothes(DataTableClothes.ID clothesID)
        {
            m_so.saveData.playerBasic.AddClothes(clothesID);
        }

        #endregion 服(衣装)

#region バディーアイテム

        /// <summary>
        /// Looks up whatever is equipped in the current active slot, so it yields NONE when that
        /// slot is empty.
        /// </summary>
        public DataTableBuddyItem.ID ActiveBuddyItem { get
            {
                return m_so.saveData.playerBasic.getEquippedBuddyItem( m_activeBuddyItemIndex ) ;
            } }

        public IntChangedEvent ActiveBuddyItemIndexChangedEvent { get { return m_activeBuddyItemIndexChangedEvent; } }

        /// <summary>
        /// The setter does no range check and raises the event even when the value is unchanged.
        /// </summary>
        public int ActiveBuddyItemIndex
        {
            get
            {
                return m_activeBuddyItemIndex;
            }
            set
            {
                m_activeBuddyItemIndex = value;
                m_activeBuddyItemIndexChangedEvent.Invoke(m_activeBuddyItemIndex);
            }
        }

        /// <summary>
        /// A slot counts as usable only when an item is equipped in it. The held count is not
        /// checked.
        /// </summary>
        private bool IsBuddyItemIndexUsable(int index)
        {
            DataTableBuddyItem.ID eEquippedBuddyItem = GetEquippedBuddyItem(index);
            return DataTableBuddyItem.ID.NONE != eEquippedBuddyItem;
        }

        /// <summary>
        /// Candidate slot after the active one, computed by MathUtils.LoopingIncrement over
        /// BuddyMaxEquippableItemCount slots. Regress uses LoopingDecrement in the same way.
        /// </summary>
        private int GetNextBuddyItemIndex()
        {
            return MathUtils.LoopingIncrement(ActiveBuddyItemIndex, Constants.BuddyMaxEquippableItemCount);
        }

        private int GetPreviousBuddyItemIndex()
        {
            return MathUtils.LoopingDecrement(ActiveBuddyItemIndex, Constants.BuddyMaxEquippableItemCount);
        }

        /// <summary>
        /// With the inverted option on, advance and regress swap: the "advance" question is
        /// answered by checking the previous slot. Each public InvertedSafe member follows the same
        /// swap, so its Can and TryTo checks always agree.
        /// </summary>
        public bool CanAdvanceBuddyItemIndexInvertedSafe()
        {
            if (false == m_so.saveData.optionsData.IsBuddyItemSelectInverted)
            {
                return CanAdvanceBuddyItemIndex();
            }
            return CanRegressBuddyItemIndex();
        }

        /// <summary>
        /// Only the adjacent slot is tested, and empty slots are not skipped. For slots [X, NONE,
        /// Y] with active index 0, advancing looks at slot 1, finds NONE and refuses to move, even
        /// though slot 2 is filled.
        /// </summary>
        private bool CanAdvanceBuddyItemIndex()
        {
            return IsBuddyItemIndexUsable(GetNextBuddyItemIndex());
        }

        public void TryToAdvanceActiveBuddyItemIndexInvertedSafe()
        {
            if (m_so.saveData.optionsData.IsBuddyItemSelectInverted)
            {
                TryToRegressActiveBuddyItemIndex();
                return;
            }
            TryToAdvanceActiveBuddyItemIndex();
        }

        /// <summary>
        /// Assigning through the property rather than the field makes the index change event fire.
        /// </summary>
        private void TryToAdvanceActiveBuddyItemIndex()
        {
            if (false == CanAdvanceBuddyItemIndex())
            {
                return;
            }
            ActiveBuddyItemIndex = GetNextBuddyItemIndex();
        }

        public bool CanRegressBuddyItemIndexInvertedSafe()
        {
            if (false == m_so.saveData.optionsData.IsBuddyItemSelectInverted)
            {
                return CanRegressBuddyItemIndex();
            }
            return CanAdvanceBuddyItemIndex();
        }

        private bool CanRegressBuddyItemIndex()
        {
            return IsBuddyItemIndexUsable(GetPreviousBuddyItemIndex());
        }

        public void TryToRegressActiveBuddyItemIndexInvertedSafe()
        {
            if (m_so.saveData.optionsData.IsBuddyItemSelectInverted)
            {
                TryToAdvanceActiveBuddyItemIndex();
                return;
            }
            TryToRegressActiveBuddyItemIndex();
        }

        private void TryToRegressActiveBuddyItemIndex()
        {
            if (false == CanRegressBuddyItemIndex())
            {
                return;
            }
            ActiveBuddyItemIndex = GetPreviousBuddyItemIndex();
        }

        public BasicEvent BuddyItemEquippedStateChangedEvent { get { return m_buddyItemEquippedStateChangedEvent; } }

        public DataTableBuddyItem.ID GetEquippedBuddyItem(int index)
        {
            return m_so.saveData.playerBasic.getEquippedBuddyItem(index);
        }

        /// <summary>
        /// Writes the slot to save data and then raises the parameterless equipped-state event. The
        /// slot's held count is left as it was.
        /// </summary>
        public void SetEquippedBuddyItem(int index, DataTableBuddyItem.ID item)
        {
            m_so.saveData.playerBasic.setEquippedBuddyItem(index, item);
            m_buddyItemEquippedStateChangedEvent.Invoke();
        }

        public Int2DChangedEvent BuddyItemHeldCountChangedEvent { get { return m_buddyItemHeldCountChangedEvent; } }

        /// <summary>
        /// Held counts live only in this object's array, not in save data. An out-of-range index
        /// logs an error and reads as 0, so HasActiveBuddyItemSupplies then reports no supplies.
        /// </summary>
        public int GetBuddyItemHeldCount(int index)
        {
            if (index < 0 || Constants.BuddyMaxEquippableItemCount <= index)
            {
                UnityEngine.Debug.LogError(string.Format("index out of range: {0}", index));
                return 0;
            }
            return m_buddyItemSlotHeldCount[index];
        }

        /// <summary>
        /// The count is stored as given with no clamp. Listeners receive (index, count).
        /// </summary>
        public void SetBuddyItemHeldCount(int index, int count)
        {
            if (index < 0 || Constants.BuddyMaxEquippableItemCount <= index)
            {
                UnityEngine.Debug.LogError(string.Format("index out of range: {0}", index));
                return;
            }
            m_buddyItemSlotHeldCount[index] = count;
            m_buddyItemHeldCountChangedEvent.Invoke(index, count);
        }

        /// <summary>
        /// Refuses at zero or below with a warning, so this path never drives a count negative. For
        /// example, a count of 1 becomes 0, and the next call only warns.
        /// </summary>
        public void DecrementActiveBuddyItemHeldCount()
        {
            int index = ActiveBuddyItemIndex;
            int iHelpCountOld = GetBuddyItemHeldCount(index);
            if (0 >= iHelpCountOld)
            {
                UnityEngine.Debug.LogWarning(string.Format("Tried to decrement active buddy item {0} while already at {1}!", ActiveBuddyItem, iHelpCountOld));
                return;
            }
            SetBuddyItemHeldCount(index, iHelpCountOld - 1);
        }

        /// <summary>
        /// Walks the slots in order. The first empty slot is given the item only if no slot already
        /// holds it. The first slot holding the item then gains
        /// BuddyItemUseCountGainPerTreasureBox, clamped to 0 through that item's
        /// CalcCurrentUseCount(), and the loop stops. For slots [A, NONE, NONE] and item B, slot 1
        /// gets B and its count is raised. If B already sits in slot 2, slot 1 stays empty and slot
        /// 2's count is raised. If every slot is filled with other items, nothing changes.
        /// </summary>
        public void ApplyBuddyItemGainFromTreasureChest( DataTableBuddyItem.ID _eIncrementBuddyItemID )
        {
            // ソウルチェストからバディアイテム習得処理

            DataTableBuddyItem.ID eEquippedSlotBuddyItem;
            for( int i = 0; i < Constants.BuddyMaxEquippableItemCount; i++ )
            {
                eEquippedSlotBuddyItem = GetEquippedBuddyItem( i );
                if( DataTableBuddyItem.ID.NONE == eEquippedSlotBuddyItem )
                {
                    bool bHasBuddyItem = false;
                    for( int j = 0; j < Constants.BuddyMaxEquippableItemCount; j++ )
                    {
                        if( _eIncrementBuddyItemID == GetEquippedBuddyItem( j ) )
                        {
                            bHasBuddyItem = true;
                            break;
                        }
                    }
                    if( false == bHasBuddyItem )
                    {
                        eEquippedSlotBuddyItem = _eIncrementBuddyItemID;
                        SetEquippedBuddyItem( i, eEquippedSlotBuddyItem );
                    }
                }
                // A newly equipped slot starts from whatever count its array entry already held,
                // not from zero.
                if( _eIncrementBuddyItemID == eEquippedSlotBuddyItem )
                {
                    SetBuddyItemHeldCount( i, Mathf.Clamp( GetBuddyItemHeldCount( i ) + Constants.BuddyItemUseCountGainPerTreasureBox, 0, eEquippedSlotBuddyItem.CalcCurrentUseCount() ) );
                    break;
                }
            }
        }

        public bool HasActiveBuddyItemSupplies
        {
            get
            {
                return 0 < GetBuddyItemHeldCount( ActiveBuddyItemIndex );
            }
        }

        /// <summary>
        /// Sets every equipped slot's count to that item's CalcCurrentUseCount() and leaves empty
        /// slots untouched. It then resets the active index through the property, which raises the
        /// index event.
        /// </summary>
        public void RefillAllBuddyItemSupplies()
        {
            DataTableBuddyItem.ID eEquippedSlotBuddyItem;
            int iSlotMaxUseCount;
            for( int i = 0; i < Constants.BuddyMaxEquippableItemCount; i++ )
            {
                eEquippedSlotBuddyItem = GetEquippedBuddyItem( i );
                if( DataTableBuddyItem.ID.NONE != eEquippedSlotBuddyItem )
                {
                    iSlotMaxUseCount = eEquippedSlotBuddyItem.CalcCurrentUseCount();
                    SetBuddyItemHeldCount( i, iSlotMaxUseCount );
                }
            }
            ActiveBuddyItemIndex = Constants.InitialActiveBuddyItemIndex;
        }
#endregion バディーアイテム
#region バディ
        public BuddyChangedEvent ActiveBuddyChangedEvent { get { return m_activeBuddyChangedEvent; } }

        /// <summary>
        /// Stored in save data, and listeners receive the value read back from it.
        /// </summary>
        public BuddyType activeBuddy
        {
            get
            {
                return m_so.saveData.playerBasic.activeBuddy;
            }
            set
            {
                m_so.saveData.playerBasic.activeBuddy = value;
                m_activeBuddyChangedEvent.Invoke(m_so.saveData.playerBasic.activeBuddy);
            }
        }

        /// <summary>
        /// Open flags indexed by (int)BuddyType, all true at start and kept only for this session.
        /// </summary>
        bool[] enableBuddyInGame = { true, true, true };

        public Bool3DChangedEvent BuddyOpenChangedEvent { get { return m_buddyOpenChangedEvent; } }

        /// <summary>
        /// Indexes the three-entry array by the enum's integer value, so a BuddyType outside 0 to 2
        /// throws IndexOutOfRangeException.
        /// </summary>
        public bool IsBuddyOpen(BuddyType no)
        {
            return enableBuddyInGame[(int)no];
        }

        public int BuddyOpenCount()
        {
            int count = 0;

            if (IsBuddyOpen(BuddyType.A))
            {
                count++;
            }
            if (IsBuddyOpen(BuddyType.B))
            {
                count++;
            }
            if (IsBuddyOpen(BuddyType.C))
            {
                count++;
            }

            return count;
        }

        /// <summary>
        /// The table has a fourth entry, NONE, so a BuddyType whose integer value is 3 maps to no
        /// actor.
        /// </summary>
        public static DataTableActor.ID BuddyActorID(BuddyType buddyType)
        {
            return buddyIDTable[(int)buddyType];
        }

        /// <summary>
        /// The event fires only on an actual change and carries all three flags in A, B, C order.
        /// </summary>
        public void SetBuddyOpen(BuddyType no, bool bOpen = true)
        {
            if (enableBuddyInGame[(int)no] != bOpen)
            {
                enableBuddyInGame[(int)no] = bOpen;
                m_buddyOpenChangedEvent.Invoke(IsBuddyOpen(BuddyType.A), IsBuddyOpen(BuddyType.B), IsBuddyOpen(BuddyType.C));
            }
        }

        /// <summary>
        /// Guards m_so and saveData against null but not playerBasic.
        /// </summary>
        public RatioParameter BuddyAttackRatioParameter(BuddyType buddyType)
        {
            return m_so?.saveData?.playerBasic.BuddyAttackRatioParameter(buddyType);
        }

        public bool IsBuddyAttackAvailable(BuddyType buddyType, BuddyAttackType buddyAttackType)
        {
            return m_so.saveData.playerBasic.IsBuddyAttackAvailable(buddyType, buddyAttackType);
        }

        public bool UseBuddyAttack(BuddyType buddyType, BuddyAttackType buddyAttackType)
        {
            return m_so.saveData.playerBasic.UseBuddyAttack(buddyType, buddyAttackType);
        }

        /// <summary>
        /// Ignores both arguments and returns true.
        /// </summary>
        public bool IsBuddyAttackGaugeAvailable(BuddyType buddyType, BuddyAttackType buddyAttackType)
        {
            return true;
        }

        /// <summary>
        /// Bit mask with one bit per buddy at position (int)buddyType. Request sets the A, B and C
        /// bits. Reset clears only the given buddy's bit and leaves the other two as they were.
        /// </summary>
        public int buddyCleanFlag { get; set; }
        public bool IsBuddyDetailEffectClean(BuddyType buddyType)
        {
            return (buddyCleanFlag & (1 << (int)buddyType)) != 0;
        }

        public void ResetBuddyDetailEffectClean(BuddyType buddyType)
        {
            buddyCleanFlag &= ~(1 << (int)buddyType);
        }

        public void RequestBuddyDetailEffectClean()
        {
            buddyCleanFlag |= 1 << (int)BuddyType.A;
            buddyCleanFlag |= 1 << (int)BuddyType.B;
            buddyCleanFlag |= 1 << (int)BuddyType.C;
        }
        #endregion バディ
        #region ミッション
        /// <summary>
        /// Plain storage with no clamp to kMissionBaseLevelMin.
        /// </summary>
        public int MissionBaseLevel
        {
            get
            {
                return missionBaseLevel;
            }
            set
            {
                missionBaseLevel = value;
            }
        }

        public DataTableDifficulty.ID MissionDifficult
        {
            get
            {
                return missionDifficult;
            }
            set
            {
                missionDifficult = value;
            }
        }

        /// <summary>
        /// Yields null when no mission is running. MissionRestTime and UpdateUI below do not check
        /// for null and throw in that case.
        /// </summary>
        public IntChangedEvent MissionRestTimeSecondsChangedEvent
                                                {
                                                    get
                                                    {
                                                        return Mission.mission?.MissionRestTimeSecondsChangedEvent;
                                                    }
                                                }

        public float MissionRestTime
        {
            get
            {
                return Mission.mission.MissionRestTime;
            }
            set
            {
                Mission.mission.MissionRestTime = value;
            }
        }

        /// <summary>
        /// Reads and writes Mission.mission.UpdateAI.
        /// </summary>
        public bool UpdateUI
        {
            get
            {
                return Mission.mission.UpdateAI;
            }
            set
            {
                Mission.mission.UpdateAI = value;
            }
        }

        /// <summary>
        /// Session money during a mission, clamped only from above. Setting kMoneyMax + 5 stores
        /// kMoneyMax, while negative values pass through. The event fires on every assignment.
        /// </summary>
        public int MoneyInGame
        {
            get
            {
                return moneyInGame;
            }
            set
            {
                moneyInGame = value;
                if (moneyInGame >= Constants.kMoneyMax)
                {
                    moneyInGame = Constants.kMoneyMax;
                }
                m_moneyInGameChangedEvent.Invoke(moneyInGame);
            }
        }

        /// <summary>
        /// Snapshot of the cumulative defeat count, taken so that defeats within one mission can be
        /// measured against it.
        /// </summary>
        public int NumberOfDefeatsBeforeMission
        {
            get
            {
                return numberOfDefeatsBeforeMission;
            }
            set
            {
                numberOfDefeatsBeforeMission = value;
            }
        }

        /// <summary>
        /// Defeats in the current mission, computed as the cumulative total minus the snapshot. For
        /// example, a total of 12 and a snapshot of 10 give 2.
        /// </summary>
        public int NumberOfDefeatsMission
        {
            get
            {
                return (int)(CartridgeBase<SaveDataOrganizer>.Instance.saveData.cumulativeInformation.NumberOfDefeats - numberOfDefeatsBeforeMission);
            }
            set
            {
                // Moves the snapshot so that the defeats in this mission read as the value set.
                numberOfDefeatsBeforeMission = CartridgeBase<SaveDataOrganizer>.Instance.saveData.cumulativeInformation.NumberOfDefeats - value;
            }
        }

        /// <summary>
        /// Returns NONE when no mission or difficulty is set. Otherwise it scores with the
        /// remaining time, in-game money and mission defeats, and reading MissionRestTime requires
        /// a running mission.
        /// </summary>
        public DataTableRank.ID MissionCurrentOverallRank
        {
            get
            {
                DataTableMission.ID eMissionID = PlayMissionID;
                DataTableDifficulty.ID eDifficultID = MissionDifficult;
                if (DataTableMission.ID.NONE == eMissionID || DataTableDifficulty.ID.NONE == eDifficultID)
                {
                    return DataTableRank.ID.NONE;
                }

                return CartridgeBase<SaveDataOrganizer>.Instance.saveData.missionClearData.CalcOverallRank(PlayMissionID, MissionDifficult, MissionRestTime, MoneyInGame, NumberOfDefeatsMission);
            }
        }

        public Volume volume { get; set; }

        public GameObject spawn { get; set; }

        public GameObject reviveDefaultPoint { get; set; } // ミッション開始時の復活ポイント
        public GameObject revivePoint { get; set; }
        /// <summary>
        /// Every assignment is logged.
        /// </summary>
        public int reviveValue // 非負値で決める
        {
            get
            {
                return m_nReviveValue;
            }
            set
            {
                m_nReviveValue = value;
                Debug.Log(string.Format("reviveValue: {0}", m_nReviveValue));
            }
        }
        /// <summary>
        /// -1 marks that no revive value has been chosen, distinct from the non-negative values.
        /// </summary>
        public const int InitialReviveValue = -1;

        public void InitReviveValue()
        {
            reviveValue = InitialReviveValue;
        }

        // ミッション発生 UIのポイントを決める
        public GameObject MissionPointCentral { get; set; }
        public GameObject MissionPointPosition0 { get; set; }
        public GameObject MissionPointPosition1 { get; set; }
        public GameObject MissionPointPosition2 { get; set; }
        public GameObject MissionPointPosition3 { get; set; }

        #region REFITIBILITY For analyzers
        /// <summary>
        /// Delegates to MissionUnitility.IsMissionUpdate().
        /// </summary>
        public bool isMissionUpdate => MissionUnitility.IsMissionUpdate();
        #endregion REFITIBILITY For analyzers

        private TalkEventGameManager m_talkEvent = new TalkEventGameManager();
        public TalkEventGameManager TalkEvent { get { return m_talkEvent; } }

        private StaffRollGameManager m_staffRoll = new StaffRollGameManager();
        public StaffRollGameManager StaffRoll { get { return m_staffRoll; } }

        /// <summary>
        /// Queue of scene steps, exposed only through the members below.
        /// </summary>
        private SceneProgressSequence m_sceneProgressSequence = new SceneProgressSequence();
        private SceneProgressSequence SceneProgressSequence { get { return m_sceneProgressSequence; } }

        public bool IsInSceneProgressSequence
        {
            get
            {
                return this.SceneProgressSequence.IsInProgress;
            }
        }

        public void BreakSceneProgressSequence()
        {
            this.SceneProgressSequence.Clear();
        }

        /// <summary>
        /// An in-progress sequence only causes a warning and is then replaced. Null or empty input
        /// is rejected before the old sequence is cleared, so the existing sequence survives. Steps
        /// are queued in argument order.
        /// </summary>
        public void CreateSceneProgressSequence( params SceneProgressDatum[] _progressData )
        {
            if( this.SceneProgressSequence.IsInProgress )
            {
                Debug.LogWarning( "CreateSceneProgressSequence called while already in progress!" );
            }
            if( null == _progressData || 0 == _progressData.Length )
            {
                Debug.LogError( "CreateSceneProgressSequence called with empty _progressData!" );
                return;
            }

            BreakSceneProgressSequence();

            foreach( SceneProgressDatum _progressDatum in _progressData )
            {
                this.SceneProgressSequence.Enqueue( _progressDatum );
            }
        }

        /// <summary>
        /// If the data were empty, creation is skipped, so the advance acts on any sequence already
        /// queued, or logs an error if there is none.
        /// </summary>
        public void CreateAndInitiateSceneProgressSequence( Action _doBeforeAdvanceSceneAction = null,  params SceneProgressDatum[] _progressData )
        {
            CreateSceneProgressSequence( _progressData );
            AdvanceSceneProgress( _doBeforeAdvanceSceneAction );
        }

        /// <summary>
        /// The step advances only inside the callback given to StartEnterLoadingSequence, so the
        /// optional action and the scene change both wait for the loading transition to call back.
        /// </summary>
        public void AdvanceSceneProgress( Action _doBeforeAdvanceSceneAction = null )
        {
            if( false == this.SceneProgressSequence.IsInProgress )
            {
                Debug.LogError( "Tried to AdvanceSceneProgress when not in progress!" );
                return;
            }
            PersistentUIControllerGF.ObjectInstance.StartEnterLoadingSequence( () =>
            {
                if( null != _doBeforeAdvanceSceneAction )
                {
                    _doBeforeAdvanceSceneAction();
                }
                this.SceneProgressSequence.Advance();
            } );
        }

        /// <summary>
        /// Builds the mission 1, Normal difficulty sequence without starting it.
        /// AdvanceSceneProgress must be called to run it.
        /// </summary>
        public void LockLoadNewGameSceneProgressSequence()
        {
            CreateMissionSceneProgressSequence( DataTableMission.ID.MISSION_0001, DataTableDifficulty.ID.Normal );
        }

        /// <summary>
        /// Builds, in order: Main00A talk (mission 1 never cleared), pre-mission talk (never
        /// cleared), the mission, post-mission talks A and B (never cleared), staff roll and
        /// Main28A (MISSION_0027 never cleared), and the return to chapter home. A mission already
        /// cleared on its first difficulty, other than MISSION_0027, yields just the mission and
        /// the home step.
        /// </summary>
        public void CreateMissionSceneProgressSequence(DataTableMission.ID _eMissionID, DataTableDifficulty.ID _eDifficultyID, bool _bForceSkipPreMissionTalkEvent = false)
        {
            DataTableMission.DataPack stMissionData = CartridgeBase<DataTable>.Instance.GetTable<DataTableMission>().Data( _eMissionID );
            bool bNeverClearedMission = false == CartridgeBase<SaveDataOrganizer>.Instance.saveData.missionProgress.IsMissionClearedOnInitialDifficulty( _eMissionID );
            bool bPseudoNewGame = ( DataTableMission.ID.MISSION_0001 == _eMissionID && bNeverClearedMission );
            // Capacity 8 matches the longest path: 1 + 1 + 1 + 2 + 2 + 1 steps.
            List<SceneProgressDatum> progressDatumList = new List<SceneProgressDatum>( 8 );

            if( bPseudoNewGame )
            {
                MissionSceneProgressSequenceConcatenatePreMissionTalkEvent( progressDatumList, DataTableTalkEvent.ID.Main00A, _bForceSkipPreMissionTalkEvent);
            }
            if( bNeverClearedMission )
            {
                // Table fields hold talk event IDs as integers and are cast to the enum. NONE
                // means no talk event.
                DataTableTalkEvent.ID ePreMissionTalkEvent = EnumUtils.IntCast<DataTableTalkEvent.ID>( stMissionData.preMissionTalkEventID );
                if( DataTableTalkEvent.ID.NONE != ePreMissionTalkEvent )
                {
                    MissionSceneProgressSequenceConcatenatePreMissionTalkEvent( progressDatumList, ePreMissionTalkEvent, _bForceSkipPreMissionTalkEvent );
                }
            }

            progressDatumList.Add( new MissionSceneProgressDatum( _eMissionID,_eDifficultyID ) );
            if( bNeverClearedMission )
            {
                DataTableTalkEvent.ID stPostMissionTalkEventIDA = EnumUtils.IntCast<DataTableTalkEvent.ID>( stMissionData.postMissionTalkEventIDA );
                if( DataTableTalkEvent.ID.NONE != stPostMissionTalkEventIDA )
                {
                    progressDatumList.Add( new TalkEventSceneProgressDatum( stPostMissionTalkEventIDA ) );
                }
                DataTableTalkEvent.ID stPostMissionTalkEventIDB = EnumUtils.IntCast<DataTableTalkEvent.ID>( stMissionData.postMissionTalkEventIDB );
                if( DataTableTalkEvent.ID.NONE != stPostMissionTalkEventIDB )
                {
                    progressDatumList.Add( new TalkEventSceneProgressDatum( stPostMissionTalkEventIDB ) );
                }
            }
            if( DataTableMission.ID.MISSION_0027 == _eMissionID )
            {
                if( bNeverClearedMission )
                {
                    progressDatumList.Add( new StaffRollSceneProgressDatum( CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.BuildStaffRollID ) );
                    progressDatumList.Add( new TalkEventSceneProgressDatum( DataTableTalkEvent.ID.Main28A ) );
                }

                // The ChapterHome dialog flags are raised only while the campaign is uncleared on
                // this difficulty, and only for Normal and Hard. Other difficulties set nothing.
                if( false == CartridgeBase<SaveDataOrganizer>.Instance.saveData.missionProgress.CalcIsCampaignClearedOnDifficulty( MissionProgress.ConvertDifficulty( _eDifficultyID ), false ) )
                {
                    switch( _eDifficultyID )
                    {
                        case DataTableDifficulty.ID.Normal:
                        {
                            ChapterHome.ShowNormalGameClearDialogs = true;
                        }
                        break;
                        case DataTableDifficulty.ID.Hard:
                        {
                            ChapterHome.ShowHardGameClearDialogs = true;
                        }
                        break;
                    }
                }
            }

            progressDatumList.Add( new ChapterHomeSceneProgressDatum( ChapterHome.EntryStateId.ReturnFromMissionClear ) );

            // ToArray copies the list, so clearing it afterwards does not affect the queued steps.
            CreateSceneProgressSequence( progressDatumList.ToArray() );
            progressDatumList.Clear();
        }

        /// <summary>
        /// Forced skipping drops only talk events already watched, and it re-marks them as watched.
        /// An unwatched event is always queued, even when skipping is forced.
        /// </summary>
        private void MissionSceneProgressSequenceConcatenatePreMissionTalkEvent(List<SceneProgressDatum> _sceneProgressList, DataTableTalkEvent.ID _eTalkEventID, bool _bForceSkipPreMissionTalkEvent)
        {
            if( null == _sceneProgressList )
            {
                Debug.LogError( "_sceneProgressList is required!" );
                return;
            }

            TalkEventProgress stTalkEventProgress = CartridgeBase<SaveDataOrganizer>.Instance.saveData.talkEventProgress;
            if( _bForceSkipPreMissionTalkEvent && stTalkEventProgress.IsTalkEventWatched( _eTalkEventID ) )
            {
                stTalkEventProgress.SetTalkEventWatched( _eTalkEventID );
            }
            else
            {
                _sceneProgressList.Add( new TalkEventSceneProgressDatum( _eTalkEventID ) );
            }
        }

        /// <summary>
        /// Asks save data for the latest opened main mission and difficulty, then builds its
        /// sequence with forced skipping of watched pre-mission talks.
        /// </summary>
        public void CreateMissionSceneProgressSequenceForFinalOpenMainMission()
        {
            DataTableMission.ID eMissionID;
            DataTableDifficulty.ID eDifficultyID;
            CartridgeBase<SaveDataOrganizer>.Instance.saveData.missionProgress.CalcFinalOpenMainMissionIDAndDifficultyID( out eMissionID, out eDifficultyID );
            CreateMissionSceneProgressSequence( eMissionID, eDifficultyID, true );
        }

        #endregion

#region マスタ情報や言語リソース

        /// <summary>
        /// Stores the language in save data first, then tells the platform manager so the change
        /// takes effect.
        /// </summary>
        public AppConsts.Options.Language ActiveLanguage
        {
            get
            {
                return CartridgeBase<SaveDataOrganizer>.Instance.ActiveLanguage;
            }
            set
            {
                CartridgeBase<SaveDataOrganizer>.Instance.ActiveLanguage = value;
                CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.ReflectLanguageChange( value );
            }
        }
        public AppConsts.Options.LanguageDatum ActiveLanguageDatum
        {
            get
            {
                return AppConsts.Options.LanguageData[ ActiveLanguage ];
            }
        }

#endregion 言語リソースの更新依頼
#region 演出
        private MissionResultBorder m_missionResult = new MissionResultBorder();
        public MissionResultBorder MissionResult { get { return m_missionResult; } }

        private DataTableWeapon.ID missionGetWeaponId = DataTableWeapon.ID.NONE;

        public DataTableWeapon.ID MissionGetWeaponId
        {
            get
            {
                return missionGetWeaponId;
            }
            set
            {
                missionGetWeaponId = value;
            }
        }

        /// <summary>
        /// True whenever a weapon ID other than NONE has been recorded for this mission.
        /// </summary>
        public bool MissionHasWeaponDrop
        {
            get
            {
                return DataTableWeapon.ID.NONE != MissionGetWeaponId;
            }
        }

        DataTableMission.ID m_ePlayMissionID = DataTableMission.ID.NONE;
        /// <summary>
        /// Each assignment is also recorded as LastPlayedMissionID in save data, which requires
        /// Initialization to have run.
        /// </summary>
        public DataTableMission.ID PlayMissionID
        {
            get
            {
                return m_ePlayMissionID;
            }
            set
            {
                m_ePlayMissionID = value;
                m_so.saveData.missionProgress.LastPlayedMissionID = value;
            }
        }
#endregion 演出
#region 好感度解放シーケンス(絆スキル解放帯)
        DataTableSkill.ID m_eUnlockAffectionSkillSequenceSkillID = DataTableSkill.ID.NONE;
        public DataTableSkill.ID UnlockAffectionSequenceSkillID
        {
            get
            {
                return m_eUnlockAffectionSkillSequenceSkillID;
            }
            set
            {
                m_eUnlockAffectionSkillSequenceSkillID = value;
            }
        }
        /// <summary>
        /// The sequence counts as active for as long as a skill ID other than NONE is set, and
        /// ClearUnlockAffectionSequenceSkillID ends it.
        /// </summary>
        public bool IsInUnlockAffectionSkillSequence
        {
            get
            {
                return DataTableSkill.ID.NONE != m_eUnlockAffectionSkillSequenceSkillID;
            }
        }
        public void ClearUnlockAffectionSequenceSkillID()
        {
            m_eUnlockAffectionSkillSequenceSkillID = DataTableSkill.ID.NONE;
        }

#endregion 好感度解放シーケンス(絆スキル解放帯)
#region ゲームパッド
        #region ミッション中ゲームパッド操作

        /// <summary>
        /// Assigning the current value does nothing. Use RequestReapplyInputBindings to force the
        /// bindings to be pushed again.
        /// </summary>
        public bool UseInMissionInputBindings
        {
            get
            {
                return m_bUseInMissionInputBindings;
            }

            set
            {
                if( value == m_bUseInMissionInputBindings )
                {
                    return;
                }
                m_bUseInMissionInputBindings = value;
                ReflectUseInMissionInputBindings();
            }
        }

        public void RequestReapplyInputBindings()
        {
            ReflectUseInMissionInputBindings();
        }

        /// <summary>
        /// Outside missions the gamepad falls back to PresetA, and inside missions it uses the
        /// player's saved preset. Keyboard overrides and mouse blocking follow the same flag.
        /// </summary>
        void ReflectUseInMissionInputBindings()
        {
            if( false == m_bUseInMissionInputBindings )
            {
                EffectiveGamePadPreset = DataTableGamePadPreset.ID.PresetA;
            }
            else
            {
                EffectiveGamePadPreset = SavedGamePadPresetID;
            }

            m_inputBindingsManager.RequestApplyKeyboardOverridesActive( m_bUseInMissionInputBindings );
            CartridgeBase<GFCInput>.Instance.IsInMouseBlockedSequence = m_bUseInMissionInputBindings;
        }

        /// <summary>
        /// Pushes a preset only when it differs from the current one. A reapply request with an
        /// unchanged preset therefore refreshes only keyboard overrides and mouse blocking.
        /// </summary>
        DataTableGamePadPreset.ID EffectiveGamePadPreset
        {
            get
            {
                return m_eEffectiveGamePadPreset;
            }

            set
            {
                if( m_eEffectiveGamePadPreset == value )
                {
                    return;
                }

                m_eEffectiveGamePadPreset = value;
                ReflectEffectiveGamePadPreset();
            }
        }

        void ReflectEffectiveGamePadPreset()
        {
            m_inputBindingsManager.RequestApplyGamePadPreset(m_eEffectiveGamePadPreset);
        }

        #endregion ミッション中ゲームパッド操作
        #region ゲームパッド操作
        public InputBindingsManager InputBindingsManager { get { return m_inputBindingsManager; } }

        /// <summary>
        /// Read from save options on each access, so it reflects option changes immediately.
        /// </summary>
        DataTableGamePadPreset.ID SavedGamePadPresetID { get { return CartridgeBase<SaveDataOrganizer>.Instance.saveData.optionsData.ActiveControllerPresetID; } }

        /// <summary>
        /// Corrects against the saved preset, not the currently effective one, which stays PresetA
        /// outside missions.
        /// </summary>
        public DataTableHelpBarDefaultKeyType.ID CorrectGamePadKeyTypeIDForSavedPreset(DataTableHelpBarDefaultKeyType.ID _eKeyTypeID)
        {
            return m_inputBindingsManager.CorrectGamePadKeyTypeIDForPreset( _eKeyTypeID, SavedGamePadPresetID );
        }

        public DataTableKeySpriteType.ID CorrectKeySpriteIDForInMissionBinding(DataTableKeySpriteType.ID _eKeySpriteID)
        {
            return m_inputBindingsManager.CorrectKeySpriteIDForInMissionBinding( _eKeySpriteID );
        }

        public DataTableKeySpriteType.ID CorrectKeySpriteIDForMenuBinding(DataTableKeySpriteType.ID _eKeySpriteID)
        {
            return m_inputBindingsManager.CorrectKeySpriteIDForMenuBinding( _eKeySpriteID );
        }
        #endregion ゲームパッド操作
#endregion ゲームパッド
#region グローバルチャットで使用するメッセージコマンドその他
        /// <summary>
        /// Channel for passing packets between components: Send pushes a packet, and Reciver
        /// exposes the stream that delivers them.
        /// </summary>
        GameManagerMessage m_message = new GameManagerMessage();
        public void Send (GameManagerMessage.Packet packet)
        {
            m_message.Send(packet);
        }

        public IObservable<GameManagerMessage.Packet> Reciver() { return m_message.Reciver(); }

#endregion
        /// <summary>
        /// The events are created together with this object, so listeners can attach before
        /// Initialization. Remove nulls them.
        /// </summary>
        CommonEvents.IntChangedEvent m_moneyChangedEvent = new CommonEvents.IntChangedEvent();
        CommonEvents.IntChangedEvent m_moneyInGameChangedEvent = new CommonEvents.IntChangedEvent();
        private CommonEvents.IntChangedEvent m_activeBuddyItemIndexChangedEvent = new CommonEvents.IntChangedEvent();
        private CommonEvents.BasicEvent m_buddyItemEquippedStateChangedEvent = new CommonEvents.BasicEvent();
        private CommonEvents.Int2DChangedEvent m_buddyItemHeldCountChangedEvent = new CommonEvents.Int2DChangedEvent();
        private CommonEvents.BuddyChangedEvent m_activeBuddyChangedEvent = new CommonEvents.BuddyChangedEvent();
        private CommonEvents.Bool3DChangedEvent m_buddyOpenChangedEvent = new CommonEvents.Bool3DChangedEvent();

        /// <summary>
        /// Starts at 0 and is set to Constants.InitialActiveBuddyItemIndex only when
        /// RefillAllBuddyItemSupplies runs.
        /// </summary>
        private int m_activeBuddyItemIndex;

        /// <summary>
        /// Null until Initialization, then three entries.
        /// </summary>
        private int[] m_buddyItemSlotHeldCount; // キーボードショートカットで範囲外アクセスしないよう統一処理

        int moneyInGame = 0;
        int numberOfDefeatsBeforeMission = 0;
        public bool spawnStartPoint { get; set; } = true;

        private int m_nReviveValue = InitialReviveValue;

        /// <summary>
        /// Starts at kMissionBaseLevelMin, which is 1. Static fields are initialized before any
        /// instance exists.
        /// </summary>
        int missionBaseLevel = kMissionBaseLevelMin;

        public static readonly int kMissionBaseLevelMin = 1;
        DataTableDifficulty.ID missionDifficult = DataTableDifficulty.ID.Normal;

        /// <summary>
        /// Indexed by (int)BuddyType in BuddyActorID.
        /// </summary>
        private static readonly DataTableActor.ID[] buddyIDTable =
        {
            DataTableActor.ID.BUDDY_A, DataTableActor.ID.BUDDY_B, DataTableActor.ID.BUDDY_C, DataTableActor.ID.NONE
        };
        bool m_bUseInMissionInputBindings = false;
        InputBindingsManager m_inputBindingsManager = null;

        /// <summary>
        /// Defaults to PresetA, which matches what ReflectUseInMissionInputBindings picks while
        /// in-mission bindings are off.
        /// </summary>
        DataTableGamePadPreset.ID m_eEffectiveGamePadPreset = DataTableGamePadPreset.ID.PresetA;

        #region ローカルに定義しているのでうざったい

        /// <summary>
        /// Null until Initialization, after which nearly every save-backed member dereferences it.
        /// </summary>
        SaveDataOrganizer m_so;

        /// <summary>
        /// Disposed in Initialization after its first run.
        /// </summary>
        System.IDisposable hInitialization;


        #endregion
    }
}
