/*
 * Holds the talk-event table, in which each row of an editor-side string grid becomes an ID key
 * plus a DataPack of event settings. SetDataFromTableDataPack reads the rows in order and hashes
 * column 0 with CRC32.ComputeWithCheck into an ID. It writes that key and the row's pack into the
 * base class's m_keys and m_datas at the same index, so the two arrays stay parallel. Text, still
 * and skill columns are stored as the int that CRC32.ComputeIntWithCheck returns, not as strings.
 * EnumCompare supplies the equality and hashing for ID that the base class's type arguments
 * require.
 */
namespace App
{
	public class DataTableTalkEvent : Rensaren.Tool.DataTable.BaseClass<DataTableTalkEvent, DataTableTalkEvent.DataPack, DataTableTalkEvent.ID, DataTableTalkEvent.EnumCompare>
	{
		#region DataPack
		/// <summary>
		/// Fields are laid out in declared order with at most 4-byte packing, and the constructor
		/// takes them in that same order, matching columns 1 to 8 and then the skill columns of a
		/// row.
		/// </summary>
		[System.Serializable, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
		public struct DataPack
		{
			public int		index;
			public string	scriptableObjectAddress;
			public int		titleTextID;
			public int		descriptionTextID;
			public string	previewImageAddress;
			public bool		isDisplayedInAlbum;
			public bool		isDebug;
			/// <summary>
			/// Filled from column 8 through CRC32.ComputeIntWithCheck, so it holds an int rather
			/// than the still's name.
			/// </summary>
			public int		unlocksEventStillID;
			/// <summary>
			/// The loader fills this from columns 9 to 36, so a loaded pack holds 28 entries:
			/// element 0 comes from column 9 and element 27 from column 36.
			/// </summary>
			public int[]	unlocksSkillArray; // Index : スキル番号
			
			public DataPack(
				int		_index,
				string	_scriptableObjectAddress,
				int		_titleTextID,
				int		_descriptionTextID,
				string	_previewImageAddress,
				bool	_isDisplayedInAlbum,
				bool	_isDebug,
				int		_unlocksEventStillID,
				int[]	_unlocksSkillArray // Index : スキル番号
			)
			{
				index					= _index;
				scriptableObjectAddress	= _scriptableObjectAddress;
				titleTextID				= _titleTextID;
				descriptionTextID		= _descriptionTextID;
				previewImageAddress		= _previewImageAddress;
				isDisplayedInAlbum		= _isDisplayedInAlbum;
				isDebug					= _isDebug;
				unlocksEventStillID		= _unlocksEventStillID;
				unlocksSkillArray		= _unlocksSkillArray;
			}
		}
		#endregion DataPack

		// 会話イベント
		public enum ID
		{
			/// <summary>
			/// Rows are matched to members by value, because the loader casts the CRC32 result of
			/// column 0 to ID. A row whose key hash equals no member still loads, as an unnamed ID
			/// value.
			/// </summary>
			NONE = 1225125243,
			Main00A = -835379119,
			Main01A = -684846832,
			Main01B = 1311195306,
			Main01C = 958427196,
			Opening = -1047990945,
			Main02A = -66895149,
			Main03A = -451382382,
			Main03C = 185995966,
			Main04A = -1436949163,
			Main05A = -1287465964,
			Main05C = 1565308216,
			Main06A = -1737521193,
			Main07A = -2123057514,
			Main07B = 410904364,
			Main07C = 1870321594,
			Main08A = 116173401,
			Main09A = 536320792,
			Main09B = -2030122334,
			Main09C = -235275724,
			Main10A = -805877146,
			Main11A = -689145049,
			Main11C = 954341899,
			Main12A = -37672732,
			Main13A = -455468635,
			Main13B = 2110998559,
			Main13C = 181696649,
			Main14B = 848486104,
			Main14C = 1167453774,
			Main15A = -1300185565,
			Main16A = -1716654624,
			Main16C = 2007207116,
			Main17A = -2135499615,
			Main18A = 120504430,
			Main18B = -1641573932,
			Main18C = -383737534,
			Main19A = 506851631,
			Main20A = -843975617,
			Main20B = 1421387141,
			Main20C = 599758099,
			Main21A = -727005826,
			Main22A = -7891267,
			Main22B = 1720633095,
			Main22C = 294254481,
			Main23A = -425940996,
			Main24A = -1445121733,
			Main24B = 819224705,
			Main24C = 1205030935,
			Main25A = -1329201030,
			Main26A = -1679076423,
			Main26B = 48366083,
			Main26C = 1977954965,
			Main27A = -2098175240,
			Main27C = 1828586452,
			Main28A = 90734135,
			Sub00A = 1630742952,
			Sub11A = 2045407966,
			Sub11C = -1746660366,
			Sub12A = 1388781853,
			Sub12C = -1127661519,
			Sub13A = 1272713308,
			Sub13C = -1512935056,
			Sub14A = 77432475,
			Sub14C = -359405641,
			Sub15A = 495368154,
			Sub15C = -209135882,
			Sub21A = 2074922119,
			Sub21C = -1784500821,
			Sub22A = 1350672196,
			Sub22C = -1097859480,
			Sub23A = 1234873861,
			Sub23C = -1483419863,
			Sub24A = 115030210,
			Sub24C = -388670994,
			Sub25A = 532679043,
			Sub25C = -238131025,
			Sub31A = 2054071984,
			Sub31C = -1805596772,
			Sub32A = 1363408243,
			Sub32C = -1085434785,
			Sub33A = 1213776946,
			Sub33C = -1504271074,
			Sub34A = 119100149,
			Sub34C = -384355367,
			Sub35A = 503473076,
			Sub35C = -267648360,
			Skill11A = -673429979,
			Skill11C = 970073865,
			Skill12A = -51309082,
			Skill12C = 318731466,
			Skill13A = -437640025,
			Skill13C = 199509387,
			Skill14A = -1431588256,
			Skill14C = 1151718220,
			Skill15A = -1280277727,
			Skill15C = 1572790797,
			Skill16A = -1734487838,
			Skill17A = -2121866845,
			Skill21A = -711264132,
			Skill21C = 999594320,
			Skill22A = -21517377,
			Skill22C = 280611475,
			Skill23A = -408118530,
			Skill23C = 161676242,
			Skill24A = -1460859847,
			Skill24C = 1189309717,
			Skill25A = -1309262472,
			Skill25C = 1610112084,
			Skill26A = -1696895301,
			Skill27A = -2084544518,
			Skill31A = -732392885,
			Skill31C = 978776935,
			Skill32A = -9059960,
			Skill32C = 293314724,
			Skill33A = -428937015,
			Skill33C = 140546533,
			Skill34A = -1456511474,
			Skill34C = 1193346850,
			Skill35A = -1338747057,
			Skill35C = 1580873315,
			Skill36A = -1692859252,
			Skill37A = -2113784371,
			UnitTest = -640875584,
			TestLipSync = -1916431348,
			TestBuddyActions = 50432664,
			DummyEvent = 2130730958,
			TestUesugiKenshin = 1779710805,
			DebugExampleMainC7S = -958842786,
		}

		// 会話イベント
		public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
		{
			public bool Equals(ID x, ID y)
			{
				return x == y;
			}
			
			/// <summary>
			/// Uses the enum's own int value as the hash, so equal IDs always hash equal and the
			/// cast involves no boxing.
			/// </summary>
			public int GetHashCode(ID obj)
			{
				return (int)obj;
			}
		}

		/// <summary>
		/// Because of Conditional("UNITY_EDITOR"), calls to this method are compiled only where
		/// UNITY_EDITOR is defined. Elsewhere the call is dropped and both arrays keep whatever
		/// they held.
		/// </summary>
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void SetDataFromTableDataPack(System.Collections.Generic.List<System.Collections.Generic.List<string>> rows)
		{
			System.Collections.Generic.HashSet<uint> set = new System.Collections.Generic.HashSet<uint>();
			// Both arrays are sized to rows.Count up front. An empty list leaves them empty, and a
			// null list throws here, before the try.
			m_keys = new ID[rows.Count];
			m_datas = new DataPack[rows.Count];
			int index_rows = 0;
			uint crc_none = Rensaren.Core.CRC32.ComputeWithCheck("NONE");

			try
			{
				foreach (System.Collections.Generic.List<string> columns in rows)
				{
					// Every row needs at least 37 columns, indices 0 to 36. A shorter row throws
					// ArgumentOutOfRangeException from the List indexer at its first missing
					// column.
					var keyTalkEvent = columns[0];
					uint crcTalkEvent = Rensaren.Core.CRC32.ComputeWithCheck(keyTalkEvent);
					// 会話イベント
					m_keys[index_rows] = (ID)crcTalkEvent;
					// The key is already in m_keys before this check. When set.Add returns false
					// for a repeated hash, the repeated key stays at index_rows and that row's
					// pack is never written.
					Rensaren.Core.ExceptionCheck.Argument(set.Add(crcTalkEvent), "重複したIDが使用されています[{0}][{1}]", crcTalkEvent, keyTalkEvent);

					// Convert.ToInt32 reads column 1 as a decimal integer and throws
					// FormatException on other text. Convert.ToBoolean accepts only "True" or
					// "False", in any letter case, for columns 6 and 7; a null cell gives 0 or
					// false.
					DataPack dataPack = new DataPack(// 会話イベント
						System.Convert.ToInt32(columns[1]), // 管理用Index
						columns[2], // シナリオアドレス
						Rensaren.Core.CRC32.ComputeIntWithCheck(columns[3]), // 表示・出力用テキスト：タイトル
						Rensaren.Core.CRC32.ComputeIntWithCheck(columns[4]), // 表示・出力用テキスト：説明文
						columns[5], // プレビュー画像アドレス
						System.Convert.ToBoolean(columns[6]), // 図鑑に表示するかどうか
						System.Convert.ToBoolean(columns[7]), // デバッグメニューでのみ表示するかどうか
						Rensaren.Core.CRC32.ComputeIntWithCheck(columns[8]), // 場面絵
						new int[] {// 親密度上昇に応じた解放スキル
							Rensaren.Core.CRC32.ComputeIntWithCheck(columns[9]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[10]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[11]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[12]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[13]), 
							Rensaren.Core.CRC32.ComputeIntWithCheck(columns[14]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[15]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[16]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[17]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[18]), 
							Rensaren.Core.CRC32.ComputeIntWithCheck(columns[19]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[20]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[21]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[22]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[23]), 
							Rensaren.Core.CRC32.ComputeIntWithCheck(columns[24]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[25]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[26]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[27]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[28]), 
							Rensaren.Core.CRC32.ComputeIntWithCheck(columns[29]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[30]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[31]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[32]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[33]), 
							Rensaren.Core.CRC32.ComputeIntWithCheck(columns[34]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[35]), Rensaren.Core.CRC32.ComputeIntWithCheck(columns[36])
						});
					// index_rows advances only after both arrays hold this row. A row that throws
					// earlier leaves its m_datas slot at the default DataPack.
					m_datas[index_rows] = dataPack;

					index_rows++;
				}
			}
			catch (System.Exception)
			{
				// Rethrows with the original stack trace, leaving the arrays partly filled up to
				// the failing row.
				throw;

			}
		}

	}
}
