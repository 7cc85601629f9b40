/*
 * Scrolling list of logged talk messages. AddLog appends a row indexed by a running count.
 * Confirming a row passes that row's voice ID to the callback supplied in Create.
 */
using System;

public sealed class UXEMessageLogPanel : UXGridScrollListPanel<UXEMessageLogListDatum> {
	Action<App.DataTableSE.ID> m_playVoiceAction;
	int m_nLogCount;

	#region Event Listeners
	protected override void OnItemConfirmedImmediate (int _nIdx) {
		var rowDatum = GetRowDatum (_nIdx);
		m_playVoiceAction (rowDatum.VoiceSEID);
	}
	#endregion //Event Listeners

	protected override void OnEnable () {
		// Input is switched off every time the panel is enabled.
		AllowInput = false;
	}

	public void ShowLog (bool _bEnable) {
		if (_bEnable) {
			ShowWithoutAnim (true);
			// Shown without animation and moved straight to the final scroll index.
			SetFinalScrollIndex (false);
		} else
			IsActive = false;
	}

	public bool HasAnyLoggedMessages {
		get {
			return m_nLogCount > 0;
		}
	}

	public void AddLog (TalkEventExecutionController.CharacterType _eSpeaker, bool _bHideName, string _sStatement, App.DataTableSE.ID _eVoiceSEID) {
		AddRowDatum (new UXEMessageLogListDatum (m_nLogCount, _eSpeaker, _bHideName, _sStatement, _eVoiceSEID));
		++m_nLogCount;
	}

	public void Create (Action<App.DataTableSE.ID> _playVoiceAction) {
		if (IsCreated)
			return;

		// Stored before the parameterless Create runs, so the callback is in place from creation;
		// a second call is ignored.
		m_playVoiceAction = _playVoiceAction;

		Create ();
	}

	protected override void OnCreate () {
		base.OnCreate ();
	}

	protected override void DoDispose () {
		base.DoDispose ();

		m_playVoiceAction = null;
	}
}
