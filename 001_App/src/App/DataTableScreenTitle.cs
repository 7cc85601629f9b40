/*
 * Fills the base class's parallel key and data arrays from screen title rows, one entry per row.
 * Column 0 is checksummed and cast to the ID enum as the key. Columns 2 and 3 are kept as asset
 * address strings, column 4 is stored as a checksum, and any error is logged before it reaches the
 * caller.
 */
using Rensaren.Tool.DataTable;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using UnityEngine;

using Rensaren.Core;

using ID = App.DataTableScreenTitle.ID;

namespace App
{

public class DataTableScreenTitle : BaseClass<DataTableScreenTitle, DataTableScreenTitle.DataPack, ID, DataTableScreenTitle.EnumCompare>
{
	[Serializable, StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct DataPack
	{
		public System.Int32 index;
		public System.String beltAssetAddress;
		public System.String iconAssetAddress;
		public System.Int32 textLocalizedAssetID;
		public DataPack(System.Int32 _index, System.String _beltAssetAddress, System.String _iconAssetAddress, System.Int32 _textLocalizedAssetID)
		{
			index = _index;
			beltAssetAddress = _beltAssetAddress;
			iconAssetAddress = _iconAssetAddress;
			textLocalizedAssetID = _textLocalizedAssetID;
		}
	};

	/// <summary>
	/// Each value is a checksum, and a row matches a member only when its column 0 checksum equals
	/// that value.
	/// </summary>
	public enum ID
	{
		NONE = 1225125243,
		Mission = 1608174496,
		Equipment = 1372149536,
		Album = -128368313,
		Options = 529056539,
		SaveData = 862386621,
		Tutorial = 1058905535,
		BattleResult = -1611357453,
		Pause = 375111145,
		CharacterViewer = -120677373,
	}

	public class EnumCompare : IEqualityComparer<ID>
	{
		public bool Equals(ID x, ID y) => x == y;
		public int GetHashCode(ID obj) => (int) obj;
	}

	[Conditional("UNITY_EDITOR")]
	public void SetDataFromTableDataPack(List<List<string>> rows)
	{
		var ids = new HashSet<uint>();
		// The two arrays share one index, so a key and its pack always sit at the same position.
		m_keys = new ID[rows.Count];
		m_datas = new DataPack[rows.Count];

		var index = 0;
		var noneCrc32 = CRC32.ComputeWithCheck("NONE");
		try
		{
			foreach (List<string> row in rows)
			{
				var  id       = row[0];

				var idCrc32   = CRC32.ComputeWithCheck(id);
				m_keys[index] = (ID) idCrc32;

				// A duplicate ID throws here, and the catch logs the error and rethrows it to the
				// caller.
				ExceptionCheck.Argument(ids.Add(idCrc32), "重複したIDが使用されています[{0}][{1}]", idCrc32, id);

				// Both asset addresses stay raw strings; only column 4 is reduced to a checksum,
				// and column 1 must parse as an Int32.
				var dataPack = new DataPack(
					Convert.ToInt32(row[1]), 
					row[2], 
					row[3], 
					CRC32.ComputeIntWithCheck(row[4]));
				m_datas[index] = dataPack;

				index++;
			}
		}
		catch (Exception e)
		{
			// The error reaches the Unity console before it is rethrown, even if the caller later
			// swallows it.
			UnityEngine.Debug.LogException(e);
			throw;
		}
	}
}

} // namespace App
