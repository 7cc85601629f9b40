/*
 * Holds one save slot's player progress by grouping many sub-records: player parameters, mission
 * and talk-event progress, options, tutorial, UI, treasure box and Steam data. The constructor
 * stores the slot before resolving the file path, and defaultFilename adds the slot number so each
 * slot gets its own name. Save stamps the UTC save time into SaveDataInfo before the base class
 * writes. CheckDataIntegrityPostLoad, run after loading, applies patch alterations and repairs,
 * fixes the equipped buddy items, and saves again only if something changed. SaveDataInfo carries
 * version numbers and the timestamp. Accessory, Clothes and Weapon record item IDs, and Weapon
 * steps its level through the weapon level table.
 */
using System.Collections.Generic;
using Rensaren.Core;
using Rensaren.GameFrame;
using UnityEngine;


namespace App
{
	/// <summary>
	/// プレイヤーのセーブデータ.
	/// </summary>
	[System.Serializable]
	public class SaveData : SaveDataBase
	{
		/// <summary>
		/// セーブスロットのMax値 0～2の3になる.
		/// </summary>
		public const int MaxSaveSlotCount = 3;

		/// <summary>
		/// デフォルト(未設定)時のセーブスロット.
		/// </summary>
		public const int DefaultSaveSlot = 0;

		/// <summary>
		/// 選択中のセーブスロット
		/// </summary>
		[SerializeField]
		public int	slot;

		/// <summary>
		/// Version numbers and the last-save time. Save refreshes the time and AllInitialize
		/// replaces the whole record.
		/// </summary>
		[SerializeField]
		public SaveDataInfo info = new SaveDataInfo();

		/// <summary>
		/// プレイヤーの基本情報.
		/// </summary>
		[SerializeField]
		public ParameterPlayerBasic				playerBasic				= new ParameterPlayerBasic();

		/// <summary>
		/// プレイヤーの各コレクションデータ
		/// 武器・防具.
		/// </summary>
		[SerializeField]
		public ParameterCollectionPlayer playerData = new ParameterCollectionPlayer();

		/// <summary>
		/// ミッションの進行状況.
		/// </summary>
		[SerializeField]
		public MissionProgress				missionProgress			= new MissionProgress();

		[SerializeField]
		public MissionClearData				missionClearData		= new MissionClearData();

		/// <summary>
		/// トークイベントの進行状況.
		/// </summary>
		[SerializeField]
		public TalkEventProgress			talkEventProgress		= new	TalkEventProgress();

		/// <summary>
		/// Key Item図鑑・TIPS.
		/// </summary>
		[SerializeField]
		public CumulativeInformation		cumulativeInformation	= new	CumulativeInformation();

		/// <summary>
		/// オプション情報.
		/// </summary>
		[SerializeField]
		public OptionsData					optionsData				= new	OptionsData();

		/// <summary>
		/// チュートリアル情報.
		/// </summary>
		[SerializeField]
		public TutorialData					tutorialData			= new	TutorialData();

		/// <summary>
		/// UI情報.
		/// </summary>
		[SerializeField]
		public UIData						uiData					= new	UIData();

		/// <summary>
		/// 宝箱データ.
		/// </summary>
		[SerializeField]
		public TreasureBoxData				treasureBoxData			= new	TreasureBoxData();

		/// <summary>
		/// C# Steamwork 用データ.
		/// </summary>
		[SerializeField]
		public SteamData					steamData				= new	SteamData();

		/// <summary>
		/// カットインを再生した様子のワーク用データ.
		/// </summary>
		[SerializeField]
		public CutinPlayedFlags				cutinPlayedFlags		= new	CutinPlayedFlags();

		#region Rensaren SaveDataBase Overrides

		public SaveData( int _slot, string _filename = "" ) : base( "" )
		{
			// The slot is assigned before DetermineFilepath runs, because defaultFilename builds
			// the name from it.
			slot = _slot;
			DetermineFilepath( _filename );
		}

