/*
 * Defines a table keyed by ID whose rows pair a hashed int with a name string. In the editor,
 * SetDataFromTableDataPack hashes column 0 of each parsed row into the key, hashes column 1 into
 * fontType and copies column 2 into fontName. It stores key and pack at matching indices of m_keys
 * and m_datas. EnumCompare supplies ID equality and hashing.
 */
#define __MASTERDATA_EXIST

using System;
using System.Collections.Generic;
using Rensaren.Core;
using Rensaren.Tool.DataTable;

namespace App
{
    public class DataTableFont : BaseClass<DataTableFont, DataTableFont.DataPack, DataTableFont.ID, DataTableFont.EnumCompare>
    {
        public enum ID : int
        {
            NONE = 1225125243,
            JPN_TypeA = -2021926306,
            JPN_TypeB = 510823396,
            ENG_TypeA = -1536462011,
            ENG_TypeB = 1029841663,
            CHT_TypeA = 1193837851,
            CHT_TypeB = -568208223,
            CHS_TypeA = -2104509547,
            CHS_TypeB = 461826607,
            KOR_TypeA = -1780147424,
            KOR_TypeB = 216812186,
        }

        public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
        {
            public bool Equals(ID x, ID y) { return x == y; }
            public int GetHashCode(ID obj) { return (int)obj; }
        }

        /// <summary>
        /// Calls are compiled only under UNITY_EDITOR. The arrays are sized from rows.Count before
        /// parsing, so a failure midway leaves the later slots at their default values.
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
                    // The set stores hashes, so distinct key texts with the same hash are reported
                    // as duplicates.
                    Rensaren.Core.ExceptionCheck.Argument(keyTable.Add(CRC32), "重複したIDが使用されています[{0}][{1}]", CRC32, key);
                    // fontType receives the hash of column 1's text rather than a parsed number,
                    // and column 2 goes into fontName unchanged.
                    var dp = new DataPack(
                        Rensaren.Core.CRC32.ComputeIntWithCheck((string)row[1]),
                        (string)row[2]);                    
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
            /// <summary>
            /// Hash of the text in column 1.
            /// </summary>
            public int fontType;
            public string fontName;

            public DataPack(int _fontType, string _fontName)
            {
                fontType = _fontType;
                fontName = _fontName;
            }
        }
    }
}
