/*
 * Keeps the list of input device keys with no data per row. SetDataFromTableDataPack hashes each
 * row's first cell into the inherited m_keys array and checks it for duplicates. ID names the keys
 * by those hash values.
 */
using Rensaren.Core;
using Rensaren.Tool.DataTable;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace App
{
	/// <summary>
	/// InputDeviceTypeデータテーブル
	/// </summary>
	public partial class DataTableInputDeviceType : BaseClass<DataTableInputDeviceType, DataTableInputDeviceType.DataPack, DataTableInputDeviceType.ID, DataTableInputDeviceType.EnumCompare>
	{
		public enum ID
		{
			NONE = 1225125243,// lround(CRC32.ComputeWithCheck(@"NONE"))
			GamePad = -390648404,// lround(CRC32.ComputeWithCheck(@"GamePad"))
			Keyboard = 2047009475,// lround(CRC32.ComputeWithCheck(@"Keyboard"))
			Mouse = 1861523945,// lround(CRC32.ComputeWithCheck(@"Mouse"))
		}

		public class EnumCompare : IEqualityComparer<ID>
		{
		    public bool Equals(ID x, ID y)
		    {
		        return x == y;
		    }

		    public int GetHashCode(ID obj)
		    {
		        return (int)obj;
		    }
		}

		[Conditional("UNITY_EDITOR")]
		public void SetDataFromTableDataPack(List<List<string>> rows)
		{
			HashSet<uint> usedKeyHash = new HashSet<uint>();
			m_keys = new ID[rows.Count];
			// idx tracks the slot for the current row. Since m_keys is sized to rows.Count, an
			// empty row list leaves a zero-length array.
			int idx = 0;
			uint hash = CRC32.ComputeWithCheck("NONE");
			try
			{
				foreach (var row in rows)
				{
					// Only the first cell is read; any other cells in a row are ignored.
					string keyStr = row[0];
					uint key = CRC32.ComputeWithCheck(keyStr);
					m_keys[idx] = (ID)key;
					ExceptionCheck.Argument(usedKeyHash.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyStr);
					++idx;
				}
			}
			catch (Exception)
			{
				throw;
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
