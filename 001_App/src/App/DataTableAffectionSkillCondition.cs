/*
 * Builds a lookup table of text IDs keyed by condition ID from spreadsheet-style rows of strings.
 * SetDataFromTableDataPack fills the inherited m_keys and m_datas arrays in step, so the key at a
 * position belongs with the pack at the same position. ID names the known keys by their hash
 * values, and EnumCompare lets the base class compare and hash them.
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
	/// 好感度発動条件データテーブル
	/// </summary>
	public class DataTableAffectionSkillCondition : BaseClass<DataTableAffectionSkillCondition, DataTableAffectionSkillCondition.DataPack, DataTableAffectionSkillCondition.ID, DataTableAffectionSkillCondition.EnumCompare>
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
			ReachAffectionLevel = -2067485225,// lround(CRC32.ComputeWithCheck(@"ReachAffectionLevel"))
			ClearMission = 921927536,// lround(CRC32.ComputeWithCheck(@"ClearMission"))
			UnlockAffectionSkill = 372235014,// lround(CRC32.ComputeWithCheck(@"UnlockAffectionSkill"))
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

		/// <summary>
		/// Calls to this method are compiled in only where UNITY_EDITOR is defined. Each row needs
		/// at least two cells: row[0] is the key name and row[1] is the text key, and a shorter row
		/// makes the list indexer throw.
		/// </summary>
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
