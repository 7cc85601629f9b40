using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list scroll area's data: one entry per row with its selectable, confirmable, multi-selected
/// and NEW flags, the selected (cursor) index and the active (chosen) index. Binding a row's view
/// raises OnSetData with the row's datum. With HasEmptyElement the first row is an empty one that
/// holds no datum.
/// </summary>
public class ArrayDataSource<T> : IUXListDataSource where T : class
{
    private List<T> m_data = new List<T>();
    private List<bool> m_selectableList = new List<bool>();
    private List<bool> m_confirmableList = new List<bool>();
    private List<bool> m_isNewList = new List<bool>();
    private List<bool> m_multiSelectedList = new List<bool>();

    private int m_nSelectedIndex = 0;
    private CommonEvents.IntChangedEvent m_onSelectedIndexChanged = new CommonEvents.IntChangedEvent();
    private SetDataEvent m_onSetData = new SetDataEvent();

    /// <summary>
    /// Raised with the row index, its datum (null for the empty row), the row's view object and
    /// whether the row is the selected one.
    /// </summary>
    public class SetDataEvent
    {
        private event Action<int, T, GameObject, bool> m_listeners;

        public void AddListener(Action<int, T, GameObject, bool> _listener) { m_listeners += _listener; }
        public void RemoveListener(Action<int, T, GameObject, bool> _listener) { m_listeners -= _listener; }
        public void RemoveAllListeners() { m_listeners = null; }
        public void Invoke(int _nIdx, T _datum, GameObject _go, bool _bIsSelected)
        {
            m_listeners?.Invoke(_nIdx, _datum, _go, _bIsSelected);
        }
    }

    public CommonEvents.IntChangedEvent OnSelectedIndexChanged { get { return m_onSelectedIndexChanged; } }
    public SetDataEvent OnSetData { get { return m_onSetData; } }

    private int EmptyElementOffset { get { return HasEmptyElement ? 1 : 0; } }

    /// <summary>
    /// Replaces the rows; every row starts selectable and confirmable, not NEW and not
    /// multi-selected.
    /// </summary>
    public void SetData(List<T> _data)
    {
        m_data = (null != _data) ? new List<T>(_data) : new List<T>();
        ResetFlags();
    }

    private void ResetFlags()
    {
        m_selectableList = CreateFlagList(true);
        m_confirmableList = CreateFlagList(true);
        m_isNewList = CreateFlagList(false);
        m_multiSelectedList = CreateFlagList(false);
    }

    private List<bool> CreateFlagList(bool _bValue)
    {
        var list = new List<bool>(Count);
        for (int i = 0; i < Count; ++i)
        {
            list.Add(_bValue);
        }
        return list;
    }

    public T GetDatum(int _nIdx)
    {
        int nDataIdx = _nIdx - EmptyElementOffset;
        if (nDataIdx < 0 || nDataIdx >= m_data.Count)
        {
            return null;
        }
        return m_data[nDataIdx];
    }

    //
    // IUXListDataSource
    //
    public int SelectedIndex
    {
        get { return m_nSelectedIndex; }
        set
        {
            if (value == m_nSelectedIndex)
            {
                return;
            }

            m_nSelectedIndex = value;
            m_onSelectedIndexChanged.Invoke(m_nSelectedIndex);
        }
    }

    public int ActiveIndex { get; set; }

    public int BackupActiveIndex { get; set; }

    /// <summary>
    /// Adds or removes the empty first row; the flags are rebuilt for the new row count.
    /// </summary>
    public bool HasEmptyElement
    {
        get { return m_bHasEmptyElement; }
        set
        {
            if (value == m_bHasEmptyElement)
            {
                return;
            }
            m_bHasEmptyElement = value;
            ResetFlags();
        }
    }
    private bool m_bHasEmptyElement = false;

    public bool IsMute { get; set; }

    public UXListScrollArea ListScrollArea { get; set; }

    public virtual void SetData(int _nIdx, GameObject _gameObject)
    {
        m_onSetData.Invoke(_nIdx, GetDatum(_nIdx), _gameObject, _nIdx == m_nSelectedIndex);
    }

    /// <summary>
    /// The rows hold no derived values, so there is nothing to recalculate.
    /// </summary>
    public void CalcAllDataCaches()
    {
    }

    public void ClampLength(int _nMaxLength)
    {
        int nMaxDataLength = Mathf.Max(0, _nMaxLength - EmptyElementOffset);
        if (m_data.Count > nMaxDataLength)
        {
            m_data.RemoveRange(nMaxDataLength, m_data.Count - nMaxDataLength);
        }

        ClampFlagList(m_selectableList);
        ClampFlagList(m_confirmableList);
        ClampFlagList(m_isNewList);
        ClampFlagList(m_multiSelectedList);
    }

    private void ClampFlagList(List<bool> _list)
    {
        if (_list.Count > Count)
        {
            _list.RemoveRange(Count, _list.Count - Count);
        }
    }

    public virtual int Count { get { return m_data.Count + EmptyElementOffset; } }

    public UXMutableValue.eSelectionType SelectionType { get; set; } = UXMutableValue.eSelectionType.Single;

    public List<bool> DataMultiSelectedList
    {
        get { return m_multiSelectedList; }
        set { m_multiSelectedList = value ?? CreateFlagList(false); }
    }

