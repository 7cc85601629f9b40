/*
 * Builds the gimmick difficulty table from rows of strings. Each row's ID string is hashed into a
 * key, and its other columns become a DataPack holding a level number, the hashed ID of the next
 * level and seven float stats. Keys and data go into two arrays of equal length, matched by index.
 * The base class receives these arrays, with the ID enum as key type and EnumCompare as comparer.
 * The loader runs in editor builds only.
 */
using Rensaren.Core;
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace App
{
public class DataTableGimmickDifficulty : Rensaren.Tool.DataTable.BaseClass<DataTableGimmickDifficulty, DataTableGimmickDifficulty.DataPack, DataTableGimmickDifficulty.ID, DataTableGimmickDifficulty.EnumCompare>
{
    /// <summary>
    /// Calls compile only where UNITY_EDITOR is defined. Each call discards the previous arrays and
    /// allocates new ones of rows.Count entries, so an empty list leaves two empty arrays and a
    /// table with no entries.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void SetDataFromTableDataPack(System.Collections.Generic.List<System.Collections.Generic.List<string>> rows)
    {
        // Holds every hashed ID seen in this call. A repeat is caught whether the same string
        // appears twice or two different strings give the same hash value.
        System.Collections.Generic.HashSet<uint> regIDs = new System.Collections.Generic.HashSet<uint>();

        m_keys = new ID[rows.Count];
        m_datas = new DataPack[rows.Count];

        int i = 0;
        uint keyNONE = CRC32.ComputeWithCheck("NONE");
        // Any exception, including the duplicate-ID check and a failed number conversion, ends the
        // loop and is passed on to the caller.
        try {
            // i advances only after a row is fully stored, so it counts complete rows. When a row
            // throws, data slots from i onward stay as zeroed DataPacks, and key slots after i
            // stay at 0.
            foreach (System.Collections.Generic.List<string> row in rows) {
                string strId = row[0];
                uint id = CRC32.ComputeWithCheck(strId);
                // Written before the duplicate check, so a repeated ID still lands in its key slot
                // before the exception.
                m_keys[i] = (ID)id;
                ExceptionCheck.Argument(regIDs.Add(id), "重複したIDが使用されています[{0}][{1}]", id, strId);

                // Columns are read by fixed position: 1 is the numeric level, 2 is the next
                // level's ID string, which is hashed here, and 3 to 9 are floats in the same order
                // as the fields below. A row shorter than ten columns throws and stops the load.
                // The exception reaches the caller.
                DataPack dataPack = new DataPack(
                    Convert.ToInt32(row[1]),
                    CRC32.ComputeIntWithCheck(row[2]),
                    Convert.ToSingle(row[3]),
                    Convert.ToSingle(row[4]),
                    Convert.ToSingle(row[5]),
                    Convert.ToSingle(row[6]),
                    Convert.ToSingle(row[7]),
                    Convert.ToSingle(row[8]),
                    Convert.ToSingle(row[9])
                );
                m_datas[i] = dataPack;
                i++;
            }
        }
        catch (Exception) {
            // Rethrows with the original stack trace, and nothing is logged here, unlike the
            // condition-effect loader.
            throw;
        }
    }

    /// <summary>
    /// Nine four-byte fields, kept in declaration order with 4-byte packing, give 36 bytes per
    /// entry. The constructor parameters follow the same order as columns 1 to 9.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct DataPack
    {
        public int levelNumeric;                // 数値Lv
        public int nextLevelID;                 // 次のレベルのID
        public float attack;                // 攻撃力
        public float attackPhysicsPoint;    // 物理攻撃
        public float attackStunPoint;       // 気絶攻撃
        public float attackFirePoint;       // 炎属性の攻撃
        public float attackIcePoint;        // 氷属性の攻撃
        public float attackElectricPoint;   // 電気属性の攻撃
        public float hitPoint;          // 体力
        public DataPack(
            int _levelNumeric,
            int _nextLevelID,
            float _attack,
            float _attackPhysicsPoint,
            float _attackStunPoint,
            float _attackFirePoint,
            float _attackIcePoint,
            float _attackElectricPoint,
            float _hitPoint
        ) {
                levelNumeric = _levelNumeric;
                nextLevelID = _nextLevelID;
                attack = _attack;
                attackPhysicsPoint = _attackPhysicsPoint;
                attackStunPoint = _attackStunPoint;
                attackFirePoint = _attackFirePoint;
                attackIcePoint = _attackIcePoint;
                attackElectricPoint = _attackElectricPoint;
                hitPoint = _hitPoint;
            }
    }

    /// <summary>
    /// Equality is plain enum equality, and the hash is the member's int value, so two IDs hash the
    /// same only when they are equal.
    /// </summary>
    public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
    {
        public bool  Equals(ID x, ID y) { return x == y; }
        public int GetHashCode(ID obj) { return (int)obj; }
    }

    /// <summary>
    /// Members carry fixed signed values. A row whose hashed ID matches none of them still loads,
    /// because the cast to the enum does not check membership.
    /// </summary>
    public enum ID
    {
        NONE = 1225125243,
        GIMMICK_DUMMY_Level1 = 376657602,
        GIMMICK_DUMMY_Level30 = -1282314903,
        GIMMICK_DUMMY_Level31 = -996778497,
        GIMMICK_DUMMY_Level60 = -823748308,
        GIMMICK_DUMMY_Level61 = -1176393286,
        GIMMICK_DUMMY_Level91 = 1048163701,
        GIMMICK_DUMMY_Level97 = -686157760,
        GIMMICK_DUMMY_Level98 = 1201999313,
        GIMMICK_DUMMY_Level99 = 815938887,
        GIMMICK_CHAR_001_Level1 = 1317377656,
        GIMMICK_CHAR_001_Level99 = 458133781,
        GIMMICK_CHAR_081_Level1 = -178441120,
        GIMMICK_CHAR_081_Level99 = 144298465,
        GIMMICK_CHAR_041_Level1 = 325699444,
        GIMMICK_CHAR_041_Level99 = 312815983,
        GIMMICK_CHAR_061_Level1 = 1033891826,
        GIMMICK_CHAR_061_Level99 = 374399314,
        GIMMICK_PROP_PILLAR_000_Level1 = -725104873,
        GIMMICK_PROP_PILLAR_000_Level99 = -958812275,
        GIMMICK_PROP_WALL_000_Level1 = -438581898,
        GIMMICK_PROP_WALL_000_Level99 = -60956095,
        GIMMICK_CHAR_BULLET_000_Level1 = 238705917,
        GIMMICK_CHAR_BULLET_000_Level30 = 99551582,
        GIMMICK_CHAR_BULLET_000_Level31 = 1927821768,
        GIMMICK_CHAR_BULLET_000_Level60 = 2023292187,
        GIMMICK_CHAR_BULLET_000_Level61 = 262131085,
        GIMMICK_CHAR_BULLET_000_Level91 = -2012753598,
        GIMMICK_CHAR_BULLET_000_Level97 = 1633973367,
        GIMMICK_CHAR_BULLET_000_Level98 = -237278746,
        GIMMICK_CHAR_BULLET_000_Level99 = -2032379536,
        GIMMICK_CHAR_BULLET_001_Level1 = -1030726557,
        GIMMICK_CHAR_BULLET_001_Level30 = 311696669,
        GIMMICK_CHAR_BULLET_001_Level31 = 1704144267,
        GIMMICK_CHAR_BULLET_001_Level60 = 1877207384,
        GIMMICK_CHAR_BULLET_001_Level61 = 417651150,
        GIMMICK_CHAR_BULLET_001_Level91 = -1619213055,
        GIMMICK_CHAR_BULLET_001_Level97 = 1981767732,
        GIMMICK_CHAR_BULLET_001_Level98 = -425689691,
        GIMMICK_CHAR_BULLET_001_Level99 = -1851306701,
        GIMMICK_CHAR_BULLET_002_Level1 = 1277123456,
        GIMMICK_CHAR_BULLET_002_Level30 = 723067352,
        GIMMICK_CHAR_BULLET_002_Level31 = 1545474382,
        GIMMICK_CHAR_BULLET_002_Level60 = 1450104221,
        GIMMICK_CHAR_BULLET_002_Level61 = 560588043,
        GIMMICK_CHAR_BULLET_002_Level91 = -1494091324,
        GIMMICK_CHAR_BULLET_002_Level97 = 1334992113,
        GIMMICK_CHAR_BULLET_002_Level98 = -550682272,
        GIMMICK_CHAR_BULLET_002_Level99 = -1473613322,
        GIMMICK_CHAR_BULLET_003_Level1 = -2135598306,
        GIMMICK_CHAR_BULLET_003_Level30 = 1013069211,
        GIMMICK_CHAR_BULLET_003_Level31 = 1264911629,
        GIMMICK_CHAR_BULLET_003_Level60 = 1091944926,
        GIMMICK_CHAR_BULLET_003_Level61 = 907211080,
        GIMMICK_CHAR_BULLET_003_Level91 = -1316295289,
        GIMMICK_CHAR_BULLET_003_Level97 = 1491683506,
        GIMMICK_CHAR_BULLET_003_Level98 = -933866205,
        GIMMICK_CHAR_BULLET_003_Level99 = -1085184587,
        GIMMICK_PROP_TRAP_PHYSICAL_Level1 = 1384847987,
        GIMMICK_PROP_TRAP_PHYSICAL_Level30 = 263394879,
        GIMMICK_PROP_TRAP_PHYSICAL_Level31 = 2025072297,
        GIMMICK_PROP_TRAP_PHYSICAL_Level60 = 1925505658,
        GIMMICK_PROP_TRAP_PHYSICAL_Level61 = 96719596,
        GIMMICK_PROP_TRAP_PHYSICAL_Level91 = -2107912669,
        GIMMICK_PROP_TRAP_PHYSICAL_Level97 = 1798859542,
        GIMMICK_PROP_TRAP_PHYSICAL_Level98 = -75008377,
        GIMMICK_PROP_TRAP_PHYSICAL_Level99 = -1937750511,
        GIMMICK_PROP_TRAP_FIRE_Level1 = 1331143678,
        GIMMICK_PROP_TRAP_FIRE_Level30 = -1666763493,
        GIMMICK_PROP_TRAP_FIRE_Level31 = -341834355,
        GIMMICK_PROP_TRAP_FIRE_Level60 = -506412706,
        GIMMICK_PROP_TRAP_FIRE_Level61 = -1764232760,
        GIMMICK_PROP_TRAP_FIRE_Level91 = 290450695,
        GIMMICK_PROP_TRAP_FIRE_Level97 = -131315662,
        GIMMICK_PROP_TRAP_FIRE_Level98 = 1754486179,
        GIMMICK_PROP_TRAP_FIRE_Level99 = 529818933,
    }
}
}
