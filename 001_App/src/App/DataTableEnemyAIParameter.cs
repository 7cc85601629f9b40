/*
 * Stores enemy AI parameter rows keyed by an ID enum, as two parallel arrays, m_keys and m_datas,
 * filled by SetDataFromTableDataPack. That loader runs only in editor builds and reads spreadsheet
 * rows of strings. It turns each row's first cell into an ID through CRC32 and converts the
 * remaining 97 cells into a DataPack. A DataPack holds ten scalar values, five float arrays of
 * lengths 4, 20, 20, 20 and 20, and three hashed condition IDs. The input row order becomes the
 * index order of both arrays. EnumCompare is passed to BaseClass as its comparer type for ID.
 */
using UnityEngine;
using System.Collections.Generic;
using Rensaren.Tool.DataTable;
using Rensaren.Core;
using Cysharp.Threading.Tasks;

namespace App
{
	/// <summary>
	/// DataTableEnemyAIParameter
	/// 敵AI右パラメータ.xlsx の 敵AI　の  SearchType～ThinkParameterThresholdB3
	/// </summary>
	public class DataTableEnemyAIParameter : BaseClass<DataTableEnemyAIParameter, DataTableEnemyAIParameter.DataPack, DataTableEnemyAIParameter.ID, DataTableEnemyAIParameter.EnumCompare>
	{
		#region Enum
		/// <summary>
		/// ID
		/// </summary>
		public enum ID
		{
			/// <summary>
			/// Loaded keys are the CRC32 of each row's first cell, cast to ID. A row therefore
			/// corresponds to a member only when that cast result equals the member's value.
			/// </summary>
			NONE = 1225125243,
			DUMMY = -1197461361,
			ENEMY_ZAKO_0000_A_LV1 = 559129427,
			ENEMY_ZAKO_0000_B_LV1 = 1727256963,
			ENEMY_ZAKO_0000_C_LV1 = 1536421939,
			ENEMY_ZAKO_0001_A_LV1 = -2027640601,
			ENEMY_ZAKO_0001_A_LV2 = 506329437,
			ENEMY_ZAKO_0001_A_LV3 = 1764411851,
			ENEMY_ZAKO_0001_B_LV1 = -1065037257,
			ENEMY_ZAKO_0001_B_LV2 = 1502446477,
			ENEMY_ZAKO_0001_B_LV3 = 780841755,
			ENEMY_ZAKO_0001_C_LV1 = -35325049,
			ENEMY_ZAKO_0001_C_LV2 = 1693297213,
			ENEMY_ZAKO_0001_C_LV3 = 334142123,
			ENEMY_ZAKO_0002_A_LV1 = -1228098950,
			ENEMY_ZAKO_0002_A_LV2 = 801498048,
			ENEMY_ZAKO_0002_A_LV3 = 1489163094,
			ENEMY_ZAKO_0002_B_LV1 = -244528982,
			ENEMY_ZAKO_0002_B_LV2 = 1751488784,
			ENEMY_ZAKO_0002_B_LV3 = 526559622,
			ENEMY_ZAKO_0002_C_LV1 = -871571174,
			ENEMY_ZAKO_0002_C_LV2 = 1426436256,
			ENEMY_ZAKO_0002_C_LV3 = 570589238,
			ENEMY_ZAKO_0003_A_LV1 = 280738254,
			ENEMY_ZAKO_0003_A_LV2 = -1984763788,
			ENEMY_ZAKO_0003_A_LV3 = -21636894,
			ENEMY_ZAKO_0003_B_LV1 = 1461437214,
			ENEMY_ZAKO_0003_B_LV2 = -837643612,
			ENEMY_ZAKO_0003_B_LV3 = -1189764558,
			ENEMY_ZAKO_0003_C_LV1 = 1786505902,
			ENEMY_ZAKO_0003_C_LV2 = -210584812,
			ENEMY_ZAKO_0003_C_LV3 = -2072671358,
			ENEMY_ZAKO_0003_D_LV1 = -665110850,
			ENEMY_ZAKO_0003_D_LV2 = 1095919364,
			ENEMY_ZAKO_0003_D_LV3 = 911562642,
			ENEMY_ZAKO_0004_D_LV1 = 503056432,
			ENEMY_ZAKO_0004_D_LV2 = -2064295542,
			ENEMY_ZAKO_0004_D_LV3 = -202217188,
			ENEMY_CHIEF_0001_A_LV1 = -247868822,
			ENEMY_CHIEF_0001_A_LV2 = 1748009936,
			ENEMY_CHIEF_0001_A_LV3 = 523744070,
			ENEMY_CHIEF_0002_A_LV1 = -1059993353,
			ENEMY_CHIEF_0002_A_LV2 = 1507367245,
			ENEMY_CHIEF_0002_A_LV3 = 786409947,
			ENEMY_CHIEF_0003_A_LV1 = 1722204995,
			ENEMY_CHIEF_0003_A_LV2 = -5270791,
			ENEMY_CHIEF_0003_A_LV3 = -2002214289,
			ENEMY_CHIEF_0005_A_LV1 = 91682425,
			ENEMY_CHIEF_0005_A_LV2 = -1669355581,
			ENEMY_CHIEF_0005_A_LV3 = -344418475,
			ENEMY_CHIEF_0006_A_LV1 = 882830564,
			ENEMY_CHIEF_0006_A_LV2 = -1382564514,
			ENEMY_CHIEF_0006_A_LV3 = -628060728,
			ENEMY_CHIEF_0004_A_LV1 = -1560150579,
			ENEMY_CHIEF_0004_A_LV2 = 973646967,
			ENEMY_CHIEF_0004_A_LV3 = 1292868833,
			ENEMY_CHIEF_0007_A_LV1 = -1830164656,
			ENEMY_CHIEF_0007_A_LV2 = 199276266,
			ENEMY_CHIEF_0007_A_LV3 = 2095548028,
			ENEMY_CHIEF_0007_B_LV1 = -716595840,
			ENEMY_CHIEF_0007_B_LV2 = 1279315002,
			ENEMY_CHIEF_0007_B_LV3 = 994573484,
			ENEMY_CHIEF_0007_C_LV1 = -399920080,
			ENEMY_CHIEF_0007_C_LV2 = 1897981322,
			ENEMY_CHIEF_0007_C_LV3 = 103273756,
			ENEMY_BOSS_0001_A_LV1 = 541227877,
			ENEMY_BOSS_0002_A_LV1 = 296378872,
			ENEMY_BOSS_0002_B_LV1 = 1443502888,
			ENEMY_BOSS_0003_A_LV1 = -1210226100,
			ENEMY_BOSS_0003_A_LV2 = 785660918,
			ENEMY_BOSS_0003_A_LV3 = 1507003232,
			ENEMY_BOSS_0003_A_LV4 = -944267581,
			ENEMY_BOSS_0004_A_LV1 = 1920619714,
			ENEMY_BOSS_0004_A_LV2 = -344783496,
			ENEMY_BOSS_0004_A_LV3 = -1670105618,
			ENEMY_BOSS_0004_A_LV4 = 34644045,
		}
		#endregion

