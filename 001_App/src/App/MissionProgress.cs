/*
 * Tracks which missions have been cleared on which difficulty, as a byte of MissionFlag bits per
 * mission ID. It answers unlock, completion and progress questions from those bits plus the
 * mission and difficulty data tables. AcquireDataTableReferences fetches the tables lazily; most
 * queries call it first and return a fallback when the DataTable cartridge is not ready. The flag
 * dictionary is saved through Unity's serialization callbacks as an array of id/flag pairs, and
 * the last played main mission ID is serialized directly. EnableMissionFlag is the write path: it
 * sets a bit, updates the last played main mission and may unlock platform trophies.
 */
using Rensaren.GameFrame;
using System;
using System.Collections.Generic;
using UnityEngine;
using App.Core;

namespace App
{
	[Serializable]
	public class MissionProgress : ISerializationCallbackReceiver
	{
		private const MissionFlag							DEBUG_MISSION_FLAG_ALL = MissionFlag.NormalCleared | MissionFlag.HardCleared | MissionFlag.VeryHardCleared;

		/// <summary>
		/// CalcDisplayCampMapID falls back to these when it cannot resolve a reference mission or a
		/// camp map.
		/// </summary>
		private const DataTableMission.ID					c_eFallbackFinalOpenMainMissionID = DataTableMission.ID.MISSION_0001;
		private const DataTableCampMap.ID					c_eFallbackCampMapID = DataTableCampMap.ID.CampMap0010;

		/// <summary>
		/// Maps the table's Normal ID through ConvertDifficulty, giving Difficulty.Normal. The
		/// opening rules treat this difficulty as open without prerequisites.
		/// </summary>
		static private readonly Difficulty					InitialDifficulty = ConvertDifficulty(DataTableDifficulty.ID.Normal);

		[Serializable]
		private struct MissionProgressData
		{
			public int			mi;   // MissionId
			public byte			mf;   // MissionFlag
		}

		[SerializeField]
		private MissionProgressData[]						m_serializedData;

		[SerializeField]
		private DataTableMission.ID 						m_eLastPlayedMainMissionID = DataTableMission.ID.NONE;

		/// <summary>
		/// The key is the mission ID as an int and the value is the OR of its MissionFlag bits. The
		/// constructor fills it for every ID except NONE, so the indexer lookups below throw
		/// KeyNotFoundException for an ID that has no entry.
		/// </summary>
		private Dictionary<int, byte>						m_missionFlagList;

		/// <summary>
		/// Not serialized; AcquireDataTableReferences obtains these on demand.
		/// </summary>
		private DataTableMission							m_missionTable;
		private DataTableDifficulty							m_difficultyTable;

		private DataTableMission.ID[]						m_missionIDArray;

		public enum Difficulty
		{
			Normal = 0,
			Hard,
			VeryHard,
		}

		[Flags]
		public enum MissionFlag : byte
		{
			None = 0,
			NormalCleared = 1,
			HardCleared = 1 << 1,
			VeryHardCleared = 1 << 2,
		}

		public static Difficulty GetPreviousDifficulty( Difficulty _eDifficulty )
		{
			// The previous-difficulty lookup takes the table's difficulty ID, so the value is
			// converted there and back. A result with no mapping comes back as Normal with a
			// warning.
			return ConvertDifficulty( DataTableExtensions.GetPreviousDifficulty( ConvertDifficulty( _eDifficulty ) ) );
		}

		private bool AcquireDataTableReferences()
		{
			// The readiness check runs only while the mission table is not yet cached. After that,
			// calls return true without checking again, and the difficulty table is fetched
			// without a check of its own.
			if (m_missionTable == null)
			{
				if (!(CartridgeBase<DataTable>.isInstancing && CartridgeBase<DataTable>.Instance.IsReady()))
				{
					Debug.LogError("DataTable is not instancing!");
					return false;
				}
				m_missionTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableMission>();
			}
			if (m_missionIDArray == null)
			{
				m_missionIDArray = EnumUtils.GetValues<DataTableMission.ID>();
			}
			if (m_difficultyTable == null)
			{
				m_difficultyTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableDifficulty>();
			}

			return true;
		}

