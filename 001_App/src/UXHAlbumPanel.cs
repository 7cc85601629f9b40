/*
 * Album panel with two tabs, watched talk events and stills, kept in one multi-content list.
 * AsyncInit waits for the data table and save data, builds the still lists and the rows, and
 * creates the side pane. It then loads the fullscreen image window and prepares one
 * voiced-statement list per tab before setting the default tab. Selecting a row updates the window
 * and the pane. Confirming a row either starts a talk event or opens or refuses a still. Closing
 * stores an endpoint action that runs only once OnCloseCompleted fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using App;
using UnityEngine;

public sealed class UXHAlbumPanel : UXJKSMultiContentListPanel<UXHAlbumPanel.ContentType, UXHAlbumPanel.ListDatum>
{
	private const ChapterHomeCharacterController.CharacterLayoutMode c_eCharacterLayoutMode = ChapterHomeCharacterController.CharacterLayoutMode.None;

	#region Stills & Talk Events Sets

	//
	// Event Stills
	//

	private List<DataTableTalkEventStill.ID> m_unlockedEventStillList;

	//
	// Talk Events
	//

	private const DataTableTalkEvent.ID c_eFallbackUnlockedTalkEventID = DataTableTalkEvent.ID.Main00A;

	#endregion

	#region Characters

	/// <summary>
	/// Every still ID except NONE, sorted by table index. Still rows are built from it whether or
	/// not a still is unlocked. Its count is compared with the unlocked count to pick the statement
	/// filter.
	/// </summary>
	private List<DataTableTalkEventStill.ID> m_showStillIDList;

	#endregion

	#region UI Components

	/// <summary>
	/// Side pane that each row datum's OnSelected refreshes. It is shown in DoOnShowStart and
	/// hidden in DoOnHide.
	/// </summary>
	[SerializeField]
	private UXHAlbumPane m_albumTalkEventPane;

	// this controls the sequence of display statements we play when landing the Album panel, one list per Content Type.
	private List<DataTableVoicedStatement.ID>[] m_displayStatementIDListForContentArray;

	[SerializeField]
	private UnityEngine.AddressableAssets.AssetReference m_fullscreenImageWindowAssetReference;
	/// <summary>
	/// Loads the window asset under ChapterHome's pop-up hanger during AsyncInit, and is disposed
	/// after the window it produced.
	/// </summary>
	private ComponentInstanceSingleAssetLoader<UXHAlbumFullscreenImageWindow> m_fullscreenImageWindowLoader;
	private UXHAlbumFullscreenImageWindow m_fullscreenImageWindow;
	#endregion

	#region Misc Helpers

	/// <summary>
	/// Hard cast, so the master panel must be a ChapterHome or every access throws.
	/// </summary>
	private ChapterHome ChapterHomeMaster => (ChapterHome)MasterPanel;
	
	public static ChapterHomeCharacterController.CharacterLayoutMode CharacterLayoutMode =>
		ChapterHomeCharacterController.CharacterLayoutMode.None;

	/// <summary>
	/// Written by CloseAndQueueEndpointAction and read in OnCloseCompleted. A close with Nothing
	/// still queued reaches the error branch there.
	/// </summary>
	private eEndpointAction QueuedAction { get; set; }
	#endregion

	#region UI Event Responders

	protected override Action OnCancelInputAction => OnCancelInput;

	private void OnCancelInput()
	{
		CloseAndQueueEndpointAction(eEndpointAction.Back);
	}

	/// <summary>
	/// Linear search of the unlocked list, which AsyncInit fills before any row datum exists.
	/// </summary>
	public bool IsTalkEventStillUnlocked(DataTableTalkEventStill.ID _eStillID)
	{
		return m_unlockedEventStillList.Contains(_eStillID);
	}

	#endregion

	#region UI Helpers

	/// <summary>
	/// Sorts ascending by the table's index field. With indices 3 and 7 the comparer returns -4, so
	/// the index-3 still comes first.
	/// </summary>
	private static void SortStillIDList(List<DataTableTalkEventStill.ID> _stillIDList)
	{
		DataTableTalkEventStill stillTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableTalkEventStill>();
		_stillIDList.Sort((eX, eY) => stillTable.Data(eX).index - stillTable.Data(eY).index);
	}

	#endregion

	#region Multi-Content-Type Management

	protected override int ContentTypeCount => (int)ContentType.Count;
	public static int ContentTypeIntCount => (int)ContentType.Count;
	protected override ContentType DefaultContentType => ContentType.TalkEvent;

	protected override void DoOnSetContentTypeBeforeReplaceRowData(ContentType _eContentType)
	{
		// Each tab switch plays a fresh random statement for the new tab.
		base.DoOnSetContentTypeBeforeReplaceRowData(_eContentType);

		// play a default VoicedStatement for this Content Type again

		PlayDisplayStatement();
	}

	/// <summary>
	/// The switched list's selection (also on show, which sets the tab) is set without a change, so its row is announced for the pane.
	/// </summary>
	protected override void OnTabChanged(int _nTabIdx)
	{
		base.OnTabChanged(_nTabIdx);
		// Forces the selected row's OnSelected to run again so the pane and window match the newly
		// active list.
		ForceRefreshForSelectedIndex();
	}

	protected override void BuildRowDataForContentType(ContentType _eContentType,
		List<ListDatum> _contentTypeRowData)
	{
		DataTable dataTableSingleton = CartridgeBase<DataTable>.Instance;
		TalkEventProgress talkEventProgress = CartridgeBase<SaveDataOrganizer>.Instance.saveData.talkEventProgress;

		switch (_eContentType)
		{
			case ContentType.TalkEvent:
				var talkEventTable = dataTableSingleton.GetTable<DataTableTalkEvent>();
				// A talk event is listed only when it is not NONE, is flagged for the album, is
				// not a debug entry, and is watched in the save data.
				List<DataTableTalkEvent.ID> showEventIDList =
					EnumUtils.GetValues<DataTableTalkEvent.ID>().Where(eID =>
						DataTableTalkEvent.ID.NONE != eID &&
						talkEventTable.Data(eID).isDisplayedInAlbum &&
						!talkEventTable.Data(eID).isDebug &&
						talkEventProgress.IsTalkEventWatched(eID)).ToList();
				// Guarantees the list is never empty, so the talk-event tab always has at least
				// one row to select.
				if (showEventIDList.Count == 0)
				{
					Debug.LogWarning($"No talk events unlocked! Forcibly adding fallback: ${c_eFallbackUnlockedTalkEventID} to list...");
					showEventIDList.Add(c_eFallbackUnlockedTalkEventID);
				}

				showEventIDList.Sort((eX, eY) => talkEventTable.Data(eX).index - talkEventTable.Data(eY).index);

				// Row indices follow the sorted order, 0, 1, 2 and so on, and these become each
				// datum's DynamicIndex.
				int nNewIdx = 0;
				foreach (DataTableTalkEvent.ID eTalkEventID in showEventIDList)
				{
					_contentTypeRowData.Add(new TalkEventListDatum(nNewIdx++, this, eTalkEventID));
				}

				break;
			// Every still gets a row, locked ones included. The locked state is only shown when
			// the row is applied or selected.
			case ContentType.Still:
				int nNewStillIdx = 0;
				foreach (DataTableTalkEventStill.ID eStillID in m_showStillIDList)
				{
					_contentTypeRowData.Add(new StillListDatum(nNewStillIdx++, this, eStillID));
				}

				break;
			default:
				Debug.LogError($"Unsupported ContentType: {_eContentType}!");
				break;
		}
	}

	private UXHAlbumPane AlbumTalkEventPane => m_albumTalkEventPane;

	#endregion

	#region HelperTalk Management

	/// <summary>
	/// Listener on the window's refresh event that mirrors the window's loaded sprite into the
	/// pane's preview.
	/// </summary>
	private void ReflectImageWindowLoadedSpriteToAlbumPane()
	{
		AlbumTalkEventPane.SetPreviewImageSprite(m_fullscreenImageWindow.LoadedSprite);
	}

	private void PlayDisplayStatement()
	{
		// Plays nothing unless this panel is current, so the SetContentType call at the end of
		// AsyncInit stays silent when the panel is not yet in front.
		if (MasterPanel.CurrentPanel != this)
		{
			return;
		}

		// The array is indexed by the active tab, so it must already exist. AsyncInit builds it
		// before its closing SetContentType call.
		ChapterHomeMaster.RequestRandomVoicedStatement(m_displayStatementIDListForContentArray[(int)ActiveContentType], true, true);
	}

	#endregion

	#region Panel Lifecycle

	protected override void DoOnForceSkipAnims()
	{
		// When animations are skipped, copies the pane's requested visibility into its instant
		// flag.
		m_albumTalkEventPane.IsShowingInstant = m_albumTalkEventPane.IsShowing;
	}

	protected override void DoOnShowStart()
	{
		base.DoOnShowStart();

		ChapterHomeMaster.RequestChangeCharacterLayoutMode(ChapterHomeCharacterController.CharacterLayoutMode.None);

		// Every show resets the tab to the talk-event list.
		InternalTabField.SelectedTab  = (int)DefaultContentType;
		// The instant flag is cleared before the show request, so the pane animates in.
		m_albumTalkEventPane.IsShowingInstant = false;
		m_albumTalkEventPane.IsShowing = true;

		PlayDisplayStatement();
	}

	#region App Flow

	public enum eEndpointAction
	{
		Nothing,
		Back,
		AdvanceChapter,
	}

	private void CloseAndQueueEndpointAction(eEndpointAction _eQueuedAction)
	{
		// Back flushes the save and asks ChapterHome to change to panel 0 deferred. That change
		// only runs in OnCloseCompleted. AdvanceChapter just closes.
		QueuedAction = _eQueuedAction;

		if (QueuedAction == eEndpointAction.Back)
		{
			// explicit request to flush to disk; we're leaving this Panel
			CartridgeBase<SaveDataOrganizer>.Instance.RequestFlushLoadedSlotData();

			// trigger a Panel change; we'll complete the return there
			ChapterHomeMaster.RequestChangeActivePanelDeferred(0);
		}

		Close();
	}

	protected override void DoOnHide()
	{
		base.DoOnHide();

		m_albumTalkEventPane.IsShowing = false;
	}

	protected override void OnCloseCompleted()
	{
		base.OnCloseCompleted();

		// Acts only after the close has finished, so the next panel or chapter load does not
		// overlap this panel's exit.
		switch (QueuedAction)
		{
			case eEndpointAction.Back:
				// We're returning to generic ChapterHome
				ChapterHomeMaster.RequestExecuteDeferredChangePanel();
				break;
			case eEndpointAction.AdvanceChapter:
				// Advance Chapter; ChapterHome will still decide which chapter is prepped to load
				ChapterHomeMaster.RequestAdvanceChapter();
				break;
			default:
				Debug.LogError($"Close completed with unsupported QueuedAction: {QueuedAction}!");
				break;
		}
	}

	#endregion Panel Flow

	#endregion Panel Lifecycle

	#region ListItemInteractionResponder

	protected override void OnItemConfirmedImmediate(int _nIdx)
	{
		// Input is disabled until the confirm outcome finishes. The still paths re-enable it in
		// their callbacks. The talk-event path leaves it off because the panel closes.
		UXSEPlayer.Play(UXSEPlayer.eSE.OK);
		AllowInput = false;
	}

	protected override void OnItemConfirmed(int _nIdx)
	{
		ListDatum idxDatum = GetRowDatum(_nIdx);
		switch (ActiveContentType)
		{
			case ContentType.TalkEvent:
				var talkEventListDatum = idxDatum as TalkEventListDatum;
				// move to sequence
				ChapterHomeMaster.LockLoadIndependentTalkEventSequence(ChapterHome.EntryStateId.ReturnFromAlbumTalkEvent, talkEventListDatum.TalkEventID);
				CloseAndQueueEndpointAction(eEndpointAction.AdvanceChapter);
				break;
			case ContentType.Still:
				var stillListDatum = idxDatum as StillListDatum;
				
				// Remembers the current row so it is reselected after the pop-up or alert closes.
				int nReselectDatumIdx = SelectedIndex;
				if (IsTalkEventStillUnlocked(stillListDatum.TalkEventStillID))
				{
					// The window may have moved to another still while open. The callback finds
					// that still's row and reselects it, so leaving the window on the still at row
					// 5 after opening row 2 selects row 5.
					FullscreenImageWindow.PopUpForStillID(stillListDatum.TalkEventStillID, _ =>
					{
						DataTableTalkEventStill.ID eUpdatedStillID = FullscreenImageWindow.SelectedStillID;

						var listPerUpdatedStill = GetContentTypeData(ContentType.Still);
						// Falls back to the current selection when no row matches the window's
						// still.
						nReselectDatumIdx = SelectedIndex;
						foreach (StillListDatum scrollUnobstructedDataListItem in
						         listPerUpdatedStill)
						{
							if (scrollUnobstructedDataListItem != null && scrollUnobstructedDataListItem.TalkEventStillID == eUpdatedStillID)
							{
								nReselectDatumIdx = scrollUnobstructedDataListItem.DynamicIndex;
								break;
							}
						}

						AllowInput = true;
						SetScrollIndexWithoutSelectionSE(nReselectDatumIdx);
					});
				}
				else
				{
					// Locked stills show an alert instead. Confirming it restores input and the
					// row that was selected.
					CartridgeBase<PersistentUIControllerGF>.Instance.PersistentUIController.ShowAlert(
						DataTableText.ID.LockedStill_ErrorDialog.GetLocalizedText(),
						DataTableText.ID.General_Check.GetLocalizedText(), eConfirmSelection =>
						{
							AllowInput = true;
							SetScrollIndexWithoutSelectionSE(nReselectDatumIdx);
						});
				}

				break;
			default:
				Debug.LogError($"Unsupported ContentType: {ActiveContentType}!");
				break;
		}
	}

	#endregion ListItemInteractionResponder

	#region HelperTalk Request Responders

	public void RequestSelectTalkEventOnNextActive(DataTableTalkEvent.ID _eTalkEventID)
	{
		// Acts only while the talk-event tab is active. Otherwise the request is dropped.
		if (ContentType.TalkEvent != ActiveContentType)
		{
			return;
		}

		var talkEventListContent = GetContentTypeData(ContentType.TalkEvent);
		// Stays 0, the first row, when no row has the requested talk event.
		int nSelectOverrideIdx = 0;
		foreach (UXListDatum rowDatum in talkEventListContent)
		{
			var talkEventListItem = rowDatum as TalkEventListDatum;
			if (talkEventListItem != null && talkEventListItem.TalkEventID == _eTalkEventID)
			{
				nSelectOverrideIdx = talkEventListItem.DynamicIndex;
				break;
			}
		}

		SelectIndexOnShowStart = nSelectOverrideIdx;
	}

	#endregion HelperTalk Request Responders

	#region List

	public UXHAlbumFullscreenImageWindow FullscreenImageWindow => m_fullscreenImageWindow;

	#endregion List

	#region List Data

	/// <summary>
	/// Base for both row types. Apply copies DynamicIndex into the item and then calls the
	/// subclass's DoOnApply. Items that are not UXJKSCommonListItem are ignored.
	/// </summary>
	public abstract class ListDatum : UXListDatum
	{
		private UXHAlbumPanel m_master;
		protected UXHAlbumPanel Master => m_master;

		public ListDatum(int _nIndex, UXHAlbumPanel _master) : base(_nIndex)
		{
			m_master = _master;
		}

		protected abstract void DoOnApply(UXJKSCommonListItem _target);

		public sealed override void Apply(UXListItem _target)
		{
			UXJKSCommonListItem target = _target as UXJKSCommonListItem;
			if (null == target) { return; }

			target.Index = DynamicIndex;
			DoOnApply(target);
		}

		protected override void DoDispose()
		{
			// Drops the back-reference so a disposed datum no longer holds the panel.
			m_master = null;
		}
	}

	public sealed class TalkEventListDatum : ListDatum
	{
		private DataTableTalkEvent.ID m_eTalkEventID = DataTableTalkEvent.ID.NONE;

		public DataTableTalkEvent.ID TalkEventID => m_eTalkEventID;
		private DataTableTalkEvent.DataPack m_dataPack;

		public TalkEventListDatum(int _nIndex, UXHAlbumPanel _master, DataTableTalkEvent.ID _eTalkEventID) : base(
			_nIndex, _master)
		{
			m_eTalkEventID = _eTalkEventID;
			// The table row is looked up once here rather than on every Apply.
			m_dataPack = CartridgeBase<DataTable>.Instance.GetTable<DataTableTalkEvent>().Data(_eTalkEventID);
		}

		protected override void DoOnApply(UXJKSCommonListItem _target)
		{
			// Non-debug events show their localized title. Debug events show the raw enum name.
			if (!m_dataPack.isDebug)
			{
				var nameID = (DataTableText.ID)m_dataPack.titleTextID;
				_target.SetNameText(nameID.GetLocalizedText());
			}
			else
			{
				_target.SetNameText(m_eTalkEventID.ToString());
			}

			_target.IsBadgeActive = false; // no badges on these
		}

		public override void OnSelected()
		{
			// During a tab replacement only the pane is refreshed. The fullscreen window is not
			// asked to change.
			if (!Master.IsReplacingContentType)
			{
				Master.FullscreenImageWindow.RequestChangeEvent(m_eTalkEventID);
			}

			Master.AlbumTalkEventPane.RefreshForTalkEvent(m_eTalkEventID);
		}
	}

	public sealed class StillListDatum : ListDatum
	{
		private DataTableTalkEventStill.ID m_eTalkEventStillID = DataTableTalkEventStill.ID.NONE;
		private DataTableTalkEventStill.DataPack m_dataPack;

		public DataTableTalkEventStill.ID TalkEventStillID => m_eTalkEventStillID;

		public StillListDatum(int _nIndex, UXHAlbumPanel _master,
			DataTableTalkEventStill.ID _eTalkEventStillID) :
			base(_nIndex, _master)
		{
			m_eTalkEventStillID = _eTalkEventStillID;
			m_dataPack = CartridgeBase<DataTable>.Instance.GetTable<DataTableTalkEventStill>().Data(_eTalkEventStillID);
		}

		protected override void DoOnApply(UXJKSCommonListItem _target)
		{
			// Locked stills show a placeholder name instead of the real one.
			var bIsUnlocked = Master.IsTalkEventStillUnlocked(this.TalkEventStillID);

			if (bIsUnlocked)
			{
				var nameID = (DataTableText.ID)m_dataPack.nameTextID;
				_target.SetNameText(nameID.GetLocalizedText());
			}
			else
			{
				_target.SetNameText(DataTableText.ID.TalkEvent_Still_Locked.GetLocalizedText());
			}

			// The badge marks stills that are unlocked but not yet viewed.
			_target.IsBadgeActive = bIsUnlocked && !CartridgeBase<SaveDataOrganizer>.Instance.saveData.uiData.IsStillViewed(TalkEventStillID);
		}

		public override void OnSelected()
		{
			var bIsUnlocked = Master.IsTalkEventStillUnlocked(this.TalkEventStillID);
			// The window is asked to change only for unlocked stills. The pane is refreshed either
			// way, with the lock state.
			if (!Master.IsReplacingContentType && bIsUnlocked)
			{
				Master.FullscreenImageWindow.RequestChangeStill(m_eTalkEventStillID);
			}
			
			Master.AlbumTalkEventPane.RefreshForStill(m_eTalkEventStillID, bIsUnlocked);
		}
	}

	#endregion List Data

	#region Content Type

	/// <summary>
	/// Count is not a tab. Its value, 2, sizes the tab count and the statement array.
	/// </summary>
	public enum ContentType
	{ TalkEvent, Still, Count }

	#endregion Content Type

	#region Init & Dispose

	protected override Func<System.Threading.CancellationToken, UniTask> AsyncInitFunc => AsyncInit;

	private async UniTask AsyncInit(
		System.Threading.CancellationToken _cancellationToken)
	{
		//
		// Wait for base components and Required fields
		//
		await ChapterHomeMaster.LoadScreenTitlePanelTask();
		// The table singleton must first exist and then report ready before any table is read.
		await UniTask.WaitUntil(() => CartridgeBase<DataTable>.isInstancing, PlayerLoopTiming.Update);
		await UniTask.WaitUntil(() => CartridgeBase<DataTable>.Instance.IsReady(), PlayerLoopTiming.Update);

		m_showStillIDList =
			EnumUtils.GetValues<DataTableTalkEventStill.ID>().Where(eID => DataTableTalkEventStill.ID.NONE != eID)
				.ToList();
		SortStillIDList(m_showStillIDList);

		await UniTask.WaitUntil(() => CartridgeBase<SaveDataOrganizer>.isInstancing, PlayerLoopTiming.Update);
		await UniTask.WaitUntil(() => CartridgeBase<SaveDataOrganizer>.Instance.IsReady(), PlayerLoopTiming.Update);
		// The unlocked set is computed once here. The same list is passed to the fullscreen window
		// below.
		m_unlockedEventStillList = CartridgeBase<SaveDataOrganizer>.Instance.saveData.CalcUnlockedEventStillList();
		SortStillIDList(m_unlockedEventStillList);

		// Row building needs both still lists, so it comes after both are ready.
		BuildContentTypeRowData();

		// Create our components after most everything else we link to is ready

		m_albumTalkEventPane.Create();

		// The window loads only after the pane is created.
		await UniTask.WaitUntil(() => m_albumTalkEventPane.IsCreated, PlayerLoopTiming.Update);
		
		// Do this late as it Requires a Component Panel to hold it

		m_fullscreenImageWindowLoader = new ComponentInstanceSingleAssetLoader<UXHAlbumFullscreenImageWindow>();
		m_fullscreenImageWindowLoader.LoadAssetFromReference(m_fullscreenImageWindowAssetReference,
			ChapterHomeMaster.PopUpPanelHanger, false, true, true);
		// Waits until loading stops before reading Instance and creating the window with the
		// unlocked stills.
		await UniTask.WaitUntil(() => false == m_fullscreenImageWindowLoader.IsLoading, PlayerLoopTiming.Update);
		m_fullscreenImageWindow = m_fullscreenImageWindowLoader.Instance;
		m_fullscreenImageWindow.Create(m_unlockedEventStillList);

		m_fullscreenImageWindow.OnRefreshSpriteEvent.AddListener(ReflectImageWindowLoadedSpriteToAlbumPane);

		SaveData saveData = CartridgeBase<SaveDataOrganizer>.Instance.saveData;
		m_displayStatementIDListForContentArray = new List<DataTableVoicedStatement.ID>[ContentTypeCount];
		for (int nI = 0; nI < ContentTypeCount; nI++)
		{
			Func<DataTableVoicedStatement.DataPack, bool> displayFilter;
			switch ((ContentType)nI)
			{
				case ContentType.TalkEvent:
					// The talk-event tab draws from the all-seen statements only when every event
					// has been watched.
					if (saveData.talkEventProgress.CalcAreAllEventsWatched())
					{
						displayFilter = (
							statementDatum =>
								statementDatum.isAlbumTalkEventAllSeenSelectable);
					}
					else
					{
						displayFilter = (
							statementDatum =>
								statementDatum.isAlbumTalkEventNotAllSeenSelectable);
					}

					break;
				case ContentType.Still:

					// if all Stills unlocked
					if (m_unlockedEventStillList.Count == m_showStillIDList.Count)
					{
						displayFilter = (
							statementDatum =>
								statementDatum.isAlbumStillAllSeenSelectable);
					}
					else
					{
						// some still locked
						displayFilter = (
							statementDatum =>
								statementDatum.isAlbumStillNotAllSeenSelectable);
					}

					break;
				default:
					// Not reached, because the loop runs only over 0 and 1.
					displayFilter = null;
					break;
			}

			m_displayStatementIDListForContentArray[nI] =
				ChapterHomeMaster.CreateActiveCampCharactersStatementList(displayFilter);
		}

		// Runs last, so the statement array and the rows exist before the first tab is applied.
		SetContentType(DefaultContentType, true);
	}

	protected override void DoDispose()
	{
		// Releases owned objects, the window before its loader, and calls the base last.
		if (m_displayStatementIDListForContentArray != null)
		{
			for (int nI = 0; nI < ContentTypeCount; nI++)
			{
				if (m_displayStatementIDListForContentArray[nI] != null)
				{
					m_displayStatementIDListForContentArray[nI].Clear();
					m_displayStatementIDListForContentArray[nI] = null;
				}
			}

			m_displayStatementIDListForContentArray = null;
		}

		if (null != m_fullscreenImageWindow)
		{
			m_fullscreenImageWindow.Dispose();
			m_fullscreenImageWindow = null;
		}

		if (null != m_fullscreenImageWindowLoader)
		{
			m_fullscreenImageWindowLoader.Dispose();
			m_fullscreenImageWindowLoader = null;
		}

		m_fullscreenImageWindowAssetReference = null;

		if (null != m_albumTalkEventPane)
		{
			m_albumTalkEventPane.Dispose();
			m_albumTalkEventPane = null;
		}


		if (m_showStillIDList != null)
		{
			m_showStillIDList.Clear();
			m_showStillIDList = null;
		}

		if (m_unlockedEventStillList != null)
		{
			m_unlockedEventStillList.Clear();
			m_unlockedEventStillList = null;
		}

		base.DoDispose();
	}

	#endregion Init & Dispose
}
