/*
 * Loads real-time cut-in definitions, pairing each key with a fixed list of seven actor slots.
 * Each row's name is hashed into the inherited m_keys. Its seven following cells are hashed into a
 * new int array stored in m_datas at the same index.
 */
using Rensaren.Core;
using Rensaren.Tool.DataTable;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace App
{
	/// <summary>
	/// RealTimeCutInデータテーブル
	/// </summary>
	public class DataTableRealTimeCutIn : BaseClass<DataTableRealTimeCutIn, DataTableRealTimeCutIn.DataPack, DataTableRealTimeCutIn.ID, DataTableRealTimeCutIn.EnumCompare>
	{
		/// <summary>
		/// actors is an array reference, so copying a DataPack shares the same array rather than
		/// duplicating it.
		/// </summary>
		[System.Serializable]
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct DataPack
		{
			/// <summary>
			/// 登場俳優
			/// </summary>
			public int[] actors;

			public DataPack(int[] _actors)
			{
				actors = _actors;
			}
		}
	
		public enum ID
		{
			NONE = 1225125243,// lround(CRC32.ComputeWithCheck(@"NONE"))
			MISSIONSTART_MISSION01 = -65419049,// lround(CRC32.ComputeWithCheck(@"MISSIONSTART_MISSION01"))
			MISSIONSTART_MISSION02 = 1695586669,// lround(CRC32.ComputeWithCheck(@"MISSIONSTART_MISSION02"))
			MISSIONSTART_MISSION03 = 303540731,// lround(CRC32.ComputeWithCheck(@"MISSIONSTART_MISSION03"))
			MISSIONSTART_MISSION04 = -1938604968,// lround(CRC32.ComputeWithCheck(@"MISSIONSTART_MISSION04"))
			MISSIONSTART_MISSION05 = -76280626,// lround(CRC32.ComputeWithCheck(@"MISSIONSTART_MISSION05"))
			RESULT_CUTIN_PATTERN01 = 1561375532,// lround(CRC32.ComputeWithCheck(@"RESULT_CUTIN_PATTERN01"))
			BATTLE_CUTIN01 = -1940155533,// lround(CRC32.ComputeWithCheck(@"BATTLE_CUTIN01"))
			BATTLE_CUTIN02 = 357745353,// lround(CRC32.ComputeWithCheck(@"BATTLE_CUTIN02"))
			BATTLE_CUTIN03 = 1649799775,// lround(CRC32.ComputeWithCheck(@"BATTLE_CUTIN03"))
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
			m_datas = new DataPack[rows.Count];
			int idx = 0;
			uint hash = CRC32.ComputeWithCheck("NONE");
			try
			{
				foreach (var row in rows)
				{
					string keyStr = row[0];
					uint key = CRC32.ComputeWithCheck(keyStr);
					m_keys[idx] = (ID)key;
					ExceptionCheck.Argument(usedKeyHash.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyStr);
					// A fresh seven-element array is built for each row, so packs from this loader
					// never share arrays. Cells 1 to 7 must all exist, and any cells past row[7]
					// are ignored.
					DataPack data = new DataPack(new int[]{CRC32.ComputeIntWithCheck(row[1]), CRC32.ComputeIntWithCheck(row[2]), CRC32.ComputeIntWithCheck(row[3]), CRC32.ComputeIntWithCheck(row[4]), CRC32.ComputeIntWithCheck(row[5]), CRC32.ComputeIntWithCheck(row[6]), CRC32.ComputeIntWithCheck(row[7])});
					// Stored at idx so the pack lines up with the key written above it.
					m_datas[idx] = data;
					++idx;
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