		public MissionProgress()
		{  //コンストラクタ
			var enumValues = (DataTableMission.ID[])Enum.GetValues(typeof(DataTableMission.ID));
			// The capacity leaves out NONE, which gets no entry.
			m_missionFlagList = new Dictionary<int, byte>(enumValues.Length - 1);
			foreach (var e in enumValues)
			{
				if (e != DataTableMission.ID.NONE)
				{
					m_missionFlagList.Add((int)e, (byte)MissionFlag.None);
				}
			}
		}

		public void OnBeforeSerialize()
		{
			// Entries with key 0 are skipped, so any slots left at the end keep their defaults (mi
			// 0, mf 0).
			m_serializedData = new MissionProgressData[m_missionFlagList.Count];
			int i = 0;
			foreach(var d in m_missionFlagList)
			{
				if(d.Key == 0) { continue; }
				m_serializedData[i].mi = d.Key;
				m_serializedData[i].mf = d.Value;
				++i;
			}
		}

		public void OnAfterDeserialize()
		{
			if (m_serializedData != null)
			{
				foreach (var data in m_serializedData)
				{
					// Uses the indexer setter, so saved IDs overwrite the constructor's None
					// values. IDs the constructor did not seed are added instead of throwing, and
					// missions absent from the save stay at None.
					m_missionFlagList[data.mi] = data.mf;
				}
			}
		}

		public bool IsEnabledMissionFlag(DataTableMission.ID missionId, MissionFlag flag)
		{
			if (missionId == DataTableMission.ID.NONE)
			{
				return false;
			}
			// True when any bit of flag is set, so a combined flag passes if one of its
			// difficulties is cleared; MissionFlag.None always gives false.
			return (m_missionFlagList[(int)missionId] & (byte)flag) != 0;
		}

		public bool IsMissionClearedOnInitialDifficulty(DataTableMission.ID missionId)
		{
			return IsEnabledMissionFlag(missionId, GetMissionFlagConformDifficulty(InitialDifficulty));
		}

		public bool IsInitialMainMissionClearedOnInitialDifficulty()
		{
			return IsMissionClearedOnInitialDifficulty(DataTableMission.ID.MISSION_0001);
		}

		public bool IsOpenedMission(DataTableMission.ID missionId, DataTableDifficulty.ID difficulty)
		{
			return IsOpenedMission(missionId, ConvertDifficulty(difficulty));
		}

