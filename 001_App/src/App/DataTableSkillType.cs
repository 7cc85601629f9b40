/*
 * Fills only the inherited m_keys array from rows of cell strings, in editor builds only. Cell 0
 * of each row is hashed into an ID, and repeated hashes are rejected. DataPack has no fields and
 * m_datas is never assigned here, so the other cells are ignored and m_datas keeps whatever it
 * held.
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
    public class DataTableSkillType : Rensaren.Tool.DataTable.BaseClass<
            DataTableSkillType, 
            DataTableSkillType.DataPack, 
            DataTableSkillType.ID,
            DataTableSkillType.EnumCompare>
    {
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(
            List<List<string>> rows)
        {
            var uniqueKeyCheck = new System.Collections.Generic.HashSet<uint>();

            // The array is sized to rows.Count before reading, so a row that throws leaves itself
            // and later slots at default. A duplicate row's key is already written when its check
            // fails.
            m_keys            = new DataTableSkillType.ID[rows.Count];

            var i = 0;

            var enumCrc32 = Rensaren.Core.CRC32.ComputeWithCheck("NONE");
        
            try
            {
                foreach (List<string> row in rows)
                {
                    // ID
                    var rowKey    = row[0];
                    var crcValue  = Rensaren.Core.CRC32.ComputeWithCheck(rowKey);
                    m_keys[i] = (DataTableSkillType.ID) crcValue;
                    Rensaren.Core.ExceptionCheck.Argument(uniqueKeyCheck.Add(crcValue), "重複したIDが使用されています[{0}][{1}]", crcValue, rowKey);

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
        /// Has no fields, so no cell after cell 0 is read into it.
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
        }

        public enum ID
        {
            NONE = 1225125243,
            EquipChange = -1160618637,
        }
    
        /// <summary>
        /// The hash is the underlying int, and equality compares values.
        /// </summary>
        public class EnumCompare : IEqualityComparer<DataTableSkillType.ID>
        {
            public bool Equals(DataTableSkillType.ID x, DataTableSkillType.ID y) => x == y;
            public int GetHashCode(DataTableSkillType.ID obj) => (int) obj;
        }
    }
}
