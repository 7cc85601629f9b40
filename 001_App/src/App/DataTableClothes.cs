/*
 * Defines a keyed table of seven-field rows; its ID enum names many members, but the loader
 * accepts whatever keys the rows contain. In the editor, SetDataFromTableDataPack hashes column 0
 * of each row into an ID and builds a DataPack from columns 1 to 7. It writes both at the same
 * index of the m_keys and m_datas arrays that BaseClass owns. Columns 1, 5 and 7 are hashed into
 * ints, 2 and 3 are kept as strings, and 4 and 6 are parsed as decimal ints. EnumCompare gives ID
 * value equality and uses the raw value as the hash.
 */
#define __MASTERDATA_EXIST

using System;
using System.Collections.Generic;
using Rensaren.Core;
using Rensaren.Tool.DataTable;

namespace App
{
    public class DataTableClothes : BaseClass<DataTableClothes, DataTableClothes.DataPack, DataTableClothes.ID, DataTableClothes.EnumCompare>
    {
        /// <summary>
        /// A row's key maps to a named member only when its hash equals that member's value; a key
        /// not listed here still loads, as an unnamed ID value.
        /// </summary>
        public enum ID : int
        {
            NONE = 1225125243,
            Tsumugi_Uniform_White = -765827874,
            Tsumugi_Uniform_Red = 564249716,
            Tsumugi_Uniform_Blue = -1266540101,
            Tsumugi_Uniform_Green = 1074743131,
            Tsumugi_Uniform_Water = 1806089632,
            Tsumugi_Swimsuit_1 = -1312380185,
            Tsumugi_Swimsuit_2 = 684718941,
            Tsumugi_Swimsuit_3 = 1606994891,
            Tsumugi_Swimsuit_4 = -1045668248,
            Tsumugi_SamuraiCostume_1 = 1429323662,
            Tsumugi_SamuraiCostume_2 = -868684236,
            Tsumugi_SamuraiCostume_3 = -1153442142,
            Tsumugi_SamuraiCostume_4 = 626739969,
            Tsumugi_Bath_Towel_1 = -298232685,
            Tsumugi_Bath_Towel_2 = 1999635753,
            Tsumugi_Bath_Towel_3 = 3618239,
            Tsumugi_Bath_Towel_4 = -1638686692,
            Iyo_OdaClanOutfit_Black = 1696186898,
            Iyo_OdaClanOutfit_Red = 2132274774,
            Iyo_OdaClanOutfit_Blue = 1639765621,
            Iyo_OdaClanOutfit_White = -1370245730,
            Iyo_Swimsuit_1 = -1807814377,
            Iyo_Swimsuit_2 = 221749421,
            Iyo_Swimsuit_3 = 2050003003,
            Iyo_Swimsuit_4 = -464255592,
            Iyo_SchoolUniform_1 = 702834129,
            Iyo_SchoolUniform_2 = -1326631829,
            Iyo_SchoolUniform_3 = -940964611,
            Iyo_SchoolUniform_4 = 1502515550,
            Iyo_Bath_Towel_1 = 104601770,
            Iyo_Bath_Towel_2 = -1623897840,
            Iyo_Bath_Towel_3 = -399345274,
            Iyo_Bath_Towel_4 = 1985408037,
            Hagane_ShogunateOutfit_Black = 1198434611,
            Hagane_ShogunateOutfit_Red = 1747764372,
            Hagane_ShogunateOutfit_Blue = 348212931,
            Hagane_ShogunateOutfit_White = -1943740737,
            Hagane_Swimsuit_1 = -1537987611,
            Hagane_Swimsuit_2 = 1029536351,
            Hagane_Swimsuit_3 = 1247431369,
            Hagane_Swimsuit_4 = -734077078,
            Hagane_SchoolUniform_1 = -922794220,
            Hagane_SchoolUniform_2 = 1375082158,
            Hagane_SchoolUniform_3 = 653338168,
            Hagane_SchoolUniform_4 = -1198148709,
            Hagane_Bath_Towel_1 = 1185976373,
            Hagane_Bath_Towel_2 = -541474417,
            Hagane_Bath_Towel_3 = -1463881447,
            Hagane_Bath_Towel_4 = 920282298,
            Komimi_Kimono_White = -693937352,
            Komimi_Kimono_Red = 977599426,
            Komimi_Kimono_Blue = -1768172995,
            Komimi_Kimono_Gold = 1325663704,
            Komimi_Swimsuit_1 = 1004192933,
            Komimi_Swimsuit_2 = -1563192033,
            Komimi_Swimsuit_3 = -707484279,
            Komimi_Swimsuit_4 = 1269837866,
            Komimi_SchoolUniform_1 = 56815212,
            Komimi_SchoolUniform_2 = -1704214570,
            Komimi_SchoolUniform_3 = -311652544,
            Komimi_SchoolUniform_4 = 1929911011,
            Komimi_Bath_Towel_1 = -2038644905,
            Komimi_Bath_Towel_2 = 527822573,
            Komimi_Bath_Towel_3 = 1752358523,
            Komimi_Bath_Towel_4 = -166310952,
        }

        /// <summary>
        /// Equals compares the underlying ints and GetHashCode returns the int itself, so hashing
        /// spreads exactly as the ID values do.
        /// </summary>
        public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
        {
            public bool Equals(ID x, ID y) { return x == y; }
            public int GetHashCode(ID obj) { return (int)obj; }
        }
        
        /// <summary>
        /// Rebuilds both arrays from scratch on each call, sized to rows.Count; with three rows,
        /// indices 0 to 2 are filled in row order.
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
                    // Duplicates are detected by hash, not by text, and the failing key is already
                    // stored in m_keys when the check runs.
                    Rensaren.Core.ExceptionCheck.Argument(keyTable.Add(CRC32), "重複したIDが使用されています[{0}][{1}]", CRC32, key);
                    // Mixing hashed and parsed columns matters here. A cell "500" in column 6
                    // becomes unlockMoney 500, while the same text in column 5 would be hashed
                    // into nameTextID.
                    var dp = new DataPack(
                        Rensaren.Core.CRC32.ComputeIntWithCheck((string)row[1]),
                        row[2],
                        row[3],
                        Convert.ToInt32((string)row[4]),
                        Rensaren.Core.CRC32.ComputeIntWithCheck((string)row[5]),
                        Convert.ToInt32((string)row[6]),
                        Rensaren.Core.CRC32.ComputeIntWithCheck((string)row[7]));                    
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

        /// <summary>
        /// Sequential layout with 4-byte packing governs how the struct is marshaled, in declared
        /// field order, so reordering fields changes that layout as well as the constructor's
        /// meaning.
        /// </summary>
        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            /// <summary>
            /// Holds the hash of column 1's text, not a number parsed from it.
            /// </summary>
            public int equipCharacter;
            public string prefabAddress;
            public string debugName;
            public int index;
            public int nameTextID;
            public int unlockMoney;
            public int unlockDLCEntitlementID;

            /// <summary>
            /// Parameters follow field order, which matches columns 1 to 7 in the loader.
            /// </summary>
            public DataPack(int _equipCharacter, string _prefabAddress, string _debugName, int _index, int _nameTextID, int _unlockMoney, int _unlockDLCEntitlementID)
            {
                equipCharacter = _equipCharacter;
                prefabAddress = _prefabAddress;
                debugName = _debugName;
                index = _index;
                nameTextID = _nameTextID;
                unlockMoney = _unlockMoney;
                unlockDLCEntitlementID = _unlockDLCEntitlementID;
            }
        }
    }
}