		public bool IsOpenedMission(DataTableMission.ID missionId, Difficulty difficulty)
		{
			if (missionId == DataTableMission.ID.NONE)
			{
				return false;
			}

			if ( !AcquireDataTableReferences() )
			{
				return false;
			}
			
			DataTableMission.DataPack missionPack = m_missionTable.Data(missionId);

			// デバッグ用ミッションは開かないようにする
			if (missionPack.debugMission) return false;

			// サブシナリオの場合の判定
			if (DataTableExtensions.IsSubScenario(ref missionPack))
			{
				ParameterPlayerBasic playerBasic = CartridgeBase<Core.SaveDataOrganizer>.Instance.saveData.playerBasic;

				// 未解放のスキルが達成条件として設定されていれば、無条件にNG
				DataTableSkill.ID requiredSkillID = EnumUtils.IntCast<DataTableSkill.ID>(missionPack.unlockedBySkillID);
				if( !playerBasic.IsSkillOpen( requiredSkillID ) )
				{
					return false;
				}

				// 初期難易度の場合は可
				if( InitialDifficulty == difficulty )
				{
					return true;
				}
				
				// サブシナリオは前の難易度でクリアしていれば、現在の難易度においてOKとする
				Difficulty previousDifficulty = GetPreviousDifficulty(difficulty);
				// Any other difficulty first needs this mission cleared on the previous
				// difficulty, e.g. this mission's NormalCleared bit for Hard when Normal precedes
				// Hard. It then needs every non-debug main mission cleared on that previous
				// difficulty.
				if (!IsEnabledMissionFlag(missionId, GetMissionFlagConformDifficulty(previousDifficulty)))
				{
					return false;
				}

				// ロジック通り処理したら規定数のサブシナリオをクリアしているかどうかもチェックする
				return CalcIsCampaignClearedOnDifficulty(previousDifficulty, false);
			}
			else  // 通常ミッションの場合の判定
			{
				// 初期難易度の場合、もしくは1つ前の難易度は完了している場合はOK
				if ( ( InitialDifficulty != difficulty) && (  !CalcIsCampaignClearedOnDifficulty(GetPreviousDifficulty(difficulty), false) )  )
				{
					// A difficulty other than the initial one opens only after every non-debug
					// main mission is cleared on the previous difficulty.
					return false;
				}

				// 1つ前のmissionIDを取得する
				DataTableMission.ID prevMissionId = DataTableMission.ID.NONE;
				// The predecessor is the table entry with the largest orderIndex below this
				// mission's and above 0; debug and sub-scenario entries are not filtered out here.
				// With order indexes 1, 3 and 5, mission 5 finds 3, while mission 1 finds none and
				// is open.
				int orderIndex = missionPack.orderIndex;
				int prevOrderIndex = 0;
				foreach (var key in m_missionTable.dictionary().Keys)
				{
					DataTableMission.DataPack pack = m_missionTable.Data(key);
					if (pack.orderIndex < orderIndex && pack.orderIndex > prevOrderIndex)
					{
						prevMissionId = key;
						prevOrderIndex = pack.orderIndex;
					}
				}

				// そもそも1つ前のmissionが存在していなかった場合はOK
				if (prevMissionId == DataTableMission.ID.NONE)
				{
					return true;
				}

				// 1つ前のmissionがクリア済だったらOK
				MissionFlag targetFlag = MissionProgress.GetMissionFlagConformDifficulty(difficulty);
				// The predecessor must be cleared on the same difficulty being asked about. It is
				// read straight from the dictionary, so a predecessor ID without an entry throws.
				return (m_missionFlagList[(int)prevMissionId] & (byte)targetFlag) != 0;
			}
		}

		public bool IsOpenedMissionOnInitialDifficulty(DataTableMission.ID missionId)
		{
			return IsOpenedMission(missionId, InitialDifficulty);
		}

		public void EnableMissionFlag(DataTableMission.ID missionId, MissionFlag flag, bool bIgnoreTrophyChecks=false)
		{
			if (missionId == DataTableMission.ID.NONE)
			{
				return;
			}
			// ORs the bits in, so setting a flag that is already set changes nothing.
			m_missionFlagList[(int)missionId] = (byte)(m_missionFlagList[(int)missionId] | (byte)flag);
			// The setter keeps only non-debug main missions, so sub-scenario clears leave the last
			// played main mission unchanged.
			LastPlayedMissionID = missionId;

			// Expects a single difficulty bit; a combined flag or None logs an error and is
			// treated as Normal.
			Difficulty		difficulty = MissionFlagToDifficulty(flag);

			if (!bIgnoreTrophyChecks)
			{
				if (!AcquireDataTableReferences())
				{
					return;
				}

				// サブシナリオクリアチェック
				if (missionId.IsSubScenario())
				{
					// A sub-scenario clear checks that buddy's sub-scenarios on the initial
					// difficulty, whatever difficulty was just cleared. The unlock is requested
					// each time that check holds.
					DataTableBuddy.ID	buddyId = (DataTableBuddy.ID)m_missionTable.Data(missionId).focalBuddy;
					if (CalcClearedAllFoamSpaceMissionsForBuddy(buddyId))
					{
						CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.UnlockClearAllFoamSpaceMissionsForBuddyTrophy(buddyId);
					}
				}
				// メイン・ビフォア・アフターシナリオクリアチェック
				else if (CalcIsCampaignClearedOnDifficulty(difficulty, false))
				{
					// Any other clear checks the main missions on the difficulty of the flag just
					// set.
					CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.UnlockMainCampaignCompleteOnDifficultyTrophy(ConvertDifficulty(difficulty));
				}
			}
		}

