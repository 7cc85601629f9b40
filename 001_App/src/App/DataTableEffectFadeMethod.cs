/*
 * Defines a keys-only table. The editor-only SetDataFromTableDataPack hashes column 0 of each
 * parsed row into an ID and stores it in m_keys, while DataPack has no fields. The class is
 * partial, so other declarations may add members. EnumCompare gives ID equality and hashing.
 */
#define __MASTERDATA_EXIST

using System;
using System.Collections.Generic;
using Rensaren.Core;
using Rensaren.Tool.DataTable;

namespace App
{
    public partial class DataTableEffectFadeMethod : BaseClass<DataTableEffectFadeMethod, DataTableEffectFadeMethod.DataPack, DataTableEffectFadeMethod.ID, DataTableEffectFadeMethod.EnumCompare>
    {
        public enum ID : int
        {
            NONE = 1225125243,
            StopEmission = -1024323071,
            AlphaFade = -820369283,
        }

        public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
        {
            public bool Equals(ID x, ID y) { return x == y; }
            public int GetHashCode(ID obj) { return (int)obj; }
        }

        /// <summary>
        /// Unlike the other tables here, this loader allocates only m_keys and leaves m_datas as it
        /// was. Rows need just one column, and any extra columns are ignored.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(List<List<string>> rows)
        {
            var keyTable = new HashSet<uint>();
            m_keys = new ID[rows.Count];
            
            int loopIndex = 0;
            uint csvid = Rensaren.Core.CRC32.ComputeWithCheck("NONE");
            try
            {
                foreach (var row in rows)
                {
                    // 最初の行はキー列となる
                    var key = row[0];
                    uint CRC32 = Rensaren.Core.CRC32.ComputeWithCheck(key);
                    m_keys[loopIndex] = (ID)CRC32;
                    // Two keys whose hashes collide are rejected just like a literal repeat.
                    Rensaren.Core.ExceptionCheck.Argument(keyTable.Add(CRC32), "重複したIDが使用されています[{0}][{1}]", CRC32, key);
                    
                    loopIndex++;
                }
            }
            catch (Exception)
            {
                // ここまで来たらCSV設定ミスです。そのままではゲームの実行に支障が出る箇所のため、修正依頼を出してください。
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
