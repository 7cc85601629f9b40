/*
 * Defines a table keyed by ID whose rows carry six strings and no numbers. In the editor,
 * SetDataFromTableDataPack hashes column 0 of each row into the key and copies columns 1 to 6, in
 * order, into materialSuffixA to materialSuffixF. It then stores key and pack at the same index of
 * m_keys and m_datas from BaseClass. Apart from the key, no cell is hashed or parsed, so the data
 * cells are never converted.
 */
#define __MASTERDATA_EXIST

using System;
using System.Collections.Generic;
using Rensaren.Core;
using Rensaren.Tool.DataTable;

namespace App
{
    public class DataTableFontType : BaseClass<DataTableFontType, DataTableFontType.DataPack, DataTableFontType.ID, DataTableFontType.EnumCompare>
    {
        public enum ID : int
        {
            NONE = 1225125243,
            TypeA = 1344731060,
            TypeB = -919624178,
        }

        public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
        {
            public bool Equals(ID x, ID y) { return x == y; }
            public int GetHashCode(ID obj) { return (int)obj; }
        }

        /// <summary>
        /// Each call rebuilds both arrays with rows.Count entries. A row of seven cells fills one
        /// entry, and a six-cell row throws ArgumentOutOfRangeException at row[6].
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(List<List<string>> rows)
        {
            var keyTable = new HashSet<uint>();
            m_keys = new ID[rows.Count];
            m_datas = new DataPack[rows.Count];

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
                    // Uniqueness is tracked by hash, so distinct key texts with equal hashes are
                    // reported as repeats.
                    Rensaren.Core.ExceptionCheck.Argument(keyTable.Add(CRC32), "重複したIDが使用されています[{0}][{1}]", CRC32, key);
                    var dp = new DataPack(
                        row[1],
                        row[2],
                        row[3],
                        row[4],
                        row[5],
                        row[6]);                    
                    m_datas[loopIndex] = dp;
                   
                    loopIndex++;
                }
            }
            catch (Exception)
            {
                // ここまで来たらCSV設定ミスです。そのままではゲームの実行に支障が出る箇所のため、修正依頼を出してください。
                throw;
            }
        }

        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            public string materialSuffixA;
            public string materialSuffixB;
            public string materialSuffixC;
            public string materialSuffixD;
            public string materialSuffixE;
            public string materialSuffixF;

            /// <summary>
            /// Parameter order A to F matches column order 1 to 6 in the loader, so swapping two
            /// columns in the source swaps two suffixes with no error raised.
            /// </summary>
            public DataPack(string _materialSuffixA, string _materialSuffixB, string _materialSuffixC, string _materialSuffixD, string _materialSuffixE, string _materialSuffixF)
            {
                materialSuffixA = _materialSuffixA;
                materialSuffixB = _materialSuffixB;
                materialSuffixC = _materialSuffixC;
                materialSuffixD = _materialSuffixD;
                materialSuffixE = _materialSuffixE;
                materialSuffixF = _materialSuffixF;
            }
        }
    }
}
