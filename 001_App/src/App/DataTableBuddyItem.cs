/*
 * Defines a keyed table of ten-field rows that mix plain integers, hashed text IDs and strings. In
 * the editor, SetDataFromTableDataPack reads each row of at least eleven columns. Column 0 is
 * hashed into the ID, columns 1 and 2 are parsed as decimal ints, columns 5 and 6 are copied as
 * strings, and the rest are hashed with ComputeIntWithCheck. Key and DataPack land at the same
 * index of m_keys and m_datas, which BaseClass owns.
 */
#define __MASTERDATA_EXIST

using System;
using System.Collections.Generic;
using Rensaren.Core;
using Rensaren.Tool.DataTable;

namespace App
{
    public class DataTableBuddyItem : BaseClass<DataTableBuddyItem, DataTableBuddyItem.DataPack, DataTableBuddyItem.ID, DataTableBuddyItem.EnumCompare>
    {
        public enum ID : int
        {
            NONE = 1225125243,
            Bomb = 540923433,
            Shield = 423614430,
            Decoy = -427506388,
            Spike = 779695502,
            Mine = -912622419,
            TimeBomb = 1319225071,
            RecoveryPotion = 505210277,
        }

        public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
        {
            public bool Equals(ID x, ID y) { return x == y; }
            public int GetHashCode(ID obj) { return (int)obj; }
        }

        /// <summary>
        /// Calls are compiled only under UNITY_EDITOR. Any exception from a short row, a bad number
        /// or the duplicate check leaves the arrays partly filled, because they are allocated
        /// before the loop and filled one index at a time.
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
                    Rensaren.Core.ExceptionCheck.Argument(keyTable.Add(CRC32), "重複したIDが使用されています[{0}][{1}]", CRC32, key);
                    // Convert.ToInt32 throws FormatException on text like "" or "2.5" and
                    // OverflowException past the int range; for example, "3" in column 1 gives
                    // index 3. A row with fewer than eleven cells throws
                    // ArgumentOutOfRangeException at the first missing index.
                    var dp = new DataPack(
                        Convert.ToInt32((string)row[1]),
                        Convert.ToInt32((string)row[2]),
                        Rensaren.Core.CRC32.ComputeIntWithCheck((string)row[3]),
                        Rensaren.Core.CRC32.ComputeIntWithCheck((string)row[4]),
                        row[5],
                        row[6],
                        Rensaren.Core.CRC32.ComputeIntWithCheck((string)row[7]),
                        Rensaren.Core.CRC32.ComputeIntWithCheck((string)row[8]),
                        Rensaren.Core.CRC32.ComputeIntWithCheck((string)row[9]),
                        Rensaren.Core.CRC32.ComputeIntWithCheck((string)row[10]));                    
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
            public int index;
            public int baseUseCount;
            public int name;
            public int flavorText;
            public string iconImageAddress;
            public string previewImageAddress;
            public int previewMovieID;
            public int actorID;
            public int unlockOnUseTrophyID;
            public int unlockTutorialID;

            /// <summary>
            /// Arguments are taken in field order, which is also the column order 1 to 10 used by
            /// the loader. Adding a column means changing the field, the parameter and the call
            /// together.
            /// </summary>
            public DataPack(int _index, int _baseUseCount, int _name, int _flavorText, string _iconImageAddress, string _previewImageAddress, int _previewMovieID, int _actorID, int _unlockOnUseTrophyID, int _unlockTutorialID)
            {
                index = _index;
                baseUseCount = _baseUseCount;
                name = _name;
                flavorText = _flavorText;
                iconImageAddress = _iconImageAddress;
                previewImageAddress = _previewImageAddress;
                previewMovieID = _previewMovieID;
                actorID = _actorID;
                unlockOnUseTrophyID = _unlockOnUseTrophyID;
                unlockTutorialID = _unlockTutorialID;
            }
        }
    }
}
