using Rensaren.Tool.DataTable;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

using Rensaren.Core;

using ID = App.DataTableWeaponDisplayParameter.ID;

namespace App
{

public partial class DataTableWeaponDisplayParameter : BaseClass<DataTableWeaponDisplayParameter, DataTableWeaponDisplayParameter.DataPack, ID, DataTableWeaponDisplayParameter.EnumCompare>
{
    /// <summary>
    /// Member values are the checksums of their names, so keys built from row IDs cast straight to
    /// these members.
    /// </summary>
    public enum ID
    {
		NONE = 1225125243,
		AttackPower = 1189679237,
		HP = 303203846,
		StunPower = -1525957016,
		ElementalPower = -558753672,
		SkillA = 441074374,
		SkillB = -2092756100,
		SkillC = -196860950,
		SkillD = 1780528713,
    }

	public class EnumCompare : IEqualityComparer<ID>
	{
		public bool Equals(ID x, ID y) => x == y;
		public int GetHashCode(ID obj) => (int) obj;
	}

	/// <summary>
	/// Editor only. Fills keys alone, with no data array; only column 0 is read.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public void SetDataFromTableDataPack(List<List<string>> rows)
	{
		var ids = new HashSet<uint>();
		m_keys = new ID[rows.Count];
		int index;

		index = 0;
		var noneCrc32 = CRC32.ComputeWithCheck("NONE");
		try
		{
			foreach (List<string> row in rows)
			{
				var  id       = row[0];

				var idCrc32   = CRC32.ComputeWithCheck(id);
				m_keys[index] = (ID) idCrc32;

				// A duplicate throws, which stops loading at that row and is passed on to
				// the caller.
				ExceptionCheck.Argument(ids.Add(idCrc32), "重複したIDが使用されています[{0}][{1}]", idCrc32, id);

				index++;
			}
		}
		catch (Exception)
		{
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

} // namespace App
