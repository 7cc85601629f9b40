/*
 * Rebuilds the special skill cut-in table from rows of text cells in editor builds. Each row gives
 * a CRC32 key in m_keys and a DataPack at the same index in m_datas. Column 1 keeps only its CRC32
 * int and column 2 is copied as text. Any failure is rethrown unchanged.
 */
using Rensaren.Tool.DataTable;

using System.Collections.Generic;
using Rensaren.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace App {
/// <summary>
/// データテーブル SP必殺技カットイン
/// </summary>
public class DataTableSpSkillCutIn : BaseClass<DataTableSpSkillCutIn, DataTableSpSkillCutIn.DataPack, DataTableSpSkillCutIn.ID, DataTableSpSkillCutIn.EnumCompare>
{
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

				// hash.Add returns false when this CRC was already seen, so two rows that hash
				// alike, even with different text, count as duplicates.
				ExceptionCheck.Argument( hash.Add( _ID_crc ), "重複したIDが使用されています[{0}][{1}]", _ID_crc, _ID );

				var data 					= new DataPack();
				// The buddy type text is kept only as its CRC32 int, the same hashing used for row
				// keys.
				data.buddyType 				= CRC32.ComputeIntWithCheck( row[ 1 ] );
				// The address cell is copied as is, with no trimming or check.
				data.dataContainerAddress 	= row[ 2 ];
				m_datas[ i ] = data;
		
                i++;
			}
		}
		catch( Exception )
		{
			// A bare throw keeps the original stack trace.
			throw;
		}
	}

	public enum ID
	{
		NONE = 1225125243,	//CRC32
		SPSKILLCUTIN_A = 1564452151,	//CRC32 spSkillCutIn_Cyanide
		SPSKILLCUTIN_B = -1003031411,	//CRC32 spSkillCutIn_Lilac
		SPSKILLCUTIN_C = -1288584165,	//CRC32 spSkillCutIn_WhiteWolf
	}

	[System.Serializable]
	[System.Runtime.InteropServices.StructLayout (System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
	public struct DataPack
	{
		public int buddyType;	//バディ種別
		public string dataContainerAddress;	//バディアドレス
	
		public DataPack(int _buddyType, string _dataContainerAddress)
		{
			buddyType = _buddyType;
			dataContainerAddress = _dataContainerAddress;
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
