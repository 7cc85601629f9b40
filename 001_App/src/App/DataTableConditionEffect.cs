/*
 * Loads the condition-effect table from rows of strings into two arrays of equal length, keys and
 * data matched by index. Each row gives an ID string and three effect ID strings, and all four are
 * hashed to numbers. The ID enum and EnumCompare give the base class its key type and comparer.
 */
using Rensaren.Core;
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace App
{
public class DataTableConditionEffect : Rensaren.Tool.DataTable.BaseClass<DataTableConditionEffect, DataTableConditionEffect.DataPack, DataTableConditionEffect.ID, DataTableConditionEffect.EnumCompare>
{
    /// <summary>
    /// Calls are dropped unless UNITY_EDITOR is defined where they are made. Each call replaces
    /// both arrays with new ones sized to the row count.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void SetDataFromTableDataPack(System.Collections.Generic.List<System.Collections.Generic.List<string>> rows)
    {
        System.Collections.Generic.HashSet<uint> regIDs = new System.Collections.Generic.HashSet<uint>();

        m_keys = new ID[rows.Count];
        m_datas = new DataPack[rows.Count];

        int i = 0;
        uint keyNONE = CRC32.ComputeWithCheck("NONE");
        // A duplicate ID or a malformed row throws, and the exception is logged and passed on to
        // the caller.
        try {
            foreach (System.Collections.Generic.List<string> row in rows) {
                string strId = row[0];
                uint id = CRC32.ComputeWithCheck(strId);
                // The key is stored before the duplicate check, so a repeated ID already sits in
                // its slot when the exception is raised.
                m_keys[i] = (ID)id;
                ExceptionCheck.Argument(regIDs.Add(id), "重複したIDが使用されています[{0}][{1}]", id, strId);

                // Columns 1 to 3 are hashed to ints in the order main, start, finish.
                DataPack dataPack = new DataPack(
                    CRC32.ComputeIntWithCheck(row[1]),
                    CRC32.ComputeIntWithCheck(row[2]),
                    CRC32.ComputeIntWithCheck(row[3])
                );
                m_datas[i] = dataPack;
                i++;
            }
        }
        catch (Exception e) {
            Debug.LogException(e);
            throw;
        }
    }

    /// <summary>
    /// Sequential layout keeps the three ints in declaration order, 12 bytes per entry.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct DataPack
    {
        public int mainEffectId;    // 付与中エフェクトのID
        public int startEffectId;   // 開始時エフェクトのID
        public int finishEffectId;      // 終了時エフェクトのID
        public DataPack(
            int _mainEffectId,
            int _startEffectId,
            int _finishEffectId
        ) {
                mainEffectId = _mainEffectId;
                startEffectId = _startEffectId;
                finishEffectId = _finishEffectId;
            }
    }

    public class EnumCompare : System.Collections.Generic.IEqualityComparer<ID>
    {
        public bool  Equals(ID x, ID y) { return x == y; }
        public int GetHashCode(ID obj) { return (int)obj; }
    }

    public enum ID
    {
        NONE = 1225125243,
        STUN_EFF = 238208381,
        FIRE_EFF = 1454704277,
        ELECTRIC_EFF = 508190439,
        ICE_EFF = -1987896106,
    }
}
}
