/*
 * Lists every talk event from the data table, except NONE, as rows sorted by each event's table
 * index, and lets the user toggle each one's watched flag. Submit toggles the selected row through
 * its datum and list item, but the first submit after creation or after a cancel only clears
 * m_isFirstTransition. Cancel, from input or the cancel button, clears the row's selection frame,
 * closes the panel and returns the master panel to the top panel. Help key sprites are filled once
 * the persistent UI controller cartridge is ready.
 */
using App.Core;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using App;
using Rensaren.Tool.DataTable;
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections.Generic;
using System;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UXDebugTalkEventProgressPanel : UXGridScrollListPanel<UXDebugTalkEventProgressPanel.UXHDebugTalkEventListDatum>, IUXJKSCommonListPanel, IUXAnimationSynchronizer
{
	/// <summary>
	/// True on creation and set again by every cancel; the next submit consumes it instead of
	/// toggling a row.
	/// </summary>
	private bool m_isFirstTransition = true;

	[SerializeField]
	private UXTextKeySprite[] m_textKeySprites = new UXTextKeySprite[(int)InformationIndex.Max];

	private KeySpriteController m_keySpriteController;

	/// <summary>
	/// The same event on every get, so listeners added to it are kept.
	/// </summary>
	private CommonEvents.FloatChangedEvent m_onRefreshEnabledDuration = new CommonEvents.FloatChangedEvent( );
	public CommonEvents.FloatChangedEvent OnRefreshEnabledDuration
	{
		get{ return m_onRefreshEnabledDuration; }
	}

	private UXDebugSaveDataMasterPanel SaveDataMasterPanel
	{
		get { return MasterPanel as UXDebugSaveDataMasterPanel; }
	}

	protected override Action OnSubmitInputAction { get { return () =>
	{
		if(m_isFirstTransition == true)
        {
			m_isFirstTransition = false;
			return;
        }
		// The datum does nothing here until a list item has been applied to it.
		var datum = GetRowDatum(m_nSelectedIndex);
		datum.SwitchFlag();
	}; } }

	protected override Action OnCancelInputAction { get { return () =>
	{
		var datum = GetRowDatum(m_nSelectedIndex);
		datum.ClearSelectedFrame();
		m_isFirstTransition = true;
		Close();
		(MasterPanel as UXDebugSaveDataMasterPanel).RequestChangeActivePanel(UXDebugSaveDataMasterPanel.Panel.TopPanel);
	}; } }

	protected override void OnCreate()
	{
		base.OnCreate();
		AsyncInitialize().Forget();
		(m_cancelSelectable as UXEventButton).OnIsSelectionConfirmedEvent.AddListener((UXEventButton _eventButton) =>
		{
			// The cancel button's confirm runs the same action as cancel input, so both paths
			// reset m_isFirstTransition and return to the top panel.
			OnCancelInputAction();
		});
	}

	private async UniTaskVoid AsyncInitialize()
	{
		if(CartridgeBase<DataTable>.isInstancing == false || CartridgeBase<DataTable>.Instance.IsReady() == false)
		{
			await UniTask.WaitUntil(() => CartridgeBase<DataTable>.isInstancing == true && CartridgeBase<DataTable>.Instance.IsReady() == true);
		}
		var talkEventTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableTalkEvent>();
		List<DataTableTalkEvent.ID> tableKeyList = new List<DataTableTalkEvent.ID>(talkEventTable.dictionary().Keys);
		if(tableKeyList.Contains(DataTableTalkEvent.ID.NONE) == true)
		{
			tableKeyList.Remove(DataTableTalkEvent.ID.NONE);
		}

		// Subtracting indices gives ascending order; for indices 7 and 3 the result is 4, so the
		// event with index 3 comes first.
		tableKeyList.Sort((x, y) => (talkEventTable.Data(x).index - talkEventTable.Data(y).index));

		for (int nIdx = 0; nIdx < tableKeyList.Count; nIdx++)
		{
			// The datum index is the sorted position, not the event's table index.
			AddRowDatum(new UXHDebugTalkEventListDatum(nIdx, tableKeyList[nIdx]));
		}

		// With fewer serialized key sprites than InformationIndex needs, the help keys are skipped
		// while the list itself stays filled.
		if(m_textKeySprites.Length < (int)InformationIndex.Max)
		{
			return;
		}
		
		if(CartridgeBase<PersistentUIControllerGF>.isInstancing == false || CartridgeBase<PersistentUIControllerGF>.Instance.IsReady() == false)
		{
			await UniTask.WaitUntil(() => CartridgeBase<PersistentUIControllerGF>.isInstancing == true && CartridgeBase<PersistentUIControllerGF>.Instance.IsReady() == true);
		}

		m_keySpriteController = new KeySpriteController(CartridgeBase<DataTable>.Instance);

		m_textKeySprites[(int)InformationIndex.Confirm].Create();
		m_textKeySprites[(int)InformationIndex.Confirm].SetKeyTextContent(m_keySpriteController.GenerateKeySpriteContent(DataTableHelpBarDefaultKeyType.ID.ButtonCross));

		m_textKeySprites[(int)InformationIndex.SelectContents].Create();
		m_textKeySprites[(int)InformationIndex.SelectContents].SetKeyTextContent(m_keySpriteController.GenerateKeySpriteContent(DataTableHelpBarDefaultKeyType.ID.PadVertical));

		m_textKeySprites[(int)InformationIndex.Back].Create();
		m_textKeySprites[(int)InformationIndex.Back].SetKeyTextContent(m_keySpriteController.GenerateKeySpriteContent(DataTableHelpBarDefaultKeyType.ID.ButtonCircle));
	}

	protected override void OnItemConfirmed(int _nIdx)
	{
		base.OnItemConfirmed(_nIdx);
	}

	/// <summary>
	/// Links one talk event ID to whichever list item Apply last received; an item of another type
	/// clears that link, so SwitchFlag and ClearSelectedFrame then do nothing.
	/// </summary>
	public sealed class UXHDebugTalkEventListDatum : UXListDatum
	{
		private UXHDebugTalkEventListItem m_targetItem = null;

		private DataTableTalkEvent.ID m_talkEventId = DataTableTalkEvent.ID.NONE;

		public UXHDebugTalkEventListDatum(int _nIndex, DataTableTalkEvent.ID _talkEventId) : base(_nIndex)
		{
			m_talkEventId = _talkEventId;
		}

		public override void Apply(UXListItem _target)
		{
			m_targetItem = _target as UXHDebugTalkEventListItem;
			if (m_targetItem == null)
			{
				return;
			}
			m_targetItem.Index = DynamicIndex;
			m_targetItem.UpdateInfo(m_talkEventId);
		}

		public void SwitchFlag()
		{
			m_targetItem?.SwitchFlag(m_talkEventId);
		}

		public void ClearSelectedFrame()
		{
			m_targetItem?.SetSelectedFrameEnabled(false);
		}
	}

	/// <summary>
	/// Indexes m_textKeySprites; Max is the required array length.
	/// </summary>
	private enum InformationIndex
	{
		Confirm, 
		SelectContents,
		Back,
		Max
	}
}
