using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using Rensaren.Tool.DataTable;
using UnityEngine.InputSystem;

namespace App
{
	/// <summary>
	/// データテーブルを引くための補助
	/// Lookups across the tables that several areas share: the cartridge itself, text and assets in
	/// the active language or region, and the small questions asked of a table's IDs and rows.
	/// </summary>
	public static class DataTableExtensions
	{
		//-------------------------------------------------------------
		// DataTable cartridge
		//-------------------------------------------------------------

		/// <summary>
		/// Ends once the DataTable cartridge has loaded every registered table.
		/// </summary>
		public static async UniTask AwaitDataTableReady()
		{
			await UniTask.WaitUntil(() => CartridgeBase<Core.DataTable>.isInstancing);
		}

		/// <summary>
		/// The DataTable cartridge, or null before it is ready.
		/// </summary>
		public static Core.DataTable GetDataTable()
		{
			return CartridgeBase<Core.DataTable>.Instance;
		}

		/// <summary>
		/// The loaded table of type T, or null before the cartridge is ready.
		/// </summary>
		public static T GetDataTable<T>() where T : DataTableScriptableObject
		{
			return GetDataTable()?.GetTable<T>();
		}

		private static T GetTable<T>() where T : DataTableScriptableObject
		{
			return CartridgeBase<Core.DataTable>.Instance.GetTable<T>();
		}

		//-------------------------------------------------------------
		// Language and region
		//-------------------------------------------------------------

		/// <summary>
		/// The language of the common save data; Japanese until the save data is ready.
		/// </summary>
		private static AppConsts.Options.Language ActiveLanguage
		{
			get
			{
				var saveDataOrganizer = CartridgeBase<Core.SaveDataOrganizer>.Instance;
				return (null != saveDataOrganizer) ? saveDataOrganizer.ActiveLanguage : AppConsts.Options.Language.Japanese;
			}
		}

		/// <summary>
		/// The publishing region of the platform; International until the platform is ready.
		/// </summary>
		private static AppConsts.Publishing.Region ActiveRegion
		{
			get
			{
				var platformSpecificGF = CartridgeBase<Core.PlatformSpecificGF>.Instance;
				var platformManager = platformSpecificGF?.GenericManager;
				return (null != platformManager) ? platformManager.Region : AppConsts.Publishing.Region.International;
			}
		}

		/// <summary>
		/// The text of the row in the active language. A language the table has no column for reads
		/// the Japanese column.
		/// </summary>
		public static string GetLocalizedText(this DataTableText.ID _eTextID)
		{
			ref var data = ref GetTable<DataTableText>().Data(_eTextID);
			switch (ActiveLanguage)
			{
				case AppConsts.Options.Language.English:            return data.contentENG;
				case AppConsts.Options.Language.ChineseTraditional: return data.contentCHT;
				case AppConsts.Options.Language.ChineseSimplified:  return data.contentCHS;
				case AppConsts.Options.Language.Korean:             return data.contentKOR;
				case AppConsts.Options.Language.Japanese:
				default:                                            return data.contentJPN;
			}
		}

		/// <summary>
		/// A text ID held as a plain int in another table's row.
		/// </summary>
		public static string GetLocalizedText(this int _nTextID)
		{
			return ((DataTableText.ID)_nTextID).GetLocalizedText();
		}

		/// <summary>
		/// A voiced statement's line in the active language, read like GetLocalizedText.
		/// </summary>
		public static string GetLocalizedText(this DataTableVoicedStatement.ID _eStatementID)
		{
			ref var data = ref GetTable<DataTableVoicedStatement>().Data(_eStatementID);
			switch (ActiveLanguage)
			{
				case AppConsts.Options.Language.English:            return data.textENG;
				case AppConsts.Options.Language.ChineseTraditional: return data.textCHT;
				case AppConsts.Options.Language.ChineseSimplified:  return data.textCHS;
				case AppConsts.Options.Language.Korean:             return data.textKOR;
				case AppConsts.Options.Language.Japanese:
				default:                                            return data.textJPN;
			}
		}

		/// <summary>
		/// The asset address of the row in the active language, read like GetLocalizedText.
		/// </summary>
		public static string GetLocalizedAssetAddress(this DataTableLocalizedAsset.ID _eLocalizedAssetID)
		{
			ref var data = ref GetTable<DataTableLocalizedAsset>().Data(_eLocalizedAssetID);
			switch (ActiveLanguage)
			{
				case AppConsts.Options.Language.English:            return data.assetAddressENG;
				case AppConsts.Options.Language.ChineseTraditional: return data.assetAddressCHT;
				case AppConsts.Options.Language.ChineseSimplified:  return data.assetAddressCHS;
				case AppConsts.Options.Language.Korean:             return data.assetAddressKOR;
				case AppConsts.Options.Language.Japanese:
				default:                                            return data.assetAddressJPN;
			}
		}

