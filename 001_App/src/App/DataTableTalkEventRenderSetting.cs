/*
 * Maps render-setting IDs to two asset addresses, one for a post-process volume and one for a
 * light set. Rows are read in order. Column 0 is hashed by CRC32.ComputeWithCheck into the ID key,
 * and columns 1 and 2 are kept as strings in a DataPack at the same index as that key.
 */
namespace App
{
	public class DataTableTalkEventRenderSetting : Rensaren.Tool.DataTable.BaseClass<DataTableTalkEventRenderSetting, DataTableTalkEventRenderSetting.DataPack, DataTableTalkEventRenderSetting.ID, DataTableTalkEventRenderSetting.EnumCompare>
	{
		#region DataPack
		[System.Serializable, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
		public struct DataPack
		{
			public string postProcessVolumeAssetAddress;
			public string lightSetAssetAddress;
			
			public DataPack(string _postProcessVolumeAssetAddress, string _lightSetAssetAddress)
			{
				postProcessVolumeAssetAddress = _postProcessVolumeAssetAddress;
				lightSetAssetAddress = _lightSetAssetAddress;
			}
		}
		#endregion DataPack

		// Talkイベントのプロジェクト内容に関するアセット
		public enum ID
		{
			/// <summary>
			/// Default and RS_001 are matched to rows only through the hashed value of column 0.
			/// </summary>
			NONE = 1225125243,
			Default = 753088835,
			RS_001 = -1230343703,
		}

		// Talkイベントのプロジェクト内容に関するアセット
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
			// Sized to match m_keys so keys and packs share row indices.
			m_datas = new DataPack[rows.Count];
			int index_rows = 0;
			uint crc_none = Rensaren.Core.CRC32.ComputeWithCheck("NONE");

			try
			{
				foreach (System.Collections.Generic.List<string> columns in rows)
				{
					var key = columns[0];
					uint crc = Rensaren.Core.CRC32.ComputeWithCheck(key);
					// Talkイベントのプロジェクト内容に関するアセット
					m_keys[index_rows] = (ID)crc;
					Rensaren.Core.ExceptionCheck.Argument(set.Add(crc), "重複したIDが使用されています[{0}][{1}]", crc, key);

					// Each row needs at least three columns, or the indexer throws
					// ArgumentOutOfRangeException before the pack is stored. Both strings are kept
					// exactly as given.
					DataPack dataPack = new DataPack(columns[1], // ポストプロセスのアセット
						columns[2]); // 光量調整のセットのアセット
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
