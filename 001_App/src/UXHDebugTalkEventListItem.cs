/*
 * Displays one talk event in the debug list as "index: ID (title)" with a lamp showing whether it
 * has been watched. Tables and the save data organizer are fetched on creation, or by background
 * waits until their cartridges are ready, and UpdateInfo defers text and lamp until each is set.
 * UpdateInfo also gives the icon a confirm action that toggles this row's event, and icon
 * highlight shows or hides the selection frame.
 */
using App.Core;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using App;
using Rensaren.Tool.DataTable;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

public class UXHDebugTalkEventListItem : UXJKSCommonListItem
{
	private App.DataTableTalkEvent m_talkEventTable;
	private App.DataTableText m_textTable;
	/// <summary>
	/// The organizer itself is kept, and its saveData is read at each use.
	/// </summary>
	private App.Core.SaveDataOrganizer m_saveData;

	[SerializeField]
	private Transform m_selectedFrameRoot;

	[SerializeField]
	private UXHDebugTalkEventSelectableIcon m_selectableIcon;

	protected override void OnCreate()
	{
		base.OnCreate();
		if(CartridgeBase<DataTable>.isInstancing == false || CartridgeBase<DataTable>.Instance.IsReady() == false)
		{
			WaitAndSetTable().Forget();
		}
		else
		{
			m_talkEventTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableTalkEvent>();
			m_textTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableText>();
		}
		if (CartridgeBase<SaveDataOrganizer>.isInstancing == false || CartridgeBase<SaveDataOrganizer>.Instance.IsReady() == false)
		{
			WaitAndSetSaveData().Forget();
		}
		else
		{
			m_saveData = CartridgeBase<SaveDataOrganizer>.Instance;
		}

		m_selectableIcon.Initialize(
			() =>
			{
				SetSelectedFrameEnabled(true);
			},
			() =>
			{
				SetSelectedFrameEnabled(false);
			}
		);
	}

	private async UniTaskVoid WaitAndSetTable()
	{
		await UniTask.WaitUntil(() => CartridgeBase<DataTable>.isInstancing == true && CartridgeBase<DataTable>.Instance.IsReady() == true);
		m_talkEventTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableTalkEvent>();
		m_textTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableText>();
	}

	private async UniTaskVoid WaitAndSetSaveData()
	{
		await UniTask.WaitUntil(() => CartridgeBase<SaveDataOrganizer>.isInstancing == true && CartridgeBase<SaveDataOrganizer>.Instance.IsReady() == true);
		m_saveData = CartridgeBase<SaveDataOrganizer>.Instance;
	}

	/// <summary>
	/// Needs m_saveData set; reads the watched flag, writes its opposite, then reads it back for
	/// the lamp, so a watched event becomes unwatched and the lamp dims to alpha 0.2.
	/// </summary>
	public void SwitchFlag(DataTableTalkEvent.ID _talkEventId)
	{
		m_saveData.saveData.talkEventProgress.SetTalkEventWatched(_talkEventId, !m_saveData.saveData.talkEventProgress.IsTalkEventWatched(_talkEventId));
		m_selectableIcon.ChangeLampColor(m_saveData.saveData.talkEventProgress.IsTalkEventWatched(_talkEventId));
	}

	public void UpdateInfo(DataTableTalkEvent.ID _talkEventId)
    {
		if(m_talkEventTable == null || m_textTable == null)
        {
			WaitAndSettingText(_talkEventId).Forget();
		}
        else
        {
			SettingText(_talkEventId);
        }

		// Captures this call's ID and replaces any earlier action, so a reused row toggles the
		// event it now shows.
		m_selectableIcon.SetConfirmedAction(() => {SwitchFlag(_talkEventId); });

		if(m_saveData == null)
        {
			WaitAndSettingIcon(_talkEventId).Forget();
		}
        else
        {
			SettingIcon(_talkEventId);
        }
    }

	private async UniTaskVoid WaitAndSettingText(DataTableTalkEvent.ID _talkEventId)
    {
		// Waits for both tables because SettingText reads both.
		await UniTask.WaitWhile(() => (m_talkEventTable == null || m_textTable == null));
		SettingText(_talkEventId);
	}

	private void SettingText(DataTableTalkEvent.ID _talkEventId)
    {
		DataTableTalkEvent.DataPack data = m_talkEventTable.Data(_talkEventId);
		// The title is the text table entry whose ID is the event's titleTextID, using its
		// Japanese content; an event with index 5 gives "5: ", the ID name, then the title in
		// parentheses.
		SetNameText(string.Format("{0}: {1} ({2})", data.index, _talkEventId, m_textTable.Data((DataTableText.ID)data.titleTextID).contentJPN));
    }

	private async UniTaskVoid WaitAndSettingIcon(DataTableTalkEvent.ID _talkEventId)
    {
		await UniTask.WaitWhile(() => (m_saveData == null));
		SettingIcon(_talkEventId);
	}

	private void SettingIcon(DataTableTalkEvent.ID _talkEventId)
    {
		m_selectableIcon.ChangeLampColor(m_saveData.saveData.talkEventProgress.IsTalkEventWatched(_talkEventId));
	}

	/// <summary>
	/// Also serves as the icon's highlight and normal callbacks.
	/// </summary>
	public void SetSelectedFrameEnabled(bool _isEnable)
    {
		m_selectedFrameRoot.gameObject.SetActive(_isEnable);
	}

	protected override void DoOnSetDataSelect()
	{
		m_selectedFrameRoot.gameObject.SetActive(true);
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		m_selectedFrameRoot.gameObject.SetActive(false);
	}

	protected override void DoDispose()
    {
        base.DoDispose();

        m_talkEventTable = null;
		m_textTable = null;
		m_saveData = null;
    }

}
