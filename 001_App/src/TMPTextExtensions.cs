using Cysharp.Text;
using TMPro;
using UnityEngine;

/// <summary>
/// Extensions on TextMesh Pro texts: filling from a ZString builder, and the enhanced legibility
/// option's constraints (a minimum font size, a light colour).
/// </summary>
public static class TMPTextExtensions
{
    /// <summary>
    /// The smallest font size the enhanced legibility option allows.
    /// </summary>
    public const int c_nEnhancedLegibilityMinimumFontSize = 28;

    /// <summary>
    /// The colour enhanced legibility gives to texts that ask for a light colour.
    /// </summary>
    private static readonly Color s_cEnhancedLegibilityLightColor = Color.white;

    /// <summary>
    /// Shows the builder's current content.
    /// </summary>
    public static void FillFromStringBuilder(this TMP_Text _text, Utf16ValueStringBuilder _stringBuilder)
    {
        _text.text = _stringBuilder.ToString();
    }

    /// <summary>
    /// Raises the font size to at least _nMinimumFontSize; with auto sizing, its lower bound is
    /// raised too.
    /// </summary>
    public static void ConstrainMinimumFontSize(this TMP_Text _text, int _nMinimumFontSize)
    {
        if (_text.fontSize < _nMinimumFontSize)
        {
            _text.fontSize = _nMinimumFontSize;
        }
        if (_text.enableAutoSizing && _text.fontSizeMin < _nMinimumFontSize)
        {
            _text.fontSizeMin = _nMinimumFontSize;
            if (_text.fontSizeMax < _nMinimumFontSize)
            {
                _text.fontSizeMax = _nMinimumFontSize;
            }
        }
    }

    public static void ConstrainFontSizeToEnhancedLegibilityMinimum(this TMP_Text _text)
    {
        _text.ConstrainMinimumFontSize(c_nEnhancedLegibilityMinimumFontSize);
    }

    /// <summary>
    /// Gives the text the light legibility colour; its alpha is kept.
    /// </summary>
    public static void ConstrainToEnhancedLegibilityLightColor(this TMP_Text _text)
    {
        Color color = s_cEnhancedLegibilityLightColor;
        color.a = _text.color.a;
        _text.color = color;
    }
}
