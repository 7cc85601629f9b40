/*
 * Loads the stage section table. Each row's key cell becomes a hashed ID, and its data cells
 * become a section scene group id hashed from text, a section number parsed as a decimal integer,
 * and a section scene address string. The group id is derived the same way as DataTableStage's
 * sectionSceneGroupId, so a stage's value can be compared with each section's. Unlike the other
 * tables here, a failure while reading rows is logged to the Unity console and not rethrown, so
 * the method returns normally with a partly filled table.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Cysharp.Threading.Tasks;
using Rensaren.Core;
using Rensaren.Tool.DataTable;


namespace App
{
	public class DataTableStageSection : BaseClass<DataTableStageSection, DataTableStageSection.DataPack, DataTableStageSection.ID, DataTableStageSection.EnumCompare>
	{
		#region OnDEBUG_IMPLEMENTATION
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void SetDataFromTableDataPack(List<List<string>> rows)
		{
			var keySet = new HashSet<uint>();
			// Both arrays are sized to the full row count before any parsing. After a logged
			// failure their lengths still equal rows.Count, and the unfilled tail holds ID 0 and
			// default packs.
			m_keys = new ID[rows.Count];
			m_datas = new DataPack[rows.Count];
			
		
			int key_index = 0;
			uint keyHash = CRC32.ComputeWithCheck("NONE");
			try
			{
				// Each row needs four cells: key, group label, number and address. A shorter row
				// throws at the first missing index, and the catch below then ends the load.
				foreach (var row in rows)
				{
					string keyString = row[0];
					//---ID--- 
					uint key = CRC32.ComputeWithCheck(keyString);
					// The key is written before the duplicate test, so a repeated key is already
					// in m_keys at the slot where loading stops.
					m_keys[key_index] = (ID)key;
					ExceptionCheck.Argument(keySet.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyString);
					
					//---sectionSceneGroupId--- 
					//---sectionNo--- 
					//---sectionSceneAddress--- 
					DataPack data = new DataPack
					(
						CRC32.ComputeIntWithCheck(row[1]),//int sectionSceneGroupId
						Convert.ToInt32(row[2]),//int sectionNo
						row[3]//string sectionSceneAddress
					);
					
					// Both arrays now hold this row at key_index, and only then does the index
					// move on, so m_keys and m_datas stay aligned.
					m_datas[key_index] = data;
					key_index++;
					
				}
			}
			catch (Exception e)
			{
				// The exception goes to the Unity console through Debug.LogException and is not
				// rethrown. The method returns normally, and rows after the failing one are never
				// read.
				UnityEngine.Debug.LogException(e);
			}
			
		}
		#endregion OnDEBUG_IMPLEMENTATION
		#region Structure
		
		/// <summary>
		/// Sequential layout keeps the two ints ahead of the string reference in declaration order,
		/// with alignment of at most 4 bytes.
		/// </summary>
		[System.Serializable]
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct DataPack
		{
			public DataPack(
				int _sectionSceneGroupId,//---sectionSceneGroupId--- 
				int _sectionNo,//---sectionNo--- 
				string _sectionSceneAddress//---sectionSceneAddress--- 
				)
			{	
				sectionSceneGroupId = _sectionSceneGroupId;//---sectionSceneGroupId---  
				sectionNo = _sectionNo;//---sectionNo---  
				sectionSceneAddress = _sectionSceneAddress;//---sectionSceneAddress---  
			}
			
			public int sectionSceneGroupId;//---sectionSceneGroupId--- 
			/// <summary>
			/// Parsed with Convert.ToInt32(string). "3" gives 3 and a null cell gives 0, while text
			/// such as "3a", or a value beyond int range, throws and ends the load through the
			/// logging catch.
			/// </summary>
			public int sectionNo;//---sectionNo--- 
			/// <summary>
			/// Kept as the raw cell text; unlike the two ints, it is neither hashed nor parsed.
			/// </summary>
			public string sectionSceneAddress;//---sectionSceneAddress--- 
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
				// The enum's own int is the hash code, so hashing needs no extra work and agrees
				// with Equals.
				return (int)obj;
			}
		}
		#endregion EnumCompare
		
		#region enum
		public enum ID
		{
			NONE = 1225125243,
			/// <summary>
			/// Every member has an explicit value, so member order and the //--- markers below have
			/// no effect on values. A new member needs a value that no other member uses: two names
			/// with one value are the same ID, and the loader rejects a second row with that hash.
			/// </summary>
			STAGE_ALPHA = -622322576 ,
            //--- 0
SECT_STG_SECTION_0010_A=  -840867731  ,
SECT_STG_SECTION_0010_B=  1424503255 ,
SECT_STG_SECTION_0010_C=   602865985 ,
SECT_STG_SECTION_0010_D= -1114925854 ,
SECT_STG_SECTION_0010_E=  -896752524 ,
SECT_STG_SECTION_0010_F=  1401288142 ,
SECT_STG_SECTION_0010_G=   612549976 ,
SECT_STG_SECTION_0010_H= -1271015223 ,
SECT_STG_SECTION_0011_A=  -870118822 ,
SECT_STG_SECTION_0011_B=  1428839392 ,
SECT_STG_SECTION_0011_C=   573401974 ,
SECT_STG_SECTION_0011_D= -1136001323 ,
SECT_STG_SECTION_0011_E=  -884027837 ,
SECT_STG_SECTION_0011_F=  1380425721 ,
SECT_STG_SECTION_0011_G=   624996207 ,
SECT_STG_SECTION_0011_H= -1241533698 ,
SECT_STG_SECTION_0020_A=  -548089981 ,
SECT_STG_SECTION_0020_B=  1180540473 ,
SECT_STG_SECTION_0020_C=   828026543 ,
SECT_STG_SECTION_0020_D= -1354876148 ,
SECT_STG_SECTION_0020_E=  -667350118 ,
SECT_STG_SECTION_0020_F=  1093687840 ,
SECT_STG_SECTION_0020_G=   909601462 ,
SECT_STG_SECTION_0020_H= -1501006041 ,
SECT_STG_SECTION_0020_I=  -779139151 ,
SECT_STG_SECTION_0020_J=  1216747019 ,
SECT_STG_SECTION_0020_K=  1065428637 ,
SECT_STG_SECTION_0020_L= -1578781890 ,
SECT_STG_SECTION_0020_M=  -689798232 ,
SECT_STG_SECTION_0021_A=  -560552524 ,
SECT_STG_SECTION_0021_B=  1201665038 ,
SECT_STG_SECTION_0021_C=   815318168 ,
SECT_STG_SECTION_0021_D= -1359195845 ,
SECT_STG_SECTION_0021_E=  -637836883 ,
SECT_STG_SECTION_0021_F=  1089613847 ,
SECT_STG_SECTION_0021_G=   938803329 ,
SECT_STG_SECTION_0021_H= -1488315120 ,
SECT_STG_SECTION_0021_I=  -800248442 ,
SECT_STG_SECTION_0021_J=  1229225020 ,
SECT_STG_SECTION_0021_K=  1044597930 ,
SECT_STG_SECTION_0021_L= -1608001271 ,
SECT_STG_SECTION_0021_M=  -685708897 ,
            //--- 1
SECT_STG_SECTION_0110_A=  -259962403 ,
SECT_STG_SECTION_0110_B=  1770526823 ,
SECT_STG_SECTION_0110_C=   512698609 ,
SECT_STG_SECTION_0110_D= -2132034222 ,
SECT_STG_SECTION_0110_E=  -135492156 ,
SECT_STG_SECTION_0110_F=  1860557950 ,
SECT_STG_SECTION_0110_G=   434302184 ,
SECT_STG_SECTION_0110_H= -1990332039 ,
SECT_STG_SECTION_0111_A=  -247258134 ,
SECT_STG_SECTION_0111_B=  1749709392 ,
SECT_STG_SECTION_0111_C=   525157062 ,
SECT_STG_SECTION_0111_D= -2127964315 ,
SECT_STG_SECTION_0111_E=  -164698125 ,
SECT_STG_SECTION_0111_F=  1864873545 ,
SECT_STG_SECTION_0111_G=   404784863 ,
SECT_STG_SECTION_0111_H= -2002805938 ,
SECT_STG_SECTION_0120_A=  -499849677 ,
SECT_STG_SECTION_0120_B=  2067642249 ,
SECT_STG_SECTION_0120_C=   205162271 ,
SECT_STG_SECTION_0120_D= -1839328580 ,
SECT_STG_SECTION_0120_E=  -447143382 ,
SECT_STG_SECTION_0120_F=  2085647248 ,
SECT_STG_SECTION_0120_G=   190268166 ,
SECT_STG_SECTION_0120_H= -1679270249 ,
SECT_STG_SECTION_0121_A=  -470381564 ,
SECT_STG_SECTION_0121_B=  2063588798 ,
SECT_STG_SECTION_0121_C=   234417448 ,
SECT_STG_SECTION_0121_D= -1818462069 ,
SECT_STG_SECTION_0121_E=  -459585507 ,
SECT_STG_SECTION_0121_F=  2106726823 ,
SECT_STG_SECTION_0121_G=   177547569 ,
SECT_STG_SECTION_0121_H= -1708510048 ,
            //--- 2
SECT_STG_SECTION_0210_A= -1222561011 ,
SECT_STG_SECTION_0210_B=   774398647 ,
SECT_STG_SECTION_0210_C=  1496273441 ,
SECT_STG_SECTION_0211_A= -1226614470 ,
SECT_STG_SECTION_0211_B=   803866752 ,
SECT_STG_SECTION_0211_C=  1491941398 ,
SECT_STG_SECTION_0220_A= -1516987165 ,
SECT_STG_SECTION_0220_B=  1016974681 ,
SECT_STG_SECTION_0220_C=  1268448719 ,
SECT_STG_SECTION_0220_D=  -704747412 ,
SECT_STG_SECTION_0220_E= -1560717062 ,
SECT_STG_SECTION_0220_F=  1005586752 ,
SECT_STG_SECTION_0220_G=  1291270614 ,
SECT_STG_SECTION_0220_H=  -599251897 ,
SECT_STG_SECTION_0220_I= -1420880687 ,
SECT_STG_SECTION_0220_J=   843466091 ,
SECT_STG_SECTION_0220_K=  1161917949 ,
SECT_STG_SECTION_0220_L=  -618274722 ,
SECT_STG_SECTION_0220_M= -1407004472 ,
SECT_STG_SECTION_0221_A= -1537804588 ,
SECT_STG_SECTION_0221_B=  1029678958 ,
SECT_STG_SECTION_0221_C=  1247320056 ,
SECT_STG_SECTION_0221_D=  -734264741 ,
SECT_STG_SECTION_0221_E= -1556401459 ,
SECT_STG_SECTION_0221_F=   976380791 ,
SECT_STG_SECTION_0221_G=  1295340513 ,
SECT_STG_SECTION_0221_H=  -578138512 ,
SECT_STG_SECTION_0221_I= -1433567514 ,
SECT_STG_SECTION_0221_J=   864300892 ,
SECT_STG_SECTION_0221_K=  1149444042 ,
SECT_STG_SECTION_0221_L=  -622359959 ,
SECT_STG_SECTION_0221_M= -1377780993 ,
            //--- 3
SECT_STG_SECTION_0310_A= -1975444803 ,
SECT_STG_SECTION_0310_B=   323504903 ,
SECT_STG_SECTION_0310_C=  1682930577 ,
SECT_STG_SECTION_0320_A= -1728793261 ,
SECT_STG_SECTION_0320_B=    33416425 ,
SECT_STG_SECTION_0320_C=  1996149887 ,
SECT_STG_SECTION_0320_D=  -392281636 ,
SECT_STG_SECTION_0320_E= -1617333942 ,
SECT_STG_SECTION_0320_F=   110108912 ,
SECT_STG_SECTION_0320_G=  1905725542 ,
SECT_STG_SECTION_0320_H=  -517468681 ,
SECT_STG_SECTION_0320_I= -1775288991 ,
SECT_STG_SECTION_0330_A=   541643318 ,
            //--- 1
SECT_STG_SECTION_1010_A=   113095624 ,
            //--- 1
SECT_STG_SECTION_1020_A=   336075814 ,
            //--- 1
SECT_STG_SECTION_1030_A= -1397458109 ,
            //--- 1
SECT_STG_SECTION_1040_A=   828589050 ,
            //--- 1
SECT_STG_SECTION_1050_A= -1981864801 ,
            //--- 1
SECT_STG_SECTION_1060_A= -1687516303 ,
            //--- 1
SECT_STG_SECTION_1070_A=   601287700 ,
            //--- 1
SECT_STG_SECTION_1080_A=  2075524162 ,
            //--- 1
SECT_STG_SECTION_1090_A= -1022780633 ,
            //--- 1
SECT_STG_SECTION_1100_A= -2090730211 ,
            //--- 1
SECT_STG_SECTION_1110_A=  1004378744 ,
            //--- 1
SECT_STG_SECTION_1120_A=   694695318 ,
            //--- 20
SECT_STG_SECTION_2010_A= -2144747162 ,
            //--- 20
SECT_STG_SECTION_2020_A= -1835241848 ,
            //--- 20
SECT_STG_SECTION_2030_A=   706742765 ,
            //--- 20
SECT_STG_SECTION_2040_A= -1208536748 ,
            //--- 20
SECT_STG_SECTION_2050_A=   256595505 ,
            //--- 20
SECT_STG_SECTION_2060_A=   503249375 ,
            //--- 20
SECT_STG_SECTION_2070_A= -1522360646 ,
            //--- 20
SECT_STG_SECTION_2080_A=   -48132372 ,
            //--- 20
SECT_STG_SECTION_2090_A=  1167976841 ,
            //--- 20
SECT_STG_SECTION_2100_A=    99979187 ,
            //--- 20
SECT_STG_SECTION_2110_A= -1119229738 ,
            //--- 20
SECT_STG_SECTION_2120_A= -1342421192 ,
            //--- 20
SECT_STG_SECTION_2130_A=   390078557 ,
            //--- 20
SECT_STG_SECTION_2140_A= -1969809180 ,
            //--- 20
SECT_STG_SECTION_2150_A=   841711489 ,
            //--- for sample
TSTAGE_BETA100_SECTION_A= -1008072931 ,
TSTAGE_BETA100_SECTION_B=  1524848295 ,
TSTAGE_BETA100_SECTION_C=   769943089 ,
            //--- 2入口を追加
TSTAGE_BETA100_SECTION_D_1=  1256696800 ,  
/// <summary>
/// D_1 and D_2 are separate keys with separate values, so each maps to its own row and DataPack.
/// </summary>
TSTAGE_BETA100_SECTION_D_2=  -739313062 ,  
TSTAGE_BETA100_SECTION_E=  -997735676 ,
TSTAGE_BETA100_SECTION_F=  1569624766 ,
TSTAGE_BETA100_SECTION_G=   713663016 ,
TSTAGE_BETA100_SECTION_H= -1170817095 ,

            //MEMO クロスロード分割プレゼン用 Splitting
SPLITSTAGESAMPLE_AREA01=  1801221958 ,
SPLITSTAGESAMPLE_AREA02=  -229300484 ,
SPLITSTAGESAMPLE_AREA03= -2058217878 ,
SPLITSTAGESAMPLE_AREA04=   456557513 ,
SPLITSTAGESAMPLE_AREA05=  1815196511 ,
            //Dungeon
SECT_STG_SECTION_D0000_A=  1385827396 ,
            //Dungeon
SECT_STG_SECTION_D0001_A=1398302323,
SECT_STG_SECTION_D0001_B=  -900646967,
SECT_STG_SECTION_D0001_C= -1118435489,
SECT_STG_SECTION_D0001_D=   590516988,
/// <summary>
/// C# accepts the trailing comma after the last member, so new members can be appended below
/// without editing this line.
/// </summary>
SECT_STG_SECTION_D0001_E=1412801130,
		}
		#endregion enum
	}
	
}
