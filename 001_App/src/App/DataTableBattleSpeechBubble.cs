/*
 * Builds the BattleSpeechBubble lookup table. Each row's first cell is hashed into an ID key, and
 * its second cell is parsed into a one-field DataPack. Keys and packs share an index in m_keys and
 * m_datas, and EnumCompare compares and hashes IDs by their numeric value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
    ///<summary>
    ///BattleSpeechBubbleテーブル
    ///</summary>
    public class DataTableBattleSpeechBubble : Rensaren.Tool.DataTable.BaseClass<DataTableBattleSpeechBubble, DataTableBattleSpeechBubble.DataPack, DataTableBattleSpeechBubble.ID, DataTableBattleSpeechBubble.EnumCompare>
    {
        /// <summary>
        /// データアドレス検索テーブルを作成する
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(List<List<string>> rows)
        {
            HashSet<uint> checkOverlap = new HashSet<uint>();
            // Both arrays get one slot per row before parsing starts, so their lengths match
            // rows.Count even when a row fails.
            m_keys = new DataTableBattleSpeechBubble.ID[rows.Count];
            m_datas = new DataTableBattleSpeechBubble.DataPack[rows.Count];
            int idx = 0;
            var crc32 = Rensaren.Core.CRC32.ComputeWithCheck("NONE");

            try
            {
                foreach (var row in rows)
                {
                    var enumkey = row[0];
                    uint crc = Rensaren.Core.CRC32.ComputeWithCheck(enumkey);
                    // The unsigned hash is cast straight to the int-based enum, so large hashes
                    // become negative IDs.
                    m_keys[idx] = (App.DataTableBattleSpeechBubble.ID)crc;
                    // A second row whose first cell hashes to an already-seen value makes
                    // HashSet.Add return false, and that false goes to the duplicate-ID check.
                    Rensaren.Core.ExceptionCheck.Argument(checkOverlap.Add(crc), "重複したIDが使用されています[{0}][{1}]", crc, enumkey);
                    // Convert.ToInt32 returns 0 for a null cell but throws on an empty or
                    // non-numeric cell, which lands in the catch below.
                    var data = new App.DataTableBattleSpeechBubble.DataPack(
                    Convert.ToInt32(row[1])
                    );
                    m_datas[idx] = data;
                    ++idx;
                }
            }
            catch (Exception ex)
            {
                // Only logged, not rethrown, so callers get no exception and the remaining slots
                // stay at their defaults.
                Debug.LogException(ex);
            }
        }

        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            public int index;

            public DataPack(int _index)
            {
                index = _index;
            }
        }

        public class EnumCompare : IEqualityComparer<DataTableBattleSpeechBubble.ID>
        {
            public bool Equals(DataTableBattleSpeechBubble.ID x, DataTableBattleSpeechBubble.ID y)
            {
                return x == y;
            }

            public int GetHashCode(DataTableBattleSpeechBubble.ID obj)
            {
                // Uses the underlying int directly as the hash, matching the == test in Equals.
                return (int)obj;
            }
        }

        public enum ID : int
        {
            /// <summary>
            /// NONE carries the same value in every table here.
            /// </summary>
            NONE = 1225125243,
            Normal = 640249298,
            Loud = -1415930762,
        }
    }
}
