using System.Collections.Generic;
#if UNITY_EDITOR || DEVELOPMENT_BUILD || !MCT_RELEASE
using System.Diagnostics;
#endif

namespace App
{
    
public class DataTableSESelectorName : Rensaren.Tool.DataTable.BaseClass<DataTableSESelectorName, DataTableSESelectorName.DataPack, DataTableSESelectorName.ID,DataTableSESelectorName.EnumCompare>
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
                    var data = new DataPack(row[1]);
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
        /// <summary>パラメータ セレクター名   説明  </summary>
        public System.String selectorName;



        public DataPack(System.String _selectorName)
        {
        this.selectorName = _selectorName;
        }
    }
    public enum ID 
    {
        NONE = 1225125243,
        GroundAttribute = 1550752037,
        ActiveBuddy = -356530879,
        AttackAttribute = -535175407,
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
