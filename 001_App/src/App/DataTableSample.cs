/*
 * Defines a sample data table: a row struct with one field per column, an ID enum whose values are
 * CRC32 results, a comparer for those IDs, and an editor-only loader. The loader hashes column 0
 * of each row into an ID and rejects a CRC that appeared before. It converts the other columns by
 * fixed position into a DataPack and stores keys and rows at the same index of two parallel
 * arrays.
 */
#pragma warning disable 169
#pragma warning disable 414
#pragma warning disable 649

using UnityEngine;
using System;
using System.Collections.Generic;

using Rensaren.Tool;
using Rensaren.Core;

namespace App
{

	/// <summary>sample_data_table</summary>
	public class DataTableSample : Rensaren.Tool.DataTable.BaseClass<DataTableSample, DataTableSample.DataPack, DataTableSample.ID, DataTableSample.EnumCompare>
	{
		/// <summary>CSVから生成されるデータ構造体の Struct Layout Attribute を Pack=4 で上書きする</summary>
		[Serializable]
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
		public struct DataPack
		{
			/// <summary>
			/// Fields are filled from columns 1 to 17 in declaration order. value001 and value006
			/// hold CRC results of their cells, value017 holds the result of
			/// Uint32Color.ComputeWithCheck, and the rest are parsed or copied as-is.
			/// </summary>
			public System.Int32 value001;
			public System.Int32 value002;
			public System.UInt32 value004;
			public System.String value005;
			public System.Int32 value006;
			public System.Single value007;
			public System.Double value008;
			public System.Byte value009;
			public System.SByte value010;
			public System.Char value011;
			public System.Int16 value012;
			public System.UInt16 value013;
			public System.Int64 value014;
			public System.UInt64 value015;
			public System.Boolean value016;
			/// <summary>Uint32Color.ComputeWithCheck(value017)</summary>
			public System.UInt32 value017;
			public System.String value018;

			public DataPack(System.Int32 _value001, System.Int32 _value002, System.UInt32 _value004, System.String _value005, System.Int32 _value006, System.Single _value007, System.Double _value008, System.Byte _value009, System.SByte _value010, System.Char _value011, System.Int16 _value012, System.UInt16 _value013, System.Int64 _value014, System.UInt64 _value015, System.Boolean _value016, System.UInt32 _value017, System.String _value018)
			{
				this.value001 = _value001;
				this.value002 = _value002;
				this.value004 = _value004;
				this.value005 = _value005;
				this.value006 = _value006;
				this.value007 = _value007;
				this.value008 = _value008;
				this.value009 = _value009;
				this.value010 = _value010;
				this.value011 = _value011;
				this.value012 = _value012;
				this.value013 = _value013;
				this.value014 = _value014;
				this.value015 = _value015;
				this.value016 = _value016;
				this.value017 = _value017;
				this.value018 = _value018;
			}
		}
		/// <summary>
		/// Each value is the CRC32 of its name, so a row's ID is found by hashing its name text, as
		/// the loader does.
		/// </summary>
		public enum ID
		{
			NONE                 = 1225125243 , // CRC32.ComputeWithCheck("NONE")
			TEMP001              = -721499898 , // CRC32.ComputeWithCheck("TEMP001")
			TEMP002              = 1308072124 , // CRC32.ComputeWithCheck("TEMP002")
			TEMP003              = 988850218 , // CRC32.ComputeWithCheck("TEMP003")
			TEMP004              = -1533788791 , // CRC32.ComputeWithCheck("TEMP004")
		}

		/// <summary>不正な値のチェックを行う機能は必要に応じて各自実装して使用してください</summary>
		public class EnumCompare : IEqualityComparer<ID>
		{
			public bool Equals(ID x, ID y)
			{
				return x == y;
			}
			/// <summary>
			/// The hash is the enum's int value itself, which is already a CRC.
			/// </summary>
			public int GetHashCode(ID obj)
			{
				return (int)obj;
			}
		}

		/// <summary>HashSetで高速な独自比較処理を使用するため、管理クラス内の全てのIDをこの形式に一致させる必要があります</summary>
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void SetDataFromTableDataPack(List<List<string>> rows)
		{
			var hash_set = new HashSet<System.UInt32>();

			// Both arrays are sized to the row count before the loop. If row 3 of 5 fails, keys 0
			// to 2 are set, since the key is stored before the duplicate check, while rows 0 and 1
			// hold data and rows 2 to 4 stay default.
			m_keys = new ID[rows.Count];
			m_datas = new DataPack[rows.Count];

			int index = 0;
			uint none_uint = CRC32.ComputeWithCheck("NONE");
			try
			{
				foreach (var columns in rows)
				{
					var ID_str = columns[0];
					// The uint CRC is cast to the int-based enum, so large CRCs map to negative
					// IDs, as with TEMP001.
					var ID_crc32 = CRC32.ComputeWithCheck(ID_str);
					m_keys[index] = (DataTableSample.ID)ID_crc32;

					// A duplicate CRC, whether from a repeated name or a collision, is reported
					// here; when that throws, the fill stops and the catch below passes it to the caller.
					ExceptionCheck.Argument(hash_set.Add(ID_crc32), "重複したIDが使用されています[{0}][{1}]", ID_crc32, ID_str);

					// Column positions are fixed. A Convert call on malformed text throws, which
					// ends the load in the same way as a duplicate.
					DataTableSample.DataPack row_data = new DataPack(CRC32.ComputeIntWithCheck(columns[1]), System.Convert.ToInt32(columns[2]), System.Convert.ToUInt32(columns[3]), columns[4], CRC32.ComputeIntWithCheck(columns[5]), System.Convert.ToSingle(columns[6]), System.Convert.ToDouble(columns[7]), System.Convert.ToByte(columns[8]), System.Convert.ToSByte(columns[9]), System.Convert.ToChar(columns[10]), System.Convert.ToInt16(columns[11]), System.Convert.ToUInt16(columns[12]), System.Convert.ToInt64(columns[13]), System.Convert.ToUInt64(columns[14]), System.Convert.ToBoolean(columns[15]), Uint32Color.ComputeWithCheck(columns[16]), columns[17]);
					m_datas[index] = row_data;

					++index;
				}
			}
			catch (Exception)
			{
				// Rethrows unchanged, keeping the original stack trace; nothing is handled here.
				throw;
			}
		}
	}
}
