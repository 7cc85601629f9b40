using System.Collections.Generic;
#if UNITY_EDITOR || DEVELOPMENT_BUILD || !MCT_RELEASE
using System.Diagnostics;
#endif

namespace App
{
    
public class DataTableSESelectorLabel : Rensaren.Tool.DataTable.BaseClass<DataTableSESelectorLabel, DataTableSESelectorLabel.DataPack, DataTableSESelectorLabel.ID,DataTableSESelectorLabel.EnumCompare>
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
                    var data = new DataPack(Rensaren.Core.CRC32.ComputeIntWithCheck(row[1]),row[2]);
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
        /// <summary>パラメータ セレクター名ID   説明  </summary>
        public System.Int32 selectorNameID;
        /// <summary>パラメータ ラベル名   説明  </summary>
        public System.String labelName;



        public DataPack(System.Int32 _selectorNameID,System.String _labelName)
        {
        this.selectorNameID = _selectorNameID;
        this.labelName = _labelName;
        }
    }
    public enum ID 
    {
        NONE = 1225125243,
        GroundAttribute_Stone = 1743863986,
        GroundAttribute_Wood1 = -2088744053,
        GroundAttribute_Soil = -1958247197,
        GroundAttribute_Grass = -690169237,
        GroundAttribute_Water = -2048765630,
        GroundAttribute_Ice = 1122262161,
        GroundAttribute_Lava = 977837059,
        ActiveBuddy_Iyo = 2044664371,
        ActiveBuddy_Hagane = -1360600356,
        ActiveBuddy_Komimi = -730365913,
        AttackAttribute_None = -323378428,
        AttackAttribute_Fire = -872961532,
        AttackAttribute_Ice = -351022461,
        AttackAttribute_Thunder = 941271940,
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