		public void DisableMissionFlag(DataTableMission.ID missionId, MissionFlag flag)
		{
			if (missionId == DataTableMission.ID.NONE)
			{
				return;
			}

			// byte.MaxValue minus the flag is its 8-bit complement, e.g. HardCleared 2 gives 253
			// (11111101), which clears just that bit.
			m_missionFlagList[(int)missionId] = (byte)(m_missionFlagList[(int)missionId] & (byte)(byte.MaxValue - (byte)flag));			
		}

		public bool IsAllCleared(Difficulty difficulty)
		{
			// Checks every dictionary entry, debug missions and sub-scenarios included, and needs
			// no data table. An unmapped difficulty gives None, which returns false once any entry
			// exists.
			var	flag = GetMissionFlagConformDifficulty(difficulty);
			foreach (var e in m_missionFlagList)
			{
				// key は0を除外しているので、0は存在しないが、念の為0は除外
				if ( (e.Key != 0) && ((e.Value & (byte)flag) == 0)) 
				{
					return false;
				}
			}
			return true;
		}

		public bool CalcIsMainCampaignCleared()
		{
			if (!AcquireDataTableReferences())
			{
				return false;
			}

			return CalcIsCampaignClearedOnDifficulty(InitialDifficulty, false);
		}

		public bool CalcIsAllMissionContentCleared()
		{
			if (!AcquireDataTableReferences())
			{
				return false;
			}

			// Requires every Difficulty value, with sub-scenarios included.
			foreach( var difficulty in EnumUtils.GetValues<Difficulty>() )
			{
				if ( !CalcIsCampaignClearedOnDifficulty(difficulty, true) ) return false;
			}

			return true;
		}

		public bool CalcIsCampaignClearedOnDifficulty(Difficulty _eDifficulty, bool _bRequireSubMissions)
		{
			if (!AcquireDataTableReferences())
			{
				return false;
			}

			MissionFlag targetFlag = GetMissionFlagConformDifficulty(_eDifficulty);

			// Skips NONE, debug missions and, unless _bRequireSubMissions is set, sub-scenarios.
			// If nothing is left to check, the result is true.
			foreach (DataTableMission.ID eMissionID in m_missionIDArray)
			{
				if (DataTableMission.ID.NONE != eMissionID)
				{
					if (!m_missionTable.Data(eMissionID).debugMission)
					{
						if ( _bRequireSubMissions || ( !eMissionID.IsSubScenario()) )
						{
							if (!IsEnabledMissionFlag(eMissionID, targetFlag))
							{
								return false;
							}
						}
					}
				}
			}

			return true;
		}

