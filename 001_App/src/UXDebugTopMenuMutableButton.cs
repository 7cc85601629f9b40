/*
 * Shows the selection frame while the event system's selected object is this button, and hides it
 * on deselect unless this button is still the selected object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;

public class UXDebugTopMenuMutableButton : UXMutableButton
{
	[SerializeField]
	private Transform m_selectedFrameRoot;

	protected override void DoOnSelect(BaseEventData eventData)
	{
		base.DoOnSelect(eventData);
		m_selectedFrameRoot.gameObject.SetActive(eventData.selectedObject == gameObject);
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		base.OnDeselect(eventData);
		m_selectedFrameRoot.gameObject.SetActive(!(eventData.selectedObject == gameObject));
	}
}
