using Rensaren.Tool.DataTable;

using System.Collections.Generic;
using Rensaren.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

namespace App {
/// <summary>
/// データテーブル スタッフロール命令列
/// </summary>
public class DataTableStaffRollCommand : BaseClass<DataTableStaffRollCommand, DataTableStaffRollCommand.DataPack, DataTableStaffRollCommand.ID, DataTableStaffRollCommand.EnumCompare>
{
	/// <summary>
	/// This table stores keys only; no m_datas array is filled, so only the command IDs come from
	/// the sheet.
	/// </summary>
	[System.Diagnostics.Conditional( "UNITY_EDITOR" )]
	public void SetDataFromTableDataPack( List<List<string>> rows )
	{
		HashSet<uint> hash = new HashSet<uint>();
		// One key per row, in sheet order.
		m_keys = new ID[ rows.Count ];
	
		int i = 0;

		uint rid_NONE = CRC32.ComputeWithCheck("NONE");
	
		try
		{
			foreach( List<string> row in rows )
			{
				var _ID			= row[ 0 ];
				var _ID_crc		= CRC32.ComputeWithCheck( _ID );
				m_keys[ i ]		= (ID)_ID_crc;

				// Rejects a second row whose ID string hashes to a CRC already seen.
				ExceptionCheck.Argument( hash.Add( _ID_crc ), "重複したIDが使用されています[{0}][{1}]", _ID_crc, _ID );

                i++;
			}
		}
		catch( Exception )
		{
			throw;
		}
	}

	/// <summary>
	/// Command names as signed-int CRC32 values; a new command needs both a sheet row and a member
	/// here with the matching CRC.
	/// </summary>
	public enum ID
	{
		NONE = 1225125243,	//CRC32
		CREDIT_DURATION = -861339650,	//CRC32 CREDIT_DURATION
		TXT = -1970266673,	//CRC32 TXT
		TXT_WAIT = -485022157,	//CRC32 TXT_WAIT
		TXT_POSX = -842693264,	//CRC32 TXT_POSX
		TXT_SIZE = 1765376444,	//CRC32 TXT_SIZE
		TXT_COL = -1904114857,	//CRC32 TXT_COL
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
	/// <summary>
	/// This table carries keys only: its rows hold no data, so the pack has no fields.
	/// </summary>
	[System.Serializable]
	public struct DataPack
	{
	}
}
}
