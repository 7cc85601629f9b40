/*
 * Loads rows of cell strings into the inherited parallel arrays m_keys and m_datas. Cell 0 of each
 * row is hashed with Rensaren.Core.CRC32 into an ID key, and cells 1 to 5 become one DataPack
 * stored at the same index. Loading exists only in editor builds, and key hashes must not repeat.
 * An exception on any row is logged rather than thrown, which leaves that row's data and every
 * later slot at default values. EnumCompare supplies equality and hashing for ID keys to the
 * generic base class.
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
    /// m_keys and m_datas are not declared in this class, so they come from the generic base, which
    /// receives this class, DataPack, ID and EnumCompare.
    /// </summary>
    public class DataTableBGM : Rensaren.Tool.DataTable.BaseClass<
            DataTableBGM, 
            DataTableBGM.DataPack, 
            DataTableBGM.ID,
            DataTableBGM.EnumCompare>
    {
        /// <summary>
        /// Conditional("UNITY_EDITOR") makes the compiler drop every call to this method unless
        /// that symbol is defined. rows is read for Count before the try block, so a null list
        /// throws to the caller instead of being logged.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(
            List<List<string>> rows)
        {
            // HashSet.Add returns false for a hash already seen, so two different key strings with
            // the same CRC are also treated as a duplicate.
            var uniqueKeyCheck = new System.Collections.Generic.HashSet<uint>();

            // Both arrays are replaced and sized to rows.Count before any row is read, so index i
            // pairs a key with its data; an empty list yields two empty arrays.
            m_keys            = new DataTableBGM.ID[rows.Count];
            m_datas            = new DataTableBGM.DataPack[rows.Count];

            var i = 0;

            var enumCrc32 = Rensaren.Core.CRC32.ComputeWithCheck("NONE");
        
            // A short row, an unreadable cell or an exception from the duplicate check stops the
            // loop at that row. The exception is logged and not rethrown, so earlier rows stay
            // loaded and later slots keep their defaults.
            try
            {
                foreach (List<string> row in rows)
                {
                    // ID
                    var rowKey    = row[0];
                    var crcValue  = Rensaren.Core.CRC32.ComputeWithCheck(rowKey);
                    // The key is stored before the duplicate check, so a failing duplicate leaves
                    // m_keys[i] set while m_datas[i] stays default. The cast succeeds even when no
                    // ID member has that value; in an unchecked context an unsigned hash above
                    // 2147483647 wraps negative, e.g. 4294967295 becomes -1.
                    m_keys[i] = (DataTableBGM.ID) crcValue;
                    Rensaren.Core.ExceptionCheck.Argument(uniqueKeyCheck.Add(crcValue), "重複したIDが使用されています[{0}][{1}]", crcValue, rowKey);

                    // データ部分
                    var dataPack = new DataTableBGM.DataPack(
                                Rensaren.Core.CRC32.ComputeIntWithCheck(row[ 1]),
                                row[2],
                                Convert.ToInt32(row[ 3]),
                                Convert.ToBoolean(row[ 4]),
                                Convert.ToSingle(row[ 5])
                            );
                    // Cell 1 is hashed to int, cell 2 is kept as text, and cells 3 to 5 go through
                    // Convert. Convert throws FormatException on text it cannot read.
                    // Convert.ToSingle uses the current culture, so "0.5" reads differently where
                    // the decimal mark is a comma. Cells after index 5 are ignored.
                    m_datas[i] = dataPack;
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
        /// Fields are laid out in declaration order with at most 4-byte packing; that order also
        /// matches the constructor and the loader's cell order, so any field change must touch all
        /// three.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            public Int32 sheetID; // sheetのcrc
            public String cueName; // cue名
            public Int32 cueId; // キュー番号
            public Boolean loop; // ループするかどうか
            public Single staticVolume; // ボリュームによって調整
        
            public DataPack(
                Int32 _sheetID,
                String _cueName,
                Int32 _cueId,
                Boolean _loop,
                Single _staticVolume)
            {
                sheetID = _sheetID;
                cueName = _cueName;
                cueId = _cueId;
                loop = _loop;
                staticVolume = _staticVolume;
            }
        }

        public enum ID
        {
            NONE = 1225125243,
            BGMMENU = -1777199815,
            BGMOPENING = -575474754,
            BGMSTAFFROLL = 2091111872,
            BGMSTAFFROLL_LOOP = 1791292658,
            BGMRESULT = 1119438676,
            BGMBATTLE_HONNOUJI = -181273775,
            BGMBATTLE_GORGE = 1433391496,
            BGMBATTLE_UNDERGROUND = 1050478414,
            BGMBATTLE_CASTLE = 1681720099,
            BGMBATTLE_HONNOUJI_ARR = 254860742,
            BGMBATTLE_GORGE_ARR = -1822934063,
            BGMBATTLE_UNDERGROUND_ARR = -1248790426,
            BGMBATTLE_CASTLE_ARR = 1584167783,
            BGMBATTLE_KENSHIN = -419410112,
            BGMBATTLE_SHINGEN = -1206528684,
            BGMBATTLE_KENSHIN_SHINGEN = 1588576318,
            BGMBATTLE_NOBUNAGA = 1263144584,
            BGMBATTLE_LASTBOSS = 837140105,
            BGMBATTLE_PINCHI = 131042127,
            BGMBATTLE_BETRAPPED = 966036050,
            BGMBATTLE_BETRAPPED_HONNOUJI = -613169706,
            BGMBATTLE_BETRAPPED_GORGE = 276883603,
            BGMBATTLE_BETRAPPED_UNDERGROUND = 66072996,
            BGMBATTLE_BETRAPPED_CASTLE = -300079626,
            BGMBATTLE_BETRAPPED_SUBMISSION = 1876890109,
            BGMBATTLE_BOSS = 1367524058,
            BGMBATTLE_PREBOSSBATTLE = -718856481,
            BGMBATTLE_SUBMISSIONA = 769128913,
            BGMBATTLE_SUBMISSIONB = -1260476309,
            BGMBATTLE_SUBMISSIONC = -1009149699,
            BGMBATTLE_PREBATTLE = 554563874,
            BGMOPENING_LASTBOSS = 1359097208,
            JINGLE_MISSIONSTART = 107571958,
            JINGLE_MISSIONSUCCESS = -1989038774,
            JINGLE_MISSIONFAILURE = -940936903,
            BGMTALK_ANGER = 1419008938,
            BGMTALK_BADATOMOSPHERE = -1758669695,
            BGMTALK_BONODORI = 1241355088,
            BGMTALK_BRAVE = -280333894,
            BGMTALK_BREAK = 175665399,
            BGMTALK_BUBBLESPACE = 1772045821,
            BGMTALK_CALMLY = 875104204,
            BGMTALK_CHEERFUL = 621745318,
            BGMTALK_CLASSROOM = -1728934885,
            BGMTALK_CONFESSION = -666166437,
            BGMTALK_CRISIS = -1347581555,
            BGMTALK_DAILY = -2003203257,
            BGMTALK_DESCRIPTION = 1811961257,
            BGMTALK_DETERMINATION = -2116289155,
            BGMTALK_DISTURBING = -391757183,
            BGMTALK_ENDING = 1789177042,
            BGMTALK_FEAR = 23922331,
            BGMTALK_HORRORSTORY = -2032627010,
            BGMTALK_KENSHINSHINGEN = 893971598,
            BGMTALK_MATSURIBAYASHI = -203639046,
            BGMTALK_MYSTERIOUS = -607793675,
            BGMTALK_NOBUNAGA = 529361423,
            BGMTALK_NOBUNAGASAD = 237996452,
            BGMTALK_OPENING = -1147425654,
            BGMTALK_PAINFUL = 315566525,
            BGMTALK_PRACTICE = 1261913034,
            BGMTALK_PREASANT = -423860990,
            BGMTALK_RELIEF = 1390440018,
            BGMTALK_RIDDLE = 314036764,
            BGMTALK_SAD = -1208566491,
            BGMTALK_SAD2 = 1365679351,
            BGMTALK_SERIOUS = -1333208730,
            BGMTALK_SHINOBI = 2114988414,
            BGMTALK_STRANGE = 810848002,
            BGMTALK_STUPID = -1201558257,
            BGMTALK_SUSPITION = -1280514348,
            BGMTALK_TENSELY = -1713770688,
            BGMTALK_TENSELY2 = 1821386354,
            BGMTALK_TIES = -519268999,
            BGMTALK_TIES2 = 871201536,
            BGMTALK_TRUTH = 1463944715,
            BGMTALK_WEIRD = -1745051068,
            BGMTALK_WORRY = -1959501208,
            BGMTALK_THEME_IYO = -228853737,
            BGMTALK_THEME_HAGANE = -2120705866,
            BGMTALK_THEME_KOMIMI = -83232179,
            BGMTALK_SHINGEN = -1591313502,
            BGMTALK_KENSHIN = -30154314,
            BGMTALK_OTHERS01 = 1116936053,
            BGMTALK_OTHERS02 = -610646321,
            BGMTALK_OTHERS03 = -1398966695,
            BGMTALK_OTHERS04 = 855237626,
            BGMTALK_OTHERS05 = 1174328172,
            BGMTALK_OTHERS06 = -587758890,
            BGMTALK_OTHERS07 = -1410289088,
            BGMTALK_OTHERS08 = 995078097,
            BGMTALK_OTHERS09 = 1279827783,
            BGMTALK_OTHERS10 = 747574946,
            BGMTALK_OTHERS11 = 1535649332,
            BGMBATTLE_LOYALTYATTACK = -443068290,
            BGMDLC_KOTONOHANISAKU_TSUMUGI = 1657900226,
            BGMDLC_KOTONOHANISAKU_IYO = -911598971,
            BGMDLC_KOTONOHANISAKU_HAGANE = -637687817,
            BGMDLC_KOTONOHANISAKU_KOMIMI = -1553152756,
            BGMDLC_BGF_OP = 1001136128,
            BGMDLC_BGF_ED = -610722569,
            BGMDLC_BG_001 = -953908993,
            BGMDLC_BG_002 = 1580060997,
            BGMDLC_BG_003 = 690676179,
            BGMDLC_BG_004 = -1219595152,
            BGMDLC_BG_005 = -1068940058,
            BGMDLC_BG_006 = 1497371996,
            BGMDLC_BG_007 = 776414666,
            BGMDLC_BG_008 = -1091028901,
            BGMDLC_BG_009 = -906032947,
        }
    
        /// <summary>
        /// The hash is the underlying int and equality compares values, so equal keys always hash
        /// alike.
        /// </summary>
        public class EnumCompare : IEqualityComparer<DataTableBGM.ID>
        {
            public bool Equals(DataTableBGM.ID x, DataTableBGM.ID y) => x == y;
            public int GetHashCode(DataTableBGM.ID obj) => (int) obj;
        }
    }
}
