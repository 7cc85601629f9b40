using Unity.Mathematics;
using UnityEngine;

public static class ColorUtils
{
    private const int c_nRGBMin = 0;
    private const int c_nRGBMax = 255;

    private const float c_fRGBMax = 255.0f;

    private static int ClampToRGBRange(int _nValue)
    {
        // Out-of-range input is clamped rather than rejected, e.g. 300 becomes 255 (1.0) and −5
        // becomes 0.
        return math.clamp(_nValue, c_nRGBMin, c_nRGBMax);
    }

    /// <summary>
    /// Creates a color from 3 RGB bytes as Unity calculates Color struct values however it doesn’t have WPF’s ability to assign a color from 3 RGB bytes via the Color.FromRGB method.
    /// 
    /// The bytes are just 0-255 colour values for each separate channel.
    /// 
    /// Use ColorFromRGBA to also set the alpha directly.
    /// </summary>
    /// <param name="_nR">0-255</param>
    /// <param name="_nB">0-255</param>
    /// <param name="_nG">0-255</param>
    /// <returns></returns>
    public static Color ColorFromRGB(int _nR, int _nB, int _nG)
    {
        // Each channel is divided by 255, e.g. 128 gives about 0.502. This constructor sets alpha
        // to 1.
        return new Color((float)ClampToRGBRange(_nR) / c_fRGBMax,
                         (float)ClampToRGBRange(_nB) / c_fRGBMax,
                         (float)ClampToRGBRange(_nG) / c_fRGBMax);
    }

    /// <summary>
    /// Creates a colour as above but also sets the Alpha directly.
    /// </summary>
    /// <param name="_nR">0-255</param>
    /// <param name="_nB">0-255</param>
    /// <param name="_nG">0-255</param>
    /// <param name="_nA">0-255</param>
    /// <returns></returns>
    public static Color ColorFromRGBA(int _nR, int _nB, int _nG, int _nA)
    {
        return new Color((float)ClampToRGBRange(_nR) / c_fRGBMax,
                         (float)ClampToRGBRange(_nB) / c_fRGBMax,
                         (float)ClampToRGBRange(_nG) / c_fRGBMax,
                         (float)ClampToRGBRange(_nA) / c_fRGBMax);
    }
}
