/*
 * Loads the effect table, where each row maps an effect key to a text ID. The key cell and the
 * text cell are both turned into numbers with the CRC32 helper. The results land in the inherited
 * m_keys and m_datas arrays at the same index.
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
	/// 好感度発動効果データテーブル
	/// </summary>
	public class DataTableAffectionSkillResult : BaseClass<DataTableAffectionSkillResult, DataTableAffectionSkillResult.DataPack, DataTableAffectionSkillResult.ID, DataTableAffectionSkillResult.EnumCompare>
	{
		[System.Serializable]
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct DataPack
		{
			/// <summary>
			/// テキストID
			/// </summary>
			public int textID;

			public DataPack(int _textID)
			{
				textID = _textID;
			}
		}
	
		public enum ID
		{
			NONE = 1225125243,// lround(CRC32.ComputeWithCheck(@"NONE"))
			GeneralUnlock = 413123070,// lround(CRC32.ComputeWithCheck(@"GeneralUnlock"))
			Strengthen = 585664978,// lround(CRC32.ComputeWithCheck(@"Strengthen"))
			MissionUnlock = -996651635,// lround(CRC32.ComputeWithCheck(@"MissionUnlock"))
			NinjaTechniqueUnlock = 115103784,// lround(CRC32.ComputeWithCheck(@"NinjaTechniqueUnlock"))
			GaugeGrowth = -1194599465,// lround(CRC32.ComputeWithCheck(@"GaugeGrowth"))
		}

		/// <summary>
		/// The ID values are already hash numbers, so GetHashCode returns the value itself. Equals
		/// and GetHashCode stay consistent because both use that one number.
		/// </summary>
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
					// usedKeyHash.Add returns false for a key already seen, so two rows with the
					// same name, or two names with the same hash, are flagged with both the hash
					// and the name.
					ExceptionCheck.Argument(usedKeyHash.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyStr);
					DataPack data = new DataPack(CRC32.ComputeIntWithCheck(row[1]));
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
