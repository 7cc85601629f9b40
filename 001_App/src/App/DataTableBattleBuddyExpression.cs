/*
 * Builds the BattleBuddyExpression lookup table from rows of text cells. Each row's first cell is
 * hashed into an ID key, and the next three cells are parsed into a DataPack holding an int, a
 * bool and a float. Each key and its pack are written at the same index, so m_datas[i] belongs to
 * m_keys[i]. EnumCompare compares and hashes IDs by their raw number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
    ///<summary>
    ///BattleBuddyExpressionテーブル
    ///</summary>
    public class DataTableBattleBuddyExpression : Rensaren.Tool.DataTable.BaseClass<DataTableBattleBuddyExpression, DataTableBattleBuddyExpression.DataPack, DataTableBattleBuddyExpression.ID, DataTableBattleBuddyExpression.EnumCompare>
    {
        /// <summary>
        /// データアドレス検索テーブルを作成する
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(List<List<string>> rows)
        {
            HashSet<uint> checkOverlap = new HashSet<uint>();
            // Both arrays are sized before the try block, so a null rows argument throws here
            // without being logged.
            m_keys = new DataTableBattleBuddyExpression.ID[rows.Count];
            m_datas = new DataTableBattleBuddyExpression.DataPack[rows.Count];
            int idx = 0;
            var crc32 = Rensaren.Core.CRC32.ComputeWithCheck("NONE");

            try
            {
                foreach (var row in rows)
                {
                    var enumkey = row[0];
                    uint crc = Rensaren.Core.CRC32.ComputeWithCheck(enumkey);
                    // In the default unchecked context, a hash of 2147483648 or more wraps to a
                    // negative ID; for example, 4294967295 becomes -1.
                    m_keys[idx] = (App.DataTableBattleBuddyExpression.ID)crc;
                    // The key is stored before this check. HashSet.Add returns false when the same
                    // hash was added by an earlier row, and the check receives that result
                    // together with the hash and the cell text for its message.
                    Rensaren.Core.ExceptionCheck.Argument(checkOverlap.Add(crc), "重複したIDが使用されています[{0}][{1}]", crc, enumkey);
                    // Cells 1 to 3 feed the constructor in order. Convert.ToBoolean accepts only
                    // "True" or "False" in any case, so "1" throws, and Convert.ToSingle parses
                    // using the current culture.
                    var data = new App.DataTableBattleBuddyExpression.DataPack(
                    Convert.ToInt32(row[1]),
                    Convert.ToBoolean(row[2]),
                    Convert.ToSingle(row[3])
                    );
                    m_datas[idx] = data;
                    ++idx;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the method returns normally and any
                // entries not yet reached keep their default values.
                Debug.LogException(ex);
            }
        }

        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            public int facialExpression2D;
            public bool isPersistent;
            public float temporaryDefaultDurationSecs;

            public DataPack(int _facialExpression2D, bool _isPersistent, float _temporaryDefaultDurationSecs)
            {
                facialExpression2D = _facialExpression2D;
                isPersistent = _isPersistent;
                temporaryDefaultDurationSecs = _temporaryDefaultDurationSecs;
            }
        }

        public class EnumCompare : IEqualityComparer<DataTableBattleBuddyExpression.ID>
        {
            public bool Equals(DataTableBattleBuddyExpression.ID x, DataTableBattleBuddyExpression.ID y)
            {
                return x == y;
            }

            public int GetHashCode(DataTableBattleBuddyExpression.ID obj)
            {
                // The hash code is the ID's own int value, so two IDs share a hash only when they
                // are equal.
                return (int)obj;
            }
        }

        public enum ID : int
        {
            /// <summary>
            /// A row's key matches a named member only when the hash of its first cell equals that
            /// member's value.
            /// </summary>
            NONE = 1225125243,
            Neutral_Persistent = 2136911047,
            Pained_Persistent = -1075930714,
            Pained_Temporary = -532808213,
            Joyful_Persistent = 2131851380,
            Joyful_Temporary = -1783594348,
            Angered_Persistent = 1711300487,
            Angered_Temporary = -392101886,
            Sorrowful_Persistent = 360864744,
            Sorrowful_Temporary = -1229722491,
        }
    }
}
