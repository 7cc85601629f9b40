/*
 * Keeps one prebuilt row list per enum content type and shows one of them at a time in the shared
 * grid. BuildContentTypeRowData asks the subclass to fill a list for each enum value whose integer
 * lies in 0..ContentTypeCount-1. SetContentType swaps the active list into the grid with sound
 * muted and scrolls to the row last selected for that type. OnItemSelected records that row per
 * type, tab changes map the tab index straight to a content type, and closing resets every
 * remembered row to 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System;

/// <summary>
/// 동일 UX 패널 안에 여러 리스트가 들어가는 형태를 위한 추상 클래스
/// </summary>
public abstract class UXJKSMultiContentListPanel<TContentType, TListDatum> : UXJKSCommonListPanel<TListDatum>
    where TContentType : Enum
    where TListDatum : UXListDatum
{
    // 파생 클래스 작성 시의 공통 필요 메소드 : BuildContentTypeRowData
    private List<TListDatum>[] m_contentTypeRowDataArray;

    protected abstract int ContentTypeCount { get; }
    protected abstract TContentType DefaultContentType { get; }

    // 특정 콘텐츠타입에 대한 리스트 행 데이터 빌드해서 받을 곳 제공
    protected abstract void BuildRowDataForContentType(TContentType _eContentType, List<TListDatum> _contentTypeRowData);

    /// <summary>
    /// Starts at the enum value whose integer is 0, not at DefaultContentType.
    /// </summary>
    private TContentType m_eActiveContentType = s_eInitialContentType;
    public TContentType ActiveContentType { get { return m_eActiveContentType; } }
    /// <summary>
    /// Valid indices are 0..ContentTypeCount-1; e.g. with 3 types, index 3 logs and returns null.
    /// </summary>
    protected List<TListDatum> GetContentTypeRowData(int _nContentType)
    {
        if (0 > _nContentType || _nContentType >= ContentTypeCount)
        {
            Debug.LogError(string.Format("_nContentType: {0} out of range: {1}~{2}!", _nContentType, 0, ContentTypeCount));
            return null;
        }
        return m_contentTypeRowDataArray[_nContentType];
    }
    /// <summary>
    /// Replaces the whole array, so it must run before SetContentType or GetContentTypeData; slots
    /// with no matching enum value stay null.
    /// </summary>
    protected void BuildContentTypeRowData()
    {
        m_contentTypeRowDataArray = new List<TListDatum>[ContentTypeCount];
        foreach (TContentType e in EnumUtils.GetValues<TContentType>())
        {
            // The (int)(object) cast unboxes the enum as an int, so TContentType must have int as
            // its underlying type or the cast throws InvalidCastException.
            int nContentType = (int)(object)e;
            if (0 > nContentType || nContentType >= ContentTypeCount)
            {
                continue;
            }
            List<TListDatum> contentTypeRowData = m_contentTypeRowDataArray[nContentType] = new List<TListDatum>();
            BuildRowDataForContentType(e, contentTypeRowData);
        }
    }

    /// <summary>
    /// Returns the row OnItemSelected last recorded for the type, or 0 if it was never selected or
    /// the indices were reset.
    /// </summary>
    protected virtual int SelectSetContentTypeScrollIndex(TContentType _eContentType)
    {
        int nAccessor = GetContentTypeAccessor(_eContentType);
        if (-1 == nAccessor)
        {
            return 0;
        }
        return m_backupLastSelectedIndexForContentTypeArray[nAccessor];
    }
    /// <summary>
    /// Searches the given type's stored list, not the one on screen; the first non-null match wins,
    /// otherwise 0.
    /// </summary>
    protected int SearchListDynamicIndex(TContentType _eContentType, Func<TListDatum, bool> _isMatchFunc)
    {
        if (null == _isMatchFunc)
        {
            Debug.LogError("_isMatchFunc is required!");
            return 0;
        }
        foreach (TListDatum data in GetContentTypeData(_eContentType))
        {
            if (null != data && _isMatchFunc(data))
            {
                return data.DynamicIndex;
            }
        }
        return 0;
    }

    // ========================================
    //  콘텐츠타입 전환
    // ========================================
    private bool m_bIsReplacingContentType;
    public bool IsReplacingContentType { get { return m_bIsReplacingContentType; } }
    /// <summary>
    /// Returns early for the active type unless forced. The target row is read before the active
    /// type changes, and the hook runs before the rows are replaced. IsReplacingContentType reads
    /// true only across the replace and the scroll-position reset.
    /// </summary>
    protected void SetContentType(TContentType _eContentType, bool _bForceRefresh = false)
    {
        if (m_eActiveContentType.Equals(_eContentType) && !_bForceRefresh)
        {
            return;
        }

        bool bBackupMute = GridScrollArea.IsMute;
        GridScrollArea.IsMute = true;

        m_bIsReplacingContentType = true;
        m_nSetContentTypeScrollIndex = SelectSetContentTypeScrollIndex(_eContentType);
        m_eActiveContentType = _eContentType;
        DoOnSetContentTypeBeforeReplaceRowData(_eContentType);
        // ReplaceRowData stores this type's own list as m_rowData, so the base's sort and add
        // helpers then change that type's stored list directly.
        ReplaceRowData(m_contentTypeRowDataArray[(int)(object)_eContentType]);
        RequestForceResetScrollPosition();
        m_bIsReplacingContentType = false;

        // The replace rebuilt the grid at row 0, so the saved row is applied afterward; the grid
        // stays muted through this scroll, and its animations reset before the earlier mute state
        // returns.
        SetScrollIndex(m_nSetContentTypeScrollIndex);
        GridScrollArea.ResetListAnimations();
        GridScrollArea.IsMute = bBackupMute;
    }
    protected virtual void DoOnSetContentTypeBeforeReplaceRowData(TContentType _eContentType)
    {
    }

    // ========================================
    //  처리
    // ========================================
    protected override void OnItemSelected(int _nIdx)
    {
        base.OnItemSelected(_nIdx);
        if (null == m_backupLastSelectedIndexForContentTypeArray)
        {
            return;
        }
        int nAccessor = GetContentTypeAccessor(ActiveContentType);
        if (-1 == nAccessor)
        {
            return;
        }
        m_backupLastSelectedIndexForContentTypeArray[nAccessor] = _nIdx;
    }

    // ========================================
    //  해제
    // ========================================
    private static readonly TContentType s_eInitialContentType = (TContentType)(object)0;
    /// <summary>
    /// An out-of-range value logs and falls back to DefaultContentType's integer, so callers get a
    /// usable slot as long as the default is in range.
    /// </summary>
    protected int GetContentTypeAccessor(TContentType _eContentType)
    {
        int nContentType = (int)(object)_eContentType;
        if (0 > nContentType || nContentType >= ContentTypeCount)
        {
            Debug.LogError(string.Format("_eContentType out of range: {0}!", _eContentType));
            return (int)(object)DefaultContentType;
        }
        return nContentType;
    }
    protected List<TListDatum> GetContentTypeData(TContentType _eContentType)
    {
        int nAccessor = GetContentTypeAccessor(_eContentType);
        return m_contentTypeRowDataArray[nAccessor];
    }
    /// <summary>
    /// Disposes and nulls every row of every list, then drops the array, so BuildContentTypeRowData
    /// must run again before any content type can be shown.
    /// </summary>
    private void ClearContentTypeRowData()
    {
        if (null != m_contentTypeRowDataArray)
        {
            for (int i = 0; i < m_contentTypeRowDataArray.Length; ++i)
            {
                if (null != m_contentTypeRowDataArray[i])
                {
                    List<TListDatum> rowData = m_contentTypeRowDataArray[i];
                    for (int j = 0; j < rowData.Count; ++j)
                    {
                        if (null != rowData[j])
                        {
                            rowData[j].Dispose();

                            // 메모리 날리기전에 NULL 만들어 준다.
                            rowData[j] = null;
                        }
                    }
                    rowData.Clear();
                    m_contentTypeRowDataArray[i] = null;
                }
            }

            m_contentTypeRowDataArray = null;
        }
    }

    // keep track of last selected row, 0 means restore row 0 when switching to another list, [COUNT] is enum type count 
    private int m_nSetContentTypeScrollIndex;
    private int[] m_backupLastSelectedIndexForContentTypeArray;
    /// <summary>
    /// Sets every slot to 0, so each content type next opens at its head row.
    /// </summary>
    private void ResetBackupSelectedIndices()
    {
        for (int i = 0; i < m_backupLastSelectedIndexForContentTypeArray.Length; ++i)
        {
            m_backupLastSelectedIndexForContentTypeArray[i] = 0;
        }
    }

    // ========================================
    //  핸들러
    // ========================================
    protected static bool CheckTabIndexIsInRangeWithError(int _nTabIdx, int _nTabCount)
    {
        if (_nTabIdx < 0 || _nTabCount <= _nTabIdx)
        {
            Debug.LogError(string.Format("_nTabIdx out of range!: {0}", _nTabIdx));
            return false;
        }
        return true;
    }
    /// <summary>
    /// The tab index is cast straight to the content type, so tab order must match the enum's
    /// integer values; e.g. tab 1 shows the type whose value is 1.
    /// </summary>
    protected virtual void OnTabChanged(int _nTabIdx)
    {
        if (!CheckTabIndexIsInRangeWithError(_nTabIdx, ContentTypeCount))
        {
            return;
        }
        SetContentType((TContentType)(object)_nTabIdx);
    }

    // ========================================
    //  생애
    // ========================================
    #region Life Cycle
    protected override void OnCloseCompleted()
    {
        base.OnCloseCompleted();
        ResetBackupSelectedIndices();
    }
    protected override void OnCreate()
    {
        base.OnCreate();
        // One remembered row per content type; ContentTypeCount must already be answerable during
        // OnCreate.
        m_backupLastSelectedIndexForContentTypeArray = new int[ContentTypeCount];
        ResetBackupSelectedIndices();
        if (HasInternalTabField)
        {
            // Tab changes are wired only when the panel has an internal tab field.
            InternalTabField.TabChangedEvent.AddListener(OnTabChanged);
        }
    }
    protected override void DoDispose()
    {
        // Runs before base.DoDispose; the active type's list is the same object as the grid base's
        // m_rowData, so the list is already empty when the base loops over it.
        ClearContentTypeRowData();
        m_backupLastSelectedIndexForContentTypeArray = null;
        base.DoDispose();
    }
    #endregion
}