		public bool CalcIsAnyMainMissionCleared()
		{
			if (!AcquireDataTableReferences())
			{
				return false;
			}

			// Returns true on the first non-debug main mission cleared on the initial difficulty.
			MissionFlag targetFlag = GetMissionFlagConformDifficulty(InitialDifficulty);

			foreach (DataTableMission.ID eMissionID in m_missionIDArray)
			{
				if (DataTableMission.ID.NONE != eMissionID)
				{
					if (!m_missionTable.Data(eMissionID).debugMission)
					{
						if ( !eMissionID.IsSubScenario())
						{
							if (IsEnabledMissionFlag(eMissionID, targetFlag))
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		public bool CalcIsAnySubMissionUnlocked()
		{
			if (!AcquireDataTableReferences())
			{
				return false;
			}
			
			foreach (DataTableMission.ID eMissionID in m_missionIDArray)
			{
				if (DataTableMission.ID.NONE != eMissionID)
				{
					if (!m_missionTable.Data(eMissionID).debugMission)
					{
						if (eMissionID.IsSubScenario())
						{
							// Goes through the full opening rules on the initial difficulty, so
							// the skill check against the save data applies.
							if (IsOpenedMission(eMissionID, InitialDifficulty))
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		public static MissionFlag GetMissionFlagConformDifficulty(Difficulty difficulty)
		{
			// Unlisted values give None, which IsEnabledMissionFlag never treats as cleared.
			switch (difficulty)
			{
				case Difficulty.Normal:
					return MissionFlag.NormalCleared;
				case Difficulty.Hard:
					return MissionFlag.HardCleared;
				case Difficulty.VeryHard:
					return MissionFlag.VeryHardCleared;
				default:
					return MissionFlag.None;
			}
		}

		static private Difficulty MissionFlagToDifficulty(MissionFlag missionFlag)
		{
			switch (missionFlag)
			{
				case MissionFlag.NormalCleared: return Difficulty.Normal;
				case MissionFlag.HardCleared: return Difficulty.Hard;
				case MissionFlag.VeryHardCleared: return Difficulty.VeryHard;
			}

			Debug.LogError(string.Format("Unsupported missionFlag: {0}!", missionFlag));
			return Difficulty.Normal;
		}

		public static MissionFlag GetMissionFlagConformDifficulty(DataTableDifficulty.ID difficulty)
		{
			// The same mapping keyed by the table's ID, where Demonic corresponds to
			// VeryHardCleared; NONE or other IDs warn and give None.
			switch (difficulty)
			{
				case DataTableDifficulty.ID.Normal:
					return MissionFlag.NormalCleared;
				case DataTableDifficulty.ID.Hard:
					return MissionFlag.HardCleared;
				case DataTableDifficulty.ID.Demonic:
					return MissionFlag.VeryHardCleared;
                default:
					Debug.LogWarning(string.Format("Unsupported DifficultyID: {0}!", difficulty));
					return MissionFlag.None;
			}
		}

		public static Difficulty ConvertDifficulty(DataTableDifficulty.ID difficulty)
		{
			// Demonic maps to VeryHard. Anything else falls back to Normal with a warning, so
			// callers cannot tell an unmapped ID from Normal.
			switch( difficulty )
			{
			case DataTableDifficulty.ID.Normal:
				return Difficulty.Normal;
			case DataTableDifficulty.ID.Hard:
				return Difficulty.Hard;
			case DataTableDifficulty.ID.Demonic:
				return Difficulty.VeryHard;
			}

			Debug.LogWarning(string.Format("Unsupported DifficultyID: {0}!", difficulty));
			return Difficulty.Normal;
		}

		public static DataTableDifficulty.ID ConvertDifficulty( Difficulty difficulty )
		{
			switch (difficulty)
			{
				case Difficulty.Normal:
					return DataTableDifficulty.ID.Normal;
				case Difficulty.Hard:
					return DataTableDifficulty.ID.Hard;
				case Difficulty.VeryHard:
					return DataTableDifficulty.ID.Demonic;
			}

			Debug.LogWarning(string.Format("Unsupported DifficultyID: {0}!", difficulty));
			// Unmapped values come back as NONE rather than a real difficulty.
			return DataTableDifficulty.ID.NONE;
		}

		private int CalcDifficultyCount()
		{
			if (!AcquireDataTableReferences())
			{
				return 0;
			}

			// Assumes the difficulty table has one NONE row; Normal, Hard and Demonic rows plus
			// NONE give 3. Returns 0 when the tables are unavailable.
			return m_difficultyTable.Count - 1; // 難易度の種類数 ( NONEは除いた数とする )
		}

		public int CalcGameProgressPercentage()
		{
			if (!AcquireDataTableReferences())
			{
				return 0;
			}

			int		iDifficultyCount = CalcDifficultyCount();

			int		iTotalBitCount = 0;
			int		iClearedBitCount = 0;

			foreach (DataTableMission.ID eMissionID in m_missionIDArray)
			{
				if (DataTableMission.ID.NONE != eMissionID)
				{
					if (!m_missionTable.Data(eMissionID).debugMission)
					{
						// Each non-debug mission, sub-scenarios included, adds one bit per
						// difficulty to the total.
						iTotalBitCount += iDifficultyCount;

						for (int i = 0; i < iDifficultyCount; ++i)
						{
							// Casts the loop index to Difficulty, so table difficulties beyond
							// VeryHard map to None and never count as cleared.
							if (IsEnabledMissionFlag(eMissionID, GetMissionFlagConformDifficulty((Difficulty)i)))
							{
								++iClearedBitCount;
							}
						}
					}
				}
			}

			// Example: 10 counted missions and 3 difficulties give 30 bits, and 12 set bits give a
			// ratio of 0.4 for RatioToIntPercentage. A total of 0 goes through DivideByZeroSafe.
			return MathUtils.RatioToIntPercentage(MathUtils.DivideByZeroSafe((float)iClearedBitCount, (float)iTotalBitCount));
		}

		private DataTableMission.ID CalcFinalOpenMainMissionIDOnDifficulty(Difficulty _eDifficulty)
		{
			if (!AcquireDataTableReferences())
			{
				// Tables that are not ready give MISSION_0001, while ready tables with no open
				// main mission give NONE.
				return DataTableMission.ID.MISSION_0001;
			}

			int				iLastIndex = -1;
			DataTableMission.ID		eReferenceMissionID = DataTableMission.ID.NONE;

			foreach (DataTableMission.ID eMissionID in m_missionIDArray)
			{
				if (DataTableMission.ID.NONE != eMissionID)
				{
					DataTableMission.DataPack		missionPack = m_missionTable.Data(eMissionID);
					if (!missionPack.debugMission)
					{
						if (!eMissionID.IsSubScenario())
						{
							if ( IsOpenedMission( eMissionID, _eDifficulty ) )
							{
								// Starting from -1 lets a mission with orderIndex 0 be chosen;
								// among equal indexes the first found in enum order is kept.
								if (missionPack.orderIndex > iLastIndex)
								{
									iLastIndex = missionPack.orderIndex;
									eReferenceMissionID = eMissionID;
								}
							}
						}
					}
				}
			}

			return eReferenceMissionID;
		}

		private DataTableMission.ID CalcFinalOpenMainMissionIDOnInitialDifficulty()
		{
			DataTableMission.ID eReferenceMissionID = CalcFinalOpenMainMissionIDOnDifficulty( InitialDifficulty );

			if (DataTableMission.ID.NONE == eReferenceMissionID)
			{
				Debug.LogError("No main mission open on initial difficulty!");
				// Falls back to MISSION_0001 after logging.
				eReferenceMissionID = DataTableMission.ID.MISSION_0001;
			}

			return eReferenceMissionID;
		}

		public void CalcFinalOpenMainMissionIDAndDifficultyID(out DataTableMission.ID _eFinalOpenMainMissionID, out DataTableDifficulty.ID _eFinalOpenDifficultyID)
		{
			_eFinalOpenMainMissionID = DataTableMission.ID.MISSION_0001;
			Difficulty		eFinalOpenDifficulty = InitialDifficulty;

			// Walks from the highest difficulty index down and stops at the first difficulty with
			// an open main mission, e.g. with 3 difficulties it tries VeryHard, then Hard, then
			// Normal. With no tables the count is 0, the loop never runs and the outputs stay
			// MISSION_0001 and Normal.
			for (int i = CalcDifficultyCount() - 1; i > -1; --i)
			{
				Difficulty			eDifficulty = (Difficulty)i;
				DataTableMission.ID		eMissionID = CalcFinalOpenMainMissionIDOnDifficulty( eDifficulty );

				if( DataTableMission.ID.NONE != eMissionID )
				{
					_eFinalOpenMainMissionID = eMissionID;
					eFinalOpenDifficulty = eDifficulty;

					break;
				}
			}

			_eFinalOpenDifficultyID = ConvertDifficulty( eFinalOpenDifficulty );
		}

		public DataTableMission.ID LastPlayedMissionID
		{
			// Setter only: it ignores NONE, sub-scenarios, debug missions and calls made before
			// the tables are ready, and forwards the rest to LastPlayedMainMissionID.
			set
			{
				if( !AcquireDataTableReferences() )
				{
					return;
				}

				if( DataTableMission.ID.NONE == value )
				{
					return;
				}

				if( value.IsSubScenario() )
				{
					return;
				}

				if( m_missionTable.Data( value ).debugMission )
				{
					return;
				}

				LastPlayedMainMissionID = value;
			}
		}

		public DataTableMission.ID LastPlayedMainMissionID
		{
			get
			{
				return m_eLastPlayedMainMissionID;
			}

			private set
			{
				m_eLastPlayedMainMissionID = value;
			}
		}

		public DataTableCampMap.ID CalcDisplayCampMapID()
		{
			if( !AcquireDataTableReferences() )
			{
				return c_eFallbackCampMapID;
			}

			// メインミッションは、初期難度でのクリア状況をキーにする。
			// メインミッションを一つでもクリアしている場合は、最後にプレイしたキャンペーンマップをバトルヘイムに映す。
			DataTableMission.ID		eReferenceMissionID = DataTableMission.ID.NONE;
			if( CalcIsMainCampaignCleared() )
			{
				eReferenceMissionID = LastPlayedMainMissionID;
				if( DataTableMission.ID.NONE == eReferenceMissionID )
				{
					Debug.LogError( "LastPlayedMainMissionID is NONE when campaign is cleared!" );
					eReferenceMissionID = c_eFallbackFinalOpenMainMissionID;
				}
			}
			else
			{
				// 現在開放されているミッションの中で、最後のメインミッションからcampmapを表示する。
				eReferenceMissionID = CalcFinalOpenMainMissionIDOnInitialDifficulty();
			}

			if (DataTableMission.ID.NONE == eReferenceMissionID)
			{
				Debug.LogError("Failed to find eReferenceMissionID!");
				eReferenceMissionID = c_eFallbackFinalOpenMainMissionID;
			}

			// The chosen mission's campMapID is cast to the camp map enum; NONE there falls back
			// to c_eFallbackCampMapID with an error.
			DataTableCampMap.ID			eCampMapID = (DataTableCampMap.ID)m_missionTable.Data(eReferenceMissionID).campMapID;
			if ( DataTableCampMap.ID.NONE == eCampMapID )
			{
				Debug.LogError( string.Format("eReferenceMissionID: {0} has NONE campMapID!", eReferenceMissionID) );
				eCampMapID = c_eFallbackCampMapID;
			}

			return eCampMapID;
		}

		public bool CalcBuddyReadyPreMission(DataTableBuddy.ID _eBuddyID)
		{
			if( !AcquireDataTableReferences() )
			{
				return false;
			}

			// Once the main campaign is cleared on the initial difficulty, every buddy counts as
			// ready; otherwise the answer depends on the last open main mission.
			if (CalcIsMainCampaignCleared())
			{
				return true;
			}

			return CalcFinalOpenMainMissionIDOnInitialDifficulty().IsBuddyReadyPreMission(_eBuddyID);
		}

		public bool CalcClearedAllFoamSpaceMissionsForBuddy(DataTableBuddy.ID _eBuddyID)
		{
			if (!AcquireDataTableReferences())
			{
				return false;
			}

			// Only the initial-difficulty bit is checked, and a buddy with no matching
			// sub-scenario gets true.
			MissionFlag targetFlag = GetMissionFlagConformDifficulty(InitialDifficulty);

			foreach (DataTableMission.ID eMissionID in m_missionIDArray)
			{
				if (DataTableMission.ID.NONE != eMissionID)
				{
					var missionPack = m_missionTable.Data(eMissionID);
					if (!missionPack.debugMission)
					{
						if (eMissionID.IsSubScenario())
						{
							if ((int)_eBuddyID == missionPack.focalBuddy)
							{
								if (!IsEnabledMissionFlag(eMissionID, targetFlag))
								{
									return false;
								}
							}
						}
					}
				}
			}

			return true;
		}
	}
}
