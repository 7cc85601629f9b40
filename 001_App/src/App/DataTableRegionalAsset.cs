/*
 * Builds a keyed table of regional asset address strings from rows of text, through an editor-only
 * loader. Each row's first cell is hashed into an ID, and the next five cells become a DataPack of
 * address strings. IDs and packs go into two parallel arrays held by the generic BaseClass, so
 * index i of one belongs with index i of the other. EnumCompare lets ID act as a collection key by
 * its raw value. The ID enum names only NONE, so any other row key loads as an unnamed ID value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Cysharp.Threading.Tasks;
using Rensaren.Core;
using Rensaren.Tool.DataTable;


namespace App
{
	public class DataTableRegionalAsset : BaseClass<DataTableRegionalAsset, DataTableRegionalAsset.DataPack, DataTableRegionalAsset.ID, DataTableRegionalAsset.EnumCompare>
	{
		#region OnDEBUG_IMPLEMENTATION
		/// <summary>
		/// Calls to this method are kept only where the UNITY_EDITOR symbol is defined. Elsewhere
		/// the call, and the evaluation of its arguments, is dropped.
		/// </summary>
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
					// The key is stored before the duplicate test. HashSet.Add returns false when
					// the same hash was already added, so two rows with the same key text, or two
					// texts with equal hashes, reach ExceptionCheck.Argument with a false
					// condition and the duplicate-ID message.
					ExceptionCheck.Argument(keySet.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyString);
					
					//---assetAddressJapan--- 
					//---assetAddressInternational--- 
					//---assetAddressNorthAmerica--- 
					//---assetAddressEurope--- 
					//---assetAddressAsia--- 
					DataPack data = new DataPack
					(
						row[1],//string assetAddressJapan
						row[2],//string assetAddressInternational
						row[3],//string assetAddressNorthAmerica
						row[4],//string assetAddressEurope
						row[5]//string assetAddressAsia
					);
					
					m_datas[key_index] = data;
					key_index++;
					
				}
			}
			catch (Exception)
			{
				// A bare throw passes the original exception on to the caller with its stack trace
				// unchanged.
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
				string _assetAddressJapan,//---assetAddressJapan--- 
				string _assetAddressInternational,//---assetAddressInternational--- 
				string _assetAddressNorthAmerica,//---assetAddressNorthAmerica--- 
				string _assetAddressEurope,//---assetAddressEurope--- 
				string _assetAddressAsia//---assetAddressAsia--- 
				)
			{	
				assetAddressJapan = _assetAddressJapan;//---assetAddressJapan---  
				assetAddressInternational = _assetAddressInternational;//---assetAddressInternational---  
				assetAddressNorthAmerica = _assetAddressNorthAmerica;//---assetAddressNorthAmerica---  
				assetAddressEurope = _assetAddressEurope;//---assetAddressEurope---  
				assetAddressAsia = _assetAddressAsia;//---assetAddressAsia---  
			}
			
			public string assetAddressJapan;//---assetAddressJapan--- 
			public string assetAddressInternational;//---assetAddressInternational--- 
			public string assetAddressNorthAmerica;//---assetAddressNorthAmerica--- 
			public string assetAddressEurope;//---assetAddressEurope--- 
			public string assetAddressAsia;//---assetAddressAsia--- 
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
			NONE = 1225125243,
		}
		#endregion enum
	}
	
}
