/*
 * Loads the sub-rank table into BaseClass's parallel arrays. Each hashed key maps to an index
 * parsed as a decimal integer and a localizedIconID hashed from its cell text. The enum has three
 * members besides NONE.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Cysharp.Threading.Tasks;
using Rensaren.Core;
using Rensaren.Tool.DataTable;


namespace App
{
	public class DataTableSubRank : BaseClass<DataTableSubRank, DataTableSubRank.DataPack, DataTableSubRank.ID, DataTableSubRank.EnumCompare>
	{
		#region OnDEBUG_IMPLEMENTATION
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void SetDataFromTableDataPack(List<List<string>> rows)
		{
			var keySet = new HashSet<uint>();
			m_keys = new ID[rows.Count];
			m_datas = new DataPack[rows.Count];
			
		
			int key_index = 0;
			uint keyHash = CRC32.ComputeWithCheck("NONE");
			try
			{
				foreach (var row in rows)
				{
					string keyString = row[0];
					//---ID--- 
					uint key = CRC32.ComputeWithCheck(keyString);
					m_keys[key_index] = (ID)key;
					// The duplicate test runs on the uint hash, so two different key texts with
					// equal hashes are rejected just like a repeated key.
					ExceptionCheck.Argument(keySet.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyString);
					
					//---index--- 
					//---localizedIconID--- 
					DataPack data = new DataPack
					(
						Convert.ToInt32(row[1]),//int index
						CRC32.ComputeIntWithCheck(row[2])//int localizedIconID
					);
					
					m_datas[key_index] = data;
					key_index++;
					
				}
			}
			catch (Exception)
			{
				// The exception is rethrown as is, so a bad row aborts the whole load for the
				// caller.
				throw;
				
			}
			
		}
		#endregion OnDEBUG_IMPLEMENTATION
		#region Structure
		
		[System.Serializable]
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct DataPack
		{
			public DataPack(
				int _index,//---index--- 
				int _localizedIconID//---localizedIconID--- 
				)
			{	
				index = _index;//---index---  
				localizedIconID = _localizedIconID;//---localizedIconID---  
			}
			
			/// <summary>
			/// Parsed with Convert.ToInt32: "2" gives 2, while non-numeric text throws
			/// FormatException, which the catch rethrows.
			/// </summary>
			public int index;//---index--- 
			/// <summary>
			/// Holds a CRC32-derived int of the icon cell's text, not a number written in the
			/// table.
			/// </summary>
			public int localizedIconID;//---localizedIconID--- 
		}
		#endregion Structure
		
		#region EnumCompare
		public class EnumCompare : IEqualityComparer<ID>
		{
			/// <summary>比較</summary>
			public bool Equals(ID x, ID y)
			{
				return (x == y);
			}
			/// <summary>HashCode取得</summary>
			public int GetHashCode(ID obj)
			{
				return (int)obj;
			}
		}
		#endregion EnumCompare
		
		#region enum
		public enum ID
		{
			NONE = 1225125243, //---NONE--- Hash値 null:false,type: string
/// <summary>
/// Leading zeros here are plain decimal: -0654781670 equals -654781670, and 0479420576 equals
/// 479420576.
/// </summary>
Primary   =-0654781670,
Secondary =-1717373258,
Tertiary  = 0479420576,
		}
		#endregion enum
	}
	
}
