/*
 * Root of the talk event UI, holding the main message window, the message log, the autoplay icon
 * and the present pane. Create applies font overrides to its hierarchy, creates itself and then
 * each child, and leaves the main window, log and autoplay icon hidden. It then activates its own
 * GameObject, and repeat calls do nothing. Disposal tears the children down after the base.
 */
using System;
using UnityEngine;

public sealed class UXEUIController : UXFormattedComponent {
	[SerializeField]
	UXEMessageWindow m_mainMessageWindow;
	/// <summary>
	/// Cached visibility of the main window; the public setter compares against this flag rather
	/// than the real GameObject state.
	/// </summary>
	bool m_bIsMainMessageWindowActiveCached;

	[SerializeField]
	UXEMessageLogPanel m_messageLog;
	[SerializeField]
	UXEAutoPlayIcon m_autoplayIcon;
	[SerializeField]
	UXEPresentPane m_presentPane;

	public bool IsActive {
		get {
			return this.gameObject.activeSelf;
		}
		set {
			this.gameObject.SetActive (value);
		}
	}

	public UXEMessageWindow MainMessageWindow {
		get {
			return m_mainMessageWindow;
		}
	}

	public bool IsMainMessageWindowActive {
		get {
			return m_bIsMainMessageWindowActiveCached;
		}
		set {
			if (value == m_bIsMainMessageWindowActiveCached)
				return;

			// Skipping equal values avoids redundant SetActive calls, and the internal setter
			// keeps the object and the cache in step.
			this.IsMainMessageWindowActiveInternal = value;
		}
	}

	bool IsMainMessageWindowActiveInternal {
		get {
			return m_mainMessageWindow.gameObject.activeSelf;
		}
		set {
			m_mainMessageWindow.gameObject.SetActive (value);
			m_bIsMainMessageWindowActiveCached = value;
		}
	}

	public UXEMessageLogPanel MessageLog {
		get {
			return m_messageLog;
		}
	}

	public UXEAutoPlayIcon AutoplayIcon {
		get {
			return m_autoplayIcon;
		}
	}

	public bool IsAutoplayIconActive {
		get {
			return m_autoplayIcon.IsActive;
		}
		set {
			m_autoplayIcon.IsActive = value;
		}
	}

	public UXEPresentPane PresentPane {
		get {
			return m_presentPane;
		}
	}

	protected override bool RunCreateOnAwake {
		get {
			return false;
		}
	}

	public void Create (Action<App.DataTableSE.ID> _playVoiceAction) {
		if (IsCreated)
			return;

		// Font overrides are requested on the hierarchy before this component or any child is
		// created.
		Rensaren.GameFrame.CartridgeBase<App.Core.PersistentUIControllerGF>.Instance.FontLanguageController
			.RequestApplyFontOverrideToHierarchySection (transform, false, false);

		Create ();

		m_mainMessageWindow.Create ();
		IsMainMessageWindowActiveInternal = false;

		m_messageLog.Create (_playVoiceAction);
		m_messageLog.IsActive = false;

		// The autoplay icon is created with this controller as its owning section.
		m_autoplayIcon.Create (this);
		m_autoplayIcon.IsActive = false;

		m_presentPane.Create ();

		this.IsActive = true;
	}

	protected override void DoDispose () {
		base.DoDispose ();

		if (null != m_presentPane) {
			m_presentPane.Dispose ();
			m_presentPane = null;
		}

		if (null != m_autoplayIcon) {
			m_autoplayIcon.Dispose ();
			m_autoplayIcon = null;
		}

		if (null != m_mainMessageWindow) {
			m_mainMessageWindow.Dispose ();
			m_mainMessageWindow = null;
		}

		if (null != m_messageLog) {
			m_messageLog.Dispose ();
			m_messageLog = null;
		}
	}
}
