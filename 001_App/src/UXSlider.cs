using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A slider whose layout and drag steps subclasses can change: the fill rect is stretched to the
/// normalized value, the handle is anchored at it, and a drag or a click on the track sets the
/// value from the pointer's position along the slider's axis. Left/right (or up/down) with no
/// neighbouring selectable step the value.
/// </summary>
public class UXSlider : Selectable, IDragHandler, IInitializePotentialDragHandler
{
    public enum Direction
    {
        LeftToRight,
        RightToLeft,
        BottomToTop,
        TopToBottom,
    }

    protected enum Axis
    {
        Horizontal = 0,
        Vertical = 1,
    }

    [Serializable]
    public class SliderEvent : UnityEvent<float> { }

    [SerializeField] private RectTransform m_FillRect;
    [SerializeField] protected RectTransform m_HandleRect;
    [SerializeField] private Direction m_Direction = Direction.LeftToRight;
    [SerializeField] private float m_MinValue = 0f;
    [SerializeField] private float m_MaxValue = 1f;
    [SerializeField] private bool m_WholeNumbers = false;
    [SerializeField] private float m_Value;
    [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

    protected RectTransform m_FillContainerRect;
    protected RectTransform m_HandleContainerRect;

    /// <summary>
    /// Where in the handle the pointer grabbed it, so dragging does not make the handle jump.
    /// </summary>
    protected Vector2 m_Offset = Vector2.zero;

    protected DrivenRectTransformTracker m_Tracker;

    public RectTransform fillRect { get { return m_FillRect; } set { m_FillRect = value; UpdateCachedReferences(); UpdateVisuals(); } }
    public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; UpdateCachedReferences(); UpdateVisuals(); } }
    public Direction direction { get { return m_Direction; } set { m_Direction = value; UpdateVisuals(); } }
    public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, false); UpdateVisuals(); } }
    public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, false); UpdateVisuals(); } }
    public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, false); UpdateVisuals(); } }
    public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

    public virtual float value
    {
        get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
        set { Set(value, true); }
    }

    /// <summary>
    /// The value as 0..1 between minValue and maxValue; 0 when the range is empty.
    /// </summary>
    public float normalizedValue
    {
        get
        {
            if (Mathf.Approximately(m_MinValue, m_MaxValue))
            {
                return 0f;
            }
            return Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
        }
        set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
    }

    protected Axis axis
    {
        get { return (m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft) ? Axis.Horizontal : Axis.Vertical; }
    }

    protected bool reverseValue
    {
        get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; }
    }

    /// <summary>
    /// One move step: 1 for whole numbers, otherwise a tenth of the range.
    /// </summary>
    private float stepSize
    {
        get { return m_WholeNumbers ? 1f : (m_MaxValue - m_MinValue) * 0.1f; }
    }

    private float ClampValue(float _fValue)
    {
        float fClamped = Mathf.Clamp(_fValue, m_MinValue, m_MaxValue);
        if (m_WholeNumbers)
        {
            fClamped = Mathf.Round(fClamped);
        }
        return fClamped;
    }

    protected virtual void Set(float _fInput, bool _bSendCallback)
    {
        float fNewValue = ClampValue(_fInput);
        if (m_Value == fNewValue)
        {
            return;
        }

        m_Value = fNewValue;
        UpdateVisuals();

        if (_bSendCallback)
        {
            m_OnValueChanged.Invoke(fNewValue);
        }
    }

    public virtual void SetValueWithoutNotify(float _fInput)
    {
        Set(_fInput, false);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        UpdateCachedReferences();
        Set(m_Value, false);
        UpdateVisuals();
    }

    protected override void OnDisable()
    {
        m_Tracker.Clear();
        base.OnDisable();
    }

    /// <summary>
    /// The fill and handle move inside their parents, which are the rects a pointer position is
    /// measured against.
    /// </summary>
    protected void UpdateCachedReferences()
    {
        m_FillContainerRect = (null != m_FillRect && null != m_FillRect.parent) ? m_FillRect.parent.GetComponent<RectTransform>() : null;
        m_HandleContainerRect = (null != m_HandleRect && null != m_HandleRect.parent) ? m_HandleRect.parent.GetComponent<RectTransform>() : null;
    }

    protected void UpdateVisuals()
    {
        m_Tracker.Clear();

        if (null != m_FillContainerRect)
        {
            m_Tracker.Add(this, m_FillRect, DrivenTransformProperties.Anchors);

            Vector2 anchorMin = Vector2.zero;
            Vector2 anchorMax = Vector2.one;

            if (reverseValue)
            {
                anchorMin[(int) axis] = 1f - normalizedValue;
            }
            else
            {
                anchorMax[(int) axis] = normalizedValue;
            }

            m_FillRect.anchorMin = anchorMin;
            m_FillRect.anchorMax = anchorMax;
        }

        UpdateHandleVisuals();
    }

    /// <summary>
    /// Anchors the handle at the value along the axis, stretched across the other one.
    /// </summary>
    protected virtual void UpdateHandleVisuals()
    {
        if (null == m_HandleContainerRect)
        {
            return;
        }

        m_Tracker.Add(this, m_HandleRect, DrivenTransformProperties.Anchors);

        Vector2 anchorMin = Vector2.zero;
        Vector2 anchorMax = Vector2.one;
        anchorMin[(int) axis] = anchorMax[(int) axis] = (reverseValue ? (1f - normalizedValue) : normalizedValue);

        m_HandleRect.anchorMin = anchorMin;
        m_HandleRect.anchorMax = anchorMax;
    }

    /// <summary>
    /// Sets the value from the pointer's position across the handle's (or the fill's) container.
    /// </summary>
    protected virtual void UpdateDrag(PointerEventData eventData, Camera cam)
    {
        RectTransform clickRect = m_HandleContainerRect ?? m_FillContainerRect;
        if (null == clickRect || clickRect.rect.size[(int) axis] <= 0f)
        {
            return;
        }

        Vector2 localCursor;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(clickRect, eventData.position, cam, out localCursor))
        {
            return;
        }
        localCursor -= clickRect.rect.position;

        float fVal = Mathf.Clamp01((localCursor - m_Offset)[(int) axis] / clickRect.rect.size[(int) axis]);
        normalizedValue = (reverseValue ? 1f - fVal : fVal);
    }

    protected bool MayDrag(PointerEventData eventData)
    {
        return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
    }

    /// <summary>
    /// A press on the handle keeps the grab point; a press elsewhere on the track jumps there.
    /// </summary>
    public override void OnPointerDown(PointerEventData eventData)
    {
        if (!MayDrag(eventData))
        {
            return;
        }

        base.OnPointerDown(eventData);

        m_Offset = Vector2.zero;
        if (null != m_HandleContainerRect && RectTransformUtility.RectangleContainsScreenPoint(m_HandleRect, eventData.position, eventData.enterEventCamera))
        {
            Vector2 localMousePos;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_HandleRect, eventData.position, eventData.pressEventCamera, out localMousePos))
            {
                m_Offset = localMousePos;
            }
        }
        else
        {
            UpdateDrag(eventData, eventData.pressEventCamera);
        }
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (!MayDrag(eventData))
        {
            return;
        }
        UpdateDrag(eventData, eventData.pressEventCamera);
    }

    public virtual void OnInitializePotentialDrag(PointerEventData eventData)
    {
        eventData.useDragThreshold = false;
    }

    /// <summary>
    /// A move along the slider's axis with no selectable that way steps the value; any other move
    /// navigates as usual.
    /// </summary>
    public override void OnMove(AxisEventData eventData)
    {
        if (!IsActive() || !IsInteractable())
        {
            base.OnMove(eventData);
            return;
        }

        switch (eventData.moveDir)
        {
        case MoveDirection.Left:
            if (Axis.Horizontal == axis && null == FindSelectableOnLeft())
            {
                Set(reverseValue ? value + stepSize : value - stepSize, true);
                return;
            }
            break;
        case MoveDirection.Right:
            if (Axis.Horizontal == axis && null == FindSelectableOnRight())
            {
                Set(reverseValue ? value - stepSize : value + stepSize, true);
                return;
            }
            break;
        case MoveDirection.Up:
            if (Axis.Vertical == axis && null == FindSelectableOnUp())
            {
                Set(reverseValue ? value - stepSize : value + stepSize, true);
                return;
            }
            break;
        case MoveDirection.Down:
            if (Axis.Vertical == axis && null == FindSelectableOnDown())
            {
                Set(reverseValue ? value + stepSize : value - stepSize, true);
                return;
            }
            break;
        }

        base.OnMove(eventData);
    }
}

/// <summary>
/// Pointer positions for UI dragging. There is one display, so a pointer's position is already
/// relative to the display the UI is on.
/// </summary>
public static class UXMultipleDisplayUtilities
{
    /// <summary>
    /// Writes the pointer's position to _position and tells whether it can be used for the drag.
    /// </summary>
    public static bool GetRelativeMousePositionForDrag(PointerEventData _eventData, ref Vector2 _position)
    {
        _position = _eventData.position;
        return true;
    }
}
