/*
 * Fills the result reward table's keys from sheet rows, one key per row, taken from the hash of
 * the row's first cell. A hash that was already seen is reported through ExceptionCheck.Argument
 * with the hash and the raw key. DataPack is empty, so m_datas only supplies an array of matching
 * length.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace App
{
    /// <summary>
    /// Mission result reward table. Only keys are built from the sheet; DataPack has no fields.
    /// </summary>
    public class DataTableResultReward : Rensaren.Tool.DataTable.BaseClass<
            DataTableResultReward,
            DataTableResultReward.DataPack,
            DataTableResultReward.ID,
            DataTableResultReward.EnumCompare>
    {
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(
            List<List<string>> rows)
        {
            var uniqueKeyCheck = new System.Collections.Generic.HashSet<uint>();

            m_keys            = new DataTableResultReward.ID[rows.Count];
            m_datas            = new DataTableResultReward.DataPack[rows.Count];

            var i = 0;

            try
            {
                foreach (List<string> row in rows)
                {
                    // ID
                    var rowKey    = row[0];
                    var crcValue  = Rensaren.Core.CRC32.ComputeWithCheck(rowKey);
                    // The cast keeps all 32 bits, so a hash of 2^31 or more becomes a negative ID
                    // value.
                    m_keys[i] = (DataTableResultReward.ID) crcValue;
                    // The key is already written to m_keys[i] before this check runs, so a
                    // duplicate still occupies its slot when the check reports it.
                    Rensaren.Core.ExceptionCheck.Argument(uniqueKeyCheck.Add(crcValue), "重複したIDが使用されています[{0}][{1}]", crcValue, rowKey);

                    i++;
                }
            }
            catch (Exception e)
            {
                // 消してはいけないcatch節
                UnityEngine.Debug.LogException(e);
            }
        }

        [Serializable]
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
        }

        public enum ID
        {
            NONE = 1225125243,
        }

        public class EnumCompare : IEqualityComparer<DataTableResultReward.ID>
        {
            public bool Equals(DataTableResultReward.ID x, DataTableResultReward.ID y) => x == y;
            public int GetHashCode(DataTableResultReward.ID obj) => (int) obj;
        }
    }
}
