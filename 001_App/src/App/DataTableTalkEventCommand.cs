/*
 * Lists the commands used in talk events as an ID enum with no per-row data.
 * SetDataFromTableDataPack reads only column 0 of each row, hashes it with CRC32.ComputeWithCheck
 * and stores the result in m_keys, checking that no hash repeats. DataPack has no fields and
 * m_datas is neither sized nor filled here, so the table is keys only.
 */
namespace App
{
	public partial class DataTableTalkEventCommand : Rensaren.Tool.DataTable.BaseClass<DataTableTalkEventCommand, DataTableTalkEventCommand.DataPack, DataTableTalkEventCommand.ID, DataTableTalkEventCommand.EnumCompare>
	{
		// Talkイベントで使うコマンド
		public enum ID
		{
			/// <summary>
			/// A row key becomes an ID by casting its hash, so a command name in the table that has
			/// no member here still loads, as an unnamed value.
			/// </summary>
			NONE = 1225125243,
			CUE_SHEET = 1097962109,
			START = 1747818303,
			END = -1772392133,
			BG = 1798237003,
			STILL = -1592565490,
			STILL_OFF = -1719401733,
			CHARA = 2145324145,
			CHARA_OFF = -319582765,
			CHARA_POS = 1201026620,
			CHARA_OFFSET = 1441114483,
			CHARA_ROT_Y_MOVE = -896990637,
			CHARA_ROT_X_MOVE = 30790134,
			CHARA_ROT_Z_MOVE = 1276997885,
			CHARA_ROT = -629770255,
			CHARA_SCL = 1684916892,
			CHARA_EYES = 1824311498,
			CHARA_MOUTH = -943863940,
			CHARA_BLUSH = 404318596,
			CHARA_DARK = -791002713,
			CHARA_HILITE = -1915368646,
			CHARA_POSE = -73617373,
			CHARA_STAINS = -903348986,
			CHARA_DAMAGE = 489109455,
			CHARA_WET = 642932112,
			CHARA_TEARS = 48281389,
			CHARA_TALK = 1417816551,
			CHARA_MULTI = -1662396178,
			CHARA_HIDE_NAME = -556807509,
			CHARA_HIDE_NAME_OFF = -617889805,
			TSUMUGI_SHOW_SWORD = 936561169,
			TSUMUGI_SHOW_INVERTED_CURSE = 820718257,
			MOUTH_STOP = -1267274573,
			CAMERA = -874239613,
			CAMERA_FIX = 2095207802,
			CAMERA_CHARA = 1710580768,
			CAMERA_MOVE = 689436376,
			EFFECT = 1184388724,
			DARKNESS_EFFECT = 769229736,
			EFFECT_SCL = -760889342,
			EFFECT_POS = -245482334,
			EFFECT_ROT = 1824423279,
			EFFECT_OFF = 1513850701,
			BGM = 990536787,
			BGM_VOL = 252841605,
			BGM_STOP = 674510008,
			SE = -688281225,
			SE_STOP = -1006580849,
			WAIT_TIME = -1853394210,
			WHITE_IN = -753633954,
			WHITE_OUT = -1614830130,
			BLACK_IN = -850603826,
			BLACK_OUT = 1873702447,
			QUAKE = 1541483216,
			QUAKE_STOP = 1710458130,
			FLASH = 1486527923,
			SEPIA = 1502036467,
			WINDOW_OUT = 1904182073,
			RENDER_SETTING = -1647081650,
			MOVIE = -368430881,
			PRESENT = -1023848435,
			LOYALTY_SKILL_DIALOG = 808365787,
			SHOW_HELP_BAR = 511552528,
		}

		// Talkイベントで使うコマンド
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
			System.Collections.Generic.HashSet<uint> set = new System.Collections.Generic.HashSet<uint>();
			// Only the key array is sized to rows.Count. Whatever m_datas held before this call
			// stays as it was.
			m_keys = new ID[rows.Count];
			int index_rows = 0;
			uint crc_none = Rensaren.Core.CRC32.ComputeWithCheck("NONE");

			try
			{
				foreach (System.Collections.Generic.List<string> columns in rows)
				{
					// Columns after 0 are never read, so a row may consist of its key alone.
					var keyTalkEventCommand = columns[0];
					uint crcTalkEventCommand = Rensaren.Core.CRC32.ComputeWithCheck(keyTalkEventCommand);
					// Talkイベントで使うコマンド
					m_keys[index_rows] = (ID)crcTalkEventCommand;
					// A duplicate command name throws, and the catch passes it on to the caller; the keys
					// read so far stay, later slots at default.
					Rensaren.Core.ExceptionCheck.Argument(set.Add(crcTalkEventCommand), "重複したIDが使用されています[{0}][{1}]", crcTalkEventCommand, keyTalkEventCommand);

					// Advances only once the duplicate check has passed, keeping each key at the
					// index of its row.
					index_rows++;
				}
			}
			catch (System.Exception)
			{
				// Rethrows with the original stack trace; keys stored before the failing row
				// remain in m_keys.
				throw;
			}
		}

		/// <summary>
		/// This table carries keys only: its rows hold no data, so the pack has no fields.
		/// </summary>
		[System.Serializable]
		public struct DataPack
		{
		}
	}
}
