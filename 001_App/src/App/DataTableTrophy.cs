/*
 * Builds the Trophy lookup table. Each row's first cell is hashed into an ID key, and cells 1 to 3
 * become a DataPack of three ints: cells 1 and 3 are parsed as numbers, while cell 2 is hashed
 * from its text. Keys and packs go to m_keys and m_datas at the same index. A parse or duplicate
 * failure is logged and then rethrown to the caller. EnumCompare compares and hashes IDs by their
 * numeric value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
    ///<summary>
    ///Trophyテーブル
    ///</summary>
    public class DataTableTrophy : Rensaren.Tool.DataTable.BaseClass<DataTableTrophy, DataTableTrophy.DataPack, DataTableTrophy.ID, DataTableTrophy.EnumCompare>
    {
        /// <summary>
        /// データアドレス検索テーブルを作成する
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(List<List<string>> rows)
        {
            HashSet<uint> checkOverlap = new HashSet<uint>();
            // Sized to rows.Count up front, so after a full run each array holds one entry per
            // row, in row order.
            m_keys = new DataTableTrophy.ID[rows.Count];
            m_datas = new DataTableTrophy.DataPack[rows.Count];
            int idx = 0;
            var crc32 = Rensaren.Core.CRC32.ComputeWithCheck("NONE");

            try
            {
                foreach (var row in rows)
                {
                    var enumkey = row[0];
                    // The key is a hash of the first cell's text, so renaming a row's key changes
                    // its ID.
                    uint crc = Rensaren.Core.CRC32.ComputeWithCheck(enumkey);
                    // Hashes at or above 2147483648 become negative when cast to the int-based ID,
                    // e.g. 2147483648 becomes -2147483648.
                    m_keys[idx] = (App.DataTableTrophy.ID)crc;
                    // HashSet.Add returns false when an earlier row produced the same hash; that
                    // result and the hash with its text go to the duplicate-ID check after the key
                    // slot is already filled.
                    Rensaren.Core.ExceptionCheck.Argument(checkOverlap.Add(crc), "重複したIDが使用されています[{0}][{1}]", crc, enumkey);
                    // Cell 2 is hashed, so it must be written as text, while cells 1 and 3 go
                    // through Convert.ToInt32, which throws on empty or non-numeric text and
                    // returns 0 for null.
                    var data = new App.DataTableTrophy.DataPack(
                    Convert.ToInt32(row[1]),
                    (int)Rensaren.Core.CRC32.ComputeIntWithCheck(row[2]),
                    Convert.ToInt32(row[3])
                    );
                    m_datas[idx] = data;
                    ++idx;
                }
            }
            catch (Exception ex)
            {
                // Logging comes before the rethrow, so the failing row is reported even if the
                // caller also catches the exception.
                Debug.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Fields are laid out in declared order with packing of at most 4 bytes; the constructor
        /// call above fixes which cell feeds which field.
        /// </summary>
        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            public int ps5UDSTrophyID;
            /// <summary>
            /// Holds the int-cast hash of cell 2's text rather than a parsed number.
            /// </summary>
            public int unlockStyleID;
            public int progressiveToBinaryTargetValue;

            /// <summary>
            /// The parameter order follows cells 1, 2 and 3 of a row.
            /// </summary>
            public DataPack(int _ps5UDSTrophyID, int _unlockStyleID, int _progressiveToBinaryTargetValue)
            {
                ps5UDSTrophyID = _ps5UDSTrophyID;
                unlockStyleID = _unlockStyleID;
                progressiveToBinaryTargetValue = _progressiveToBinaryTargetValue;
            }
        }

        public class EnumCompare : IEqualityComparer<DataTableTrophy.ID>
        {
            public bool Equals(DataTableTrophy.ID x, DataTableTrophy.ID y)
            {
                return x == y;
            }

            public int GetHashCode(DataTableTrophy.ID obj)
            {
                // Returns the ID's int value as its hash, consistent with the == comparison in
                // Equals.
                return (int)obj;
            }
        }

        public enum ID : int
        {
            /// <summary>
            /// Rows whose first cell hashes to one of these values get that named member as their
            /// key.
            /// </summary>
            NONE = 1225125243,
            Platinum = -691773893,
            MaxRankOnAllMissions = 519063220,
            ClearCampaignNormal = -1894303197,
            ClearCampaignHard = -1871602246,
            ClearCampaignDemonic = -1624719697,
            ClearAllIyoFoamSpace = -349915592,
            ClearAllHaganeFoamSpace = -785581586,
            ClearAllKomimiFoamSpace = -1270394816,
            StrengthenAnyWeapon = 1082301675,
            AllTsumugiWeaponsMaxLevel = 396206297,
            AllIyoWeaponsMaxLevel = 1739304562,
            AllHaganeWeaponsMaxLevel = -1383623907,
            AllKomimiWeaponsMaxLevel = 1369270189,
            UseBuddyItemBomb = 1389027410,
            UseBuddyItemTimeBomb = 932126522,
            UseBuddyItemDecoy = 555850414,
            UseBuddyItemMine = -1150465322,
            UseBuddyItemRecoveryPotion = -1010303293,
            UnlockAnySkillBoardSkill = 1119509916,
            UnlockAllIyoSkillBoardSkills = 786266086,
            UnlockAllHaganeSkillBoardSkills = -1329453164,
            UnlockAllKomimiSkillBoardSkills = 2069860076,
            GetAllTreasureEventStills = -1313798624,
            UseIyoBuddyAttackA = -1153494929,
            UseHaganeBuddyAttackA = 2109898332,
            UseKomimiBuddyAttackA = 193048867,
            UseIyoBuddyAction = 993115515,
            UseHaganeBuddyAction = -897172415,
            UseKomimiBuddyAction = 1426641665,
            UseIyoLoyaltySkill = -279188903,
            UseHaganeLoyaltySkill = 698778730,
            UseKomimiLoyaltySkill = 1608862485,
            DefeatXEnemiesLow = 908611029,
            DefeatXEnemiesMedium = -512957247,
            DefeatXEnemiesHigh = -1496714939,
            DefeatBossShingen = 994728363,
            DefeatBossKenshin = 1683997631,
            DefeatBossNobunaga = 1571135041,
        }
    }
}
