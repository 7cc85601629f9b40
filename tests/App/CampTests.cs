using System.Linq;
using App;
using App.Core;
using StandIn;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using Panel = ChapterHome.SubPanel;

namespace Rensaren.Tests.App
{
	// The camp. ChapterHome, as the engine builds it from the home scene file:
	// the launcher (a canvas) with its camera, light, volume, character holders, 2D background and
	// camp sub-scene manager; its panels load from the project's prefabs.
	public class CampTests : AppServicesTestBase
	{
		internal static readonly string[] PanelKeys =
		{
			"HOME_CAMPTOPPANEL", "HOME_WORLDMAPBACKGROUNDPANEL", "HOME_MISSIONSELECTPANEL", "HOME_EQUIPMENTTOPPANEL",
			"HOME_ALBUMPANEL", "HOME_MISSIONPREVIEWPANEL", "HOME_BUDDYITEMSELECTPANEL", "TITLE_SCREENTITLEPANEL",
			"HOME_SKILLBOARDLISTPANEL", "HOME_CHARACTERVIEWERPANEL", "HOME_WEAPONEQUIPPANEL", "HOME_CLOTHESEQUIPPANEL",
			"HOME_WEAPONSTRENGTHENPANEL", "HOME_OPTIONSTOPPANEL", "HOME_OPTIONSLICENSEPANEL", "HOME_OPTIONSMONOTYPEPANEL",
			"HOME_TUTORIALPANEL",
		};

