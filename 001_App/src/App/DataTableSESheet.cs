using System.Collections.Generic;
#if UNITY_EDITOR || DEVELOPMENT_BUILD || !MCT_RELEASE
using System.Diagnostics;
#endif

namespace App
{
    
public class DataTableSESheet : Rensaren.Tool.DataTable.BaseClass<DataTableSESheet, DataTableSESheet.DataPack, DataTableSESheet.ID,DataTableSESheet.EnumCompare>
{
        #if UNITY_EDITOR || DEVELOPMENT_BUILD || !MCT_RELEASE
        [Conditional("UNITY_EDITOR")]
        #endif
        public void SetDataFromTableDataPack(List<List<string>> rows)
        {
            System.Collections.Generic.HashSet<uint> check = new System.Collections.Generic.HashSet<uint>();
            m_keys = new ID[rows.Count];
            m_datas = new DataPack[rows.Count];
            
            int idx = 0;
            var def_id = Rensaren.Core.CRC32.ComputeWithCheck("NONE");
            try
            {
                foreach (var row in rows)
                {
                    string s1 = row[(int)0];
                    var id = Rensaren.Core.CRC32.ComputeWithCheck(s1);
                    m_keys[idx] = (ID)id;
                    Rensaren.Core.ExceptionCheck.Argument(check.Add(id), "重複したIDが使用されています[{0}][{1}]", id, s1);
                    var data = new DataPack(row[1],System.Convert.ToBoolean(row[2]),System.Convert.ToBoolean(row[3]),System.Convert.ToBoolean(row[4]));
                    m_datas[idx] = data;
                    idx++;
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    public struct DataPack
    {
        /// <summary>パラメータ シーン名  もしキューシート単位で再生する場合、キューシート名を、Cue単位で再生する場合は、"キューシート名@Cue名"で記述してください   説明  </summary>
        public System.String name;
        /// <summary>YesならAWBファイルを使う、Noならacbのみ   説明  </summary>
        public System.Boolean hasAWB;
        /// <summary>YesならADX2 LEの発話区間同期機能を使う、cpkファイルを使用する   説明  </summary>
        public System.Boolean isVoice;
        /// <summary>Yesならストリーミング方式で再生する  ※bgmフィルタで使う   説明  </summary>
        public System.Boolean isBGM;



        public DataPack(System.String _name,System.Boolean _hasAWB,System.Boolean _isVoice,System.Boolean _isBGM)
        {
        this.name = _name;
        this.hasAWB = _hasAWB;
        this.isVoice = _isVoice;
        this.isBGM = _isBGM;
        }
    }
    public enum ID 
    {
        NONE = 1225125243,
        BGM = 990536787,
        BGM_STAFFROLL = -1937502324,
        SE_BATTLE = 1268075995,
        SE_SYSTEMUI = 1770710304,
        SE_ENV = -1576613290,
        SE_TALK = -495843198,
        SE_TALK_BATTLE = 384595099,
        VOICE = 279943819,
        VCE_OPN_STA = -309055474,
        VCE_M01_STA = 159209827,
        VCE_M01_BOS = 1310075638,
        VCE_M01_END = -778991371,
        VCE_M02_STA = 1323115443,
        VCE_M03_STA = 1941768707,
        VCE_M03_BOS = 886471062,
        VCE_M03_END = -1420698731,
        VCE_M04_STA = -1046620653,
        VCE_M05_STA = -50462813,
        VCE_M05_BOS = -1147761610,
        VCE_M05_END = 605105717,
        VCE_M06_STA = -1151498893,
        VCE_M07_STA = -2042778429,
        VCE_M07_BOS = -1051271338,
        VCE_M07_END = 1590787413,
        VCE_M08_STA = 74267410,
        VCE_M09_STA = 957158050,
        VCE_M09_BOS = 2120638775,
        VCE_M09_END = -505298124,
        VCE_M10_STA = -12475530,
        VCE_M11_STA = -1037989178,
        VCE_M11_BOS = -2058684077,
        VCE_M11_END = 449665872,
        VCE_M12_STA = -2055081962,
        VCE_M13_STA = -1193158234,
        VCE_M13_BOS = -7689677,
        VCE_M13_END = 1611466800,
        VCE_M14_STA = 180422070,
        VCE_M14_END = -768748512,
        VCE_M15_STA = 933309446,
        VCE_M16_STA = 1879135958,
        VCE_M16_BOS = 929703235,
        VCE_M16_END = -1460828352,
        VCE_M17_STA = 1298235238,
        VCE_M18_STA = -818812745,
        VCE_M18_BOS = -2007327966,
        VCE_M18_END = 400374049,
        VCE_M19_STA = -229523193,
        VCE_M20_STA = 2044056024,
        VCE_M20_BOS = 1052680781,
        VCE_M20_END = -1590099890,
        VCE_M21_STA = 1152776296,
        VCE_M22_STA = 51741368,
        VCE_M22_BOS = 1149169965,
        VCE_M22_END = -604417234,
        VCE_M23_STA = 1047898888,
        VCE_M24_STA = -1940556008,
        VCE_M24_BOS = -885128051,
        VCE_M24_END = 1421452942,
        VCE_M25_STA = -1321902424,
        VCE_M26_STA = -157997960,
        VCE_M26_BOS = -1308731411,
        VCE_M26_END = 779744750,
        VCE_M27_STA = -873132600,
        VCE_M27_END = 320461918,
        VCE_END_STA = 981996554,
        VCE_S00_STA = 66885440,
        VCE_S11_STA = -171938475,
        VCE_S11_END = 757906627,
        VCE_S12_STA = -1302325371,
        VCE_S12_END = 1787610643,
        VCE_S13_STA = -1895809483,
        VCE_S13_END = 1475145635,
        VCE_S14_STA = 1025565221,
        VCE_S14_END = -439602253,
        VCE_S15_STA = 4246421,
        VCE_S15_END = -659809789,
        VCE_S21_STA = 1934893051,
        VCE_S21_END = -1413951891,
        VCE_S22_STA = 888431915,
        VCE_S22_END = -333925187,
        VCE_S23_STA = 160713883,
        VCE_S23_END = -780624627,
        VCE_S24_STA = -1145794421,
        VCE_S24_END = 1666728221,
        VCE_S25_STA = -2032879301,
        VCE_S25_END = 1580755117,
        VCE_S31_STA = -1207382946,
        VCE_S31_END = 1625562568,
        VCE_S32_STA = -5720434,
        VCE_S32_END = 658794264,
        VCE_S33_STA = -1027039426,
        VCE_S33_END = 438587048,
        VCE_S34_STA = 1894269742,
        VCE_S34_END = -1476095304,
        VCE_S35_STA = 1300785822,
        VCE_S35_END = -1788560632,
        VCE_I01_STA = -47022736,
        VCE_I01_END = 635350246,
        VCE_I02_STA = -1164834912,
        VCE_I02_END = 1652479542,
        VCE_I03_STA = -2014171632,
        VCE_I03_END = 1595867014,
        VCE_I04_STA = 903016960,
        VCE_I04_END = -314694762,
        VCE_I05_STA = 145939376,
        VCE_I05_END = -799143386,
        VCE_I06_STA = 1326621024,
        VCE_I07_STA = 1920108752,
        VCE_H01_STA = 1531279044,
        VCE_H01_END = -2086033582,
        VCE_H02_STA = 484772884,
        VCE_H02_END = -1005986430,
        VCE_H03_STA = 562374052,
        VCE_H03_END = -110496718,
        VCE_H04_STA = -1817839180,
        VCE_H04_END = 1263085602,
        VCE_H05_STA = -1362767868,
        VCE_H05_END = 1982398866,
        VCE_H06_STA = -379213100,
        VCE_H07_STA = -737836188,
        VCE_K01_STA = 1789750361,
        VCE_K01_END = -1304314417,
        VCE_K02_STA = 755832457,
        VCE_K02_END = -169752801,
        VCE_K03_STA = 275595065,
        VCE_K03_END = -931008849,
        VCE_K04_STA = -1571953879,
        VCE_K04_END = 2057384639,
        VCE_K05_STA = -1624388967,
        VCE_K05_END = 1203837711,
        VCE_K06_STA = -661802935,
        VCE_K07_STA = -437413383,
        VCE_UI = 2007038327,
        VCE_TUTORIAL = 1463531746,
        VCE_BATTLE_GENERAL = -1158640122,
        VCE_BATTLE_KENSHIN = 1061429683,
        VCE_BATTLE_SHINGEN = 1615969191,
        VCE_BATTLE_NOBUNAGA_HUMAN = 876620004,
        VCE_BATTLE_NOBUNAGA_DEMON = 1059766260,
        VCE_BATTLE_ENEMY = 1291452763,
        VCE_BATTLE_EVENT = -1932832427,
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
}
}
