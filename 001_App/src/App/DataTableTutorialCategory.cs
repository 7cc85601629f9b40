/*
 * Builds the TutorialCategory lookup table. Each row's first cell is hashed into an ID key, and
 * cells 1 and 2 become a DataPack of a parsed integer and a hashed text value. Keys and packs
 * share an index in m_keys and m_datas. EnumCompare compares and hashes IDs by their numeric
 * value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
    ///<summary>
    ///TutorialCategoryテーブル
    ///</summary>
    public class DataTableTutorialCategory : Rensaren.Tool.DataTable.BaseClass<DataTableTutorialCategory, DataTableTutorialCategory.DataPack, DataTableTutorialCategory.ID, DataTableTutorialCategory.EnumCompare>
    {
        /// <summary>
        /// データアドレス検索テーブルを作成する
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(List<List<string>> rows)
        {
            HashSet<uint> checkOverlap = new HashSet<uint>();
            m_keys = new DataTableTutorialCategory.ID[rows.Count];
            m_datas = new DataTableTutorialCategory.DataPack[rows.Count];
            int idx = 0;
            var crc32 = Rensaren.Core.CRC32.ComputeWithCheck("NONE");

            try
            {
                foreach (var row in rows)
                {
                    var enumkey = row[0];
                    uint crc = Rensaren.Core.CRC32.ComputeWithCheck(enumkey);
                    // The unsigned hash becomes a signed ID, so any hash of 2147483648 or more
                    // turns negative.
                    m_keys[idx] = (App.DataTableTutorialCategory.ID)crc;
                    // The key is already stored when HashSet.Add reports a repeated hash by
                    // returning false; the check gets that result along with the hash and the cell
                    // text.
                    Rensaren.Core.ExceptionCheck.Argument(checkOverlap.Add(crc), "重複したIDが使用されています[{0}][{1}]", crc, enumkey);
                    // Cell 1 is parsed as a number; cell 2 is hashed, so a text change there
                    // changes nameTextID.
                    var data = new App.DataTableTutorialCategory.DataPack(
                    Convert.ToInt32(row[1]),
                    (int)Rensaren.Core.CRC32.ComputeIntWithCheck(row[2])
                    );
                    m_datas[idx] = data;
                    ++idx;
                }
            }
            catch (Exception ex)
            {
                // Logged only. The method returns normally, and rows after the failure are left
                // with default keys and packs.
                Debug.LogException(ex);
            }
        }

        [System.Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            /// <summary>
            /// Parsed from cell 1 with Convert.ToInt32.
            /// </summary>
            public int index;
            /// <summary>
            /// The int-cast hash of cell 2's text.
            /// </summary>
            public int nameTextID;

            public DataPack(int _index, int _nameTextID)
            {
                index = _index;
                nameTextID = _nameTextID;
            }
        }

        public class EnumCompare : IEqualityComparer<DataTableTutorialCategory.ID>
        {
            public bool Equals(DataTableTutorialCategory.ID x, DataTableTutorialCategory.ID y)
            {
                return x == y;
            }

            public int GetHashCode(DataTableTutorialCategory.ID obj)
            {
                // The ID value itself is the hash code.
                return (int)obj;
            }
        }

        public enum ID : int
        {
            NONE = 1225125243,
            /// <summary>
            /// A row key gets one of these names only when its hash equals the member's value.
            /// </summary>
            BasicControls = 674747692,
            SkillBoard = -860951750,
            Buddies = 1533139278,
            Skills = -761457850,
            BuddyItems = 578392731,
            Weapons = -1649180035,
            Advice = 1663962043,
        }
    }
}
