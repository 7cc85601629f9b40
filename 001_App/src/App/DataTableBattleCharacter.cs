/*
 * Rebuilds the battle character table from rows of text cells in editor builds. Each row becomes a
 * CRC32 key in m_keys and a DataPack at the same index in m_datas. Columns 1, 3 and 4 keep only
 * the CRC32 int of their text, and column 2 is parsed as a decimal integer. EnumCompare lets the
 * inherited lookups hash ID values directly by their int value.
 */
using Rensaren.Tool.DataTable;

using System.Collections.Generic;
using Rensaren.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace App {
/// <summary>
/// データテーブル バトルキャラクター
/// </summary>
public class DataTableBattleCharacter : BaseClass<DataTableBattleCharacter, DataTableBattleCharacter.DataPack, DataTableBattleCharacter.ID, DataTableBattleCharacter.EnumCompare>
{
	/// <summary>
	/// With this attribute, calls compile away unless UNITY_EDITOR is defined where they are made,
	/// so outside the editor this method never rebuilds the arrays.
	/// </summary>
	[System.Diagnostics.Conditional( "UNITY_EDITOR" )]
	public void SetDataFromTableDataPack( List<List<string>> rows )
	{
		HashSet<uint> hash = new HashSet<uint>();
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
				m_keys[ i ]		= (ID)_ID_crc;

				// Duplicates are detected on the hash, not the text, so two different id strings
				// with the same CRC32 also count as duplicates; hash.Add returns false for the
				// second one.
				ExceptionCheck.Argument( hash.Add( _ID_crc ), "重複したIDが使用されています[{0}][{1}]", _ID_crc, _ID );

				var data 										= new DataPack();
				data.menuCharacterID 							= CRC32.ComputeIntWithCheck( row[ 1 ] );	//キャラクタースペック
				data.index 										= System.Convert.ToInt32(row[ 2 ]);	//使用順
				data.roleTextID 								= CRC32.ComputeIntWithCheck( row[ 3 ] );	//役割テキストID
				data.unlockOnAllWeaponsMaxLevelTrophyID 		= CRC32.ComputeIntWithCheck( row[ 4 ] );	//解放条件 全武器レベル5トロフィー
				m_datas[ i ] = data;
		
                i++;
			}
		}
		catch( Exception )
		{
			// A bare throw passes any parse or duplicate failure on with its original stack trace.
			throw;
		}
	}

	public enum ID
	{
		NONE = 1225125243,	//CRC32
		Tsumugi = 1943446515,	//CRC32 tsumugi
		Iyo = -1543843541,	//CRC32 iyo
		Hagane = -539375092,	//CRC32 hagane
		Komimi = -1521964809,	//CRC32 komimi
	}

	[System.Serializable]
	[System.Runtime.InteropServices.StructLayout (System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
	public struct DataPack
	{
		public int menuCharacterID;	//キャラクタースペック
		public int index;	//使用順
		public int roleTextID;	//役割テキストID
		public int unlockOnAllWeaponsMaxLevelTrophyID;	//解放条件 全武器レベル5トロフィー
	
		public DataPack(int _menuCharacterID, int _index, int _roleTextID, int _unlockOnAllWeaponsMaxLevelTrophyID)
		{
			menuCharacterID = _menuCharacterID;
			index = _index;
			roleTextID = _roleTextID;
			unlockOnAllWeaponsMaxLevelTrophyID = _unlockOnAllWeaponsMaxLevelTrophyID;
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
