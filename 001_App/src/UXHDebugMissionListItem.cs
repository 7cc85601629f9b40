/*
 * Displays one mission in the debug list as its order number and ID name, plus three lamp icons
 * for the Normal, Hard and VeryHard cleared flags. The mission table and the save data's mission
 * progress are fetched on creation, or by background waits when their cartridges are not ready
 * yet, and UpdateInfo defers text and lamps until each is set. Each icon is given its mission and
 * flag so confirming it toggles that flag, and highlighting any icon shows this row's selection
 * frame and selects the row.
 */
using App.Core;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using App;
using TMPro;
using Rensaren.Tool.DataTable;
using Cysharp.Threading.Tasks.Triggers;
using DG.Tweening;
using UnityEngine.Assertions;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;

public class UXHDebugMissionListItem : UXJKSCommonListItem
{
    /// <summary>
    /// Null until the data table cartridge is ready, and again after DoDispose.
    /// </summary>
    private App.DataTableMission m_missionTable;
    /// <summary>
    /// Null until the save data organizer is ready; SwitchFlag and SettingIcons read it without a
    /// check.
    /// </summary>
    [System.NonSerialized]
    private App.MissionProgress m_missionProgress;

    [SerializeField]
    private TextMeshProUGUI m_textMissionNumber;

    [SerializeField]
    private UXHDebugMissionSelectableIcon[] m_selectableIcons = new UXHDebugMissionSelectableIcon[(int)DifficultyIndex.Max];

    [SerializeField]
    private Transform m_selectedFrameRoot;

