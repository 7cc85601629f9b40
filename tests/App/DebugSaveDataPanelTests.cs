using App;
using App.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Flag = App.MissionProgress.MissionFlag;

namespace Rensaren.Tests.App
{
	// Debug panels: the save data debug scene. ChapterDebugSaveData (created in the loaded scene)
	// loads a slot; the lamps of the mission and talk event rows (bound by the panels' datums), confirmed by
	// the pointer, toggle the save data's flags, which a flush keeps for the next run.
	public class DebugSaveDataPanelTests : AppServicesTestBase
	{
		static T Child<T>(string name, Transform parent) where T : Component
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			return go.AddComponent<T>();
		}

		static T Icon<T>(string name, Transform parent) where T : Component
		{
			var icon = Child<T>(name, parent);
			TalkEventScene.Set(icon, "m_imageLamp", Child<Image>("Lamp", icon.transform));
			return icon;
		}

		[Fact]
		public void RowLampsToggleTheSlotsFlagsByPointerAndTheFlagsAreSaved()
		{
			AppServices.BootFresh();
			var scene = TalkEventScene.Object("DebugSaveData", null);
			scene.AddComponent(typeof(UXHDebugMissionListItem).Assembly.GetType("ChapterDebugSaveData"));	// an internal class of App
			scene.SetActive(true);
			var org = SaveDataOrganizer.Instance;
			Assert.True(TalkEventScene.Until(() => org.IsSlotDataLoaded, 300));

			// A mission row: number, name, a lamp per difficulty, the selected frame.
			var missionRow = new GameObject("MissionRow");
			missionRow.SetActive(false);
			var missionItem = missionRow.AddComponent<UXHDebugMissionListItem>();
			var number = Child<TextMeshProUGUI>("Number", missionRow.transform);
			var missionName = Child<TextMeshProUGUI>("Name", missionRow.transform);
			var icons = new[] {
				Icon<UXHDebugMissionSelectableIcon>("Normal", missionRow.transform),
				Icon<UXHDebugMissionSelectableIcon>("Hard", missionRow.transform),
				Icon<UXHDebugMissionSelectableIcon>("VeryHard", missionRow.transform) };
			TalkEventScene.Set(missionItem, "m_textMissionNumber", number);
			TalkEventScene.Set(missionItem, "m_nameText", missionName);
			TalkEventScene.Set(missionItem, "m_selectableIcons", icons);
			TalkEventScene.Set(missionItem, "m_selectedFrameRoot", new GameObject("Frame").transform);
			missionRow.SetActive(true);

			// A talk event row: name, one lamp, the selected frame.
			var talkRow = new GameObject("TalkRow");
			talkRow.SetActive(false);
			var talkItem = talkRow.AddComponent<UXHDebugTalkEventListItem>();
			var talkName = Child<TextMeshProUGUI>("Name", talkRow.transform);
			var talkIcon = Icon<UXHDebugTalkEventSelectableIcon>("Watched", talkRow.transform);
			TalkEventScene.Set(talkItem, "m_nameText", talkName);
			TalkEventScene.Set(talkItem, "m_selectableIcon", talkIcon);
			TalkEventScene.Set(talkItem, "m_selectedFrameRoot", new GameObject("Frame").transform);
			talkRow.SetActive(true);
			Engine.Frames(3);

			var mission = DataTableMission.ID.MISSION_0001;
			var missionDatum = new UXDebugMissionProgressPanel.UXHDebugMissionListDatum(0, mission);
			missionDatum.Apply(missionItem);
			var table = global::App.Core.DataTable.Instance.GetTable<DataTableMission>();
			Assert.Equal(table.Data(mission).orderIndex.ToString(), number.text);
			Assert.Equal("MISSION_0001", missionName.text);
			var progress = org.saveData.missionProgress;
			Assert.False(progress.IsEnabledMissionFlag(mission, Flag.HardCleared));

			// A lamp confirmed by the pointer toggles its own difficulty for the row's mission, and its alpha.
			icons[1].Submit();
			Assert.True(progress.IsEnabledMissionFlag(mission, Flag.HardCleared));
			Assert.False(progress.IsEnabledMissionFlag(mission, Flag.NormalCleared));
			Assert.Equal(1f, icons[1].GetComponentInChildren<Image>().color.a);
			Assert.Equal(0.2f, icons[2].GetComponentInChildren<Image>().color.a, 3);
			icons[2].Submit();
			icons[2].Submit();
			Assert.False(progress.IsEnabledMissionFlag(mission, Flag.VeryHardCleared));
			icons[0].Submit();
			Assert.True(progress.IsEnabledMissionFlag(mission, Flag.NormalCleared));

			// The talk event row's lamp toggles the watched flag.
			var talk = DataTableTalkEvent.ID.Main00A;
			var talkDatum = new UXDebugTalkEventProgressPanel.UXHDebugTalkEventListDatum(0, talk);
			talkDatum.Apply(talkItem);
			Assert.Equal("1: Main00A (ミッション00 開始)", talkName.text);
			Assert.False(org.saveData.talkEventProgress.IsTalkEventWatched(talk));
			talkIcon.Submit();
			Assert.True(org.saveData.talkEventProgress.IsTalkEventWatched(talk));
			Assert.Equal(1f, talkIcon.GetComponentInChildren<Image>().color.a);

			// Flushed, the flags are there in the next run.
			org.RequestFlushLoadedSlotData();
			Engine.Frames(30);
			AppServices.Restart();
			org = SaveDataOrganizer.Instance;
			org.LoadSlotData(0);
			Assert.True(TalkEventScene.Until(() => org.IsSlotDataLoaded, 300));
			Assert.True(org.saveData.missionProgress.IsEnabledMissionFlag(mission, Flag.HardCleared));
			Assert.True(org.saveData.missionProgress.IsEnabledMissionFlag(mission, Flag.NormalCleared));
			Assert.False(org.saveData.missionProgress.IsEnabledMissionFlag(mission, Flag.VeryHardCleared));
			Assert.True(org.saveData.talkEventProgress.IsTalkEventWatched(talk));
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
