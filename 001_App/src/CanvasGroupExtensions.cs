using UnityEngine;

/// <summary>
/// Alpha accessors on CanvasGroup named as the ones on graphics (GraphicExtensions).
/// </summary>
public static class CanvasGroupExtensions
{
    public static float GetAlpha(this CanvasGroup _canvasGroup)
    {
        return _canvasGroup.alpha;
    }

    public static void SetAlpha(this CanvasGroup _canvasGroup, float _fAlpha)
    {
        _canvasGroup.alpha = _fAlpha;
    }
}