    protected override void OnCreate()
    {
        base.OnCreate();

        if (CartridgeBase<DataTable>.isInstancing == false ||
            CartridgeBase<DataTable>.Instance.IsReady() == false)
        {
            WaitAndSetMissionTable().Forget();
        }
        else
        {
            m_missionTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableMission>();
        }

		if (CartridgeBase<SaveDataOrganizer>.isInstancing == false ||
			CartridgeBase<SaveDataOrganizer>.Instance.IsReady() == false)
		{
			WaitAndSetMissionProgress().Forget();
		}
		else
		{
			m_missionProgress = CartridgeBase<SaveDataOrganizer>.Instance.saveData.missionProgress;
		}

		// Highlighting an icon shows the frame and calls Select on this row; returning the icon to
		// normal hides the frame.
		m_selectableIcons[(int)DifficultyIndex.Normal].Initialize(() =>
        {
            m_selectedFrameRoot.gameObject.SetActive(true);
            Select();
        },
        () =>
        {
            m_selectedFrameRoot.gameObject.SetActive(false);
        });

        m_selectableIcons[(int)DifficultyIndex.Hard].Initialize(() =>
        {
            m_selectedFrameRoot.gameObject.SetActive(true);
            Select();
        },
        () =>
        {
            m_selectedFrameRoot.gameObject.SetActive(false);
        });

        m_selectableIcons[(int)DifficultyIndex.VeryHard].Initialize(() =>
        {
            m_selectedFrameRoot.gameObject.SetActive(true);
            Select();
        },
        () =>
        {
            m_selectedFrameRoot.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Fills m_missionTable once the data table cartridge reports ready; UpdateInfo calls made
    /// before then wait on this field.
    /// </summary>
    private async UniTaskVoid WaitAndSetMissionTable()
    {
        await UniTask.WaitUntil(() => CartridgeBase<DataTable>.isInstancing == true && CartridgeBase<DataTable>.Instance.IsReady() == true);
        m_missionTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableMission>();
    }

    /// <summary>
    /// Fills m_missionProgress once the save data organizer is ready; pending lamp updates resume
    /// after this.
    /// </summary>
    private async UniTaskVoid WaitAndSetMissionProgress()
	{
		await UniTask.WaitUntil(() => CartridgeBase<SaveDataOrganizer>.isInstancing == true && CartridgeBase<SaveDataOrganizer>.Instance.IsReady() == true);
		m_missionProgress = CartridgeBase<SaveDataOrganizer>.Instance.saveData.missionProgress;
	}

    public void SwitchFlag(DataTableMission.ID _missionId, DifficultyIndex _difficulty)
    {
		// Normal, and any value not matched below, keeps NormalCleared.
		MissionProgress.MissionFlag tflag = MissionProgress.MissionFlag.NormalCleared;
        switch (_difficulty)
        {
            case DifficultyIndex.Hard:
                tflag = MissionProgress.MissionFlag.HardCleared;
                break;

            case DifficultyIndex.VeryHard:
                tflag = MissionProgress.MissionFlag.VeryHardCleared;
                break;
        }

        // Toggles the flag and sets the lamp to its new state; for example a set HardCleared flag
        // is disabled and the Hard lamp dims to alpha 0.2.
        if (m_missionProgress.IsEnabledMissionFlag(_missionId, tflag))
        {
            m_missionProgress.DisableMissionFlag(_missionId, tflag);
            m_selectableIcons[(int)_difficulty].ChangeLampColor(false);
        }
        else
        {
            m_missionProgress.EnableMissionFlag(_missionId, tflag);
            m_selectableIcons[(int)_difficulty].ChangeLampColor(true);
        }
    }

    public void UpdateInfo(DataTableMission.ID _missionId)
    {
        if (m_missionTable == null)
        {
            WaitAndSettingText(_missionId).Forget();
        }
        else
        {
            SettingText(_missionId);
        }

		// Points each icon at this mission so its own confirm toggles the matching flag.
		m_selectableIcons[(int)DifficultyIndex.Normal].SetFlagData(_missionId, App.MissionProgress.MissionFlag.NormalCleared);
		m_selectableIcons[(int)DifficultyIndex.Hard].SetFlagData(_missionId, App.MissionProgress.MissionFlag.HardCleared);
		m_selectableIcons[(int)DifficultyIndex.VeryHard].SetFlagData(_missionId, App.MissionProgress.MissionFlag.VeryHardCleared);

		if (m_missionProgress == null)
        {
            WaitAndSettingIcons(_missionId).Forget();
        }
        else
        {
            SettingIcons(_missionId);
        }
    }

    public void SetSelectedFrameEnabled(bool _isEnabled)
    {
        m_selectedFrameRoot.gameObject.SetActive(_isEnabled);
    }

    private async UniTaskVoid WaitAndSettingText(DataTableMission.ID _missionId)
    {
        // Polls every frame until the table arrives, then writes the text for the ID passed to
        // this call.
        await UniTask.WaitWhile(() => m_missionTable == null);
        SettingText(_missionId);
    }

    private void SettingText(DataTableMission.ID _missionId)
    {
        // The shown number is the table's orderIndex, and the name is the enum name of the ID.
        m_textMissionNumber.text = m_missionTable.Data(_missionId).orderIndex.ToString();
        SetNameText(_missionId.ToString());
    }

    private async UniTaskVoid WaitAndSettingIcons(DataTableMission.ID _missionId)
    {
        await UniTask.WaitWhile(() => m_missionProgress == null);
        SettingIcons(_missionId);
    }

    /// <summary>
    /// Reads each cleared flag for the mission and sets the lamp to full alpha when set and 0.2
    /// when not.
    /// </summary>
    private void SettingIcons(DataTableMission.ID _missionId)
    {
		m_selectableIcons[(int)DifficultyIndex.Normal].ChangeLampColor(m_missionProgress.IsEnabledMissionFlag(_missionId, MissionProgress.MissionFlag.NormalCleared));
		m_selectableIcons[(int)DifficultyIndex.Hard].ChangeLampColor(m_missionProgress.IsEnabledMissionFlag(_missionId, MissionProgress.MissionFlag.HardCleared));
		m_selectableIcons[(int)DifficultyIndex.VeryHard].ChangeLampColor(m_missionProgress.IsEnabledMissionFlag(_missionId, MissionProgress.MissionFlag.VeryHardCleared));
	}

	/// <summary>
	/// No case adds behaviour; every state uses the base transition alone.
	/// </summary>
	protected override void DoStateTransition(Selectable.SelectionState state, bool instant)
	{
		base.DoStateTransition(state, instant);

		switch (state)
		{
			case Selectable.SelectionState.Disabled:
				// 無効
				break;

			case Selectable.SelectionState.Highlighted:
				// ハイライト
				break;

			case Selectable.SelectionState.Normal:
				// Normal
				break;

			case Selectable.SelectionState.Pressed:
				// 押し込み
				break;

			case Selectable.SelectionState.Selected:
				// 選択中
				break;
		}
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

        m_missionTable = null;
    }

    /// <summary>
    /// Indexes m_selectableIcons with Max as the array size, and SwitchFlag maps each value to its
    /// cleared flag.
    /// </summary>
    public enum DifficultyIndex
    {
        Normal,
        Hard,
        VeryHard,
        Max,
    }
}
