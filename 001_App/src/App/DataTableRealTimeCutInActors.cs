/*
 * Maps each cut-in actor key to a data container address string. Unlike the cells of the other
 * tables, the address is stored as written rather than hashed. The key is hashed into the
 * inherited m_keys, and the pack goes into m_datas at the same index.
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
	/// RealTimeCutInActorsデータテーブル
	/// </summary>
	public class DataTableRealTimeCutInActors : BaseClass<DataTableRealTimeCutInActors, DataTableRealTimeCutInActors.DataPack, DataTableRealTimeCutInActors.ID, DataTableRealTimeCutInActors.EnumCompare>
	{
		[System.Serializable]
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct DataPack
		{
			/// <summary>
			/// データコンテナアドレス
			/// </summary>
			public string dataContainerAddress;

			public DataPack(string _dataContainerAddress)
			{
				dataContainerAddress = _dataContainerAddress;
			}
		}
	
		/// <summary>
		/// Max is an ordinary key hashed like the others, not a count of the members above it.
		/// </summary>
		public enum ID
		{
			NONE = 1225125243,// lround(CRC32.ComputeWithCheck(@"NONE"))
			CAMERA = -874239613,// lround(CRC32.ComputeWithCheck(@"CAMERA"))
			PLAYER00 = 2026181471,// lround(CRC32.ComputeWithCheck(@"PLAYER00"))
			BUDDY_A = -198494677,// lround(CRC32.ComputeWithCheck(@"BUDDY_A"))
			BUDDY_B = 1830971281,// lround(CRC32.ComputeWithCheck(@"BUDDY_B"))
			BUDDY_C = 438654727,// lround(CRC32.ComputeWithCheck(@"BUDDY_C"))
			ENEMY_BOSS_0001_A_LV1 = 541227877,// lround(CRC32.ComputeWithCheck(@"ENEMY_BOSS_0001_A_LV1"))
			ENEMY_BOSS_0003_A_LV1 = -1210226100,// lround(CRC32.ComputeWithCheck(@"ENEMY_BOSS_0003_A_LV1"))
			ENEMY_BOSS_0004_A_LV1 = 1920619714,// lround(CRC32.ComputeWithCheck(@"ENEMY_BOSS_0004_A_LV1"))
			Max = -1522834327,// lround(CRC32.ComputeWithCheck(@"Max"))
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
			// The arrays are sized to the row count, so rows map one to one onto slots in the
			// order given.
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
					// row[1] is kept verbatim, so the address keeps its case and spacing, and a
					// null cell gives a pack with a null address.
					DataPack data = new DataPack(row[1]);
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
