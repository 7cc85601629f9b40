/*
 * Builds the character-switching ring for a chapter home screen and keeps it in step with the
 * home's active character. The constructor makes one UXBattleCharacterRingTargetDatum for each ID
 * in the home's character list, creates the ring over those data, starts it on the active
 * character and subscribes to active-character changes. Selecting a datum calls back into
 * OnSelectCharacter, which passes on only IDs that differ from the current active character.
 * Dispose disposes the ring and removes the subscription.
 */
using System;


using UnityEngine;




[Serializable]
public class UXBattleCharacterRingTargetDatum : IRingElement, IDisposable
{
    /// <summary>
    /// Position of this datum in the ring's data array, set once by the owner's constructor.
    /// </summary>
    private int m_index;
    private IUXBattleCharacterRingTargetDatumOwner m_owner;

    //
    // IRingElement/"MVVM" Interface
    //
    public void InitAsRingElement( IRingMaster _ringMaster, int _nElementIdx ) { }

    public int  Index      { get { return m_index;      } }
    /// <summary>
    /// Every character element can be selected; assignments are ignored.
    /// </summary>
    public bool Selectable { get { return true;         } set { }    }

    /// <summary>
    /// Only a true assignment reaches the owner; deselection does nothing here.
    /// </summary>
    public bool Selected { set { if( value ) { m_owner.OnSelectCharacter( this.m_eBattleCharacterID ); } } }

	public App.DataTableBattleCharacter.ID BattleCharacterID { get { return this.m_eBattleCharacterID; } }

	[UnityEngine.SerializeField, InspectorReadOnly]
    private App.DataTableBattleCharacter.ID m_eBattleCharacterID = App.DataTableBattleCharacter.ID.NONE;

	public UXBattleCharacterRingTargetDatum( int _nIdx,
		IUXBattleCharacterRingTargetDatumOwner _owner,
		App.DataTableBattleCharacter.ID _eBattleCharacterID
		)
	{
        m_index = _nIdx;
        m_owner = _owner;

        m_eBattleCharacterID = _eBattleCharacterID;
    }

	/// <summary>
	/// Drops the owner link so the datum no longer refers back to the ring master.
	/// </summary>
	public void Dispose()
	{
		m_owner = null;
	}
}

public class UXHBattleCharacterRingMaster : IDisposable, IUXBattleCharacterRingTargetDatumOwner
{
	[UnityEngine.SerializeField, InspectorReadOnly]
	private UXRingMaster<UXBattleCharacterRingTargetDatum> m_targetRingMaster;

	private ChapterHome m_chapterHome;
	/// <summary>
	/// Optional callback for a newly chosen character; may stay null.
	/// </summary>
	private Action<App.DataTableBattleCharacter.ID> m_onSelectCharacterAction;
	/// <summary>
	/// Kept in a field so Dispose can remove the same listener the constructor added.
	/// </summary>
	private Action<App.DataTableBattleCharacter.ID> m_onActiveCharacterChangedAction;

	public UXRingMaster<UXBattleCharacterRingTargetDatum> TargetRingMaster { get { return ( m_targetRingMaster ); } }

	public UXHBattleCharacterRingMaster(
        UXPanel _panel,
        ChapterHome _chapterHome,
		UXRingInputController.CycleMethod _eCycleMethod,
		Action<App.DataTableBattleCharacter.ID> _onSelectCharacterAction = null
		)
	{
		m_chapterHome = _chapterHome;
		m_onSelectCharacterAction = _onSelectCharacterAction;

		var battleCharacterIDList = _chapterHome.BattleCharacterIDList;
		// Element i holds battleCharacterIDList[i], so a datum's Index equals its position in the
		// list.
		var _targetRingItemData = new UXBattleCharacterRingTargetDatum[battleCharacterIDList.Count];
		for( var _nIdx = 0; _nIdx < _targetRingItemData.Length; ++_nIdx )
		{
			_targetRingItemData[_nIdx] = new UXBattleCharacterRingTargetDatum( _nIdx, _owner: this, _eBattleCharacterID: battleCharacterIDList[_nIdx] );
		}

		m_targetRingMaster = new UXRingMaster<UXBattleCharacterRingTargetDatum>( _targetRingItemData, _panel.gameObject, _panel, null, null, false );
		m_targetRingMaster.InputController.SetCycleMethodActive( _eCycleMethod, true );

		// The ring starts on the active character's element, or on the first element if the active
		// character is not in the list.
		var _nStartIdx = 0;
		// For example, with list [A, B, C] and B active, the loop stops at index 1; with no match
		// it stays 0.
		for( var _nIdx = 0; _nIdx < _targetRingItemData.Length; ++_nIdx )
		{
			if( _targetRingItemData[_nIdx].BattleCharacterID == _chapterHome.ActiveCharacterID ) { _nStartIdx = _nIdx; break; }
		}
		m_targetRingMaster.SetSelectedElementSilent( _nStartIdx );

		m_onActiveCharacterChangedAction = ( App.DataTableBattleCharacter.ID _eActiveCharacterID ) =>
			{
				// -1 stays only when the new active ID is not in the list, which logs an error and
				// leaves the selection unchanged.
				var _nActiveElementIdx = -1;
				foreach( var _name in _targetRingItemData )
				{
					if( _name.BattleCharacterID == _eActiveCharacterID )
					{
						_nActiveElementIdx = _name.Index;
						break;
					}
				}
				if( -1 == _nActiveElementIdx )
				{
					Debug.LogError( string.Format( "Missing index for _eActiveCharacterID: {0}!", _eActiveCharacterID ) );
					return;
				}

				m_targetRingMaster.SetSelectedElementSilent( _nActiveElementIdx );

				return;
			};
		_chapterHome.OnActiveCharacterChanged.AddListener( m_onActiveCharacterChangedAction.Invoke );
	}

	public void OnSelectCharacter( App.DataTableBattleCharacter.ID _eBattleCharacterID )
	{
		// After Dispose the ring is null, so late selections are ignored.
		if( null == m_targetRingMaster ) { return; }

		// Choosing the character that is already active does not fire the callback.
		if( _eBattleCharacterID == m_chapterHome.ActiveCharacterID ) { return; }

		m_onSelectCharacterAction?.Invoke( _eBattleCharacterID );
	}

	//
	// Native / Internal Events
	//

	public void Dispose()
	{
		// Each field is checked and then nulled, so a second Dispose call does nothing.
		if( null != m_targetRingMaster )
		{
			m_targetRingMaster.Dispose();
			m_targetRingMaster = null;
		}

		if( null != m_chapterHome && null != m_onActiveCharacterChangedAction )
		{
			m_chapterHome.OnActiveCharacterChanged.RemoveListener( m_onActiveCharacterChangedAction.Invoke );
		}
		m_onActiveCharacterChangedAction = null;

		m_chapterHome = null;
	}
}
