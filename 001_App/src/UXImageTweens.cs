using UnityEngine;
using App;

/// <summary>
///  Base class for images whose active state is cached and toggled by a tween controller.
/// </summary>
public abstract class UXBaseImageTween : UXFormattedImage
{
  private bool m_bCachedIsActive;

  /// <summary>
  /// The setter skips SetActive when the value matches the cache. The cache is seeded from
  /// activeSelf in OnCreate, so changes made directly on the GameObject go unseen.
  /// </summary>
  public bool IsActive
  {
    set
    {
      if (value == m_bCachedIsActive)
      {
        return;
      }

      this.gameObject.SetActive(value);
      m_bCachedIsActive = value;
    }
    get
    {
      return m_bCachedIsActive;
    }
  }

  /// <summary>
  /// Create is run by UXImageTweenSlideshowController, not on Awake.
  /// </summary>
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

    m_bCachedIsActive = this.gameObject.activeSelf;
  }
}

/// <summary>
///  The overlay image faded in and out between slides.
///  (Helper for UXImageTweenSlideshowController). 
/// </summary>
public sealed class UXImageTweenFader : UXBaseImageTween
{

}

/// <summary>
///  A single slide image shown while it is the active slide.
///  (Helper for UXImageTweenSlideshowController). 
/// </summary>
public sealed class UXImageTweenSlide : UXBaseImageTween
{

}
