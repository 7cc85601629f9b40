/*
 * Holds the settings and flags shared by all save slots: the chosen language, which DLC
 * entitlement dialogs were shown, which trophies were recorded as a backup, and whether the game
 * was played before. The two ID collections are kept in HashSets for lookups, but Unity serializes
 * only the SerializeField arrays. OnBeforeSerialize copies each set into its array, and
 * OnAfterDeserialize rebuilds the sets and drops the arrays. The nested ImportBackupSet snapshots
 * the language, the DLC dialog flags and the played-before flag, and can write them back onto
 * another instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace App
{
	[System.Serializable]
	public sealed class CommonSaveData : Rensaren.Core.SaveDataBase
										 , ISerializationCallbackReceiver
	{
		#region Collection Members

		/// <summary>
		/// Stored as an int so it serializes directly. ActiveLanguage converts it to and from the
		/// enum.
		/// </summary>
		[SerializeField] private int m_language;

		[SerializeField] private DataTableDLCEntitlement.ID[]	m_dlcEntitlementDialogsShownArray;
		private HashSet<DataTableDLCEntitlement.ID>				m_dlcEntitlementDialogsShownSet;

		[SerializeField] private DataTableTrophy.ID[]	m_trophiesReceivedArray;
		private HashSet<DataTableTrophy.ID>				m_trophiesReceivedSet;

		[SerializeField] private bool m_hasPlayedBefore;

		#endregion Collection Members

		#region Interface

		public AppConsts.Options.Language ActiveLanguage
		{
			get { return (AppConsts.Options.Language)m_language; }
			// Writes outside 0..4 are pinned: a value cast from 7 is stored as 4, and -1 is stored
			// as 0. The getter casts back with no check.
			set { m_language = Mathf.Clamp( (int)value, 0, 4 ); }
		}

		/// <summary>
		/// Passing false removes the ID. Adding an ID twice, or removing one that is absent,
		/// changes nothing, because HashSet ignores both.
		/// </summary>
		public void SetDLCEntitlementDialogsShown( DataTableDLCEntitlement.ID _eDLCEntitlementID, bool _bIsShown = true )
		{
			if( _bIsShown )
				m_dlcEntitlementDialogsShownSet.Add( _eDLCEntitlementID );
			else
				m_dlcEntitlementDialogsShownSet.Remove( _eDLCEntitlementID );
		}

		public bool AreDLCEntitlementDialogsShown( DataTableDLCEntitlement.ID _eDLCEntitlementID )
		{
			return  m_dlcEntitlementDialogsShownSet.Contains( _eDLCEntitlementID );
		}

		public void SetBackupTrophyReceived( DataTableTrophy.ID _eTrophyID, bool _bIsShown = true )
		{
			if( _bIsShown )
				m_trophiesReceivedSet.Add( _eTrophyID );
			else
				m_trophiesReceivedSet.Remove( _eTrophyID );
		}

		public bool IsBackupTrophyReceived( DataTableTrophy.ID _eTrophyID )
		{
			return  m_trophiesReceivedSet.Contains( _eTrophyID );
		}

		public bool HasPlayedBefore{ get{ return m_hasPlayedBefore; } set{ m_hasPlayedBefore = value; } }

		#endregion Interface

		#region Import / Export

		public ImportBackupSet CreateImportBackupSet()
		{
			return ImportBackupSet.ImportFrom( this );
		}

		/// <summary>
		/// The snapshot leaves out the trophy set. Its DLC set is a new HashSet, so later changes
		/// to the source do not reach the snapshot.
		/// </summary>
		public class ImportBackupSet
		{
			private int m_language;

			private HashSet<DataTableDLCEntitlement.ID> m_dlcEntitlementDialogsShownSet;

			private bool m_hasPlayedBefore;

			private ImportBackupSet( CommonSaveData _commonSaveData )
			{
				UnityEngine.Debug.Log( "Creating ImportBackupSet for CommonSaveData..." );

				// With a null source the fields keep their defaults: language 0, the set null, and
				// the flag false.
				if( _commonSaveData == null )
					return;

				m_language = _commonSaveData.m_language;
				UnityEngine.Debug.Log( string.Format( "m_language: {0}", m_language ) );

				m_dlcEntitlementDialogsShownSet = new HashSet<DataTableDLCEntitlement.ID>( _commonSaveData.m_dlcEntitlementDialogsShownSet );
				UnityEngine.Debug.Log( string.Format( "m_dlcEntitlementDialogsShownSet: {0}", m_dlcEntitlementDialogsShownSet ) );

				m_hasPlayedBefore = _commonSaveData.HasPlayedBefore;
				UnityEngine.Debug.Log( string.Format( "m_hasPlayedBefore: {0}", m_hasPlayedBefore ) );
			}

			public static ImportBackupSet ImportFrom( CommonSaveData _commonSaveData )
			{
				return new ImportBackupSet( _commonSaveData );
			}

			public void ExportTo( CommonSaveData _commonSaveData )
			{
				UnityEngine.Debug.Log( "Exporting ImportBackupSet to CommonSaveData..." );

				if( _commonSaveData == null )
					return;

				_commonSaveData.m_language = m_language;
				UnityEngine.Debug.Log( string.Format( "m_language: {0}", _commonSaveData.m_language ) );

				// A snapshot taken from null has no set, so an empty set is written instead and
				// the target never holds null.
				if( m_dlcEntitlementDialogsShownSet != null )
					_commonSaveData.m_dlcEntitlementDialogsShownSet = new HashSet<DataTableDLCEntitlement.ID>( m_dlcEntitlementDialogsShownSet );
				else
					_commonSaveData.m_dlcEntitlementDialogsShownSet = new HashSet<DataTableDLCEntitlement.ID>();
				UnityEngine.Debug.Log( "_commonSaveData.m_dlcEntitlementDialogsShownSet: " + string.Join( ",", _commonSaveData.m_dlcEntitlementDialogsShownSet ) );

				// Trophies are not in the snapshot, so the target's trophy set stays as it was.
				_commonSaveData.HasPlayedBefore = m_hasPlayedBefore;
				UnityEngine.Debug.Log( string.Format( "_commonSaveData.HasPlayedBefore: {0}", _commonSaveData.HasPlayedBefore ) );
			}
		}

		#endregion Import / Export

		#region Rensaren SaveDataBase Overrides

		public CommonSaveData() : base( "" )
		{

			m_language = 0;

			m_dlcEntitlementDialogsShownSet = new HashSet<DataTableDLCEntitlement.ID>( new DataTableDLCEntitlement.EnumCompare() );
			m_trophiesReceivedSet = new HashSet<DataTableTrophy.ID>( new DataTableTrophy.EnumCompare() );

			m_hasPlayedBefore = false;
		}

		#region ISerializationCallbackReceiver Implementation

		public void OnBeforeSerialize()
		{
			// The arrays are rebuilt at the sets' sizes on every serialization, so an empty set
			// gives an empty array rather than null.
			m_dlcEntitlementDialogsShownArray = new DataTableDLCEntitlement.ID[m_dlcEntitlementDialogsShownSet.Count];
			m_dlcEntitlementDialogsShownSet.CopyTo( m_dlcEntitlementDialogsShownArray );

			m_trophiesReceivedArray = new DataTableTrophy.ID[m_trophiesReceivedSet.Count];
			m_trophiesReceivedSet.CopyTo( m_trophiesReceivedArray );
		}

		/// <summary>
		/// A missing array is read as an empty set. The arrays are then cleared, so the sets are
		/// the only live copy until the next OnBeforeSerialize.
		/// </summary>
		public void OnAfterDeserialize()
		{
			if( m_dlcEntitlementDialogsShownArray != null )
				m_dlcEntitlementDialogsShownSet = new HashSet<DataTableDLCEntitlement.ID>( m_dlcEntitlementDialogsShownArray );
			else
				m_dlcEntitlementDialogsShownSet = new HashSet<DataTableDLCEntitlement.ID>();
			m_dlcEntitlementDialogsShownArray = null;

			if( m_trophiesReceivedArray != null )
				m_trophiesReceivedSet = new HashSet<DataTableTrophy.ID>( m_trophiesReceivedArray );
			else
				m_trophiesReceivedSet = new HashSet<DataTableTrophy.ID>();
			m_trophiesReceivedArray = null;
		}

		#endregion ISerializationCallbackReceiver Implementation

		#endregion Rensaren SaveDataBase Overrides
	}
}
