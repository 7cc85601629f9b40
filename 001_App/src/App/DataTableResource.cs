/*
 * Loads a table that maps hashed IDs to one prefab address string each, using the same row layout
 * as the other data tables here: cell 0 is the key and cell 1 is the address. A row is found under
 * a named enum member only when its key cell hashes to that member's value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Cysharp.Threading.Tasks;
using Rensaren.Core;
using Rensaren.Tool.DataTable;


namespace App
{
	public class DataTableResource : BaseClass<DataTableResource, DataTableResource.DataPack, DataTableResource.ID, DataTableResource.EnumCompare>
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
					// Each row needs at least two cells. A shorter row throws from the List
					// indexer, and the rethrow below turns that into a failed load for the caller.
					string keyString = row[0];
					//---ID--- 
					uint key = CRC32.ComputeWithCheck(keyString);
					m_keys[key_index] = (ID)key;
					ExceptionCheck.Argument(keySet.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyString);
					
					//---prefabAddress--- 
					DataPack data = new DataPack
					(
						row[1]//string prefabAddress
					);
					
					// The pack is written at the same index as its key, so m_keys[i] and
					// m_datas[i] describe one row.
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
				string _prefabAddress//---prefabAddress--- 
				)
			{	
				prefabAddress = _prefabAddress;//---prefabAddress---  
			}
			
			public string prefabAddress;//---prefabAddress--- 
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
				// The enum's int value is used directly as the hash code, so IDs that are equal by
				// value always hash alike.
				return (int)obj;
			}
		}
		#endregion EnumCompare
		
		#region enum
		public enum ID
		{
			/// <summary>
			/// Each value here stands for a key's hash. Changing a value without changing the
			/// matching table key text means that row is no longer found under this name.
			/// </summary>
			NONE = 1225125243, //---NONE--- Hash値 null:false,type: string
UI_CACHE_TEST_A=   -700591222,
UI_CACHE_TEST_B= 1328841264,
UI_CACHE_TEST_C=  942912166,
UI_BATTLEUICANVAS= 1374153927,
UI_SKILLBOARDSKILLLIST=-1715356027,
		}
		#endregion enum
	}
	
}
