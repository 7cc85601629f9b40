using System.Runtime.InteropServices;

namespace App
{
	/// <summary>
	/// ローカライズサブキーデータ
	/// </summary>
	public class DataTableLocalizedAsset : Rensaren.Tool.DataTable.BaseClass<DataTableLocalizedAsset, DataTableLocalizedAsset.DataPack, DataTableLocalizedAsset.ID, DataTableLocalizedAsset.EnumCompare>
	{
		/// <summary>
		/// ID
		/// </summary>
		public enum ID : int
		{
			/// <summary>
			/// Every value in this enum must equal the 32-bit hash of the spreadsheet ID text, cast
			/// to int. SetDataFromTableDataPack builds keys that way, so a renamed member or a
			/// changed value no longer matches the row it was generated from.
			/// </summary>
			NONE = 1225125243,
			/// <summary>
			/// VTutorialTitle02
			/// </summary>
			ScreenTitle_Camp = 1917647885,
			/// <summary>
			/// VTutorialTitle01
			/// </summary>
			ScreenTitle_Mission = 1318739356,
			/// <summary>
			/// VTutorialTitle03
			/// </summary>
			ScreenTitle_Equipment = 995494382,
			/// <summary>
			/// VTutorialTitle03
			/// </summary>
			ScreenTitle_Album = 1631845100,
			/// <summary>
			/// VTutorialTitle02
			/// </summary>
			ScreenTitle_Options = 248010023,
			/// <summary>
			/// VTutorialTitle03
			/// </summary>
			ScreenTitle_SaveData = 471385516,
			/// <summary>
			/// VTutorialTitle04
			/// </summary>
			ScreenTitle_Tutorial = 274964910,
			/// <summary>
			/// VBattleResultTitle
			/// </summary>
			ScreenTitle_BattleResult = 1078847452,
			/// <summary>
			/// VPauseTitle
			/// </summary>
			ScreenTitle_Pause = -1891563966,
			/// <summary>
			/// キャラクタービューワー
			/// </summary>
			ScreenTitle_CharacterViewer = -194237079,
			/// <summary>
			/// DifficultyIcon_Normal
			/// </summary>
			DifficultyIcon_Normal = -1361282838,
			/// <summary>
			/// DifficultyIcon_Hard
			/// </summary>
			DifficultyIcon_Hard = 1275073270,
			/// <summary>
			/// DifficultyIcon_Demonic
			/// </summary>
			DifficultyIcon_Demonic = 2108755961,
			/// <summary>
			/// DifficultyLIstIcon_Normal
			/// </summary>
			DifficultyListIcon_Normal = 388800973,
			/// <summary>
			/// DifficultyLIstIcon_Hard
			/// </summary>
			DifficultyListIcon_Hard = 1216801468,
			/// <summary>
			/// DifficultyListIcon_Demonic
			/// </summary>
			DifficultyListIcon_Demonic = -670938549,
			/// <summary>
			/// サブミッションヘッダー キャラクターＡ
			/// </summary>
			SubMissionHeader_BuddyA = -185053600,
			/// <summary>
			/// サブミッションヘッダー キャラクターＢ
			/// </summary>
			SubMissionHeader_BuddyB = 1844518874,
			/// <summary>
			/// サブミッションヘッダー キャラクターＣ
			/// </summary>
			SubMissionHeader_BuddyC = 452341580,
			/// <summary>
			/// Standard_S(CS_0005_Sランク)
			/// </summary>
			RankIconStandard_S = -853336788,
			/// <summary>
			/// Standard_A(CZ_0004_Aランク)
			/// </summary>
			RankIconStandard_A = 1050307684,
			/// <summary>
			/// Standard_B(CT_0008_Bランク)
			/// </summary>
			RankIconStandard_B = -1483522594,
			/// <summary>
			/// Standard_C(CU_0008_Cランク)
			/// </summary>
			RankIconStandard_C = -795603640,
			/// <summary>
			/// Standard_D(CV_0008_Dランク)
			/// </summary>
			RankIconStandard_D = 1324390635,
			/// <summary>
			/// WoeldMap_S(QK_0008_EnemyRank)
			/// </summary>
			RankIconWorldMap_S = -767264829,
			/// <summary>
			/// WoeldMap_A(QK_0009_EnemyRank)
			/// </summary>
			RankIconWorldMap_A = 570230411,
			/// <summary>
			/// WoeldMap_B(QK_0010_EnemyRank)
			/// </summary>
			RankIconWorldMap_B = -1191946447,
			/// <summary>
			/// WoeldMap_C(QK_0011_EnemyRank)
			/// </summary>
			RankIconWorldMap_C = -806131801,
			/// <summary>
			/// WoeldMap_D(QK_0012_EnemyRank)
			/// </summary>
			RankIconWorldMap_D = 1368912388,
			/// <summary>
			/// サブランク スタイリッシュ
			/// </summary>
			SubRankIcon_Primary = -1371737273,
			/// <summary>
			/// サブランク グレイス
			/// </summary>
			SubRankIcon_Secondary = -1378253917,
			/// <summary>
			/// サブランク コモン
			/// </summary>
			SubRankIcon_Tertiary = 155158985,
			/// <summary>
			/// テロップ ミッション開始
			/// </summary>
			BattleTelop_Start = 1241031966,
			/// <summary>
			/// テロップ エキスパートミッション開始
			/// </summary>
			BattleTelop_StartEX = -610643655,
			/// <summary>
			/// テロップ ミッション成功
			/// </summary>
			BattleTelop_Clear = 858784151,
			/// <summary>
			/// テロップ ミッション失敗
			/// </summary>
			BattleTelop_Lose = 2108087800,
			/// <summary>
			/// ミッションタイトルロゴ
			/// </summary>
			TitleImage = 1566474991,
		}

