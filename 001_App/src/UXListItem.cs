/*
 * A list entry that is a Unity Selectable inside a UXListScrollArea, passing its selection and
 * press input on to that scroll area and to an optional UXSelectableExternalTransitionBase. Init
 * points directional navigation back at the scroll area and then creates the item once through
 * Create, which Start also reaches. SetData rebinds the item to an index and datum each time it is
 * reused, replaces confirm listeners and syncs selection visuals. A press fires the immediate
 * confirm event at once; the regular confirm event fires only from the transition's
 * press-animation callback, so without a transition only the immediate event fires here. Dispose
 * and OnDestroy clear references and listeners.
 */
using System;

using TMPro;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

using Rensaren.GameFrame.Cartridge;

/// <summary>
/// A non-generic subclass so the clone list can carry [Serializable] for Unity's serializer.
/// </summary>
[Serializable]
public class UXListItemControllerCloneList : CloneList<UXListItem> { }

//
// A UXListItem is a Unity Selectable that lives inside a scroll area.
//
// The implementation is responsible for scheduling this item's position and size inside the list.
//
public class UXListItem : Selectable, ISubmitHandler, IUXPointerEntryController, ICloneListElement
{
    public enum eSelectionCause
    {
        Undefined = -1,
        /// <summary>
        /// Default aliases Navigation, so both equal 0; PointerEnter is 1 and Count is 2.
        /// </summary>
        Default = Navigation,
        Navigation = 0,
        PointerEnter,
        Count
    };

    //
    // Called by our parent.
    //
    public int Index
    {
        get
        {
            return m_nIndex;
        }
        set
        {
            m_nIndex = value;
        }
    }
    
    public void Init( UXListScrollArea _masterScrollArea )
    {
        m_masterScrollArea = _masterScrollArea;

        // Navigation is a struct, so this is a copy; the edits only take effect when it is
        // assigned back below.
        Navigation nav = navigation;

        // Directional input on this axis is sent to the scroll area instead of to neighbouring
        // items.
        if ( m_masterScrollArea.NeedsNavigationInputForLayout( UXListScrollArea.Layout.Horizontal ) )
        {
            nav.selectOnLeft = m_masterScrollArea;
            nav.selectOnRight = m_masterScrollArea;
        }

        if ( m_masterScrollArea.NeedsNavigationInputForLayout( UXListScrollArea.Layout.Vertical ) )
        {
            nav.selectOnUp = m_masterScrollArea;
            nav.selectOnDown = m_masterScrollArea;
        }

        navigation = nav;

        OnInit( _masterScrollArea );
        // Reaches Create, whose guard keeps the later Start call from running OnCreate a second
        // time.
        Init();
    }
    protected virtual void OnInit( UXListScrollArea _masterScrollArea ) { }

    //
    // Called by a third party, e.g. UXDataComponent.
    //
    public void Init()
    {
        Create();
    }

    public virtual void ResetClone() { }

    //
    // Called by a third party, e.g. UXCloneListController.
    //
    public void RequestClearMemory()
    {
        // Runs the same teardown as Dispose.
        DoDispose();
    }

    protected UXListPanel MasterPanel
    {
        get
        {
            if ( null == m_masterScrollArea )
            {
                return null;
            }

            return m_masterScrollArea.Master;
        }
    }
    protected bool MasterPanelAllowsInput
    {
        get
        {
            UXListPanel panel = MasterPanel;

            if ( null == panel )
            {
                // With no panel to consult, input defaults to allowed.
                return true;
            }

            return panel.AllowInput;
        }
    }

    private bool MasterPanelAllowsAnimationUpdates
    {
        get
        {
            UXListPanel panel = MasterPanel;

            if ( null == panel )
            {
                return true;
            }

            return panel.AllowAnimationUpdates;
        }
    }

    private bool HasSelectableExternalTransition { get { return null != m_selectableExternalTransition; } }
    protected void ReplaceSelectableExternalTransition( UXSelectableExternalTransitionBase _newSEC )
    {
        if ( null == _newSEC )
        {
            // A null replacement is refused with an error log and the previous transition is kept.
            Debug.LogError( "null _newSEC!" );
            return;
        }

        m_selectableExternalTransition = _newSEC;
    }

    public void RequestResetTransitionStates()
    {
        DoResetTransitionStates();
    }
    protected virtual void DoResetTransitionStates()
    {
        if ( !HasSelectableExternalTransition )
        {
            return;
        }

        m_selectableExternalTransition.RequestResetTransitionStates();
    }

    //
    // Abstraction of Unity's Start().
    //
    public bool IsCreated { get { return m_bIsCreated; } }
    public void Create()
    {
        // m_bIsCreated is set only after OnCreate returns, so if OnCreate throws, the next Create
        // call tries again.
        if ( m_bIsCreated )
        { 
            return;
        }

        OnCreate();
        m_bIsCreated = true;
    }