		#region Struct
		/// <summary>
		/// DataPack
		/// </summary>
		[System.Serializable()]
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Ansi, Pack = 4)]
		public struct DataPack
		{
			/// <summary>
			/// 索敵タイプ
			/// </summary>
			public int searchType;
			/// <summary>
			/// 索敵範囲_距離[m]
			/// </summary>
			public float searchLength;
			/// <summary>
			/// 索敵範囲_角度
			/// </summary>
			public float searchAngle;
			/// <summary>
			/// 距離ランク_近距離
			/// </summary>
			public float shortRange;
			/// <summary>
			/// 距離ランク_中距離
			/// </summary>
			public float middleRange;
			/// <summary>
			/// 距離ランク_遠距離
			/// </summary>
			public float longRange;
			/// <summary>
			/// 行動範囲_エリア遷移！直線上がない				初期位置
			/// </summary>
			public float activeRangeInit;
			/// <summary>
			/// 行動範囲_エリア遷移！直線状がない				プレイヤー
			/// </summary>
			public float activeRangePlayer;
			/// <summary>
			/// 逃げ_走る距離[m]
			/// </summary>
			public float runLengthMax;
			/// <summary>
			/// 逃げ_走る終了距離
			/// </summary>
			public float runReachedRange;
			/// <summary>
			/// 頻度_レート分母
			/// </summary>
			public float[] rateDenominator;
			/// <summary>
			/// 頻度_近1
			/// </summary>
			public float[] rateShort;
			/// <summary>
			/// 頻度_中1
			/// </summary>
			public float[] rateMiddle;
			/// <summary>
			/// 頻度_遠1
			/// </summary>
			public float[] rateLong;
			/// <summary>
			/// 頻度_前動作1	//No.6に変更
			/// </summary>
			public float[] rateMoveRun;
			/// <summary>
			/// 条件ID_1
			/// </summary>
			public int[] thinkParameterID;
			/// <summary>
			/// Neither this constructor nor the struct checks the array lengths. Only the loader
			/// fixes them, at 4, 20, 20, 20, 20 and 3 elements.
			/// </summary>
			public DataPack(
				int _searchType,
				float _searchLength,
				float _searchAngle,
				float _shortRange,
				float _middleRange,
				float _longRange,
				float _activeRangeInit,
				float _activeRangePlayer,
				float _runLengthMax,
				float _runReachedRange,
				float[] _rateDenominator,
				float[] _rateShort,
				float[] _rateMiddle,
				float[] _rateLong,
				float[] _rateMoveRun,
				int[] _thinkParameterID
			)
			{
				searchType = _searchType;
				searchLength = _searchLength;
				searchAngle = _searchAngle;
				shortRange = _shortRange;
				middleRange = _middleRange;
				longRange = _longRange;
				activeRangeInit = _activeRangeInit;
				activeRangePlayer = _activeRangePlayer;
				runLengthMax = _runLengthMax;
				runReachedRange = _runReachedRange;
				// The array parameters are assigned, not copied. The struct shares them with the
				// caller, and copying a DataPack copies only the references.
				rateDenominator = _rateDenominator;
				rateShort = _rateShort;
				rateMiddle = _rateMiddle;
				rateLong = _rateLong;
				rateMoveRun = _rateMoveRun;
				thinkParameterID = _thinkParameterID;
			}
		}
		#endregion

		#region Method
		/// <summary>
		/// SetDataFromTableDataPack
		/// </summary>
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void SetDataFromTableDataPack(
			List<List<string>> rows
		)
		{
			// 重複チェック用
			HashSet<uint> tmpSet = new HashSet<uint>();

			// リソース確保
			m_keys = new ID[rows.Count];
			// Both arrays are replaced and sized to rows.Count. An empty list yields zero-length
			// arrays, and the loop body never runs. Because of the Conditional attribute, calls to
			// this method are compiled out when UNITY_EDITOR is undefined.
			m_datas = new DataPack[rows.Count];

			// The index shared by m_keys and m_datas. It advances only after both slots for a row
			// are written, so the two arrays stay aligned by position.
			int cnt = 0;
			uint noneHash = CRC32.ComputeWithCheck("NONE");
			try
			{
				// Rows are read in list order. Each row needs at least 98 cells, indexed 0 to 97.
				// A shorter row throws ArgumentOutOfRangeException at its first missing index, and
				// any extra cells are ignored.
				foreach (List<string> row in rows)
				{
					string key = row[0];
		
					uint hash = CRC32.ComputeWithCheck(key);
		
					// The explicit uint-to-int enum conversion keeps the bits. A hash of
					// 0x80000000 or above therefore becomes a negative member value; for example,
					// 0x80000000 becomes -2147483648.
					m_keys[cnt] = (ID)hash;
					// HashSet.Add returns false for a hash that has already been seen, and the
					// check receives that false. A CRC32 collision between two different key
					// strings is reported the same way as a repeated key. The key is already
					// written to m_keys before this check.
					ExceptionCheck.Argument(tmpSet.Add(hash),"重複したIDが使用されています[{0}][{1}]", hash, key);
		
					// Column layout: 1 is an int, 2 to 10 are scalar floats, 11 to 14 are
					// rateDenominator, 15 to 34 rateShort, 35 to 54 rateMiddle, 55 to 74 rateLong,
					// 75 to 94 rateMoveRun, and 95 to 97 are hashed condition IDs.
					// Convert.ToSingle(string) parses with the current culture. It throws
					// FormatException on empty or non-numeric text and returns 0 for null.
					// Convert.ToInt32 throws on "1.5" but accepts "3".
					var data = new DataPack(
						System.Convert.ToInt32(row[1]), // 索敵タイプ
						System.Convert.ToSingle(row[2]), // 索敵範囲_距離[m]
						System.Convert.ToSingle(row[3]), // 索敵範囲_角度
						System.Convert.ToSingle(row[4]), // 距離ランク_近距離
						System.Convert.ToSingle(row[5]), // 距離ランク_中距離
						System.Convert.ToSingle(row[6]), // 距離ランク_遠距離
						System.Convert.ToSingle(row[7]), // 行動範囲_エリア遷移！直線上がない				初期位置
						System.Convert.ToSingle(row[8]), // 行動範囲_エリア遷移！直線状がない				プレイヤー
						System.Convert.ToSingle(row[9]), // 逃げ_走る距離[m]
						System.Convert.ToSingle(row[10]), // 逃げ_走る終了距離
						new float[]
						{
							System.Convert.ToSingle(row[11]), // 頻度_レート分母
							System.Convert.ToSingle(row[12]), // 頻度_____
							System.Convert.ToSingle(row[13]), // 頻度_____
							System.Convert.ToSingle(row[14]), // 頻度_____
						},
						new float[]
						{
							System.Convert.ToSingle(row[15]), // 頻度_近1
							System.Convert.ToSingle(row[16]), // 頻度_近2
							System.Convert.ToSingle(row[17]), // 頻度_近3
							System.Convert.ToSingle(row[18]), // 頻度_近4
							System.Convert.ToSingle(row[19]), // 頻度_近5
							System.Convert.ToSingle(row[20]), // 頻度_近6
							System.Convert.ToSingle(row[21]), // 頻度_近7
							System.Convert.ToSingle(row[22]), // 頻度_近8
							System.Convert.ToSingle(row[23]), // 頻度_近9
							System.Convert.ToSingle(row[24]), // 頻度_近10
							System.Convert.ToSingle(row[25]), // 頻度_近11
							System.Convert.ToSingle(row[26]), // 頻度_近12
							System.Convert.ToSingle(row[27]), // 頻度_近13
							System.Convert.ToSingle(row[28]), // 頻度_近14
							System.Convert.ToSingle(row[29]), // 頻度_近15
							System.Convert.ToSingle(row[30]), // 頻度_近16
							System.Convert.ToSingle(row[31]), // 頻度_近17
							System.Convert.ToSingle(row[32]), // 頻度_近18
							System.Convert.ToSingle(row[33]), // 頻度_近19
							System.Convert.ToSingle(row[34]), // 頻度_近20
						},
						new float[]
						{
							System.Convert.ToSingle(row[35]), // 頻度_中1
							System.Convert.ToSingle(row[36]), // 頻度_中2
							System.Convert.ToSingle(row[37]), // 頻度_中3
							System.Convert.ToSingle(row[38]), // 頻度_中4
							System.Convert.ToSingle(row[39]), // 頻度_中5
							System.Convert.ToSingle(row[40]), // 頻度_中6
							System.Convert.ToSingle(row[41]), // 頻度_中7
							System.Convert.ToSingle(row[42]), // 頻度_中8
							System.Convert.ToSingle(row[43]), // 頻度_中9
							System.Convert.ToSingle(row[44]), // 頻度_中10
							System.Convert.ToSingle(row[45]), // 頻度_中11
							System.Convert.ToSingle(row[46]), // 頻度_中12
							System.Convert.ToSingle(row[47]), // 頻度_中13
							System.Convert.ToSingle(row[48]), // 頻度_中14
							System.Convert.ToSingle(row[49]), // 頻度_中15
							System.Convert.ToSingle(row[50]), // 頻度_中16
							System.Convert.ToSingle(row[51]), // 頻度_中17
							System.Convert.ToSingle(row[52]), // 頻度_中18
							System.Convert.ToSingle(row[53]), // 頻度_中19
							System.Convert.ToSingle(row[54]), // 頻度_中20
						},
						new float[]
						{
							System.Convert.ToSingle(row[55]), // 頻度_遠1
							System.Convert.ToSingle(row[56]), // 頻度_遠2
							System.Convert.ToSingle(row[57]), // 頻度_遠3
							System.Convert.ToSingle(row[58]), // 頻度_遠4
							System.Convert.ToSingle(row[59]), // 頻度_遠5
							System.Convert.ToSingle(row[60]), // 頻度_遠6
							System.Convert.ToSingle(row[61]), // 頻度_遠7
							System.Convert.ToSingle(row[62]), // 頻度_遠8
							System.Convert.ToSingle(row[63]), // 頻度_遠9
							System.Convert.ToSingle(row[64]), // 頻度_遠10
							System.Convert.ToSingle(row[65]), // 頻度_遠11
							System.Convert.ToSingle(row[66]), // 頻度_遠12
							System.Convert.ToSingle(row[67]), // 頻度_遠13
							System.Convert.ToSingle(row[68]), // 頻度_遠14
							System.Convert.ToSingle(row[69]), // 頻度_遠15
							System.Convert.ToSingle(row[70]), // 頻度_遠16
							System.Convert.ToSingle(row[71]), // 頻度_遠17
							System.Convert.ToSingle(row[72]), // 頻度_遠18
							System.Convert.ToSingle(row[73]), // 頻度_遠19
							System.Convert.ToSingle(row[74]), // 頻度_遠20
						},
						new float[]
						{
							System.Convert.ToSingle(row[75]), // 頻度_前動作1	//No.6に変更
							System.Convert.ToSingle(row[76]), // 頻度_前動作2	//No.7に変更
							System.Convert.ToSingle(row[77]), // 頻度_前動作3	//No.8に変更
							System.Convert.ToSingle(row[78]), // 頻度_前動作4	//No.9に変更
							System.Convert.ToSingle(row[79]), // 頻度_前動作5	//No.10に変更
							System.Convert.ToSingle(row[80]), // 頻度_前動作6	//No.11に変更
							System.Convert.ToSingle(row[81]), // 頻度_前動作7	//No.12に変更
							System.Convert.ToSingle(row[82]), // 頻度_前動作8	//No.13に変更
							System.Convert.ToSingle(row[83]), // 頻度_前動作9	//No.14に変更
							System.Convert.ToSingle(row[84]), // 頻度_前動作10	//No.15に変更
							System.Convert.ToSingle(row[85]), // 頻度_前動作11	//No.16に変更
							System.Convert.ToSingle(row[86]), // 頻度_前動作12	//No.17に変更
							System.Convert.ToSingle(row[87]), // 頻度_前動作13	//No.18に変更
							System.Convert.ToSingle(row[88]), // 頻度_前動作14	//No.19に変更
							System.Convert.ToSingle(row[89]), // 頻度_前動作15	//No.20に変更
							System.Convert.ToSingle(row[90]), // 頻度_前動作16
							System.Convert.ToSingle(row[91]), // 頻度_前動作17
							System.Convert.ToSingle(row[92]), // 頻度_前動作18
							System.Convert.ToSingle(row[93]), // 頻度_前動作19
							System.Convert.ToSingle(row[94]), // 頻度_前動作20
						},
						new int[]
						{
							CRC32.ComputeIntWithCheck(row[95]), // 条件ID_1
							CRC32.ComputeIntWithCheck(row[96]), // 条件ID_2
							CRC32.ComputeIntWithCheck(row[97]), // 条件ID_3
						}
					);
					// The DataPack is stored only after every cell has converted. If a conversion
					// fails, m_datas[cnt] keeps its default value while m_keys[cnt] already holds
					// the row's key.
					m_datas[cnt] = data;
		
					cnt++;
				}
		
			}
			catch (System.Exception)
			{
				// A bare rethrow keeps the original stack trace. After any failure, only the slots
				// before index cnt hold loaded rows, and the later slots keep default values.
				throw;
			}
		}
		#endregion

		#region EnumCompare
		/// <summary>
		/// EnumCompare
		/// </summary>
		public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
		{
			/// <summary>
			/// Two IDs are equal exactly when their underlying int values match.
			/// </summary>
			public bool Equals(ID x, ID y)
			{
				return x == y;
			}
		
			public int GetHashCode(ID obj)
			{
				// The hash is the member's own int value; for example, ENEMY_BOSS_0001_A_LV1
				// hashes to 541227877. Loaded keys are CRC32 results, so these values are already
				// spread across the int range.
				return (int)obj;
			}
		}
		#endregion
	}
}
