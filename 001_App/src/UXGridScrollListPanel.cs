/*
 * Generic base for grid-scrolling list panels that keep typed rows of T and feed them to the
 * scroll area. Rows live in m_rowData. ApplyRowDataToUXList copies them into the base DataList,
 * picks a selectable starting index, pushes data and per-row selectability into DataSource, hooks
 * the selection and set-data events and rebuilds the grid. RefreshRowData, ReplaceRowData and
 * SortRowData all go through that rebuild, and each show start rebuilds at SelectIndexOnShowStart
 * and then resets it to 0. Helpers move the selection by deltas, jump to the first or last row,
 * and scroll with or without the selection sound.
 */
using DataTableHelpBarProfile = App.DataTableHelpBarProfile;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System;

/// <summary>
/// 그리드 스크롤 리스트를 위한 추상형 클래스
/// </summary>
public abstract class UXGridScrollListPanel<T> : UXListPanel
    where T : UXListDatum
{
    // ========================================
    //  행 데이터 관리
    // ========================================
    protected int RowDataCount
    {
        // A null row list counts as 0 instead of throwing, so callers such as SetFinalScrollIndex
        // work before OnCreate or after DoDispose.
        get
        {
            if (null == m_rowData)
            {
                return 0;
            }
            return m_rowData.Count;
        }
    }
    /// <summary>
    /// Returns null with an error log for empty data or an index outside 0..Count-1; e.g. index 5
    /// with 3 rows logs "out of range: 0~2".
    /// </summary>
    protected T GetRowDatum(int _nIdx)
    {
        if (IsRowDataEmpty)
        {
            Debug.LogError("m_rowData is empty!");
            return null;
        }
        if (_nIdx < 0 || m_rowData.Count <= _nIdx)
        {
            Debug.LogError(string.Format("_nIdx: {0} out of range: 0~{1}!", _nIdx, m_rowData.Count - 1));
            return null;
        }
        return m_rowData[_nIdx];
    }
    /// <summary>
    /// Appends to the live row list without touching DataSource, so a RefreshRowData call is needed
    /// before the grid shows the row.
    /// </summary>
    protected void AddRowDatum(T _rowDatum)
    {
        if (null == m_rowData)
        {
            Debug.LogError("m_rowData is null!");
            return;
        }
        m_rowData.Add(_rowDatum);
    }

    private List<T> m_rowData;
    private bool IsRowDataEmpty
    {
        get
        {
            if (null == m_rowData)
            {
                return true;
            }
            if (0 == m_rowData.Count)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Returns null on empty data without the error GetRowDatum would log.
    /// </summary>
    protected T TryToGetTopRowDatum()
    {
        if (IsRowDataEmpty)
        {
            return null;
        }
        return GetRowDatum(0);
    }
    /// <summary>
    /// Builds a new base-typed list that holds the same row objects in the same order.
    /// </summary>
    private List<UXListDatum> RowDataToUXListData()
    {
        int nCount = m_rowData.Count;
        var uxListData = new List<UXListDatum>(nCount);
        for (int i = 0; i < nCount; ++i)
        {
            uxListData.Add(GetRowDatum(i));
        }
        return uxListData;
    }
    /// <summary>
    /// If the requested row is not selectable, the first selectable row is used instead; e.g. rows
    /// [no, no, yes] with index 0 select 2. If no row is selectable, the error is logged and the
    /// requested index is kept.
    /// </summary>
    private void ApplyRowDataToUXList(int _nInitialSelectedIdx = 0)
    {
        DataList = RowDataToUXListData();
        if ((null == DataList) || (0 == DataList.Count))
        {
            Debug.LogError("No valid data in DataList!");
            return;
        }
        if (!DataList[_nInitialSelectedIdx].IsSelectable)
        {
            bool bSomethingSelectable = false;
            for (int i = 0; i < DataList.Count; ++i)
            {
                if (DataList[i].IsSelectable)
                {
                    _nInitialSelectedIdx = i;
                    bSomethingSelectable = true;
                    break;
                }
            }

            // 리스트 요소 모두 선택불가
            if (!bSomethingSelectable)
            {
                Debug.LogError("No possible selectable _nInitialSelectedIdx!");
            }
        }
        // The base's current and selected indices both start at the chosen row; DataSource gets
        // the same row as its selected and active index below.
        m_nSelectedIndex = m_nCurrentIndex = _nInitialSelectedIdx;

        DataSource.SetData(DataList);
        for (int i = 0; i < DataList.Count; ++i)
        {
            DataSource.SetDataSelectable(i, DataList[i].IsSelectable);
        }
        DataSource.HasEmptyElement = false;
        DataSource.SelectedIndex = m_nSelectedIndex;
        DataSource.ActiveIndex = m_nSelectedIndex;
        // Removed before adding, so each listener is held once however often this applies.
        DataSource.OnSelectedIndexChanged.RemoveListener(OnSelectedIndexChanged);
        DataSource.OnSelectedIndexChanged.AddListener(OnSelectedIndexChanged);
        DataSource.OnSetData.RemoveListener(OnSetData);
        DataSource.OnSetData.AddListener(OnSetData);

        // The grid is pointed at the data source, its visible cells and transition states are
        // cleared, and it is then invalidated so it redraws from the new data.
        GridScrollArea.SetDataSource(DataSource);
        GridScrollArea.ClearVisibleCells();
        GridScrollArea.RequestResetListItemTransitionStates();
        GridScrollArea.Invalidate(true);
    }

    /// <summary>
    /// Always stores the index, but only an active panel forwards it to OnItemSelected and to the
    /// datum's OnSelected.
    /// </summary>
    private void OnSelectedIndexChanged(int _nIdx)
    {
        m_nSelectedIndex = _nIdx;
        if (IsActive)
        {
            OnItemSelected(_nIdx);
            DataList[_nIdx].OnSelected();
        }
    }
    /// <summary>
    /// Re-sends the stored index through the same handler, so the selection side effects run again
    /// without the index changing.
    /// </summary>
    protected void ForceRefreshForSelectedIndex()
    {
        OnSelectedIndexChanged(m_nSelectedIndex);
    }
    protected virtual void OnItemSelected(int _nIdx)
    {
    }

    /// <summary>
    /// Drops the old DataList first; ClearListData only nulls its entries, and the row objects stay
    /// in m_rowData.
    /// </summary>
    protected void RefreshRowData(int _nInitialSelectedIdx = 0)
    {
        ClearListData();
        ApplyRowDataToUXList(_nInitialSelectedIdx);
    }
    protected void SortRowData(Comparison<T> _comparison)
    {
        if (null == _comparison)
        {
            Debug.LogError("_comparison is required!");
            return;
        }

        int nInitialSelectedIdx = SelectedIndex; // RowData 교체 이전에 먼저 검출해야 함.

        // FixedIndex 값으로 일단 정렬한 다음, 조건에 맞게 정렬
        // One sort does both: rows the condition ranks equal keep their FixedIndex order.
        m_rowData.Sort((T rowA, T rowB) =>
            {
                int nResult = _comparison(rowA, rowB);
                return (0 != nResult) ? nResult : rowA.FixedIndex.CompareTo(rowB.FixedIndex);
            });

        // After sorting, each row's DynamicIndex is its new position, which
        // FindRowDataDynamicIndexForPredicate returns; e.g. the row sorted to the front gets 0.
        for (int i = 0; i < m_rowData.Count; ++i)
        {
            m_rowData[i].SetDynamicIndexForSort(i);
        }

        // The earlier selected index is applied as a position, so the selection stays on the same
        // slot rather than following its row.
        ApplyRowDataToUXList(nInitialSelectedIdx);
    }
    protected void ReplaceRowData(List<T> _newRowData, int _nInitialSelectedIdx = 0)
    {
        if (null == _newRowData)
        {
            Debug.LogError("_newRowData is required!");
            return;
        }
        // The list itself is stored, not a copy, so later changes the caller makes to it change
        // the panel's rows.
        m_rowData = _newRowData;
        RefreshRowData(_nInitialSelectedIdx);
    }

    /// <summary>
    /// Returns the DynamicIndex of the first non-null match in list order, or 0 when nothing
    /// matches or the predicate is null, so a miss falls back to the head row.
    /// </summary>
    protected int FindRowDataDynamicIndexForPredicate(Func<T, bool> _predicate)
    {
        if (null == _predicate)
        {
            Debug.LogError("_predicate is required!");
            return 0;
        }
        foreach (T rowDatum in m_rowData)
        {
            if (null == rowDatum)
            {
                continue;
            }
            if (_predicate(rowDatum))
            {
                return rowDatum.DynamicIndex;
            }
        }
        return 0;
    }
    protected void SetSelectIndexOnShowStartForPredicate(Func<T, bool> _predicate)
    {
        if (null == _predicate)
        {
            Debug.LogError("_predicate is required!");
            return;
        }
        // Held for the next DoOnShowStart, which uses it once and resets it to 0.
        SelectIndexOnShowStart = FindRowDataDynamicIndexForPredicate(_predicate);
    }

    // ========================================
    //  스크롤 관리
    // ========================================
    public UXGridScrollArea GridScrollArea { get { return ListScrollArea as UXGridScrollArea; } }
    protected void RequestForceResetScrollPosition()
    {
        GridScrollArea.RequestForceResetScrollPosition();
    }
    protected void SetInitialScrollIndex()
    {
        SetScrollIndex(0 /* head index */);
    }
    protected void SetFinalScrollIndex(bool _bPlaySelectionSE)
    {
        int nRowDataCount = RowDataCount;
        if (nRowDataCount < 2) // 밀어 올려도 의미가 없는 경우엔 그냥 pass
        {
            return;
        }
        // The last row is Count-1; e.g. with 5 rows the scroll goes to index 4.
        int nFinalScrollIndex = nRowDataCount - 1;
        if (_bPlaySelectionSE)
        {
            SetScrollIndex(nFinalScrollIndex);
        }
        else
        {
            SetScrollIndexWithoutSelectionSE(nFinalScrollIndex);
        }
    }
    protected void SetScrollIndex(int _nIdx)
    {
        GridScrollArea.SetScrollIndex(_nIdx);
    }
    protected void SetScrollIndexWithoutSelectionSE(int _nIdx)
    {
        // The grid is muted only for this one call and its earlier mute state is restored, so a
        // grid that was already muted stays muted.
        bool bBackupIsMute = GridScrollArea.IsMute;
        GridScrollArea.IsMute = true;
        SetScrollIndex(_nIdx);
        GridScrollArea.IsMute = bBackupIsMute;
    }
    protected void ReselectCurrentItem()
    {
        SetScrollIndexWithoutSelectionSE(m_nSelectedIndex);
    }

    protected void Advance(int _nDeltaIdx)
    {
        DeltaShiftIndex(_nDeltaIdx);
    }
    protected void Regress(int _nDeltaIdx)
    {
        DeltaShiftIndex(-_nDeltaIdx);
    }
    /// <summary>
    /// Moves the selection by a delta clamped to the row range; e.g. with 10 rows, selected 8 and
    /// delta +5 target 9, and selected 9 with +1 clamps back to 9 and returns without scrolling.
    /// </summary>
    private void DeltaShiftIndex(int _nDeltaIdx)
    {
        int nCurrentSelectedIndex = DataSource.SelectedIndex;
        int nCount = DataSource.Count;
        int nTargetIndex = Mathf.Clamp(nCurrentSelectedIndex + _nDeltaIdx, 0, nCount - 1);
        if (nCurrentSelectedIndex == nTargetIndex) // 변화 x => 너무 빈번히 발동되는 것을 막는 효과
        {
            return; // pass
        }
        SetScrollIndex(nTargetIndex);
    }

    // 리스트 아이템 새로고침
    protected override void DoForceRefreshListContent()
    {
        GridScrollArea.Revalidate();
    }

    // ========================================
    //  UX
    // ========================================
    #region UX
    protected int SelectIndexOnShowStart { get; set; }
    /// <summary>
    /// Every show rebuilds the grid from the current rows.
    /// </summary>
    protected override void DoOnShowStart()
    {
        base.DoOnShowStart();
        RefreshRowData(SelectIndexOnShowStart);
        SelectIndexOnShowStart = 0;
    }

    /// <summary>
    /// Sealed, so every subclass starts its initial selection at the head scroll index.
    /// </summary>
    protected sealed override void DoOnSetInitialSelectionExclusive()
    {
        SetInitialScrollIndex();
    }

    protected override void RefreshAllowInput(bool _value)
    {
        base.RefreshAllowInput(_value);
        // GridScrollArea is an as-cast, so it is null when the scroll area is missing or not a
        // grid; the input flag is then left alone.
        if (null != GridScrollArea)
        {
            GridScrollArea.AllowInput = _value;
        }
    }

    /// <summary>
    /// Selects the first selectable item with sound muted, then sets the vertical normalized
    /// position to 1, which is the top in Unity's ScrollRect.
    /// </summary>
    protected void ResetScrollToTop()
    {
        if (null == GridScrollArea)
        {
            return;
        }

        if (null == GridScrollArea.GetListItems())
        {
            return;
        }

        GridScrollArea.Mute(true);
        GridScrollArea.SetSelectedItem(DataSource.GetFirstSelectableIndex(), UXListItem.eSelectionCause.Navigation, 0);
        GridScrollArea.Mute(false);

        GridScrollArea.ScrollRect.verticalNormalizedPosition = 1f;
    }
    #endregion

    // ========================================
    //  생애
    // ========================================
    #region Life Cycle
    protected override void OnCreate()
    {
        base.OnCreate();
        GridScrollArea.Create();
        // The row list exists only from here on; before this, the row helpers treat the rows as
        // empty or log.
        m_rowData = new List<T>();
    }
    protected override void DoDispose()
    {
        base.DoDispose();
        // Each non-null row is disposed and nulled, then the list is cleared and released after
        // the base disposal.
        if (null != m_rowData)
        {
            for (int i = 0; i < m_rowData.Count; ++i)
            {
                if (null != m_rowData[i])
                {
                    m_rowData[i].Dispose();

                    // 메모리 날리기전에 NULL 만들어 준다.
                    m_rowData[i] = null;
                }
            }
            m_rowData.Clear();
            m_rowData = null;
        }
    }
    #endregion
}