    protected virtual void OnCreate()
    {
        if ( null == m_selectableExternalTransition )
        {
            // A transition assigned in the inspector is kept; otherwise one is looked up on this
            // same GameObject.
            m_selectableExternalTransition = GetComponent<UXSelectableExternalTransitionBase>();
        }

        if ( HasSelectableExternalTransition )
        {
            m_selectableExternalTransition.PointerEntryController = this;
            m_selectableExternalTransition.CanTransition = true;
            // When the item deselects at the end of the press animation, the transition keeps its
            // press callback even if selection is lost.
            m_selectableExternalTransition.ShouldClearExecutePressCallbackIfSelectionLost = !m_deselectOnPressedAnimationEnd;
        }
    }

    protected override void Start()
    {
        base.Start();
        Create();
    }

    public bool PreventSelectOnSetData { get; set; }

    public void SetData( int _nIdx, UXListDatum _datum, bool _bIsSelected, UnityAction<int> _onConfirmed = null, UnityAction<int> _onConfirmedImmediate = null )
    {
        // Cached for OnPointerDown, which uses it to decide whether a press must first select the
        // item.
        m_bCachedIsSelected = _bIsSelected;

        m_nIndex = _nIdx;
        // _datum must not be null; the datum decides how much of itself to apply to this item.
        _datum.Apply( this );

        // Listeners are only replaced when a callback is supplied; passing null keeps the previous
        // listeners.
        if ( null != _onConfirmed )
        {
            OnConfirmedEvent.RemoveAllListeners();
            OnConfirmedEvent.AddListener( _onConfirmed );
        }

        if ( null != _onConfirmedImmediate )
        {
            OnConfirmedImmediateEvent.RemoveAllListeners();
            OnConfirmedImmediateEvent.AddListener( _onConfirmedImmediate );
        }

        // DoOnSetDataSelect still runs when PreventSelectOnSetData skips the Select call.
        if ( _bIsSelected )
        {
            if ( !PreventSelectOnSetData )
            {
                Select();
            }

            DoOnSetDataSelect();
        }
        else if ( SelectionState.Highlighted == currentSelectionState )
        {
            // A reused item that is no longer selected but still shows highlighted is snapped back
            // to Normal instantly.
            DoStateTransition( SelectionState.Normal, true );
        }

        if ( HasSelectableExternalTransition )
        {
            // When the transition lives on another GameObject, pointer-down there confirms this
            // item; listeners are cleared first so reused clones do not stack handlers.
            if ( m_selectableExternalTransition.gameObject != gameObject )
            {
                CommonEvents.BasicEvent onPointerDownEvent = m_selectableExternalTransition.OnPointerDownEvent;
                onPointerDownEvent.RemoveAllListeners();
                onPointerDownEvent.AddListener( OnConfirmed );
            }

            if ( MasterPanelAllowsAnimationUpdates )
            {
                m_selectableExternalTransition.RequestChangeHasSelectionAndReevaluate( _bIsSelected );
            }
        }
    }

    protected virtual void DoOnSetDataSelect() { }

    public override void OnPointerEnter( PointerEventData _eventData )
    {
        //
        // Special case: ignore mouse hover if the mouse cursor hasn't moved.
        //
        if ( GFCInput.IsMouseCursorStill )
        {
            return;
        }

        DoTryPointerEnter( _eventData );
    }
    private bool DoTryPointerEnter( PointerEventData _eventData )
    {
        // The base hover handling runs before any check, so the Selectable's own state updates
        // even when selection is refused.
        base.OnPointerEnter( _eventData );

        if ( !m_isPointerSelectable )
        {
            return false;
        }
        
        if ( !MasterPanelAllowsInput )
        {
            return false;
        }

        if ( null == m_masterScrollArea )
        {
            return false;
        }

        // The scroll area refuses, returning false, when its panel blocks input, the datum is
        // unselectable or this index is already selected.
        return m_masterScrollArea.RequestSelectItem( m_nIndex, eSelectionCause.PointerEnter );
    }
    /// <summary>
    /// Public entry that skips the still-cursor check in OnPointerEnter.
    /// </summary>
    public bool RequestTryPointerEnter( PointerEventData _eventData )
    {
        return DoTryPointerEnter( _eventData );
    }

    public void OnSubmit( BaseEventData eventData )
    {
        OnConfirmed();
    }

    //
    // @NOTE - Other client apps may want a list item that has actual submittables as opposed to just selectables, that's why there's a virtual getter for this member.
    //
    // If a specific item gets blocked events from bubbling up to a parent GameObject with this UXListItem component, this should be set accordingly for items preventing input.
    // This will deterministically remove listeners for said items, as opposed to relying on implicit cancellation on input.
    //
    [SerializeField]
    private bool m_isPointerSelectable = true;
    protected virtual bool IsConfirmable { get { return true; } }

