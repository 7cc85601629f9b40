/*
 * Stores boss AI action entries keyed by an ID enum. Each entry pairs two float parameters with
 * sixteen integer action values, and the entries are filled from a table of text rows in the
 * editor. SetDataFromTableDataPack walks the rows once. For each row it hashes the first cell into
 * the key, builds a DataPack from the remaining cells, and writes key and data at the same index
 * into the inherited m_keys and m_datas arrays. The row struct, the ID enum and the EnumCompare
 * comparer are passed to BaseClass as its type arguments, together with this class itself.
 */
namespace App
{
    /// <summary>
    /// Passes itself as the first type argument, so BaseClass is specialised on this concrete table
    /// type as well as its row struct, key enum and key comparer.
    /// </summary>
    public class DataTableEnemyAIBossAction : Rensaren.Tool.DataTable.BaseClass<DataTableEnemyAIBossAction, DataTableEnemyAIBossAction.DataPack, DataTableEnemyAIBossAction.ID, DataTableEnemyAIBossAction.EnumCompare>
    {
        /// <summary>
        /// One row's payload. Params takes columns 1 and 2 as floats. ActionIds takes columns 3 to
        /// 18 as sixteen hashed ints in column order, so ActionIds[0] comes from column 3 and
        /// ActionIds[15] from column 18.
        /// </summary>
        [System.Serializable]
        [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            /// <summary>
            /// Params[i] comes from column i + 1 of the row, so the loader gives it a length of
            /// two.
            /// </summary>
            public float[] Params;
            /// <summary>
            /// Each element is the int returned by CRC32.ComputeIntWithCheck for a cell's text, not
            /// a number parsed from that text.
            /// </summary>
            public int[] ActionIds;

            /// <summary>
            /// Stores the given array references as they are, without copying, so the DataPack
            /// shares its arrays with the caller and later writes to either array are seen through
            /// the struct.
            /// </summary>
            public DataPack
            (
                float[] _Params,
                int[] _ActionIds
            )
            {
                Params = _Params;
                ActionIds = _ActionIds;
            }
        }


        /// <summary>
        /// Compares ID keys by value and hashes them by their underlying int, so equal IDs always
        /// share a hash code and distinct values never produce the same one.
        /// </summary>
        public class EnumCompare : System.Collections.Generic.IEqualityComparer<DataTableEnemyAIBossAction.ID>
        {
            public bool Equals(DataTableEnemyAIBossAction.ID x, DataTableEnemyAIBossAction.ID y)
            {
                return (x == y);
            }

            public int GetHashCode(DataTableEnemyAIBossAction.ID obj)
            {
                // The underlying int is the hash itself: an ID holding -1619972205 hashes to
                // -1619972205.
                return (int)obj;
            }
        }


