/*
 * Builds a table of effect settings from rows of text, pairing each row's key with a DataPack of
 * seven values parsed from that row. SetDataFromTableDataPack replaces m_keys and m_datas, which
 * come from BaseClass, with arrays sized to the row count. It fills both arrays at the same index,
 * so entry i of one always belongs to entry i of the other. Each key is the CRC32 of the row's
 * first cell cast to the ID enum, and a set of checksums already seen catches repeated keys. The
 * nested ID enum names the known keys, EnumCompare compares and hashes them by their integer
 * value, and DataPack carries the per-effect values.
 */
using Rensaren.Core;
using Rensaren.Tool.DataTable;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace App
{
    /// <summary>
    /// BaseClass is given this class together with its nested DataPack, ID and EnumCompare as type
    /// arguments. The loader below writes into the base class's m_keys and m_datas arrays.
    /// </summary>
    public class DataTableEffect : BaseClass<DataTableEffect, DataTableEffect.DataPack, DataTableEffect.ID, DataTableEffect.EnumCompare>
    {
        /// <summary>
        /// Because of the Conditional attribute, the compiler drops every call to this method
        /// unless UNITY_EDITOR is defined where the call is compiled, so in other builds those
        /// calls never run. Each row must hold at least eight cells, indexes 0 to 7. A shorter row
        /// makes the List indexer throw ArgumentOutOfRangeException partway through loading.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(List<List<string>> rows)
        {
            // Stores raw uint checksums, not names. Two different names whose CRC32 values happen
            // to be equal are therefore treated as a duplicate, exactly like the same name used
            // twice.
            HashSet<uint> usedIds = new HashSet<uint>();
            // Both arrays are replaced before any row is parsed. If a later row fails, the fields
            // keep these new arrays partly filled. Slots that were never reached keep default
            // values: ID 0 and a DataPack with a null prefabAddress and zero numbers. An empty
            // rows list leaves both arrays at length zero.
            m_keys = new DataTableEffect.ID[rows.Count];
            m_datas = new DataTableEffect.DataPack[rows.Count];
            // This one counter indexes both arrays, which keeps them parallel: the key and the
            // data from the same row always share a slot.
            int index = 0;
            CRC32.ComputeWithCheck("NONE");
            try
            {
                foreach (List<string> row in rows)
                {
                    // Cell 0 is the key text. It is only hashed here and is not stored anywhere in
                    // DataPack.
                    string idName = row[0];
                    // The checksum depends only on the exact text of cell 0. A change in case or
                    // spacing gives a different key and so a different ID value.
                    uint id = CRC32.ComputeWithCheck(idName);
                    // The uint checksum is cast to int and then to ID. In the default unchecked
                    // context, values above int.MaxValue wrap to negative numbers: 3000000000
                    // becomes 3000000000 − 4294967296 = −1294967296. The key is written before the
                    // duplicate check on the next line, so a repeated row's key is already in
                    // m_keys when that check fails.
                    m_keys[index] = (DataTableEffect.ID)(int)id;
                    // HashSet.Add returns true the first time a checksum is added and false when
                    // it was already present. That result is passed to ExceptionCheck.Argument.
                    // The message's {0} and {1} placeholders are filled with the checksum and the
                    // cell 0 text, so a failing row can be traced back to its name.
                    ExceptionCheck.Argument(usedIds.Add(id), "重複したIDが使用されています[{0}][{1}]", new object[] { id, idName });
                    // Maps the row's cells to the DataPack fields. Cell 1 is used as-is for
                    // prefabAddress. Cells 2 and 3 go through Convert.ToInt32 and cells 4 and 6
                    // through Convert.ToSingle. Cells 5 and 7 are hashed to ints by
                    // CRC32.ComputeIntWithCheck. Convert returns 0 for a null cell, throws
                    // FormatException for non-numeric text and throws OverflowException for
                    // out-of-range numbers. Convert.ToSingle reads the text with the current
                    // culture's decimal separator.
                    DataTableEffect.DataPack data = new DataTableEffect.DataPack(row[1], Convert.ToInt32(row[2]), Convert.ToInt32(row[3]), Convert.ToSingle(row[4]), CRC32.ComputeIntWithCheck(row[5]), Convert.ToSingle(row[6]), CRC32.ComputeIntWithCheck(row[7]));
                    // The data is stored at the same slot as the key written above. Because
                    // DataPack is a struct, the array slot gets its own copy of data.
                    m_datas[index] = data;
                    // Advances once per row, and only after both arrays hold that row's entries.
                    index++;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Names key values as fixed 32-bit integers. Casting any int to this enum succeeds in C#
        /// even when no member has that value. So a row whose key checksum matches no name here is
        /// still stored, as an unnamed ID value.
        /// </summary>
        public enum ID
        {
            /// <summary>
            /// NONE is not zero, so default(ID), which is the value of any array slot never filled,
            /// is not NONE. Code that tests a key against NONE will not treat such a slot as NONE.
            /// </summary>
            NONE = 1225125243,
            EFF_STEP_GRAY = -1375076431,
            EFF_STEP_BROWN = -1554807285,
            EFF_STEP_BLACK = 1204791415,
            EFF_STEP_LEAF = -311836496,
            EFF_STEP_LEAF2 = -782670783,
            EFF_STEP_WATER = 897123973,
            EFF_STEP_WATER2 = -2026721116,
            EFF_STEP_ICE = -1982512748,
            EFF_STEP_WOOD = 392943962,
            EFF_MOVE_WATER = -447090989,
            EFF_MOVE_WATER_S = 1665134544,
            EFF_ALWAYS_WATER = 1298197349,
            EFF_HIT_SMALL_SLASH = -1175249205,
            EFF_HIT_SMALL_SLASH_FIRE = -1612139138,
            EFF_HIT_SMALL_SLASH_ELECTRIC = 926657267,
            EFF_HIT_SMALL_SLASH_ICE = 710639957,
            EFF_HIT_SMALL_STAB = -500867038,
            EFF_HIT_SMALL_STAB_FIRE = -511243678,
            EFF_HIT_SMALL_STAB_ELECTRIC = -1238445910,
            EFF_HIT_SMALL_STAB_ICE = -191356840,
            EFF_HIT_SMALL_BLOW = -336893067,
            EFF_HIT_SMALL_BLOW_FIRE = -163144005,
            EFF_HIT_SMALL_BLOW_ELECTRIC = 1180325213,
            EFF_HIT_SMALL_BLOW_ICE = -2102215994,
            EFF_HIT_LARGE_SLASH = -1015092871,
            EFF_HIT_LARGE_SLASH_FIRE = -765208133,
            EFF_HIT_LARGE_SLASH_ELECTRIC = -411043282,
            EFF_HIT_LARGE_SLASH_ICE = 324410421,
            EFF_HIT_LARGE_STAB = 92830377,
            EFF_HIT_LARGE_STAB_FIRE = -662006014,
            EFF_HIT_LARGE_STAB_ELECTRIC = -1838613937,
            EFF_HIT_LARGE_STAB_ICE = -88702277,
            EFF_HIT_LARGE_BLOW = 205943294,
            EFF_HIT_LARGE_BLOW_FIRE = -817167397,
            EFF_HIT_LARGE_BLOW_ELECTRIC = 1646034872,
            EFF_HIT_LARGE_BLOW_ICE = -1935927259,
            EFF_HIT_FIRE = -1709183987,
            EFF_HIT_ELECTRIC = 105591627,
            EFF_HIT_ICE = -581574254,
            EFF_HIT_GENERAL = 97502115,
            EFF_JUMP_SMOKE = -1742119183,
            EFF_JUMP_SMOKE_LEAF = 2108547401,
            EFF_JUMP_SMOKE_WATER = -242710500,
            EFF_LANDEING_SMOKE = -494595949,
            EFF_LANDEING_SMOKE_GRAY = -1555636205,
            EFF_LANDEING_SMOKE_BROWN = -1685713968,
            EFF_LANDEING_SMOKE_BLACK = 2132420012,
            EFF_LANDEING_SMOKE_LEAF = -534323438,
            EFF_LANDEING_SMOKE_WATER = 229411678,
            EFF_LANDEING_SMOKE_ICE = -1415520994,
            EFF_LANDEING_SMOKE_WOOD = 438617848,
            EFF_LANDEING_SMOKE_GRAY2 = -1631012557,
            EFF_LANDEING_SMOKE_BROWN2 = -1667372334,
            EFF_LANDEING_SMOKE_BLACK2 = -976598037,
            EFF_LANDEING_SMOKE_LEAF2 = -376641126,
            EFF_LANDEING_SMOKE_WATER2 = -1777635723,
            EFF_LANDEING_SMOKE_ICE2 = -529456205,
            EFF_LANDEING_SMOKE_WOOD2 = -1448484635,
            EFF_LANDEING_SMOKE2_GRAY = 1542382585,
            EFF_LANDEING_SMOKE2_BROWN = -610162507,
            EFF_LANDEING_SMOKE2_BLACK = 1060996809,
            EFF_LANDEING_SMOKE2_LEAF = 412015864,
            EFF_LANDEING_SMOKE2_WATER = 1300965435,
            EFF_LANDEING_SMOKE2_ICE = 1628266179,
            EFF_SMOKE_MOVE_BROWN = 1849558382,
            EFF_SMOKE_MOVE_GRAY = 344721732,
            EFF_SMOKE_MOVE_BLACK = -1969083630,
            EFF_SMOKE_MOVE_LEAF = 1475098181,
            EFF_SMOKE_MOVE_WATER = -132872736,
            EFF_SMOKE_MOVE_ICE = -602558112,
            EFF_RAISE2 = -451659344,
            EFF_PLAYER_MOVE = -1372415466,
            EFF_PLAYER_MOVE_FIRE = 425219867,
            EFF_PLAYER_MOVE_ELECTRIC = 1908089249,
            EFF_PLAYER_MOVE_ICE = 1231761541,
            EFF_PLAYER_MOVE2 = -290506298,
            EFF_PLAYER_MOVE2_FIRE = -893257201,
            EFF_PLAYER_MOVE2_ELECTRIC = -1069965977,
            EFF_PLAYER_MOVE2_ICE = 103997410,
            EFF_PLAYER_STEP_ELECTRIC = -1270666657,
            EFF_BUDDY_MOVE = -337256461,
            EFF_BUDDY_APPEAR = -1271245495,
            EFF_BUDDY_SMOKE = 138823922,
            EFF_BUDDY_SMOKE2 = 1231973237,
            EFF_STAN = -1966221765,
            EFF_PLAYER_SLASH1 = -1879302232,
            EFF_PLAYER_SLASH1_FIRE = 2072381902,
            EFF_PLAYER_SLASH1_ELECTRIC = -1173060779,
            EFF_PLAYER_SLASH1_ICE = 1244150489,
            EFF_PLAYER_SLASH2 = 385175058,
            EFF_PLAYER_SLASH2_FIRE = -49120416,
            EFF_PLAYER_SLASH2_ELECTRIC = 1361262678,
            EFF_PLAYER_SLASH2_ICE = 227033097,
            EFF_PLAYER_SLASH2_2 = 1572669525,
            EFF_PLAYER_SLASH2_2_FIRE = -994397586,
            EFF_PLAYER_SLASH2_2_ELECTRIC = 374955075,
            EFF_PLAYER_SLASH2_2_ICE = -1494053654,
            EFF_PLAYER_SLASH2_3 = 716847299,
            EFF_PLAYER_SLASH2_3_FIRE = 266756555,
            EFF_PLAYER_SLASH2_3_ELECTRIC = -107268227,
            EFF_PLAYER_SLASH2_3_ICE = -1684888230,
            EFF_PLAYER_SLASH2_4 = -1260475040,
            EFF_PLAYER_SLASH2_4_FIRE = 316887411,
            EFF_PLAYER_SLASH2_4_ELECTRIC = 457649156,
            EFF_PLAYER_SLASH2_4_ICE = 699562314,
            EFF_PLAYER_SLASH_DIST1 = 380167460,
            EFF_PLAYER_STAB1 = 2034676275,
            EFF_PLAYER_STAB1_FIRE = -394337302,
            EFF_PLAYER_STAB1_ELECTRIC = -2074982655,
            EFF_PLAYER_STAB1_ICE = -1153596588,
            EFF_PLAYER_STAB1_2 = 1697238066,
            EFF_PLAYER_STAB1_2_FIRE = -83702603,
            EFF_PLAYER_STAB1_2_ELECTRIC = 588852748,
            EFF_PLAYER_STAB1_2_ICE = -1416983988,
            EFF_PLAYER_STAB1_3 = 305069220,
            EFF_PLAYER_STAB1_3_FIRE = 811474704,
            EFF_PLAYER_STAB1_3_ELECTRIC = -858045134,
            EFF_PLAYER_STAB1_3_ICE = -1763007492,
            EFF_PLAYER_STAB1_4 = -1941280505,
            EFF_PLAYER_STAB1_4_FIRE = 760950696,
            EFF_PLAYER_STAB1_4_ELECTRIC = 772234827,
            EFF_PLAYER_STAB1_4_ICE = 617250796,
            EFF_PLAYER_STAB2 = -531635319,
            EFF_PLAYER_STAB2_FIRE = 1860866372,
            EFF_PLAYER_STAB2_ELECTRIC = 1868954626,
            EFF_PLAYER_STAB2_ICE = -56755836,
            EFF_PLAYER_STAB2_2 = 1735357035,
            EFF_PLAYER_STAB2_2_FIRE = 1972226902,
            EFF_PLAYER_STAB2_2_ELECTRIC = 1418198268,
            EFF_PLAYER_STAB2_2_ICE = -1704816431,
            EFF_PLAYER_STAB2_3 = 275268349,
            EFF_PLAYER_STAB2_3_FIRE = -1093592845,
            EFF_PLAYER_STAB2_3_ELECTRIC = -1153067070,
            EFF_PLAYER_STAB2_3_ICE = -1492993695,
            EFF_PLAYER_STAB2_4 = -1911761058,
            EFF_PLAYER_STAB2_4_FIRE = -1546377141,
            EFF_PLAYER_STAB2_4_ELECTRIC = 1503235259,
            EFF_PLAYER_STAB2_4_ICE = 354575729,
            EFF_PLAYER_BEAT1 = -788821716,
            EFF_PLAYER_BEAT1_FIRE = -1616382214,
            EFF_PLAYER_BEAT1_ELECTRIC = 1346235340,
            EFF_PLAYER_BEAT1_ICE = 1696073045,
            EFF_PLAYER_POWER = 984572314,
            EFF_PLAYER_POWER2 = 171273014,
            EFF_PLAYER_POWER_WEPON = -998132875,
            EFF_PLAYER_POWER_WEPON2 = 981383693,
            EFF_PLAYER_HIGH_ATTACK = -598045735,
            EFF_PLAYER_PARRY = 1323993436,
            EFF_PLAYER_PARRY_SUCCESS = 1796626353,
            EFF_PLAYER_PARRY_ATTACK = -1972487267,
            EFF_PLAYER_PARRY_ATTACK_FIRE = -1091068278,
            EFF_PLAYER_PARRY_ATTACK_ELECTRIC = -1961583422,
            EFF_PLAYER_PARRY_ATTACK_ICE = -2122006431,
            EFF_PLAYER_PARRY_ATTACK2 = -1797177393,
            EFF_PLAYER_GUARD = 1043821558,
            EFF_STATUS_FIRE = -2083628794,
            EFF_STATUS_ELECTRIC = -292039633,
            EFF_STATUS_ICE = 1624677124,
            EFF_AURA_START_FIRE = 385315544,
            EFF_AURA_START_ELECTRIC = -1830462987,
            EFF_AURA_START_ICE = -424163380,
            EFF_AURA_FIRE_1 = 401363529,
            EFF_AURA_FIRE_2 = -1897593869,
            EFF_AURA_FIRE_3 = -102616219,
            EFF_AURA_ELECTRIC_1 = 555638983,
            EFF_AURA_ELECTRIC_2 = -1206439555,
            EFF_AURA_ELECTRIC_3 = -821034517,
            EFF_AURA_ICE_1 = -1171976627,
            EFF_AURA_ICE_2 = 590110711,
            EFF_AURA_ICE_3 = 1412132705,
            EFF_AURA_END_FIRE = -1472709253,
            EFF_AURA_END_ELECTRIC = -700026647,
            EFF_AURA_END_ICE = 585659582,
            EFF_PLAYER_WEAPON_FIRE = -2045323265,
            EFF_PLAYER_WEAPON_ELECTRIC = -942079984,
            EFF_PLAYER_WEAPON_ICE = -1206947389,
            EFF_PLAYER_WEAPON = -1799324676,
            EFF_PLAYER_WEAPON2 = -1370832831,
            EFF_PLAYER_WEAPON3 = -649203497,
            EFF_PLAYER_WEAPON4 = 1193895284,
            EFF_ATTACK_SMOKE1 = 1835783148,
            EFF_ATTACK_SMOKE2 = -194870698,
            EFF_ATTACK_SMOKE3 = -2090487104,
            EFF_ATTACK_SMOKE4 = 486614883,
            EFF_ATTACK_SMOKE_WATER = 1938666946,
            EFF_EXPLOSION1 = 2030494919,
            EFF_EXPLOSION2 = -535841411,
            EFF_EXPLOSION3 = -1761049109,
            EFF_BUDDYACTIONA_ITEM1 = 1764450615,
            EFF_BUDDYACTIONA_SMOKE1 = -724134413,
            EFF_BUDDYATTACKA_EXPLODE1 = 567650137,
            EFF_BUDDYATTACKA_FUSE = 1353299896,
            EFF_BUDDYATTACKA_TRAIL = 1549972598,
            EFF_BUDDYATTACKA_TRACK = 954845535,
            EFF_BUDDYATTACKA_KOMA1 = -204061302,
            EFF_BUDDYATTACKA_EXPLODE2 = -1193478429,
            EFF_BUDDYACTIONB_PUNCH1 = -1889766291,
            EFF_BUDDYATTACKB_PUNCH1 = -1405054869,
            EFF_BUDDYATTACKB_PUNCH1_1 = 1529011766,
            EFF_BUDDYATTACKB_PUNCH1_2 = -1037332596,
            EFF_BUDDYATTACKB_PUNCH1_3 = -1255358694,
            EFF_BUDDYATTACKB_PUNCH1_END = -451084043,
            EFF_BUDDYATTACKB_PUNCH2 = 894026193,
            EFF_BUDDYATTACKB_PUNCH3 = 1112469831,
            EFF_BUDDYATTACKB_WIRE1 = 827546369,
            EFF_BUDDYATTACKB_WIRE2 = -1470494021,
            EFF_BUDDYATTACKB_WIRE3 = -547538387,
            EFF_BUDDYATTACKB_WIRE_END = -414375972,
            EFF_BUDDYATTACKB_TRACK = 151114690,
            EFF_BUDDYATTACKB_ELECTRIC = 87420990,
            EFF_BUDDYATTACKB_ELECTRIC2 = -609118634,
            EFF_BUDDYATTACKB_ELECTRIC_START1 = 2133854284,
            EFF_BUDDYATTACKB_ELECTRIC_START2 = -432449034,
            EFF_BUDDYATTACKB_FIST = -1447968784,
            EFF_BUDDYATTACKB_JUMP = 628597146,
            EFF_BUDDYATTACKC_BEAT1 = 944490950,
            EFF_BUDDYATTACKC_BEAT2 = -1589471108,
            EFF_BUDDYATTACKC_ICE1 = 374987221,
            EFF_BUDDYATTACKC_START_ICE1 = 2047821129,
            EFF_BUDDYATTACKC_END_ICE1 = -1106429418,
            EFF_BUDDYATTACKC_ROTATE1 = -1517317586,
            EFF_BUDDYATTACKC_TORNADO1_1 = 1645506156,
            EFF_BUDDYATTACKC_TRACK = -1351165834,
            EFF_BUDDYATTACKC_THROW = 906387943,
            EFF_TRAIL1 = -2000432315,
            EFF_TRAIL2 = 298484479,
            EFF_TRAIL3 = 1724756585,
            EFF_TRAIL4 = -123131958,
            EFF_TRAIL5 = -1884416164,
            EFF_ENEMY_SPAWN_ZAKO = 1941241435,
            EFF_ENEMY_DEATH_ZAKO = -1222600076,
            EFF_ENEMY_DEATH_CHIEF = -202303478,
            EFF_ENEMY_SLASH_ZAKO1 = -1524725357,
            EFF_ENEMY_SLASH_ZAKO2 = 1008195625,
            EFF_ENEMY_SLASH_ZAKO2_2 = 2019818494,
            EFF_ENEMY_ARROW_ZAKO1 = 1160573749,
            EFF_ENEMY_ARROW_ZAKO2 = -601513329,
            EFF_ENEMY_STAB_ZAKO1 = 1116376583,
            EFF_ENEMY_STAB_ZAKO2 = -612114499,
            EFF_ENEMY_SCRATCH_ZAKO1 = -2089732696,
            EFF_FORMATION_ATTACK1 = 493969525,
            EFF_FORMATION_ATTACK2 = -2072497713,
            EFF_FORMATION_ATTACK3 = -209780391,
            EFF_ENEMY_RUSH1 = 934527540,
            EFF_ENEMY_RUSH2 = -1363504242,
            EFF_ENEMY_SMOKE = -167303162,
            EFF_ENEMY_POWER = 348897500,
            EFF_ENEMY_CORE1 = -503586937,
            EFF_ENEMY_CORE2 = 2029162045,
            EFF_ENEMY_CORE3 = 267763371,
            EFF_ENEMY_ROTATE1 = 1882224113,
            EFF_ENEMY_ROTATE2 = -382131125,
            EFF_ENEMY_ROTATE3 = -1640098595,
            EFF_ENEMY_OMEN = 556718484,
            EFF_ENEMY_POISON_AREA = 281253632,
            EFF_ENEMY_POISON_SMOKE = 830895986,
            EFF_ENEMY_FEATHER = 1283079139,
            EFF_ENEMY_FEATHER_GATE = -1636881893,
            EFF_ENEMY_TORNADO = 1888004572,
            EFF_ENEMY_TORNADO2 = -1782536101,
            EFF_ENEMY_GUARD = 273928880,
            EFF_CHIEF1_STAB1 = -538222921,
            EFF_CHIEF1_STAB1_2 = -1820681853,
            EFF_CHIEF1_STAB2 = 1189220109,
            EFF_CHIEF1_STAB2_2 = -1858328614,
            EFF_CHIEF1_STAB2_3 = -432335028,
            EFF_CHIEF1_SLASH1 = 1703933309,
            EFF_CHIEF1_BEAT1 = 1985373608,
            EFF_CHIEF1_BEAT2 = -278973422,
            EFF_CHIEF1_BEAT3 = -1739062140,
            EFF_CHIEF1_MOW1 = -235209257,
            EFF_CHIEF1_MOW2 = 1760799853,
            EFF_CHIEF1_MOW3 = 536124667,
            EFF_CHIEF1_JUMP1 = 2068399510,
            EFF_CHIEF1_JUMP2 = -499117012,
            EFF_CHIEF1_JUMP3 = -1790499654,
            EFF_CHIEF2_SLASH1 = -352259426,
            EFF_CHIEF2_SLASH2 = 1913234212,
            EFF_CHIEF2_STRAIGHT1 = 461656707,
            EFF_CHIEF2_STRAIGHT2 = -2104687815,
            EFF_CHIEF2_MOVE1 = -521953691,
            EFF_CHIEF2_RUSH1 = -1902996117,
            EFF_CHIEF2_RUSH2 = 396084433,
            EFF_CHIEF2_RUSH3 = 1620898887,
            EFF_CHIEF2_RUSH4 = -17276444,
            EFF_CHIEF2_ROAR1 = 515485525,
            EFF_CHIEF2_HOOK1 = -1518885788,
            EFF_CHIEF2_HIP1 = 192714046,
            EFF_CHIEF2_HAMMER1 = 2130308214,
            EFF_CHIEF2_HAMMER2 = -403653172,
            EFF_CHIEF3_EYE1 = 433707810,
            EFF_CHIEF3_CROSSBOW1 = -882990468,
            EFF_CHIEF3_DRILLA1 = 140663244,
            EFF_CHIEF3_DRILLA2 = -1855256458,
            EFF_CHIEF3_DRILLA3 = -429115168,
            EFF_CHIEF3_DRILLA4 = 2013834563,
            EFF_CHIEF3_DRILLB1 = 592382479,
            EFF_CHIEF3_DRILLB2 = -1169794123,
            EFF_CHIEF3_DRILLB3 = -851350749,
            EFF_CHIEF3_DRILLB4 = 1394998912,
            EFF_CHIEF3_DRILLB5 = 606260758,
            EFF_CHIEF3_DRILLB6 = -1121214548,
            EFF_CHIEF3_ROLLER1 = 368710672,
            EFF_CHIEF3_ROLLER2 = -1930213974,
            EFF_CHIEF3_ROLLER3 = -67865284,
            EFF_CHIEF3_ROLLER4 = 1703993503,
            EFF_CHIEF3_ROLLER5 = 311939081,
            EFF_CHIEF3_ROLLER6 = -1952546381,
            EFF_CHIEF3_FIRE1 = 321278912,
            EFF_CHIEF3_FIRE2 = -1976630662,
            EFF_CHIEF4_SLASH1 = 762313497,
            EFF_CHIEF4_STRAIGHT1 = -214853440,
            EFF_CHIEF4_BEAM1 = -1083251945,
            EFF_CHIEF4_BEAM2 = 644330157,
            EFF_CHIEF4_FIST = 722454276,
            EFF_CHIEF4_FIST2 = 496203219,
            EFF_CHIEF4_FIST3 = 1788101957,
            EFF_CHIEF4_ICE1 = 1606120068,
            EFF_CHIEF4_END_ICE1 = 2077853706,
            EFF_CHIEF4_HAMMER1 = 233018876,
            EFF_CHIEF4_HAMMER2 = -1796553658,
            EFF_CHIEF5_SLASH1 = -507118713,
            EFF_CHIEF5_STRAIGHT1 = 851396352,
            EFF_CHIEF5_FIST = -531426143,
            EFF_CHIEF5_FIST2 = -1142653337,
            EFF_CHIEF5_ELECTRIC = -1058979294,
            EFF_CHIEF5_ELECTRIC2 = -814408021,
            EFF_CHIEF5_ELECTRIC_START1 = -1247114459,
            EFF_CHIEF5_ELECTRIC_START2 = 748935839,
            EFF_CHIEF5_ROAR1 = -618753573,
            EFF_CHIEF5_HAMMER1 = 446202303,
            EFF_CHIEF5_HAMMER2 = -2087596027,
            EFF_CHIEF5_DRUM1 = 1085831561,
            EFF_CHIEF5_DRUM2 = -642701261,
            EFF_CHIEF5_TUNO1 = -1614088031,
            EFF_CHIEF5_TUNO2 = 113486107,
            EFF_BOSS1_SLASH1 = -389580127,
            EFF_BOSS1_HITTING1 = -584043616,
            EFF_BOSS1_HITTING2 = 1144611354,
            EFF_BOSS1_WEAPON1 = 1324880442,
            EFF_BOSS1_WEAPON2 = -672054400,
            EFF_BOSS1_MOVE1 = -1853248025,
            EFF_BOSS1_BEAM1 = -1378556497,
            EFF_BOSS1_BEAM2 = 886944789,
            EFF_BOSS1_BEAM3 = 1138394243,
            EFF_BOSS1_BITING1 = 1506652337,
            EFF_BOSS1_SOMKE1 = 1110061900,
            EFF_BOSS2_SLASH1 = 1716026690,
            EFF_BOSS2_STAB1 = -1367249611,
            EFF_BOSS2_STAB2 = 931675279,
            EFF_BOSS2_AIR_STAB1 = 2095712144,
            EFF_BOSS2_AIR_STAB2 = -438086102,
            EFF_BOSS2_AIR_STAB3 = -1830525252,
            EFF_BOSS2_AIR_STAB4 = 209777439,
            EFF_BOSS2_AIR_STAB5 = 2072494985,
            EFF_BOSS2_DEBRI1 = 2145900936,
            EFF_BOSS2_WEAPON1 = 2004168447,
            EFF_BOSS2_WEAPON2 = -293830843,
            EFF_BOSS2_WEAPON3 = -1719971885,
            EFF_BOSS2_WEAPON4 = 119528048,
            EFF_BOSS2_WEAPON5 = 1880681190,
            EFF_BOSS2_WEAPON_EXPLODE = -971130382,
            EFF_BOSS2_SPIRIT = 602792335,
            EFF_AURA_BOSS2_ELECTRIC = -943569662,
            EFF_AURA_BOSS2_END_ELECTRIC = -377402903,
            EFF_AURA_BOSS2_START_ELECTRIC = -840896966,
            EFF_BOSS2_SLASH1_ELECTRIC = 1655901727,
            EFF_BOSS2_STAB1_ELECTRIC = 787797929,
            EFF_BOSS2_STAB2_ELECTRIC = -977048406,
            EFF_BOSS2_AIR_STAB1_ELECTRIC = 397084994,
            EFF_BOSS2_AIR_STAB2_ELECTRIC = -56839615,
            EFF_BOSS2_AIR_STAB3_ELECTRIC = 324983167,
            EFF_BOSS2_AIR_STAB4_ELECTRIC = -243088890,
            EFF_BOSS2_AIR_STAB5_ELECTRIC = 507554104,
            EFF_BOSS2_AIR_STAB6_ELECTRIC = -176745925,
            EFF_BOSS2_SLASH1_ELECTRIC_L = 695345141,
            EFF_BOSS2_STAB1_ELECTRIC_L = 1692545276,
            EFF_BOSS2_STAB2_ELECTRIC_L = 326951436,
            EFF_BOSS2_AIR_STAB1_ELECTRIC_L = -1207706537,
            EFF_BOSS2_SLASH_WEAPON1 = 426784286,
            EFF_AURA_BOSS2_HIGH_ATTACK = -1015423993,
            EFF_AURA_BOSS2_HIGH_ATTACK_START = 919281228,
            EFF_BOSS2_MOVE1 = -1604208774,
            EFF_BOSS2_MOVE2 = 963176128,
            EFF_BOSS2_MOVE1_ELECTRIC = -2119649588,
            EFF_BOSS2_MOVE2_ELECTRIC = 1788808655,
            EFF_BOSS2_MOVE_START = -1912182106,
            EFF_BOSS2_SMOKE1 = 476884804,
            EFF_BOSS2_WARP = 1488243177,
            EFF_BOSS3_SLASH1 = -1427997220,
            EFF_BOSS3_SLASH2 = 871050342,
            EFF_BOSS3_SLASH3 = 1156324592,
            EFF_BOSS3_WEAPON1 = 1611545276,
            EFF_BOSS3_WEAPON2 = -116954362,
            EFF_BOSS3_DEBRI1 = -1286743786,
            EFF_BOSS3_DEBRI2 = 709134508,
            EFF_BOSS3_BEAT1 = -1588896354,
            EFF_BOSS3_TORNADO1 = 1844623820,
            EFF_BOSS3_KICK1 = 676551335,
            EFF_BOSS3_HAMMER1 = -429248955,
            EFF_BOSS3_HAMMER2 = 2137227263,
            EFF_BOSS3_HAMMER3 = 140791657,
            EFF_BOSS3_MOVE1 = 102153422,
            EFF_BOSS3_DEBRI3 = 1564719162,
            EFF_BOSS3_SMOKE1 = -792285222,
            EFF_BOSS3_FIRE1 = 1403288287,
            EFF_BOSS3_FIRE2 = -894620827,
            EFF_BOSS3_FIRE3 = -1112925197,
            EFF_BOSS3_TORNADO2 = -184817546,
            EFF_BOSS3_WOOD1 = 648714835,
            EFF_BOSS3_WOOD2 = -1079784471,
            EFF_BOSS3_WOOD3 = -928711809,
            EFF_BOSS3_WOOD4 = 1455451868,
            EFF_BOSS_APPEAR = 1298204033,
            EFF_AURA_DARK = 350577851,
            EFF_ONIBI1_AURA = 2087090880,
            EFF_ONIBI1_START = -133226090,
            EFF_ONIBI1_AURA_MOVE = -1496743012,
            EFF_ONIBI1_OMEN = 464545340,
            EFF_ONIBI1_EXPLODE = 921785260,
            EFF_ONIBI2_AURA = -84801426,
            EFF_ONIBI2_START = -907592949,
            EFF_ONIBI2_AURA_MOVE = 1059841437,
            EFF_ONIBI2_OMEN = -1658579822,
            EFF_ONIBI2_EXPLODE = 259813225,
            EFF_ONIBI3_AURA = 833543115,
            EFF_ONIBI3_START = 1871720639,
            EFF_ONIBI3_AURA_MOVE = -22726051,
            EFF_ONIBI3_OMEN = 1450755895,
            EFF_ONIBI3_EXPLODE = 403143466,
            EFF_SLIM_FIRE = -1533110217,
            EFF_SLIM_ELECTRIC = 702308259,
            EFF_ARROW_TRAIL = 1524172175,
            EFF_ARROW_TRAIL2 = 1737030073,
            EFF_BLOOD = -912616449,
            EFF_BLOOD_SCATTER = -1872460581,
            EFF_MONEY = -1051441756,
            EFF_RECOVER = 689125480,
            EFF_RECOVER_AREA = 2061487815,
            EFF_RECOVER_SMOKE = 887897144,
            EFF_MAP_SMOKE = 1790824738,
            EFF_MAP_SAVE = 2000280841,
            EFF_MAP_SAVE_END = -477304819,
            EFF_MAP_SMOKE_VARIOUS = 1152635236,
            EFF_MAP_SMOKE_VARIOUS2 = 1347332253,
            EFF_MAP_BOTTLE_END = -1427469875,
            EFF_MAP_TRAP_FIRE = -961295342,
            EFF_MAP_ROTATE = 1769230394,
            EFF_MAP_MARKER = -600694072,
            EFF_MAP_WOOD = 516095706,
            EFF_MAP_WOOD_SMOKE = -1166557484,
            EFF_MAP_ROCK = 353786997,
            EFF_MAP_STEP_BROWN1 = -597532508,
            EFF_MAP_STEP_BROWN2 = 1164652830,
            EFF_MAP_SMOKE_ICE = 1795145599
        }

        /// <summary>
        /// Lets hashed collections such as Dictionary or HashSet compare ID keys through these two
        /// methods rather than through the default comparer.
        /// </summary>
        public class EnumCompare : IEqualityComparer<DataTableEffect.ID>
        {
            /// <summary>
            /// Compares the underlying integers directly, so two IDs are equal exactly when their
            /// values match, whether or not that value has a member name.
            /// </summary>
            public bool Equals(DataTableEffect.ID x, DataTableEffect.ID y)
            {
                return x == y;
            }

            /// <summary>
            /// Returns the underlying int unchanged. Equal IDs therefore always get equal hash
            /// codes, as the IEqualityComparer contract requires. Because the cast is one-to-one,
            /// distinct ID values never share a hash code. Negative members, such as the many
            /// negative entries above, simply produce negative hash codes.
            /// </summary>
            public int GetHashCode(DataTableEffect.ID obj)
            {
                return (int)obj;
            }
        }

        /// <summary>
        /// Serializable marks the struct for serializers that honor the attribute. Sequential
        /// layout with Pack = 4 keeps the fields in declared order and caps their alignment at 4
        /// bytes.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            /// <summary>
            /// The parameters come in the same order as row cells 1 to 7 in the loader. Reordering
            /// them without also changing the loader's call would silently assign cells to the
            /// wrong fields whenever the swapped types match.
            /// </summary>
            public DataPack(string _prefabAddress, int _basePoolCount, int _poolCountLowEndOverride, float _poolAutoRecallDuration, int _fadeMethod, float _staticPlaybackSpeed, int _exceptionalFade)
            {
                this.prefabAddress = _prefabAddress;
                this.basePoolCount = _basePoolCount;
                this.poolCountLowEndOverride = _poolCountLowEndOverride;
                this.poolAutoRecallDuration = _poolAutoRecallDuration;
                this.fadeMethod = _fadeMethod;
                this.staticPlaybackSpeed = _staticPlaybackSpeed;
                this.exceptionalFade = _exceptionalFade;
            }

            /// <summary>
            /// Holds the text of cell 1 exactly as read, with no trimming or validation. It is null
            /// only in array slots the loader never reached.
            /// </summary>
            public string prefabAddress;
            /// <summary>
            /// Parsed from cell 2 with Convert.ToInt32. Nothing here checks that it is zero or
            /// greater.
            /// </summary>
            public int basePoolCount;
            /// <summary>
            /// Parsed from cell 3 and stored separately from basePoolCount. This struct never
            /// combines the two values or chooses between them.
            /// </summary>
            public int poolCountLowEndOverride;
            /// <summary>
            /// Parsed from cell 4 as a float using the current culture. An empty-string cell throws
            /// FormatException, while a null cell yields 0.
            /// </summary>
            public float poolAutoRecallDuration;
            /// <summary>
            /// Holds the int checksum of cell 5's text rather than a number parsed from it. Code
            /// reading this field must compare it against checksums of the same strings, not
            /// against small integers.
            /// </summary>
            public int fadeMethod;
            /// <summary>
            /// Parsed from cell 6 as a float, in the same way as poolAutoRecallDuration.
            /// </summary>
            public float staticPlaybackSpeed;
            /// <summary>
            /// Like fadeMethod, holds the int checksum of a cell's text, here cell 7. A given text
            /// always produces the same value.
            /// </summary>
            public int exceptionalFade;
        }
    }
}
