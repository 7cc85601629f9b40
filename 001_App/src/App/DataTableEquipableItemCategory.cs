/*
 * Defines a table keyed by ID whose rows hold a hashed text ID and a string. In the editor,
 * SetDataFromTableDataPack hashes column 0 of each row into the key, hashes column 1 into
 * nameTextID and copies column 2 into previewImageAddress. It writes key and pack to the same
 * index of m_keys and m_datas from BaseClass.
 */
#define __MASTERDATA_EXIST

using System;
using System.Collections.Generic;
using Rensaren.Core;
using Rensaren.Tool.DataTable;

namespace App
{
    public class DataTableEquipableItemCategory : BaseClass<DataTableEquipableItemCategory, DataTableEquipableItemCategory.DataPack, DataTableEquipableItemCategory.ID, DataTableEquipableItemCategory.EnumCompare>
    {
        public enum ID : int
        {
            NONE = 1225125243,
            Clothes = -3896048,
            Katana = 478971082,
            Oodachi = -360813664,
            Kunai = -1088312357,
            Tekko = 416248643,
            Hammer = -648442112,
        }

        public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
        {
            public bool Equals(ID x, ID y) { return x == y; }
            public int GetHashCode(ID obj) { return (int)obj; }
        }

        /// <summary>
        /// Calls are made only where UNITY_EDITOR is defined. Each call replaces both arrays, so
        /// any earlier contents are dropped.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void SetDataFromTableDataPack(List<List<string>> rows)
        {
            var keyTable = new HashSet<uint>();
            m_keys = new ID[rows.Count];
            m_datas = new DataPack[rows.Count];

            int loopIndex = 0;
            uint csvid = Rensaren.Core.CRC32.ComputeWithCheck("NONE");
            try
            {
                foreach (var row in rows)
                {
                    // 最初の行はキー列となる
                    var key = row[0];
                    uint CRC32 = Rensaren.Core.CRC32.ComputeWithCheck(key);
                    m_keys[loopIndex] = (ID)CRC32;
                    // A repeated key, or two keys with equal hashes, passes false to
                    // ExceptionCheck.Argument, with both the hash and the key text in the message.
                    Rensaren.Core.ExceptionCheck.Argument(keyTable.Add(CRC32), "重複したIDが使用されています[{0}][{1}]", CRC32, key);
                    // Each row needs at least three cells. A two-cell row throws
                    // ArgumentOutOfRangeException on row[2], which the catch rethrows with its
                    // stack trace kept.
                    var dp = new DataPack(
                        Rensaren.Core.CRC32.ComputeIntWithCheck((string)row[1]),
                        row[2]);                    
                    m_datas[loopIndex] = dp;
                   
                    loopIndex++;
                }
            }
            catch (Exception)
            {
                // ここまで来たらCSV設定ミスです。そのままではゲームの実行に支障が出る箇所のため、修正依頼を出してください。
                throw;
            }
        }

        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            public int nameTextID;
            public string previewImageAddress;

            public DataPack(int _nameTextID, string _previewImageAddress)
            {
                nameTextID = _nameTextID;
                previewImageAddress = _previewImageAddress;
            }
        }
    }
}
