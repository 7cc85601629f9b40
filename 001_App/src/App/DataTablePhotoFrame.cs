/*
 * Loads photo frame rows, each a list of cell strings, into two parallel arrays held by the base
 * class: m_keys gets each row's ID and m_datas the matching DataPack. The ID cell in column 0 is
 * turned into a checksum and cast to the ID enum, so a row lines up with an enum member only when
 * its checksum equals that member's value. The other cells fill the pack, and the name and unlock
 * cells are stored only as integer checksums, not as text.
 */
using Rensaren.Tool.DataTable;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using UnityEngine;

using Rensaren.Core;

using ID = App.DataTablePhotoFrame.ID;

namespace App
{

public class DataTablePhotoFrame : BaseClass<DataTablePhotoFrame, DataTablePhotoFrame.DataPack, ID, DataTablePhotoFrame.EnumCompare>
{
	/// <summary>
	/// Sequential layout with 4-byte packing keeps the fields in their declared order.
	/// </summary>
	[Serializable, StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct DataPack
	{
		public System.Int32 index;
		public System.String spriteAssetAddress;
		public System.Int32 nameTextID;
		public System.Int32 unlockDLCEntitlementID;
		public DataPack(System.Int32 _index, System.String _spriteAssetAddress, System.Int32 _nameTextID, System.Int32 _unlockDLCEntitlementID)
		{
			index = _index;
			spriteAssetAddress = _spriteAssetAddress;
			nameTextID = _nameTextID;
			unlockDLCEntitlementID = _unlockDLCEntitlementID;
		}
	};

	/// <summary>
	/// Values are 32-bit checksums rather than ordinals, so members are neither consecutive nor
	/// sorted.
	/// </summary>
	public enum ID
	{
		NONE = 1225125243,
		PhotoFrame_001 = 612939193,
		PhotoFrame_002 = -1115560957,
		PhotoFrame_003 = -897133419,
		PhotoFrame_004 = 1424113974,
		PhotoFrame_005 = 602239392,
		PhotoFrame_006 = -1158930406,
		PhotoFrame_007 = -840232820,
		PhotoFrame_008 = 1565789469,
		PhotoFrame_009 = 710098315,
		PhotoFrame_010 = 1251259502,
		PhotoFrame_011 = 1033078008,
		PhotoFrame_012 = -1533356734,
		PhotoFrame_013 = -744626732,
		PhotoFrame_014 = 1308192887,
		PhotoFrame_015 = 989741281,
		PhotoFrame_016 = -1544089253,
		PhotoFrame_017 = -722460211,
		PhotoFrame_018 = 1146043484,
		PhotoFrame_019 = 860359882,
		PhotoFrame_020 = 1639573421,
		PhotoFrame_021 = 381605691,
		PhotoFrame_022 = -1883797887,
		PhotoFrame_023 = -122636777,
		PhotoFrame_024 = 1725178804,
		PhotoFrame_025 = 299045666,
		PhotoFrame_026 = -1998962024,
		PhotoFrame_027 = -2264562,
		PhotoFrame_028 = 1868722079,
		PhotoFrame_029 = 409296649,
		PhotoFrame_030 = 2023937772,
		PhotoFrame_031 = 262530682,
		PhotoFrame_032 = -1767065664,
		PhotoFrame_033 = -508852394,
		PhotoFrame_034 = 2144277237,
		PhotoFrame_035 = 147333731,
		PhotoFrame_036 = -1849592871,
		PhotoFrame_037 = -423214257,
		PhotoFrame_038 = 1987665630,
		PhotoFrame_039 = 25062984,
		PhotoFrame_040 = 937639979,
		PhotoFrame_041 = 1088712893,
		PhotoFrame_042 = -638770937,
	}

	public class EnumCompare : IEqualityComparer<ID>
	{
		public bool Equals(ID x, ID y) => x == y;
		/// <summary>
		/// The hash is the enum's integer value, so equal IDs always hash alike.
		/// </summary>
		public int GetHashCode(ID obj) => (int) obj;
	}

	/// <summary>
	/// Calls are compiled only where UNITY_EDITOR is defined; elsewhere the call is dropped and the
	/// arrays are not touched by it.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public void SetDataFromTableDataPack(List<List<string>> rows)
	{
		var ids = new HashSet<uint>();
		// Both arrays are sized to the row count up front and filled at the same index, so
		// m_keys[i] and m_datas[i] describe the same row; an empty table gives two empty arrays.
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
				// The key is written before the duplicate check, so a rejected duplicate leaves
				// its key at that index with no pack beside it.
				m_keys[index] = (ID) idCrc32;

				// Throws on a repeated ID checksum; loading stops at that row and the catch below
				// passes it on to the caller.
				ExceptionCheck.Argument(ids.Add(idCrc32), "重複したIDが使用されています[{0}][{1}]", idCrc32, id);

				// Column 1 must parse as an Int32 or Convert throws; columns 3 and 4 are kept only
				// as checksums, so their text cannot be read back from the pack.
				var dataPack = new DataPack(
					Convert.ToInt32(row[1]), 
					row[2], 
					CRC32.ComputeIntWithCheck(row[3]), 
					CRC32.ComputeIntWithCheck(row[4]));
				m_datas[index] = dataPack;

				index++;
			}
		}
		catch (Exception)
		{
			throw;
		}
	}
}

} // namespace App