		/// <summary>
		/// The asset address of the row for the platform's publishing region.
		/// </summary>
		public static string GetRegionalAssetAddress(this DataTableRegionalAsset.ID _eRegionalAssetID)
		{
			ref var data = ref GetTable<DataTableRegionalAsset>().Data(_eRegionalAssetID);
			switch (ActiveRegion)
			{
				case AppConsts.Publishing.Region.Japan:        return data.assetAddressJapan;
				case AppConsts.Publishing.Region.NorthAmerica: return data.assetAddressNorthAmerica;
				case AppConsts.Publishing.Region.Europe:       return data.assetAddressEurope;
				case AppConsts.Publishing.Region.Asia:         return data.assetAddressAsia;
				case AppConsts.Publishing.Region.International:
				default:                                       return data.assetAddressInternational;
			}
		}

		//-------------------------------------------------------------
		// BGM override (options)
		//-------------------------------------------------------------

		/// <summary>
		/// The selection row of an override index: the index members carry the row names.
		/// </summary>
		private static DataTableOverrideBGMSelection.DataPack GetOverrideBGMSelection(OptionsData.BGMOverrideIndex _eIndex)
		{
			var eSelectionID = (DataTableOverrideBGMSelection.ID)Rensaren.Core.CRC32.ComputeInt(_eIndex.ToString());
			GetTable<DataTableOverrideBGMSelection>().TryGetData(eSelectionID, out var data);
			return data;
		}

		/// <summary>
		/// The BGM chosen by the override, or null when there is none (NONE or a row without BGM).
		/// </summary>
		public static DataTableBGM.ID? GetBGMIDIfOverridden(OptionsData.BGMOverrideIndex _eIndex)
		{
			if (OptionsData.BGMOverrideIndex.NONE == _eIndex)
			{
				return null;
			}
			var eBGMID = (DataTableBGM.ID)GetOverrideBGMSelection(_eIndex).bgmID;
			if (DataTableBGM.ID.NONE == eBGMID || 0 == (int)eBGMID)
			{
				return null;
			}
			return eBGMID;
		}

		/// <summary>
		/// The add-on a BGM override needs; NONE when it needs none.
		/// </summary>
		public static DataTableDLCEntitlement.ID GetDLCEntitlementID(OptionsData.BGMOverrideIndex _eIndex)
		{
			if (OptionsData.BGMOverrideIndex.NONE == _eIndex)
			{
				return DataTableDLCEntitlement.ID.NONE;
			}
			var eDLCID = (DataTableDLCEntitlement.ID)GetOverrideBGMSelection(_eIndex).unlockDLCEntitlementID;
			return (0 == (int)eDLCID) ? DataTableDLCEntitlement.ID.NONE : eDLCID;
		}

		/// <summary>
		/// The dialog texts A and B an add-on shows once it is owned, by index.
		/// </summary>
		public static DataTableText.ID GetUnlockDialog(this DataTableDLCEntitlement.DataPack _entitlementData, int _nIndex)
		{
			switch (_nIndex)
			{
				case 0:  return (DataTableText.ID)_entitlementData.unlockDialogATextID;
				case 1:  return (DataTableText.ID)_entitlementData.unlockDialogBTextID;
				default: return DataTableText.ID.NONE;
			}
		}

		public static DataTableText.ID GetNameTextID(OptionsData.BGMOverrideIndex _eIndex)
		{
			return (DataTableText.ID)GetOverrideBGMSelection(_eIndex).nameTextID;
		}

		//-------------------------------------------------------------
		// Names
		//-------------------------------------------------------------

		/// <summary>
		/// A buddy's name: its battle character's menu character name.
		/// </summary>
		public static DataTableText.ID GetNameTextID(this DataTableBuddy.ID _eBuddyID)
		{
			var eBattleCharacterID = (DataTableBattleCharacter.ID)GetTable<DataTableBuddy>().Data(_eBuddyID).battleCharacterID;
			var eMenuCharacterID = (DataTableMenuCharacter.ID)GetTable<DataTableBattleCharacter>().Data(eBattleCharacterID).menuCharacterID;
			return (DataTableText.ID)GetTable<DataTableMenuCharacter>().Data(eMenuCharacterID).nameTextID;
		}

		public static DataTableText.ID GetNameTextID(this DataTableCampMap.ID _eCampMapID)
		{
			return (DataTableText.ID)GetTable<DataTableCampMap>().Data(_eCampMapID).nameTextID;
		}

		//-------------------------------------------------------------
		// Difficulty, missions
		//-------------------------------------------------------------

		/// <summary>
		/// The difficulty ordered just before this one by the table's index; NONE for the first.
		/// </summary>
		public static DataTableDifficulty.ID GetPreviousDifficulty(DataTableDifficulty.ID _eDifficultyID)
		{
			var table = GetTable<DataTableDifficulty>();
			int nPreviousIndex = table.Data(_eDifficultyID).index - 1;
			for (int i = 0; i < table.Count; ++i)
			{
				var eID = table.IndexToID(i);
				if (DataTableDifficulty.ID.NONE != eID && nPreviousIndex == table.Data(i).index)
				{
					return eID;
				}
			}
			return DataTableDifficulty.ID.NONE;
		}

