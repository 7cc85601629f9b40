/*
 * Builds the key-only TrophyUnlockStyle table. Each row's first cell is hashed into an ID and
 * stored in m_keys, with a duplicate check. No pack data is parsed or stored, so this method
 * leaves m_datas as it was. EnumCompare compares and hashes IDs by their raw number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
    ///<summary>
    ///TrophyUnlockStyleテーブル
    ///</summary>
    public partial class DataTableTrophyUnlockStyle : Rensaren.Tool.DataTable.BaseClass<DataTableTrophyUnlockStyle, DataTableTrophyUnlockStyle.DataPack, DataTableTrophyUnlockStyle.ID, DataTableTrophyUnlockStyle.EnumCompare>
    {
        /// <summary>
        /// データアドレス検索テーブルを作成する
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(List<List<string>> rows)
        {
            HashSet<uint> checkOverlap = new HashSet<uint>();
            // Only the key array is allocated; a null rows argument throws here, outside the try
            // block.
            m_keys = new DataTableTrophyUnlockStyle.ID[rows.Count];
            int idx = 0;
            var crc32 = Rensaren.Core.CRC32.ComputeWithCheck("NONE");

            try
            {
                foreach (var row in rows)
                {
                    var enumkey = row[0];
                    // The key comes from the first cell's text alone; any further cells in a row
                    // are ignored.
                    uint crc = Rensaren.Core.CRC32.ComputeWithCheck(enumkey);
                    m_keys[idx] = (App.DataTableTrophyUnlockStyle.ID)crc;
                    // HashSet.Add returns false for a hash an earlier row already produced, and
                    // that result goes to the duplicate-ID check with the hash and text.
                    Rensaren.Core.ExceptionCheck.Argument(checkOverlap.Add(crc), "重複したIDが使用されています[{0}][{1}]", crc, enumkey);
                    ++idx;
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed, so remaining key slots stay at the default
                // value and the caller sees a normal return.
                Debug.LogException(ex);
            }
        }

        public class EnumCompare : IEqualityComparer<DataTableTrophyUnlockStyle.ID>
        {
            public bool Equals(DataTableTrophyUnlockStyle.ID x, DataTableTrophyUnlockStyle.ID y)
            {
                return x == y;
            }

            public int GetHashCode(DataTableTrophyUnlockStyle.ID obj)
            {
                return (int)obj;
            }
        }

        /// <summary>
        /// A row key matches Binary or Progressive only when its hash equals that member's value.
        /// </summary>
        public enum ID : int
        {
            NONE = 1225125243,
            Binary = -1051923405,
            Progressive = 1610395444,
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
