using System.Collections.Generic;
#if UNITY_EDITOR || DEVELOPMENT_BUILD || !MCT_RELEASE
using System.Diagnostics;
#endif

namespace App
{
    
public partial class DataTableSEEnv : Rensaren.Tool.DataTable.BaseClass<DataTableSEEnv, DataTableSEEnv.DataPack, DataTableSEEnv.ID,DataTableSEEnv.EnumCompare>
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
        SE_ENV_BUBBLESPACE = -322363055,
        SE_ENV_CASTLEBURNING_MONO = -1546211718,
        SE_ENV_CASTLEBURNING_STEREO = 588856225,
        SE_ENV_FALL = -1493183373,
        SE_ENV_FIRE = 91292336,
        SE_ENV_FLAG = -1940135707,
        SE_ENV_GRASS = 1401191581,
        SE_ENV_LAVA = 132035185,
        SE_ENV_RIVER_L = 1682681036,
        SE_ENV_RIVER_M = 323787866,
        SE_ENV_RIVER_S = -381443783,
        SE_ENV_SEAOFCLOUD = -1352860014,
        SE_ENV_SQUARE = 1551666653,
        SE_ENV_TREE = -359574109,
        SE_ENV_WATERDROP = 2050036284,
        SE_ENV_WIND1 = 421525598,
        SE_ENV_WIND2 = -2145998364,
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
