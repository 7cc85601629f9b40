using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Extensions on uGUI graphics (images, texts) that change the colour's alpha or its RGB alone.
/// </summary>
public static class GraphicExtensions
{
    public static float GetAlpha(this Graphic _graphic)
    {
        return _graphic.color.a;
    }

    /// <summary>
    /// Sets the colour's alpha and keeps its RGB.
    /// </summary>
    public static void SetAlpha(this Graphic _graphic, float _fAlpha)
    {
        Color color = _graphic.color;
        color.a = _fAlpha;
        _graphic.color = color;
    }

    /// <summary>
    /// Sets the colour's RGB from _rgb and keeps its alpha.
    /// </summary>
    public static void SetRGB(this Graphic _graphic, Color _rgb)
    {
        Color color = _graphic.color;
        color.r = _rgb.r;
        color.g = _rgb.g;
        color.b = _rgb.b;
        _graphic.color = color;
    }
}