		/// <summary>
		/// ソート用比較クラス
		/// </summary>
		public class EnumCompare : System.Collections.Generic.IEqualityComparer<DataTableLocalizedAsset.ID>
		{
			/// <summary>
			/// Two IDs are equal exactly when their int values match. The enum carries no other
			/// state.
			/// </summary>
			public bool Equals(DataTableLocalizedAsset.ID x, DataTableLocalizedAsset.ID y)
			{
				return (x == y);
			}

			/// <summary>
			/// The enum's int value is already a hash of the ID text, so it is returned unchanged
			/// as the hash code. Equal IDs always get equal codes, as the equality contract
			/// requires.
			/// </summary>
			public int GetHashCode(DataTableLocalizedAsset.ID obj)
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
			/// 日本語環境の時に参照するアドレス
			/// </summary>
			public string assetAddressJPN;
			/// <summary>
			/// 英語環境の時に参照するアドレス
			/// </summary>
			public string assetAddressENG;
			/// <summary>
			/// 中国語(繁体)環境の時に参照するアドレス　※現段階では未対応
			/// </summary>
			public string assetAddressCHT;
			/// <summary>
			/// 中国語(簡体)環境の時に参照するアドレス　※現段階では未対応
			/// </summary>
			public string assetAddressCHS;
			/// <summary>
			/// 韓国語環境の時に参照するアドレス　※現段階では未対応
			/// </summary>
			public string assetAddressKOR;
			/// <summary>
			/// Arguments follow the spreadsheet's column order: JPN, ENG, CHT, CHS, KOR. This is
			/// the same order the loader passes row[1] to row[5].
			/// </summary>
			public DataPack(string _assetAddressJPN, string _assetAddressENG, string _assetAddressCHT, string _assetAddressCHS, string _assetAddressKOR)
			{
				this.assetAddressJPN = _assetAddressJPN;
				this.assetAddressENG = _assetAddressENG;
				this.assetAddressCHT = _assetAddressCHT;
				this.assetAddressCHS = _assetAddressCHS;
				this.assetAddressKOR = _assetAddressKOR;
			}
		}

		/// <summary>
		/// SetDataFromTableDataPack
		/// </summary>
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void SetDataFromTableDataPack(System.Collections.Generic.List<System.Collections.Generic.List<string>> rows)
		{
			// This set collects every key seen so far in this load. HashSet.Add returns false for
			// a key that is already present, and that result drives the duplicate check below.
			System.Collections.Generic.HashSet<System.UInt32> keyCheck = new System.Collections.Generic.HashSet<System.UInt32>();
			// Keys and data are parallel arrays with one slot per row. Slot i of each array always
			// comes from row i, so both arrays must be sized from the same count.
			m_keys = new ID[rows.Count];
			m_datas = new DataPack[rows.Count];

			int index = 0;
			System.UInt32 noneKeyCrc = Rensaren.Core.CRC32.ComputeWithCheck(@"NONE");

			try
			{
				foreach (var row in rows)
				{
				
					// Column 0 holds the ID text. Each row must have at least six columns, because
					// columns 1 to 5 are read below.
					var id =  row[0];
					// Casting the unsigned hash to the int-backed enum is unchecked by default.
					// Hashes above int.MaxValue wrap to negative values, so 3000000000 becomes
					// -1294967296. This is why many members are negative.
					var key = Rensaren.Core.CRC32.ComputeWithCheck(id);
					m_keys[index] = (ID)key;
					// Two different ID texts that hash to the same value are treated as a
					// duplicate, the same as repeated text. The error message shows both the hash
					// and the text, so the clashing row can be found.
					Rensaren.Core.ExceptionCheck.Argument(keyCheck.Add(key), "重複したIDが使用されています[{0}][{1}]", key, id);
				
					var data = new DataPack(
						row[1],
						row[2],
						row[3],
						row[4],
						row[5]
					);
					m_datas[index] = data;
					// The index advances only after both arrays are written, so the two arrays
					// stay aligned row by row.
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
