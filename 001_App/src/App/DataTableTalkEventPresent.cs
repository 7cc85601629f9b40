/*
 * Maps talk-event presentation IDs, Present_000 to Present_005, to one asset address each. Rows
 * are read in order. Column 0 is hashed into the ID key and column 1 is kept as the address, at
 * matching indices of m_keys and m_datas.
 */
namespace App
{
	public class DataTableTalkEventPresent : Rensaren.Tool.DataTable.BaseClass<DataTableTalkEventPresent, DataTableTalkEventPresent.DataPack, DataTableTalkEventPresent.ID, DataTableTalkEventPresent.EnumCompare>
	{
		#region DataPack
		[System.Serializable, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
		public struct DataPack
		{
			public string assetAddress;
			
			public DataPack(string _assetAddress)
			{
				assetAddress = _assetAddress;
			}
		}
		#endregion DataPack

		// Talkイベントの演出
		public enum ID
		{
			NONE = 1225125243,
			Present_000 = 2081873065,
			Present_001 = 185723967,
			Present_002 = -1843872379,
			Present_003 = -450917101,
			Present_004 = 2071664816,
			Present_005 = 209463334,
		}

		// Talkイベントの演出
		public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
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

		/// <summary>
		/// Editor only; a duplicate key throws and the catch passes it on to the caller.
		/// </summary>
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void SetDataFromTableDataPack(System.Collections.Generic.List<System.Collections.Generic.List<string>> rows)
		{
			// Created for each call, so the duplicate check covers a single rows list only.
			System.Collections.Generic.HashSet<uint> set = new System.Collections.Generic.HashSet<uint>();
			m_keys = new ID[rows.Count];
			// Sized to match m_keys, so row i's pack sits at the same index as its key.
			m_datas = new DataPack[rows.Count];
			int index_rows = 0;
			uint crc_none = Rensaren.Core.CRC32.ComputeWithCheck("NONE");

			try
			{
				foreach (System.Collections.Generic.List<string> columns in rows)
				{
					var key = columns[0];
					uint crc = Rensaren.Core.CRC32.ComputeWithCheck(key);
					// Talkイベントの演出
					m_keys[index_rows] = (ID)crc;
					Rensaren.Core.ExceptionCheck.Argument(set.Add(crc), "重複したIDが使用されています[{0}][{1}]", crc, key);

					// Column 1 is stored as given, and any further columns are ignored.
					DataPack dataPack = new DataPack(columns[1]);
					m_datas[index_rows] = dataPack;

					index_rows++;
				}
			}
			catch (System.Exception)
			{
				throw;
			}
		}

	}
}
