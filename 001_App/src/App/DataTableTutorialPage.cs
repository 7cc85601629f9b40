/*
 * Builds the TutorialPage lookup table, the widest here. Each row's first cell is hashed into an
 * ID key, and cells 1 to 16 feed a sixteen-field DataPack. Most of those cells are hashed from
 * text, two are parsed as integers, one as a bool and one is kept as a raw string. Keys and packs
 * share an index in m_keys and m_datas, and any failure is logged and then rethrown. EnumCompare
 * compares and hashes IDs by their raw number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
    ///<summary>
    ///TutorialPageテーブル
    ///</summary>
    public class DataTableTutorialPage : Rensaren.Tool.DataTable.BaseClass<DataTableTutorialPage, DataTableTutorialPage.DataPack, DataTableTutorialPage.ID, DataTableTutorialPage.EnumCompare>
    {
        /// <summary>
        /// データアドレス検索テーブルを作成する
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(List<List<string>> rows)
        {
            HashSet<uint> checkOverlap = new HashSet<uint>();
            // Both arrays get rows.Count slots up front, so a null rows argument throws here,
            // before the try block and its logging.
            m_keys = new DataTableTutorialPage.ID[rows.Count];
            m_datas = new DataTableTutorialPage.DataPack[rows.Count];
            int idx = 0;
            var crc32 = Rensaren.Core.CRC32.ComputeWithCheck("NONE");

            try
            {
                // Each row needs at least 17 cells; the first missing index throws
                // ArgumentOutOfRangeException, which is logged and rethrown.
                foreach (var row in rows)
                {
                    var enumkey = row[0];
                    // Hashing the key text means the ID depends only on the first cell's exact
                    // characters.
                    uint crc = Rensaren.Core.CRC32.ComputeWithCheck(enumkey);
                    // A hash of 2147483648 or more becomes a negative ID through this unchecked
                    // cast.
                    m_keys[idx] = (App.DataTableTutorialPage.ID)crc;
                    // A repeated key hash makes HashSet.Add return false, and that result goes to
                    // the duplicate-ID check. The repeated key is already written to m_keys by
                    // then.
                    Rensaren.Core.ExceptionCheck.Argument(checkOverlap.Add(crc), "重複したIDが使用されています[{0}][{1}]", crc, enumkey);
                    // Cell n feeds constructor parameter n-1. Cells 1 and 4 to 13 and 16 are
                    // hashed from text; cells 2 and 3 go through Convert.ToInt32; cell 14 goes
                    // through Convert.ToBoolean, so "true" gives true and "1" throws; cell 15 is
                    // kept as it stands.
                    var data = new App.DataTableTutorialPage.DataPack(
                    (int)Rensaren.Core.CRC32.ComputeIntWithCheck(row[1]),
                    Convert.ToInt32(row[2]),
                    Convert.ToInt32(row[3]),
                    (int)Rensaren.Core.CRC32.ComputeIntWithCheck(row[4]),
                    (int)Rensaren.Core.CRC32.ComputeIntWithCheck(row[5]),
                    (int)Rensaren.Core.CRC32.ComputeIntWithCheck(row[6]),
                    (int)Rensaren.Core.CRC32.ComputeIntWithCheck(row[7]),
                    (int)Rensaren.Core.CRC32.ComputeIntWithCheck(row[8]),
                    (int)Rensaren.Core.CRC32.ComputeIntWithCheck(row[9]),
                    (int)Rensaren.Core.CRC32.ComputeIntWithCheck(row[10]),
                    (int)Rensaren.Core.CRC32.ComputeIntWithCheck(row[11]),
                    (int)Rensaren.Core.CRC32.ComputeIntWithCheck(row[12]),
                    (int)Rensaren.Core.CRC32.ComputeIntWithCheck(row[13]),
                    Convert.ToBoolean(row[14]),
                    row[15],
                    (int)Rensaren.Core.CRC32.ComputeIntWithCheck(row[16])
                    );
                    // Stored only after all sixteen cells converted, so a row that fails mid-way
                    // leaves its pack slot untouched.
                    m_datas[idx] = data;
                    ++idx;
                }
            }
            catch (Exception ex)
            {
                // Logged before the rethrow, and "throw;" keeps the original stack trace.
                Debug.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Sequential layout with Pack = 4 keeps these fields in declared order with at most 4-byte
        /// alignment, so adding or moving a field changes the layout.
        /// </summary>
        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            /// <summary>
            /// Hash of cell 1's text, not a parsed number.
            /// </summary>
            public int categoryID;
            /// <summary>
            /// Parsed from cell 2.
            /// </summary>
            public int popUpDisplayOrder;
            /// <summary>
            /// Parsed from cell 3.
            /// </summary>
            public int inCategoryIndex;
            /// <summary>
            /// This and the following nine fields each hold the int-cast hash of one text cell,
            /// from 4 through 13 in order.
            /// </summary>
            public int steamOverrideID;
            public int titleTextID;
            public int contentTextID;
            public int contentKeyTypeAID;
            public int contentKeyTypeBID;
            public int contentKeyTypeCID;
            public int contentKeyTypeDID;
            public int contentKeyTypeEID;
            public int contentKeyTypeFID;
            public int contentKeyTypeGID;
            /// <summary>
            /// From cell 14 through Convert.ToBoolean.
            /// </summary>
            public bool useMenuInputBindings;
            /// <summary>
            /// Copied from cell 15 without parsing, so it may be null or empty.
            /// </summary>
            public string imageAddress;
            /// <summary>
            /// Hash of cell 16's text.
            /// </summary>
            public int movieID;

            /// <summary>
            /// The parameter order must follow cells 1 to 16. Many parameters share the int type,
            /// so swapping two of them compiles cleanly but silently mixes up columns.
            /// </summary>
            public DataPack(int _categoryID, int _popUpDisplayOrder, int _inCategoryIndex, int _steamOverrideID, int _titleTextID, int _contentTextID, int _contentKeyTypeAID, int _contentKeyTypeBID, int _contentKeyTypeCID, int _contentKeyTypeDID, int _contentKeyTypeEID, int _contentKeyTypeFID, int _contentKeyTypeGID, bool _useMenuInputBindings, string _imageAddress, int _movieID)
            {
                categoryID = _categoryID;
                popUpDisplayOrder = _popUpDisplayOrder;
                inCategoryIndex = _inCategoryIndex;
                steamOverrideID = _steamOverrideID;
                titleTextID = _titleTextID;
                contentTextID = _contentTextID;
                contentKeyTypeAID = _contentKeyTypeAID;
                contentKeyTypeBID = _contentKeyTypeBID;
                contentKeyTypeCID = _contentKeyTypeCID;
                contentKeyTypeDID = _contentKeyTypeDID;
                contentKeyTypeEID = _contentKeyTypeEID;
                contentKeyTypeFID = _contentKeyTypeFID;
                contentKeyTypeGID = _contentKeyTypeGID;
                useMenuInputBindings = _useMenuInputBindings;
                imageAddress = _imageAddress;
                movieID = _movieID;
            }
        }

        public class EnumCompare : IEqualityComparer<DataTableTutorialPage.ID>
        {
            public bool Equals(DataTableTutorialPage.ID x, DataTableTutorialPage.ID y)
            {
                return x == y;
            }

            public int GetHashCode(DataTableTutorialPage.ID obj)
            {
                // Returns the ID's int value, matching the == test in Equals.
                return (int)obj;
            }
        }

        public enum ID : int
        {
            /// <summary>
            /// A row key gets one of these names only when the hash of its first cell equals the
            /// member's value.
            /// </summary>
            NONE = 1225125243,
            Movement = 229373857,
            DoubleJump = 129565385,
            Evasion = -2070548117,
            LockOn = 1656809617,
            ChangingBuddies = 2101896852,
            ShortcutBuddyChange = -2105068690,
            BuddyAttacks = -1158156472,
            GuideLoyaltyAttack = 1410137270,
            IyoBuddyActionsA = -807585797,
            IyoBuddyActionsB = 1456760385,
            IyoBuddyActionsC = 567498455,
            HaganeBuddyActionsA = -1890467996,
            HaganeBuddyActionsB = 374927070,
            HaganeBuddyActionsC = 1633672776,
            HaganeBuddyActionsD = -12891157,
            KomimiBuddyActionsA = 1335726086,
            KomimiBuddyActionsB = -694894148,
            KomimiBuddyActionsC = -1584139990,
            IyoLoyaltyAttack = 1769041136,
            HaganeLoyaltyAttack = 704504943,
            KomimiLoyaltyAttack = -382612723,
            IyoLoyaltyAttack_Steam = 198730650,
            HaganeLoyaltyAttack_Steam = -1318340580,
            KomimiLoyaltyAttack_Steam = 452094310,
            SkillboardUsage = 3275922,
            GuideAlbum = -205059616,
            Lunge = 1391303782,
            PlungingSlash = 1376672327,
            UpwardsSlash = 1656073242,
            Kagetoshi = 273517267,
            Tsubamegaeshi = 1680517414,
            Suigetsu = 2135902516,
            Chiribotan = -273168860,
            Toraotoshi = 1246962434,
            Takinobori = 1503498707,
            Engetsu = -372365076,
            ShoRyu = 1081458161,
            Ryumai = 1344274726,
            Ameugachi = -1656995935,
            Tonbogaeri = 1068933763,
            Sarugaeri = 1585210416,
            Zanei = 1505103909,
            Gonosen = 1142031051,
            HajikiNukido = 177671776,
            ChangingBuddyItems = -2088236992,
            EquippingBuddyItems = -407218963,
            Bomb = 540923433,
            TimeBomb = 1319225071,
            Decoy = -427506388,
            Mine = -912622419,
            RecoveryPotion = 505210277,
            StrengthenWeapon = -1516423602,
            GuideReinforcingWeapons = 774750305,
            Taimatoh = -1497872766,
            WeaponSkill = -61154240,
            Advice1 = -552817736,
            Advice2 = 1174796802,
            Advice3 = 822266516,
            Advice4 = -1352245449,
            Shortcut = -678535734,
            GuideBuddyAttackFrequency = 54606686,
            GuideBuddyAttackShortCuts = 1737868328,
            GuideHaganeBuddyActionPart2 = 2087871058,
            GuideUnlockingGate = -240087002,
            GuideGateKeepers = 470053010,
            GuideShrine = -1699412941,
            Attacking = -2123461723,
            GuideLockOn = 712589458,
            GuideStatusLethargy = 848569741,
            GuideStatusBurn = -1578661929,
            GuideStatusElectrocute = 1983333807,
            GuideStatusFreeze = -60888023,
            MemoryFlagments = -370958670,
            GuideSubStageUnlocked = -443374333,
            FoamSpace = -177168702,
            Onsen = 592428289,
        }
    }
}
