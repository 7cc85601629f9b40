/*
 * Renders one message log row. An embedded UXEMessageWindow shows the speaker name and statement,
 * and a face sprite is chosen by character type. The row also stores its voice ID for replay.
 */
using static TalkEventExecutionController;
using UnityEngine;
using App;

public class UXEMessageLogListItem : UXListItem {
	[SerializeField]
	UXEMessageWindow m_messageWindow;

	[SerializeField]
	UXSpriteSetStateImage m_faceImage;

	App.DataTableSE.ID m_eVoiceID = App.DataTableSE.ID.NONE;

	public void SetSpeaker (CharacterType _eSpeaker, bool _bNameIsHidden) {
		m_messageWindow.SetSpeaker (_eSpeaker, _bNameIsHidden);
	}

	public void SetStatementText (string _sStatementText) {
		m_messageWindow.SetStatementText (_sStatementText);
	}

	bool IsStillImageActive {
		get {
			return m_faceImage.gameObject.activeSelf;
		}
		set {
			m_faceImage.gameObject.SetActive (value);
		}
	}

	public void SetFaceImage (CharacterType _eCharacterType) {
		// The Multi speaker has no face, so the image object is hidden and nothing else is set;
		// any other speaker shows it again.
		var bNoSprite = (CharacterType.Multi == _eCharacterType);
		this.IsStillImageActive = !bNoSprite;
		if (bNoSprite)
			return;

		// The enum value itself is the sprite-state index, so a negative value is logged and the
		// image keeps its previous state.
		var nSpriteState = (int)_eCharacterType;
		if (nSpriteState < 0) {
			Debug.LogError ($"Invalid {nameof (nSpriteState)}: {nSpriteState} from {nameof (_eCharacterType)}: {_eCharacterType}!");
			return;
		}

		m_faceImage.State = nSpriteState;
	}

	public App.DataTableSE.ID VoiceID {
		get {
			return m_eVoiceID;
		}
		set {
			m_eVoiceID = value;
		}
	}

	protected override void OnCreate () {
		base.OnCreate ();

		// Children are created explicitly here and disposed with null checks, so a second dispose
		// skips them.
		m_messageWindow.Create ();
		m_faceImage.Create ();
	}

	protected override void DoDispose () {
		base.DoDispose ();

		if (null != m_messageWindow) {
			m_messageWindow.Dispose ();
			m_messageWindow = null;
		}

		if (null != m_faceImage) {
			m_faceImage.Dispose ();
			m_faceImage = null;
		}
	}
}
