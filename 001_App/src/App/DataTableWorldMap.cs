using Rensaren.Tool.DataTable;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using UnityEngine;

using Rensaren.Core;

using ID = App.DataTableWorldMap.ID;

namespace App
{

/// <summary>
/// Table of world map routes, each holding one index.
/// </summary>
public class DataTableWorldMap : BaseClass<DataTableWorldMap, DataTableWorldMap.DataPack, ID, DataTableWorldMap.EnumCompare>
{
	[Serializable, StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct DataPack
	{
		public System.Int32 index;
		public DataPack(System.Int32 _index)
		{
			index = _index;
		}
	};

	/// <summary>
	/// Values are the checksums of the member names, matching the keys computed in the loader.
	/// </summary>
	public enum ID
	{
		NONE = 1225125243,
		Outbound = -665831976,
		Return = -1607321031,
	}

	public class EnumCompare : IEqualityComparer<ID>
	{
		public bool Equals(ID x, ID y) => x == y;
		public int GetHashCode(ID obj) => (int) obj;
	}

	/// <summary>
	/// Editor only; removed from builds where UNITY_EDITOR is undefined.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public void SetDataFromTableDataPack(List<List<string>> rows)
	{
		var ids = new HashSet<uint>();
		m_keys = new ID[rows.Count];
		m_datas = new DataPack[rows.Count];

		var index = 0;
		var noneCrc32 = CRC32.ComputeWithCheck("NONE");
		try
		{
			foreach (List<string> row in rows)
			{
				var  id       = row[0];

				var idCrc32   = CRC32.ComputeWithCheck(id);
				m_keys[index] = (ID) idCrc32;

				// A duplicate ID throws; the catch logs it and leaves the rest of the arrays at their
				// defaults.
				ExceptionCheck.Argument(ids.Add(idCrc32), "重複したIDが使用されています[{0}][{1}]", idCrc32, id);

				// Column 1 must parse as an Int32; otherwise Convert throws and loading stops
				// with a logged error.
				var dataPack = new DataPack(
					Convert.ToInt32(row[1]));
				m_datas[index] = dataPack;

				index++;
			}
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogException(e);
		}
	}
}

} // namespace App
