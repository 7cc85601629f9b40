/*
 * A lockable button that forwards its confirm and selection events to an attached IUXMutableValue.
 * Assigning MutableValue rebinds the selection-changed event to that value. Confirming early
 * invokes onSubmitEarly. Confirming invokes onSubmit and then onSubmitAction, passing
 * ReturnFromHijack so the receiver can reselect this button when it is done. Disposing also
 * disposes the attached value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class UXMutableButton : UXLockableButton
{
	IUXMutableValue m_mutableValue;

	public IUXMutableValue MutableValue  {
		get {
			return m_mutableValue;
		} set {
			m_mutableValue = value;

			
			// RemoveAllListeners keeps a single forwarding listener however often the value is
			// set; the listener reads MutableValue when it fires, so a null value silences it.
			OnIsSelectedChangedEvent.RemoveAllListeners();
			OnIsSelectedChangedEvent.AddListener((bool _bIsSelected) => { if (HasMutableValue) { MutableValue.onIsSelectedChanged.Invoke(MutableValue, _bIsSelected); } } );
		}
	}
	public bool HasMutableValue  {
		get {
			return (null != MutableValue);
		}
	}



	protected override void OnCreate()
	{
		base.OnCreate();
	}

	protected override void DoOnConfirmedEarly()
	{
		base.DoOnConfirmedEarly();

		if (HasMutableValue && null != MutableValue.onSubmitEarly) {
			MutableValue.onSubmitEarly.Invoke();
		}
	}
	protected override void OnConfirmedExecuteEvent()
	{
		base.OnConfirmedExecuteEvent();

		if (HasMutableValue) {
			if (null != MutableValue.onSubmit) {
				MutableValue.onSubmit.Invoke();
			}

			if (null != MutableValue.onSubmitAction) {
				MutableValue.onSubmitAction(ReturnFromHijack);
			}
		}
	}

	/// <summary>
	/// Skipped when no EventSystem is current.
	/// </summary>
	protected virtual void ReturnFromHijack()
	{
		if (null != EventSystem.current) {
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	protected override void DoDispose()
	{
		base.DoDispose();
		if (null != m_mutableValue) {
			m_mutableValue.Dispose();
			m_mutableValue = null;
		}
	}
}
