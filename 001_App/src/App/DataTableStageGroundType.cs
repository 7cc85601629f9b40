/*
 * Loads a table keyed by the ID enum, which has seven members besides NONE. Each row's single data
 * cell is hashed into the int seSelectorLabel rather than kept as text, and the result goes into
 * BaseClass's parallel arrays.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Cysharp.Threading.Tasks;
using Rensaren.Core;
using Rensaren.Tool.DataTable;


namespace App
{
	public class DataTableStageGroundType : BaseClass<DataTableStageGroundType, DataTableStageGroundType.DataPack, DataTableStageGroundType.ID, DataTableStageGroundType.EnumCompare>
	{
		#region OnDEBUG_IMPLEMENTATION
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void SetDataFromTableDataPack(List<List<string>> rows)
		{
			var keySet = new HashSet<uint>();
			m_keys = new ID[rows.Count];
			m_datas = new DataPack[rows.Count];
			
		
			int key_index = 0;
			// Every row must have at least two cells. Failures are rethrown below, so one bad row
			// aborts the whole load.
			uint keyHash = CRC32.ComputeWithCheck("NONE");
			try
			{
				foreach (var row in rows)
				{
					string keyString = row[0];
					//---ID--- 
					uint key = CRC32.ComputeWithCheck(keyString);
					m_keys[key_index] = (ID)key;
					ExceptionCheck.Argument(keySet.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyString);
					
					//---seSelectorLabel--- 
					DataPack data = new DataPack
					(
						CRC32.ComputeIntWithCheck(row[1])//int seSelectorLabel
					);
					
					m_datas[key_index] = data;
					key_index++;
					
				}
			}
			catch (Exception)
			{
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
				int _seSelectorLabel//---seSelectorLabel--- 
				)
			{	
				seSelectorLabel = _seSelectorLabel;//---seSelectorLabel---  
			}
			
			/// <summary>
			/// Holds CRC32.ComputeIntWithCheck of the cell text. Rows with identical label text get
			/// identical values, and any difference in spelling gives a different value.
			/// </summary>
			public int seSelectorLabel;//---seSelectorLabel--- 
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
				// Returning the raw int keeps the hash consistent with Equals, because equal IDs
				// are equal ints.
				return (int)obj;
			}
		}
		#endregion EnumCompare
		
		#region enum
		public enum ID
		{
			NONE = 1225125243, //---NONE--- Hash値 null:false,type: string
Grass= 1775022327,
Soil = 1263275728,
Wood =-1666206157,
Stone= -656332242,
Water=  988953566,
/// <summary>
/// A leading zero does not mean octal in C#: -096266704 is the decimal value -96266704.
/// </summary>
Lava = -096266704,
Ice =  -217922834,
		}
		#endregion enum
	}
	
}
