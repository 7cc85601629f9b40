/*
 * Holds one menu entry's state in a single object that other code reads, changes and listens to.
 * Each event object is created with the value, so listeners can be added at any time and the class
 * raises them without null checks; the delegate properties, by contrast, start null. Index changes
 * go through the index property, which raises onValueChanged only on a real change, while
 * valueSilent writes the same field quietly. Assigning Children links each child back through
 * Parent, and a child's Select then reports its position to that parent's ChildSelectedEvent.
 * Dispose empties every event and drops every delegate and reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The value behind a menu entry (a mutable button, a list or a sub menu): its title, its choices
/// and the chosen index, its children, and the events raised when it is entered, changed,
/// selected or submitted. An Endpoint only runs its submit events.
/// </summary>
public class UXMutableValue : IUXMutableValue
{
    /// <summary>
    /// Only one kind exists, so every value built here is an Endpoint, fixed at construction.
    /// </summary>
    public enum eContentType
    {
        /// <summary>
        /// Submitting the value runs its action; it opens nothing further.
        /// </summary>
        Endpoint,
    }

    public enum eSelectionType
    {
        Single,
        Multi,
        Static,
    }

    /// <summary>
    /// Set once by the constructor and exposed read-only through ContentType.
    /// </summary>
    private readonly eContentType m_eContentType;

    /// <summary>
    /// Backs index, value and valueSilent alike; it starts at 0, so setting index to 0 on a fresh
    /// value raises nothing.
    /// </summary>
    private int m_nIndex = 0;
    private Color m_fillColor = Color.white;
    /// <summary>
    /// Stays null until Children is assigned; GetChildIndex and IsAnyChildUISelectable treat null
    /// as having no children.
    /// </summary>
    private IUXMutableValue[] m_children = null;

    /// <summary>
    /// These event objects are never replaced, only emptied by Dispose, so a listener added before
    /// the value is shown still hears later raises.
    /// </summary>
    private UXMutableValueEvents.IMutableIndexChangedEvent m_onValueChanged = new UXMutableValueEvents.IMutableIndexChangedEvent();
    private UXMutableValueEvents.IndexActiveChangedEventWithLastCompletable m_onValueConfirmed = new UXMutableValueEvents.IndexActiveChangedEventWithLastCompletable();
    private CommonEvents.Int2DChangedEvent m_onValueChanged2D = new CommonEvents.Int2DChangedEvent();
    private UXMutableValueEvents.IMutableActiveEvent m_onEnterEarly = new UXMutableValueEvents.IMutableActiveEvent();
    private UXMutableValueEvents.IMutableActiveEvent m_onEnter = new UXMutableValueEvents.IMutableActiveEvent();
    private UXMutableValueEvents.IMutableActiveEvent m_onExit = new UXMutableValueEvents.IMutableActiveEvent();
    private UXMutableValueEvents.IMutableActiveEvent m_onExitLate = new UXMutableValueEvents.IMutableActiveEvent();
    private UXMutableValueEvents.IMutableEvent m_onSelectionChanged = new UXMutableValueEvents.IMutableEvent();
    private UXMutableValueEvents.IMutableActiveEvent m_onIsSelectedChanged = new UXMutableValueEvents.IMutableActiveEvent();
    private CommonEvents.BasicEvent m_onClosed = new CommonEvents.BasicEvent();
    private CommonEvents.BasicEvent m_onRefreshSelectionsEvent = new CommonEvents.BasicEvent();
    private UXMutableValueEvents.IMutableEvent m_onRefreshMutableEvent = new UXMutableValueEvents.IMutableEvent();
    private CommonEvents.BasicEvent m_onSubmitEarly = new CommonEvents.BasicEvent();
    private CommonEvents.BasicEvent m_onSubmit = new CommonEvents.BasicEvent();
    private CommonEvents.ColorChangedEvent m_onColorChanged = new CommonEvents.ColorChangedEvent();
    private UXMutableValueEvents.IMutableEvent m_onPostRevertToBackup = new UXMutableValueEvents.IMutableEvent();
    private CommonEvents.IntChangedEvent m_childSelectedEvent = new CommonEvents.IntChangedEvent();
    private CommonEvents.IntChangedEvent m_childConfirmedEvent = new CommonEvents.IntChangedEvent();

    public UXMutableValue(eContentType _eContentType)
    {
        m_eContentType = _eContentType;
    }

    public string title { get; set; } = string.Empty;
    public bool isUISelectable { get; set; } = true;

    public UXMutableValueEvents.IMutableIndexChangedEvent onValueChanged { get { return m_onValueChanged; } }
    public UXMutableValueEvents.IndexActiveChangedEventWithLastCompletable onValueConfirmed { get { return m_onValueConfirmed; } }
    public CommonEvents.Int2DChangedEvent onValueChanged2D { get { return m_onValueChanged2D; } }
    public UXMutableValueEvents.IMutableActiveEvent onEnterEarly { get { return m_onEnterEarly; } }
    public UXMutableValueEvents.IMutableActiveEvent onEnter { get { return m_onEnter; } }
    public UXMutableValueEvents.IMutableActiveEvent onExit { get { return m_onExit; } }
    public UXMutableValueEvents.IMutableActiveEvent onExitLate { get { return m_onExitLate; } }
    public UXMutableValueEvents.IMutableEvent onSelectionChanged { get { return m_onSelectionChanged; } }
    public UXMutableValueEvents.IMutableActiveEvent onIsSelectedChanged { get { return m_onIsSelectedChanged; } }

    /// <summary>
    /// These delegates start null and Dispose resets them to null, so any code invoking them has to
    /// check for null first.
    /// </summary>
    public Action<int, bool, Action<int, bool, bool>> onSelectionConfirmed { get; set; }
    public Action<int, Action<int>> onSquareButtonAction { get; set; }
    public Action<int, Action<int>> onTriangleButtonAction { get; set; }
    public Action<int, Action<int>> onSelectButtonAction { get; set; }
    public Action<int, Action<int>> onParentSquareButtonAction { get; set; }
    public Action<int, Action<int>> onParentTriangleButtonAction { get; set; }

    public CommonEvents.BasicEvent onClosed { get { return m_onClosed; } }
    public CommonEvents.BasicEvent onRefreshSelectionsEvent { get { return m_onRefreshSelectionsEvent; } }
    public UXMutableValueEvents.IMutableEvent onRefreshMutableEvent { get { return m_onRefreshMutableEvent; } }
    public CommonEvents.BasicEvent onSubmitEarly { get { return m_onSubmitEarly; } }
    public CommonEvents.BasicEvent onSubmit { get { return m_onSubmit; } }

    public Action<Action> onSubmitAction { get; set; }
    public Action<bool> onAssumingControl { get; set; }
    public Action<float> onControllingDeltaTick { get; set; }
    public Func<string[]> overrideSubmenuTitlesDelegate { get; set; }
    public Func<IUXMutableValue, string> overrideRadialPanelTitleDelegate { get; set; }
    public Func<int> overrideDefaultSelectionDelegate { get; set; }

    /// <summary>
    /// Starts as an empty list; index is a plain int and is not kept inside this list's range here.
    /// </summary>
    public List<string> values { get; set; } = new List<string>();

    /// <summary>
    /// Setting a different index raises onValueChanged with the new index.
    /// </summary>
    public int index
    {
        get { return m_nIndex; }
        set
        {
            if (value == m_nIndex)
            {
                return;
            }

            // The field is stored before the raise, so a listener that reads index sees the new
            // value. With index at 2, setting 2 returns at once; setting 3 stores 3, then raises
            // onValueChanged with 3.
            m_nIndex = value;
            m_onValueChanged.Invoke(this, m_nIndex);
        }
    }

    /// <summary>
    /// The chosen value is the chosen index.
    /// </summary>
    public int value
    {
        get { return index; }
        set { index = value; }
    }

    /// <summary>
    /// Writes the backing field without raising onValueChanged; a later index set compares against
    /// whatever was stored here, so setting the same number again raises nothing.
    /// </summary>
    public int valueSilent
    {
        get { return m_nIndex; }
        set { m_nIndex = value; }
    }

    public Color fillColor
    {
        get { return m_fillColor; }
        set
        {
            // Unlike index, every set raises onColorChanged, even when the color is unchanged.
            m_fillColor = value;
            m_onColorChanged.Invoke(m_fillColor);
        }
    }
    public CommonEvents.ColorChangedEvent onColorChanged { get { return m_onColorChanged; } }
    public UXMutableValueEvents.IMutableEvent onPostRevertToBackup { get { return m_onPostRevertToBackup; } }

    public App.DataTableHelpBarProfile.ID OverrideHelpBarProfile { get; set; } = App.DataTableHelpBarProfile.ID.NONE;

    public eContentType ContentType { get { return m_eContentType; } }
    public eSelectionType SelectionType { get; set; } = eSelectionType.Single;

    public int hierarchicalIndexA { get; set; }
    public int hierarchicalIndexB { get; set; }

    /// <summary>
    /// Normally filled in by the parent's Children setter; Select reads it to notify the parent.
    /// </summary>
    public IUXMutableValue Parent { get; set; }

    /// <summary>
    /// Assigning children makes this value their parent.
    /// </summary>
    public IUXMutableValue[] Children
    {
        get { return m_children; }
        set
        {
            // The array is stored before the null check, so assigning null clears the children
            // without touching the earlier children's Parent.
            m_children = value;

            if (null == m_children)
            {
                return;
            }

            foreach (var child in m_children)
            {
                // Null entries are skipped here, as in IsAnyChildUISelectable.
                if (null != child)
                {
                    child.Parent = this;
                }
            }
        }
    }

    public CommonEvents.IntChangedEvent ChildSelectedEvent { get { return m_childSelectedEvent; } }
    public CommonEvents.IntChangedEvent ChildConfirmedEvent { get { return m_childConfirmedEvent; } }

    public int GetChildIndex(IUXMutableValue _child)
    {
        if (null == m_children)
        {
            return -1;
        }

        // Array.IndexOf matches by equality and gives -1 when the child is absent.
        return Array.IndexOf(m_children, _child);
    }

    public bool IsAnyChildUISelectable
    {
        get
        {
            if (null == m_children)
            {
                return false;
            }

            foreach (var child in m_children)
            {
                if (null != child && child.isUISelectable)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Tells the parent which of its children is now selected, then raises onSelectionChanged.
    /// </summary>
    public void Select()
    {
        if (null != Parent)
        {
            // If Parent was set by hand and this value is not in its Children, GetChildIndex gives
            // -1 and -1 is what the parent's event receives.
            Parent.ChildSelectedEvent.Invoke(Parent.GetChildIndex(this));
        }

        m_onSelectionChanged.Invoke(this);
    }

    public void DoOnEnterEarly(bool _bForward) { m_onEnterEarly.Invoke(this, _bForward); }
    public void DoOnEnter(bool _bForward) { m_onEnter.Invoke(this, _bForward); }
    public void DoOnExit(bool _bForward) { m_onExit.Invoke(this, _bForward); }
    public void DoOnExitLate(bool _bForward) { m_onExitLate.Invoke(this, _bForward); }

    /// <summary>
    /// Shows this value's own help bar profile, when it has one.
    /// </summary>
    public void DoOverrideHelpBarProfile()
    {
        // NONE means this value has no profile of its own, so the help bar is left as it is.
        if (App.DataTableHelpBarProfile.ID.NONE == OverrideHelpBarProfile)
        {
            return;
        }

        App.Core.PersistentUIControllerGF.ObjectInstance.ShowHelpBar(OverrideHelpBarProfile);
    }

    public int returnStackSkipCountOnConfirm { get; set; }

    public List<bool> valueMultiSelectList { get; set; } = new List<bool>();

    public bool hasEmptyElement { get; set; }

    /// <summary>
    /// With an empty element the list holds one more entry than the data, so the data index is
    /// shifted by one. An index outside the list reads as not selected.
    /// </summary>
    private int ToMultiSelectIndex(int _nIdx)
    {
        // With hasEmptyElement set, data index 0 maps to list entry 1 and -1 maps to entry 0, the
        // empty element; without it the index is used unchanged.
        return hasEmptyElement ? (_nIdx + 1) : _nIdx;
    }

    public bool GetValueMultiSelected(int _nIdx)
    {
        int nListIdx = ToMultiSelectIndex(_nIdx);
        // The list property has a public setter and may hold null, so a missing list, like an
        // out-of-range index, reads as not selected.
        if (null == valueMultiSelectList || nListIdx < 0 || nListIdx >= valueMultiSelectList.Count)
        {
            return false;
        }

        return valueMultiSelectList[nListIdx];
    }

    public void SetValueMultiSelected(int _nIdx, bool _bSelected)
    {
        int nListIdx = ToMultiSelectIndex(_nIdx);
        // Only indexes that map below zero are refused; with an empty element, -1 maps to 0 and is
        // stored.
        if (nListIdx < 0)
        {
            return;
        }

        if (null == valueMultiSelectList)
        {
            valueMultiSelectList = new List<bool>();
        }

        // The list grows with false entries up to the target. With a list of 2 and no empty
        // element, setting index 4 adds entries 2, 3 and 4 as false, then sets entry 4.
        while (valueMultiSelectList.Count <= nListIdx)
        {
            valueMultiSelectList.Add(false);
        }

        valueMultiSelectList[nListIdx] = _bSelected;
    }

    public Func<int, bool> valueConfirmableDelegate { get; set; }

    public IValueNewController valueNewController { get; set; }

    public IValueNewListController valueNewListController { get; set; }

    /// <summary>
    /// Idempotent: drops every listener, delegate and reference.
    /// </summary>
    public void Dispose()
    {
        m_onValueChanged.RemoveAllListeners();
        m_onValueConfirmed.RemoveAllListeners();
        m_onValueChanged2D.RemoveAllListeners();
        m_onEnterEarly.RemoveAllListeners();
        m_onEnter.RemoveAllListeners();
        m_onExit.RemoveAllListeners();
        m_onExitLate.RemoveAllListeners();
        m_onSelectionChanged.RemoveAllListeners();
        m_onIsSelectedChanged.RemoveAllListeners();
        m_onClosed.RemoveAllListeners();
        m_onRefreshSelectionsEvent.RemoveAllListeners();
        m_onRefreshMutableEvent.RemoveAllListeners();
        m_onSubmitEarly.RemoveAllListeners();
        m_onSubmit.RemoveAllListeners();
        m_onColorChanged.RemoveAllListeners();
        m_onPostRevertToBackup.RemoveAllListeners();
        m_childSelectedEvent.RemoveAllListeners();
        m_childConfirmedEvent.RemoveAllListeners();

        // Delegates are nulled so the value no longer holds the objects behind them.
        onSelectionConfirmed = null;
        onSquareButtonAction = null;
        onTriangleButtonAction = null;
        onSelectButtonAction = null;
        onParentSquareButtonAction = null;
        onParentTriangleButtonAction = null;
        onSubmitAction = null;
        onAssumingControl = null;
        onControllingDeltaTick = null;
        overrideSubmenuTitlesDelegate = null;
        overrideRadialPanelTitleDelegate = null;
        overrideDefaultSelectionDelegate = null;
        valueConfirmableDelegate = null;
        valueNewController = null;
        valueNewListController = null;

        // Only the links held by this value are cleared; the children themselves are not disposed,
        // and their Parent still points here.
        Parent = null;
        m_children = null;
    }
}
