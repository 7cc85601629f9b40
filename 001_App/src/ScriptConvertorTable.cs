/*
 * A serialized table of struct rows built from lists of cell strings.
 */
using System.Collections.Generic;
using UnityEngine;


public abstract class ScriptConvertorTable<TRow> : ScriptConvertorTableBase where TRow : struct, IScriptRow
{
    [SerializeField] protected TRow[] m_rowArray;
    protected abstract TRow CreateRow(List<string> _cellList);

    public int RowCount => m_rowArray.Length;
    /// <summary>
    /// Direct array indexing, so an index outside 0 to RowCount-1 throws.
    /// </summary>
    public TRow GetRow(int _nIdx) { return m_rowArray[_nIdx]; }
}