    public CommonEvents.IntChangedEvent OnConfirmedEvent { get { return m_onConfirmedEvent; } }
    private void InvokeOnConfirmedEvent()
    {
        m_onConfirmedEvent.Invoke( m_nIndex );
    }
    private CommonEvents.IntChangedEvent m_onConfirmedEvent = new CommonEvents.IntChangedEvent();

    [SerializeField]
    private bool m_deselectOnPressedAnimationEnd = true;
    public CommonEvents.IntChangedEvent OnConfirmedImmediateEvent { get { return m_onConfirmedImmediateEvent; } }
    private void InvokeOnConfirmedImmediateEvent()
    {
        m_onConfirmedImmediateEvent.Invoke(m_nIndex);
    }
    private CommonEvents.IntChangedEvent m_onConfirmedImmediateEvent = new CommonEvents.IntChangedEvent();

    public override void OnPointerDown( PointerEventData _eventData )
    {
        if ( PointerEventData.InputButton.Left != _eventData.button )
        {
            return;
        }

        if ( !IsConfirmAllowed )
        {
            return;
        }

        // A press on an unselected item first requests selection and forces the transition to show
        // it as selected.
        if ( !m_bCachedIsSelected )
        {
            DoTryPointerEnter( _eventData );

            if ( HasSelectableExternalTransition )
            {
                m_selectableExternalTransition.RequestChangeHasSelectionAndReevaluate( true );
            }
        }

        base.OnPointerDown( _eventData );
        // Confirms after the base press handling; OnConfirmed checks IsConfirmAllowed again.
        OnConfirmed();
    }

    private bool IsConfirmAllowed
    {
        get
        {
            return MasterPanelAllowsInput && IsConfirmable;
        }
    }

    private void OnConfirmed()
    {
        if ( !IsConfirmAllowed )
        {
            return;
        }

        // The immediate event fires at press time, before the press animation plays.
        InvokeOnConfirmedImmediateEvent();

        if ( HasSelectableExternalTransition )
        {
            // The regular confirm event is deferred to ReevaluateSelectionStateOnEndPress, which
            // the animation calls when it ends.
            m_selectableExternalTransition.RequestPressAnimation( ReevaluateSelectionStateOnEndPress );
        }
    }

    private void ReevaluateSelectionStateOnEndPress()
    {
        if ( HasSelectableExternalTransition )
        {
            if ( m_deselectOnPressedAnimationEnd )
            {
                // Clears the cached selection so the reevaluation below shows the item as
                // unselected after the press.
                m_bCachedIsSelected = false;
            }

            if ( MasterPanelAllowsAnimationUpdates )
            {
                m_selectableExternalTransition.RequestChangeHasSelectionAndReevaluate( m_bCachedIsSelected );
            }

            InvokeOnConfirmedEvent();
        }
    }

    public override void OnSelect( BaseEventData _eventData )
    {
        base.OnSelect( _eventData );

        if ( null != m_masterScrollArea )
        {
            // Always reports Navigation as the cause, even when the select event came from a
            // pointer.
            m_masterScrollArea.RequestSelectItem( m_nIndex, eSelectionCause.Navigation );
        }
    }

    private eSelectionCause DetermineSelectionEventCause( BaseEventData _eventData )
    {
        eSelectionCause eCause = eSelectionCause.Navigation;

        // Any pointer event is mapped to PointerEnter; every other event data is treated as
        // Navigation.
        if ( null != ( _eventData as PointerEventData ) )
        {
            eCause = eSelectionCause.PointerEnter;
        }

        return eCause;
    }

    //
    // IDisposable interface.
    // Idempotent.
    //
    public void Dispose()
    {
        DoDispose();
    }
    protected virtual void DoDispose()
    {
        m_masterScrollArea = null;
        m_selectableExternalTransition = null;

        // The null checks let a second call skip the events already released.
        if ( null != m_onConfirmedEvent )
        {
            m_onConfirmedEvent.RemoveAllListeners();
            m_onConfirmedEvent = null;
        }

        if ( null != m_onConfirmedImmediateEvent )
        {
            m_onConfirmedImmediateEvent.RemoveAllListeners();
            m_onConfirmedImmediateEvent = null;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Ensures listeners and references are dropped even when Dispose was never called.
        DoDispose();
    }

    /// <summary>
    /// Position assigned by the parent or SetData; sent with confirm events and with selection
    /// requests to the scroll area.
    /// </summary>
    private int m_nIndex;
    private UXListScrollArea m_masterScrollArea;

    [SerializeField]
    private UXSelectableExternalTransitionBase m_selectableExternalTransition;
    private bool m_bIsCreated;
    /// <summary>
    /// Selection as last passed to SetData, possibly cleared after a press when
    /// m_deselectOnPressedAnimationEnd is set.
    /// </summary>
    private bool m_bCachedIsSelected;
}
