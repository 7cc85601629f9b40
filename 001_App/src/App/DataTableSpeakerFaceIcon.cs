/*
 * Turns speaker face icon rows into the base class's key and data arrays, one entry per row.
 * Column 0 is checksummed and cast to the ID enum, and column 1 becomes the pack's only field, an
 * asset address string. Keys and packs are written at the same index, so each key lines up with
 * its address, and a repeated key stops the load. The call runs only in editor builds.
 */
using Rensaren.Tool.DataTable;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using UnityEngine;

using Rensaren.Core;

using ID = App.DataTableSpeakerFaceIcon.ID;

namespace App
{

public class DataTableSpeakerFaceIcon : BaseClass<DataTableSpeakerFaceIcon, DataTableSpeakerFaceIcon.DataPack, ID, DataTableSpeakerFaceIcon.EnumCompare>
{
	[Serializable, StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct DataPack
	{
		/// <summary>
		/// The address is stored exactly as read, with no checksum or check that it is not empty.
		/// </summary>
		public System.String assetAddress;
		public DataPack(System.String _assetAddress)
		{
			assetAddress = _assetAddress;
		}
	};

	/// <summary>
	/// Every value is a checksum, so a row whose column 0 text checksums to a value not listed here
	/// still loads, but its key matches no named member.
	/// </summary>
	public enum ID
	{
		NONE = 1225125243,
		Tsumugi_Neutral = 1650688614,
		Tsumugi_Pained = 54440613,
		Tsumugi_Joyful = 72397181,
		Tsumugi_Angered = 1725872994,
		Tsumugi_Sorrowful = 1486898346,
		Iyo_Neutral = 905417945,
		Iyo_Pained = -6477615,
		Iyo_Joyful = -118281463,
		Iyo_Angered = 826977757,
		Iyo_Sorrowful = -819391464,
		Hagane_Neutral = 512183796,
		Hagane_Pained = 991860587,
		Hagane_Joyful = 1014011059,
		Hagane_Angered = 440038640,
		Hagane_Sorrowful = 269225975,
		Komimi_Neutral = -973658708,
		Komimi_Pained = -255911615,
		Komimi_Joyful = -137291111,
		Komimi_Angered = -1052107608,
		Komimi_Sorrowful = 554166961,
		Nobunaga_Neutral = 1819334417,
		Nobunaga_Pained = -874252371,
		Nobunaga_Joyful = -863112075,
		Nobunaga_Angered = 1758326293,
		Nobunaga_Sorrowful = 601817331,
		Takeda_Neutral = -1378017421,
		Takeda_Pained = 120995475,
		Takeda_Joyful = 5782859,
		Takeda_Angered = -1453316489,
		Takeda_Sorrowful = -508853511,
		Uesugi_Neutral = 73847361,
		Uesugi_Pained = 5595007,
		Uesugi_Joyful = 121330855,
		Uesugi_Angered = 14412613,
		Uesugi_Sorrowful = -384908994,
		DemonLord_Neutral = 1263584819,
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
		// Sized to the row count before the loop; a table with no rows leaves both arrays empty.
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
				// The key goes in before the duplicate test, so a duplicate row's key is stored
				// even though loading then stops.
				m_keys[index] = (ID) idCrc32;

				// Duplicate IDs throw; the exception is passed on to the caller.
				ExceptionCheck.Argument(ids.Add(idCrc32), "重複したIDが使用されています[{0}][{1}]", idCrc32, id);

				// Only column 1 is read; extra cells are ignored, and a row with fewer than two
				// cells throws on the index.
				var dataPack = new DataPack(
					row[1]);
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
