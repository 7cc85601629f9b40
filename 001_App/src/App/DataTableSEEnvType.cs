using System.Collections.Generic;
#if UNITY_EDITOR || DEVELOPMENT_BUILD || !MCT_RELEASE
using System.Diagnostics;
#endif

namespace App
{
    
public partial class DataTableSEEnvType : Rensaren.Tool.DataTable.BaseClass<DataTableSEEnvType, DataTableSEEnvType.DataPack, DataTableSEEnvType.ID,DataTableSEEnvType.EnumCompare>
{
        #if UNITY_EDITOR || DEVELOPMENT_BUILD || !MCT_RELEASE
        [Conditional("UNITY_EDITOR")]
        #endif
        public void SetDataFromTableDataPack(List<List<string>> rows)
        {
            System.Collections.Generic.HashSet<uint> check = new System.Collections.Generic.HashSet<uint>();
            m_keys = new ID[rows.Count];
            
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
                    idx++;
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    public enum ID 
    {
        NONE = 1225125243,
        ENV_ALWAYS = 738411814,
        ENV_AREA = -1329946124,
        ENV_POINT = 1964319263,
        ENV_LINE = -1237702550,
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
    /// <summary>
    /// This table carries keys only: its rows hold no data, so the pack has no fields.
    /// </summary>
    [System.Serializable]
    public struct DataPack
    {
    }
}
}
