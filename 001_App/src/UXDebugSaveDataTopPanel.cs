/*
 * Builds the save-data debug menu from two endpoint buttons, each of which closes this panel and
 * then asks the master panel to show the mission or talk-event progress sub-panel. Input is
 * allowed again each time the panel starts showing.
 */
using App.UI;
using UnityEngine;

public class UXDebugSaveDataTopPanel : UXMutableButtonGroupPanel
{
	private UXDebugSaveDataMasterPanel SaveDataMasterPanel
	{
		get { return MasterPanel as UXDebugSaveDataMasterPanel; }
	}

	protected override int ExpectedButtonCount
	{
		get { return (int)ButtonList.Max; }
	}

	protected override void CreateTopStructure()
	{
		base.CreateTopStructure();

		UXMutableValue tMutableValue;
		UXMutableButton tMutableButton;

		tMutableValue = new UXMutableValue(UXMutableValue.eContentType.Endpoint);
		tMutableValue.onSubmit.AddListener(() =>
		{
			Close();
			SaveDataMasterPanel.RequestChangeActivePanel(UXDebugSaveDataMasterPanel.Panel.MissionProgress);
		});

		m_mutableButtonArray[(int)ButtonList.MissionProgress].MutableValue = tMutableValue;

		tMutableValue = new UXMutableValue(UXMutableValue.eContentType.Endpoint);
		tMutableValue.onSubmit.AddListener(() =>
		{
			Close();
			SaveDataMasterPanel.RequestChangeActivePanel(UXDebugSaveDataMasterPanel.Panel.TalkEventProgress);
		});

		m_mutableButtonArray[(int)ButtonList.TalkEventProgress].MutableValue = tMutableValue;
	}

	protected override void DoOnShowStart()
	{
		base.DoOnShowStart();
		AllowInput = true;
	}

	/// <summary>
	/// Values index m_mutableButtonArray and Max sets ExpectedButtonCount, so the order and count
	/// must match the button layout.
	/// </summary>
	private enum ButtonList
	{
		MissionProgress,
		TalkEventProgress,
		Max,
	}
}
