using DG.Tweening;

using UnityEngine;

/// <summary>
/// 텍스트, 이미지에 대한 재생 방법 설정을 담당하는 클래스.
/// </summary>
[CreateAssetMenu(fileName = "UXGraphicFlasherSetting", menuName = "Component Formatting/Graphic/UXGraphicFlasherSetting")]
public class UXGraphicFlasherSetting : ScriptableObject
{
    /// <summary>
    /// When this is true, only alpha is tweened, toward the natural alpha times FlashColor's alpha.
    /// </summary>
    [SerializeField]
    private bool m_alphaOnly = false;

    public bool AlphaOnly
    {
        get { return m_alphaOnly; }
    }

    /// <summary>
    /// The default is white with zero alpha, so by default a flash fades the graphic out and back
    /// in.
    /// </summary>
    [SerializeField]
    private Color m_flashColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

    public Color FlashColor
    {
        get { return m_flashColor; }
    }

    /// <summary>
    /// Seconds held at the natural colour before each flash.
    /// </summary>
    [SerializeField]
    private float m_naturalColorWaitDuration = 0.5f;

    public float NaturalColorWaitDuration
    {
        get { return m_naturalColorWaitDuration; }
    }

    [SerializeField]
    private Ease m_flashInEase = Ease.OutSine;

    public Ease FlashInEase
    {
        get { return m_flashInEase; }
    }

    /// <summary>
    /// 재생 시간(초)
    /// </summary>
    /// <remarks>
    /// 0 = instant
    /// </remarks>
    [SerializeField]
    private float m_flashInDuration = 0.5f;

    /// <summary>
    /// 재생 시간(초)
    /// </summary>
    /// <remarks>
    /// 0 = instant
    /// </remarks>
    public float FlashInDuration
    {
        get { return m_flashInDuration; }
    }

    /// <summary>
    /// 재생 시간(초)
    /// </summary>
    /// <remarks>
    /// 0 = instant
    /// </remarks>
    [SerializeField]
    private float m_flashWaitDuration = 0.5f;

    /// <summary>
    /// 재생 시간(초)
    /// </summary>
    /// <remarks>
    /// 0 = instant
    /// </remarks>
    public float FlashWaitDuration
    {
        get { return m_flashWaitDuration; }
    }

    [SerializeField]
    private Ease m_flashOutEase = Ease.InSine;

    public Ease FlashOutEase
    {
        get { return m_flashOutEase; }
    }

    /// <summary>
    /// 재생 시간(초)
    /// </summary>
    /// <remarks>
    /// 0 = instant
    /// </remarks>
    [SerializeField]
    private float m_flashOutDuration = 0.5f;

    /// <summary>
    /// 재생 시간(초)
    /// </summary>
    /// <remarks>
    /// 0 = instant
    /// </remarks>
    public float FlashOutDuration
    {
        get { return m_flashOutDuration; }
    }
}
