using System.Collections;
using System.Collections.Generic;
using Rensaren.Core;
using Rensaren.Tool.DataTable;
using UnityEngine;
using System.Diagnostics;
using System.Runtime.InteropServices;




namespace App
{
    public class DataTableEnemyAIThinkParameter : BaseClass<DataTableEnemyAIThinkParameter, DataTableEnemyAIThinkParameter.DataPack, DataTableEnemyAIThinkParameter.ID, DataTableEnemyAIThinkParameter.EnumCompare>
    {

        [Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(List<List<string>> rows)
        {
            var idSet = new HashSet<uint>();

            m_keys = new ID[rows.Count];
            m_datas = new DataPack[rows.Count];

            var i = 0;
            var none = CRC32.ComputeWithCheck("NONE");

            try
            {
                foreach (var row in rows)
                {
                    var keyStr = row[0];


                    var key = CRC32.ComputeWithCheck(keyStr);
                    m_keys[i] = (ID)key;
                    ExceptionCheck.Argument(idSet.Add(key), "重複したIDが使用されています[{0}][{1}]", key, keyStr);
                    var data = new DataPack(
new int[]{System.Convert.ToInt32(row[1]),System.Convert.ToInt32(row[2]), },
new float[]{System.Convert.ToSingle(row[3]),System.Convert.ToSingle(row[4]), },
new int[]{System.Convert.ToInt32(row[5]),System.Convert.ToInt32(row[6]), },
new float[]{System.Convert.ToSingle(row[7]),System.Convert.ToSingle(row[8]), },
new int[]{System.Convert.ToInt32(row[9]),System.Convert.ToInt32(row[10]), },
new float[]{System.Convert.ToSingle(row[11]),System.Convert.ToSingle(row[12]), },
new int[]{System.Convert.ToInt32(row[13]),System.Convert.ToInt32(row[14]), },
new float[]{System.Convert.ToSingle(row[15]),System.Convert.ToSingle(row[16]), },
new float[]{System.Convert.ToSingle(row[17]),System.Convert.ToSingle(row[18]), },
new float[]{System.Convert.ToSingle(row[19]),System.Convert.ToSingle(row[20]), },
new float[]{System.Convert.ToSingle(row[21]),System.Convert.ToSingle(row[22]), },
new float[]{System.Convert.ToSingle(row[23]),System.Convert.ToSingle(row[24]), },
new float[]{System.Convert.ToSingle(row[25]),System.Convert.ToSingle(row[26]), },
new float[]{System.Convert.ToSingle(row[27]),System.Convert.ToSingle(row[28]), },
new float[]{System.Convert.ToSingle(row[29]),System.Convert.ToSingle(row[30]), },
new float[]{System.Convert.ToSingle(row[31]),System.Convert.ToSingle(row[32]), },
new float[]{System.Convert.ToSingle(row[33]),System.Convert.ToSingle(row[34]), },
new float[]{System.Convert.ToSingle(row[35]),System.Convert.ToSingle(row[36]), },
new float[]{System.Convert.ToSingle(row[37]),System.Convert.ToSingle(row[38]), },
new float[]{System.Convert.ToSingle(row[39]),System.Convert.ToSingle(row[40]), },
new float[]{System.Convert.ToSingle(row[41]),System.Convert.ToSingle(row[42]), },
new float[]{System.Convert.ToSingle(row[43]),System.Convert.ToSingle(row[44]), },
new float[]{System.Convert.ToSingle(row[45]),System.Convert.ToSingle(row[46]), },
new float[]{System.Convert.ToSingle(row[47]),System.Convert.ToSingle(row[48]), }
                    );
                    m_datas[i] = data;
                    i++;
                }
            }
            catch (System.Exception)
            {
#if UNITY_EDITOR
                DebugLog.Error("{0} : {1}", "行", i + 3);

                foreach (var row in rows)
                {
                    DebugLog.Error("{0}", row[0]);
                }
#endif
            }
        }
        [System.Serializable, StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            public int[] WaitFrame;
            public float[] WaitParams;
            public int[] ForwardFrame;
            public float[] ForwardParams;
            public int[] BackFrame;
            public float[] BackParams;
            public int[] SideFrame;
            public float[] SideParams;
            public float[] Attack01Params;
            public float[] Attack02Params;
            public float[] Attack03Params;
            public float[] Attack04Params;
            public float[] Attack05Params;
            public float[] Attack06Params;
            public float[] Attack07Params;
            public float[] Attack08Params;
            public float[] Attack09Params;
            public float[] Attack10Params;
            public float[] Attack11Params;
            public float[] Attack12Params;
            public float[] Attack13Params;
            public float[] Attack14Params;
            public float[] Attack15Params;
            public float[] Attack16Params;
            public DataPack(
int[] _WaitFrame,
float[] _WaitParams,
int[] _ForwardFrame,
float[] _ForwardParams,
int[] _BackFrame,
float[] _BackParams,
int[] _SideFrame,
float[] _SideParams,
float[] _Attack01Params,
float[] _Attack02Params,
float[] _Attack03Params,
float[] _Attack04Params,
float[] _Attack05Params,
float[] _Attack06Params,
float[] _Attack07Params,
float[] _Attack08Params,
float[] _Attack09Params,
float[] _Attack10Params,
float[] _Attack11Params,
float[] _Attack12Params,
float[] _Attack13Params,
float[] _Attack14Params,
float[] _Attack15Params,
float[] _Attack16Params)
            {
                WaitFrame = _WaitFrame;
                WaitParams = _WaitParams;
                ForwardFrame = _ForwardFrame;
                ForwardParams = _ForwardParams;
                BackFrame = _BackFrame;
                BackParams = _BackParams;
                SideFrame = _SideFrame;
                SideParams = _SideParams;
                Attack01Params = _Attack01Params;
                Attack02Params = _Attack02Params;
                Attack03Params = _Attack03Params;
                Attack04Params = _Attack04Params;
                Attack05Params = _Attack05Params;
                Attack06Params = _Attack06Params;
                Attack07Params = _Attack07Params;
                Attack08Params = _Attack08Params;
                Attack09Params = _Attack09Params;
                Attack10Params = _Attack10Params;
                Attack11Params = _Attack11Params;
                Attack12Params = _Attack12Params;
                Attack13Params = _Attack13Params;
                Attack14Params = _Attack14Params;
                Attack15Params = _Attack15Params;
                Attack16Params = _Attack16Params;
            }
        }
        public enum ID : int
        {
            NONE = 1225125243,
            Dummy = -1909072581,
            ENEMY_ZAKO_0000_A_LV1_Short = -1719975746,
            ENEMY_ZAKO_0000_A_LV1_Middle = -1969810096,
            ENEMY_ZAKO_0000_A_LV1_Long = 76083383,
            ENEMY_ZAKO_0000_B_LV1_Short = 10036927,
            ENEMY_ZAKO_0000_B_LV1_Middle = -49690720,
            ENEMY_ZAKO_0000_B_LV1_Long = -272675916,
            ENEMY_ZAKO_0000_C_LV1_Short = -1055393409,
            ENEMY_ZAKO_0000_C_LV1_Middle = 1722584015,
            ENEMY_ZAKO_0000_C_LV1_Long = 8200330,
            ENEMY_ZAKO_0001_A_LV1_Short = 1156421947,
            ENEMY_ZAKO_0001_A_LV1_Middle = 395899942,
            ENEMY_ZAKO_0001_A_LV1_Long = -1624392488,
            ENEMY_ZAKO_0001_A_LV2_Short = 1963295654,
            ENEMY_ZAKO_0001_A_LV2_Middle = -1726483515,
            ENEMY_ZAKO_0001_A_LV2_Long = 431607414,
            ENEMY_ZAKO_0001_A_LV3_Short = -747468782,
            ENEMY_ZAKO_0001_A_LV3_Middle = 1438511963,
            ENEMY_ZAKO_0001_A_LV3_Long = -756736557,
            ENEMY_ZAKO_0001_B_LV1_Short = -586154182,
            ENEMY_ZAKO_0001_B_LV1_Middle = 1611015894,
            ENEMY_ZAKO_0001_B_LV1_Long = 1947863003,
            ENEMY_ZAKO_0001_B_LV2_Short = -320346713,
            ENEMY_ZAKO_0001_B_LV2_Middle = -293002955,
            ENEMY_ZAKO_0001_B_LV2_Long = -225544843,
            ENEMY_ZAKO_0001_B_LV3_Short = 1251012115,
            ENEMY_ZAKO_0001_B_LV3_Middle = 572727723,
            ENEMY_ZAKO_0001_B_LV3_Long = 970106576,
            ENEMY_ZAKO_0001_C_LV1_Short = 478224634,
            ENEMY_ZAKO_0001_C_LV1_Middle = -73176391,
            ENEMY_ZAKO_0001_C_LV1_Long = -1680315163,
            ENEMY_ZAKO_0001_C_LV2_Short = 761870951,
            ENEMY_ZAKO_0001_C_LV2_Middle = 1965845850,
            ENEMY_ZAKO_0001_C_LV2_Long = 491527755,
            ENEMY_ZAKO_0001_C_LV3_Short = -1960955437,
            ENEMY_ZAKO_0001_C_LV3_Middle = -1182372412,
            ENEMY_ZAKO_0001_C_LV3_Long = -703541778,
            ENEMY_ZAKO_0002_A_LV1_Short = -114821643,
            ENEMY_ZAKO_0002_A_LV1_Middle = 1811534333,
            ENEMY_ZAKO_0002_A_LV1_Long = -390894040,
            ENEMY_ZAKO_0002_A_LV2_Short = -925896856,
            ENEMY_ZAKO_0002_A_LV2_Middle = -445196770,
            ENEMY_ZAKO_0002_A_LV2_Long = 1848056966,
            ENEMY_ZAKO_0002_A_LV3_Short = 1857610972,
            ENEMY_ZAKO_0002_A_LV3_Middle = 702338688,
            ENEMY_ZAKO_0002_A_LV3_Long = -1518612701,
            ENEMY_ZAKO_0002_B_LV1_Short = 1623561204,
            ENEMY_ZAKO_0002_B_LV1_Middle = 476513037,
            ENEMY_ZAKO_0002_B_LV1_Long = 59036971,
            ENEMY_ZAKO_0002_B_LV2_Short = 1361938793,
            ENEMY_ZAKO_0002_B_LV2_Middle = -1830288146,
            ENEMY_ZAKO_0002_B_LV2_Long = -2062506107,
            ENEMY_ZAKO_0002_B_LV3_Short = -145063203,
            ENEMY_ZAKO_0002_B_LV3_Middle = 1581384816,
            ENEMY_ZAKO_0002_B_LV3_Long = 1313633312,
            ENEMY_ZAKO_0002_C_LV1_Short = -1588900812,
            ENEMY_ZAKO_0002_C_LV1_Middle = -2017308830,
            ENEMY_ZAKO_0002_C_LV1_Long = -330908139,
            ENEMY_ZAKO_0002_C_LV2_Short = -1868343639,
            ENEMY_ZAKO_0002_C_LV2_Middle = 156059777,
            ENEMY_ZAKO_0002_C_LV2_Long = 1792199867,
            ENEMY_ZAKO_0002_C_LV3_Short = 919887133,
            ENEMY_ZAKO_0002_C_LV3_Middle = -974698465,
            ENEMY_ZAKO_0002_C_LV3_Long = -1584521442,
            ENEMY_ZAKO_0003_A_LV1_Short = 615591024,
            ENEMY_ZAKO_0003_A_LV1_Middle = -151637877,
            ENEMY_ZAKO_0003_A_LV1_Long = 1930830407,
            ENEMY_ZAKO_0003_A_LV2_Short = 358168301,
            ENEMY_ZAKO_0003_A_LV2_Middle = 2021209960,
            ENEMY_ZAKO_0003_A_LV2_Long = -176008983,
            ENEMY_ZAKO_0003_A_LV3_Short = -1288815271,
            ENEMY_ZAKO_0003_A_LV3_Middle = -1261225994,
            ENEMY_ZAKO_0003_A_LV3_Long = 1054769996,
            ENEMY_ZAKO_0003_B_LV1_Short = -1118614927,
            ENEMY_ZAKO_0003_B_LV1_Middle = -2123832709,
            ENEMY_ZAKO_0003_B_LV1_Long = -1742628540,
            ENEMY_ZAKO_0003_B_LV2_Short = -1933881108,
            ENEMY_ZAKO_0003_B_LV2_Middle = 266855832,
            ENEMY_ZAKO_0003_B_LV2_Long = 515238890,
            ENEMY_ZAKO_0003_B_LV3_Short = 718035800,
            ENEMY_ZAKO_0003_B_LV3_Middle = -1018305274,
            ENEMY_ZAKO_0003_B_LV3_Long = -706135985,
            ENEMY_ZAKO_0003_C_LV1_Short = 2094896561,
            ENEMY_ZAKO_0003_C_LV1_Middle = 449687060,
            ENEMY_ZAKO_0003_C_LV1_Long = 2011427450,
            ENEMY_ZAKO_0003_C_LV2_Short = 1295355692,
            ENEMY_ZAKO_0003_C_LV2_Middle = -1807570441,
            ENEMY_ZAKO_0003_C_LV2_Long = -243826476,
            ENEMY_ZAKO_0003_C_LV3_Short = -347962216,
            ENEMY_ZAKO_0003_C_LV3_Middle = 1491642729,
            ENEMY_ZAKO_0003_C_LV3_Long = 975917937,
            ENEMY_ZAKO_0003_D_LV1_Short = 1441169458,
            ENEMY_ZAKO_0003_D_LV1_Middle = 1851082651,
            ENEMY_ZAKO_0003_D_LV1_Long = -1790973693,
            ENEMY_ZAKO_0003_D_LV2_Short = 1678678703,
            ENEMY_ZAKO_0003_D_LV2_Middle = -522567560,
            ENEMY_ZAKO_0003_D_LV2_Long = 330013613,
            ENEMY_ZAKO_0003_D_LV3_Short = -1032220389,
            ENEMY_ZAKO_0003_D_LV3_Middle = 745554150,
            ENEMY_ZAKO_0003_D_LV3_Long = -654882808,
            ENEMY_ZAKO_0004_D_LV1_Short = 680887914,
            ENEMY_ZAKO_0004_D_LV1_Middle = 194571611,
            ENEMY_ZAKO_0004_D_LV1_Long = -509149044,
            ENEMY_ZAKO_0004_D_LV2_Short = 427662583,
            ENEMY_ZAKO_0004_D_LV2_Middle = -2062030152,
            ENEMY_ZAKO_0004_D_LV2_Long = 1731424802,
            ENEMY_ZAKO_0004_D_LV3_Short = -1089824957,
            ENEMY_ZAKO_0004_D_LV3_Middle = 1237183014,
            ENEMY_ZAKO_0004_D_LV3_Long = -1401970297,
            ENEMY_CHIEF_0001_A_LV1_Short = -1481703949,
            ENEMY_CHIEF_0001_A_LV1_Middle = -2101019200,
            ENEMY_CHIEF_0001_A_LV1_Long = -1086167472,
            ENEMY_CHIEF_0001_A_LV2_Short = -1773738130,
            ENEMY_CHIEF_0001_A_LV2_Middle = 206305827,
            ENEMY_CHIEF_0001_A_LV2_Long = 970331390,
            ENEMY_CHIEF_0001_A_LV3_Short = 808578266,
            ENEMY_CHIEF_0001_A_LV3_Middle = -1058932035,
            ENEMY_CHIEF_0001_A_LV3_Long = -225786021,
            ENEMY_CHIEF_0002_A_LV1_Short = 442798397,
            ENEMY_CHIEF_0002_A_LV1_Middle = -22685669,
            ENEMY_CHIEF_0002_A_LV1_Long = -925059936,
            ENEMY_CHIEF_0002_A_LV2_Short = 730631072,
            ENEMY_CHIEF_0002_A_LV2_Middle = 1881858040,
            ENEMY_CHIEF_0002_A_LV2_Long = 1313392142,
            ENEMY_CHIEF_0002_A_LV3_Short = -1912897516,
            ENEMY_CHIEF_0002_A_LV3_Middle = -1132404890,
            ENEMY_CHIEF_0002_A_LV3_Long = -2062281301,
            ENEMY_CHIEF_0003_A_LV1_Short = -940422984,
            ENEMY_CHIEF_0003_A_LV1_Middle = 1672100205,
            ENEMY_CHIEF_0003_A_LV1_Long = 1400502479,
            ENEMY_CHIEF_0003_A_LV2_Short = -166047195,
            ENEMY_CHIEF_0003_A_LV2_Middle = -316326258,
            ENEMY_CHIEF_0003_A_LV2_Long = -705852831,
            ENEMY_CHIEF_0003_A_LV3_Short = 1349343633,
            ENEMY_CHIEF_0003_A_LV3_Middle = 563035664,
            ENEMY_CHIEF_0003_A_LV3_Long = 514939332,
            ENEMY_CHIEF_0005_A_LV1_Short = 1729599333,
            ENEMY_CHIEF_0005_A_LV1_Middle = -1687653669,
            ENEMY_CHIEF_0005_A_LV1_Long = -1136370385,
            ENEMY_CHIEF_0005_A_LV2_Short = 1459588600,
            ENEMY_CHIEF_0005_A_LV2_Middle = 367490360,
            ENEMY_CHIEF_0005_A_LV2_Long = 986722177,
            ENEMY_CHIEF_0005_A_LV3_Short = -259488180,
            ENEMY_CHIEF_0005_A_LV3_Middle = -649235034,
            ENEMY_CHIEF_0005_A_LV3_Long = -242418652,
            ENEMY_CHIEF_0006_A_LV1_Short = -622986325,
            ENEMY_CHIEF_0006_A_LV1_Middle = -418818304,
            ENEMY_CHIEF_0006_A_LV1_Long = -874868769,
            ENEMY_CHIEF_0006_A_LV2_Short = -348790474,
            ENEMY_CHIEF_0006_A_LV2_Middle = 1770410211,
            ENEMY_CHIEF_0006_A_LV2_Long = 1297022321,
            ENEMY_CHIEF_0006_A_LV3_Short = 1296231042,
            ENEMY_CHIEF_0006_A_LV3_Middle = -1523822467,
            ENEMY_CHIEF_0006_A_LV3_Long = -2045628716,
            ENEMY_CHIEF_0004_A_LV1_Short = -1165930784,
            ENEMY_CHIEF_0004_A_LV1_Middle = 107451309,
            ENEMY_CHIEF_0004_A_LV1_Long = 669061440,
            ENEMY_CHIEF_0004_A_LV2_Short = -1956031363,
            ENEMY_CHIEF_0004_A_LV2_Middle = -1998023602,
            ENEMY_CHIEF_0004_A_LV2_Long = -1586142226,
            ENEMY_CHIEF_0004_A_LV3_Short = 756965321,
            ENEMY_CHIEF_0004_A_LV3_Middle = 1145214160,
            ENEMY_CHIEF_0004_A_LV3_Long = 1781117003,
            ENEMY_CHIEF_0007_A_LV1_Short = 122364462,
            ENEMY_CHIEF_0007_A_LV1_Middle = 2047260278,
            ENEMY_CHIEF_0007_A_LV1_Long = 1350550448,
            ENEMY_CHIEF_0007_A_LV2_Short = 916666547,
            ENEMY_CHIEF_0007_A_LV2_Middle = -192302699,
            ENEMY_CHIEF_0007_A_LV2_Long = -689196770,
            ENEMY_CHIEF_0007_A_LV3_Short = -1865141497,
            ENEMY_CHIEF_0007_A_LV3_Middle = 941863179,
            ENEMY_CHIEF_0007_A_LV3_Long = 498557627,
            ENEMY_CHIEF_0007_B_LV1_Short = -1633074129,
            ENEMY_CHIEF_0007_B_LV1_Middle = 228091014,
            ENEMY_CHIEF_0007_B_LV1_Long = -1152878413,
            ENEMY_CHIEF_0007_B_LV2_Short = -1354670414,
            ENEMY_CHIEF_0007_B_LV2_Middle = -2095619227,
            ENEMY_CHIEF_0007_B_LV2_Long = 1037830685,
            ENEMY_CHIEF_0007_B_LV3_Short = 154555654,
            ENEMY_CHIEF_0007_B_LV3_Middle = 1337811963,
            ENEMY_CHIEF_0007_B_LV3_Long = -159327816,
            ENEMY_CHIEF_0007_C_LV1_Short = 1596431343,
            ENEMY_CHIEF_0007_C_LV1_Middle = -1774376727,
            ENEMY_CHIEF_0007_C_LV1_Long = 1418335117,
            ENEMY_CHIEF_0007_C_LV2_Short = 1859092850,
            ENEMY_CHIEF_0007_C_LV2_Middle = 414330634,
            ENEMY_CHIEF_0007_C_LV2_Long = -769760989,
            ENEMY_CHIEF_0007_C_LV3_Short = -927429946,
            ENEMY_CHIEF_0007_C_LV3_Middle = -736612460,
            ENEMY_CHIEF_0007_C_LV3_Long = 423801478,
            ENEMY_BOSS_0001_A_LV1_Short = 465226331,
            ENEMY_BOSS_0001_A_LV1_Middle = 1517666861,
            ENEMY_BOSS_0001_A_LV1_Long = -839461663,
            ENEMY_BOSS_0002_B_LV1_Short = 1066582164,
            ENEMY_BOSS_0002_B_LV1_Middle = 1368012038,
            ENEMY_BOSS_0002_B_LV1_Long = 1365228818,
            ENEMY_BOSS_0003_A_LV1_Short = 2078703376,
            ENEMY_BOSS_0003_A_LV1_Middle = -1155856768,
            ENEMY_BOSS_0003_A_LV1_Long = 567102078,
            ENEMY_BOSS_0004_A_LV1_Short = 110459208,
            ENEMY_BOSS_0004_A_LV1_Middle = -556356544,
            ENEMY_BOSS_0004_A_LV1_Long = 1431675889,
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
