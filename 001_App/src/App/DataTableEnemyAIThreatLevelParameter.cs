using System.Collections;
using System.Collections.Generic;
using Rensaren.Core;
using Rensaren.Tool.DataTable;
using UnityEngine;
using System.Diagnostics;
using System.Runtime.InteropServices;




namespace App
{
    public class DataTableEnemyAIThreatLevelParameter : BaseClass<DataTableEnemyAIThreatLevelParameter, DataTableEnemyAIThreatLevelParameter.DataPack, DataTableEnemyAIThreatLevelParameter.ID, DataTableEnemyAIThreatLevelParameter.EnumCompare>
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
new float[]{System.Convert.ToSingle(row[1]),System.Convert.ToSingle(row[2]),System.Convert.ToSingle(row[3]),System.Convert.ToSingle(row[4]),},
new float[]{System.Convert.ToSingle(row[5]),System.Convert.ToSingle(row[6]),System.Convert.ToSingle(row[7]),System.Convert.ToSingle(row[8]),},
new float[]{System.Convert.ToSingle(row[9]),System.Convert.ToSingle(row[10]),System.Convert.ToSingle(row[11]),System.Convert.ToSingle(row[12]),},
new float[]{System.Convert.ToSingle(row[13]),System.Convert.ToSingle(row[14]),System.Convert.ToSingle(row[15]),System.Convert.ToSingle(row[16]),},
new float[]{System.Convert.ToSingle(row[17]),System.Convert.ToSingle(row[18]),System.Convert.ToSingle(row[19]),System.Convert.ToSingle(row[20]),}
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
            public float[] threatLevel1Params;
            public float[] threatLevel2Params;
            public float[] threatLevel3Params;
            public float[] threatLevel4Params;
            public float[] threatLevel5Params;
            public DataPack(
float[] _threatLevel1Params,
float[] _threatLevel2Params,
float[] _threatLevel3Params,
float[] _threatLevel4Params,
float[] _threatLevel5Params)
            {
                threatLevel1Params = _threatLevel1Params;
                threatLevel2Params = _threatLevel2Params;
                threatLevel3Params = _threatLevel3Params;
                threatLevel4Params = _threatLevel4Params;
                threatLevel5Params = _threatLevel5Params;
            }
        }
        public enum ID : int
        {
            NONE = 1225125243,
            DUMMY = -1197461361,
            ENEMY_ZAKO_0001_A_LV1 = -2027640601,
            ENEMY_ZAKO_0001_A_LV2 = 506329437,
            ENEMY_ZAKO_0001_A_LV3 = 1764411851,
            ENEMY_ZAKO_0002_A_LV1 = -1228098950,
            ENEMY_ZAKO_0002_A_LV2 = 801498048,
            ENEMY_ZAKO_0002_A_LV3 = 1489163094,
            ENEMY_ZAKO_0003_A_LV1 = 280738254,
            ENEMY_ZAKO_0003_A_LV2 = -1984763788,
            ENEMY_ZAKO_0003_A_LV3 = -21636894,
            ENEMY_ZAKO_0001_B_LV1 = -1065037257,
            ENEMY_ZAKO_0001_B_LV2 = 1502446477,
            ENEMY_ZAKO_0001_B_LV3 = 780841755,
            ENEMY_ZAKO_0002_B_LV1 = -244528982,
            ENEMY_ZAKO_0002_B_LV2 = 1751488784,
            ENEMY_ZAKO_0002_B_LV3 = 526559622,
            ENEMY_ZAKO_0003_B_LV1 = 1461437214,
            ENEMY_ZAKO_0003_B_LV2 = -837643612,
            ENEMY_ZAKO_0003_B_LV3 = -1189764558,
            ENEMY_ZAKO_0001_C_LV1 = -35325049,
            ENEMY_ZAKO_0001_C_LV2 = 1693297213,
            ENEMY_ZAKO_0001_C_LV3 = 334142123,
            ENEMY_ZAKO_0002_C_LV1 = -871571174,
            ENEMY_ZAKO_0002_C_LV2 = 1426436256,
            ENEMY_ZAKO_0002_C_LV3 = 570589238,
            ENEMY_ZAKO_0003_C_LV1 = 1786505902,
            ENEMY_ZAKO_0003_C_LV2 = -210584812,
            ENEMY_ZAKO_0003_C_LV3 = -2072671358,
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
