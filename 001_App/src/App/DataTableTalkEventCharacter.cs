/*
 * Maps talk-event character IDs to two ints: the text ID of the character's real name and the
 * character ID used for the speaker icon. SetDataFromTableDataPack hashes column 0 into the ID key
 * and passes columns 1 and 2 through CRC32.ComputeIntWithCheck. It stores the key and the pack at
 * matching indices of m_keys and m_datas.
 */
namespace App
{
	public class DataTableTalkEventCharacter : Rensaren.Tool.DataTable.BaseClass<DataTableTalkEventCharacter, DataTableTalkEventCharacter.DataPack, DataTableTalkEventCharacter.ID, DataTableTalkEventCharacter.EnumCompare>
	{
		#region DataPack
		[System.Serializable, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
		public struct DataPack
		{
			public int nameTextID;
			public int displayedSpeakerID;
			
			public DataPack(int _nameTextID, int _displayedSpeakerID)
			{
				nameTextID = _nameTextID;
				displayedSpeakerID = _displayedSpeakerID;
			}
		}
		#endregion DataPack

		// Talkイベントのキャラクター
		public enum ID
		{
			NONE = 1225125243,
			Tsumugi = 1943446515,
			Iyo = -1543843541,
			Hagane = -539375092,
			Komimi = -1521964809,
			Nobunaga = -769622051,
			Takeda = 462435099,
			Uesugi = -1993260657,
			Classmate = 1854249813,
			VoiceOfHeaven = 805568745,
			MitsuhideSoldier = 187210458,
			DemonLord = 220357713,
		}

		// Talkイベントのキャラクター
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
			m_keys = new ID[rows.Count];
			m_datas = new DataPack[rows.Count];
			int index_rows = 0;
			uint crc_none = Rensaren.Core.CRC32.ComputeWithCheck("NONE");

			try
			{
				foreach (System.Collections.Generic.List<string> columns in rows)
				{
					var key = columns[0];
					uint crc = Rensaren.Core.CRC32.ComputeWithCheck(key);
					// Talkイベントのキャラクター
					m_keys[index_rows] = (ID)crc;
					// The key for this row is written to m_keys before a repeated hash is detected
					// here.
					Rensaren.Core.ExceptionCheck.Argument(set.Add(crc), "重複したIDが使用されています[{0}][{1}]", crc, key);

					// Columns 1 and 2 are stored only as the ints returned, so the pack keeps none
					// of the original strings. Each row needs at least three columns.
					DataPack dataPack = new DataPack(Rensaren.Core.CRC32.ComputeIntWithCheck(columns[1]), // 本名の表示テキスト
						Rensaren.Core.CRC32.ComputeIntWithCheck(columns[2])); // スピーカーアイコン表示で使用するキャラクターID
					m_datas[index_rows] = dataPack;

					index_rows++;
				}
			}
			catch (System.Exception)
			{
				throw;
			}
		}

	}
}
