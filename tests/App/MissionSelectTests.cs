using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using App;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;
using Mission = App.DataTableMission.ID;
using Flag = App.MissionProgress.MissionFlag;

namespace Rensaren.Tests.App
{
	// Mission select: the camp's mission list rows and its world map, each
	// panel on its own (the camp's master panel, ChapterHome, is not built here: its scene's
	// controllers, characters and sub-scene are not in the assets yet).
	public class MissionSelectTests : AppServicesTestBase
	{
		static Mission[] MainRows(UXHMissionSelectPanel panel)
		{
			var rows = new List<UXHMissionSelectPanel.ListDatum>();
			typeof(UXHMissionSelectPanel).GetMethod("BuildRowDataForContentType", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(panel, new object[] { UXHMissionSelectPanel.ContentType.Main, rows });
			return rows.Select(r => r.MissionID).ToArray();
		}

		[Fact]
		public void TheListShowsTheMainMissionsTheProgressOpensAndTheWorldMapShowsTheSelectedMissionsMap()
		{
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			org.LoadSlotData(0);
			Assert.True(TalkEventScene.Until(() => org.IsSlotDataLoaded, 300));

			// A fresh save: the first main mission is listed, the second waits for it to be cleared.
			var select = new GameObject("MissionSelect", typeof(RectTransform)).AddComponent<UXHMissionSelectPanel>();
			var main = MainRows(select);
			Assert.Contains(Mission.MISSION_0001, main);
			Assert.DoesNotContain(Mission.MISSION_0002, main);

			// Cleared on the initial difficulty, the next one is listed right after it (by order index).
			org.saveData.missionProgress.EnableMissionFlag(Mission.MISSION_0001, Flag.NormalCleared, true);
			main = MainRows(select);
			Assert.Equal(System.Array.IndexOf(main, Mission.MISSION_0001) + 1, System.Array.IndexOf(main, Mission.MISSION_0002));

			// The world map shows the map of the selected mission (the second is on the return map);
			// with no mission the first map shows.
			var map = new GameObject("WorldMap", typeof(RectTransform)).AddComponent<UXHWorldMapBackgroundPanel>();
			var outbound = new GameObject("Outbound");
			var back = new GameObject("Return");
			TalkEventScene.Set(map, "m_worldMapRootArray", new[] { outbound, back });
			map.RequestShowWorldMapForMission(Mission.MISSION_0002);
			Assert.Equal(DataTableWorldMap.ID.Return, map.SelectedWorldMapID);
			Assert.True(back.activeSelf);
			Assert.False(outbound.activeSelf);
			map.RequestShowWorldMapForMission(Mission.NONE);
			Assert.True(outbound.activeSelf);
			Assert.False(back.activeSelf);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// A player who has cleared missions 1 to 3 and bought the skill board's skill that unlocks SUBMISSION_A01
		// has it opened. In mission select R1 switches to the sub missions and L1 back to the main ones (on the row left);
		// the previews show the missions' titles, and OK starts the sub mission.
		[Fact]
		public void R1ListsTheOpenedSubMissionAndOKOnItsPreviewStartsIt()
		{
			var home = EquipmentTests.Camp();
			var save = SaveDataOrganizer.Instance.saveData;
			foreach (var id in new[] { Mission.MISSION_0001, Mission.MISSION_0002, Mission.MISSION_0003 })
				save.missionProgress.EnableMissionFlag(id, Flag.NormalCleared, true);
			save.playerBasic.SetSkillOpen(DataTableSkill.ID.UnlockSubMission1_Iyo);
			void Open(string button, int screen)
			{
				Engine.Frames(60);
				TalkEventScene.Press(button);
				Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(screen), 300), "not opened: " + screen);
				Engine.Frames(60);
			}
			string Title() => home.MissionPreviewPanel.transform.Find("Preview/Title").GetComponent<TMPro.TextMeshProUGUI>().text;

			Open("<Gamepad>/buttonSouth", ChapterHome.SubPanel.MissionSelect);
			TalkEventScene.Press("<Gamepad>/dpad/down");
			Assert.Equal(Mission.MISSION_0002, home.FocalMissionID);
			TalkEventScene.Press("<Gamepad>/rightShoulder");
			Assert.Equal(Mission.SUBMISSION_A01, home.FocalMissionID);
			Assert.Equal(DataTableWorldMap.ID.Outbound, home.WorldMapBackgroundPanel.SelectedWorldMapID);
			TalkEventScene.Press("<Gamepad>/leftShoulder");
			Assert.Equal(Mission.MISSION_0002, home.FocalMissionID);
			Open("<Gamepad>/buttonSouth", ChapterHome.SubPanel.MissionPreview);
			Assert.Equal("The Second Mission", Title());
			Open("<Gamepad>/buttonEast", ChapterHome.SubPanel.MissionSelect);
			TalkEventScene.Press("<Gamepad>/rightShoulder");
			Open("<Gamepad>/buttonSouth", ChapterHome.SubPanel.MissionPreview);
			Assert.Equal(Mission.SUBMISSION_A01, home.FocalMissionID);
			Assert.Equal("SubMission A01 MissionName", Title());
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ChapterInGame", 600), "mission not started");
			Assert.Equal(Mission.SUBMISSION_A01, GameManager.Instance.PlayMissionID);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// With Hagane's other sub missions cleared and the skill that unlocks SUBMISSION_B01 bought, her sub
		// mission chosen in mission select starts with her as the active buddy; its clear, its result paged by pad, counts
		// for Hagane (all of hers cleared) and not for Iyo, with no error.
		[Fact]
		public void ClearingASubMissionOfHaganesCountsForHerNotForIyo()
		{
			var home = EquipmentTests.Camp();
			var save = SaveDataOrganizer.Instance.saveData;
			foreach (var id in new[] { Mission.MISSION_0001, Mission.MISSION_0002, Mission.MISSION_0003, Mission.SUBMISSION_B02, Mission.SUBMISSION_B03, Mission.SUBMISSION_B04, Mission.SUBMISSION_B05 })
				save.missionProgress.EnableMissionFlag(id, Flag.NormalCleared, true);
			save.playerBasic.SetSkillOpen(DataTableSkill.ID.UnlockSubMission1_Hagane);
			Assert.False(save.missionProgress.CalcClearedAllFoamSpaceMissionsForBuddy(DataTableBuddy.ID.Hagane));
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(ChapterHome.SubPanel.MissionSelect), 300), "no mission select");
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/rightShoulder");
			for (int i = 0; i < 20 && home.FocalMissionID != Mission.SUBMISSION_B01; i++) TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(ChapterHome.SubPanel.MissionPreview), 300), "no preview");
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ChapterInGame", 600), "mission not started");
			Assert.Equal(Mission.SUBMISSION_B01, GameManager.Instance.PlayMissionID);
			MissionScene.Build(null);
			Assert.True(TalkEventScene.Until(() => MissionScene.State() == MissionSystem.MISSION_STATE.MISSION, 1200), "state " + MissionScene.State());
			Assert.Equal(BuddyType.B, GameManager.Instance.activeBuddy);

			MissionScene.Clear("ChapterHome");
			Assert.True(save.missionProgress.IsEnabledMissionFlag(Mission.SUBMISSION_B01, Flag.NormalCleared));
			Assert.True(save.missionProgress.CalcClearedAllFoamSpaceMissionsForBuddy(DataTableBuddy.ID.Hagane));
			Assert.False(save.missionProgress.CalcClearedAllFoamSpaceMissionsForBuddy(DataTableBuddy.ID.Iyo));
			Assert.Equal(0, Engine.ErrorCount);
		}

		// The preview's treasure pane: a slot per treasure box the mission holds on the chosen
		// difficulty, a mark on each one found, and the found/total count.
		[Fact]
		public void ThePreviewsTreasurePaneShowsTheDifficultysBoxesAndTheOnesFound()
		{
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			org.LoadSlotData(0);
			Assert.True(TalkEventScene.Until(() => org.IsSlotDataLoaded, 300));
			org.saveData.treasureBoxData.GetTreasureBox(DataTableTreasureBox.ID.Battle12OpenLeft);

			var go = new GameObject("TreasurePane", typeof(RectTransform));
			var pane = go.AddComponent<UXHMissionPreviewTreasurePane>();
			var slots = new GameObject[3];
			var marks = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				slots[i] = new GameObject("Slot" + i);
				marks[i] = new GameObject("Found" + i);
				marks[i].transform.SetParent(slots[i].transform, false);
			}
			var count = new GameObject("Count", typeof(RectTransform));
			var countText = count.AddComponent<UXFormattedText>();
			TalkEventScene.Set(countText, "m_text", count.GetComponent<TMPro.TextMeshProUGUI>() ?? count.AddComponent<TMPro.TextMeshProUGUI>());
			TalkEventScene.Set(pane, "m_slotArray", slots);
			TalkEventScene.Set(pane, "m_foundMarkArray", marks);
			TalkEventScene.Set(pane, "m_countText", countText);
			pane.Create();

			var table = global::App.Core.DataTable.Instance.GetTable<DataTableMission>();
			pane.Refresh(ref table.Data(Mission.MISSION_0001), DataTableDifficulty.ID.Normal);
			Assert.Equal(new[] { true, true, false }, slots.Select(s => s.activeSelf).ToArray());
			Assert.Equal(new[] { true, false }, marks.Take(2).Select(m => m.activeSelf).ToArray());
			Assert.Equal("1/2", count.GetComponent<TMPro.TextMeshProUGUI>().text);

			pane.Refresh(ref table.Data(Mission.MISSION_0001), DataTableDifficulty.ID.Hard);
			Assert.Equal(new[] { true, false, false }, slots.Select(s => s.activeSelf).ToArray());
			Assert.Equal("1/1", count.GetComponent<TMPro.TextMeshProUGUI>().text);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
