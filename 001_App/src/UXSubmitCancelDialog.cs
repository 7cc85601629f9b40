/*
 * Adds cancel-button handling to the base dialog. Opening allows cancel, and LockOutcome forbids
 * it. Each frame a cancel press behaves in one of two ways. When a cancel selectable exists and is
 * not yet selected, the press only moves the selection there. Otherwise it records a negative
 * result and hides the dialog.
 */
using System;
using App.Core;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using UnityEngine;
using UnityEngine.UI;

public abstract class UXSubmitCancelDialog : UXBaseDialog
{
	/// <summary>
	/// Cancel is reported as -1 and the positive choice as 0.
	/// </summary>
	public enum eSelection
	{
		Negative = -1,
		Positive = 0,
	}

	// ==================

	[SerializeField]
	private Selectable	m_cancelSelectable;

	// ==================

	private bool	m_bIsCancelAllowed;

	// ==================

	protected void PlayCancelSE()
	{
	}

	// ==================

	protected Selectable CancelSelectable
	{
		get
		{
			return m_cancelSelectable;
		}

		set
		{
			m_cancelSelectable = value;
		}
	}

	private bool HasCancelSelectable
	{
		get
		{
			return null != m_cancelSelectable;
		}
	}

	protected virtual bool SupportsCancel
	{
		get
		{
			return	true;
		}
	}

	// ==================

	protected override void OnOpenStart()
	{
		base.OnOpenStart();

		m_bIsCancelAllowed = true;
	}

	protected void LockOutcome()
	{
		OnLockOutcome();
	}

	protected virtual void OnLockOutcome()
	{
		m_bIsCancelAllowed = false;
	}

	// ==================

	protected override Action<float> UpdateAction
	{
		get
		{
			return	_update;
		}
	}

	private void _update(float _fDeltaTime)
	{
		if(SupportsCancel && m_bIsCancelAllowed && CartridgeBase<GFCInput>.Instance.ButtonDown(CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.CancelButton))
		{
			bool bSubmit = false;
			// Two steps: the first press moves focus to the cancel selectable, and a second press
			// while it is selected submits.
			if(HasCancelSelectable)
			{
				if(UXUtils.IsSelected(m_cancelSelectable))
				{
					bSubmit = true;
				}
				else
				{
					m_cancelSelectable.Select();
				}
			}
			else
			{
				bSubmit = true;
			}

			if(bSubmit)
			{
				DoOnHideFromCancel();
				Hide();
			}
		}
	}

	protected virtual void DoOnHideFromCancel()
	{
		Result = eSelection.Negative;
		PlayCancelSE();

		// Locking turns the cancel check off, so later presses before the dialog finishes hiding
		// do nothing.
		LockOutcome();
	}

	// ==================
}
