/*
 * Maps menu character IDs, each the CRC32 of a name string, to packs holding an actor ID, a name
 * text ID and a weapon flag. SetDataFromTableDataPack fills m_keys and m_datas at the same index,
 * so key i describes pack i; calls to it compile away unless UNITY_EDITOR is defined.
 */
using System.Runtime.InteropServices;

namespace App
{
	public class DataTableMenuCharacter : Rensaren.Tool.DataTable.BaseClass<DataTableMenuCharacter, DataTableMenuCharacter.DataPack, DataTableMenuCharacter.ID, DataTableMenuCharacter.EnumCompare>
	{
		/// <summary>
		/// ID
		/// </summary>
		public enum ID : int
		{
			NONE = 1225125243,
			/// <summary>
			/// 鳥居ツムギ
			/// </summary>
			Tsumugi = 1943446515,
			/// <summary>
			/// 弓井イリヤ
			/// </summary>
			Iyo = -1543843541,
			/// <summary>
			/// 薙峰ネル
			/// </summary>
			Hagane = -539375092,
			/// <summary>
			/// 宵宮コリン
			/// </summary>
			Komimi = -1521964809,
			/// <summary>
			/// 山星グレイン
			/// </summary>
			Nobunaga = -769622051,
			/// <summary>
			/// 宮滝セレス
			/// </summary>
			Takeda = 462435099,
			/// <summary>
			/// 上杉サクラン
			/// </summary>
			Uesugi = -1993260657,
		}

		/// <summary>
		/// ソート用比較クラス
		/// </summary>
		public class EnumCompare : System.Collections.Generic.IEqualityComparer<DataTableMenuCharacter.ID>
		{
			public bool Equals(DataTableMenuCharacter.ID x, DataTableMenuCharacter.ID y)
			{
				return (x == y);
			}

			/// <summary>
			/// The enum value is already a CRC32, so it serves directly as the hash, consistent
			/// with Equals.
			/// </summary>
			public int GetHashCode(DataTableMenuCharacter.ID obj)
			{
				return (int)obj;
			}
		}

		/// <summary>
		/// データ
		/// </summary>
		[System.Serializable]
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public struct DataPack
		{
			/// <summary>
			/// 販促カードUIに出すキャラクターのアクターID
			/// </summary>
			public int actorID;
			/// <summary>
			/// 販促カードUIに表示する名前テキストのID
			/// </summary>
			public int nameTextID;
			/// <summary>
			/// 役者の武器が固有武器かどうか
			/// </summary>
			public bool isWeaponIntrinsic;
			public DataPack(int _actorID, int _nameTextID, bool _isWeaponIntrinsic)
			{
				this.actorID = _actorID;
				this.nameTextID = _nameTextID;
				this.isWeaponIntrinsic = _isWeaponIntrinsic;
			}
		}

		/// <summary>
		/// SetDataFromTableDataPack
		/// </summary>
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void SetDataFromTableDataPack(System.Collections.Generic.List<System.Collections.Generic.List<string>> rows)
		{
			System.Collections.Generic.HashSet<System.UInt32> keyCheck = new System.Collections.Generic.HashSet<System.UInt32>();
			m_keys = new ID[rows.Count];
			m_datas = new DataPack[rows.Count];

			int index = 0;
			System.UInt32 noneKeyCrc = Rensaren.Core.CRC32.ComputeWithCheck(@"NONE");

			try
			{
				foreach (var row in rows)
				{
				
					var id =  row[0];
					// Casting the unsigned CRC to the int-based ID keeps its bits, so a CRC above
					// int.MaxValue becomes a negative ID, as with several members above.
					var key = Rensaren.Core.CRC32.ComputeWithCheck(id);
					m_keys[index] = (ID)key;
					// HashSet.Add returns false for a repeated CRC, and that result goes to the
					// argument check with the key and id text.
					Rensaren.Core.ExceptionCheck.Argument(keyCheck.Add(key), "重複したIDが使用されています[{0}][{1}]", key, id);
				
					// Columns 1 and 2 are hashed, not parsed as numbers; Convert.ToBoolean accepts
					// "True" or "False" in any case and throws FormatException otherwise.
					var data = new DataPack(
						Rensaren.Core.CRC32.ComputeIntWithCheck(row[1]),
						Rensaren.Core.CRC32.ComputeIntWithCheck(row[2]),
						System.Convert.ToBoolean(row[3])
					);
					m_datas[index] = data;
					++index;
				}
			}
			catch(System.Exception)
			{
				throw;
			}

		}
	}
}