		/// <summary>
		/// 全データを初期化する.
		/// </summary>
		public void AllInitialize()
		{
			// Every member is reset here.
			info					= new SaveDataInfo();

			// Only the data records are replaced. slot is left as it is, so the object stays bound
			// to the same slot.
			playerBasic				= new ParameterPlayerBasic();
			playerData				= new ParameterCollectionPlayer();
			missionProgress			= new MissionProgress();
			missionClearData		= new MissionClearData();
			talkEventProgress		= new TalkEventProgress();
			cumulativeInformation	= new CumulativeInformation();
			optionsData				= new OptionsData();
			tutorialData			= new TutorialData();
			uiData					= new UIData();
			treasureBoxData			= new TreasureBoxData();
			steamData				= new SteamData();
			cutinPlayedFlags		= new CutinPlayedFlags();
		}

		/// <summary>
		/// Appends the slot after an underscore: for slot 2 the result is the base name followed by
		/// "_2".
		/// </summary>
		protected override string	defaultFilename		{ get { return string.Format( "{0}_{1}", base.defaultFilename, slot ); } }


		#endregion Rensaren SaveDataBase Overrides

		public bool HasUnlockedCamp{ get{ return missionProgress.IsInitialMainMissionClearedOnInitialDifficulty(); } }

		public bool HasUnlockedLoyaltySkills{ get{ return playerBasic.AreLoyaltySkillsOpen; } }

		public bool HasReceivedInvertedCurse{ get{ return talkEventProgress.HasReceivedInvertedCurse(); } }

		public bool HasSeenStaffRoll{ get{ return talkEventProgress.IsTalkEventWatched( DataTableTalkEvent.ID.Main28A ); } }

		/// <summary>
		/// Reads no save data, so the result is true in every slot.
		/// </summary>
		public bool HasUnlockedWeaponStrengthenHardLevelCap{ get{ return true; } }

		public bool HasUnlockedChangeBGMOptions{ get{ return missionProgress.CalcIsMainCampaignCleared(); } }

		public List<DataTableTalkEventStill.ID>	CalcUnlockedEventStillList()
		{
			// The capacity is only a size hint, taken from the number of talk event IDs. Both
			// records below receive the same list in this order, and that list is returned.
			List<DataTableTalkEventStill.ID> unlockedTalkEvetnStillList = new List<DataTableTalkEventStill.ID>( EnumUtils.GetValues<DataTableTalkEvent.ID>().Length );
			talkEventProgress.CalcDeltaUnlockedTalkEventStillList( unlockedTalkEvetnStillList );
			treasureBoxData.CalcDeltaUnlockedTalkEventStillList( unlockedTalkEvetnStillList );
			return unlockedTalkEvetnStillList;
		}

		/// <summary>
		/// オプション設定と、
		/// Steamのデフォルト設定を反映する.
		/// </summary>
		public void	RequestResetToDefaultOptionsTop()
		{
			optionsData.RequestResetToDefaultOptionsTop();
			steamData.RequestResetToDefaultOptionsTop();

			// Runs after both resets so the key sprites and input bindings are rebuilt from the
			// reset options.
			CartridgeBase<App.Core.PersistentUIControllerGF>.Instance.KeySpriteController.ReflectActiveInputUITypeFromSavedData();
			CartridgeBase<App.Core.GameManager>.Instance.RequestReapplyInputBindings();
		}

		/// <summary>
		/// 指定のミッションが古いかどうか
		/// </summary>
		/// <param name="_eMissionID"></param>
		/// <returns>boolean</returns>
		public bool IsMissionOld( DataTableMission.ID _eMissionID )
		{
			// ミッションのステータスが「クリア済み」ならtrueを返す
			if( missionProgress.IsMissionClearedOnInitialDifficulty( _eMissionID ) == true ) return true;

			// 過去の履歴にクリア済みのMissionIdが記録されていればtrueを返す
			return uiData.IsMissionOld( _eMissionID );
		}



		public override void Save()
		{
			// The time is stamped before base.Save so the written data carries this save's time.
			info.UpdateLastSavedDateTime();

			base.Save();
		}

