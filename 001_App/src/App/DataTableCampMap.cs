/*
 * Rebuilds the camp map table from rows of text cells in editor builds. Each row gives a CRC32 key
 * in m_keys and a DataPack at the same index in m_datas. The four value columns are read as an
 * integer, raw text, a CRC32 int and a boolean.
 */
using Rensaren.Tool.DataTable;

using System.Collections.Generic;
using Rensaren.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace App {
/// <summary>
/// データテーブル キャンプマップ
/// </summary>
public class DataTableCampMap : BaseClass<DataTableCampMap, DataTableCampMap.DataPack, DataTableCampMap.ID, DataTableCampMap.EnumCompare>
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

				ExceptionCheck.Argument( hash.Add( _ID_crc ), "重複したIDが使用されています[{0}][{1}]", _ID_crc, _ID );

				var data 										= new DataPack();
				data.index 										= System.Convert.ToInt32(row[ 1 ]);	//使用順
				data.assetAddress 								= row[ 2 ];	//アドレス
				data.nameTextID 								= CRC32.ComputeIntWithCheck( row[ 3 ] );	//マップ名テキストID
				// Convert.ToBoolean takes "true" or "false" in any letter case, with surrounding
				// whitespace allowed. "1" or "yes" throws FormatException, and a null cell gives
				// false.
				data.isAlwaysSelectable 						= System.Convert.ToBoolean(row[ 4 ]);	//常時選択可能
				m_datas[ i ] = data;
		
                i++;
			}
		}
		catch( Exception )
		{
			throw;
		}
	}

	public enum ID
	{
		NONE = 1225125243,	//CRC32
		CampMap0010 = 806769801,	//CRC32 CampMap_0010
		CampMap0100 = 684658687,	//CRC32 CampMap_0100
		CampMap0200 = 713666982,	//CRC32 CampMap_0200
		CampMap0300 = 726391697,	//CRC32 CampMap_0300
		CampMap0101 = 1606958953,	//CRC32 CampMap_0101
		CampMap0201 = 1569620272,	//CRC32 CampMap_0201
		CampMap0011 = 1192322079,	//CRC32 CampMap_0011
		CampMap0301 = 1548544775,	//CRC32 CampMap_0301
		CampMap0302 = -985285955,	//CRC32 CampMap_0302
		CampMap1000 = -1850670419,	//CRC32 CampMap_1000
		CampMap3000 = 1001966118,	//CRC32 CampMap_3000
	}

	/// <summary>
	/// Sequential layout with Pack 4 keeps the fields in their declared order with at most
	/// four-byte alignment, so reordering or inserting fields changes the layout.
	/// </summary>
	[System.Serializable]
	[System.Runtime.InteropServices.StructLayout (System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
	public struct DataPack
	{
		public int index;	//使用順
		public string assetAddress;	//アドレス
		public int nameTextID;	//マップ名テキストID
		public bool isAlwaysSelectable;	//常時選択可能
	
		public DataPack(int _index, string _assetAddress, int _nameTextID, bool _isAlwaysSelectable)
		{
			index = _index;
			assetAddress = _assetAddress;
			nameTextID = _nameTextID;
			isAlwaysSelectable = _isAlwaysSelectable;
		}
	}

	public class EnumCompare : IEqualityComparer< ID >
	{
		public bool Equals( ID x , ID y )
		{
			return x == y;
		}

		/// <summary>
		/// The hash is the ID's own int value. Since keys are CRC32 values they are already spread
		/// out, and Equals agrees with this hash because both use the raw value.
		/// </summary>
		public int GetHashCode( ID obj )
		{
			return (int)obj;
		}
	}
}
}
