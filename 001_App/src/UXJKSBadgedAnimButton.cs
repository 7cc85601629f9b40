/*
 * Extends the animated button with a badge that is shown or hidden by setting m_badgeParent
 * active; the reference is released on dispose before the base cleanup.
 */
using UnityEngine;
using DG.Tweening;

public sealed class UXJKSBadgedAnimButton : UXJKSAnimButton
{
  [SerializeField]
  private GameObject m_badgeParent;

  public bool IsBadgeActive
  {
    set
    {
      m_badgeParent.SetActive(value);
    }
    get
    {
      return m_badgeParent.activeSelf;
    }
  }

  protected override void OnCreate()
  {
    base.OnCreate();
  }

  protected override void DoDispose()
  {
    m_badgeParent = null;

    base.DoDispose();
  }
}
