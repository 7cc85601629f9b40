/*
 * Rebuilds the staff roll table from rows of text cells in editor builds. Each row gives a CRC32
 * key in m_keys and a DataPack at the same index in m_datas. Column 1 is parsed as an integer,
 * column 2 is copied as text and column 3 is parsed as a boolean. A failing row is logged by index
 * and then rethrown.
 */
using Rensaren.Tool.DataTable;

using System.Collections.Generic;
using Rensaren.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace App {
/// <summary>
/// データテーブル スタッフロール
/// </summary>
public class DataTableStaffRoll : BaseClass<DataTableStaffRoll, DataTableStaffRoll.DataPack, DataTableStaffRoll.ID, DataTableStaffRoll.EnumCompare>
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
				data.scriptableObjectAddress 					= row[ 2 ];	//アドレス
				// Convert.ToBoolean takes "true" or "false" in any letter case. Other text throws
				// FormatException, and a null cell gives false.
				data.isDebug 									= System.Convert.ToBoolean(row[ 3 ]);	//デバッグ(true のときシステム債務まで再生)
				m_datas[ i ] = data;
		
                i++;
			}
		}
		catch( Exception e )
		{
			// i names the failing row, since it advances only after both arrays are written; only
			// the message is logged here.
			Debug.LogErrorFormat( "DataTableStaffRoll row {0}: {1}", i, e.Message );
			// A bare throw passes on the full exception with its original stack trace, so the
			// caller still gets the detail that the log leaves out.
			throw;
		}
	}

	public enum ID
	{
		NONE = 1225125243,	//CRC32
		JPN = -1449926457,	//CRC32 JPN
		ENG = 257040513,	//CRC32 ENG
		ENG_Asia = 1138759547,	//CRC32 ENG_Asia
		UnitTest = -640875584,	//CRC32 UnitTest
		LayoutTest = -331253669,	//CRC32 LayoutTest
	}

	[System.Serializable]
	[System.Runtime.InteropServices.StructLayout (System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
	public struct DataPack
	{
		public int index;	//使用順
		public string scriptableObjectAddress;	//アドレス
		public bool isDebug;	//デバッグ(true のときシステム債務まで再生)
	
		public DataPack(int _index, string _scriptableObjectAddress, bool _isDebug)
		{
			index = _index;
			scriptableObjectAddress = _scriptableObjectAddress;
			isDebug = _isDebug;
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
