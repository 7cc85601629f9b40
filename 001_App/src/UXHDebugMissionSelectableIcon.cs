/*
 * Works as the lamp button for one mission difficulty: confirming it toggles the flag set by
 * SetFlagData in the save data's mission progress and updates the lamp. Initialize fetches the
 * progress, at once or after the save data organizer becomes ready, so a confirm before then
 * changes nothing. Highlight and normal states call the owner's callbacks.
 */
using App.Core;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using App;
using TMPro;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;

public class UXHDebugMissionSelectableIcon : UXEventButton
{
	/// <summary>
	/// NONE until SetFlagData runs, so a confirm before then targets NONE.
	/// </summary>
	private App.DataTableMission.ID m_missionId = App.DataTableMission.ID.NONE;

	private App.MissionProgress.MissionFlag m_flag = App.MissionProgress.MissionFlag.NormalCleared;

	[System.NonSerialized]
	private App.MissionProgress m_missionProgress;

	private System.Action m_onHighlightAction;
	private System.Action m_onNormalAction;

	[SerializeField]
	private Image m_imageLamp;

	public void Initialize(System.Action _onHighlightAction = null, System.Action _onNormalAction = null)
	{
		WaitAndSetMissionProgress().Forget();

		m_onHighlightAction = _onHighlightAction;
		m_onNormalAction = _onNormalAction;
	}

	public void SetFlagData(App.DataTableMission.ID _missionId, App.MissionProgress.MissionFlag _flag)
	{
		m_missionId = _missionId;
		m_flag = _flag;
	}

	private async UniTaskVoid WaitAndSetMissionProgress()
	{
		if (CartridgeBase<SaveDataOrganizer>.isInstancing == false ||
			CartridgeBase<SaveDataOrganizer>.Instance.IsReady() == false)
		{
			await UniTask.WaitUntil(() => CartridgeBase<SaveDataOrganizer>.isInstancing == true && CartridgeBase<SaveDataOrganizer>.Instance.IsReady() == true);
		}

		m_missionProgress = CartridgeBase<SaveDataOrganizer>.Instance.saveData.missionProgress;
	}

	public void ChangeLampColor(bool isEnabledFlag)
    {
        var tempColor = m_imageLamp.color;
        // Only alpha changes and the lamp keeps its color: 1.0 when the flag is set, 0.2 when not.
        tempColor.a = isEnabledFlag ? 1.0f : 0.2f;
        m_imageLamp.color = tempColor;
    }

	protected override void MakeHighlight()
	{
		m_onHighlightAction?.Invoke();
	}

	protected override void MakeNormal()
	{
		m_onNormalAction?.Invoke();
	}

	protected override void OnConfirmedExecuteEvent()
	{
		base.OnConfirmedExecuteEvent();

		if (m_missionProgress == null)
		{
			return;
		}

		bool isEnabled = m_missionProgress.IsEnabledMissionFlag(m_missionId, m_flag);

		if (isEnabled)
		{
			m_missionProgress.DisableMissionFlag(m_missionId, m_flag);
		}
        else
        {
            m_missionProgress.EnableMissionFlag(m_missionId, m_flag);
        }

        // The lamp takes the new state, the opposite of the value read before toggling.
        ChangeLampColor(!isEnabled);
	}
}
