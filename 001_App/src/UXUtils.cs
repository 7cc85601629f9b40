using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// UI helpers: the event system's selection, navigation links between selectables, the screen's
/// aspect ratio against the design ratio, and measuring text.
/// </summary>
public static class UXUtils
{
    #region Selection
    /// <summary>
    /// Whether the selectable is the event system's current selection.
    /// </summary>
    public static bool IsSelected(Selectable _selectable)
    {
        EventSystem eventSystem = EventSystem.current;
        if (null == eventSystem || null == _selectable)
        {
            return false;
        }
        return eventSystem.currentSelectedGameObject == _selectable.gameObject;
    }

    /// <summary>
    /// Makes the selectable the event system's selection; null clears the selection. Nothing
    /// happens without an event system, or for a selectable whose object is inactive.
    /// </summary>
    public static void TryForceSelectSelectable(this Selectable _selectable)
    {
        EventSystem eventSystem = EventSystem.current;
        if (null == eventSystem)
        {
            return;
        }

        if (null == _selectable)
        {
            eventSystem.SetSelectedGameObject(null);
            return;
        }

        if (!_selectable.gameObject.activeInHierarchy)
        {
            return;
        }

        eventSystem.SetSelectedGameObject(_selectable.gameObject);
    }

    /// <summary>
    /// Clears the event system's selection.
    /// </summary>
    public static void TryForceDeselectAll()
    {
        EventSystem eventSystem = EventSystem.current;
        if (null == eventSystem)
        {
            return;
        }
        eventSystem.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Sends a submit (the OK button's press) to the current selection, as the input module does.
    /// </summary>
    public static void TryForceSubmitCurrentSelectable()
    {
        EventSystem eventSystem = EventSystem.current;
        if (null == eventSystem || null == eventSystem.currentSelectedGameObject)
        {
            return;
        }
        ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, new BaseEventData(eventSystem), ExecuteEvents.submitHandler);
    }
    #endregion // Selection

    #region Navigation
    /// <summary>
    /// Links the first _nArrayLength selectables (all when negative) in array order along the
    /// axis with explicit navigation: X links left/right, Y links up/down. With _bEnableWrap the
    /// last one links on to the first and back; the other direction's links are cleared.
    /// </summary>
    public static void ReinitNavigation(Selectable[] _selectableArray, AppConsts.General.eAxis _eAxis, bool _bEnableWrap = false, int _nArrayLength = -1)
    {
        if (null == _selectableArray)
        {
            return;
        }

        int nCount = (_nArrayLength < 0) ? _selectableArray.Length : Mathf.Min(_nArrayLength, _selectableArray.Length);
        for (int n = 0; n < nCount; n++)
        {
            Selectable selectable = _selectableArray[n];
            if (null == selectable)
            {
                continue;
            }

            Selectable previous = (0 < n) ? _selectableArray[n - 1] : (_bEnableWrap ? _selectableArray[nCount - 1] : null);
            Selectable next = (n < nCount - 1) ? _selectableArray[n + 1] : (_bEnableWrap ? _selectableArray[0] : null);

            Navigation navigation = selectable.navigation;
            navigation.mode = Navigation.Mode.Explicit;
            if (AppConsts.General.eAxis.X == _eAxis)
            {
                navigation.selectOnLeft = previous;
                navigation.selectOnRight = next;
                navigation.selectOnUp = null;
                navigation.selectOnDown = null;
            }
            else
            {
                navigation.selectOnUp = previous;
                navigation.selectOnDown = next;
                navigation.selectOnLeft = null;
                navigation.selectOnRight = null;
            }
            selectable.navigation = navigation;
        }
    }
    #endregion // Navigation

    #region Aspect Ratio
    /// <summary>
    /// How a screen's aspect ratio compares with the 16:9 design ratio.
    /// </summary>
    public enum AspectRatioFit
    {
        /// <summary>
        /// The design covers the screen in both directions: the ratios match.
        /// </summary>
        CoverBothDirections,
        /// <summary>
        /// The screen is wider than the design.
        /// </summary>
        OutsizeWidth,
        /// <summary>
        /// The screen is taller than the design.
        /// </summary>
        OutsizeHeight,
    }

    private const float c_fDesignAspectRatio = 16f / 9f;
    private const float c_fAspectRatioMatchThreshold = 0.01f;

    /// <summary>
    /// Width over height: 1920 by 1080 gives 1.777...; a height of 0 gives 0.
    /// </summary>
    public static float CalcAspectRatio(int _nWidth, int _nHeight)
    {
        return MathUtils.DivideByZeroSafe((float)_nWidth, (float)_nHeight);
    }

    /// <summary>
    /// 1920x1080 gives CoverBothDirections, 2560x1080 OutsizeWidth, 1920x1200 OutsizeHeight.
    /// </summary>
    public static AspectRatioFit DetermineAspectRatioFit(int _nWidth, int _nHeight)
    {
        float fAspectRatio = CalcAspectRatio(_nWidth, _nHeight);
        if (MathUtils.ApproximatelyThreshold(fAspectRatio, c_fDesignAspectRatio, c_fAspectRatioMatchThreshold))
        {
            return AspectRatioFit.CoverBothDirections;
        }
        return (fAspectRatio > c_fDesignAspectRatio) ? AspectRatioFit.OutsizeWidth : AspectRatioFit.OutsizeHeight;
    }
    #endregion // Aspect Ratio

    #region Text
    /// <summary>
    /// The size the text component would take to show _sString, measured without changing the
    /// component (a null string counts as empty). With _bWrapToRectWidth the string wraps within
    /// the component's current width, so long strings grow in height. With
    /// _bDetermineFromHeightOnly only the height is measured (the width is 0). The width grows by
    /// _nFixedCharacterCountDelta widths of a "0" glyph.
    /// </summary>
    public static Vector2 GeneratedProjectedTextSizeDeltaForStringSafeFixed(TMP_Text _text, string _sString, bool _bDetermineFromHeightOnly, bool _bWrapToRectWidth, int _nFixedCharacterCountDelta)
    {
        if (null == _text)
        {
            return Vector2.zero;
        }

        string sString = _sString ?? string.Empty;
        float fWrapWidth = _bWrapToRectWidth ? _text.rectTransform.rect.width : float.PositiveInfinity;
        Vector2 vSizeDelta = _text.GetPreferredValues(sString, fWrapWidth, float.PositiveInfinity);

        if (_bDetermineFromHeightOnly)
        {
            vSizeDelta.x = 0f;
        }
        else if (0 != _nFixedCharacterCountDelta)
        {
            vSizeDelta.x += _nFixedCharacterCountDelta * _text.GetPreferredValues("0", float.PositiveInfinity, float.PositiveInfinity).x;
        }

        return vSizeDelta;
    }
    #endregion // Text
}
