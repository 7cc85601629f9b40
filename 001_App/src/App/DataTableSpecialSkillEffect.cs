/*
 * Defines a table keyed by ID whose rows hold six hashed int IDs and two float delays. In the
 * editor, SetDataFromTableDataPack hashes column 0 of each row into the key, hashes columns 1 to
 * 4, 6 and 8, and parses columns 5 and 7 as floats. It stores key and pack at the same index of
 * m_keys and m_datas from BaseClass. EnumCompare supplies ID equality and hashing.
 */
#define __MASTERDATA_EXIST

using System;
using System.Collections.Generic;
using Rensaren.Core;
using Rensaren.Tool.DataTable;

namespace App
{
    public class DataTableSpecialSkillEffect : BaseClass<DataTableSpecialSkillEffect, DataTableSpecialSkillEffect.DataPack, DataTableSpecialSkillEffect.ID, DataTableSpecialSkillEffect.EnumCompare>
    {
        public enum ID : int
        {
            NONE = 1225125243,
            FIRE_EFF = 1454704277,
            ELECTRIC_EFF = 508190439,
            ICE_EFF = -1987896106,
        }

        public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
        {
            public bool Equals(ID x, ID y) { return x == y; }
            public int GetHashCode(ID obj) { return (int)obj; }
        }
        
        /// <summary>
        /// Calls are compiled only under UNITY_EDITOR. Rows need at least nine cells, and row order
        /// becomes array order.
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
                    // A failed check here, or any parse error below, goes to the catch, which
                    // rethrows unchanged so the caller sees the original exception.
                    Rensaren.Core.ExceptionCheck.Argument(keyTable.Add(CRC32), "重複したIDが使用されています[{0}][{1}]", CRC32, key);
                    // Convert.ToSingle parses with the current culture, so "0.5" reads as one half
                    // only where the decimal separator is a period; empty text throws
                    // FormatException.
                    var dp = new DataPack(
                        Rensaren.Core.CRC32.ComputeIntWithCheck((string)row[1]),
                        Rensaren.Core.CRC32.ComputeIntWithCheck((string)row[2]),
                        Rensaren.Core.CRC32.ComputeIntWithCheck((string)row[3]),
                        Rensaren.Core.CRC32.ComputeIntWithCheck((string)row[4]),
                        System.Convert.ToSingle((string)row[5]),
                        Rensaren.Core.CRC32.ComputeIntWithCheck((string)row[6]),
                        System.Convert.ToSingle((string)row[7]),
                        Rensaren.Core.CRC32.ComputeIntWithCheck((string)row[8]));                    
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

        /// <summary>
        /// Sequential, 4-byte-packed layout keeps the fields in declared order when marshaled; the
        /// floats sit between hashed IDs exactly as their columns do.
        /// </summary>
        [Serializable]
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
        public struct DataPack
        {
            public int auraLv1Id;
            public int auraLv2Id;
            public int auraLv3Id;
            public int weaponId;
            public float weaponEffectDelay;
            public int startId;
            public float startEffectDelay;
            public int finishId;

            /// <summary>
            /// Arguments mirror field order and columns 1 to 8; the two floats are the fifth and
            /// seventh arguments.
            /// </summary>
            public DataPack(int _auraLv1Id, int _auraLv2Id, int _auraLv3Id, int _weaponId, float _weaponEffectDelay, int _startId, float _startEffectDelay, int _finishId)
            {
                auraLv1Id = _auraLv1Id;
                auraLv2Id = _auraLv2Id;
                auraLv3Id = _auraLv3Id;
                weaponId = _weaponId;
                weaponEffectDelay = _weaponEffectDelay;
                startId = _startId;
                startEffectDelay = _startEffectDelay;
                finishId = _finishId;
            }
        }
    }
}
