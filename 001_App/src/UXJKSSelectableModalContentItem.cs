/*
 * A named content item that exposes a serialized external transition, which a modal list item
 * takes over when this content becomes active; creation enables that transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class UXJKSSelectableModalContentItem : UXJKSNamedModalContentItem
{
	[SerializeField]
	UXSelectableExternalTransitionBase m_selectableExternalTransition;

	public override UXSelectableExternalTransitionBase SelectableExternalTransition  {
		get {
			return m_selectableExternalTransition;
		}
	}

	protected override void OnCreate()
	{
		base.OnCreate();

		m_selectableExternalTransition.CanTransition = true;
	}

	protected override void DoDispose()
	{
		m_selectableExternalTransition = null;
		base.DoDispose();
	}
}
