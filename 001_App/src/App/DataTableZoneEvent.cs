namespace App
{
	public partial class DataTableZoneEvent : Rensaren.Tool.DataTable.BaseClass<DataTableZoneEvent, DataTableZoneEvent.DataPack, DataTableZoneEvent.ID, DataTableZoneEvent.EnumCompare>
	{
		// ゾーンイベント
		public enum ID
		{
			/// <summary>
			/// Each member's value is the hashed name from the first column, so renaming a member
			/// without changing the row key breaks lookups; NONE is the same value in every table
			/// because it hashes the same word.
			/// </summary>
			NONE = 1225125243,
			Event00 = 1986581922,
			Event01 = 24110388,
			Event02 = -1738099570,
		}

		// ゾーンイベント
		public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
		{
			/// <summary>
			/// Ids are plain hashed ints, so equality and hashing compare the raw value directly.
			/// </summary>
			public bool Equals(ID x, ID y)
			{
				return x == y;
			}
			
			public int GetHashCode(ID obj)
			{
				return (int)obj;
			}
		}

		/// <summary>
		/// Calls to this method are removed outside the editor, so player builds keep whatever keys
		/// were serialized at edit time.
		/// </summary>
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void SetDataFromTableDataPack(System.Collections.Generic.List<System.Collections.Generic.List<string>> rows)
		{
			System.Collections.Generic.HashSet<uint> set = new System.Collections.Generic.HashSet<uint>();
			m_keys = new ID[rows.Count];
			int index_rows = 0;
			uint crc_none = Rensaren.Core.CRC32.ComputeWithCheck("NONE");

			try
			{
				foreach (System.Collections.Generic.List<string> columns in rows)
				{
					var keyZoneEvent = columns[0];
					uint crcZoneEvent = Rensaren.Core.CRC32.ComputeWithCheck(keyZoneEvent);
					// ゾーンイベント
					m_keys[index_rows] = (ID)crcZoneEvent;
					// A repeated key raises an exception, and the catch below passes it on to
					// the caller: earlier rows stay filled, later array slots keep their
					// defaults.
					Rensaren.Core.ExceptionCheck.Argument(set.Add(crcZoneEvent), "重複したIDが使用されています[{0}][{1}]", crcZoneEvent, keyZoneEvent);

					index_rows++;
				}
			}
			catch (System.Exception)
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
}
