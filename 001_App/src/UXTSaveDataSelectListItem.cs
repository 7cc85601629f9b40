/*
 * Shows one save slot row: a title built from the logical slot index, and then either a new-file
 * marker or the progress percentage and last-played date. IsNewFile switches between these two
 * groups, and each label is refreshed whenever its group becomes visible. Child texts are created
 * in OnCreate and released in DoDispose.
 */
using UnityEngine;
using App.Core;
using Rensaren.GameFrame;
using App;

public class UXTSaveDataSelectListItem
: UXListItem
{
	[SerializeField] private UXFormattedText m_titleText = null;
	
	[SerializeField] private GameObject m_progressParent = null;
	[SerializeField] private UXDataTableText m_progressLabelText = null;
	[SerializeField] private UXFormattedText m_progressValueText = null;
	
	[SerializeField] private GameObject m_lastPlayedDateParent = null;
	[SerializeField] private UXFormattedText m_lastPlayedDateValueText = null;
	
	[SerializeField] private GameObject m_newFileParent = null;
	[SerializeField] private UXDataTableText m_newFileText = null;
	
	/// <summary>
	/// Formats the localized title with the display slot number, not with the logical index.
	/// </summary>
	public void SetTitleTextFromIndex( int _nIdx )
	{
		m_titleText.SetTextFormatted( 
			App.DataTableText.ID.SaveDataSelect_Title.GetLocalizedText(),
			UXTSaveDataSelectPanel.LogicalSaveSlotToDisplaySaveSlot( _nIdx )
		);
	}
	
	/// <summary>
	/// Showing the group re-resolves the label text so it matches the current language.
	/// </summary>
	private bool IsProgressActive
	{
		get { return m_progressParent . activeSelf; }
		set
		{
			m_progressParent.SetActive( value );
			if( value )
				m_progressLabelText.RequestRefreshTextFromID();
		}
	}
	
	public void SetProgressValue( int _nPercentage )
	{
		m_progressValueText.SetTextFormatted( 
			App.DataTableText.ID.SaveDataSelect_ProgressValue.GetLocalizedText(),
			_nPercentage
		);
	}
	
	private bool IsLastPlayedDateActive
	{
		get { return m_lastPlayedDateParent . activeSelf; }
		set { m_lastPlayedDateParent.SetActive( value ); }
	}
	
	public void SetLastPlayedDate( System.DateTime _dateTime )
	{
		m_lastPlayedDateValueText.SetDateFormatted( _dateTime );
	}
	
	private bool IsNewFileActive
	{
		get { return m_newFileParent . activeSelf; }
		set
		{
			m_newFileParent.SetActive( value );
			if( value )
				m_newFileText.RequestRefreshTextFromID();
		}
	}
	/// <summary>
	/// Exclusive switch: a new file shows only its marker, and any other slot shows progress and
	/// date while the marker is hidden.
	/// </summary>
	public bool IsNewFile
	{
		set
		{
			IsNewFileActive = value;
			IsProgressActive = ! value;
			IsLastPlayedDateActive = ! value;
		}
	}
	
	protected override void OnCreate()
	{
		base.OnCreate();
		
		m_titleText.Create();
		m_progressLabelText.Create();
		m_progressValueText.Create();
		m_lastPlayedDateValueText.Create();
		m_newFileText.Create();
	}
	
	/// <summary>
	/// The parent GameObjects are only unreferenced, not destroyed; only the text components are
	/// disposed.
	/// </summary>
	protected override void DoDispose()
	{
		base.DoDispose();
		
		if( null != m_titleText )
		{
			m_titleText.Dispose();
			m_titleText = null;
		}

		m_progressParent = null;
		
		if( null != m_progressValueText )
		{
			m_progressValueText.Dispose();
			m_progressValueText = null;
		}

		if( null != m_progressLabelText )
		{
			m_progressLabelText.Dispose();
			m_progressLabelText = null;
		}
		
		m_lastPlayedDateParent = null;
		
		if( null != m_lastPlayedDateValueText )
		{
			m_lastPlayedDateValueText.Dispose();
			m_lastPlayedDateValueText = null;
		}

		if( null != m_newFileText )
		{
			m_newFileText.Dispose();
			m_newFileText = null;
		}
		
		m_newFileParent = null;
	}
}
