using UnityEngine;

/// <summary>
/// Extensions on RectTransform: one axis of the anchored position or size, the top inset, and
/// anchor presets.
/// </summary>
public static class RectTransformExtensions
{
    /// <summary>
    /// Where the anchors sit within the parent.
    /// </summary>
    public enum eAnchorPresets
    {
        BottomLeft,
        BottomCenter,
    }

    public static void SetAnchoredPositionX(this RectTransform _rectTransform, float _fX)
    {
        Vector2 vAnchoredPosition = _rectTransform.anchoredPosition;
        vAnchoredPosition.x = _fX;
        _rectTransform.anchoredPosition = vAnchoredPosition;
    }

    /// <summary>
    /// Sets the width through sizeDelta (the width itself for anchors that do not stretch).
    /// </summary>
    public static void SetWidth(this RectTransform _rectTransform, float _fWidth)
    {
        Vector2 vSizeDelta = _rectTransform.sizeDelta;
        vSizeDelta.x = _fWidth;
        _rectTransform.sizeDelta = vSizeDelta;
    }

    /// <summary>
    /// Sets the height through sizeDelta (the height itself for anchors that do not stretch).
    /// </summary>
    public static void SetHeight(this RectTransform _rectTransform, float _fHeight)
    {
        Vector2 vSizeDelta = _rectTransform.sizeDelta;
        vSizeDelta.y = _fHeight;
        _rectTransform.sizeDelta = vSizeDelta;
    }

    /// <summary>
    /// The distance from the top anchor down to the rect's top edge (positive inside the parent).
    /// </summary>
    public static float GetTop(this RectTransform _rectTransform)
    {
        return -_rectTransform.offsetMax.y;
    }

    /// <summary>
    /// Moves the rect's top edge to _fTop below the top anchor; the bottom edge stays.
    /// </summary>
    public static void SetTop(this RectTransform _rectTransform, float _fTop)
    {
        Vector2 vOffsetMax = _rectTransform.offsetMax;
        vOffsetMax.y = -_fTop;
        _rectTransform.offsetMax = vOffsetMax;
    }

    /// <summary>
    /// Puts both anchors at the preset's point of the parent.
    /// </summary>
    public static void SetAnchor(this RectTransform _rectTransform, eAnchorPresets _eAnchorPreset)
    {
        Vector2 vAnchor;
        switch (_eAnchorPreset)
        {
            case eAnchorPresets.BottomCenter: vAnchor = new Vector2(0.5f, 0f); break;
            case eAnchorPresets.BottomLeft:
            default:                          vAnchor = new Vector2(0f, 0f); break;
        }
        _rectTransform.anchorMin = vAnchor;
        _rectTransform.anchorMax = vAnchor;
    }
}