		/// <summary>
		/// リリース後に起こるビルド・データの破損・矛盾を補正する必要がありそうな
		///	データの整合性のなさは、一応補正してセーブする.
		/// </summary>
		public void CheckDataIntegrityPostLoad()
		{
			// Tracks changes from patch alterations separately from integrity repairs, so each
			// kind gets its own warning below.
			bool bHasSavedIrregardlessOfPatchChangesOrIntegrityProblems = false;

			// Alter save data to reflect patch changes that have affected DataPreserved.

			bHasSavedIrregardlessOfPatchChangesOrIntegrityProblems |= playerBasic.AlterSaveDataForPatchChanges();

			// Fix any data integrity problems.

			bool bDataContainedIntegrityProblems = false;

			/** Check whether the player is has a lack of buddy items available, that may have arisen later in the story, and fix if necessary. **/

			bDataContainedIntegrityProblems |= playerBasic.FixDLCDataIntegrityProblems();
			bDataContainedIntegrityProblems |= optionsData.FixDLCDataIntegrityProblems();

			// Each repair returns true when it changed something. The flags are combined with |=
			// so that one call reporting false cannot clear an earlier true.
			bDataContainedIntegrityProblems |= playerBasic.defragmentBuddyItemArray();

			DataTableBuddyItem.ID[] ids = EnumUtils.GetValues<DataTableBuddyItem.ID>();
			// The capacity is one less than the ID count because NONE is skipped in the loop
			// below.
			List<DataTableBuddyItem.ID> ownedBuddyItemList = new List<DataTableBuddyItem.ID>( ids.Length - 1 );

			foreach( DataTableBuddyItem.ID itemID in ids )
			{
				// Only unlocked IDs other than NONE count as owned, in enum order.
				if( DataTableBuddyItem.ID.NONE == itemID || !itemID.IsUnlocked() ) continue;
				ownedBuddyItemList.Add( itemID );
			}

			int ownedItemCount = ownedBuddyItemList.Count;
			int equippedItemCount = playerBasic.getEquippedBuddyItemCount();

			// Re-equips only when fewer than three are owned or fewer than three are equipped, and
			// the two counts differ. Example: 2 owned and 1 equipped gives slots 0 and 1 the first
			// two owned items and slot 2 NONE. 5 owned and 2 equipped fills all three slots from
			// the first three owned. 3 and 3, or 2 and 2, leave the slots unchanged.
			if( 3 > ownedItemCount || 3 > equippedItemCount )
			{
				if( ownedItemCount != equippedItemCount )
				{
					for( int i = 0; i < 3; ++i )
					{
						if( i < ownedItemCount )
							playerBasic.setEquippedBuddyItem( i, ownedBuddyItemList[i] );
						else
							playerBasic.setEquippedBuddyItem( i, DataTableBuddyItem.ID.NONE );
					}

					bDataContainedIntegrityProblems = true;
				}
			}

			// Writes only when a step reported a change. Save also refreshes the timestamp.
			if( bHasSavedIrregardlessOfPatchChangesOrIntegrityProblems || bDataContainedIntegrityProblems )
			{
				if( bHasSavedIrregardlessOfPatchChangesOrIntegrityProblems )
				{
					UnityEngine.Debug.LogWarning( "Had to overwrite some save data to effect patch changes..." );
				}
				if( bDataContainedIntegrityProblems )
				{
					UnityEngine.Debug.LogWarning( "Had to overwrite some save data to fix data integrity problems..." );
				}

				Save();
			}
		}
	}


	/// <summary>
	/// Records the version constants at creation and the time of the last save.
	/// </summary>
	[System.Serializable]
	public class SaveDataInfo
	{
		/// <summary>
		/// 開発者向けバージョン番号.
		/// </summary>
		public const int kDevelopVersion = 117;

		/// <summary>
		/// リリース用バージョン番号.
		/// (シェルで上がるバージョン).
		/// </summary>
		public const int kReleaseVersion = 0;


