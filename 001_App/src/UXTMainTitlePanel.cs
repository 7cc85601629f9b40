/*
 * Runs the title screen as a slave panel of a ChapterTitle master: it shows a localized title
 * image and texts, plays one random intro voice line, lets the D-pad cycle a target language
 * through a ring, and advances on any other button or a left click. AsyncInit builds all of this
 * and collects unlock-dialog texts for owned DLC entitlements whose dialogs were not yet shown,
 * and a pop-up sequence manager plays them once the show animation ends. Each close goes through
 * CloseAndQueueEndpointAction, so OnCloseCompleted knows whether to move to the next panel or
 * follow an activity game intent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using App.Core;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using App;

public sealed class UXTMainTitlePanel
: UXSlavePanel
, IUXRelocalizablePanel
{
	/// <summary>
	/// Casts the master panel on every access, so this panel only works under a ChapterTitle
	/// master.
	/// </summary>
	private ChapterTitle ChapterTitleMaster => (ChapterTitle)this.MasterPanel;
	
	private const App.DataTableLocalizedAsset.ID c_eTitleImageID = App.DataTableLocalizedAsset.ID.TitleImage;
	
	/// <summary>
	/// Null until AsyncInit; its filter admits only the title image ID, so it holds that one sprite
	/// per language.
	/// </summary>
	private DataTableLocalizedAssetManager< Sprite, App.DataTableLocalizedAsset.ID > m_titleSpriteManager = null;
	
	[SerializeField] private UXFormattedImage m_titleImage = null;
	[SerializeField] private UXDataTableText m_copyrightText = null;
	[SerializeField] private UXDataTableText m_pressAnyButtonText = null;
	
	/// <summary>
	/// Captured on each show; Advance compares it with the selected language to decide whether the
	/// localization has to be refreshed elsewhere.
	/// </summary>
	private AppConsts.Options.Language m_eTargetLanguageOnShowStart = AppConsts.Options.Language.Select;
	private AppConsts.Options.Language m_eSelectedTargetLanguage = AppConsts.Options.Language.Select;
	
	[SerializeField] private UXFormattedText m_languageNameText = null;
	/// <summary>
	/// Built in code by AsyncInit rather than assigned in the inspector; the serialized field only
	/// exposes it for viewing.
	/// </summary>
	[SerializeField, InspectorReadOnly] private UXLanguageRingMaster m_languageRingMaster = null;
	[SerializeField] private UXTLanguageSelectorAnimator m_languageSelectorAnimator = null;
	
	/// <summary>
	/// Tells OnCloseCompleted what to do after the close animation; Nothing is the idle value, and
	/// finishing a close with it logs an error.
	/// </summary>
	public enum eEndpointAction
	{
		Nothing,
		Advance,
		ActivityGameIntent,
	}
	
	/// <summary>
	/// Stays true for the life of this panel, so the intro voice plays on the first show only, not
	/// on later re-shows.
	/// </summary>
	private bool m_bPlayedIntroVoice = false;
	private List< App.DataTableVoicedStatement.ID > m_voicedStatementIDList = null;
	
	#region Localization Reflection
	
	public bool IsLocalizationDirty { get; set; }
	
	/// <summary>
	/// Fonts are overridden first, then the sprite manager must finish reloading before the title
	/// sprite is read again; the two data-table texts then re-resolve their IDs in the new
	/// language.
	/// </summary>
	public async UniTask RequestRelocalize( CancellationToken _cancellationToken )
	{
		CartridgeBase< PersistentUIControllerGF > . Instance
		. FontLanguageController
		. RequestApplyFontOverrideToHierarchySection( this.transform, false, true );
		
		await m_titleSpriteManager.RequestRelocalize( _cancellationToken );
		ReflectTitleImage();
		
		m_copyrightText.RequestRefreshTextFromID();
		m_pressAnyButtonText.RequestRefreshTextFromID();
	}
	
	private void ReflectTitleImage()
	{
		m_titleImage.Sprite = m_titleSpriteManager.GetAsset( c_eTitleImageID );
	}
	
	/// <summary>
	/// Set by the language ring whenever an element becomes selected; only the label changes here,
	/// and nothing is applied until Advance.
	/// </summary>
	public AppConsts.Options.Language TargetLanguage
	{
		set
		{
			m_eSelectedTargetLanguage = value;
			m_languageNameText.SetTextBasic( AppConsts.Options.LanguageData[ m_eSelectedTargetLanguage ] . UniversalName );
		}
	}
	
	public void RequestStartPivotAnimation( bool _bIsPositive )
	{
		m_languageSelectorAnimator.StartPivotAnimation( _bIsPositive );
		UXSEPlayer.Play( UXSEPlayer.eSE.ChangeValue );
	}
	
	#endregion
	
	#region Inputs
	
	private eEndpointAction QueuedAction { get; set; } = eEndpointAction.Nothing;
	
	/// <summary>
	/// Also toggles the ring's own input handling, so the D-pad stops cycling languages while panel
	/// input is off; the null checks cover the time before AsyncInit and after DoDispose.
	/// </summary>
	public override bool AllowInput
	{
		set
		{
			base.AllowInput = value;
			if( m_languageRingMaster != null && m_languageRingMaster . TargetRingMaster != null )
			{
				m_languageRingMaster . TargetRingMaster . EnableInputControl = value;
			}
		}
	}
	
	/// <summary>
	/// False until AsyncInit has created the pop-up manager, and false while a DLC pop-up sequence
	/// runs, so the title cannot be skipped past those dialogs.
	/// </summary>
	public override bool AllowInputOnInitComplete => m_popUpSequenceManager == null ? false : ! m_popUpSequenceManager.IsInPopUpSequence;
	
	protected override void DoOnShowStart()
	{
		base.DoOnShowStart();
		
		// Both start equal, so Advance sees a change only if the ring selected another language
		// during this showing.
		m_eSelectedTargetLanguage = m_eTargetLanguageOnShowStart = ChapterTitleMaster.TargetLanguage;
		
		if( ! m_bPlayedIntroVoice )
		{
			ChapterTitleMaster.RequestRandomVoicedStatement( m_voicedStatementIDList, bIsPredefinedStoryAudibleStatement: true, bIsExternalAudibleStatement: true );
			m_bPlayedIntroVoice = true;
		}
	}
	
	protected override void OnEndAnim()
	{
		base.OnEndAnim();
		
		// The DLC dialogs start only once the show animation is done, after the fixed pre-dialog
		// delay the manager was given.
		m_popUpSequenceManager.CheckStartPopUpSequence();
	}
	
	public override void RefreshHelpBarProfile()
	{
		PersistentUIControllerGF.ObjectInstance.IsHelpBarVisible = false;
	}
	
	private void CloseAndQueueEndpointAction( eEndpointAction _eQueuedAction )
	{
		QueuedAction = _eQueuedAction;
		Close();
	}
	
	/// <summary>
	/// An activity game intent forces a close as soon as no dialog is open; the Nothing check stops
	/// a second close from being queued on later ticks while the first is still closing, and base
	/// ticking is skipped on that frame.
	/// </summary>
	protected override void OnDeltaTick( float _fDeltaTick )
	{
		if(
			! CartridgeBase< PersistentUIControllerGF > . Instance.PersistentUIController.IsAnyDialogOpen
		 &&
			CartridgeBase< PlatformSpecificGF > . Instance.GenericManager.HasStartFromActivityGameIntent
		 &&
			QueuedAction == eEndpointAction.Nothing
		)
		{
			CloseAndQueueEndpointAction( eEndpointAction.ActivityGameIntent );
		}
		else
		{
			base.OnDeltaTick( _fDeltaTick );
		}
	}
	
	/// <summary>
	/// Advance switches the master to panel index 1; the reset to Nothing lets the next showing
	/// queue a fresh action.
	/// </summary>
	protected override void OnCloseCompleted()
	{
		base.OnCloseCompleted();
		
		switch( QueuedAction )
		{
		case eEndpointAction.Advance:                ChapterTitleMaster.RequestChangeActivePanel( 1 );              break;
		case eEndpointAction.ActivityGameIntent:     ChapterTitleMaster.RequestAdvanceChapterFromActivityGameIntent();      break;
		default:
			Debug.LogError( $"Close completed with unsupported QueuedAction: {QueuedAction}!" );
			break;
		}
		
		QueuedAction = eEndpointAction.Nothing;
	}
	
	protected override System.Action OnCustomInputAction => OnCustomInput;
	
	/// <summary>
	/// D-pad presses are excluded because the ring reads them; any D-pad direction in a frame
	/// blocks advancing, even when another button is pressed in that same frame.
	/// </summary>
	private void OnCustomInput()
	{
		GFCInput instance = CartridgeBase< GFCInput > . Instance;
		
		if(
			!
			( 
				instance.ButtonDown( GFCInput.ButtonType.PadDown )
			 || instance.ButtonDown( GFCInput.ButtonType.PadUp )
			 || instance.ButtonDown( GFCInput.ButtonType.PadRight )
			 || instance.ButtonDown( GFCInput.ButtonType.PadLeft )
			)
		)
		{
			if( instance . AnyButtonDown() || instance . MouseButtonDown( GFCInput.MouseButtonType.Left ) )
			{
				Advance();
			}
		}
	}
	
	/// <summary>
	/// When the language changed, this panel, the master's save-data select panel and the
	/// persistent UI are all flagged, and the common save data is flushed so the new language is
	/// stored.
	/// </summary>
	private void Advance()
	{
		if( m_eSelectedTargetLanguage != m_eTargetLanguageOnShowStart )
		{
			IsLocalizationDirty = true;
			ChapterTitleMaster.SaveDataSelectPanel.IsLocalizationDirty = true;
			CartridgeBase< PersistentUIControllerGF > . Instance.IsLocalizationDirty = true;
			CartridgeBase< SaveDataOrganizer > . Instance.RequestFlushCommonData();
		}
		
		UXSEPlayer.Play( UXSEPlayer.eSE.OK );
		CloseAndQueueEndpointAction( eEndpointAction.Advance );
	}
	
	#endregion
	
	protected override Func< CancellationToken, UniTask > AsyncInitFunc { get { return this.AsyncInit; } }
	
	private UXMenuPanelPopUpSequenceManager m_popUpSequenceManager = null;
	
	private const float c_fPreDialogSequenceDelaySecs = 1.0f;
	
	/// <summary>
	/// Order matters: the texts are created first, the title image waits for the sprite manager,
	/// and the pop-up manager is created last so AllowInputOnInitComplete stays false until
	/// everything exists.
	/// </summary>
	private async UniTask AsyncInit( CancellationToken _cancellationToken )
	{
		m_copyrightText.Create();
		m_pressAnyButtonText.Create();
		
		m_titleSpriteManager = new DataTableLocalizedAssetManager< Sprite, App.DataTableLocalizedAsset.ID >
		(
			( App.DataTableLocalizedAsset.ID _eID ) => c_eTitleImageID == _eID,
			( App.DataTableLocalizedAsset.ID _eID ) => _eID
		);
		
		// Polls every Update until the manager reports it has finished initializing; passing a
		// default token means cancelling the caller's token does not stop this wait.
		await UniTask.WaitUntil( () => m_titleSpriteManager.IsAsyncInit, PlayerLoopTiming.Update, default( CancellationToken ) );
		
		m_titleImage.Create();
		ReflectTitleImage();
		
		m_languageNameText.Create();
		m_languageRingMaster = new UXLanguageRingMaster( this, ChapterTitleMaster, UXRingInputController.CycleMethod.DPadHorizontal );
		
		m_languageSelectorAnimator.Create();
		
		// Accepts every speaker and keeps only the statements flagged as selectable on the title
		// screen; DoOnShowStart picks from this list.
		m_voicedStatementIDList = DataTableExtensions.GenerateBattleCharacterGroupVoicedStatementList
		(
			( App.DataTableBattleCharacter.ID eSpeakerBattleCharacterID ) => true,
			( App.DataTableVoicedStatement.DataPack statementDatum ) => statementDatum.isTitleScreenSelectable
		);
		
		App.DataTableDLCEntitlement dlcEntitlementTable = CartridgeBase< App.Core.DataTable > . Instance . GetTable< App.DataTableDLCEntitlement >();
		PlatformSpecificManager platformManager = CartridgeBase<App.Core.PlatformSpecificGF> . Instance . GenericManager;
		App.CommonSaveData commonSaveData = CartridgeBase< SaveDataOrganizer > . Instance . CommonSaveData;
		
		// Sorting by the table's index field sets the order in which dialogs appear, whatever the
		// enum order is.
		List< App.DataTableDLCEntitlement.ID > sortedEntitlementIDList =
			EnumUtils.GetValues< App.DataTableDLCEntitlement.ID >()
			. OrderBy ( eID => dlcEntitlementTable.Data(eID).index )
			. ToList();
		
		List< App.DataTableText.ID > popUpTextIDs = new List< App.DataTableText.ID >( sortedEntitlementIDList.Count );
		
		foreach( App.DataTableDLCEntitlement.ID eEntitlementID in sortedEntitlementIDList )
		{
			if( platformManager.HasDLCEntitlement( eEntitlementID ) && ! commonSaveData.AreDLCEntitlementDialogsShown( eEntitlementID ) )
			{
				App.DataTableDLCEntitlement.DataPack entitlement = dlcEntitlementTable.Data( eEntitlementID );
				// Each entitlement offers two unlock-dialog slots; NONE entries are skipped, and a
				// text shared by two entitlements is queued once, e.g. A→{T,NONE} and B→{T,U}
				// yields [T,U].
				for( int i = 0; i < 2; ++ i )
				{
					App.DataTableText.ID eTextID = entitlement . GetUnlockDialog(i);
					if( App.DataTableText.ID.NONE != eTextID && ! popUpTextIDs . Contains(eTextID) )
					{
						popUpTextIDs . Add(eTextID);
					}
				}
				// An entitlement is marked shown here, before its dialogs actually play, and even
				// if both of its slots were NONE.
				commonSaveData.SetDLCEntitlementDialogsShown( eEntitlementID, true );
			}
		}
		
		// The flush happens only when at least one dialog text was collected.
		if( popUpTextIDs.Count != 0 )
			CartridgeBase< SaveDataOrganizer > . Instance . RequestFlushCommonData();
			
		m_popUpSequenceManager = UXMenuPanelPopUpSequenceManager.FactoryCreate( this, popUpTextIDs, c_fPreDialogSequenceDelaySecs );
		
		sortedEntitlementIDList?.Clear();
	}
	
	/// <summary>
	/// Each member is disposed and nulled, with the null checks allowing a partly initialized
	/// panel; base disposal runs last.
	/// </summary>
	protected override void DoDispose()
	{
		if( m_popUpSequenceManager != null )
		{
			m_popUpSequenceManager.Dispose();
			m_popUpSequenceManager = null;
		}
		
		if( m_voicedStatementIDList != null )
		{
			m_voicedStatementIDList.Clear();
			m_voicedStatementIDList = null;
		}
		
		if( null != m_languageSelectorAnimator )
		{
			m_languageSelectorAnimator.Dispose();
			m_languageSelectorAnimator = null;
		}
		
		if( m_languageRingMaster != null )
		{
			m_languageRingMaster.Dispose();
			m_languageRingMaster = null;
		}
		
		if( null != m_languageNameText )
		{
			m_languageNameText.Dispose();
			m_languageNameText = null;
		}
		
		if( null != m_titleImage )
		{
			m_titleImage.Dispose();
			m_titleImage = null;
		}
		
		if( m_titleSpriteManager != null )
		{
			m_titleSpriteManager.Dispose();
			m_titleSpriteManager = null;
		}
		
		if( null != m_pressAnyButtonText )
		{
			m_pressAnyButtonText.Dispose();
			m_pressAnyButtonText = null;
		}
		
		if( null != m_copyrightText )
		{
			m_copyrightText.Dispose();
			m_copyrightText = null;
		}
		
		base.DoDispose();
	}
	
	/// <summary>
	/// One language entry in the ring: it is always selectable, the setter is ignored, and becoming
	/// selected forwards its language to the owning ring master.
	/// </summary>
	[Serializable]
	private class UXLanguageRingMasterDatum
	: IRingElement
	, IDisposable
	{
		private int m_index = 0;
		private UXLanguageRingMaster m_owner = null;
		
		[InspectorReadOnly, SerializeField] private AppConsts.Options.Language m_eLanguage = AppConsts.Options.Language.Select;
		
		public UXLanguageRingMasterDatum( int _nIdx, UXLanguageRingMaster _owner, AppConsts.Options.Language _eLanguage )
		{
			m_index = _nIdx;
			m_owner = _owner;
			m_eLanguage = _eLanguage;
		}
		
		public void InitAsRingElement( IRingMaster _ringMaster, int _nElementIdx )
		{}
		
		public int Index => m_index;
		
		public bool Selectable
		{
			get { return true; }
			set {}
		}
		
		/// <summary>
		/// Only selection is forwarded; deselection does nothing because the newly selected entry
		/// reports itself.
		/// </summary>
		public bool Selected
		{
			set
			{
				if( value )
					m_owner.SetSelected(m_eLanguage);
			}
		}
		
		public AppConsts.Options.Language Language { get { return m_eLanguage; } }
		
		public void Dispose()
		{
			m_owner = null;
		}
	}
	
	/// <summary>
	/// Wraps a UXRingMaster with one entry per language except Select, in enum order, and relays
	/// each selection to the master and the panel.
	/// </summary>
	private class UXLanguageRingMaster
	: IDisposable
	{
		[InspectorReadOnly, SerializeField] private UXRingMaster< UXLanguageRingMasterDatum > m_targetRingMaster = null;
		
		public UXRingMaster< UXLanguageRingMasterDatum > TargetRingMaster => m_targetRingMaster;
		
		private ChapterTitle m_chapterTitle = null;
		private UXTMainTitlePanel m_panel = null;
		
		public UXLanguageRingMaster( UXTMainTitlePanel _panel, ChapterTitle _chapterTitle, UXRingInputController.CycleMethod _eCycleMethod )
		{
			m_chapterTitle = _chapterTitle;
			m_panel = _panel;
			
			AppConsts.Options.Language[] languageArray = EnumUtils.GetValues< AppConsts.Options.Language >().Where( eLanguage => AppConsts.Options.Language.Select != eLanguage ).ToArray();
			UXLanguageRingMasterDatum[] ringDataArray = new UXLanguageRingMasterDatum[ languageArray.Length ];
			
			for( int i = 0; i < ringDataArray.Length; ++ i )
			{
				ringDataArray[i] = new UXLanguageRingMasterDatum( i, this, languageArray[i] );
			}
			
			PlatformSpecificManager platformManager = CartridgeBase< PlatformSpecificGF > . Instance . GenericManager;
			// Platform language reflection is off while the ring is built and its initial index is
			// set, and is turned back on afterwards.
			platformManager.AllowReflectLanguageChange = false;
			AppConsts.Options.Language eInitialLanguage = m_chapterTitle.TargetLanguage;
			
			m_targetRingMaster = new UXRingMaster< UXLanguageRingMasterDatum >( ringDataArray, _panel.gameObject, _panel );
			
			m_targetRingMaster.InputController.SetCycleMethodActive( _eCycleMethod, true );
			
			// The language's numeric value is used as the ring index, which is correct only when
			// each language's value equals its position in the array built above with Select
			// removed.
			m_targetRingMaster.SelectedElementIndex = (int)eInitialLanguage;
			
			platformManager.AllowReflectLanguageChange = true;
		}
		
		/// <summary>
		/// The chapter master and the panel label update on every selection; the pivot animation
		/// and sound run only for Advance or Regress causes, positive for Advance, so other causes
		/// such as the initial index set stay silent.
		/// </summary>
		public void SetSelected( AppConsts.Options.Language _eLanguage )
		{
			m_chapterTitle.TargetLanguage = _eLanguage;
			m_panel.TargetLanguage = _eLanguage;
			
			if( m_targetRingMaster != null )
			{
				var eChangedCause = m_targetRingMaster.changedEventCause;
				if(
					UXRingMaster< UXLanguageRingMasterDatum >.ChangedEventCause.Advance == eChangedCause
				 ||
					UXRingMaster< UXLanguageRingMasterDatum >.ChangedEventCause.Regress == eChangedCause
				)
				{
					bool bIsPositive = UXRingMaster< UXLanguageRingMasterDatum >.ChangedEventCause.Advance == eChangedCause;
					m_panel.RequestStartPivotAnimation( bIsPositive );
				}
			}
		}
		
		public void Dispose()
		{
			m_panel = null;
			m_chapterTitle = null;
			
			if( m_targetRingMaster != null )
			{
				m_targetRingMaster.Dispose();
				m_targetRingMaster = null;
			}
		}
	}
}
