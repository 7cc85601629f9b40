/*
 * Builds the enemy kind table's keys from sheet rows in the editor. Each row's first cell is
 * hashed with CRC32 into an ID, and a duplicate hash raises an error that is caught and logged.
 * The DataPack has no fields, so the table carries keys only, and EnumCompare lets dictionaries
 * compare IDs by their integer value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace App
{
    /// <summary>
    /// Enemy kind table. Only keys are built from the sheet; DataPack has no fields.
    /// </summary>
    public class DataTableEnemyKind : Rensaren.Tool.DataTable.BaseClass<
            DataTableEnemyKind,
            DataTableEnemyKind.DataPack,
            DataTableEnemyKind.ID,
            DataTableEnemyKind.EnumCompare>
    {
        /// <summary>
        /// Calls to this method are compiled away unless UNITY_EDITOR is defined.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(
            List<List<string>> rows)
        {
            var uniqueKeyCheck = new System.Collections.Generic.HashSet<uint>();

            // Both arrays are sized to the row count before any row is read, so a failure part way
            // through leaves the rest of the keys at their default value.
            m_keys            = new DataTableEnemyKind.ID[rows.Count];
            m_datas            = new DataTableEnemyKind.DataPack[rows.Count];

            var i = 0;

            try
            {
                foreach (List<string> row in rows)
                {
                    // ID
                    var rowKey    = row[0];
                    // The ID is the CRC32 of the row key text.
                    var crcValue  = Rensaren.Core.CRC32.ComputeWithCheck(rowKey);
                    m_keys[i] = (DataTableEnemyKind.ID) crcValue;
                    // A repeated hash throws and ends the loop; the catch below only logs it, so
                    // the following rows are never assigned.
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

        public class EnumCompare : IEqualityComparer<DataTableEnemyKind.ID>
        {
            public bool Equals(DataTableEnemyKind.ID x, DataTableEnemyKind.ID y) => x == y;
            /// <summary>
            /// The hash is the enum's integer value, which is the row key's CRC32.
            /// </summary>
            public int GetHashCode(DataTableEnemyKind.ID obj) => (int) obj;
        }
    }
}
