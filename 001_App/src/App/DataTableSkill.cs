/*
 * Loads rows of cell strings into the inherited parallel arrays m_keys and m_datas. Cell 0 of each
 * row is hashed into an ID key, and cells 1 to 36 are turned into one DataPack stored at the same
 * index. Depending on its column, a cell is hashed to int with CRC32.ComputeIntWithCheck, parsed
 * with Convert, or kept as text. The loader runs only in editor builds and checks that no two rows
 * share a key hash. It logs instead of throwing when any row fails, leaving the remaining slots at
 * default values. EnumCompare gives the base class value equality and hashing for ID keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Assertions;
using Object = System.Object;

namespace App
{
    /// <summary>
    /// m_keys and m_datas are not declared here and belong to the generic base, which is handed
    /// DataPack, ID and EnumCompare.
    /// </summary>
    public class DataTableSkill : Rensaren.Tool.DataTable.BaseClass<
            DataTableSkill, 
            DataTableSkill.DataPack, 
            DataTableSkill.ID,
            DataTableSkill.EnumCompare>
    {
        /// <summary>
        /// Calls are compiled out unless UNITY_EDITOR is defined. A null rows list fails on
        /// rows.Count before the try block, so that exception reaches the caller unlogged.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(
            List<List<string>> rows)
        {
            // Add returns false on a repeated hash, so even two different key strings that share a
            // CRC count as duplicates.
            var uniqueKeyCheck = new System.Collections.Generic.HashSet<uint>();

            // Both arrays are sized from rows.Count up front so slot i of each describes the same
            // row; an empty list gives two empty arrays and no loop passes.
            m_keys            = new DataTableSkill.ID[rows.Count];
            m_datas            = new DataTableSkill.DataPack[rows.Count];

            var i = 0;

            var enumCrc32 = Rensaren.Core.CRC32.ComputeWithCheck("NONE");
        
            // A row with fewer than 37 cells, a cell Convert cannot parse, or an exception raised
            // by the duplicate check ends the loop at that row. The exception is logged and
            // swallowed, and slots from that row on keep default values.
            try
            {
                foreach (List<string> row in rows)
                {
                    // ID
                    var rowKey    = row[0];
                    var crcValue  = Rensaren.Core.CRC32.ComputeWithCheck(rowKey);
                    // Casting an unsigned hash to ID never fails, even when no member has that
                    // value; in an unchecked context hashes above 2147483647 become negative, e.g.
                    // 4294967295 becomes -1.
                    m_keys[i] = (DataTableSkill.ID) crcValue;
                    // This runs after the key is stored, so if the check throws, m_keys[i] already
                    // holds the repeated ID while m_datas[i] stays default.
                    Rensaren.Core.ExceptionCheck.Argument(uniqueKeyCheck.Add(crcValue), "重複したIDが使用されています[{0}][{1}]", crcValue, rowKey);

                    // データ部分
                    var dataPack = new DataTableSkill.DataPack(
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 1]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 2]),
                                row[3],
                                Convert.ToInt32(row[ 4]),
                                Convert.ToInt32(row[ 5]),
                                Convert.ToSingle(row[ 6]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 7]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 8]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 9]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 10]),
                                Convert.ToInt32(row[ 11]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 12]),
                                Convert.ToInt32(row[ 13]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 14]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 15]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 16]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 17]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 18]),
                                Convert.ToInt32(row[ 19]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 20]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 21]),
                                Convert.ToInt32(row[ 22]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 23]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 24]),
                                Convert.ToInt32(row[ 25]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 26]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 27]),
                                Convert.ToInt32(row[ 28]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 29]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 30]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 31]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 32]),
                                Convert.ToInt32(row[ 33]),
                                row[34],
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 35]),
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 36])
                            );
                    // The pack is built from cells 1 to 36 in constructor order. Hashed cells
                    // store a CRC of their text, numeric cells need integer text, and
                    // Convert.ToInt32 throws FormatException on anything else and
                    // OverflowException beyond the int range. Cells 3 and 34 are stored as they
                    // are.
                    m_datas[i] = dataPack;
                    // The index advances last, so every slot below i has both its key and its
                    // data.
                    i++;
                }
            }
            catch (Exception e)
            {
                // 消してはいけないcatch節
                Debug.LogException(e);
            }
        }
    
        /// <summary>
        /// Sequential layout with 4-byte packing keeps fields in declaration order. That order
        /// matches the constructor parameters and the cells 1 to 36 the loader passes, so the three
        /// must change together.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            /// <summary>
            /// Cell 1, hashed with ComputeIntWithCheck, so the field holds a hash of the cell text.
            /// </summary>
            public Int32 dependSkill; // 依存前提スキルID
            /// <summary>
            /// Cell 2, hashed.
            /// </summary>
            public Int32 skillType; // スキル種別
            /// <summary>
            /// Cell 3, kept as raw text.
            /// </summary>
            public String info; // レベル表示の注意書き
            /// <summary>
            /// Cells 4 and 5 are parsed with Convert.ToInt32 rather than hashed, so they need
            /// integer text; a null cell becomes 0.
            /// </summary>
            public Int32 special; // スキル差分値
            /// <summary>
            /// Cell 5 is read as a plain number even though its comment speaks of a weapon ID.
            /// </summary>
            public Int32 weaponEquip; // 装備可能武器ID
            /// <summary>
            /// Cell 6, read by Convert.ToSingle using the current culture's decimal mark.
            /// </summary>
            public Single arg00; // arg1
            /// <summary>
            /// Cells 7 to 10 are hashed, so this and the next three fields hold hashes of the cell
            /// text.
            /// </summary>
            public Int32 nextLevelID; // 次レベルのスキルのID
            public Int32 nameTextID; // 説明文：名前
            public Int32 deltaNameTextID; // 説明文：差分名
            public Int32 unlockResultID; // 解放条件確認用
            /// <summary>
            /// Cell 11, parsed as an integer.
            /// </summary>
            public Int32 index; // 解放条件確認用
            /// <summary>
            /// Cell 12, hashed.
            /// </summary>
            public Int32 targetBuddyID; // 解放に必要な相棒ID
            /// <summary>
            /// Cell 13, parsed as an integer.
            /// </summary>
            public Int32 affectionLevel; // 解放に必要な相棒の親密度
            /// <summary>
            /// Cells 14 to 18 are hashed, covering both talk events, the mission and condition A's
            /// ID and context.
            /// </summary>
            public Int32 startTalkEventID; // 相棒解放条件：開始会話
            public Int32 endTalkEventID; // 相棒解放条件：終了会話
            public Int32 unlockMissionID; // 解放に必要なサブミッション
            public Int32 unlockConditionAID; // 解放条件A
            public Int32 unlockConditionAContextID; // 解放条件A
            /// <summary>
            /// Cell 19 is parsed as a number, not hashed, despite the ValueID name. The same holds
            /// for the B, C and D value fields at cells 22, 25 and 28.
            /// </summary>
            public Int32 unlockConditionAValueID; // 解放条件A
            /// <summary>
            /// Cells 20 and 21 are hashed, and cell 22 is parsed.
            /// </summary>
            public Int32 unlockConditionBID; // 解放条件B
            public Int32 unlockConditionBContextID; // 解放条件B
            public Int32 unlockConditionBValueID; // 解放条件B
            /// <summary>
            /// Cells 23 and 24 are hashed, and cell 25 is parsed.
            /// </summary>
            public Int32 unlockConditionCID; // 解放条件C
            public Int32 unlockConditionCContextID; // 解放条件C
            public Int32 unlockConditionCValueID; // 解放条件C
            /// <summary>
            /// Cells 26 and 27 are hashed, and cell 28 is parsed.
            /// </summary>
            public Int32 unlockConditionDID; // 解放条件D
            public Int32 unlockConditionDContextID; // 解放条件D
            public Int32 unlockConditionDValueID; // 解放条件D
            /// <summary>
            /// Cells 29 to 32 are hashed, covering all four explanation and dialog text fields.
            /// </summary>
            public Int32 shortExplanationTextID; // 説明文：短
            public Int32 longExplanationTextID; // 説明文：長
            public Int32 weaponExplanationTextID; // 制限武器説明文
            public Int32 ninjaTechniqueUnlockDialogTextID; //  忍法習得ダイアログテキストID
            /// <summary>
            /// Cell 33, parsed as an integer.
            /// </summary>
            public Int32 displayNum; // 表示番号
            /// <summary>
            /// Cell 34, kept as raw text.
            /// </summary>
            public String previewImageAddress; // 術説明画像アドレス
            /// <summary>
            /// Cells 35 and 36 are hashed; cell 36 is the last one read, so each row needs at least
            /// 37 cells.
            /// </summary>
            public Int32 previewMovieID; // 術説明動画 MovieID
            public Int32 unlockTutorialID; // 解放時に表示するチュートリアルID
        
            /// <summary>
            /// Parameters copy one-to-one into the fields of the same name, in declaration order.
            /// </summary>
            public DataPack(
                Int32 _dependSkill,
                Int32 _skillType,
                String _info,
                Int32 _special,
                Int32 _weaponEquip,
                Single _arg00,
                Int32 _nextLevelID,
                Int32 _nameTextID,
                Int32 _deltaNameTextID,
                Int32 _unlockResultID,
                Int32 _index,
                Int32 _targetBuddyID,
                Int32 _affectionLevel,
                Int32 _startTalkEventID,
                Int32 _endTalkEventID,
                Int32 _unlockMissionID,
                Int32 _unlockConditionAID,
                Int32 _unlockConditionAContextID,
                Int32 _unlockConditionAValueID,
                Int32 _unlockConditionBID,
                Int32 _unlockConditionBContextID,
                Int32 _unlockConditionBValueID,
                Int32 _unlockConditionCID,
                Int32 _unlockConditionCContextID,
                Int32 _unlockConditionCValueID,
                Int32 _unlockConditionDID,
                Int32 _unlockConditionDContextID,
                Int32 _unlockConditionDValueID,
                Int32 _shortExplanationTextID,
                Int32 _longExplanationTextID,
                Int32 _weaponExplanationTextID,
                Int32 _ninjaTechniqueUnlockDialogTextID,
                Int32 _displayNum,
                String _previewImageAddress,
                Int32 _previewMovieID,
                Int32 _unlockTutorialID)
            {
                dependSkill = _dependSkill;
                skillType = _skillType;
                info = _info;
                special = _special;
                weaponEquip = _weaponEquip;
                arg00 = _arg00;
                nextLevelID = _nextLevelID;
                nameTextID = _nameTextID;
                deltaNameTextID = _deltaNameTextID;
                unlockResultID = _unlockResultID;
                index = _index;
                targetBuddyID = _targetBuddyID;
                affectionLevel = _affectionLevel;
                startTalkEventID = _startTalkEventID;
                endTalkEventID = _endTalkEventID;
                unlockMissionID = _unlockMissionID;
                unlockConditionAID = _unlockConditionAID;
                unlockConditionAContextID = _unlockConditionAContextID;
                unlockConditionAValueID = _unlockConditionAValueID;
                unlockConditionBID = _unlockConditionBID;
                unlockConditionBContextID = _unlockConditionBContextID;
                unlockConditionBValueID = _unlockConditionBValueID;
                unlockConditionCID = _unlockConditionCID;
                unlockConditionCContextID = _unlockConditionCContextID;
                unlockConditionCValueID = _unlockConditionCValueID;
                unlockConditionDID = _unlockConditionDID;
                unlockConditionDContextID = _unlockConditionDContextID;
                unlockConditionDValueID = _unlockConditionDValueID;
                shortExplanationTextID = _shortExplanationTextID;
                longExplanationTextID = _longExplanationTextID;
                weaponExplanationTextID = _weaponExplanationTextID;
                ninjaTechniqueUnlockDialogTextID = _ninjaTechniqueUnlockDialogTextID;
                displayNum = _displayNum;
                previewImageAddress = _previewImageAddress;
                previewMovieID = _previewMovieID;
                unlockTutorialID = _unlockTutorialID;
            }
        }

        /// <summary>
        /// The loader casts each row's key hash to this type, so a member matches a row only where
        /// its value equals that hash.
        /// </summary>
        public enum ID
        {
            NONE = 1225125243,
            Kagetoshi = 273517267,
            Tsubamegaeshi = 1680517414,
            UnlockSubMission1_Iyo = -2122815991,
            Suigetsu = 2135902516,
            UnlockSubMission2_Iyo = -958915367,
            Chiribotan = -273168860,
            ShinobiGaugeMaxUp2_Iyo = 1703240680,
            UnlockSubMission3_Iyo = -71813783,
            UnlockSubMission4_Iyo = 1234758009,
            HidenkaihoFire = 368098132,
            Toraotoshi = 1246962434,
            UnlockSubMission5_Iyo = 1962459337,
            Takinobori = 1503498707,
            Engetsu = -372365076,
            UnlockSubMission1_Hagane = 1277330131,
            ShoRyu = 1081458161,
            UnlockSubMission2_Hagane = -1028815568,
            Ryumai = 1344274726,
            ShinobiGaugeMaxUp2_Hagane = 1517896260,
            UnlockSubMission3_Hagane = 235373998,
            UnlockSubMission4_Hagane = 79858871,
            HidenkaihoErectric = 2083008739,
            Ameugachi = -1656995935,
            UnlockSubMission5_Hagane = -932672471,
            Tonbogaeri = 1068933763,
            Sarugaeri = 1585210416,
            UnlockSubMission1_Komimi = 917757992,
            Zanei = 1505103909,
            UnlockSubMission2_Komimi = -1203968053,
            Gonosaki = -1864342574,
            ShinobiGaugeMaxUp2_Komimi = 552083647,
            UnlockSubMission3_Komimi = 1956046677,
            UnlockSubMission4_Komimi = 2119429708,
            HidenkaihoIce = 1469859694,
            Hazikinukido = 714443454,
            UnlockSubMission5_Komimi = -1292243246,
            ShinobiGaugeMaxUp_Iyo = -1062916689,
            ShinobiGaugeMaxUp_Hagane = 2050530279,
            ShinobiGaugeMaxUp_Komimi = 11139356,
            FireLv1_HenshinMode = -1526697441,
            FireLv1_EffectTime = 157353549,
            FireLv1_Enchant = 76017988,
            FireLv1_ShinobiAttackBoost = 911401433,
            FireLv1_ConditionEffect = 76963138,
            FireLv1_ConditionProtect = 1420211458,
            FireLv1_AttackUp = -2016928158,
            FireLv1_StunUp = -1665600236,
            FireLv1_SuperArmor = -1632180151,
            FireLv1_DefenseUp = 298804070,
            FireLv2_HenshinMode = 415899345,
            FireLv2_EffectTime = 2130695357,
            FireLv2_Enchant = 1024118145,
            FireLv2_ShinobiAttackBoost = -1711559661,
            FireLv2_ConditionEffect = 1460405958,
            FireLv2_ConditionProtect = -1105172384,
            FireLv2_AttackUp = 1828693345,
            FireLv2_StunUp = 305656567,
            FireLv2_SuperArmor = -383239495,
            FireLv2_DefenseUp = -2010315417,
            FireLv3_HenshinMode = -983775404,
            FireLv3_EffectTime = -447047470,
            FireLv3_Enchant = 712104386,
            FireLv3_ShinobiAttackBoost = -56846507,
            FireLv3_ConditionEffect = -794112635,
            FireLv3_ConditionProtect = 1366482561,
            FireLv3_AttackUp = -2093101473,
            FireLv3_StunUp = -560074135,
            FireLv3_SuperArmor = 1921873622,
            FireLv3_DefenseUp = 1235475111,
            ElectricLv1_HenshinMode = 966073222,
            ElectricLv1_EffectTime = -1794230647,
            ElectricLv1_Enchant = -411647317,
            ElectricLv1_ShinobiAttackBoost = -1920369960,
            ElectricLv1_ConditionEffect = 1985454835,
            ElectricLv1_ConditionProtect = -390924313,
            ElectricLv1_AttackUp = -1214377800,
            ElectricLv1_StunUp = 243271836,
            ElectricLv1_DodgeMoment = -1274920697,
            ElectricLv2_HenshinMode = -2074118328,
            ElectricLv2_EffectTime = -493820807,
            ElectricLv2_Enchant = -553910674,
            ElectricLv2_ShinobiAttackBoost = 572536594,
            ElectricLv2_ConditionEffect = 634255735,
            ElectricLv2_ConditionProtect = 36973189,
            ElectricLv2_AttackUp = 1554623419,
            ElectricLv2_StunUp = -2146496641,
            ElectricLv2_DodgeMoment = 164113865,
            ElectricLv3_HenshinMode = 1506389709,
            ElectricLv3_EffectTime = 2033559574,
            ElectricLv3_Enchant = -914298323,
            ElectricLv3_ShinobiAttackBoost = 1195838548,
            ElectricLv3_ConditionEffect = -1570033100,
            ElectricLv3_ConditionProtect = -312042396,
            ElectricLv3_AttackUp = -1284783995,
            ElectricLv3_StunUp = 1285885921,
            ElectricLv3_DodgeMoment = -731974580,
            IceLv1_HenshinMode = 91650312,
            IceLv1_EffectTime = 1971874221,
            IceLv1_Enchant = 1310401388,
            IceLv1_ShinobiAttackBoost = -988430544,
            IceLv1_ConditionEffect = 1790877725,
            IceLv1_ConditionProtect = -1357065830,
            IceLv1_AttackUp = -1305007542,
            IceLv1_StunUp = -540042128,
            IceLv1_HPRecovery = 294677585,
            IceLv2_HenshinMode = -1195633210,
            IceLv2_EffectTime = 35044189,
            IceLv2_Enchant = 2006327209,
            IceLv2_ShinobiAttackBoost = 1790767866,
            IceLv2_ConditionEffect = 958725017,
            IceLv2_ConditionProtect = 1167723768,
            IceLv2_AttackUp = 1493209417,
            IceLv2_StunUp = 1363188627,
            IceLv2_HPRecovery = 1712242337,
            IceLv3_HenshinMode = 1697303619,
            IceLv3_EffectTime = -1716259022,
            IceLv3_Enchant = 1626147818,
            IceLv3_ShinobiAttackBoost = 266062268,
            IceLv3_ConditionEffect = -1098764070,
            IceLv3_ConditionProtect = -1429685735,
            IceLv3_AttackUp = -1228735881,
            IceLv3_StunUp = -1645569267,
            IceLv3_HPRecovery = -39062834,
            HeavyAttackUp1 = 65316649,
            ShinobiGaugeUpHAttack1 = 1630580765,
            HeavyAttackUp2 = -1695680877,
            SuperArmerHeavyAttack = -1772460451,
            ShinobiGaugeUpHAttack2 = -130424409,
            HeavyAttackSkillUp = 637858469,
            DownStunDamgeUp = 1194879245,
            HeavyAttackChainAdd = -936432768,
            LightAttackUp1 = 1722896468,
            ShinobiGaugeUpLAttack1 = -444940569,
            LightAttackUp2 = -4718098,
            ShinobiGaugeUpLAttack2 = 2087972701,
            StunGuardUp = 1830568326,
            DodgeAttackUp = -563219458,
            AttackUpAirEnemy = 33777686,
            DodgeEvasivenessUp = 540036201,
            MaxHpLightAttackUp = 778267693,
            BondsOfAffection_All = -236835675,
            GoldDropsUp_Tsumugi = 732626126,
            BondsOfAffection_Iyo = 1364052659,
            BondsOfAffection_Hagane = -789918205,
            BondsOfAffection_Komimi = -1434735368,
            GoldDropsUp_Iyo = -283231152,
            GoldDropsUp_Hagane = -875895247,
            GoldDropsUp_Komimi = -1319402294,
            UnderstandingOfFlames = -1826599881,
            UnderstandingOfFlames2 = -1560593586,
            UnderstandingOfElectricity = 629949123,
            UnderstandingOfElectricity2 = 412983621,
            UnderstandingOfIce = 71215337,
            UnderstandingOfIce2 = -1022895495,
            SuperArmer_Iyo = 58466362,
            SuperArmer_Hagane = -884869886,
            SuperArmer_Komimi = -1311729671,
            Nature_Iyo = 1715923294,
            Personality_Hagane = 1960342168,
            Trust_Komimi = -760876414,
            TsubameHanabi1 = -401137083,
            TsubameHanabi2 = 1897821183,
            TsubameHanabi3 = 102318953,
            Kasodoraku1 = -1578544394,
            Kasodoraku2 = 954205004,
            Kasodoraku3 = 1340552154,
            Raikensyasyutsu1 = 230290832,
            Raikensyasyutsu2 = -1800362966,
            Raikensyasyutsu3 = -474508100,
            Kikisyorai1 = 629394403,
            Kikisyorai2 = -1131767207,
            Kikisyorai3 = -879908145,
            Hyototsusyugeki1 = 1422028647,
            Hyototsusyugeki2 = -842318115,
            Hyototsusyugeki3 = -1161032117,
            Fubukisenpu1 = -2020790407,
            Fubukisenpu2 = 511999683,
            Fubukisenpu3 = 1770212949,
        }
    
        /// <summary>
        /// GetHashCode returns the underlying int, and Equals compares values, so equal IDs always
        /// share a hash.
        /// </summary>
        public class EnumCompare : IEqualityComparer<DataTableSkill.ID>
        {
            public bool Equals(DataTableSkill.ID x, DataTableSkill.ID y) => x == y;
            public int GetHashCode(DataTableSkill.ID obj) => (int) obj;
        }
    }
}