		/// <summary>
		/// A sub-scenario is a mission opened by a skill, not by the main campaign's order.
		/// </summary>
		public static bool IsSubScenario(this ref DataTableMission.DataPack _missionData)
		{
			var eSkillID = (DataTableSkill.ID)_missionData.unlockedBySkillID;
			return DataTableSkill.ID.NONE != eSkillID && 0 != (int)eSkillID;
		}

		public static bool IsSubScenario(this DataTableMission.ID _eMissionID)
		{
			return IsSubScenario(ref GetTable<DataTableMission>().Data(_eMissionID));
		}

		/// <summary>
		/// Whether the buddy is in camp before this mission starts.
		/// </summary>
		public static bool IsBuddyReadyPreMission(this DataTableMission.ID _eMissionID, DataTableBuddy.ID _eBuddyID)
		{
			ref var data = ref GetTable<DataTableMission>().Data(_eMissionID);
			switch (Constants.BuddyIDToBuddyType(_eBuddyID))
			{
				case BuddyType.A: return data.isBuddyAReadyPreMission;
				case BuddyType.B: return data.isBuddyBReadyPreMission;
				case BuddyType.C: return data.isBuddyCReadyPreMission;
				default:          return false;
			}
		}

		//-------------------------------------------------------------
		// Treasure boxes, buddy items
		//-------------------------------------------------------------

		/// <summary>
		/// A box whose item is a buddy item adds one use to that item.
		/// </summary>
		public static bool IsBuddyItemExpansion(ref DataTableTreasureBox.DataPack _treasureBoxData)
		{
			var eBuddyItemID = (DataTableBuddyItem.ID)_treasureBoxData.itemId;
			return DataTableBuddyItem.ID.NONE != eBuddyItemID && GetTable<DataTableBuddyItem>().ContainsKey(eBuddyItemID);
		}

		public static bool IsStill(this DataTableTreasureBox.DataPack _treasureBoxData)
		{
			var eStillID = (DataTableTalkEventStill.ID)_treasureBoxData.stillId;
			return DataTableTalkEventStill.ID.NONE != eStillID && 0 != (int)eStillID;
		}

		/// <summary>
		/// Uses of a buddy item: its base count plus one for each opened box holding it.
		/// </summary>
		public static int CalcCurrentUseCount(this DataTableBuddyItem.ID _eBuddyItemID)
		{
			int nCount = GetTable<DataTableBuddyItem>().Data(_eBuddyItemID).baseUseCount;

			var treasureBoxTable = GetTable<DataTableTreasureBox>();
			var treasureBoxData = CartridgeBase<Core.SaveDataOrganizer>.Instance.saveData.treasureBoxData;
			for (int i = 0; i < treasureBoxTable.Count; ++i)
			{
				ref var boxData = ref treasureBoxTable.Data(i);
				if ((DataTableBuddyItem.ID)boxData.itemId == _eBuddyItemID
					&& treasureBoxData.IsGetTreasureBox(treasureBoxTable.IndexToID(i)))
				{
					++nCount;
				}
			}
			return nCount;
		}

		/// <summary>
		/// A buddy item is unlocked once it has any use.
		/// </summary>
		public static bool IsUnlocked(this DataTableBuddyItem.ID _eBuddyItemID)
		{
			return 0 < _eBuddyItemID.CalcCurrentUseCount();
		}

		/// <summary>
		/// The tutorial page a buddy item opens on being gained, or NONE when it has none or the page
		/// was already shown.
		/// </summary>
		public static DataTableTutorialPage.ID GetTutorialPageIDIfShouldShow(DataTableBuddyItem.ID _eBuddyItemID)
		{
			var ePageID = (DataTableTutorialPage.ID)GetTable<DataTableBuddyItem>().Data(_eBuddyItemID).unlockTutorialID;
			if (DataTableTutorialPage.ID.NONE == ePageID || 0 == (int)ePageID)
			{
				return DataTableTutorialPage.ID.NONE;
			}
			if (CartridgeBase<Core.SaveDataOrganizer>.Instance.saveData.tutorialData.IsPageShown(ePageID))
			{
				return DataTableTutorialPage.ID.NONE;
			}
			return ePageID;
		}

		//-------------------------------------------------------------
		// Talk events, skills
		//-------------------------------------------------------------

		public static int GetUnlocksSkillIDMaxCount(ref DataTableTalkEvent.DataPack _talkEventData)
		{
			return (null != _talkEventData.unlocksSkillArray) ? _talkEventData.unlocksSkillArray.Length : 0;
		}

		public static DataTableSkill.ID GetUnlocksSkillIDAtIndex(ref DataTableTalkEvent.DataPack _talkEventData, int _nIndex)
		{
			return (DataTableSkill.ID)_talkEventData.unlocksSkillArray[_nIndex];
		}

		/// <summary>
		/// An affection skill is one a buddy's affection unlocks on the skill board.
		/// </summary>
		public static bool IsAffectionSkill(this DataTableSkill.DataPack _skillData)
		{
			var eBuddyID = (DataTableBuddy.ID)_skillData.targetBuddyID;
			return DataTableBuddy.ID.NONE != eBuddyID && 0 != (int)eBuddyID;
		}

