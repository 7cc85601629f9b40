/*
 * Base for list panels that hold a scroll area, a data source and a list of data items. OnSetData
 * is the per-item callback for the data source: it tracks selection changes and hands each item
 * its data and the confirm handlers through the item's UXListItem. ShowMutable applies a mutable
 * value's help-bar override before showing. ForceRefreshListContentNoSelectionChange turns
 * animation updates off around a subclass refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using DataTableHelpBarProfile = App.DataTableHelpBarProfile;

public abstract class UXListPanel : UXSlavePanel
{
    // ========================================
    //  기본
    // ========================================
    [SerializeField] private UXListScrollArea m_listScrollArea;

    // ========================================
    //  업데이트 차단
    // ========================================
    private bool m_bAllowAnimationUpdates = true;
    protected abstract void DoForceRefreshListContent();
    /// <summary>
    /// AllowAnimationUpdates reads false only while DoForceRefreshListContent runs and is set back
    /// to true after it returns.
    /// </summary>
    protected void ForceRefreshListContentNoSelectionChange()
    {
        m_bAllowAnimationUpdates = false;
        DoForceRefreshListContent();
        m_bAllowAnimationUpdates = true;
    }

    // ========================================
    //  리스트 관리
    // ========================================
    protected UXListScrollArea ListScrollArea { get { return m_listScrollArea; } }
    public bool AllowAnimationUpdates { get { return m_bAllowAnimationUpdates; } }

    private ArrayDataSource<UXListDatum> m_dataSource = new ArrayDataSource<UXListDatum>();

    private List<UXListDatum> m_dataList;
    protected List<UXListDatum> DataList { get { return m_dataList; } set { m_dataList = value; } }
    /// <summary>
    /// Nulls the entries without disposing them, then drops the list, so the data objects stay with
    /// whatever else holds them.
    /// </summary>
    protected void ClearListData()
    {
        if (null != m_dataList)
        {
            for(int i = 0; i < m_dataList.Count; ++i)
            {
                m_dataList[i] = null; // 데이터클래스 비우기
            }
        }
        m_dataList = null;
    }

    // 리스트 인덱스 관련
    protected int m_nCurrentIndex = 0;
    protected int m_nSelectedIndex = 0;  // 상속 클래스에서 변수명으로 간섭 가능하기 때문에 protected 로 띄움.
    protected int SelectedIndex { get { return m_nSelectedIndex; } }
    /// <summary>
    /// Called from OnSetData only when an item arrives selected at an index other than the stored
    /// one.
    /// </summary>
    protected System.Action<int> m_onSelectionChanged;
    protected ArrayDataSource<UXListDatum> DataSource { get { return m_dataSource; } }

    // 리스트 이벤트 핸들러
    protected void OnSetData(int _nIdx, UXListDatum _datum, GameObject _go, bool _bIsSelected)
    {
        // e.g. with 2 stored, item 5 arriving selected stores 5 and passes 5 to
        // m_onSelectionChanged; item 2 arriving selected again triggers nothing.
        if (_bIsSelected && m_nSelectedIndex != _nIdx)
        {
            // 선택이 바뀌었으므로, 별도 핸들러 호출
            m_nSelectedIndex = _nIdx;
            if (null != m_onSelectionChanged)
            {
                m_onSelectionChanged(_nIdx);
            }
        }

        if (null != _go)
        {
            // Every bound game object must carry a UXListItem; a null object only skips this
            // binding.
            _go.GetComponent<UXListItem>().SetData(_nIdx, _datum, _bIsSelected, OnItemConfirmed, OnItemConfirmedImmediate);
        }
    }

    // ========================================
    //  UX
    // ========================================
    public override void ShowMutable(IUXMutableValue _mutableValue, System.Action<int> _onClose = null, bool _bSkipHideShowAnims = false)
    {
        // A non-null value applies its help-bar override before the base show.
        if (null == _mutableValue)
        {
            base.ShowMutable(_mutableValue, _onClose, _bSkipHideShowAnims);
            return;
        }
        OverrideNaviPanelFromMutableValue(_mutableValue);
        base.ShowMutable(_mutableValue, _onClose, _bSkipHideShowAnims);
    }

    /// <summary>
    /// _mutableValue must be non-null; the dynamic help-bar profile is set and the help bar shown
    /// at once only when the value names a profile other than NONE.
    /// </summary>
    public void OverrideNaviPanelFromMutableValue(IUXMutableValue _mutableValue)
    {
        if (DataTableHelpBarProfile.ID.NONE != _mutableValue.OverrideHelpBarProfile)
        {
            DynamicHelpBarProfileID = _mutableValue.OverrideHelpBarProfile;
            App.Core.PersistentUIControllerGF.ObjectInstance.ShowHelpBar(HelpBarProfileID);
        }
    }

    // ========================================
    //  상속
    // ========================================
    protected virtual void OnItemConfirmedImmediate(int _nIdx)
    {
    }
    protected virtual void OnItemConfirmed(int _nIdx) // 선택된 아이템에 대해 [실행버튼] 한번
    {
    }

    // ========================================
    //  생애
    // ========================================
    protected override void OnCreate()
    {
        base.OnCreate();
        // The scroll area gets this panel as its master at creation.
        m_listScrollArea.Master = this;
    }
    protected override void DoDispose()
    {
        base.DoDispose();

        // The data source is disposed first, then each datum in the list, and the scroll area
        // last.
        if (null != m_dataSource)
        {
            m_dataSource.Dispose();
            m_dataSource = null;
        }
        m_onSelectionChanged = null;
        if (null != m_dataList)
        {
            for (int i = 0; i < m_dataList.Count; ++i)
            {
                if (null != m_dataList[i])
                {
                    m_dataList[i].Dispose();
                    m_dataList[i] = null; // 데이터클래스 비우기
                }
            }
            m_dataList.Clear();
            m_dataList = null;
        }
        if (null != m_listScrollArea)
        {
            // 마지막에 날려주는 이유는, 핸들러에게 해제하기 직전 시점에 실시하는 작업을 보장하기 위해서임.
            m_listScrollArea.Dispose();
            m_listScrollArea = null;
        }
    }
}
