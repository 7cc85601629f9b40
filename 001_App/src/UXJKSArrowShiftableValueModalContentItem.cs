/*
 * Adds two clickable arrows to a value content item. After the base creation runs, each arrow is
 * created, and its click calls RequestSetOnMoveEvent: false for the regress arrow and true for the
 * advance arrow. This is the same request a directional move on the owning list item produces.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UXJKSArrowShiftableValueModalContentItem : UXJKSValueModalContentItem
{
	[SerializeField]
	UXPointerReactableBase m_regressPointerReactable;
	[SerializeField]
	UXPointerReactableBase m_advancePointerReactable;

	protected override void OnCreate()
	{
		base.OnCreate();

		m_regressPointerReactable.Create();
		m_regressPointerReactable.OnClick.AddListener(() => { RequestSetOnMoveEvent(false); });

		m_advancePointerReactable.Create();
		m_advancePointerReactable.OnClick.AddListener(() => { RequestSetOnMoveEvent(true); });
	}
	/// <summary>
	/// The null checks let a repeated dispose skip arrows that were already released; the arrows go
	/// before the base disposal runs.
	/// </summary>
	protected override void DoDispose()
	{
		if (null != m_advancePointerReactable) {
			m_advancePointerReactable.Dispose();
			m_advancePointerReactable = null;
		}
		if (null != m_regressPointerReactable) {
			m_regressPointerReactable.Dispose();
			m_regressPointerReactable = null;
		}
		base.DoDispose();
	}
}
