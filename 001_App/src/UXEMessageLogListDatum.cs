/*
 * Holds one message log entry: the speaker, whether the name is hidden, the statement text and the
 * voice sound ID. It copies these onto a UXEMessageLogListItem when the list binds a row.
 */
using static TalkEventExecutionController;

public sealed class UXEMessageLogListDatum : UXListDatum {
	CharacterType m_eSpeaker;
	bool m_bHideName;
	string m_sStatement = string.Empty;
	App.DataTableSE.ID m_eVoiceSEID = App.DataTableSE.ID.NONE;

	public CharacterType Speaker {
		get {
			return m_eSpeaker;
		}
	}

	public bool HideName {
		get {
			return m_bHideName;
		}
	}

	public string Statement {
		get {
			return m_sStatement;
		}
	}

	public App.DataTableSE.ID VoiceSEID {
		get {
			return m_eVoiceSEID;
		}
	}

	public UXEMessageLogListDatum (
		int _nIndex,
		CharacterType _eSpeaker,
		bool _bHideName,
		string _sStatement,
		App.DataTableSE.ID _eVoiceSEID
	)
		: base (_nIndex)
	{
		m_eSpeaker = _eSpeaker;
		m_bHideName = _bHideName;
		m_sStatement = _sStatement;
		m_eVoiceSEID = _eVoiceSEID;
	}

	public override void Apply (UXListItem _target) {
		var specificTarget = _target as UXEMessageLogListItem;
		// Rows of any other item type are left untouched.
		if (null == specificTarget)
			return;

		// Uses DynamicIndex from the base rather than the creation index passed to the
		// constructor.
		specificTarget.Index = this.DynamicIndex;

		specificTarget.SetSpeaker (m_eSpeaker, m_bHideName);

		specificTarget.SetFaceImage (m_eSpeaker);

		specificTarget.SetStatementText (m_sStatement);

		specificTarget.VoiceID = m_eVoiceSEID;
	}
}