		[SerializeField]
		private int m_developVersion;

		public int developVersion
		{
			get{ return m_developVersion; }
			set{ m_developVersion = value; }
		}


		[SerializeField]
		private int m_releaseVersion;

		public int releaseVersion
		{
			get{ return m_releaseVersion; }
			set{ m_releaseVersion = value; }
		}

		[SerializeField]
		private long m_LastSavedDateTimeUTC;

		/// <summary>
		/// Stored as a tick count so it serializes as a long. The rebuilt DateTime has no kind, and
		/// ToLocalTime treats such a value as UTC.
		/// </summary>
		private System.DateTime LastSavedDateTimeUTC { get{ return new System.DateTime( m_LastSavedDateTimeUTC ); } set{ m_LastSavedDateTimeUTC = value.Ticks; } }

		public void UpdateLastSavedDateTime()
		{
			LastSavedDateTimeUTC = System.DateTime.UtcNow;
		}

		public System.DateTime LastSavedDateTimeLocalTime{ get{ return LastSavedDateTimeUTC.ToLocalTime(); } }

		public SaveDataInfo()
		{
			m_developVersion = kDevelopVersion;
			m_releaseVersion = kReleaseVersion;
			// The ticks of DateTime.MinValue, which is 0, mark a slot that has not been saved yet.
			m_LastSavedDateTimeUTC = System.DateTime.MinValue.Ticks;
		}
	}

	//用品のIDを記録する
	[System.Serializable]
	public struct Accessory
	{
		public DataTableAccessory.ID id;
		
		#region Constructors

		/// <summary>
		/// デフォルトコンストラクタ.
		/// C#での構造体は、デフォルトコンストラクタ強制仕様のため
		/// 何らかの引数を持つコンストラクタを追加しています.
		/// 
		/// NONE値をデフォルト値として定義する......
		/// </summary>
		/// <param name="dummy"></param>
		public Accessory(int dummy)
		{
			// The argument is ignored. new Accessory(0) gives an id of NONE, while
			// default(Accessory) leaves the id at the enum's zero value.
			this.id = DataTableAccessory.ID.NONE;
		}

		#endregion Constructors
	}

	//衣装のIDを記録する
	[System.Serializable]
	public class Clothes
	{
		public DataTableClothes.ID id;

		#region Constructors

		/// <summary>
		/// 衣装初期化.
		/// </summary>
		/// <param name="clothesID"></param>
		public Clothes( DataTableClothes.ID clothesID )
		{
			this.id				= clothesID;
		}

		#endregion Constructors
	}

	//武器のIDを記録する
	[System.Serializable]
	public class Weapon
	{
		[UnityEngine.SerializeField]
		public DataTableWeapon.ID weaponID;
		
		[UnityEngine.SerializeField]
		public DataTableWeaponLevel.ID currentLevel;

		#region Constructors

		public Weapon( DataTableWeapon.ID weaponID, DataTableWeaponLevel.ID weaponLevelID )
		{
			this.weaponID		= weaponID;
			this.currentLevel	= weaponLevelID;
		}

		#endregion Constructors

		/// <summary>
		/// Moves to the level table's nextLevelID for the current level and returns true. At the
		/// last level nextLevelID is NONE, so the level stays and the method returns false.
		/// </summary>
		public bool AddLevel()
		{
			DataTableWeaponLevel.DataPack data = CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableWeaponLevel>().Data( currentLevel );
			if( (DataTableWeaponLevel.ID)data.nextLevelID != DataTableWeaponLevel.ID.NONE )
			{
				this.currentLevel = (DataTableWeaponLevel.ID)data.nextLevelID;
				return true;
			}
			return false;
		}
		
		public void ResetLevel()
		{
			// Restores the weapon's starting level as given by its weapon table entry.
			this.currentLevel = (DataTableWeaponLevel.ID)CartridgeBase<App.Core.DataTable>.Instance.GetTable<DataTableWeapon>().Data( this.weaponID ).weaponLevelStartID;
		}
	}
}
