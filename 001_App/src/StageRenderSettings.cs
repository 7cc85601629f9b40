using UnityEngine;
using Rensaren.GameFrame;

/// <summary>
/// ステージ描画設定
/// </summary>
public class StageRenderSettings : GameFrameBehaviour
{
    /// <summary> 視野遠方クリップ(m) </summary>
    [Min(10.0f)]
    [SerializeField] private float m_FarClip = 160.0f;
    /// <summary> 視野遠方クリップ(m) </summary>
    public float FarClip { get { return m_FarClip; } }

    /// <summary> FarClip動的変更フラグ </summary>
    [Header("FarClipを動的に変更")]
    [SerializeField] private bool m_DynamicFarClip = false;
    /// <summary> FarClip動的変更フラグ </summary>
    public bool IsDynamicFarClip { get { return m_DynamicFarClip; } }
    /// <summary> FarClip動的変更 最小値 </summary>
    [Min(10.0f)]
    [Header("動的変更時の最小値")]
    [SerializeField] private float m_FarClipMin = 60.0f;
    /// <summary> FarClip動的変更 最小値 </summary>
    public float FarClipMin { get { return m_FarClipMin > m_FarClip ? m_FarClip : m_FarClipMin; } }

    /// <summary> FogDensity動的変更 フラグ </summary>
    [Header("Fog の Density を動的に変更(FarClip動的変更ONの場合のみ）")]
    [SerializeField, Space(10.0f)] private bool m_DynamicFogDensity = false;
    /// <summary> FogDensity動的変更 フラグ </summary>
    public bool IsDynamicFogDensity { get { return m_DynamicFogDensity; } }
    /// <summary> Density 最大値（高負荷） </summary>
    [Header("Density 最大値（高負荷時）")]
    [SerializeField][Range(0.0f, 0.5f)] private float m_FogDensityMax = 0.005f; 
    /// <summary> Density 最大値（高負荷） </summary>
    public float FogDensityMax { get { return m_FogDensityMax; } }
    /// <summary> Density 最小値（低負荷） </summary>
    [Header("Density 最小値（低負荷時）")]
    [SerializeField][Range(0.0f, 0.5f)] private float m_FogDensityMin = 0.005f; 
    /// <summary> Density 最小値（低負荷） </summary>
    public float FogDensityMin { get { return m_FogDensityMin; } }
}