        /// <summary>
        /// Row keys with fixed int values. The loader builds keys by casting a computed hash, so a
        /// row matches a named member only when its hash equals that member's value; any other hash
        /// still becomes a legal but unnamed ID value.
        /// </summary>
        public enum ID
        {
            NONE = 1225125243,
            KENSHIN_ACT_MOVE_SIDESTEP = -1619972205,
            KENSHIN_ACT_MOVE_SIDEWARP = 259874249,
            KENSHIN_ACT_MOVE_HIGHJUMP = 615402715,
            KENSHIN_ACT_MOVE_WARP = 1437302197,
            KENSHIN_ACT_MOVE_ROT = -803561327,
            KENSHIN_ACT_MOVE_RECOVERY = -1783928793,
            KENSHIN_ACT_ATTACK_STAB = 1284002420,
            KENSHIN_ACT_ATTACK_MOW_F = -1516864260,
            KENSHIN_ACT_ATTACK_MOW_L = 1162057186,
            KENSHIN_ACT_ATTACK_MOW_R = -1085495167,
            KENSHIN_ACT_ATTACK_MOW_FLR = 2043286558,
            KENSHIN_ACT_ATTACK_STAB_AIR = 1626943846,
            KENSHIN_ACT_ATTACK_PLUNGE = 906242497,
            KENSHIN_ACT_ATTACK_VAISRAVANA = -197680101,
            KENSHIN_ACT_ATTACK_CLONE = -789123823,
            KENSHIN_ACT_ATTACK_9 = 719127885,
            KENSHIN_ACT_ATTACK_10 = 876983553,
            KENSHIN_ACT_ATTACK_11 = 1128433047,
            KENSHIN_ACT_ATTACK_12 = -632564691,
            KENSHIN_ACT_ATTACK_13 = -1387469637,
            KENSHIN_ACT_ATTACK_14 = 858288408,
            KENSHIN_ACT_ATTACK_STAB_NORMAL = 561711603,
            KENSHIN_ACT_ATTACK_MOW_F_NORMAL = -746328463,
            KENSHIN_ACT_ATTACK_MOW_L_NORMAL = 1111749305,
            KENSHIN_ACT_ATTACK_MOW_R_NORMAL = 728945056,
            KENSHIN_ACT_ATTACK_STAB_AIR_NORMAL = 1896620057,
            KENSHIN_ACT_ATTACK_PLUNGE_NORMAL = 1111984541,
            KENSHIN_ACT_ATTACK_VAISRAVANA_NORMAL = -719374773,
            KENSHIN_ACT_ATTACK_CLONE_NORMAL = -1575105629,
            KENSHIN_ACT_ATTACK_9_NORMAL = -474662567,
            KENSHIN_ACT_ATTACK_10_NORMAL = 728004956,
            KENSHIN_ACT_ATTACK_11_NORMAL = -405898814,
            KENSHIN_ACT_ATTACK_12_NORMAL = 1765899809,
            KENSHIN_ACT_ATTACK_13_NORMAL = -1511293249,
            KENSHIN_ACT_ATTACK_14_NORMAL = -1355909210,
            KENSHIN_ACT_ATTACK_STAB_HARD = 1947814250,
            KENSHIN_ACT_ATTACK_MOW_F_HARD = 744926443,
            KENSHIN_ACT_ATTACK_MOW_L_HARD = -1912762483,
            KENSHIN_ACT_ATTACK_MOW_R_HARD = -1272845210,
            KENSHIN_ACT_ATTACK_STAB_AIR_HARD = 732478636,
            KENSHIN_ACT_ATTACK_PLUNGE_HARD = 771725835,
            KENSHIN_ACT_ATTACK_VAISRAVANA_HARD = 778599696,
            KENSHIN_ACT_ATTACK_CLONE_HARD = -482250793,
            KENSHIN_ACT_ATTACK_9_HARD = -685603588,
            KENSHIN_ACT_ATTACK_10_HARD = 1880271289,
            KENSHIN_ACT_ATTACK_11_HARD = -1152484836,
            KENSHIN_ACT_ATTACK_12_HARD = 1037699250,
            KENSHIN_ACT_ATTACK_13_HARD = -158934249,
            KENSHIN_ACT_ATTACK_14_HARD = -343675985,
            KENSHIN_ACT_MOVE_ENTER = -1656586951,
            KENSHIN_ACT_MOVE_LEAVE = -1081983609,
            KENSHIN_COMB_MOVE_SIDESTEP = 1263002415,
            KENSHIN_COMB_MOVE_SIDEWARP = -615804555,
            KENSHIN_COMB_MOVE_HIJUMP = 2108072095,
            KENSHIN_COMB_MOVE_WARP = 2118564132,
            KENSHIN_COMB_MOVE_RECOVERY = 1100850331,
            KENSHIN_COMB_STB_MOW = 1601481677,
            KENSHIN_COMB_STB2 = -38054886,
            KENSHIN_COMB_MOWLR = 1499550181,
            KENSHIN_COMB_MOWLR_SIDESTEP_MOWF = 168409848,
            KENSHIN_COMB_MOWL_STBA = 1254303543,
            KENSHIN_COMB_MOW_ROTF = -728519295,
            KENSHIN_COMB_STB2_MOWF = 45765627,
            KENSHIN_COMB_STB_STBA = -1588339196,
            KENSHIN_COMB_MOW_WRP = -650282515,
            KENSHIN_COMB_MOVE_SIDESTEP_MOWF = -442527324,
            KENSHIN_COMB_MOWF = 1037265686,
            KENSHIN_COMB_STBA = 884438172,
            KENSHIN_COMB_PL = 647519569,
            KENSHIN_COMB_STBA_MOWLR = 1516596398,
            KENSHIN_COMB_MOWF_STBA = -346553263,
            KENSHIN_COMB_STB = -691597298,
            KENSHIN_COMB_MOWFL = 1501660172,
            KENSHIN_COMB_STBWRP3_PL = 1225239317,
            KENSHIN_COMB_MOWLR_WRP_PL = -158820301,
            KENSHIN_COMB_STB_MOW_WRP_PL = 867734169,
            KENSHIN_COMB_STB_NORMAL = 598598569,
            KENSHIN_COMB_MOWF_NORMAL = -2107163783,
            KENSHIN_COMB_STBA_NORMAL = 1295753356,
            KENSHIN_COMB_MOWLR_SIDESTEP_MOWF_NORMAL = -1507619239,
            KENSHIN_COMB_MOWLR_NORMAL = -1403845418,
            KENSHIN_COMB_STBA_WRP_STBA = 429762769,
            KENSHIN_COMB_MOWLR_WRP_PL3 = -755734763,
            KENSHIN_COMB_STB_HARD = 101616095,
            KENSHIN_COMB_MOWF_HARD = 1275417482,
            KENSHIN_COMB_STBA_HARD = 557147333,
            KENSHIN_COMB_MOWLR_SIDESTEP_MOWF_HARD = 1427170330,
            KENSHIN_COMB_MOWLR_HARD = 458024223,
            KENSHIN_COMB_VAISRAVANA = 225192753,
            KENSHIN_COMB_CLONE = 1463047655,
            KENSHIN_COMB_ENTER = 36272209,
            KENSHIN_COMB_LEAVE = 552155375,
            KENSHIN_COMB_DEV00 = 439914313,
            KENSHIN_COMB_DEV01 = 1832894431,
            KENSHIN_COMB_DEV02 = -197726619,
            KENSHIN_COMB_DEV03 = -2093883661,
            KENSHIN_COMB_DEV04 = 492129104,
            KENSHIN_COMB_DEV05 = 1783790534,
            ENEMY_BOSS_0003_A_LV1_A1 = 1055758262,
            ENEMY_BOSS_0003_A_LV1_B1 = 364954741,
            ENEMY_BOSS_0003_A_LV1_B2 = -1932945969,
            ENEMY_BOSS_0003_A_LV1_C1 = 215741748,
            ENEMY_BOSS_0003_A_LV1_C2 = -1781357426,
            ENEMY_BOSS_0003_A_LV1_D1 = 1134191603,
            ENEMY_BOSS_0003_A_LV1_D2 = -627887543,
            KENSHIN_AFTER_ATTACK_HIT = -433663968,
            KENSHIN_AVOID_COMB = 850099354,
            KENSHIN_FORCE_EVACUATED = -1760288426,
            SHINGEN_ACT_MOVE_SIDESTEP = 1675947366,
            SHINGEN_ACT_MOVE_BACKJUMP = -1507466169,
            SHINGEN_ACT_MOVE_HIGHJUMP = -667185618,
            SHINGEN_ACT_MOVE_RECOVERY = 1765714642,
            SHINGEN_ACT_ATTACK_MOW_L = 1762204857,
            SHINGEN_ACT_ATTACK_MOW_R = -1828314662,
            SHINGEN_ACT_ATTACK_STRIKE = 683156713,
            SHINGEN_ACT_ATTACK_STRIKE_AIR = -365523121,
            SHINGEN_ACT_ATTACK_SWING = -238600504,
            SHINGEN_ACT_ATTACK_KICK = 354817983,
            SHINGEN_ACT_ATTACK_HAMMER = -74807009,
            SHINGEN_ACT_ATTACK_HAMMER_A3 = 1044709959,
            SHINGEN_ACT_ATTACK_FU = 1194470005,
            SHINGEN_ACT_ATTACK_RIN = -1642700174,
            SHINGEN_ACT_ATTACK_KA = -398032827,
            SHINGEN_ACT_ATTACK_ZAN = 1490860482,
            SHINGEN_ACT_MOVE_ENTER = -2089984332,
            SHINGEN_COMB_MOVE_SIDESTEP = -2039713666,
            SHINGEN_COMB_MOVE_BACKJUMP = 1135442271,
            SHINGEN_COMB_MOVE_HIGHJUMP = 1035146038,
            SHINGEN_COMB_MOVE_RECOVERY = -1934215222,
            SHINGEN_COMB_MOW_LR = 364196189,
            SHINGEN_COMB_MOW_LR_STRIKE = 919108467,
            SHINGEN_COMB_MOW_LR_SWING = -2140484518,
            SHINGEN_COMB_STRIKE_AIR = 466924552,
            SHINGEN_COMB_STRIKE = -658585387,
            SHINGEN_COMB_STRIKE_AIR2_HAMMER = 1910011528,
            SHINGEN_COMB_SWING = -122141096,
            SHINGEN_COMB_KICK = -602755917,
            SHINGEN_COMB_HAMMER = 193750307,
            SHINGEN_COMB_HAMMER_A3 = 144443286,
            SHINGEN_COMB_FU = 75144663,
            SHINGEN_COMB_RIN = -1500649471,
            SHINGEN_COMB_KA = -1425131545,
            SHINGEN_COMB_ZAN = 1615279025,
            SHINGEN_COMB_ENTER = -1596051092,
            SHINGEN_COMB_DEV00 = -1194342796,
            SHINGEN_COMB_DEV01 = -808913182,
            SHINGEN_COMB_DEV02 = 1455531864,
            SHINGEN_COMB_DEV03 = 566663118,
            SHINGEN_COMB_DEV04 = -1079901587,
            SHINGEN_COMB_DEV05 = -928697605,
            ENEMY_BOSS_0004_A_LV1_A1_1 = -2058843163,
            ENEMY_BOSS_0004_A_LV1_A2_1 = -2029111876,
            ENEMY_BOSS_0004_A_LV1_A2_2 = 503800838,
            ENEMY_BOSS_0004_A_LV1_A3_1 = -2033426549,
            ENEMY_BOSS_0004_A_LV1_A3_2 = 533007921,
            ENEMY_BOSS_0004_A_LV1_D1 = -1589217142,
            ENEMY_BOSS_0004_A_LV1_D2 = 944711984,
            SHINGEN_AFTER_ATTACK_HIT = -898868869,
            SHINGEN_AVOID_COMB = -1873005145,
            SHINGEN_FORCE_EVACUATED = 67367400,
        }


