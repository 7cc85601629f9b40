/*
 * Loads the stage table. Each text row becomes a hashed ID plus a DataPack that holds two scene
 * address strings and a section scene group id. The group id is not parsed as a number; it is
 * hashed from its cell text with the same CRC32 call that DataTableStageSection uses for its own
 * sectionSceneGroupId. A stage and its sections therefore carry equal ints when their cells hold
 * the same text. Results fill BaseClass's parallel key and data arrays in row order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Cysharp.Threading.Tasks;
using Rensaren.Core;
using Rensaren.Tool.DataTable;


namespace App
{
	public class DataTableStage : BaseClass<DataTableStage, DataTableStage.DataPack, DataTableStage.ID, DataTableStage.EnumCompare>
	{
		#region OnDEBUG_IMPLEMENTATION
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void SetDataFromTableDataPack(List<List<string>> rows)
		{
			var keySet = new HashSet<uint>();
			// One slot per row. A row that throws stops filling, and the exception is passed
			// on to the caller.
			m_keys = new ID[rows.Count];
			m_datas = new DataPack[rows.Count];
			
		
			int key_index = 0;
			uint keyHash = CRC32.ComputeWithCheck("NONE");
			try
			{
				// After a failure, slots past the failing row keep their defaults: ID 0, null
				// address strings and a group id of 0.
				foreach (var row in rows)
				{
					string keyString = row[0];
					//---ID--- 
					uint key = CRC32.ComputeWithCheck(keyString);
					// Converting the uint hash to the int-backed ID keeps all 32 bits in the
					// default unchecked context. For example, 3,000,000,000 becomes 3,000,000,000
					// − 4,294,967,296 = −1,294,967,296, which is why many members below are
					// negative.
					m_keys[key_index] = (ID)key;
					ExceptionCheck.Argument(keySet.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyString);
					
					//---baseSceneAddress--- 
					//---skyboxSceneAddress--- 
					//---sectionSceneGroupId--- 
					DataPack data = new DataPack
					(
						row[1],//string baseSceneAddress
						row[2],//string skyboxSceneAddress
						CRC32.ComputeIntWithCheck(row[3])//int sectionSceneGroupId
					);
					
					// key_index advances only after both arrays hold this row, which keeps keys
					// and packs aligned.
					m_datas[key_index] = data;
					key_index++;
					
				}
			}
			catch (Exception)
			{
				// The exception is rethrown unchanged. DataTableStageSection instead logs it and
				// returns, so the two loaders report bad rows differently.
				throw;
			}
			
		}
		#endregion OnDEBUG_IMPLEMENTATION
		#region Structure
		
		/// <summary>
		/// Sequential layout with Pack = 4 keeps the fields in declaration order with at most
		/// 4-byte alignment, so reordering fields changes the struct's layout.
		/// </summary>
		[System.Serializable]
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct DataPack
		{
			public DataPack(
				string _baseSceneAddress,//---baseSceneAddress--- 
				string _skyboxSceneAddress,//---skyboxSceneAddress--- 
				int _sectionSceneGroupId//---sectionSceneGroupId--- 
				)
			{	
				baseSceneAddress = _baseSceneAddress;//---baseSceneAddress---  
				skyboxSceneAddress = _skyboxSceneAddress;//---skyboxSceneAddress---  
				sectionSceneGroupId = _sectionSceneGroupId;//---sectionSceneGroupId---  
			}
			
			public string baseSceneAddress;//---baseSceneAddress--- 
			public string skyboxSceneAddress;//---skyboxSceneAddress--- 
			/// <summary>
			/// Holds the int derived from the group cell's text, not a number written in the table.
			/// Matching it against a section's group id only works when both cells contain
			/// identical text.
			/// </summary>
			public int sectionSceneGroupId;//---sectionSceneGroupId--- 
		}
		#endregion Structure
		
		#region EnumCompare
		/// <summary>
		/// Passed to BaseClass as its comparer type. It gives value equality, and because IDs are
		/// already hash values, the int itself serves as the hash code.
		/// </summary>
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
			/// <summary>
			/// A row is reachable under a member only when its key cell hashes to exactly that
			/// member's value. Rows whose hashes have no member here still load, as unnamed ID
			/// values.
			/// </summary>
			NONE = 1225125243, //---NONE--- Hash値 null:false,type: string
STAGE_0010= 731784489,
STAGE_0020= 11761386,
STAGE_0011=1553536447,
STAGE_0021=2008303228,
STAGE_0110= 710692638,
STAGE_0120=  24190173,
STAGE_0111=1566277512,
STAGE_0121=1987456075,
STAGE_0210= 672854343,
STAGE_0220=  53977732,
STAGE_0211=1595785681,
STAGE_0221=1949340178,
STAGE_0310= 702061424,
STAGE_0320=  49662131,
STAGE_0330= 468646386,
STAGE_1010=-1826471348,
STAGE_1020=-1206972017,
STAGE_1030=-1592516402,
STAGE_1040= -296372727,
STAGE_1050= -145848504,
STAGE_1060= -597437301,
STAGE_1070= -981932598,
STAGE_1080= 1122040069,
STAGE_1090= 1543227460,
STAGE_1100=-1946478278,
STAGE_1110=-1830803333,
STAGE_1120=-1177715784,
STAGE_2010=-2120749662,
STAGE_2020=-1430602143,
STAGE_2030=-1281257696,
STAGE_2040=  -52422169,
STAGE_2050= -436524890,
STAGE_2060= -824804507,
STAGE_2070= -674411996,
STAGE_2080= 1347770091,
STAGE_2090= 1229875114,
STAGE_2100=-1722894636,
STAGE_2110=-2141878379,
STAGE_2120=-1418144682,
STAGE_2130=-1302076137,
STAGE_2140=  -48073776,
STAGE_2150= -466009455,
STAGE_0010_ALL= 1075187910,
STAGE_0020_ALL= -964533656,
STAGE_0011_ALL=2104899958,
STAGE_0021_ALL= -69055528,
STAGE_0110_ALL= -429843598,
STAGE_0120_ALL=1626696156,
STAGE_0111_ALL= -620678462,
STAGE_0121_ALL=1570062444,
STAGE_0210_ALL= -678886929,
STAGE_0220_ALL=1360884545,
STAGE_0211_ALL= -353818529,
STAGE_0221_ALL=1820154609,
STAGE_0310_ALL=1912474203,
STAGE_0320_ALL= -144017163,
STAGE_D0000=-1143802544,
STAGE_D0000_ALL=2003524013,
STAGE_D0001=-858405434,
STAGE_D0001_ALL=1242263581,
BETA0000 =   -939892655,
R0000=      -1456574248,
R0000_PRG=  -1379930373,
T0000_SIMPLE=  -99532818,
T0001_NAVMESH=-1234815802,
STAGE_SPLIT_BETA100= 308547322,
STAGE_SPLIT_SAMPLE=1804402411,
STAGE_SPLIT_SAMPLE_ALL= 329702873,
STAGE_0011_ALL_LAYOUT=1895536061,
STAGE_0021_ALL_LAYOUT= -852362893,
STAGE_0111_ALL_LAYOUT= -302746421,
STAGE_0121_ALL_LAYOUT=1346246661,
STAGE_0211_ALL_LAYOUT=-1852485360,
STAGE_0221_ALL_LAYOUT= 744439262,
STAGE_1010_ALL=-1933832104,
STAGE_1020_ALL= 170418934,
STAGE_1030_ALL=-1049317037,
STAGE_1040_ALL= -596540949,
STAGE_1050_ALL= 388846158,
STAGE_1060_ALL=-1850138400,
STAGE_1070_ALL=1525019461,
STAGE_1080_ALL=-1414315632,
STAGE_1090_ALL=1626313269,
STAGE_1100_ALL= -510146487,
STAGE_1110_ALL= 717954028,
STAGE_1120_ALL=-1403033278,
STAGE_2010_ALL=  36902843,
STAGE_2020_ALL=-2069404395,
STAGE_2030_ALL=1341896368,
STAGE_2040_ALL=1392412168,
STAGE_2050_ALL=-1717414483,
STAGE_2060_ALL= 523642627,
STAGE_2070_ALL= -731188058,
STAGE_2080_ALL= 624707187,
STAGE_2090_ALL= -295660074,
STAGE_2100_ALL=1863897002,
STAGE_2110_ALL=-1539040241,
STAGE_2120_ALL= 584085153,
STAGE_2130_ALL= -376652540,
STAGE_2140_ALL= -192311876,
STAGE_2150_ALL=1070947865,
STAGE_0330_ALL=1010215760,


		}
		#endregion enum
	}
	
}