		public static bool IsAffectionSkill(this DataTableSkill.ID _eSkillID)
		{
			if (DataTableSkill.ID.NONE == _eSkillID)
			{
				return false;
			}
			return GetTable<DataTableSkill>().Data(_eSkillID).IsAffectionSkill();
		}

		/// <summary>
		/// Whether the player has unlocked the skill (on the skill board or otherwise).
		/// </summary>
		public static bool IsSkillBoardUnlocked(this DataTableSkill.ID _eSkillID)
		{
			return CartridgeBase<Core.SaveDataOrganizer>.Instance.saveData.playerBasic.IsSkillOpen(_eSkillID);
		}

		public static bool CalcHasUnlockedEveryAffectionSkillForBuddy(DataTableBuddy.ID _eBuddyID)
		{
			var table = GetTable<DataTableSkill>();
			for (int i = 0; i < table.Count; ++i)
			{
				ref var data = ref table.Data(i);
				if (data.IsAffectionSkill()
					&& _eBuddyID == (DataTableBuddy.ID)data.targetBuddyID
					&& !table.IndexToID(i).IsSkillBoardUnlocked())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A skill with a delta name is shown as a rename of the skill before it.
		/// </summary>
		public static bool HasDeltaName(this DataTableSkill.DataPack _skillData)
		{
			var eTextID = (DataTableText.ID)_skillData.deltaNameTextID;
			return DataTableText.ID.NONE != eTextID && 0 != (int)eTextID;
		}

		/// <summary>
		/// The unlock conditions A to D of an affection skill, by index.
		/// </summary>
		public static DataTableAffectionSkillCondition.ID GetAffectionSkillCondition(this DataTableSkill.DataPack _skillData, int _nIndex)
		{
			switch (_nIndex)
			{
				case 0:  return (DataTableAffectionSkillCondition.ID)_skillData.unlockConditionAID;
				case 1:  return (DataTableAffectionSkillCondition.ID)_skillData.unlockConditionBID;
				case 2:  return (DataTableAffectionSkillCondition.ID)_skillData.unlockConditionCID;
				case 3:  return (DataTableAffectionSkillCondition.ID)_skillData.unlockConditionDID;
				default: throw new ArgumentOutOfRangeException(nameof(_nIndex));
			}
		}

		public static int GetAffectionSkillConditionContextID(this DataTableSkill.DataPack _skillData, int _nIndex)
		{
			switch (_nIndex)
			{
				case 0:  return _skillData.unlockConditionAContextID;
				case 1:  return _skillData.unlockConditionBContextID;
				case 2:  return _skillData.unlockConditionCContextID;
				case 3:  return _skillData.unlockConditionDContextID;
				default: throw new ArgumentOutOfRangeException(nameof(_nIndex));
			}
		}

		public static int GetAffectionSkillConditionValue(this DataTableSkill.DataPack _skillData, int _nIndex)
		{
			switch (_nIndex)
			{
				case 0:  return _skillData.unlockConditionAValueID;
				case 1:  return _skillData.unlockConditionBValueID;
				case 2:  return _skillData.unlockConditionCValueID;
				case 3:  return _skillData.unlockConditionDValueID;
				default: throw new ArgumentOutOfRangeException(nameof(_nIndex));
			}
		}

		//-------------------------------------------------------------
		// Weapons, clothes
		//-------------------------------------------------------------

		private static DataTableSkill.ID GetSkillIDInSlot(ref DataTableWeaponLevel.DataPack _levelData, int _nSlotIndex)
		{
			switch (_nSlotIndex)
			{
				case 0:  return (DataTableSkill.ID)_levelData.skillAID;
				case 1:  return (DataTableSkill.ID)_levelData.skillBID;
				case 2:  return (DataTableSkill.ID)_levelData.skillCID;
				case 3:  return (DataTableSkill.ID)_levelData.skillDID;
				default: throw new ArgumentOutOfRangeException(nameof(_nSlotIndex));
			}
		}

		private static bool IsSkill(DataTableSkill.ID _eSkillID)
		{
			return DataTableSkill.ID.NONE != _eSkillID && 0 != (int)_eSkillID;
		}

		/// <summary>
		/// Walks the weapon's level chain from its first level, at most once round the table.
		/// </summary>
		private static IEnumerable<DataTableWeaponLevel.ID> WeaponLevelChain(DataTableWeapon.DataPack _weaponData)
		{
			var levelTable = GetTable<DataTableWeaponLevel>();
			var eLevelID = (DataTableWeaponLevel.ID)_weaponData.weaponLevelStartID;
			for (int nSteps = 0; nSteps < levelTable.Count && DataTableWeaponLevel.ID.NONE != eLevelID && levelTable.ContainsKey(eLevelID); ++nSteps)
			{
				yield return eLevelID;
				eLevelID = (DataTableWeaponLevel.ID)levelTable.Data(eLevelID).nextLevelID;
			}
		}

		/// <summary>
		/// The highest level the weapon's level chain reaches.
		/// </summary>
		public static int CalcHardLevelCap(this DataTableWeapon.DataPack _weaponData)
		{
			var levelTable = GetTable<DataTableWeaponLevel>();
			int nLevel = 0;
			foreach (var eLevelID in WeaponLevelChain(_weaponData))
			{
				nLevel = Math.Max(nLevel, levelTable.Data(eLevelID).intLevel);
			}
			return nLevel;
		}

		/// <summary>
		/// The skill in the slot at the given level, or at the chain's last level when the chain ends
		/// below it (the fully upgraded weapon the detail's level 30 stands for); NONE when the chain
		/// starts above it.
		/// </summary>
		public static DataTableSkill.ID CalcWeaponSkillIDAtLevelInSlot(this DataTableWeapon.DataPack _weaponData, int _nIntLevel, int _nSlotIndex)
		{
			var levelTable = GetTable<DataTableWeaponLevel>();
			var eSkillID = DataTableSkill.ID.NONE;
			foreach (var eLevelID in WeaponLevelChain(_weaponData))
			{
				ref var levelData = ref levelTable.Data(eLevelID);
				if (_nIntLevel < levelData.intLevel)
				{
					break;
				}
				eSkillID = GetSkillIDInSlot(ref levelData, _nSlotIndex);
			}
			return eSkillID;
		}

		/// <summary>
		/// The first level of the chain that has a skill in the slot; NONE when no level has one.
		/// </summary>
		public static DataTableWeaponLevel.ID CalcFirstWeaponLevelWithSkillIDInSlot(this DataTableWeapon.DataPack _weaponData, int _nSlotIndex)
		{
			var levelTable = GetTable<DataTableWeaponLevel>();
			foreach (var eLevelID in WeaponLevelChain(_weaponData))
			{
				if (IsSkill(GetSkillIDInSlot(ref levelTable.Data(eLevelID), _nSlotIndex)))
				{
					return eLevelID;
				}
			}
			return DataTableWeaponLevel.ID.NONE;
		}

		/// <summary>
		/// The first skill the slot gets along the chain; NONE when it never gets one.
		/// </summary>
		public static DataTableSkill.ID CalcFirstWeaponSkillIDInSlot(this DataTableWeapon.DataPack _weaponData, int _nSlotIndex)
		{
			var eLevelID = _weaponData.CalcFirstWeaponLevelWithSkillIDInSlot(_nSlotIndex);
			if (DataTableWeaponLevel.ID.NONE == eLevelID)
			{
				return DataTableSkill.ID.NONE;
			}
			return GetSkillIDInSlot(ref GetTable<DataTableWeaponLevel>().Data(eLevelID), _nSlotIndex);
		}

		/// <summary>
		/// The owned weapon's level, or its first level when the weapon is not owned.
		/// </summary>
		public static DataTableWeaponLevel.ID GetCurrentLevelID(this DataTableWeapon.ID _eWeaponID)
		{
			var weapon = CartridgeBase<Core.SaveDataOrganizer>.Instance.saveData.playerBasic.GetWeapon(_eWeaponID);
			if (null != weapon)
			{
				return weapon.currentLevel;
			}
			return (DataTableWeaponLevel.ID)GetTable<DataTableWeapon>().Data(_eWeaponID).weaponLevelStartID;
		}

		/// <summary>
		/// Whether the target level row is another level than this one.
		/// </summary>
		public static bool IsDelta(this ref DataTableWeaponLevel.DataPack _currentLevelData, ref DataTableWeaponLevel.DataPack _targetLevelData)
		{
			return _currentLevelData.intLevel != _targetLevelData.intLevel;
		}

		public static bool IsDLC(this DataTableWeapon.DataPack _weaponData)
		{
			var eDLCID = (DataTableDLCEntitlement.ID)_weaponData.unlockDLCEntitlementID;
			return DataTableDLCEntitlement.ID.NONE != eDLCID && 0 != (int)eDLCID;
		}

		public static bool IsDLC(this DataTableClothes.DataPack _clothesData)
		{
			var eDLCID = (DataTableDLCEntitlement.ID)_clothesData.unlockDLCEntitlementID;
			return DataTableDLCEntitlement.ID.NONE != eDLCID && 0 != (int)eDLCID;
		}

		/// <summary>
		/// Clothes with a price are bought in the game.
		/// </summary>
		public static bool IsSoldInGame(this DataTableClothes.DataPack _clothesData)
		{
			return 0 < _clothesData.unlockMoney;
		}

		//-------------------------------------------------------------
		// Battle characters, buddies
		//-------------------------------------------------------------

		/// <summary>
		/// The buddy whose battle character this is; NONE for a character that is no buddy.
		/// </summary>
		public static DataTableBuddy.ID CalcBattleCharacterBuddyID(DataTableBattleCharacter.ID _eBattleCharacterID)
		{
			var table = GetTable<DataTableBuddy>();
			for (int i = 0; i < table.Count; ++i)
			{
				var eBuddyID = table.IndexToID(i);
				if (DataTableBuddy.ID.NONE != eBuddyID && _eBattleCharacterID == (DataTableBattleCharacter.ID)table.Data(i).battleCharacterID)
				{
					return eBuddyID;
				}
			}
			return DataTableBuddy.ID.NONE;
		}

		public static bool IsBuddy(this DataTableBattleCharacter.ID _eBattleCharacterID)
		{
			return DataTableBuddy.ID.NONE != CalcBattleCharacterBuddyID(_eBattleCharacterID);
		}

		public static Dictionary<BuddyType, DataTableBuddy.ID> CreateBuddyTypeIDDictionary()
		{
			var dictionary = new Dictionary<BuddyType, DataTableBuddy.ID>();
			foreach (BuddyType eBuddyType in Enum.GetValues(typeof(BuddyType)))
			{
				if (BuddyType.NONE != eBuddyType)
				{
					dictionary.Add(eBuddyType, Constants.BuddyTypeToBuddyID(eBuddyType));
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Battle character types follow the table's index order.
		/// </summary>
		public static Dictionary<BattleCharacterType, DataTableBattleCharacter.ID> CreateBattleCharacterTypeIDDictionary()
		{
			var table = GetTable<DataTableBattleCharacter>();
			var dictionary = new Dictionary<BattleCharacterType, DataTableBattleCharacter.ID>(table.Count);
			for (int i = 0; i < table.Count; ++i)
			{
				var eID = table.IndexToID(i);
				if (DataTableBattleCharacter.ID.NONE != eID)
				{
					dictionary[(BattleCharacterType)table.Data(i).index] = eID;
				}
			}
			return dictionary;
		}

		/// <summary>
		/// The statements, in table order, whose speaker is a battle character that passes
		/// _isSpeakerMatch and that themselves pass _isStatementMatch. A speaker is matched to its
		/// battle character through their shared menu character.
		/// </summary>
		public static List<DataTableVoicedStatement.ID> GenerateBattleCharacterGroupVoicedStatementList(
			Func<DataTableBattleCharacter.ID, bool> _isSpeakerMatch,
			Func<DataTableVoicedStatement.DataPack, bool> _isStatementMatch)
		{
			var battleCharacterTable = GetTable<DataTableBattleCharacter>();
			var speakerTable = GetTable<DataTableDisplayedSpeaker>();
			var statementTable = GetTable<DataTableVoicedStatement>();

			var menuCharacterToBattleCharacter = new Dictionary<int, DataTableBattleCharacter.ID>(battleCharacterTable.Count);
			for (int i = 0; i < battleCharacterTable.Count; ++i)
			{
				var eID = battleCharacterTable.IndexToID(i);
				if (DataTableBattleCharacter.ID.NONE != eID)
				{
					menuCharacterToBattleCharacter[battleCharacterTable.Data(i).menuCharacterID] = eID;
				}
			}

			var list = new List<DataTableVoicedStatement.ID>();
			for (int i = 0; i < statementTable.Count; ++i)
			{
				var eStatementID = statementTable.IndexToID(i);
				if (DataTableVoicedStatement.ID.NONE == eStatementID)
				{
					continue;
				}
				var statementData = statementTable.Data(i);
				if (!speakerTable.TryGetData((DataTableDisplayedSpeaker.ID)statementData.displaySpeakerID, out var speakerData))
				{
					continue;
				}
				if (menuCharacterToBattleCharacter.TryGetValue(speakerData.menuCharacterID, out var eBattleCharacterID)
					&& _isSpeakerMatch(eBattleCharacterID)
					&& _isStatementMatch(statementData))
				{
					list.Add(eStatementID);
				}
			}
			return list;
		}

		//-------------------------------------------------------------
		// Tutorial pages
		//-------------------------------------------------------------

		/// <summary>
		/// Pages of a category are sorted within it by this.
		/// </summary>
		private const int c_nTutorialPagesPerCategory = 1000;

		public static int BuildTutorialPageIndex(int _nCategoryIndex, int _nInCategoryIndex)
		{
			return _nCategoryIndex * c_nTutorialPagesPerCategory + _nInCategoryIndex;
		}

		/// <summary>
		/// On Steam with a keyboard, a page with an override shows the override page instead.
		/// </summary>
		public static bool HasSteamKeyboardOverride(this ref DataTableTutorialPage.DataPack _pageData)
		{
			var eOverrideID = (DataTableTutorialPage.ID)_pageData.steamOverrideID;
			return DataTableTutorialPage.ID.NONE != eOverrideID && 0 != (int)eOverrideID;
		}

		public static bool DoesTutorialPageShowMovie(this DataTableTutorialPage.DataPack _pageData)
		{
			var eMovieID = (DataTableMovie.ID)_pageData.movieID;
			return DataTableMovie.ID.NONE != eMovieID && 0 != (int)eMovieID;
		}

		/// <summary>
		/// The content keys A to G of a page, by index.
		/// </summary>
		public static DataTableHelpBarDefaultKeyType.ID GetTutorialPageDefaultKeyTypeID(this DataTableTutorialPage.DataPack _pageData, int _nIndex)
		{
			switch (_nIndex)
			{
				case 0:  return (DataTableHelpBarDefaultKeyType.ID)_pageData.contentKeyTypeAID;
				case 1:  return (DataTableHelpBarDefaultKeyType.ID)_pageData.contentKeyTypeBID;
				case 2:  return (DataTableHelpBarDefaultKeyType.ID)_pageData.contentKeyTypeCID;
				case 3:  return (DataTableHelpBarDefaultKeyType.ID)_pageData.contentKeyTypeDID;
				case 4:  return (DataTableHelpBarDefaultKeyType.ID)_pageData.contentKeyTypeEID;
				case 5:  return (DataTableHelpBarDefaultKeyType.ID)_pageData.contentKeyTypeFID;
				case 6:  return (DataTableHelpBarDefaultKeyType.ID)_pageData.contentKeyTypeGID;
				default: return DataTableHelpBarDefaultKeyType.ID.NONE;
			}
		}

		private static bool IsKeyType(DataTableHelpBarDefaultKeyType.ID _eKeyTypeID)
		{
			return DataTableHelpBarDefaultKeyType.ID.NONE != _eKeyTypeID && 0 != (int)_eKeyTypeID;
		}

		/// <summary>
		/// The number of content keys set, counted from A up to the first one left empty.
		/// </summary>
		public static int CalcTutorialPageDefaultKeyTypeCount(this DataTableTutorialPage.DataPack _pageData)
		{
			int nCount = 0;
			while (nCount < 7 && IsKeyType(_pageData.GetTutorialPageDefaultKeyTypeID(nCount)))
			{
				++nCount;
			}
			return nCount;
		}

		//-------------------------------------------------------------
		// Input
		//-------------------------------------------------------------

		/// <summary>
		/// The content keys A and B of a gamepad input, by index.
		/// </summary>
		public static DataTableHelpBarDefaultKeyType.ID GetContentDefaultKeyType(this DataTableGamePadInput.DataPack _inputData, int _nIndex)
		{
			switch (_nIndex)
			{
				case 0:  return (DataTableHelpBarDefaultKeyType.ID)_inputData.contentKeyTypeAID;
				case 1:  return (DataTableHelpBarDefaultKeyType.ID)_inputData.contentKeyTypeBID;
				default: return DataTableHelpBarDefaultKeyType.ID.NONE;
			}
		}

		public static int CalcContentKeyCount(this DataTableGamePadInput.DataPack _inputData)
		{
			int nCount = 0;
			while (nCount < Constants.MaxGamePadInputContentCount && IsKeyType(_inputData.GetContentDefaultKeyType(nCount)))
			{
				++nCount;
			}
			return nCount;
		}

		/// <summary>
		/// The key an input is known by: its first content key.
		/// </summary>
		public static DataTableHelpBarDefaultKeyType.ID GetPrimaryInputKeyType(this DataTableGamePadInput.DataPack _inputData)
		{
			var eKeyTypeID = _inputData.GetContentDefaultKeyType(0);
			return IsKeyType(eKeyTypeID) ? eKeyTypeID : DataTableHelpBarDefaultKeyType.ID.NONE;
		}

		/// <summary>
		/// The action of GFCInput's main map that the key type's gamepad control is bound to; null
		/// when none is.
		/// </summary>
		private static InputAction FindGamePadInputAction(DataTableHelpBarDefaultKeyType.ID _eKeyTypeID)
		{
			if (!IsKeyType(_eKeyTypeID) || !CartridgeBase<Rensaren.GameFrame.Cartridge.GFCInput>.isInstancing)
			{
				return null;
			}
			string sPath = "<Gamepad>/" + GetTable<DataTableHelpBarDefaultKeyType>().Data(_eKeyTypeID).inputSystemPath;
			foreach (var action in CartridgeBase<Rensaren.GameFrame.Cartridge.GFCInput>.Instance.m_input.Main.Get())
			{
				foreach (var binding in action.bindings)
				{
					if (string.Equals(binding.path, sPath, StringComparison.OrdinalIgnoreCase))
					{
						return action;
					}
				}
			}
			return null;
		}

		public static InputAction GetPrimaryInputAction(this DataTableGamePadInput.DataPack _inputData)
		{
			return FindGamePadInputAction(_inputData.GetPrimaryInputKeyType());
		}

		/// <summary>
		/// The action of a keyboard function (the one its gamepad key is bound to) and the index of
		/// that action's keyboard or mouse binding, -1 when it has none.
		/// </summary>
		public static InputAction GetInputAction(this DataTableKeyboardFunction.DataPack _functionData, out int _nBindingIndex)
		{
			_nBindingIndex = -1;
			var action = FindGamePadInputAction((DataTableHelpBarDefaultKeyType.ID)_functionData.gamepadKeyTypeID);
			if (null == action)
			{
				return null;
			}
			var bindings = action.bindings;
			for (int i = 0; i < bindings.Count; ++i)
			{
				string sPath = bindings[i].path;
				if (null != sPath && (sPath.StartsWith("<Keyboard>/") || sPath.StartsWith("<Mouse>/")))
				{
					_nBindingIndex = i;
					break;
				}
			}
			return action;
		}

		/// <summary>
		/// The keyboard key sprite whose input system path names this key: the key's control name
		/// is its enum name with a lower-case first letter, digits read as the digit alone. NONE
		/// when the table has no such key.
		/// </summary>
		public static DataTableKeySpriteType.ID ToKeySpriteType(this Key _eKey)
		{
			string sName = _eKey.ToString();
			if (sName.StartsWith("Digit"))
			{
				sName = sName.Substring("Digit".Length);
			}
			else if (0 < sName.Length)
			{
				sName = char.ToLowerInvariant(sName[0]) + sName.Substring(1);
			}

			var table = GetTable<DataTableKeySpriteType>();
			for (int i = 0; i < table.Count; ++i)
			{
				ref var data = ref table.Data(i);
				if (DataTableInputDeviceType.ID.Keyboard == (DataTableInputDeviceType.ID)data.inputDeviceType
					&& string.Equals(data.inputSystemPath, sName, StringComparison.OrdinalIgnoreCase))
				{
					return table.IndexToID(i);
				}
			}
			return DataTableKeySpriteType.ID.NONE;
		}

		/// <summary>
		/// The function a preset gives to a gamepad input.
		/// </summary>
		public static DataTableGamePadFunction.ID GetFunctionForInput(this DataTableGamePadPreset.DataPack _presetData, DataTableGamePadInput.ID _eInputID)
		{
			switch (_eInputID)
			{
				case DataTableGamePadInput.ID.PadUp:          return (DataTableGamePadFunction.ID)_presetData.padUpFunctionID;
				case DataTableGamePadInput.ID.PadDown:        return (DataTableGamePadFunction.ID)_presetData.padDownFunctionID;
				case DataTableGamePadInput.ID.PadLeft:        return (DataTableGamePadFunction.ID)_presetData.padLeftFunctionID;
				case DataTableGamePadInput.ID.PadRight:       return (DataTableGamePadFunction.ID)_presetData.padRightFunctionID;
				case DataTableGamePadInput.ID.ButtonCross:    return (DataTableGamePadFunction.ID)_presetData.crossFunctionID;
				case DataTableGamePadInput.ID.ButtonCircle:   return (DataTableGamePadFunction.ID)_presetData.circleFunctionID;
				case DataTableGamePadInput.ID.ButtonSquare:   return (DataTableGamePadFunction.ID)_presetData.squareFunctionID;
				case DataTableGamePadInput.ID.ButtonTriangle: return (DataTableGamePadFunction.ID)_presetData.triangleFunctionID;
				case DataTableGamePadInput.ID.LeftAnalog:     return (DataTableGamePadFunction.ID)_presetData.leftAnalogFunctionID;
				case DataTableGamePadInput.ID.RightAnalog:    return (DataTableGamePadFunction.ID)_presetData.rightAnalogFunctionID;
				case DataTableGamePadInput.ID.ButtonL1:       return (DataTableGamePadFunction.ID)_presetData.l1FunctionID;
				case DataTableGamePadInput.ID.ButtonL2:       return (DataTableGamePadFunction.ID)_presetData.l2FunctionID;
				case DataTableGamePadInput.ID.ButtonR1:       return (DataTableGamePadFunction.ID)_presetData.r1FunctionID;
				case DataTableGamePadInput.ID.ButtonR2:       return (DataTableGamePadFunction.ID)_presetData.r2FunctionID;
				default:                                      return DataTableGamePadFunction.ID.NONE;
			}
		}

		//-------------------------------------------------------------
		// Fonts, effects
		//-------------------------------------------------------------

		/// <summary>
		/// The material suffixes A to F of a font type, by index.
		/// </summary>
		public static string GetMaterialSuffix(this DataTableFontType.DataPack _fontTypeData, int _nIndex)
		{
			switch (_nIndex)
			{
				case 0:  return _fontTypeData.materialSuffixA;
				case 1:  return _fontTypeData.materialSuffixB;
				case 2:  return _fontTypeData.materialSuffixC;
				case 3:  return _fontTypeData.materialSuffixD;
				case 4:  return _fontTypeData.materialSuffixE;
				case 5:  return _fontTypeData.materialSuffixF;
				default: return null;
			}
		}

		/// <summary>
		/// How many of the effect to keep pooled: the low-end count on low-end hardware.
		/// </summary>
		public static int GetPoolCount(this DataTableEffect.DataPack _effectData)
		{
			var platformManager = CartridgeBase<Core.PlatformSpecificGF>.Instance?.GenericManager;
			if (null != platformManager && platformManager.IsLowEndHardware)
			{
				return _effectData.poolCountLowEndOverride;
			}
			return _effectData.basePoolCount;
		}
	}
}
