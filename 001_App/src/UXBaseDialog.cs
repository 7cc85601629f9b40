/*
 * Base dialog behaviour. While a dialog is opening, input to the underlying panel is blocked, a
 * pop-up sound hook is called and a one-shot start action runs. The blocked input is released when
 * the dialog closes. Animation progress drives both the content scale and the canvas alpha.
 * Subclasses can turn off input blocking, override the sound and route the shared help bar to a
 * temporary profile and back.
 */
using System;
using App;
using App.Core;
using Rensaren.GameFrame.Cartridge;
using UnityEngine;
using UnityEngine.UI;

public abstract class UXBaseDialog : UXCommonBase
{
	public const float c_fChainDialogueStandardDelay = 0.25f;

	// ==================

	public enum ePopUpSound
	{
		None,
		PopUp,
	}

	// ==================

	private ePopUpSound	m_ePopUpSound = ePopUpSound.PopUp;

	private Action		m_doOnStartAction;

	[SerializeField]
	private RectTransform	m_content;

	// ==================

	protected ePopUpSound PopUpSound
	{
		get
		{
			return m_ePopUpSound;
		}

		set
		{
			m_ePopUpSound = value;
		}
	}

	protected virtual void PlayPopUpSE()
	{
	}

	protected Action DoOnStartAction
	{
		get
		{
			return m_doOnStartAction;
		}

		set
		{
			m_doOnStartAction = value;
		}
	}

	/// <summary>
	/// Clears the action after running it, so a later open does not repeat it unless
	/// DoOnStartAction is set again.
	/// </summary>
	private void InvokeDoOnStartAction()
	{
		if(null != m_doOnStartAction)
		{
			m_doOnStartAction();
		}
		m_doOnStartAction = null;
	}

	// ==================

	protected virtual bool	ShouldHijackCurrentPanel
	{
		get
		{
			return	true;
		}
	}

	/// <summary>
	/// With a master panel, only its current panel is flagged, and nothing happens if that panel is
	/// null. Without one, every UXPanel found in the scene gets the same flag.
	/// </summary>
	protected void HijackCurrentPanel(bool _bHijack)
	{
		if(!ShouldHijackCurrentPanel)
		{
			return;
		}

		var masterPanel = FindObjectOfType<UXMasterPanel>();
		if(null != masterPanel)
		{
			var currentPanel = masterPanel.CurrentPanel;
			if(null == currentPanel)
			{
				return;
			}

			currentPanel.InputHijacked = _bHijack;
		}
		else
		{	//Alternative
			var panelArray = FindObjectsOfType<UXPanel>();
			panelArray.ForEach((panel) => panel.InputHijacked = _bHijack );
		}
	}

	/// <summary>
	/// Returns silently when the persistent UI controller is missing or its help bar has not loaded
	/// yet. RevertInterruptHelpBar below uses the same guards.
	/// </summary>
	protected void InterruptHelpBar(DataTableHelpBarProfile.ID _eInterruptHelpBarProfileID)
	{
		var persistent = PersistentUIControllerGF.ObjectInstance;
		if(null == persistent)
		{
			return;
		}

		if(!persistent.IsHelpBarLoaded)
		{
			return;
		}

		persistent.HelpBar.SetInterruptHelpBarProfileID(_eInterruptHelpBarProfileID);
	}

	protected void RevertInterruptHelpBar()
	{
		var persistent = PersistentUIControllerGF.ObjectInstance;
		if(null == persistent)
		{
			return;
		}

		if(!persistent.IsHelpBarLoaded)
		{
			return;
		}

		persistent.HelpBar.RevertInterruptHelpBarProfileID();
	}

	// ==================

	public RectTransform Content
	{
		get
		{
			return	m_content;
		}
	}

	protected override float OnOpeningT
	{
		set
		{
			base.OnOpeningT = value;

			if(null != Content)
			{
				// Scale runs from half to full size as progress goes from 0 to 1. For example, t =
				// 0.4 gives 0.4 * 0.5 + 0.5 = 0.7.
				Content.localScale = Vector3.one * (value * 0.5f + 0.5f);
			}

			if(null != CanvasGroup)
			{
				CanvasGroup.alpha = value;
			}
		}
	}

	protected override float OnClosingT
	{
		set
		{
			base.OnClosingT = value;

			// Applies the opening's scale and alpha mapping to the inverted closing progress.
			float fNormalizedT = MathUtils.InvertInTSpace(value);
			if(null != Content)
			{
				Content.localScale = Vector3.one * (fNormalizedT * 0.5f + 0.5f);
			}

			if(null != CanvasGroup)
			{
				CanvasGroup.alpha = fNormalizedT;
			}
		}
	}

	// ==================

	protected override void OnOpenStart()
	{
		base.OnOpenStart();

		HijackCurrentPanel(true);

		PlayPopUpSE();

		// Runs last, after input is blocked and the sound hook has been called.
		InvokeDoOnStartAction();
	}

	protected override void OnClosed()
	{
		HijackCurrentPanel(false);
		// Drops an action that was set but never consumed, so it cannot fire on the next open.
		m_doOnStartAction = null;

		base.OnClosed();
	}

	// ==================
}
