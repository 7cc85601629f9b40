/*
 * Rebuilds the buddy table from rows of text cells in editor builds. Each row gives a CRC32 key in
 * m_keys and a DataPack at the same index in m_datas. Column 2 is parsed as an integer and column
 * 4 is copied as text. The other columns keep only the CRC32 int of their text, the same hashing
 * used for row keys. Any failure is rethrown unchanged.
 */
using Rensaren.Tool.DataTable;

using System.Collections.Generic;
using Rensaren.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace App {
/// <summary>
/// データテーブル バディ
/// </summary>
public class DataTableBuddy : BaseClass<DataTableBuddy, DataTableBuddy.DataPack, DataTableBuddy.ID, DataTableBuddy.EnumCompare>
{
	[System.Diagnostics.Conditional( "UNITY_EDITOR" )]
	public void SetDataFromTableDataPack( List<List<string>> rows )
	{
		HashSet<uint> hash = new HashSet<uint>();
		// Both arrays are sized to the row count up front and filled at the same index i, so
		// m_keys[i] is the key of the values in m_datas[i].
		m_keys = new ID[ rows.Count ];
		m_datas = new DataPack[ rows.Count ];
	
		int i = 0;

		uint rid_NONE = CRC32.ComputeWithCheck("NONE");
	
		try
		{
			foreach( List<string> row in rows )
			{
				var _ID			= row[ 0 ];
				var _ID_crc		= CRC32.ComputeWithCheck( _ID );
				// The key is written before the duplicate check and before the other columns are
				// parsed, so a row that throws leaves its key slot set and its data slot at
				// default values.
				m_keys[ i ]		= (ID)_ID_crc;

				ExceptionCheck.Argument( hash.Add( _ID_crc ), "重複したIDが使用されています[{0}][{1}]", _ID_crc, _ID );

				var data 										= new DataPack();
				data.battleCharacterID 							= CRC32.ComputeIntWithCheck( row[ 1 ] );	//バトルキャラクター
				// Convert.ToInt32 accepts only decimal text within int range: "2" gives 2, "" or
				// "two" throws FormatException, and a null cell gives 0.
				data.index 										= System.Convert.ToInt32(row[ 2 ]);	//使用順
				data.submissionHeaderAssetID 					= CRC32.ComputeIntWithCheck( row[ 3 ] );	//一時解放ボタンUI画像
				// The address is copied as is, with no trimming or check, so an empty cell stays
				// an empty string.
				data.assetAddress 								= row[ 4 ];	//アドレス
				data.unlockOnAllFoamSpaceMissionsClearedTrophyID = CRC32.ComputeIntWithCheck( row[ 5 ] );	//解放条件 全泡ミッションクリアトロフィー
				data.unlockOnUnlockAllSkillBoardSkillsTrophyID 	= CRC32.ComputeIntWithCheck( row[ 6 ] );	//解放条件 スキル全開放トロフィー
				data.unlockOnUseBuddyAttackATrophyID 			= CRC32.ComputeIntWithCheck( row[ 7 ] );	//解放条件 バディ攻撃Aトロフィー
				data.unlockOnUseBuddyActionTrophyID 			= CRC32.ComputeIntWithCheck( row[ 8 ] );	//解放条件 バディアクション使用トロフィー
				data.unlockOnUseLoyaltySkillTrophyID 			= CRC32.ComputeIntWithCheck( row[ 9 ] );	//解放条件 絆シナジーデータ解放トロフィー
				m_datas[ i ] = data;
		
                i++;
			}
		}
		catch( Exception )
		{
			// A bare throw keeps the original stack trace of the failing row.
			throw;
		}
	}

	public enum ID
	{
		NONE = 1225125243,	//CRC32
		Iyo = -1543843541,	//CRC32 iyo
		Hagane = -539375092,	//CRC32 hagane
		Komimi = -1521964809,	//CRC32 komimi
	}

	[System.Serializable]
	[System.Runtime.InteropServices.StructLayout (System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
	public struct DataPack
	{
		public int battleCharacterID;	//バトルキャラクター
		public int index;	//使用順
		public int submissionHeaderAssetID;	//一時解放ボタンUI画像
		public string assetAddress;	//アドレス
		public int unlockOnAllFoamSpaceMissionsClearedTrophyID;	//解放条件 全泡ミッションクリアトロフィー
		public int unlockOnUnlockAllSkillBoardSkillsTrophyID;	//解放条件 スキル全開放トロフィー
		public int unlockOnUseBuddyAttackATrophyID;	//解放条件 バディ攻撃Aトロフィー
		public int unlockOnUseBuddyActionTrophyID;	//解放条件 バディアクション使用トロフィー
		public int unlockOnUseLoyaltySkillTrophyID;	//解放条件 絆シナジーデータ解放トロフィー
	
		public DataPack(int _battleCharacterID, int _index, int _submissionHeaderAssetID, string _assetAddress, int _unlockOnAllFoamSpaceMissionsClearedTrophyID, int _unlockOnUnlockAllSkillBoardSkillsTrophyID, int _unlockOnUseBuddyAttackATrophyID, int _unlockOnUseBuddyActionTrophyID, int _unlockOnUseLoyaltySkillTrophyID)
		{
			battleCharacterID = _battleCharacterID;
			index = _index;
			submissionHeaderAssetID = _submissionHeaderAssetID;
			assetAddress = _assetAddress;
			unlockOnAllFoamSpaceMissionsClearedTrophyID = _unlockOnAllFoamSpaceMissionsClearedTrophyID;
			unlockOnUnlockAllSkillBoardSkillsTrophyID = _unlockOnUnlockAllSkillBoardSkillsTrophyID;
			unlockOnUseBuddyAttackATrophyID = _unlockOnUseBuddyAttackATrophyID;
			unlockOnUseBuddyActionTrophyID = _unlockOnUseBuddyActionTrophyID;
			unlockOnUseLoyaltySkillTrophyID = _unlockOnUseLoyaltySkillTrophyID;
		}
	}

	public class EnumCompare : IEqualityComparer< ID >
	{
		public bool Equals( ID x , ID y )
		{
			return x == y;
		}

		public int GetHashCode( ID obj )
		{
			return (int)obj;
		}
	}
}
}
