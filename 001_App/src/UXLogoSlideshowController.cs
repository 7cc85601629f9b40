using UnityEngine;

using UpdateAction = System.Action<float>;

/// <summary>
/// The logo slideshow of the logo scene: plays its image slideshow once over its duration. It reads
/// as fading out over the last part of the show and as not playing once the show has ended.
/// </summary>
public sealed class UXLogoSlideshowController : UXFormattedComponent
{
    [SerializeField]
    private UXImageTweenSlideshowController m_slideshow;

    [SerializeField]
    private float m_duration = 6.0f;

    [SerializeField]
    private float m_fadeOutDuration = 1.0f;

    private IUXLogoSlideshowMaster m_master;
    private float m_fElapsed;
    private bool m_bIsPlaying;

    public bool IsPlaying => m_bIsPlaying;
    public bool IsFadingOut => m_bIsPlaying && m_fElapsed >= m_duration - m_fadeOutDuration;

    protected override bool RunCreateOnAwake => false;

    protected override UpdateAction UpdateAction => OnUpdate;

    public void Create(IUXLogoSlideshowMaster _master)
    {
        m_master = _master;
        Create();
    }

    protected override void OnCreate()
    {
        base.OnCreate();
        m_slideshow.Create();
    }

    public void Play()
    {
        m_fElapsed = 0.0f;
        m_bIsPlaying = true;
        m_slideshow.IsActive = true;
        m_slideshow.Interpolate(0.0f);
    }

    private void OnUpdate(float _fDeltaTime)
    {
        if (!m_bIsPlaying) { return; }

        m_fElapsed += _fDeltaTime;
        m_slideshow.Interpolate(MathUtils.DivideByZeroSafe(m_fElapsed, m_duration));
        if (m_fElapsed >= m_duration)
        {
            m_bIsPlaying = false;
        }
    }

    protected override void DoDispose()
    {
        if (null != m_slideshow)
        {
            m_slideshow.Dispose();
            m_slideshow = null;
        }
        m_master = null;

        base.DoDispose();
    }
}
