using System;
using System.Collections.Generic;
using UnityEngine;
using Cysharp.Threading.Tasks;
using Cysharp.Text;
using Rensaren.Core;
using Rensaren.Tool.DataTable;

namespace App
{
    public class DataTableMovie : BaseClass<DataTableMovie, DataTableMovie.DataPack, DataTableMovie.ID, DataTableMovie.EnumCompare>
    {
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(List<List<string>> rows)
        {
#pragma warning disable 219
            var alreadyRegistered = new HashSet<uint>();

            m_keys = new ID[rows.Count];
            m_datas = new DataPack[rows.Count];
            int cnt = 0;
            uint tempCRC;
            tempCRC = CRC32.ComputeWithCheck("NONE");

            try
            {
                foreach(var data in rows)
                {
                    var strCrcKey = data[0];
                    tempCRC = CRC32.ComputeWithCheck(strCrcKey);
                    m_keys[cnt] = (ID)tempCRC;

                    ExceptionCheck.Argument(alreadyRegistered.Add(tempCRC), "重複したIDが使用されています[{0}][{1}]", tempCRC, strCrcKey);
					
                    DataPack pack = new DataPack(
                        _filename: data[1],
                        _subtitleAssetAddress: data[2],
                        _fontAssetAddress: data[3]
                        );
                    m_datas[cnt]  = pack;

                    cnt++;
                }
            }
            catch(Exception ex)
            {
#if UNITY_EDITOR
                Debug.LogWarning(ex.Message);
#endif
            }
        }
        #region IDデータへのアクセッサ

        ///
        /// IDの種類
        ///
        public enum ID
        {
            NONE = 1225125243,
            D3Logo = -1502428738,
            BrariDor = 1711163269,
            Title = -352888977,
            BuddyItem_Bomb = -1689805492,
            BuddyItem_Shield = -524588194,
            BuddyItem_Decoy = -605607248,
            BuddyItem_Spike = 320526866,
            BuddyItem_Mine = 1927296968,
            BuddyItem_TimeBomb = -1208657785,
            BuddyItem_RecoveryPotion = 1794580809,
            Skill_Iyo01 = -346979316,
            Skill_Iyo02 = 1918424502,
            Skill_Iyo03 = 90170656,
            Skill_Iyo04 = -1690603389,
            Skill_Iyo05 = -331595755,
            Skill_Iyo06 = 1966412207,
            Skill_Iyo07 = 36839737,
            Skill_Iyo08 = -1836237656,
            Skill_Iyo09 = -443937730,
            Skill_Iyo10 = -2058517029,
            Skill_Iyo11 = -229984947,
            Skill_Iyo12 = 1799611639,
            Skill_Hagane01 = -1752593817,
            Skill_Hagane02 = 243325917,
            Skill_Hagane03 = 2038950731,
            Skill_Hagane04 = -404521240,
            Skill_Hagane05 = -1864085890,
            Skill_Hagane06 = 166535108,
            Skill_Hagane07 = 2129276754,
            Skill_Hagane08 = -296406333,
            Skill_Hagane09 = -1722678699,
            Skill_Hagane10 = -107639888,
            Skill_Hagane11 = -1902986458,
            Skill_Hagane12 = 396094108,
            Skill_Komimi01 = -1015166732,
            Skill_Komimi02 = 1517590862,
            Skill_Komimi03 = 762554840,
            Skill_Komimi04 = -1290322821,
            Skill_Komimi05 = -1005581075,
            Skill_Komimi06 = 1561943383,
            Skill_Komimi07 = 706637249,
            Skill_Komimi08 = -1163825072,
            Skill_Komimi09 = -844742458,
            Skill_Komimi10 = -1386100445,
            Skill_Komimi11 = -630785611,
            Skill_Komimi12 = 1131390991,
            TalkEvent_00 = 717435687,
            TalkEvent_00_ENG = 1654503534,
            TalkEvent_01 = 1573127089,
            TalkEvent_02 = -993177077,
            TalkEvent_03 = -1278582115,
            Tutorial_000 = -1777461399,
            Tutorial_001 = -519493633,
            Tutorial_002 = 2013296197,
            Tutorial_003 = 252135123,
            Tutorial_004 = -1855728784,
            Tutorial_005 = -429595674,
            Tutorial_006 = 2137895516,
            Tutorial_007 = 141198026,
            Tutorial_008 = -1730830501,
            Tutorial_009 = -271405107,
            Tutorial_010 = -1894439384,
            Tutorial_011 = -133032258,
            Tutorial_012 = 1629177604,
            Tutorial_013 = 370964370,
            Tutorial_014 = -2005343695,
            Tutorial_015 = -8400217,
            Tutorial_016 = 1719042845,
            Tutorial_017 = 292664203,
            Tutorial_019 = -154558836,
            Tutorial_021 = -750828163,
            Tutorial_022 = 1245058247,
            Tutorial_023 = 1026630737,
            Tutorial_024 = -1554664974,
            Tutorial_025 = -732790428,
            Tutorial_026 = 1297862878,
            Tutorial_027 = 979165256,
            Tutorial_028 = -1427898919,
            Tutorial_029 = -572207793,
            Tutorial_030 = -1121762134,
            Tutorial_031 = -903580612,
            Tutorial_032 = 1395467654,
            Tutorial_033 = 606737680,
            Tutorial_034 = -1169260365,
            Tutorial_035 = -850808795,
            Tutorial_036 = 1413538207,
            Tutorial_037 = 591909129,
            Tutorial_038 = -1275540328,
            Tutorial_039 = -989856754,
            Tutorial_040 = -228404627,
            Tutorial_041 = -2056920325,
            Tutorial_042 = 476885825,
            Tutorial_043 = 1802208215,
            Tutorial_044 = -183560588,
            Tutorial_045 = -2113394974,
            Tutorial_046 = 453080920,
            Tutorial_047 = 1812350926,
            Tutorial_048 = -54961569,
            Tutorial_049 = -1950455095,
            Tutorial_050 = -344333524,
            CLELogo = 1711163269,
        }

        /// <summary>
        /// ・1行分のデータ構造体
        /// </summary>
        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = sizeof(uint))]
        public struct DataPack
        {
            /// 動画ファイル名
            public string filename;
            /// 動画字幕AssetAddress
            public string subtitleAssetAddress;
            /// 動画字幕フォントAssetAddress
            public string fontAssetAddress;

            public DataPack(
                string _filename,
                string _subtitleAssetAddress,
                string _fontAssetAddress)
            {
                this.filename = _filename;
                this.subtitleAssetAddress = _subtitleAssetAddress;
                this.fontAssetAddress = _fontAssetAddress;
            }

            
        }

        public class EnumCompare : IEqualityComparer<ID>
        {
            public bool Equals(ID x, ID y)
            {
                return x == y;
            }

            public int GetHashCode(ID obj)
            {
                return (int)obj;
            }
        }
        #endregion //IDデータへのアクセッサ
    }
}