    private static bool GetFlag(List<bool> _list, int _nIdx, bool _bDefault)
    {
        if (_nIdx < 0 || _nIdx >= _list.Count)
        {
            return _bDefault;
        }
        return _list[_nIdx];
    }

    private static void SetFlag(List<bool> _list, int _nIdx, bool _bValue)
    {
        if (_nIdx < 0 || _nIdx >= _list.Count)
        {
            return;
        }
        _list[_nIdx] = _bValue;
    }

    public bool GetDataMultiSelectedActive(int _nIdx) { return GetFlag(m_multiSelectedList, _nIdx, false); }

    public void SetDataMultiSelectedActive(int _nIdx, bool _bSelected) { SetFlag(m_multiSelectedList, _nIdx, _bSelected); }

    public bool GetDataSelectable(int _nIdx) { return GetFlag(m_selectableList, _nIdx, false); }

    public void SetDataSelectable(int _nIdx, bool _bSelectable) { SetFlag(m_selectableList, _nIdx, _bSelectable); }

    /// <summary>
    /// A row is confirmable when its flag is set and CalcDataConfirmableDelegate, if any, allows it.
    /// </summary>
    public bool GetDataConfirmable(int _nIdx)
    {
        if (!GetFlag(m_confirmableList, _nIdx, false))
        {
            return false;
        }
        return (null == CalcDataConfirmableDelegate) || CalcDataConfirmableDelegate(_nIdx);
    }

    public void SetDataConfirmable(int _nIdx, bool _bConfirmable) { SetFlag(m_confirmableList, _nIdx, _bConfirmable); }

    public Func<int, bool> CalcDataConfirmableDelegate { get; set; }

    public bool GetDataIsNew(int _nIdx)
    {
        if (null != ValueNewListController)
        {
            return ValueNewListController.GetIsNew(_nIdx);
        }
        return GetFlag(m_isNewList, _nIdx, false);
    }

    public void SetDataIsNew(int _nIdx, bool _bIsNew) { SetFlag(m_isNewList, _nIdx, _bIsNew); }

    /// <summary>
    /// Sets the row's flag and passes it on to the NEW list controller.
    /// </summary>
    public void SetDataIsNewListController(int _nIdx, bool _bIsNew)
    {
        SetDataIsNew(_nIdx, _bIsNew);
        if (null != ValueNewListController)
        {
            ValueNewListController.SetIsNew(_nIdx, _bIsNew);
        }
    }

    public IValueNewListController ValueNewListController { get; set; }

    /// <summary>
    /// Drops the rows, flags and listeners; the rows themselves are owned and disposed by the
    /// panel.
    /// </summary>
    public void Dispose()
    {
        m_onSelectedIndexChanged.RemoveAllListeners();
        m_onSetData.RemoveAllListeners();
        m_data.Clear();
        ResetFlags();
        CalcDataConfirmableDelegate = null;
        ValueNewListController = null;
        ListScrollArea = null;
    }
}

/// <summary>
/// A data source with a number of rows and no data, used while a scroll area has no real source.
/// </summary>
public class EmptyDataSource : ArrayDataSource<UXListDatum>
{
    private readonly int m_nCount;

    public EmptyDataSource(int _nCount)
    {
        m_nCount = Mathf.Max(0, _nCount);
    }

    public override int Count { get { return m_nCount; } }

    public override void SetData(int _nIdx, GameObject _gameObject)
    {
    }
}

/// <summary>
/// Row binding and cursor movement over a data source's selectable rows.
/// </summary>
public static class UXListDataSourceExtensions
{
    /// <summary>
    /// Binds a row with no view object: the source's listeners see the row and whether it is the
    /// selected one, and no item is refreshed.
    /// </summary>
    public static void SetData(this IUXListDataSource _dataSource, int _nIdx)
    {
        _dataSource.SetData(_nIdx, null);
    }

    /// <summary>
    /// The first selectable row, or 0 when none is.
    /// </summary>
    public static int GetFirstSelectableIndex(this IUXListDataSource _dataSource)
    {
        for (int i = 0; i < _dataSource.Count; ++i)
        {
            if (_dataSource.GetDataSelectable(i)) return i;
        }
        return 0;
    }

    /// <summary>
    /// The last selectable row, or the last row when none is.
    /// </summary>
    public static int GetLastSelectableIndex(this IUXListDataSource _dataSource)
    {
        for (int i = _dataSource.Count - 1; i >= 0; --i)
        {
            if (_dataSource.GetDataSelectable(i)) return i;
        }
        return _dataSource.Count - 1;
    }

    /// <summary>
    /// The nearest selectable row after (forward) or before the given one; with none, the index
    /// just past that end (-1 or Count), which hands focus to the neighbouring selectable.
    /// </summary>
    public static int GetNextSelectableIndex(this IUXListDataSource _dataSource, int _nIdx, bool _bForward)
    {
        int nStep = _bForward ? 1 : -1;
        for (int i = _nIdx + nStep; i >= 0 && i < _dataSource.Count; i += nStep)
        {
            if (_dataSource.GetDataSelectable(i)) return i;
        }
        return _bForward ? _dataSource.Count : -1;
    }
}