		static T Child<T>(string name, Transform parent) where T : Component
		{
			var go = TalkEventScene.Object(name, parent);
			go.SetActive(true);
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		// The panels whose prefabs ship so far.
		internal static readonly int[] shipped = { Panel.CampTop, Panel.MapBackground, Panel.MissionSelect, Panel.ScreenTitle, Panel.Tutorial, Panel.OptionsTop, Panel.OptionsLicense, Panel.OptionsMonotype, Panel.Album, Panel.EquipmentTop, Panel.WeaponEquip, Panel.ClothesEquip, Panel.WeaponStrengthen, Panel.SkillBoard, Panel.MissionPreview, Panel.BuddyItemSelect };

		internal static ChapterHome BuildHome(bool lateLoad = true)
		{
			var root = TalkEventScene.Object("ChapterHome", null);
			root.AddComponent<RectTransform>();
			root.AddComponent<Canvas>();
			root.AddComponent<UnityEngine.UI.CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
			var home = root.AddComponent<ChapterHome>();

			var holders = TalkEventScene.Object("CharacterHolders", root.transform);
			var holder = holders.AddComponent<ChapterHomeCharacterHolderController>();
			foreach (var f in new[] { "m_fixedModeCameraParent", "m_mobileModeTop", "m_mobileModeCameraTurntable", "m_mobileModeCameraPivot", "m_mobileModeCameraZoom" })
				TalkEventScene.Set(holder, f, Child<Transform>(f, holders.transform));
			holders.SetActive(true);
			TalkEventScene.Set(home, "m_characterHolderController", holder);
			TalkEventScene.Set(home, "m_singleModeCharacterHolder", Child<Transform>("SingleHolder", root.transform));
			TalkEventScene.Set(home, "m_campModeCharacterHolderArray", Enumerable.Range(0, 4).Select(i => Child<Transform>("CampHolder" + i, root.transform)).ToArray());

			var cameraObject = TalkEventScene.Object("Camera", root.transform);
			var camera = cameraObject.AddComponent<Camera>();
			var cameraController = cameraObject.AddComponent<ChapterHomeCameraController>();
			TalkEventScene.Set(cameraController, "m_camera", camera);
			cameraObject.SetActive(true);
			TalkEventScene.Set(home, "m_cameraController", cameraController);
			TalkEventScene.Set(home, "m_lightingController", Child<ChapterHomeLightingController>("Lighting", root.transform));
			var volumeObject = TalkEventScene.Object("Volume", root.transform);
			var volume = Child<UnityEngine.Rendering.Volume>("BackgroundVolume", volumeObject.transform);
			var volumeController = volumeObject.AddComponent<ChapterHomeVolumeController>();
			TalkEventScene.Set(volumeController, "m_backgroundVolume", volume);
			volumeObject.SetActive(true);
			TalkEventScene.Set(home, "m_volumeController", volumeController);
			TalkEventScene.Set(home, "m_subSceneManager", Child<ChapterHomeSubSceneManager>("SubSceneManager", root.transform));
			// The camp map scene's controller (a scene key loads an empty scene; the map's object stands
			// beside the home, where the sub-scene manager's FindObjectOfType finds it all the same).
			Child<ChapterHomeCampMapController>("CampMap", null);
			var bg = TalkEventScene.Object("2DBG", root.transform);
			bg.AddComponent<UnityEngine.UI.Image>();
			var bgController = bg.AddComponent<UXH2DBGController>();
			TalkEventScene.Set(bgController, "m_effectParent", Child<Transform>("Effects", bg.transform).gameObject);
			bg.SetActive(true);
			TalkEventScene.Set(home, "m_2DBGController", bgController);

			// The panels sit in the scene (each made from its prefab), created when first shown.
			var panels = new UXSlavePanel[Panel.Count];
			foreach (var i in shipped)
				panels[i] = Object.Instantiate(Addressables.LoadAssetAsync<GameObject>(PanelKeys[i]).Result, root.transform).GetComponent<UXSlavePanel>();
			TalkEventScene.Set(home, "m_subPanels", panels);
			TalkEventScene.Set(home, "m_forceLateLoadSubPanels", lateLoad);
			TalkEventScene.Set(home, "m_subPanelAssetReferenceArray", PanelKeys.Select(k => new AssetReference(k)).ToArray());
			TalkEventScene.Set(home, "m_previousChapter", new AssetReference("ChapterTitle"));
			root.SetActive(true);
			return home;
		}

		// A fresh save's slot loaded (save: the test's starting state set in it), then the camp entered.
		internal static ChapterHome OpenCamp(ChapterHome.EntryStateId entry = ChapterHome.EntryStateId.Default, System.Action save = null)
		{
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			org.LoadSlotData(0);
			Assert.True(TalkEventScene.Until(() => org.IsSlotDataLoaded, 300));
			save?.Invoke();
			ChapterHome.EntryState = entry;
			return EnterCamp();
		}

		// The home scene, loaded by the game, built as the engine would; returns once the camp top is open.
		internal static ChapterHome EnterCamp(bool lateLoad = true)
		{
			var home = BuildHome(lateLoad);
			Assert.True(TalkEventScene.Until(() => home.IsAsyncInitComplete && home.IsInCampTop, 900), "camp top not open");
			return home;
		}

		[Fact]
		public void TheCampTopOpensEachScreenAndCancelComesBackAndLeavesForTheTitle()
		{
			// A first visit shows the camp's pop-up pages (the hot spring guide) once the top has shown.
			var home = EquipmentTests.Camp();
			Assert.True(SaveDataOrganizer.Instance.saveData.tutorialData.IsPageShown(DataTableTutorialPage.ID.Onsen));
			SaveDataOrganizer.Instance.saveData.tutorialData.SetPageShown(DataTableTutorialPage.ID.StrengthenWeapon);	// the equipment screen's guide
			SaveDataOrganizer.Instance.saveData.tutorialData.SetPageShown(DataTableTutorialPage.ID.SkillboardUsage);	// the skill board's

			// Each button opens its screen; Cancel comes back to the top with that button selected.
			var top = home.CampTopPanel;
			var screens = new[] { (UXHCampTopPanel.MainButtonIndex.Mission, Panel.MissionSelect), (UXHCampTopPanel.MainButtonIndex.Equipment, Panel.EquipmentTop), (UXHCampTopPanel.MainButtonIndex.SkillBoard, Panel.SkillBoard), (UXHCampTopPanel.MainButtonIndex.Album, Panel.Album), (UXHCampTopPanel.MainButtonIndex.Tutorial, Panel.Tutorial), (UXHCampTopPanel.MainButtonIndex.Options, Panel.OptionsTop) };
			int at = UXHCampTopPanel.MainButtonIndex.Mission;
			foreach (var (button, screen) in screens)
			{
				Engine.Frames(30);
				for (; at < button; at++) TalkEventScene.Press("<Gamepad>/dpad/down");
				TalkEventScene.Press("<Gamepad>/buttonSouth");
				Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(screen), 300), "not opened: " + screen);
				Engine.Frames(60);
				TalkEventScene.Press("<Gamepad>/buttonEast");
				Assert.True(TalkEventScene.Until(() => home.IsInCampTop, 300), "not back from " + screen);
				Assert.True(TalkEventScene.Until(() => top.ButtonGroup.GetButton(button).gameObject == UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject, 120), "selected " + UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject?.transform.parent?.name);
			}

