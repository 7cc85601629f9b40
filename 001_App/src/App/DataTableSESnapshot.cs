using System.Collections.Generic;
#if UNITY_EDITOR || DEVELOPMENT_BUILD || !MCT_RELEASE
using System.Diagnostics;
#endif

namespace App
{
    
public class DataTableSESnapshot : Rensaren.Tool.DataTable.BaseClass<DataTableSESnapshot, DataTableSESnapshot.DataPack, DataTableSESnapshot.ID,DataTableSESnapshot.EnumCompare>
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
        /// <summary>パラメータ スナップショット名   説明  </summary>
        public System.String name;



        public DataPack(System.String _name)
        {
        this.name = _name;
        }
    }
    public enum ID 
    {
        NONE = 1225125243,
        Menu = -583559763,
        Dry = -1140707614,
        Reverb = 531308009,
        StoneRoom = 1761050069,
        SmallRoom = 467988466,
        OpenSpace = -1902944861,
        RockyMountain = -2119960078,
        Forest = -1343138174,
        WideCave = 1649509522,
        NarrowCave = -1959132834,
        CastleCorridor = -1249075140,
        CastleHall = 1408945272,
        OutSideCastle = -1154790781,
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
