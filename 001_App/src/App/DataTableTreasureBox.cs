/*
 * Builds the treasure box lookup from raw table rows in editor builds. Each row's first cell is
 * hashed into a key, and the next two cells are hashed into the item and still IDs of a DataPack.
 * Keys and packs are stored at the same index in two parallel arrays. A repeated key hash is
 * reported through the argument check during loading.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace App
{
    /// <summary>
    /// Treasure box table. Each row gives what the box holds: an item, or a talk event still.
    /// </summary>
    public class DataTableTreasureBox : Rensaren.Tool.DataTable.BaseClass<
            DataTableTreasureBox,
            DataTableTreasureBox.DataPack,
            DataTableTreasureBox.ID,
            DataTableTreasureBox.EnumCompare>
    {
        /// <summary>
        /// Because of Conditional, calls to this method are compiled out of any build without
        /// UNITY_EDITOR, so the arrays are filled here only in the editor.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(
            List<List<string>> rows)
        {
            // Collects each key hash seen so far. HashSet.Add returns false on a repeat, and the
            // check below tests that result.
            var uniqueKeyCheck = new System.Collections.Generic.HashSet<uint>();

            // Both arrays are sized to the row count up front. If a row throws, the catch below
            // logs the error and the remaining slots keep default values (a zero key and a zeroed
            // pack).
            m_keys            = new DataTableTreasureBox.ID[rows.Count];
            m_datas            = new DataTableTreasureBox.DataPack[rows.Count];

            var i = 0;

            try
            {
                foreach (List<string> row in rows)
                {
                    // ID
                    var rowKey    = row[0];
                    var crcValue  = Rensaren.Core.CRC32.ComputeWithCheck(rowKey);
                    m_keys[i] = (DataTableTreasureBox.ID) crcValue;
                    // The key is written before this check, so even a duplicate is stored in
                    // m_keys. The message reports both the hash and the raw cell text.
                    Rensaren.Core.ExceptionCheck.Argument(uniqueKeyCheck.Add(crcValue), "重複したIDが使用されています[{0}][{1}]", crcValue, rowKey);

                    // データ部分
                    var dataPack = new DataTableTreasureBox.DataPack(
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 1]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 2])
                            );
                    m_datas[i] = dataPack;
                    i++;
                }
            }
            catch (Exception e)
            {
                // 消してはいけないcatch節
                UnityEngine.Debug.LogException(e);
            }
        }

        /// <summary>
        /// Sequential layout with 4-byte packing. Field order follows the column order: 1 itemId
        /// (hashed), 2 stillId (hashed). NONE in a column means the box does not hold that kind.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            public Int32 itemId; // アイテムID
            public Int32 stillId; // 立ち絵ID

            public DataPack(
                Int32 _itemId,
                Int32 _stillId)
            {
                itemId = _itemId;
                stillId = _stillId;
            }
        }

        /// <summary>
        /// The loader casts each hash to this type, so a row whose hash has no named member still
        /// gets a usable unnamed value.
        /// </summary>
        public enum ID
        {
            NONE = 1225125243,
            Battle12OpenLeft = 637335247,
            Battle12OpenRight = -64497586,
        }

        public class EnumCompare : IEqualityComparer<DataTableTreasureBox.ID>
        {
            public bool Equals(DataTableTreasureBox.ID x, DataTableTreasureBox.ID y) => x == y;
            public int GetHashCode(DataTableTreasureBox.ID obj) => (int) obj;
        }
    }
}
