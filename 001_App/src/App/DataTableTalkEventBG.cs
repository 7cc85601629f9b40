/*
 * Maps each talk-event background ID to one asset address string. SetDataFromTableDataPack walks
 * the editor-supplied rows in order. For each row it hashes column 0 with CRC32.ComputeWithCheck
 * into an ID key and takes column 1 verbatim as the address, storing key and pack at the same
 * index of m_keys and m_datas. A repeated key hash stops the load through ExceptionCheck.Argument.
 * EnumCompare gives ID value equality and uses the int value as the hash.
 */
namespace App
{
	public class DataTableTalkEventBG : Rensaren.Tool.DataTable.BaseClass<DataTableTalkEventBG, DataTableTalkEventBG.DataPack, DataTableTalkEventBG.ID, DataTableTalkEventBG.EnumCompare>
	{
		#region DataPack
		[System.Serializable, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
		public struct DataPack
		{
			public string assetAddress;
			
			public DataPack(string _assetAddress)
			{
				assetAddress = _assetAddress;
			}
		}
		#endregion DataPack

		// Talkイベントの背景
		public enum ID
		{
			/// <summary>
			/// The loader keys rows by hashed value, not by member position, so the order of the
			/// members here has no effect on loading.
			/// </summary>
			NONE = 1225125243,
			BG_000 = 1461416614,
			BG_001 = 538722864,
			BG_002 = -1189801078,
			BG_101 = 568207367,
			BG_102 = -1193838147,
			BG_103 = -808433365,
			BG_104 = 1370807432,
			BG_201 = 597202526,
			BG_202 = -1164851228,
			BG_301_A = 2098556641,
			BG_302_A = 2136199352,
			BG_303_A = 2123479695,
			BG_304_A = 2078190602,
			BG_401_A = -818564367,
			BG_402_A = -848098136,
			BG_403_A = -860789089,
			BG_404_A = -906072038,
			BG_501_A = -229270719,
			BG_502_A = -267180776,
			BG_503_A = -237940945,
			BG_504_A = -190948950,
			BG_601_A = -1242177135,
			BG_602_A = -1212981304,
			BG_603_A = -1234094593,
			BG_604_A = -1287773318,
			BG_701_A = -2003449823,
			BG_702_A = -1965853064,
			BG_703_A = -1961812913,
			BG_704_A = -1906439478,
			BG_801_A = 180707312,
			BG_802_A = 142860713,
			BG_803_A = 155290526,
			BG_804_A = 202284315,
			BG_301_B = -467910821,
			BG_302_B = -430276350,
			BG_303_B = -409408715,
			BG_304_B = -489161296,
			BG_401_B = 1446830923,
			BG_402_B = 1417305362,
			BG_403_B = 1438136101,
			BG_404_B = 1358373280,
			BG_501_B = 1801243387,
			BG_502_B = 1763341474,
			BG_503_B = 1758994069,
			BG_504_B = 1838614544,
			BG_601_B = 754757675,
			BG_602_B = 783945330,
			BG_603_B = 796419141,
			BG_604_B = 708276928,
			BG_701_B = 295475611,
			BG_702_B = 333064130,
			BG_703_B = 303582709,
			BG_704_B = 391601008,
			BG_801_B = -1815343542,
			BG_802_B = -1853181933,
			BG_803_B = -1874273756,
			BG_804_B = -1794650975,
			BG_901 = 801995199,
			BG_902 = -1228658683,
			BG_903 = -1044178797,
			BG_904 = 1604816176,
			BG_905 = 681622950,
			BG_1001 = 75666813,
			BG_1002 = -1651784505,
			BG_1003 = -359861167,
			BG_1004 = 1961386482,
			BG_1005 = 66015588,
			BG_1006 = -1696202530,
			BG_1007 = -304009144,
			BG_1008 = 2103324121,
			BG_906 = -1314264036,
			BG_907 = -961618806,
			BG_908 = 1444004123,
			BG_909 = 555151757,
			BG_910 = 1104246888,
			BG_911 = 920013054,
			BG_912 = -1344333500,
			BG_913 = -656922158,
			BG_203 = -845744270,
		}

		// Talkイベントの背景
		public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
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

		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void SetDataFromTableDataPack(System.Collections.Generic.List<System.Collections.Generic.List<string>> rows)
		{
			// Holds every key hash seen so far in this call. It is created anew for each call, so
			// duplicates are detected only within one rows list.
			System.Collections.Generic.HashSet<uint> set = new System.Collections.Generic.HashSet<uint>();
			m_keys = new ID[rows.Count];
			m_datas = new DataPack[rows.Count];
			int index_rows = 0;
			uint crc_none = Rensaren.Core.CRC32.ComputeWithCheck("NONE");

			try
			{
				foreach (System.Collections.Generic.List<string> columns in rows)
				{
					// Each row needs at least two columns, and columns past index 1 are ignored.
					var key = columns[0];
					uint crc = Rensaren.Core.CRC32.ComputeWithCheck(key);
					// Talkイベントの背景
					m_keys[index_rows] = (ID)crc;
					// m_keys already holds this row's key when a repeat is found, so the duplicate
					// key is left at index_rows while its m_datas slot stays default.
					Rensaren.Core.ExceptionCheck.Argument(set.Add(crc), "重複したIDが使用されています[{0}][{1}]", crc, key);

					// The address string is stored as given, with no trimming or check, so an
					// empty cell gives an empty address.
					DataPack dataPack = new DataPack(columns[1]);
					m_datas[index_rows] = dataPack;

					index_rows++;
				}
			}
			catch (System.Exception)
			{
				// Rethrows unchanged, leaving the partly filled arrays in place.
				throw;
			}
		}

	}
}
