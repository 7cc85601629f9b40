/*
 * Builds a lookup table from rows of text columns: each row's first column is hashed with CRC32 to
 * make its ID key, and the next four columns become a DataPack stored at the same index. Keys and
 * data land in the parallel arrays m_keys and m_datas, filled in row order. The ID enum names
 * fixed integer key values, and EnumCompare lets ID be used as a dictionary key by comparing and
 * hashing its integer value.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace App
{
/// <summary>
/// データテーブル[ActEffectSwap]
/// </summary>
public class DataTableActEffectSwap :
	Rensaren.Tool.DataTable.BaseClass<DataTableActEffectSwap, DataTableActEffectSwap.DataPack, DataTableActEffectSwap.ID, DataTableActEffectSwap.EnumCompare>
{
	//-------------------------------------------------------------
	/// <summary>
	/// EditorTool専用
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public void SetDataFromTableDataPack(List<List<string>> rows)
	{
		// Holds every hash seen so far, so a repeated key text, or two texts with the same CRC32,
		// is caught on its second row.
		var xCheck = new HashSet<uint>();
		// Both arrays are sized to the row count and filled at the same index, so m_keys[i] always
		// pairs with m_datas[i].
		m_keys = new ID[rows.Count];
		m_datas = new DataPack[rows.Count];

		var xIndex = 0;
		var xCrcNone = Rensaren.Core.CRC32.ComputeWithCheck("NONE");

		try
		{
			foreach (var xColumn in rows)
			{
				var xKey = xColumn[0];
				var xCrc = Rensaren.Core.CRC32.ComputeWithCheck(xKey);
				m_keys[xIndex] = (ID)xCrc;

				// HashSet.Add returns false when the hash is already present, which makes the
				// check raise with the hash and the key text.
				Rensaren.Core.ExceptionCheck.Argument(xCheck.Add(xCrc), "重複したIDが使用されています[{0}][{1}]", xCrc, xKey);
		
				// Column 1 must be decimal integer text, because Convert.ToInt32 throws otherwise;
				// columns 2 to 4 are stored as hashes of their text.
				var xData = new DataPack(
					System.Convert.ToInt32(xColumn[1]),
					Rensaren.Core.CRC32.ComputeIntWithCheck(xColumn[2]),
					Rensaren.Core.CRC32.ComputeIntWithCheck(xColumn[3]),
					Rensaren.Core.CRC32.ComputeIntWithCheck(xColumn[4])
				);
				m_datas[xIndex] = xData;

				++xIndex;
			}
		}
		catch (System.Exception)
		{
			// Rethrowing keeps the original stack trace, and the slots filled before the failing
			// row stay in both arrays.
			throw;
		}
	}

//-------------------------------------------------------------
// Pack
//-------------------------------------------------------------
	[System.Serializable]
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct DataPack
	{
		/// <summary>
		/// Sequential layout with Pack = 4 keeps the four ints in declared order with 4-byte
		/// alignment.
		/// </summary>
		public int swapType;
		public int spSkillFire;
		public int spSkillIce;
		public int spSkillElectric;
		public DataPack(int _swapType, int _spSkillFire, int _spSkillIce, int _spSkillElectric)
		{
			swapType = _swapType;
			spSkillFire = _spSkillFire;
			spSkillIce = _spSkillIce;
			spSkillElectric = _spSkillElectric;
		}
	}
//-------------------------------------------------------------
// ENUM
//-------------------------------------------------------------
	public enum ID
	{
		NONE = 1225125243,
		EFF_PLAYER_WEAPON = -1799324676,
		EFF_PLAYER_WEAPON2 = -1370832831,
		EFF_PLAYER_WEAPON3 = -649203497,
		EFF_PLAYER_WEAPON4 = 1193895284,
		EFF_PLAYER_SLASH1 = -1879302232,
		EFF_PLAYER_SLASH2 = 385175058,
		EFF_PLAYER_SLASH2_2 = 1572669525,
		EFF_PLAYER_STAB1 = 2034676275,
		EFF_PLAYER_STAB1_2 = 1697238066,
		EFF_PLAYER_MOVE = -1372415466,
		EFF_PLAYER_STAB1_3 = 305069220,
		EFF_PLAYER_STAB1_4 = -1941280505,
		EFF_PLAYER_STAB2 = -531635319,
		EFF_PLAYER_STAB2_2 = 1735357035,
		EFF_PLAYER_MOVE2 = -290506298,
		EFF_PLAYER_STAB2_3 = 275268349,
		EFF_PLAYER_BEAT1 = -788821716,
		EFF_PLAYER_STAB2_4 = -1911761058,
		EFF_PLAYER_SLASH2_3 = 716847299,
		EFF_PLAYER_SLASH2_4 = -1260475040,
		EFF_PLAYER_PARRY_ATTACK = -1972487267,
	}


//-------------------------------------------------------------
// 簡易Equals定義
//-------------------------------------------------------------
	public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
	{
		public bool Equals(ID x, ID y)
		{
			return x == y;
		}
		/// <summary>
		/// Equal IDs have equal integer values, so they always produce equal hashes, as Equals
		/// requires.
		/// </summary>
		public int GetHashCode(ID obj)
		{
			return (int)obj;
		}
	}
}
}