        /// <summary>
        /// Calls to this method are compiled out unless the calling code defines UNITY_EDITOR, so
        /// without that symbol the inherited arrays are not filled here; the attribute is only
        /// allowed because the method returns void.
        /// </summary>
        [System.Diagnostics.ConditionalAttribute("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(System.Collections.Generic.List<System.Collections.Generic.List<string>> rows)
        {
            // Holds the hashes seen so far, not the cell text, so two different names that hash to
            // the same value also count as a duplicate.
            System.Collections.Generic.HashSet<uint> idDuplicateCheck = new System.Collections.Generic.HashSet<uint>();

            // Both arrays are sized to the row count and written at the same index, so m_keys[i]
            // is always the key of m_datas[i]; an empty list leaves both as zero-length arrays.
            m_keys = new ID[rows.Count];
            m_datas = new DataPack[rows.Count];
            // Shared index into both arrays, advanced only after a row's key and data have both
            // been stored.
            int count = 0;
            uint noneNameCrc = Rensaren.Core.CRC32.ComputeWithCheck("NONE");
            try
            {
            

                foreach (var row in rows)
                {
                    // Column 0 holds the row's name; a row with no cells throws from the list
                    // indexer here.
                    string rowId = row[0];

                    uint id = Rensaren.Core.CRC32.ComputeWithCheck(rowId);

                    // In the default unchecked context the uint hash is reinterpreted as the
                    // enum's int, so a hash above int.MaxValue comes out negative: 3000000000
                    // becomes -1294967296.
                    m_keys[count] = (ID)id;

                    // The key is already written above; HashSet.Add returns false for a hash that
                    // was added before, and that false goes to ExceptionCheck.Argument along with
                    // a duplicate-ID message and the hash and row name as its format arguments.
                    Rensaren.Core.ExceptionCheck.Argument(idDuplicateCheck.Add(id), "重複したIDが使用されています[{0}][{1}]", new object[] { id, rowId });

                    // Needs at least 19 cells. Columns 1 and 2 go through Convert.ToSingle, which
                    // parses with the current culture and throws FormatException on non-numeric
                    // text. Columns 3 to 18 are hashed in order into the sixteen ActionIds.
                    DataPack dataPack = new DataPack(
                        new float[]{
                            System.Convert.ToSingle(row[1]),
                            System.Convert.ToSingle(row[2]),
                        },
                        new int[]{
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[3]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[4]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[5]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[6]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[7]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[8]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[9]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[10]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[11]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[12]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[13]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[14]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[15]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[16]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[17]),
                            Rensaren.Core.CRC32.ComputeIntWithCheck(row[18]),
                        }
                        );

                    // Written at the same index as the key stored above, so the two arrays stay
                    // aligned row by row.
                    m_datas[count] = dataPack;

                    // When a row throws, the exception leaves the loop before this increment, so
                    // every later slot in both arrays keeps its default value.
                    ++count;
                }
            }
            catch(System.Exception)
            {
                throw;
            }
        }
    }
}
