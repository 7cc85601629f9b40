/*
 * Tutorial list entry that exposes a serialized external selectable transition and enables
 * transitions on it after the base creation.
 */
using App.Core;
using UnityEngine;

public sealed class UXHTutorialListContentItem : UXHTutorialListContentItemBase
{
  [SerializeField]
  private UXSelectableExternalTransitionBase  m_selectableExternalTransition;

  public override UXSelectableExternalTransitionBase SelectableExternalTransition
  {
    get { return m_selectableExternalTransition; }
  }

  protected override void OnCreate()
  {
    base.OnCreate();

    m_selectableExternalTransition.CanTransition = true;
  }

  protected override void DoDispose()
  {
    // The reference is cleared before the base disposal runs.
    m_selectableExternalTransition = null;

    base.DoDispose();
  }
}