			// Cancel at the top leaves for the title.
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Assert.True(TalkEventScene.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ChapterTitle", 600), "not at the title");
			Assert.Equal(0, Engine.ErrorCount);
		}

		// Mission select opens with its first row as the focal mission (its world map
		// shows); rows chosen by pad open the preview of missions 2 and 3 with their texts; square opens the buddy
		// items and Cancel comes back (from the preview, to the list on its mission); R1 chooses the next opened
		// difficulty and OK starts the mission sequence.
		[Fact]
		public void ThePreviewOpensTheBuddyItemsAndStartsTheMissionOnTheChosenDifficulty()
		{
			var home = EquipmentTests.Camp();
			var progress = SaveDataOrganizer.Instance.saveData.missionProgress;
			progress.EnableMissionFlag(DataTableMission.ID.MISSION_0001, MissionProgress.MissionFlag.NormalCleared, true);
			progress.EnableMissionFlag(DataTableMission.ID.MISSION_0002, MissionProgress.MissionFlag.NormalCleared, true);
			void Open(string button, int screen)
			{
				Engine.Frames(60);
				TalkEventScene.Press(button);
				Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(screen), 300), "not opened: " + screen);
			}
			string Location() => home.MissionPreviewPanel.transform.Find("Preview/Location").GetComponent<TMPro.TextMeshProUGUI>().text;
			Open("<Gamepad>/buttonSouth", Panel.MissionSelect);
			Engine.Frames(60);
			Assert.Equal(DataTableMission.ID.MISSION_0001, home.FocalMissionID);
			Assert.Equal(DataTableWorldMap.ID.Outbound, home.WorldMapBackgroundPanel.SelectedWorldMapID);
			// Down moves to the next opened mission (its world map shows); its preview shows its texts.
			TalkEventScene.Press("<Gamepad>/dpad/down");
			Assert.Equal(DataTableMission.ID.MISSION_0002, home.FocalMissionID);
			Assert.Equal(DataTableWorldMap.ID.Return, home.WorldMapBackgroundPanel.SelectedWorldMapID);
			Open("<Gamepad>/buttonSouth", Panel.MissionPreview);
			Assert.Equal("Mission 02 LocationName", Location());
			// Cancel comes back to the list on the focal mission, its world map showing.
			Open("<Gamepad>/buttonEast", Panel.MissionSelect);
			Engine.Frames(60);
			Assert.Equal(DataTableWorldMap.ID.Return, home.WorldMapBackgroundPanel.SelectedWorldMapID);
			TalkEventScene.Press("<Gamepad>/dpad/down");
			Open("<Gamepad>/buttonSouth", Panel.MissionPreview);
			Assert.Equal(DataTableMission.ID.MISSION_0003, home.FocalMissionID);
			Open("<Gamepad>/buttonEast", Panel.MissionSelect);
			Engine.Frames(60);
			Assert.Equal(DataTableMission.ID.MISSION_0003, home.FocalMissionID);
			Assert.Equal(DataTableWorldMap.ID.Outbound, home.WorldMapBackgroundPanel.SelectedWorldMapID);
			Open("<Gamepad>/buttonSouth", Panel.MissionPreview);
			Assert.Equal("Mission 03 LocationName", Location());
			Open("<Gamepad>/buttonWest", Panel.BuddyItemSelect);
			Open("<Gamepad>/buttonEast", Panel.MissionPreview);

