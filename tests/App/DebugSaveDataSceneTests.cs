using System.Linq;
using System.Reflection;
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
	// Debug panels: the save data debug scene, through its panels, as the engine builds it from
	// the scene file: the master panel (canvas) with its top panel (two buttons), the mission progress
	// panel (a grid scroll list of mission rows) and the talk event progress panel.
	public class DebugSaveDataSceneTests : AppServicesTestBase
	{
		static GameObject Ui(string name, Transform parent, bool active = true)
		{
			var go = new GameObject(name, typeof(RectTransform));
			go.SetActive(active);
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		static T Add<T>(string name, Transform parent) where T : Component => Ui(name, parent).AddComponent<T>();

		static T Lamp<T>(string name, Transform parent) where T : Component
		{
			var icon = Add<T>(name, parent);
			TalkEventScene.Set(icon, "m_imageLamp", Add<Image>("Lamp", icon.transform));
			return icon;
		}

		// A list panel's grid scroll area: scroll rect, viewport, content and the row template.
		static void GridArea(Component panel, Transform template, int rowsShown)
		{
			var area = Ui("ScrollArea", panel.transform);
			((RectTransform)area.transform).sizeDelta = new Vector2(800, 100 * rowsShown);
			var scroll = area.AddComponent<ScrollRect>();
			var viewport = Ui("Viewport", area.transform);
			((RectTransform)viewport.transform).sizeDelta = new Vector2(800, 100 * rowsShown);
			var content = Ui("Content", viewport.transform);
			scroll.viewport = (RectTransform)viewport.transform;
			scroll.content = (RectTransform)content.transform;
			var grid = area.AddComponent<UXGridScrollArea>();
			((RectTransform)template).sizeDelta = new Vector2(800, 100);
			template.SetParent(content.transform, false);
			TalkEventScene.Set(grid, "m_viewTemplate", template);
			TalkEventScene.Set(grid, "m_cellSize", new Vector2(800, 100));
			TalkEventScene.Set(panel, "m_listScrollArea", grid);
		}

		internal static UXDebugSaveDataMasterPanel Build()
		{
			var root = Ui("DebugSaveData", null, false);
			root.AddComponent<Canvas>();
			root.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
			var master = root.AddComponent<UXDebugSaveDataMasterPanel>();

			// Top panel: a button per progress editor.
			var top = Add<UXDebugSaveDataTopPanel>("TopPanel", root.transform);
			var group = Add<UXButtonGroup>("Buttons", top.transform);
			var buttons = new UXEventButton[] {
				Add<UXDebugTopMenuMutableButton>("MissionProgress", group.transform), Add<UXDebugTopMenuMutableButton>("TalkEventProgress", group.transform) };
			foreach (var button in buttons)
				TalkEventScene.Set(button, "m_selectedFrameRoot", Ui("Frame", button.transform).transform);
			TalkEventScene.Set(group, "m_buttonArray", buttons);
			TalkEventScene.Set(top, "m_buttonGroup", group);

			// Mission progress: rows with a number, a name and a lamp per difficulty, and a back button.
			var mission = Add<UXDebugMissionProgressPanel>("MissionProgressPanel", root.transform);
			TalkEventScene.Set(mission, "m_textKeySprites", new UXTextKeySprite[0]);
			TalkEventScene.Set(mission, "m_cancelSelectable", Add<UXEventButton>("Back", mission.transform));
			var row = Ui("MissionRow", null);
			var item = row.AddComponent<UXHDebugMissionListItem>();
			TalkEventScene.Set(item, "m_textMissionNumber", Add<TextMeshProUGUI>("Number", row.transform));
			TalkEventScene.Set(item, "m_nameText", Add<TextMeshProUGUI>("Name", row.transform));
			TalkEventScene.Set(item, "m_selectableIcons", new[] {
				Lamp<UXHDebugMissionSelectableIcon>("Normal", row.transform),
				Lamp<UXHDebugMissionSelectableIcon>("Hard", row.transform),
				Lamp<UXHDebugMissionSelectableIcon>("VeryHard", row.transform) });
			TalkEventScene.Set(item, "m_selectedFrameRoot", Ui("Frame", row.transform).transform);
			GridArea(mission, row.transform, 6);

			// Talk event progress: rows with a name and the watched lamp, and a back button.
			var talk = Add<UXDebugTalkEventProgressPanel>("TalkEventProgressPanel", root.transform);
			TalkEventScene.Set(talk, "m_textKeySprites", new UXTextKeySprite[0]);
			TalkEventScene.Set(talk, "m_cancelSelectable", Add<UXEventButton>("Back", talk.transform));
			var talkRow = Ui("TalkRow", null);
			var talkItem = talkRow.AddComponent<UXHDebugTalkEventListItem>();
			TalkEventScene.Set(talkItem, "m_nameText", Add<TextMeshProUGUI>("Name", talkRow.transform));
			TalkEventScene.Set(talkItem, "m_selectableIcon", Lamp<UXHDebugTalkEventSelectableIcon>("Watched", talkRow.transform));
			TalkEventScene.Set(talkItem, "m_selectedFrameRoot", Ui("Frame", talkRow.transform).transform);
			GridArea(talk, talkRow.transform, 6);

			foreach (var panel in new UXSlavePanel[] { top, mission, talk })
				TalkEventScene.Set(panel, "m_masterPanel", master);
			TalkEventScene.Set(master, "m_subPanels", new UXSlavePanel[] { top, mission, talk });
			root.SetActive(true);
			return master;
		}

		// The scene's launcher (created in the loaded scene) loads the slot; its panels, built as the scene holds them, open on the top panel.
		static UXDebugSaveDataMasterPanel Open()
		{
			AppServices.BootFresh();
			var scene = TalkEventScene.Object("DebugSaveDataLauncher", null);
			scene.AddComponent(typeof(UXHDebugMissionListItem).Assembly.GetType("ChapterDebugSaveData"));
			scene.SetActive(true);
			Assert.True(TalkEventScene.Until(() => SaveDataOrganizer.Instance.IsSlotDataLoaded, 300));
			var master = Build();
			Assert.True(TalkEventScene.Until(() => master.CurrentPanel is UXDebugSaveDataTopPanel, 300));
			Engine.Frames(10);
			return master;
		}

		[Fact]
		public void TheTopPanelLeadsToTheMissionAndTalkEventPanelsWhosePadButtonsToggleTheSelectedRowsFlags()
		{
			var master = Open();
			var org = SaveDataOrganizer.Instance;

			// The top panel's first button opens the mission panel.
			var top = (UXDebugSaveDataTopPanel)master.CurrentPanel;
			top.GetComponentInChildren<UXMutableButton>().Submit();
			Assert.True(TalkEventScene.Until(() => master.CurrentPanel is UXDebugMissionProgressPanel, 300));
			Engine.Frames(10);

			// The first row (the mission first in the table's order) is selected; the submit that opened the
			// panel (the first south) is not taken as a toggle, the next ones are: south Normal, west Hard, north VeryHard.
			var firstRow = System.Array.Find(master.CurrentPanel.GetComponentsInChildren<UXHDebugMissionListItem>(), i => i.Index == 0);
			var first = (DataTableMission.ID)System.Enum.Parse(typeof(DataTableMission.ID), firstRow.NameText.text);
			var progress = org.saveData.missionProgress;
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.False(progress.IsEnabledMissionFlag(first, Flag.NormalCleared));
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(progress.IsEnabledMissionFlag(first, Flag.NormalCleared));
			TalkEventScene.Press("<Gamepad>/buttonWest");
			Assert.True(progress.IsEnabledMissionFlag(first, Flag.HardCleared));
			TalkEventScene.Press("<Gamepad>/buttonNorth");
			Assert.True(progress.IsEnabledMissionFlag(first, Flag.VeryHardCleared));
			TalkEventScene.Press("<Gamepad>/buttonWest");
			Assert.False(progress.IsEnabledMissionFlag(first, Flag.HardCleared));

			// Cancel goes back to the top panel.
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Assert.True(TalkEventScene.Until(() => master.CurrentPanel is UXDebugSaveDataTopPanel, 300));
			Engine.Frames(10);

			// The second button opens the talk event panel, rows in the table's index order (six shown); down
			// selects the second row, whose watched flag south toggles (again, not the first south after opening).
			top.GetComponentsInChildren<UXMutableButton>()[1].Submit();
			Assert.True(TalkEventScene.Until(() => master.CurrentPanel is UXDebugTalkEventProgressPanel, 300));
			Engine.Frames(10);
			var names = master.CurrentPanel.GetComponentsInChildren<UXHDebugTalkEventListItem>();
			Assert.Contains(names, i => i.NameText.text == "1: Main00A (ミッション00 開始)");
			Assert.Contains(names, i => i.NameText.text == "2: Main01A (ミッション01 開始)");
			var talkProgress = org.saveData.talkEventProgress;
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			TalkEventScene.Press("<Gamepad>/dpad/down");
			Assert.False(talkProgress.IsTalkEventWatched(DataTableTalkEvent.ID.Main01A));
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(talkProgress.IsTalkEventWatched(DataTableTalkEvent.ID.Main01A));
			Assert.False(talkProgress.IsTalkEventWatched(DataTableTalkEvent.ID.Main00A));
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Assert.True(TalkEventScene.Until(() => master.CurrentPanel is UXDebugSaveDataTopPanel, 300));
			Engine.Frames(10);

			// Opened again, the mission panel again lets the opening submit pass without a toggle.
			top.GetComponentInChildren<UXMutableButton>().Submit();
			Assert.True(TalkEventScene.Until(() => master.CurrentPanel is UXDebugMissionProgressPanel, 300));
			Engine.Frames(10);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(progress.IsEnabledMissionFlag(first, Flag.NormalCleared));
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.False(progress.IsEnabledMissionFlag(first, Flag.NormalCleared));
			Assert.Equal(0, Engine.ErrorCount);
		}

		// The talk event panel names every row it lists (its index, ID and title), the pad scrolling
		// the list from the first row to the last.
		[Fact]
		public void TheTalkEventPanelNamesEveryRowItLists()
		{
			var master = Open();
			TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => master.CurrentPanel is UXDebugTalkEventProgressPanel, 300));
			Engine.Frames(10);

			var names = new System.Collections.Generic.SortedDictionary<int, string>();
			var events = System.Enum.GetValues(typeof(DataTableTalkEvent.ID)).Length - 1;
			for (int i = 0; i < events; i++)
			{
				foreach (var item in master.CurrentPanel.GetComponentsInChildren<UXHDebugTalkEventListItem>())
					names[item.Index] = item.NameText.text;
				TalkEventScene.Press("<Gamepad>/dpad/down");
			}
			Assert.Equal(events, names.Count);
			Assert.Equal("9: Main04A (Mission 04 Start)", names[8]);
			Assert.Equal("5: Opening (オープニング)", names[4]);
			Assert.Equal("86: Skill11A (Skill 11 Start)", names[85]);
			// every event of the game by its title; the test events (no title of their own) by their ID
			Assert.All(names.Values.Take(121), name => Assert.Matches(@"^\d+: \w+ \(.+\)$", name));
			Assert.Equal("122: UnitTest ()", names[121]);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
