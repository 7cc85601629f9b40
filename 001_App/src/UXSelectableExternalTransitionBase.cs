using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows a selectable's state (normal, highlighted, pressed, selected, disabled) on a component of
/// its own, which may sit on the selectable's object or on another one. Subclasses show a state in
/// DoImplementedStateTransition. A press animation runs for PressAnimationDuration seconds and then
/// calls the callback handed to RequestPressAnimation.
/// </summary>
public abstract class UXSelectableExternalTransitionBase : MonoBehaviour
    , ISelectHandler
    , IDeselectHandler
    , IPointerEnterHandler
    , IPointerExitHandler
    , IPointerDownHandler
{
    protected enum SelectionState
    {
        Normal,
        Highlighted,
        Pressed,
        Selected,
        Disabled,
    }

    [SerializeField]
    private float m_pressAnimationDuration = 0.1f;

    private bool m_bIsInitialized = false;
    private bool m_bCanTransition = true;
    private bool m_bHasSelection = false;
    private bool m_bIsPointerInside = false;
    private bool m_bIsPressing = false;
    private float m_fPressTimeLeft = 0f;
    private Action m_executePressCallback = null;
    private CommonEvents.BasicEvent m_onPointerDownEvent = new CommonEvents.BasicEvent();

    /// <summary>
    /// While false the transition shows Disabled.
    /// </summary>
    public bool CanTransition
    {
        get { return m_bCanTransition; }
        set
        {
            m_bCanTransition = value;
            ReevaluateState();
        }
    }

    /// <summary>
    /// Pointer entries on this object are handed to the controller, which decides whether they
    /// select it.
    /// </summary>
    public IUXPointerEntryController PointerEntryController { get; set; }

    /// <summary>
    /// When set, losing the selection while the press animation runs drops its callback.
    /// </summary>
    public bool ShouldClearExecutePressCallbackIfSelectionLost { get; set; } = true;

    public CommonEvents.BasicEvent OnPointerDownEvent { get { return m_onPointerDownEvent; } }

    protected float PressAnimationDuration { get { return m_pressAnimationDuration; } }

    private void Init()
    {
        if (m_bIsInitialized)
        {
            return;
        }

        m_bIsInitialized = true;
        DoOnInit();
    }

    protected virtual void DoOnInit() { }

    private void Awake()
    {
        Init();
    }

    protected virtual void OnEnable()
    {
        Init();
    }

    protected virtual void OnDisable()
    {
        // A press cut short by disabling still completes, so its confirmation is not lost.
        if (m_bIsPressing)
        {
            FinishPress();
        }
    }

    private void OnDestroy()
    {
        Dispose();
    }

    public void Dispose()
    {
        DoDispose();
    }

    protected virtual void DoDispose()
    {
        m_executePressCallback = null;
        PointerEntryController = null;

        if (null != m_onPointerDownEvent)
        {
            m_onPointerDownEvent.RemoveAllListeners();
        }
    }

    private void Update()
    {
        if (!m_bIsPressing)
        {
            return;
        }

        m_fPressTimeLeft -= Time.unscaledDeltaTime;
        if (m_fPressTimeLeft <= 0f)
        {
            FinishPress();
        }
    }

    private void FinishPress()
    {
        m_bIsPressing = false;

        Action callback = m_executePressCallback;
        m_executePressCallback = null;

        ReevaluateState();

        if (null != callback)
        {
            callback();
        }
    }

    public void RequestChangeHasSelectionAndReevaluate(bool _bHasSelection)
    {
        m_bHasSelection = _bHasSelection;

        if (!_bHasSelection && ShouldClearExecutePressCallbackIfSelectionLost)
        {
            m_executePressCallback = null;
        }

        ReevaluateState();
    }

    /// <summary>
    /// Plays the press state; the callback runs once the press animation has finished.
    /// </summary>
    public void RequestPressAnimation(Action _onPressAnimationEnd)
    {
        Init();

        m_executePressCallback = _onPressAnimationEnd;
        m_bIsPressing = true;
        m_fPressTimeLeft = m_pressAnimationDuration;

        DoImplementedStateTransition(SelectionState.Pressed, false);

        if (!isActiveAndEnabled)
        {
            // Nothing would advance the animation, so it finishes at once.
            FinishPress();
        }
    }

    /// <summary>
    /// Forgets selection, hover and any running press (without its callback) and shows Normal at
    /// once.
    /// </summary>
    public void RequestResetTransitionStates()
    {
        m_bHasSelection = false;
        m_bIsPointerInside = false;
        m_bIsPressing = false;
        m_executePressCallback = null;

        Init();
        DoImplementedStateTransition(CanTransition ? SelectionState.Normal : SelectionState.Disabled, true);
    }

    protected void ReevaluateState()
    {
        Init();
        DoImplementedStateTransition(CurrentSelectionState, false);
    }

    private SelectionState CurrentSelectionState
    {
        get
        {
            if (!m_bCanTransition) return SelectionState.Disabled;
            if (m_bIsPressing) return SelectionState.Pressed;
            if (m_bHasSelection) return SelectionState.Selected;
            if (m_bIsPointerInside) return SelectionState.Highlighted;
            return SelectionState.Normal;
        }
    }

    protected abstract void DoImplementedStateTransition(SelectionState state, bool instant);

    /// <summary>
    /// A controller on this same object gets the pointer event itself, so only one on another
    /// object is told.
    /// </summary>
    private bool IsPointerEntryControllerElsewhere
    {
        get
        {
            var controllerComponent = PointerEntryController as Component;
            return (null != controllerComponent) && (controllerComponent.gameObject != gameObject);
        }
    }

    public void OnSelect(BaseEventData _eventData)
    {
        RequestChangeHasSelectionAndReevaluate(true);
    }

    public void OnDeselect(BaseEventData _eventData)
    {
        RequestChangeHasSelectionAndReevaluate(false);
    }

    public void OnPointerEnter(PointerEventData _eventData)
    {
        m_bIsPointerInside = true;

        if (IsPointerEntryControllerElsewhere)
        {
            PointerEntryController.RequestTryPointerEnter(_eventData);
        }

        ReevaluateState();
    }

    public void OnPointerExit(PointerEventData _eventData)
    {
        m_bIsPointerInside = false;
        ReevaluateState();
    }

    public void OnPointerDown(PointerEventData _eventData)
    {
        m_onPointerDownEvent.Invoke();
    }
}
