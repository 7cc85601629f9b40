/*
 * Extends the slider so its handle can be sized to show how much of the content is visible, like a
 * scrollbar thumb, and so that dragging accounts for that size. HandleFillRatio sets the handle's
 * share of the track and redraws. UpdateHandleVisuals positions, sizes and pivots the handle.
 * UpdateDrag and OnPointerDown convert pointer positions back into a normalized value that leaves
 * room for the handle's length.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UXScalableHandleSlider : UXSlider
{
    #region Configure

    [SerializeField]
    private bool m_scaleHandle = true;

    [SerializeField]
    private float m_minHeight = 25.0f;

    /// <summary>
    /// Share of the track the handle covers, set through HandleFillRatio; assigning the same value
    /// skips the redraw.
    /// </summary>
    private float m_fHandleFillRatio = 1.0f;

    public float HandleFillRatio
    {
        get { return m_fHandleFillRatio; }
        set
        {
            if (value == m_fHandleFillRatio)
            {
                return;
            }

            m_fHandleFillRatio = value;
            UpdateVisuals();
        }
    }

    #endregion

    #region Display logic

    public void RequestUpdateVisuals()
    {
        UpdateCachedReferences();
        UpdateVisuals();
    }

    protected override void UpdateHandleVisuals()
    {
        if (m_HandleContainerRect != null)
        {
            // Registers the handle's anchors as driven by this slider, so the inspector shows them
            // as controlled and does not save edits to them.
            m_Tracker.Add(this, handleRect, DrivenTransformProperties.AnchorMinX | DrivenTransformProperties.AnchorMinY | DrivenTransformProperties.AnchorMaxX | DrivenTransformProperties.AnchorMaxY);

            Vector2 anchorMin = Vector2.zero;
            Vector2 anchorMax = Vector2.one;

            // On the slider axis both anchors sit at the normalized position, flipped when
            // reversed, while the other axis stretches from 0 to 1.
            anchorMin[(int) axis] = anchorMax[(int) axis] = (reverseValue ? (1.0f - normalizedValue) : normalizedValue);
            handleRect.anchorMin = anchorMin;
            handleRect.anchorMax = anchorMax;
            
            if (m_scaleHandle)
            {
                var fillRectTransform = fillRect;
                if (null != fillRectTransform && null != m_HandleContainerRect)
                {
                    var scrollbarSize = (m_HandleContainerRect.rect.size[(int) axis]);
                    float fHandlePx = MathUtils.InverseNormalize(m_fHandleFillRatio, 0f, scrollbarSize);

                    // Keeps the handle at least m_minHeight pixels long and no longer than the
                    // track.
                    fHandlePx = Mathf.Clamp(fHandlePx, m_minHeight, scrollbarSize);
                
                    // Update rects
                    if ((int) axis == 0)
                    {
                        handleRect.SetWidth(fHandlePx);
                    }
                    else
                    {
                        handleRect.SetHeight(fHandlePx);
                    }
                    
                    // The pivot along the axis equals the normalized position. At 0 the handle's
                    // start edge sits on the track start, and at 1 its end edge sits on the track
                    // end, so the whole handle stays inside the track.
                    float fPivotPoint = (reverseValue) ? (1f-normalizedValue) : (normalizedValue);
                    
                    Vector2 v2Pivot = handleRect.pivot;
                    if ((int) axis == 0)
                    {
                        v2Pivot.x = fPivotPoint;
                    }
                    else
                    {
                        v2Pivot.y = fPivotPoint;
                    }
                    
                    handleRect.pivot = v2Pivot;
                }
            }
        }
    }

    #endregion

    #region Interaction

    protected override void UpdateDrag(PointerEventData eventData, Camera cam)
    {
        RectTransform clickRect = m_HandleContainerRect ?? m_FillContainerRect;
        if (clickRect != null && clickRect.rect.size[(int) axis] > 0.0f)
        {
            Vector2 vMousePos = default;
            if (!UXMultipleDisplayUtilities.GetRelativeMousePositionForDrag(eventData, ref vMousePos)) return;

            Vector2 localCursor;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(clickRect, vMousePos, cam, out localCursor)) return;
            // Moves the cursor origin to the rect's lower-left corner so the division below yields
            // a 0-to-1 fraction of the track.
            localCursor -= clickRect.rect.position;
            
            float val = Mathf.Clamp01((localCursor - m_Offset)[(int)axis] / clickRect.rect.size[(int)axis]);

            if (m_scaleHandle)
            {
                // Stretches the range so the handle reaches the end once only its own length of
                // track remains: with a fill ratio of 0.25, a cursor at 0.75 of the track gives 1.
                // At a fill ratio of 1 the divisor is zero, which goes through DivideByZeroSafe.
                val *= MathUtils.DivideByZeroSafe(1f, (1f - m_fHandleFillRatio));
            }
            
            normalizedValue = (reverseValue ? 1.0f - val : val);
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (!MayDrag(eventData))
            return;

        base.OnPointerDown(eventData);

        m_Offset = Vector2.zero;
        // A press on the handle keeps the grab point so the handle does not jump under the cursor;
        // any other press jumps straight to the pressed position.
        if (m_HandleContainerRect != null && RectTransformUtility.RectangleContainsScreenPoint(m_HandleRect, eventData.pointerPressRaycast.screenPosition, eventData.enterEventCamera))
        {
            Vector2 localMousePos;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_HandleRect, eventData.pointerPressRaycast.screenPosition, eventData.pressEventCamera, out localMousePos))
            {
                m_Offset = localMousePos;

                if (m_scaleHandle)
                {
                    // account for the offset scale
                    float fFillRatio = (reverseValue)
                        ? (1f - normalizedValue)
                        : (normalizedValue);
                    
                    // localMousePos is measured from the handle's pivot, which sits at the
                    // normalized position along the handle. Adding that fraction of the handle
                    // length (fill ratio times container size) makes the offset relative to the
                    // handle's start edge.
                    m_Offset += (fFillRatio) * (m_fHandleFillRatio) * (m_HandleContainerRect.rect.size);
                }
            }
        }
        else
        {
            // Outside the slider handle - jump to this point instead
            UpdateDrag(eventData, eventData.pressEventCamera);
        }
    }

    #endregion
}
