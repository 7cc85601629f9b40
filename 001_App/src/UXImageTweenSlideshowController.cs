/*
 * Drives a slideshow from one progress value. Interpolate picks the slide for that value and shows
 * only that slide. It also fades an overlay in at the start of the slide's span and out at its
 * end. OnCreate must run first, because it creates the fader and slides, sets the slide count and
 * computes the fade-out start.
 */
using UnityEngine;

/// <summary>
///  Controls a series of images alternating with a fading overlay.
/// </summary>
public sealed class UXImageTweenSlideshowController : UXFormattedComponent
{
  [SerializeField]
  private UXImageTweenSlide[] m_slideArray = new UXImageTweenSlide[c_nDummyInitialSlideArrayLength];

  [SerializeField]
  private UXImageTweenFader m_fader;

  [SerializeField]
  [Range(0.0f, 0.5f)]
  private float m_fadeInProportion = 0.2f;

  [SerializeField]
  [Range(0.0f, 0.5f)]
  private float m_fadeOutProportion = 0.2f;

  private const int c_nDummyInitialSlideArrayLength = 1;

  private int m_nSlideCount;

  public bool IsActive
  {
    set
    {
      this.gameObject.SetActive(value);
    }

    get
    {
      return this.gameObject.activeSelf;
    }
  }

  public void ForceFullFade()
  {
    m_fader.IsActive = true;
    m_fader.Alpha = 1.0f;
  }

  private int m_nCachedActiveSlide;
  private int ActiveSlide
  {
    set
    {
      // The early return skips the loop over every slide when the index has not changed.
      if (m_nCachedActiveSlide == value)
      {
        return;
      }

      m_nCachedActiveSlide = value;
      ReflectActiveSlide();
    }
    get
    {
      return m_nCachedActiveSlide;
    }
  }
  private void ReflectActiveSlide()
  {
    for(int iS = 0; iS < m_nSlideCount; iS ++)
    {
      m_slideArray[iS].IsActive = iS == m_nCachedActiveSlide;
    }
  }

  private float m_fFadeOutStartT;

  /// <summary>
  /// Called only from OnCreate, so changing m_fadeOutProportion after creation does not affect
  /// Interpolate.
  /// </summary>
  private void ReflectFadeOutProportion()
  {
    m_fFadeOutStartT = MathUtils.InvertInTSpace(m_fadeOutProportion);
  }

  public void Interpolate(float _fT)
  {
    MathUtils.ClampToTSpaceDirect(ref _fT);

    int nSlideIndex = (int)MathUtils.InverseNormalize(_fT, 0.0f, m_nSlideCount);
    this.ActiveSlide = nSlideIndex;

    float tL = MathUtils.Normalize(nSlideIndex, 0.0f, m_nSlideCount);
    float tU = MathUtils.Normalize(nSlideIndex + 1, 0.0f, m_nSlideCount);

    // tLocal is the progress within the current slide's own span, which both fade windows are
    // measured against.
    float tLocal = MathUtils.Normalize(_fT, tL, tU);

    // Checked first, so if both windows would match, the fade-in branch wins.
    if(tLocal < m_fadeInProportion)
    {
      m_fader.IsActive = true;

      float tFadeIn = MathUtils.Normalize(tLocal, 0.0f, m_fadeInProportion);
      m_fader.Alpha = MathUtils.SmootherStep(MathUtils.InvertInTSpace(tFadeIn));
      
      return;
    }

    if(tLocal > m_fFadeOutStartT)
    {
      m_fader.IsActive = true;
      float tFadeOut = MathUtils.Normalize(tLocal, m_fFadeOutStartT, 1.0f);
      m_fader.Alpha = MathUtils.SmootherStep(tFadeOut);

      return;
    }
    
    // Between the two windows the overlay is hidden, leaving the slide unobscured.
    m_fader.IsActive = false;
  }

  protected override bool RunCreateOnAwake
  {
    get
    {
      return false;
    }
  }

  protected override void OnCreate()
  {
    base.OnCreate();

    m_fader.Create();
    // The overlay starts fully opaque until the first Interpolate call.
    ForceFullFade();

    ReflectFadeOutProportion();

    m_nSlideCount = m_slideArray.Length;
    for(int iS = 0; iS < m_nSlideCount; iS ++)
    {
      m_slideArray[iS].Create();
    }

    // With m_nCachedActiveSlide still at its default 0, the first slide is shown and all others
    // are hidden.
    ReflectActiveSlide();
  }

  protected override void DoDispose()
  {
    if(null != m_slideArray)
    {
      // Loops only to m_nSlideCount, the count taken in OnCreate.
      for(int iS = 0; iS < m_nSlideCount; iS ++)
      {
        if (null == m_slideArray[iS])
        {
          continue;
        }

        m_slideArray[iS].Dispose();
        m_slideArray[iS] = null;
      }

      m_slideArray = null;
    }

    if(null != m_fader)
    {
      m_fader.Dispose();
      m_fader = null;
    }

    base.DoDispose();
  }
}
