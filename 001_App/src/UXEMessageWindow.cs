/*
 * Shows a speaker name on a name pane tinted in the speaker's colour, the statement text, and a
 * completion icon that callers toggle. The name and colour come from
 * TalkEventExecutionController's static helpers. The window is not created on Awake, so its owner
 * must call Create.
 */
using static TalkEventExecutionController;
using UnityEngine;
using App;

public sealed class UXEMessageWindow : UXFormattedComponent {
	[SerializeField]
	UXFormattedText m_nameText;

	[SerializeField]
	UXFormattedImage m_namePane;

	[SerializeField]
	UXFormattedText m_statementText;

	[SerializeField]
	GameObject m_statementCompleteIconParent;

	#region API
	public void SetSpeaker (CharacterType _eSpeaker, bool _bNameIsHidden) {
		m_nameText.SetTextBasic (TalkEventExecutionController.DeriveSpeakerName (_eSpeaker, _bNameIsHidden));

		Color colorNamePane = TalkEventExecutionController.DeriveSpeakerColor (_eSpeaker);
		m_namePane.Color = colorNamePane;
	}

	public void SetStatementText (string _sStatementText) {
		m_statementText.SetTextBasic (_sStatementText);
	}

	public bool IsStatementCompleteIconActive {
		get {
			return m_statementCompleteIconParent.activeSelf;
		}
		set {
			m_statementCompleteIconParent.SetActive (value);
		}
	}
	#endregion //API

	protected override bool RunCreateOnAwake {
		get {
			return false;
		}
	}

	protected override void OnCreate () {
		base.OnCreate ();

		m_nameText.Create ();
		m_namePane.Create ();
		m_statementText.Create ();

		// The completion icon starts hidden after each creation.
		IsStatementCompleteIconActive = false;
	}

	protected override void DoDispose () {
		// Children are disposed before the base, the reverse of OnCreate's base-first order.
		m_statementCompleteIconParent = null;

		if (null != m_statementText) {
			m_statementText.Dispose ();
			m_statementText = null;
		}

		if (null != m_nameText) {
			m_nameText.Dispose ();
			m_nameText = null;
		}

		if (null != m_namePane) {
			m_namePane.Dispose ();
			m_namePane = null;
		}

		base.DoDispose ();
	}
}