			// Hard stays closed until every main mission is cleared on Normal and the one before (mission 2)
			// on Hard; Demonic waits for Hard.
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/rightShoulder");
			Assert.Equal(DataTableDifficulty.ID.Normal, home.MissionPreviewPanel.SelectedDifficultyID);
			var missions = global::App.Core.DataTable.Instance.GetTable<DataTableMission>();
			foreach (var id in missions.dictionary().Keys)
				if (!missions.Data(id).debugMission && !id.IsSubScenario()) progress.EnableMissionFlag(id, MissionProgress.MissionFlag.NormalCleared, true);
			progress.EnableMissionFlag(DataTableMission.ID.MISSION_0002, MissionProgress.MissionFlag.HardCleared, true);
			TalkEventScene.Press("<Gamepad>/rightShoulder");
			TalkEventScene.Press("<Gamepad>/rightShoulder");
			Assert.Equal(DataTableDifficulty.ID.Hard, home.MissionPreviewPanel.SelectedDifficultyID);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ChapterInGame", 600), "mission not started");
			Assert.Equal(DataTableMission.ID.MISSION_0003, GameManager.Instance.PlayMissionID);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// From a fresh save, the camp's guides (the album's, the hot spring's) show
		// in turn, each closed by pad; the first mission chosen in mission select runs its chain (the prologue's
		// and its own talk events, the mission, its result and the talk event after it) back to the camp (its panels
		// loaded on first use, or present in the scene), whose guide (the weapon skill's) shows and closes by pad; then
		// the top takes the pad: the album lists the stills in order (the prologue's named), then the skill board and
		// the equipment open, each back to the top with Cancel.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void AfterTheFirstMissionsClearTheCampsAlbumSkillBoardAndEquipmentOpen(bool lateLoad)
		{
			string Scene() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			void Talks(string next)
			{
				while (Scene() == "ChapterTalkEvent")
				{
					var chapter = MissionScene.PlayTalkEvent();
					Assert.True(TalkEventScene.Until(() => chapter == null, 1800), "talk event not over");
					Assert.True(TalkEventScene.Until(() => Scene() == "ChapterTalkEvent" || Scene() == next, 1800), Scene());
				}
				Assert.Equal(next, Scene());
			}
			var home = OpenCamp();
			Assert.Equal(EquipmentTests.Titles(DataTableText.ID.TutorialPage_Title_GuideAlbum, DataTableText.ID.TutorialPage_Title_Onsen), EquipmentTests.ReadGuide());
			EquipmentTests.OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.Mission, Panel.MissionSelect);
			Engine.Frames(60);
			Assert.Equal(DataTableMission.ID.MISSION_0001, home.FocalMissionID);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(Panel.MissionPreview), 300), "no preview");
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => Scene() == "ChapterTalkEvent", 600), Scene());
			Talks("ChapterInGame");
			MissionScene.Build(null);
			Assert.True(TalkEventScene.Until(() => MissionScene.State() == MissionSystem.MISSION_STATE.MISSION, 1200), "state " + MissionScene.State());
			Engine.Frames(60);
			MissionScene.Clear("ChapterTalkEvent");
			Talks("ChapterHome");
			var talks = SaveDataOrganizer.Instance.saveData.talkEventProgress;
			Assert.True(talks.IsTalkEventWatched(DataTableTalkEvent.ID.Main00A) && talks.IsTalkEventWatched(DataTableTalkEvent.ID.Main01A) && talks.IsTalkEventWatched(DataTableTalkEvent.ID.Main01B));
			home = EnterCamp(lateLoad);
			Assert.Equal(EquipmentTests.Titles(DataTableText.ID.TutorialPage_Title_WeaponSkill), EquipmentTests.ReadGuide());

			// Album: R1 lists the stills in the table's order, the prologue's by its name, the others locked.
			EquipmentTests.OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.Album, Panel.Album);
			var album = home.GetComponentInChildren<UXHAlbumPanel>();
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/rightShoulder");
			Engine.Frames(30);
			var rows = album.GetComponentsInChildren<UXJKSCommonListItem>().OrderBy(r => r.Index).Select(r => r.GetComponentInChildren<TMPro.TextMeshProUGUI>().text).ToArray();
			Assert.Equal(new[] { "Still 000", "Locked Still", "Locked Still" }, rows.Take(3));
			int at = UXHCampTopPanel.MainButtonIndex.Album;
			void Back(int button)
			{
				Engine.Frames(60);
				TalkEventScene.Press("<Gamepad>/buttonEast");
				Assert.True(TalkEventScene.Until(() => home.IsInCampTop, 300), "not back at the top");
				Engine.Frames(30);
				for (; at > button; at--) TalkEventScene.Press("<Gamepad>/dpad/up");
				TalkEventScene.Press("<Gamepad>/buttonSouth");
			}
			// Skill board (its first visit's guide), then the equipment (its guide).
			Back(UXHCampTopPanel.MainButtonIndex.SkillBoard);
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(Panel.SkillBoard), 300), "no skill board");
			EquipmentTests.ReadGuide();
			Back(UXHCampTopPanel.MainButtonIndex.Equipment);
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(Panel.EquipmentTop), 300), "no equipment");
			EquipmentTests.ReadGuide();
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Assert.True(TalkEventScene.Until(() => home.IsInCampTop, 300), "not back at the top");
			Assert.Equal(0, Engine.ErrorCount);
		}

		// MISSION_0011 (every main mission before it cleared), the first where both Hagane and Komimi fight,
		// started as the game starts it and cleared, its result paged by pad: the camp it returns to has Tsumugi, Iyo,
		// Hagane and Komimi present, as the next mission's row has them ready.
		[Fact]
		public void AfterAMissionWhereBAndCHaveJoinedTheCampHasThemPresent()
		{
			MissionScene.StartMission(() => {
				for (int n = 1; n < 11; n++)
					SaveDataOrganizer.Instance.saveData.missionProgress.EnableMissionFlag((DataTableMission.ID)System.Enum.Parse(typeof(DataTableMission.ID), "MISSION_" + n.ToString("0000")), MissionProgress.MissionFlag.NormalCleared, true);
			}, DataTableMission.ID.MISSION_0011);
			MissionScene.Clear("ChapterHome");
			EnterCamp();
			var present = Object.FindObjectsOfType<ChapterHomeCharacterController>().Where(c => c.IsInShowingPosition).Select(c => c.LoadedMenuCharacterID).OrderBy(c => c.ToString()).ToArray();
			Assert.Equal(new[] { DataTableMenuCharacter.ID.Hagane, DataTableMenuCharacter.ID.Iyo, DataTableMenuCharacter.ID.Komimi, DataTableMenuCharacter.ID.Tsumugi }, present);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// The final mission, started before the campaign is cleared on Normal, runs its chain (its talk
		// events, the mission and its result, the staff roll of a first clear, the ending's talk event) to the camp,
		// whose top shows the Normal clear's unlock dialogs in turn, each closed by pad, then its guides; chosen again
		// on Hard from mission select, its clear brings the Hard clear's dialog alone (the Normal ones show only once).
		[Fact]
		public void AfterTheGamesClearTheCampTopShowsItsUnlockDialogsInTurn()
		{
			// every main mission before the last one cleared on a difficulty (the save's)
			void ClearMainMissions(MissionProgress.MissionFlag flag)
			{
				var missions = global::App.Core.DataTable.Instance.GetTable<DataTableMission>();
				foreach (var id in missions.dictionary().Keys)
					if (!missions.Data(id).debugMission && !id.IsSubScenario() && id != DataTableMission.ID.MISSION_0027)
						SaveDataOrganizer.Instance.saveData.missionProgress.EnableMissionFlag(id, flag, true);
			}
			string Scene() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			void Dialogs(params DataTableText.ID[] texts)
			{
				var ui = PersistentUIControllerGF.Instance.PersistentUIController;
				foreach (var text in texts)
				{
					Assert.True(TalkEventScene.Until(() => ui.IsAlertOpen && ui.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Any(t => t.text == text.GetLocalizedText()), 300), "no dialog " + text);
					Engine.Frames(30);
					TalkEventScene.Press("<Gamepad>/buttonSouth");
				}
			}

			MissionScene.StartMission(() => ClearMainMissions(MissionProgress.MissionFlag.NormalCleared), DataTableMission.ID.MISSION_0027);
			var progress = SaveDataOrganizer.Instance.saveData.missionProgress;
			MissionScene.Clear("ChapterTalkEvent");
			Assert.True(progress.IsEnabledMissionFlag(DataTableMission.ID.MISSION_0027, MissionProgress.MissionFlag.NormalCleared));
			Assert.True(progress.CalcIsCampaignClearedOnDifficulty(MissionProgress.Difficulty.Normal, false));
			// the post-mission talk event, the staff roll, the ending's talk event, then the camp
			MissionScene.PlayTalkEvent();
			Assert.True(TalkEventScene.Until(() => Scene() == "ChapterStaffRoll", 1800), Scene());
			StaffRollTests.Build();
			Assert.True(TalkEventScene.Until(() => Scene() == "ChapterTalkEvent", 7200), Scene());
			MissionScene.PlayTalkEvent();
			Assert.True(TalkEventScene.Until(() => Scene() == "ChapterHome", 1800), Scene());
			var talks = SaveDataOrganizer.Instance.saveData.talkEventProgress;
			Assert.True(talks.IsTalkEventWatched(DataTableTalkEvent.ID.Main27C) && talks.IsTalkEventWatched(DataTableTalkEvent.ID.Main28A));
			var home = EnterCamp();
			Dialogs(DataTableText.ID.UnlockDialog_Title_CampBGM, DataTableText.ID.UnlockDialog_Title_BattleBGM, DataTableText.ID.UnlockDialog_Title_StaffRoll, DataTableText.ID.UnlockDialog_Title_Hard);
			// then the guides its save brings (its earlier clears' and the camp's first visit), each closed by pad
			var guides = new[] { DataTableTutorialPage.ID.WeaponSkill, DataTableTutorialPage.ID.Advice1, DataTableTutorialPage.ID.Advice2, DataTableTutorialPage.ID.Onsen };
			EquipmentTests.ReadGuide();
			Assert.All(guides, page => Assert.True(SaveDataOrganizer.Instance.saveData.tutorialData.IsPageShown(page)));
			Assert.False(ChapterHome.ShowNormalGameClearDialogs || ChapterHome.ShowHardGameClearDialogs);
			// The top takes input again: Options opens.
			EquipmentTests.OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.Options, Panel.OptionsTop);

			// The final mission chosen on Hard (every main mission before it cleared on Hard) goes from its clear straight
			// back to the camp, which shows the Hard clear's dialog alone.
			ClearMainMissions(MissionProgress.MissionFlag.HardCleared);
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Assert.True(TalkEventScene.Until(() => home.IsInCampTop, 300), "not back at the top");
			Engine.Frames(30);
			for (int i = UXHCampTopPanel.MainButtonIndex.Mission; i < UXHCampTopPanel.MainButtonIndex.Options; i++) TalkEventScene.Press("<Gamepad>/dpad/up");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(Panel.MissionSelect), 300), "no mission select");
			Engine.Frames(60);
			for (int i = 0; i < 40 && home.FocalMissionID != DataTableMission.ID.MISSION_0027; i++) TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(Panel.MissionPreview), 300), "no preview");
			Engine.Frames(60);
			for (int i = 0; i < 4 && home.MissionPreviewPanel.SelectedDifficultyID != DataTableDifficulty.ID.Hard; i++) TalkEventScene.Press("<Gamepad>/rightShoulder");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => Scene() == "ChapterInGame", 600), Scene());
			MissionScene.Build(null);
			Assert.True(TalkEventScene.Until(() => MissionScene.State() == MissionSystem.MISSION_STATE.MISSION, 1200), "state " + MissionScene.State());
			Engine.Frames(60);
			MissionScene.Clear("ChapterHome");
			Assert.True(progress.IsEnabledMissionFlag(DataTableMission.ID.MISSION_0027, MissionProgress.MissionFlag.HardCleared));
			Assert.True(progress.CalcIsCampaignClearedOnDifficulty(MissionProgress.Difficulty.Hard, false));
			home = EnterCamp();
			Dialogs(DataTableText.ID.UnlockDialog_Title_Demonic);
			EquipmentTests.OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.Options, Panel.OptionsTop);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
