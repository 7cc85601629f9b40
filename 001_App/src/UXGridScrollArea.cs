/*
 * Turns a data source into a virtualized grid of recycled cells inside a Unity ScrollRect, laid
 * out in rows along the scroll axis with m_columnCount cells across each row. Create, run from
 * Awake, caches the template size and rect references and pins the content to a top-left anchor;
 * Invalidate then sizes the content through Resize and binds cells in Reposition. Reposition runs
 * again on every scroll and slider change, and every frame while this object is selected and has
 * data. It fills m_visibleCellArray, indexed by data index, only for rows near the viewport,
 * taking spare cells from m_invisibleCellStack or copying m_viewTemplate, and LateUpdate hides the
 * cells it released. Axis input moves the selection through OnSelect and SetSelectedItem, which
 * scroll either the ScrollRect or an optional UXScrollPosition slider so the selected row stays in
 * view; leaving the grid's edge hands focus to a neighbouring Selectable on a later Update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using App.Core;
using static CommonEvents;

public class UXGridScrollArea : UXListScrollArea
{
    #region Private & Internal classes

    /// <summary>
    /// The integer values 0, 1 and 2 are multiplied in SetScrollPosition, so Top adds no offset,
    /// Center moves the content by half the spare height and Bottom by all of it; reordering the
    /// members changes the layout.
    /// </summary>
    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
    }

    /// <summary>
    /// Outcome of CalcSelectionBounds; only BelowLowerBound and AboveUpperBound make
    /// SetSelectedItem and FitSelectionToScroll move anything, the other values mean there is
    /// nothing to scroll or the selection already fits.
    /// </summary>
    private enum SelectionBoundsResult
    {
        NoScrollPosition = -1,
        NoBounds,
        WithinBounds,
        BelowLowerBound,
        AboveUpperBound,
    }
    #endregion

    /// <summary>
    /// Neighbouring Selectable found when navigation runs past the first or last data index; Update
    /// selects it on a later frame, and OnSelect clears it when it is next called.
    /// </summary>
    private Selectable                          m_nextSelectable            = null;
    [SerializeField]
    private Layout                              m_layout                    = Layout.Vertical;
    [SerializeField]
    private VerticalAlignment                   m_verticalAlignment         = VerticalAlignment.Center;
    [SerializeField]
    private HorizontalAlignment                 m_horizontalAlignment       = HorizontalAlignment.Center;
    [SerializeField]
    private UXScrollPosition                    m_scrollPosition            = null;
    private ScrollRect                          m_scrollRect                = null;
    private bool                                m_bIsScrollable             = false;

    [SerializeField]
    private Vector2                             m_cellSize                  = new Vector2(100f, 100f);
    [SerializeField]
    private Vector2                             m_cellAlignment             = new Vector2(0.5f, 0.5f);
    [SerializeField]
    private float                               m_cellSpacing               = 0f;

    [SerializeField]
    private int                                 m_columnCount               = 1;
    private const int                           c_nMinColumnCount           = 1;

    [SerializeField]
    private RectTransform                       m_viewTemplate              = null;
    [SerializeField]
    private RectTransform                       m_emptyView                 = null;

    /// <summary>
    /// Every UXListItem created by InstantiateCell, bound or not, kept so transition states can be
    /// reset and each item disposed in DoDispose; cells without a UXListItem are not tracked here.
    /// </summary>
    private List<UXListItem>                    m_listItemPool              = new List<UXListItem>(128);

    /// <summary>
    /// Indexed by data index, not by screen slot: entry i holds the cell currently bound to item i,
    /// or null. Invalidate grows it to at least DataSource.Count before calling Reposition, and
    /// nothing here shrinks it.
    /// </summary>
    private RectTransform[]                     m_visibleCellArray          = new RectTransform[0];
    /// <summary>
    /// Cells released from m_visibleCellArray wait here for reuse; they stay active until
    /// LateUpdate hides them, so a cell released and popped again in the same frame never flickers.
    /// </summary>
    private Stack<RectTransform>                m_invisibleCellStack        = new Stack<RectTransform>(128);

    /// <summary>
    /// Offset, in world units, from the scroll rect's top-left corner to its viewport's top-left
    /// corner, measured once in Create and added to the content position wherever visibility or the
    /// bound range is computed.
    /// </summary>
    [SerializeField]
    [InspectorReadOnly]
    public Vector2                              m_v2ScrollOffset            = Vector2.zero;

    /// <summary>
    /// Template size after Create applies any LayoutElement preferred size; GetCellPosition uses
    /// the gap between m_cellSize and this size for m_cellAlignment.
    /// </summary>
    private Vector2                             m_v2TemplateSize            = Vector2.zero;
    /// <summary>
    /// Template size scaled by the pivot's distance from centre, turning the cell centre computed
    /// in GetCellPosition into a pivot position; e.g. an 80x40 template with pivot (0,1) gives
    /// (-40, 20).
    /// </summary>
    private Vector2                             m_v2OffsetFromCenter        = Vector2.zero;

    /// <summary>
    /// Create sets this to false. When true, SetSelectedItem skips the bounds check and scrolls the
    /// ScrollRect, and Reposition writes the selected row to the slider.
    /// </summary>
    private bool                                m_bNavigationOnlyControls   = false;
    /// <summary>
    /// Number of rows Reposition binds from the first visible row onward, computed in Invalidate
    /// from the viewport size and capped at the data's row count.
    /// </summary>
    private int                                 m_nRowCount                 = 0;

    private RectTransform                       m_scrollRectTransform       = null;
    private RectTransform                       m_contentRectTransform      = null;

    /// <summary>
    /// Carries the viewport-to-content ratio from Resize; Create routes it to the UXScrollPosition
    /// when one is assigned.
    /// </summary>
    private CommonEvents.FloatChangedEvent                   m_onViewableAreaRatioChangedEvent       = new CommonEvents.FloatChangedEvent();

    private bool                                m_bAllowInput               = true;
    /// <summary>
    /// Makes Create run once, whether it is first reached from Awake or from an explicit call.
    /// </summary>
    private bool                                m_bIsCreated                = false;
    /// <summary>
    /// Does nothing while AllowInput is false. With a neighbour pending from an earlier edge move,
    /// the call resets the selection to the first selectable index and clears that neighbour
    /// instead of handling a move.
    /// </summary>
    public override void OnSelect(BaseEventData _eventData)
    {
        if (false == m_bAllowInput) { return; }

        if (null != m_nextSelectable)
        {
            int nFirstSelectableIndex = DataSource.GetFirstSelectableIndex();
            // The assignment stores the index on DataSource and passes the same value on, so
            // SetSelectedItem still clamps it and scrolls it into view with the Navigation cause.
            SetSelectedItem(DataSource.SelectedIndex = nFirstSelectableIndex);
            m_nextSelectable = null;
            return;
        }

        // Only AxisEventData carries a move direction; other event data is ignored.
        AxisEventData axisEventData = _eventData as AxisEventData;
        if (null == axisEventData) { return; }

        if (HasMultipleColumns)
        {
            OnAxisEventMultiColumn(axisEventData);
        }
        else
        {
            OnAxisEventSingleColumn(axisEventData);
        }
    }

    /// <summary>
    /// With one column, only moves on the axis matching m_layout change the selection; a move on
    /// the other axis does nothing here.
    /// </summary>
    private void OnAxisEventSingleColumn(AxisEventData _axisEventData)
    {
        // A move vector component above 0.5 counts as input; Left or Up asks
        // DataSource.GetNextSelectableIndex for the previous selectable index, any other direction
        // for the next.
        if (Layout.Horizontal == m_layout && Mathf.Abs(_axisEventData.moveVector.x) > 0.5f)
        {
            if (MoveDirection.Left == _axisEventData.moveDir)
            {
                SetSelectedItem(DataSource.GetNextSelectableIndex(DataSource.SelectedIndex, false), UXListItem.eSelectionCause.Navigation, -1);
            }
            else
            {
                SetSelectedItem(DataSource.GetNextSelectableIndex(DataSource.SelectedIndex, true), UXListItem.eSelectionCause.Navigation, -1);
            }
        }
        else if (Layout.Vertical == m_layout && Mathf.Abs(_axisEventData.moveVector.y) > 0.5f)
        {
            if (MoveDirection.Up == _axisEventData.moveDir)
            {
                SetSelectedItem(DataSource.GetNextSelectableIndex(DataSource.SelectedIndex, false), UXListItem.eSelectionCause.Navigation, -1);
            }
            else
            {
                SetSelectedItem(DataSource.GetNextSelectableIndex(DataSource.SelectedIndex, true), UXListItem.eSelectionCause.Navigation, -1);
            }
        }
    }

    /// <summary>
    /// A move along the layout axis changes row within the selected column; a move across it
    /// changes column within the selected row. The loop walks at most one full pass along that line
    /// and keeps the first selectable hit.
    /// </summary>
    private void OnAxisEventMultiColumn(AxisEventData _axisEventData)
    {
        int nPreviousSelectedIndex = DataSource.SelectedIndex;
        int nDataLastIndex = DataSource.Count - 1;

        int nSelectedRowIndex = IndexToRow(nPreviousSelectedIndex);

        int nSelectedColumnIndex = IndexToColumn(nPreviousSelectedIndex);

        // Ceiling of Count / m_columnCount, so a partial last row counts as a row.
        int nRowCountWithoutEmptyColumns = RowCount(DataSource.Count);

        bool bIsVertical = Layout.Vertical == m_layout;

        bool bHasNavigationInputOnRowChange;
        bool bWraps;

        // bHasNavigationInputOnRowChange is true when the move runs along the layout axis (Up/Down
        // for Vertical, Left/Right for Horizontal); bWraps marks Right and Down, which step toward
        // higher indices.
        switch (_axisEventData.moveDir)
        {
            case MoveDirection.Left:    bHasNavigationInputOnRowChange = !bIsVertical;  bWraps = false; break;
            case MoveDirection.Right:   bHasNavigationInputOnRowChange = !bIsVertical;  bWraps = true;  break;
            case MoveDirection.Up:      bHasNavigationInputOnRowChange = bIsVertical;   bWraps = false; break;
            case MoveDirection.Down:    bHasNavigationInputOnRowChange = bIsVertical;   bWraps = true;  break;
            default:                    Debug.LogError($"Unsupported {nameof(MoveDirection)}: {_axisEventData.moveDir}!");
                                        bHasNavigationInputOnRowChange = false;
                                        bWraps = false;
                                        break;
        }

        bool bHasMadeSelection = false;
        int nSelectedIndex = nPreviousSelectedIndex;

        int nRowCount;
        if (bHasNavigationInputOnRowChange)
        {
            nRowCount = nRowCountWithoutEmptyColumns;
        }
        else
        {
            // Number of positions on the line being walked: every row when changing row, otherwise
            // the cells of the selected row, which for the last row counts only filled cells; e.g.
            // 7 items in 3 columns with row 2 selected gives 6 - 6 + 1 = 1.
            nRowCount = nRowCountWithoutEmptyColumns - 1 == nSelectedRowIndex
                ? nDataLastIndex - FirstIndexInRow(nSelectedRowIndex) + 1
                : m_columnCount;
        }

        int nLastRowIndex = nRowCount - 1;

        int nItrRowOrColumnIndex = bHasNavigationInputOnRowChange ? nSelectedRowIndex : nSelectedColumnIndex;
        // Each pass steps nItrRowOrColumnIndex once through MathUtils.LoopingIncrement or
        // LoopingDecrement within 0..nLastRowIndex, and nRowCount passes bound the search to one
        // trip along the line.
        for (int nIter = 0; nIter < nRowCount; nIter++)
        {
            nItrRowOrColumnIndex = bWraps
                ? MathUtils.LoopingIncrement(nItrRowOrColumnIndex, 0, nLastRowIndex)
                : MathUtils.LoopingDecrement(nItrRowOrColumnIndex, 0, nLastRowIndex);

            // Turns the stepped row or column back into a data index, holding the other coordinate
            // fixed.
            int nItrIdx = bHasNavigationInputOnRowChange
                ? FindIndexInColumnSpace(nItrRowOrColumnIndex, nSelectedColumnIndex)
                : FindIndexInColumnSpace(nSelectedRowIndex, nItrRowOrColumnIndex);
            if (nItrIdx < 0)
            {
                Debug.LogError($"{nameof(nItrIdx)}: {nItrIdx} fell below zero!");
                break;
            }

            // A row step into the last row at a column it does not fill lands past the data; the
            // inner loop then walks that row from the final item back to its first and takes the
            // first selectable one. E.g. 7 items in 3 columns, index 4 moving Down gives 7, so
            // index 6 is chosen.
            if (nItrIdx > nDataLastIndex)
            {
                for (int nLastUsedRow = FirstIndexInRow(nItrRowOrColumnIndex), nLastUsedRowItrIdx = nDataLastIndex;
                        nLastUsedRowItrIdx >= nLastUsedRow;
                        nLastUsedRowItrIdx--)
                {
                    int nLastUsedRowItrInColumnSpace = FindIndexInColumnSpace(nItrRowOrColumnIndex,
                                                                            IndexToColumn(nLastUsedRowItrIdx));
                    if (DataSource.GetDataSelectable(nLastUsedRowItrInColumnSpace))
                    {
                        nSelectedIndex = nLastUsedRowItrInColumnSpace;
                        bHasMadeSelection = true;
                        break;
                    }
                }
                if (bHasMadeSelection) { break; }
            }

            // The first selectable candidate ends the search; unselectable ones are skipped and
            // the next step is tried.
            if (DataSource.GetDataSelectable(nItrIdx))
            {
                nSelectedIndex = nItrIdx;
                break;
            }
        }

        // When the pass finds nothing selectable, the selection stays and no call is made; the
        // direction passed is 1 for forward moves and -1 for backward ones.
        if (nSelectedIndex != nPreviousSelectedIndex)
        {
            SetSelectedItem(nSelectedIndex, UXListItem.eSelectionCause.Navigation, bWraps ? 1 : -1);
        }
    }

    /// <summary>
    /// For Navigation, an index outside 0..Count-1 stores the Selectable above or below the grid in
    /// m_nextSelectable, and an in-range index is clamped, then scrolled into view. PointerEnter
    /// clamps and rebinds without scrolling.
    /// </summary>
    public override void SetSelectedItem(int _nIdx,
                                         UXListItem.eSelectionCause _eSelectionCause = UXListItem.eSelectionCause.Navigation,
                                         int _nNavigationDirection = 0)
    {
        switch (_eSelectionCause)
        {
            case UXListItem.eSelectionCause.Navigation:

                // FindSelectableOnUp and FindSelectableOnDown come from Unity's Selectable
                // navigation; the grid keeps its selection and Update moves focus to the result on
                // a later frame.
                if (_nIdx < 0)
                {
                    m_nextSelectable = FindSelectableOnUp();
                    return;
                }

                if (_nIdx >= DataSource.Count)
                {
                    m_nextSelectable = FindSelectableOnDown();
                    return;
                }

                // Clamping keeps the index inside the first..last selectable range; e.g. if items
                // 0 and 1 are unselectable, index 0 becomes 2.
                DataSource.SelectedIndex = Mathf.Clamp(_nIdx, DataSource.GetFirstSelectableIndex(), DataSource.GetLastSelectableIndex());
                // With a slider, only an out-of-bounds result moves it; WithinBounds, NoBounds and
                // NoScrollPosition return at once without rebinding.
                if (false == m_bNavigationOnlyControls && HasScrollPosition)
                {
                    SelectionBoundsResult eSelectionCheckResult = CalcSelectionBounds(out float fViewableAreaStart,
                                                                                      out float fViewableAreaEnd,
                                                                                      out float fTForTargetLowerBound,
                                                                                      out float fTForTargetUpperBound);
                    if (SelectionBoundsResult.BelowLowerBound != eSelectionCheckResult &&
                        SelectionBoundsResult.AboveUpperBound != eSelectionCheckResult)
                    {
                        return;
                    }

                    // Picks whichever target slider value is nearer the current one, so the view
                    // moves the shortest distance that brings the padded selection into view.
                    float fCurrentSliderPosition = m_scrollPosition.BasisSliderValue;
                    float fDistanceToLowerBound = MathUtils.Diff(fCurrentSliderPosition, fTForTargetLowerBound);
                    float fDistanceToUpperBound = MathUtils.Diff(fCurrentSliderPosition, fTForTargetUpperBound);
                    float fScrollTarget = fDistanceToLowerBound < fDistanceToUpperBound
                        ? fTForTargetLowerBound
                        : fTForTargetUpperBound;

                    m_scrollPosition.BasisSliderValue = fScrollTarget;
                    Reposition(true);
                }
                else
                {
                    // The ScrollRect moves only when the selected slot is not fully inside the
                    // viewport, checked corner by corner; the rebind through SetData runs either
                    // way.
                    if (false == IsCellVisible(DataSource.SelectedIndex, true))
                    {
                        SetScroll(DataSource.SelectedIndex);
                    }
                    Reposition(true);
                }

                break;

            // Clamping still applies to pointer hover, but the view never scrolls.
            case UXListItem.eSelectionCause.PointerEnter:

                DataSource.SelectedIndex = Mathf.Clamp(_nIdx, DataSource.GetFirstSelectableIndex(), DataSource.GetLastSelectableIndex());
                Reposition(true);

                break;
        }
    }

    /// <summary>
    /// With several columns the selection moves on both axes, so input on both is needed; a single
    /// column only needs input along its own layout.
    /// </summary>
    public override bool NeedsNavigationInputForLayout(UXListScrollArea.Layout _eLayout)
    {
        if (HasMultipleColumns)
        {
            return true;
        }
        return m_layout == _eLayout;
    }


    #region ScrollPosition

    private bool HasScrollPosition => null != m_scrollPosition;

    #endregion // ScrollPosition

    #region ScrollRect
    public ScrollRect ScrollRect => m_scrollRect;

    /// <summary>
    /// True enables only the ScrollRect axis matching m_layout; false locks both. Reposition and
    /// Invalidate set it from whether any data exists.
    /// </summary>
    public bool IsScrollable
    {
        get => m_bIsScrollable;
        set
        {
            m_bIsScrollable = value;

            if (m_bIsScrollable == true)
            {
                ScrollRect.vertical = (m_layout == Layout.Vertical);
                ScrollRect.horizontal = (m_layout == Layout.Horizontal);
            }
            else
            {
                ScrollRect.vertical = false;
                ScrollRect.horizontal = false;
            }
        }
    }

    /// <summary>
    /// ScrollRect.onValueChanged listener added in Create; bound cells keep their data, and only
    /// newly bound cells receive SetData.
    /// </summary>
    private void OnScroll(Vector2 _v2)
    {
        Reposition(false);
    }

    /// <summary>
    /// Scroll offset zero with the alignment offsets still applied, the same state Create leaves
    /// the content in.
    /// </summary>
    public void RequestForceResetScrollPosition()
    {
        SetScrollPosition(Vector2.zero);
    }

    /// <summary>
    /// The scroll axis takes the given value and the cross axis gets the alignment offset:
    /// Horizontal layouts use m_verticalAlignment and Vertical layouts use m_horizontalAlignment.
    /// </summary>
    private void SetScrollPosition(Vector2 _v2Position)
    {
        //
        // Content will start at left for HorizontalGrids and center for vertical grids
        //
        Vector2 v2Position = Vector2.zero;

        switch (m_layout)
        {
            // Example, Center (1) with a 400-high scroll rect, 300-high content and 3 columns of
            // 100: y = 100 * 1 * 0.5 = 50, minus 3 * 100 * 1 * 0.5 = 150 gives -100, flipped to
            // 100.
            case Layout.Horizontal:

                // Move the content to the top of the list.
                v2Position.x = _v2Position.x;

                // The content will start at center-top and this calculation will adjust its position if verticalAlignment isn't Center (0)
                v2Position.y = (m_scrollRectTransform.rect.height - m_contentRectTransform.rect.height) * (int)m_verticalAlignment * 0.5f;

                // Adjust for the present number of rows
                v2Position.y -= (m_columnCount * m_cellSize.y * (int)m_verticalAlignment * 0.5f);

                // Flip from unity's positive Y.
                v2Position.y = -v2Position.y;

                break;

            // Example with a 400-wide scroll rect and 3 columns of 100: Left gives x = 0, Center
            // (400 - 300) / 2 = 50, Right 100.
            case Layout.Vertical:

                float fSpace = 0f;
                switch (m_horizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        v2Position.x = 0f;
                        break;
                    case HorizontalAlignment.Center:
                        fSpace = m_columnCount * m_cellSize.x;
                        v2Position.x = (m_scrollRectTransform.rect.width - fSpace) * 0.5f;
                        break;
                    case HorizontalAlignment.Right:
                        fSpace = (m_columnCount * m_cellSize.x);
                        v2Position.x = m_scrollRectTransform.rect.width - fSpace;
                        break;
                }
                v2Position.y = _v2Position.y;
                break;
        }

        m_contentRectTransform.anchoredPosition = v2Position;
    }

    /// <summary>
    /// Moves the ScrollRect so the row of _nIdx lines up with an edge of the viewport; Horizontal
    /// layouts only log a warning. In Unity's ScrollRect a verticalNormalizedPosition of 1 is the
    /// top, hence the inversion below.
    /// </summary>
    private void SetScroll(int _nIdx)
    {
        float scroll = (float)_nIdx / DataSource.Count;

        if (Layout.Horizontal == m_layout)
        {
            Debug.LogWarning($"Not implemented");
            return;
        }
        else
        {
            //
            // Snap to row
            //

            float fRowSize = RowSize;
            int nRow = IndexToRow(_nIdx);

            // The inverted index fraction only chooses the direction: below the current position
            // means the target lies further down.
            scroll = 1 - scroll;
            // Scrollable distance in pixels, the divisor for both normalized results below.
            float fHeight = m_contentRectTransform.rect.height - m_scrollRectTransform.rect.height;

            // Example: 9 items in 3 columns, RowSize 110, spacing 10, content 320 and viewport
            // 200, so fHeight is 120; index 7 is row 2 and 1 - 7/9 ≈ 0.22 is below a current 1, so
            // the down branch gives (0 * 110 - 10) / 120, clamped to 0, the bottom.
            if (scroll < m_scrollRect.verticalNormalizedPosition)
            {
                //
                // Moving in a down direction
                //
                scroll = ((RowCount(DataSource.Count) - 1 - nRow) * fRowSize - RowSpacing) / fHeight;
            }
            else
            {
                //
                // Moving in an up direction
                //

                float fPivotStart = nRow * fRowSize;

                // Puts the top of the selected row at the top of the viewport; e.g. row 1 with
                // RowSize 110 and fHeight 120 gives 1 - 110/120 ≈ 0.08.
                scroll = 1f - fPivotStart / fHeight;
            }
        }

        if (0f > scroll || 1f < scroll)
        {
            scroll = Mathf.Clamp01(scroll);
        }

        // A fixed grid stays at the top whatever was computed.
        if (FixedScrollPosition)
        {
            scroll = 1f;
        }

        m_scrollRect.verticalNormalizedPosition = scroll;
    }

    /// <summary>
    /// Out-of-range or unselectable indices are ignored, with a log; otherwise the selection is
    /// applied and the grid is invalidated with revalidation, so every bound cell is rebound.
    /// </summary>
    public void SetScrollIndex(int _nIdx)
    {
        int nDataCount = DataSource.Count;
        if (_nIdx >= nDataCount)
        {
            // Index 0 on an empty source returns without logging; any larger out-of-range index
            // logs an error.
            if (_nIdx > 0) // Temporarily disabling the error when default value is 0.
            {
                Debug.LogError($"{nameof(_nIdx)}: {_nIdx} exceeded {nameof(nDataCount)}: {nDataCount}!");
            }
            return;
        }

        if (false == DataSource.GetDataSelectable(_nIdx))
        {
            Debug.LogWarning($"Tried to set {nameof(DataSource.SelectedIndex)} to unselectable {nameof(_nIdx)}: {_nIdx}!");
            return;
        }

        SetSelectedItem(_nIdx);

        Invalidate(true);
    }
    #endregion // ScrollRect

    #region ScrollPosition
    /// <summary>
    /// Without a UXScrollPosition this does nothing.
    /// </summary>
    public void SetSliderValueDirect(float _fSliderValue)
    {
        if (false == HasScrollPosition)
        {
            return;
        }

        m_scrollPosition.BasisSliderValue = _fSliderValue;
    }
    #endregion // ScrollPosition

    #region Cell

    public Vector2 CellSize => m_cellSize;

    /// <summary>
    /// The copy is parented to the content with worldPositionStays false, so it keeps the
    /// template's local layout; a UXListItem on it is initialised with this grid and pooled.
    /// </summary>
    private RectTransform InstantiateCell()
    {
        RectTransform pInstance = Instantiate(m_viewTemplate, m_contentRectTransform.transform, false);

        UXListItem listItemTemplate = pInstance.gameObject.GetComponent<UXListItem>();
        if (null != listItemTemplate)
        {
            listItemTemplate.Init(this);
            m_listItemPool.Add(listItemTemplate);
        }

        return pInstance;
    }

    /// <summary>
    /// Starts from the slot's top-left corner in the flipped grid, moves to the slot centre, shifts
    /// by m_cellAlignment within the space a smaller template leaves, then adds
    /// m_v2OffsetFromCenter to reach the template pivot.
    /// </summary>
    private Vector2 GetCellPosition(int _nIdx)
    {
        Vector2 v2Position;

        if (Layout.Vertical == m_layout)
        {
            v2Position = new Vector2(_nIdx % m_columnCount * m_cellSize.x, _nIdx / m_columnCount * -RowSize); // Grid is flipped for anchoring
        }
        else
        {
            v2Position = new Vector2(_nIdx / m_columnCount * RowSize, _nIdx % m_columnCount * -m_cellSize.y); // Grid is flipped for anchoring
        }

        // Example: Vertical, 3 columns of 100x100, spacing 10, an 80x80 template with centred
        // pivot and alignment 0.5; index 4 starts at (100, -110) and ends at (150, -160). With
        // alignment.x 1 the x becomes 100 + 50 + 20 * 0.5 = 160.
        v2Position.x += m_cellSize.x * 0.5f + (m_cellSize.x - m_v2TemplateSize.x) * (m_cellAlignment.x - 0.5f);
        v2Position.y -= m_cellSize.y * 0.5f + (m_cellSize.y - m_v2TemplateSize.y) * (m_cellAlignment.y - 0.5f);

        return v2Position + m_v2OffsetFromCenter;
    }

    /// <summary>
    /// Slot rectangle for _nIdx in content space, without alignment or pivot offsets; the height is
    /// negative because rows grow downward from the top-left anchor.
    /// </summary>
    private Rect GetCellRect(int _nIdx)
    {
        Vector2 v2Position;
        Vector2 v2Size = m_cellSize;

        // Grid is flipped for anchoring
        v2Size.y *= -1f;

        if (Layout.Vertical == m_layout)
        {
            v2Position = new Vector2(_nIdx % m_columnCount * m_cellSize.x, _nIdx / m_columnCount * -RowSize);
        }
        else
        {
            v2Position = new Vector2(_nIdx / m_columnCount * RowSize, _nIdx % m_columnCount * -m_cellSize.y);
        }

        return new Rect(v2Position, v2Size);
    }

    /// <summary>
    /// Reaches every pooled UXListItem that still exists, whether or not its cell is currently
    /// bound.
    /// </summary>
    public void RequestResetListItemTransitionStates()
    {
        foreach (UXListItem poolItem in m_listItemPool)
        {
            if (null != poolItem)
            {
                poolItem.RequestResetTransitionStates();
            }
        }
    }

    /// <summary>
    /// Returns the live array indexed by data index, so many entries can be null and its length can
    /// exceed DataSource.Count.
    /// </summary>
    public RectTransform[] GetListItems()
    {
        return m_visibleCellArray;
    }

    /// <summary>
    /// Null when item _nIdx is not currently bound or the index is past the array.
    /// </summary>
    public RectTransform GetVisible(int _nIdx)
    {
        if (m_visibleCellArray.Length > _nIdx)
        {
            if (null != m_visibleCellArray[_nIdx])
            {
                return m_visibleCellArray[_nIdx];
            }
        }
        return null;
    }

    /// <summary>
    /// The next Reposition binds cells again from the stack; until then LateUpdate hides the
    /// released ones.
    /// </summary>
    public void ClearVisibleCells()
    {
        for (int nIdx = 0; nIdx < m_visibleCellArray.Length; nIdx++)
        {
            RectTransform pTransform = m_visibleCellArray[nIdx];
            if (null != pTransform)
            {
                m_visibleCellArray[nIdx] = null;
                m_invisibleCellStack.Push(pTransform);
            }
        }
    }

    /// <summary>
    /// Tests the slot of _nIdx against the viewport rectangle moved into content space; with
    /// _bCheckCorners false any overlap counts, otherwise both corners of the slot must lie inside.
    /// </summary>
    private bool IsCellVisible(int _nIdx, bool _bCheckCorners = false)
    {
        Rect cellRect = GetCellRect(_nIdx);
        Rect viewRect = m_scrollRectTransform.rect;

        Vector2 v2ScrollOffset = m_contentRectTransform.anchoredPosition;
        // The content's anchored y grows as the grid scrolls down, so its negation is the viewport
        // top in the grid's downward-negative space, and stepping down one view height gives the
        // bottom edge where Rect.position must sit.
        if (Layout.Vertical == m_layout)
        {
            v2ScrollOffset.x = 0f;
            v2ScrollOffset.y *= -1; // Flip to unity's positive Y
            v2ScrollOffset.y -= viewRect.height; // Adjust from bottom-left anchor to top-left anchor
            v2ScrollOffset.y += m_v2ScrollOffset.y;
        }
        else
        {
            // Horizontal content moves to negative x as it scrolls, so -x is the viewport's left
            // edge; the y origin is placed one view height below the top.
            v2ScrollOffset.y = -viewRect.height;
            v2ScrollOffset.x *= -1;
            v2ScrollOffset.x -= m_v2ScrollOffset.x;
        }

        viewRect.position = v2ScrollOffset;

        if (false == _bCheckCorners)
        {
            // allowInverse true lets Overlaps handle the slot rect's negative height.
            return viewRect.Overlaps(cellRect, true);
        }
        else
        {
            if (cellRect.width > viewRect.width)
            {
                Debug.LogWarning($"The width of the cell exceeds the width of {nameof(ScrollRect)}.");
            }
            // A slot wider than the viewport can never have both corners inside, hence the
            // warning.
            return viewRect.Contains(cellRect.min) && viewRect.Contains(cellRect.max);
        }
    }

    /// <summary>
    /// For Vertical, compares the slot's top with the viewport's middle line; for Horizontal,
    /// compares the slot's left edge with the viewport's left edge computed as in IsCellVisible.
    /// </summary>
    private bool IsCellInFirstHalf(int _nIdx)
    {
        Rect cellRect = GetCellRect(_nIdx);
        Rect viewRect = m_scrollRectTransform.rect;

        Vector2 v2ScrollOffset = m_contentRectTransform.anchoredPosition;
        if (Layout.Vertical == m_layout)
        {
            v2ScrollOffset.x = 0f;
            v2ScrollOffset.y *= -1; // Flip to unity's positive Y
            v2ScrollOffset.y -= 0.5f * viewRect.height; // Adjust from bottom-left anchor to middle-left anchor
            v2ScrollOffset.y += m_v2ScrollOffset.y;

            return cellRect.y > v2ScrollOffset.y;
        }
        else
        {
            v2ScrollOffset.y = -viewRect.height;
            v2ScrollOffset.x *= -1;
            v2ScrollOffset.x -= m_v2ScrollOffset.x;

            return cellRect.x < v2ScrollOffset.x;
        }
    }

    #endregion

    #region Multi Column

    /// <summary>
    /// Division and remainder by m_columnCount appear throughout the index maths, and an integer
    /// divisor of 0 would throw.
    /// </summary>
    private void ValidateColumnCount()
    {
        m_columnCount = Math.Max(m_columnCount, c_nMinColumnCount);
    }

    /// <summary>
    /// Pitch of one row along the scroll axis: the cell extent on that axis plus spacing. Spacing
    /// applies only between rows, never between columns.
    /// </summary>
    private float RowSize      => (Layout.Vertical == m_layout ? CellSize.y : CellSize.x) + RowSpacing;
    private float RowSpacing   => m_cellSpacing;
    /// <summary>
    /// True only with two or more columns; the single-column shortcuts below give the same results
    /// as the general formulas with one column.
    /// </summary>
    private bool HasMultipleColumns   => c_nMinColumnCount < m_columnCount;

    //
    // Column-space to row-space index conversion
    //

    private int IndexToRow(int _nIdx)
    {
        if (false == HasMultipleColumns)
        {
            return _nIdx;
        }

        // Example with 3 columns: index 7 is row 7 / 3 = 2 and column 7 % 3 = 1.
        return _nIdx / m_columnCount;
    }

    private int IndexToColumn(int _nIdx)
    {
        if (false == HasMultipleColumns)
        {
            return 0;
        }

        return _nIdx % m_columnCount;
    }

    /// <summary>
    /// Inverse of IndexToRow and IndexToColumn: row 2, column 1 with 3 columns gives 7. The result
    /// can lie past the data when the last row is partial, which OnAxisEventMultiColumn checks.
    /// </summary>
    private int FindIndexInColumnSpace(int _nRow, int _nColumn)
    {
        return _nRow * m_columnCount + _nColumn;
    }

    //
    // Grid modification functions
    //

    private int FirstIndexInRow(int _nRow)
    {
        if (false == HasMultipleColumns)
        {
            return _nRow;
        }

        // Row 2 with 3 columns starts at index 6.
        return _nRow * m_columnCount;
    }

    /// <summary>
    /// Rounds up: 7 items in 3 columns need 3 rows, 6 need 2, and 0 need 0.
    /// </summary>
    private int RowCount(int _nDataCount)
    {
        if (false == HasMultipleColumns)
        {
            return _nDataCount;
        }

        if (_nDataCount % m_columnCount == 0)
        {
            return _nDataCount / m_columnCount;
        }

        return _nDataCount / m_columnCount + 1;
    }

    /// <summary>
    /// Same result as FirstIndexInRow; FitSelectionToScroll calls this one.
    /// </summary>
    private int GetFirstIndexInRow(int _nRow)
    {
        if (false == HasMultipleColumns)
        {
            return _nRow;
        }

        return _nRow * m_columnCount;
    }

    #endregion // Multi Column

    #region Scroll Bar

    /// <summary>
    /// Fires each time Resize runs while a scroll position is assigned.
    /// </summary>
    public CommonEvents.FloatChangedEvent OnViewableAreaRatioChangedEvent => m_onViewableAreaRatioChangedEvent;
    #endregion

    #region Invalidation

    /// <summary>
    /// Sizes the content to fit every row, with spacing after all but the last, and reports the
    /// viewable ratio to the slider. Example: 7 items, 3 columns of 100, RowSize 110 gives 300 wide
    /// by 3 * 110 - 10 = 320 high.
    /// </summary>
    private void Resize()
    {
        int nData = DataSource.Count;

        Vector2 v2NewContentSize;

        if (Layout.Vertical == m_layout)
        {
            v2NewContentSize = new Vector2(m_columnCount * m_cellSize.x, (nData / m_columnCount + (nData % m_columnCount > 0 ? 1 : 0)) * RowSize);
            v2NewContentSize.y -= RowSpacing;
        }
        else
        {
            v2NewContentSize = new Vector2((nData / m_columnCount + (nData % m_columnCount > 0 ? 1 : 0)) * RowSize, m_columnCount * m_cellSize.y);
            v2NewContentSize.x -= RowSpacing;
        }

        m_contentRectTransform.sizeDelta = v2NewContentSize;

        if (HasScrollPosition)
        {
            //
            // We can't just do m_scrollRectTransform.rect.height / m_contentRectTransform.rect.height
            // because the content in the list could still be growing.
            // The formula used is based on the current viewport height (or width), with the
            // total number of rows that need to be present.
            //
            float fViewport = m_scrollRectTransform.rect.height;

            // The ratio uses the scroll rect's height; e.g. a 200-high view over 320 of rows gives
            // 0.625, then passed through MathUtils.ClampToTSpace.
            int nCount = RowCount(DataSource.Count);
            float fContentSize = RowSize * nCount - RowSpacing;

            float fViewableArea = fViewport / fContentSize;

            fViewableArea = MathUtils.ClampToTSpace(fViewableArea);

            m_onViewableAreaRatioChangedEvent.Invoke(fViewableArea);
        }
    }

    /// <summary>
    /// First releases cells bound outside the target range or past the data, then gives each
    /// in-range index a cell: a bound one, re-fed only when _bRevalidate is set, or one from the
    /// stack or a new instance. Without data every cell is released and the empty view shown.
    /// </summary>
    private void Reposition(bool _bRevalidate = false)
    {
        if (DataSource == null)
        {
            return;
        }

        // Read before anything changes, so the range follows the content's current scroll.
        Vector2 v2ScrollOffset = m_contentRectTransform.anchoredPosition;

        int nDataCount = DataSource.Count;
        bool bEmptyDataSource = nDataCount <= 0;

        int nFirstCellToView = -1;
        int nLastCellToView = -1;

        if (false == bEmptyDataSource)
        {
            if (Layout.Vertical == m_layout)
            {
                v2ScrollOffset += m_v2ScrollOffset;

                // Example, Vertical with 3 columns, RowSize 110 and m_nRowCount 3: an offset y of
                // 250 gives row 2 and index 6, so indices 3 to 15 are bound, one row before plus
                // m_nRowCount rows from there.
                int nRowIndexInRowSpace = (int)(v2ScrollOffset.y / RowSize);
                int nNewFirstRowIndexInRowSpace = nRowIndexInRowSpace * m_columnCount;

                // Add a 1 row buffer for smoothness when scrolling
                nFirstCellToView = Mathf.Max(nNewFirstRowIndexInRowSpace - m_columnCount, 0);
                nLastCellToView = Mathf.Max(nNewFirstRowIndexInRowSpace + (m_nRowCount * m_columnCount), 0);
            }
            else
            {
                v2ScrollOffset += m_v2ScrollOffset;

                // Horizontal content moves to negative x as it scrolls, so the row index comes
                // from -x.
                int nRowIndexInRowSpace = (int)(-v2ScrollOffset.x / RowSize);
                int nNewFirstIndexInRowSpace = nRowIndexInRowSpace * m_columnCount;

                // Add a 1 row buffer for smoothness when scrolling
                nFirstCellToView = Mathf.Max(nNewFirstIndexInRowSpace - m_columnCount, 0);
                nLastCellToView = Mathf.Max(nNewFirstIndexInRowSpace + (m_nRowCount * m_columnCount), 0);
            }

            // A fixed grid binds every item whatever the scroll, so nothing is virtualised.
            if (FixedScrollPosition)
            {
                nFirstCellToView = 0;
                nLastCellToView = nDataCount - 1;
            }

            //
            // Clear out visible cells outside the range that should be visible
            //
            for (int nIdx = 0; nIdx < m_visibleCellArray.Length; nIdx++)
            {
                // Also releases cells bound to indices past a shrunken data count, which the next
                // loop never visits.
                if (nIdx < nFirstCellToView || nIdx > nLastCellToView || nIdx >= nDataCount)
                {
                    RectTransform pTransform = m_visibleCellArray[nIdx];
                    if (null != pTransform)
                    {
                        m_visibleCellArray[nIdx] = null;
                        m_invisibleCellStack.Push(pTransform);
                    }
                }
            }

            //
            // Recycle the cells that move from the top to the bottom and vice versa
            //
            for (int nIdx = 0; nIdx < nDataCount; nIdx++)
            {
                // m_visibleCellArray must be at least nDataCount long here, which Invalidate
                // ensures before its call.
                if (nFirstCellToView <= nIdx && nLastCellToView >= nIdx)
                {
                    if (null != m_visibleCellArray[nIdx])
                    {
                        // Existing cell
                        RectTransform pTransform = m_visibleCellArray[nIdx];
                        // Bound cells keep their data while scrolling; revalidation pushes data
                        // again in case the item changed.
                        if (_bRevalidate == true)
                        {
                            DataSource.SetData(nIdx, pTransform.gameObject);
                        }
                    }
                    else
                    {
                        // New cell
                        RectTransform pTransform;
                        // Popped cells keep the name they were given; only new instances are named
                        // after the index they were first made for.
                        if (m_invisibleCellStack.Count > 0)
                        {
                            pTransform = m_invisibleCellStack.Pop();
                        }
                        else
                        {
                            pTransform = InstantiateCell();
                            pTransform.name = nIdx.ToString();
                        }

                        m_visibleCellArray[nIdx] = pTransform;
                        // Placement happens only on binding, since a bound cell's index, and so
                        // its position, stays the same.
                        pTransform.localPosition = GetCellPosition(nIdx);

                        // A popped cell may have been hidden by LateUpdate, or still be active if
                        // released this frame.
                        if (pTransform.gameObject.activeSelf == false)
                        {
                            pTransform.gameObject.SetActive(true);
                        }

                        DataSource.SetData(nIdx, pTransform.gameObject);
                    }
                }
                else
                {
                    // Recycle cells that are no longer visible
                    if (null != m_visibleCellArray[nIdx])
                    {
                        RectTransform pTransform = m_visibleCellArray[nIdx];
                        m_visibleCellArray[nIdx] = null;
                        m_invisibleCellStack.Push(pTransform);
                    }
                }
            }
        }
        else
        {
            //
            // Clear out visible cells outside the range that should be visible
            //
            for (int nIdx = 0; nIdx < m_visibleCellArray.Length; nIdx++)
            {
                // Both bounds are -1 here, so every index from 0 up is released.
                if (nIdx < nFirstCellToView || nIdx > nLastCellToView)
                {
                    RectTransform pTransform = m_visibleCellArray[nIdx];
                    if (null != pTransform)
                    {
                        m_visibleCellArray[nIdx] = null;
                        m_invisibleCellStack.Push(pTransform);
                    }
                }
            }
        }

        // An empty source locks scrolling and shows m_emptyView; a non-empty one re-enables the
        // layout axis.
        IsScrollable = (false == bEmptyDataSource);

        if (null != m_emptyView)
        {
            m_emptyView.gameObject.SetActive(bEmptyDataSource);
        }

        if (HasScrollPosition && true == m_bNavigationOnlyControls)
        {
            // Maps the selected row onto 0..1 across all rows through BasisSliderValueSilent; e.g.
            // index 5 with 3 columns is row 1 of 3, giving 1 / 2 = 0.5.
            m_scrollPosition.BasisSliderValueSilent = (float)IndexToRow(DataSource.SelectedIndex) / (RowCount(nDataCount) - 1);
        }
    }

    /// <summary>
    /// Recomputes how many rows to bind, grows the cell array to the data count, resizes the
    /// content and rebinds, then re-applies the current selection so it is clamped and scrolled
    /// into view.
    /// </summary>
    public void Invalidate(bool _bRevalidate = false)
    {
        int nRows = Mathf.CeilToInt((float)DataSource.Count / m_columnCount);
        float fRowSize = RowSize;

        if (Layout.Vertical == m_layout)
        {
            // Rows that fit the viewport plus one for a partial row; e.g. a 200-high view with
            // RowSize 110 gives ceil(1.82) + 1 = 3.
            m_nRowCount = Mathf.CeilToInt(m_scrollRectTransform.rect.height / fRowSize) + 1;
            // Resize below replaces this size and also drops the trailing spacing.
            m_contentRectTransform.sizeDelta = new Vector2(m_columnCount * m_cellSize.x, nRows * fRowSize);
        }
        else
        {
            m_nRowCount = Mathf.CeilToInt(m_scrollRectTransform.rect.width / fRowSize) + 1;
            m_contentRectTransform.sizeDelta = new Vector2(nRows * fRowSize, m_columnCount * m_cellSize.y);
        }

        // Never binds more rows than the data has.
        if (m_nRowCount > nRows)
        {
            m_nRowCount = nRows;
        }

        IsScrollable = DataSource.Count > 0;

        // Total count may have changed
        if (DataSource.Count > m_visibleCellArray.Length)
        {
            // Must come before Reposition, which indexes this array by data index up to Count - 1.
            Array.Resize(ref m_visibleCellArray, DataSource.Count);
        }

        Resize();

        Reposition(_bRevalidate);

        // DataSource stays muted while the existing selection is re-applied and is unmuted right
        // after.
        DataSource.IsMute = true;

        int nIndexToSelect = DataSource.SelectedIndex;
        SetSelectedItem(nIndexToSelect);
        DataSource.IsMute = false;
    }

    public void Revalidate()
    {
        Reposition(true);
    }

    #endregion

    /// <summary>
    /// Forwards the flag to the UXScrollPosition so slider input follows it; OnSelect reads it for
    /// grid navigation.
    /// </summary>
    public bool AllowInput
    {
        get => m_bAllowInput;
        set
        {
            if (HasScrollPosition)
            {
                m_scrollPosition.AllowInput = value;
            }
            m_bAllowInput = value;
        }
    }

    private bool                        m_bFixedScrollPosition  = false;
    /// <summary>
    /// When true, Reposition binds every item and SetScroll pins the ScrollRect to the top.
    /// </summary>
    public bool FixedScrollPosition
    {
        get => m_bFixedScrollPosition;
        set
        {
            m_bFixedScrollPosition = value;
        }
    }

    //
    // Selection Change
    //
    private SelectionBoundsResult CalcSelectionBounds(out float _fViewableAreaStart,
                                                      out float _fViewableAreaEnd,
                                                      out float _fTForTargetLowerBound,
                                                      out float _fTForTargetUpperBound)
    {
        // Works in pixels from the content top: pads the selected row with one row above and
        // below, tests that block against the span the slider shows, and derives a lower target
        // from the block's top and an upper target from the block's bottom. Outputs not computed
        // stay zero.
        _fViewableAreaStart     = 0f;
        _fViewableAreaEnd       = 0f;
        _fTForTargetLowerBound  = 0f;
        _fTForTargetUpperBound  = 0f;

        // Missing slider or data both report NoScrollPosition, with all outputs zero.
        if (false == HasScrollPosition)
        {
            return SelectionBoundsResult.NoScrollPosition;
        }

        if (null == DataSource)
        {
            return SelectionBoundsResult.NoScrollPosition;
        }

        //
        // Fetch data we need
        //
        float fNormalizedScroll = m_scrollPosition.BasisSliderValue;
        int nRows = RowCount(DataSource.Count);
        int nLastRowIndex = nRows - 1;
        int nSelectionIdx = IndexToRow(DataSource.SelectedIndex);
        bool bHasPreviousRow = nSelectionIdx > 0;
        bool bHasNextRow = nSelectionIdx < nLastRowIndex;
        // At the first or last row the padding row clamps to that row itself.
        int nPreviousRowIndex = bHasPreviousRow ? nSelectionIdx - 1 : 0;
        int nNextRowIndex = bHasNextRow ? nSelectionIdx + 1 : nLastRowIndex;

        //
        // Calc content & viewport bounds
        //
        float fRowSize = RowSize;
        // Example with RowSize 110, spacing 10 and 5 rows: content is 540; selecting row 3 pads to
        // rows 2..4, so the block runs from 220 to 550.
        float fCardTop = fRowSize * nPreviousRowIndex;
        float fCardBottom = fRowSize * (nNextRowIndex + 1);
        float fContentSize = fRowSize * nRows - RowSpacing;
        float fViewportSize = m_scrollRectTransform.rect.height;
        float fMaxRemainderOffset = Mathf.Max(0f, fContentSize - fViewportSize);

        // NoBounds when every row fits the viewport, since the slider then has nothing to move.
        if (fMaxRemainderOffset <= 0f)
        {
            return SelectionBoundsResult.NoBounds;
        }

        // Mathf.Lerp maps slider 0 to the top and 1 to the last view of content; e.g. 540 of
        // content in a 200 view gives 340 of travel, and slider 0.5 shows 170..370.
        float fCurrentScrollInViewSpace = Mathf.Lerp(0f,
                                                     fMaxRemainderOffset,
                                                     fNormalizedScroll);

        _fViewableAreaStart = fCurrentScrollInViewSpace;
        _fViewableAreaEnd = _fViewableAreaStart + fViewportSize;

        //
        // Calc bounds results
        //
        bool bIsWithinLowerBound = fCardTop >= _fViewableAreaStart && fCardTop <= _fViewableAreaEnd;
        bool bIsWithinUpperBound = fCardBottom >= _fViewableAreaStart && fCardBottom <= _fViewableAreaEnd;

        // With slider 0 the block 220..550 has neither edge inside 0..200, so it is out of bounds.
        if (bIsWithinLowerBound && bIsWithinUpperBound)
        {
            return SelectionBoundsResult.WithinBounds;
        }

        _fTForTargetLowerBound = MathUtils.Normalize(fCardTop, 0f, fMaxRemainderOffset);
        _fTForTargetUpperBound = MathUtils.InvertInTSpace(MathUtils.Normalize(fContentSize - fCardBottom + RowSpacing, 0f, fMaxRemainderOffset));

        // BelowLowerBound whenever the block's top lies outside the span on either side;
        // AboveUpperBound only when the top is inside and the bottom is not. The example above
        // gives BelowLowerBound.
        if (false == bIsWithinLowerBound)
        {
            return SelectionBoundsResult.BelowLowerBound;
        }
        else
        {
            return SelectionBoundsResult.AboveUpperBound;
        }
    }

    /// <summary>
    /// Runs after a slider move not flagged as external: if the selection fell out of view, selects
    /// the first item of a row near the relevant edge of the new view, starting from the second row
    /// inside it.
    /// </summary>
    private void FitSelectionToScroll()
    {
        SelectionBoundsResult eSelectionCheckResult = CalcSelectionBounds(out float fViewableAreaStart,
                                                                          out float fViewableAreaEnd,
                                                                          out float fTForTargetLowerBound,
                                                                          out float fTForTargetUpperBound);
        if (SelectionBoundsResult.BelowLowerBound != eSelectionCheckResult &&
            SelectionBoundsResult.AboveUpperBound != eSelectionCheckResult)
        {
            return;
        }

        float fRowSize = RowSize;
        int nCounter = 0;
        int nSecondFullyInsideRow = -1;

        // Counts rows whose top is at or past the view start, from the top down, and takes the
        // first from the second on whose first item is selectable; a row cut off above the start
        // is skipped.
        if (SelectionBoundsResult.BelowLowerBound == eSelectionCheckResult)
        {
            for (int nRow = 0; nRow < RowCount(DataSource.Count); nRow++)
            {
                float fCardTop = nRow * fRowSize;
                if (fCardTop < fViewableAreaStart) { continue; }

                nCounter++;
                if (nCounter >= 2 && DataSource.GetDataSelectable(GetFirstIndexInRow(nRow)))
                {
                    nSecondFullyInsideRow = nRow;
                    break;
                }
            }
        }
        else
        {
            // Mirrors the scan from the bottom: rows whose bottom is at or before the view end,
            // counted upward.
            for (int nRow = RowCount(DataSource.Count) - 1; nRow >= 0; nRow--)
            {
                float fCardBottom = (nRow + 1) * fRowSize;
                if (fCardBottom > fViewableAreaEnd) { continue; }

                nCounter++;
                if (nCounter >= 2 && DataSource.GetDataSelectable(GetFirstIndexInRow(nRow)))
                {
                    nSecondFullyInsideRow = nRow;
                    break;
                }
            }
        }

        // No suitable row, e.g. when every candidate row starts with an unselectable item, leaves
        // the selection unchanged.
        if (-1 == nSecondFullyInsideRow)
        {
            Debug.LogError($"Could not calculate {nameof(nSecondFullyInsideRow)}!");
            return;
        }

        // Goes through SetSelectedItem with the Navigation cause, so clamping and the bounds check
        // apply again.
        SetSelectedItem(GetFirstIndexInRow(nSecondFullyInsideRow));
    }

    /// <summary>
    /// Sets the grid up as soon as the component awakes, after the base class.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        Create();
    }

    /// <summary>
    /// Public so it can run before Awake. Order matters: the template size and content anchors must
    /// be set before any position maths, and the ScrollRect reference before the viewport offset
    /// and the first SetScrollPosition.
    /// </summary>
    public void Create()
    {
        if (m_bIsCreated)
        {
            return;
        }

        // Validate
        ValidateColumnCount();

        // Establish view template size
        if (null != m_viewTemplate)
        {
            // A LayoutElement's preferred size, when present, becomes the template size used for
            // alignment.
            LayoutElement pLayoutElement = m_viewTemplate.GetComponent<LayoutElement>();
            if (null != pLayoutElement)
            {
                m_viewTemplate.sizeDelta = new Vector2(pLayoutElement.preferredWidth, pLayoutElement.preferredHeight);
            }

            m_v2TemplateSize = m_viewTemplate.sizeDelta;

            m_v2OffsetFromCenter = Vector2.Scale(m_v2TemplateSize, m_viewTemplate.pivot - new Vector2(0.5f, 0.5f));

            // Deactivate the template if it has a parent
            if (null != m_viewTemplate.transform.parent)
            {
                // A template with a parent sits in the hierarchy and is hidden so only its copies
                // show; a parentless one is left as is.
                m_viewTemplate.gameObject.SetActive(false);
            }

        }

        // The empty view starts hidden on the same condition; Reposition shows it when the data is
        // empty.
        if (null != m_emptyView && null != m_viewTemplate.transform.parent)
        {
            m_emptyView.gameObject.SetActive(false);
        }

        // Establish references
        m_scrollRect = GetComponent<ScrollRect>();
        // Every ScrollRect scroll rebinds through OnScroll.
        m_scrollRect.onValueChanged.AddListener(OnScroll);
        m_scrollRectTransform = GetComponent<RectTransform>();
        m_contentRectTransform = m_scrollRect.content;

        // A top-left anchor and pivot make the content's origin its top-left corner, which every
        // cell position and rect above assumes.
        m_contentRectTransform.anchorMin = Vector2.up;
        m_contentRectTransform.anchorMax = Vector2.up;
        m_contentRectTransform.pivot = Vector2.up;

        // Store the offset from the top-left of the scroll rect to the top-left of the actual "interactable" viewport area
        Vector3[] v3ScrollRectCorners = new Vector3[4];
        m_scrollRectTransform.GetWorldCorners(v3ScrollRectCorners);
        Vector3[] v2ViewportCorners = new Vector3[4];
        ScrollRect.viewport.GetWorldCorners(v2ViewportCorners);
        // GetWorldCorners lists corners clockwise from bottom-left, so index 1 is the top-left of
        // each rect.
        m_v2ScrollOffset = (Vector2)(v2ViewportCorners[1] - v3ScrollRectCorners[1]);

        //Subscribe to scroll position events
        if (HasScrollPosition)
        {
            // Every slider move rebinds with revalidation; only a move not flagged as external
            // also pulls the selection back into view.
            m_scrollPosition.OnSliderValueChangedEvent.AddListener((
                float fSliderValue,
                bool bIsSliderValueBeingChangedExternally) =>
            {
                // Revalidate always under the assumption that only data that has actually
                // changed, and belongs to visible cells will never break on revalidation.
                Reposition(true);

                if (false == bIsSliderValueBeingChangedExternally)
                {
                    FitSelectionToScroll();
                }
            });

            // Resize's viewable ratio reaches the slider through ChangeViewableAreaRatio.
            OnViewableAreaRatioChangedEvent.AddListener(m_scrollPosition.ChangeViewableAreaRatio);
        }

        // Scroll to begin
        SetScrollPosition(Vector2.zero);

        //
        // Override settings that don't matter for positioning
        //
        m_bNavigationOnlyControls = false;

        m_bIsCreated = true;
    }

    /// <summary>
    /// Removes listeners, drops references, disposes pooled list items and the scroll position,
    /// then calls the base disposal.
    /// </summary>
    protected override void DoDispose()
    {
        //
        // Sub-resource clean-up
        //

        if (null != m_onViewableAreaRatioChangedEvent)
        {
            // Removing the listeners detaches the slider route set up in Create.
            m_onViewableAreaRatioChangedEvent.RemoveAllListeners();
            m_onViewableAreaRatioChangedEvent = null;
        }

        // Content rect transform
        m_contentRectTransform = null;

        // Scroll rect
        m_scrollRectTransform = null;

        // Empty view
        m_emptyView = null;

        // List templates
        m_viewTemplate = null;

        // Cells

        if (null != m_invisibleCellStack)
        {
            m_invisibleCellStack.Clear();
            m_invisibleCellStack = null;
        }

        if (null != m_visibleCellArray)
        {
            for (int i = 0; i < m_visibleCellArray.Length; i++)
            {
                m_visibleCellArray[i] = null;
            }

            m_visibleCellArray = null;
        }

        // Clean out list item pool
        if (null != m_listItemPool)
        {
            for (int nIdx = 0; nIdx < m_listItemPool.Count; nIdx++)
            {
                if (null != m_listItemPool[nIdx])
                {
                    // Disposal goes through the pool, which holds every instantiated UXListItem,
                    // bound or not.
                    m_listItemPool[nIdx].Dispose();
                    m_listItemPool[nIdx] = null;
                }
            }

            m_listItemPool.Clear();
            m_listItemPool = null;
        }

        // Scroll position
        if (null != m_scrollPosition)
        {
            // The scroll position is disposed here as well as released.
            m_scrollPosition.Dispose();
            m_scrollPosition = null;
        }

        // Scroll rect
        m_scrollRect = null;

        // Selectable
        m_nextSelectable = null;

        // Base init
        base.DoDispose();
    }

    /// <summary>
    /// Takes focus after the base Start unless PersistentUIControllerGF.isInstancing is false or
    /// its ObjectInstance reports IsAnyDialogOpen.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        if (false == PersistentUIControllerGF.isInstancing)
        {
            return;
        }

        if (PersistentUIControllerGF.ObjectInstance.IsAnyDialogOpen)
        {
            return;
        }
        Select();
    }

    /// <summary>
    /// Acts only while this object holds the EventSystem selection and data exists. A pending
    /// m_nextSelectable is selected, moving focus away; otherwise cells are rebound every frame.
    /// </summary>
    private void Update()
    {
        if (DataSource != null && 0 < DataSource.Count && EventSystem.current.currentSelectedGameObject == gameObject)
        {
            if (null == m_nextSelectable)
            {
                //
                // Crude implementation because content cannot currently estimate its own height and didn't resize fast enough
                //
                Reposition(true);
            }
            else
            {
                m_nextSelectable.Select();
            }
        }
    }

    /// <summary>
    /// Hides stacked cells once per frame after any Reposition calls, so cells released and rebound
    /// within one frame never turn off.
    /// </summary>
    private void LateUpdate()
    {
        foreach (RectTransform invisibleCell in m_invisibleCellStack)
        {
            if (true == invisibleCell.gameObject.activeSelf)
            {
                invisibleCell.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Re-enabling asks the scroll position to refresh its visuals.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        if (HasScrollPosition)
        {
            m_scrollPosition.RequestUpdateVisuals();
        }
    }
}
