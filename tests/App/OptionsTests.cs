using System.Linq;
using App;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;
using Panel = ChapterHome.SubPanel;

namespace Rensaren.Tests.App
{
	// The options, from the camp (CampTests builds the home scene).
	public class OptionsTests : AppServicesTestBase
	{
		static void Down(int rows)
		{
			for (int i = 0; i < rows; i++) { TalkEventScene.Press("<Gamepad>/dpad/down"); Engine.Frames(5); }
		}

		static bool KeyDown(string key)
		{
			UnityEngine.InputSystem.InputSystem.SetControl(key, 1);
			Engine.Frame();
			bool down = Rensaren.GameFrame.Cartridge.GFCInput.Instance.ButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.Button01);
			UnityEngine.InputSystem.InputSystem.SetControl(key, 0);
			Engine.Frame();
			return down;
		}

		static GameObject Selected => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

		[Fact]
		public void TheCampsOptionsSaveTheirChoicesResetAfterAConfirmAndTheLicenceScrolls()
		{
			var home = EquipmentTests.Camp();	// past its first visit's guide
			var org = SaveDataOrganizer.Instance;
			var options = org.saveData.optionsData;
			org.saveData.playerBasic.SetSkillOpen(DataTableSkill.ID.FireLv1_HenshinMode);	// the loyalty skills are open: the cut-in rows show
			var missions = global::App.Core.DataTable.Instance.GetTable<DataTableMission>();
			foreach (var id in missions.dictionary().Keys)	// the campaign is cleared: the BGM choices show
				if (!missions.Data(id).debugMission && !id.IsSubScenario()) org.saveData.missionProgress.EnableMissionFlag(id, MissionProgress.MissionFlag.NormalCleared, true);
			TalkEventScene.Press("<Gamepad>/dpad/up");	// the list wraps from Mission to Options
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(Panel.OptionsTop), 300), "no options top");
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonSouth");	// Game
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(Panel.OptionsMonotype), 300), "no options list");
			Engine.Frames(30);

			// Game: left lowers the BGM volume a step; the camera's vertical direction and the battle
			// cut-ins turn with right.
			TalkEventScene.Press("<Gamepad>/dpad/left");
			Assert.Equal(90, options.BGMVolumeAbsolute);
			Down(3);
			TalkEventScene.Press("<Gamepad>/dpad/right");
			Assert.Equal(OptionsData.SelectDirection.Reversed, options.CameraVerticalDirection);
			Down(9);
			TalkEventScene.Press("<Gamepad>/dpad/right");
			Assert.Equal(OptionsData.OnOff.Off, options.PlayBattleCutInOnOff);
			Down(1);
			TalkEventScene.Press("<Gamepad>/dpad/right");
			Assert.Equal(OptionsData.BattleCutInToPlayForBuddy.Random, options.BattleCutInToPlayForIyo);
			// The camp's BGM choice steps to the next track, and the camp plays it.
			Down(3);
			TalkEventScene.Press("<Gamepad>/dpad/right");
			Assert.Equal(OptionsData.BGMOverrideIndex.DivineTuning, options.CampBGMOverrideIndex);
			Assert.True(SoundPlayerGF.Instance.IsPlayingBGMFromTableID(DataTableBGM.ID.BGMOPENING));

			// Controls: the pad preset steps to B.
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(Panel.OptionsTop), 300), "not back at the options top");
			Engine.Frames(30);
			Down(1);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(Panel.OptionsMonotype), 300), "no controls list");
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/dpad/right");
			Assert.Equal(OptionsData.ControllerPreset.B, options.ActiveControllerPreset);

			// R1 turns to the keyboard tab; its fifth row (jump, space) is rebound to M with a key press.
			const DataTableKeyboardFunction.ID jump = DataTableKeyboardFunction.ID.Jump;
			TalkEventScene.Press("<Gamepad>/rightShoulder");
			Engine.Frames(30);
			Down(4);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Engine.Frames(10);
			TalkEventScene.Press("<Keyboard>/m");
			Engine.Frames(10);
			Assert.Equal(DataTableKeySpriteType.ID.M_Key, GameManager.Instance.InputBindingsManager.GetInMissionKeyboardFunctionInput(jump));

			// Leaving the options writes the slot.
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(Panel.OptionsTop), 300), "not back at the options top");
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Assert.True(TalkEventScene.Until(() => home.IsInCampTop, 300), "not back at the camp");
			Engine.Frames(30);
			var saved = org.CheckSaveDataInSlot(0).optionsData;
			Assert.Equal((90, OptionsData.SelectDirection.Reversed, OptionsData.OnOff.Off, OptionsData.ControllerPreset.B, OptionsData.BGMOverrideIndex.DivineTuning),
				(saved.BGMVolumeAbsolute, saved.CameraVerticalDirection, saved.PlayBattleCutInOnOff, saved.ActiveControllerPreset, saved.CampBGMOverrideIndex));
			Assert.Equal(DataTableKeySpriteType.ID.M_Key, org.CheckSaveDataInSlot(0).steamData.GetKeyboardFunctionInputOverride(jump));
			// A mission's bindings read M (not space) as the jump (GFCInput's Button01).
			GameManager.Instance.UseInMissionInputBindings = true;
			Assert.True(KeyDown("<Keyboard>/m"));
			Assert.False(KeyDown("<Keyboard>/space"));
			GameManager.Instance.UseInMissionInputBindings = false;

			// Triangle on the options top resets them all after a Yes (its result is shown after).
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(Panel.OptionsTop), 300), "no options top");
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonNorth");
			Assert.True(TalkEventScene.Until(() => ui.IsConfirmOpen, 60), "no confirm");
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => ui.IsAlertOpen, 60), "no result");
			Assert.Equal((OptionsData.VolumeDefaultAbsolute, OptionsData.SelectDirection.Normal, OptionsData.OnOff.On, OptionsData.ControllerPreset.A),
				(options.BGMVolumeAbsolute, options.CameraVerticalDirection, options.PlayBattleCutInOnOff, options.ActiveControllerPreset));
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => !ui.IsAnyDialogOpen, 300));
			Engine.Frames(30);

			// The licence scrolls down with the right stick.
			Down(2);	// the cursor came back on Game
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(Panel.OptionsLicense), 300), "no licence");
			Engine.Frames(30);
			var bar = home.CurrentPanel.GetComponentInChildren<UnityEngine.UI.Scrollbar>();
			Assert.Equal(1f, bar.value);
			UnityEngine.InputSystem.InputSystem.SetControl("<Gamepad>/rightStick/y", 1);
			Engine.Frames(60);
			UnityEngine.InputSystem.InputSystem.SetControl("<Gamepad>/rightStick/y", 0);
			Assert.InRange(bar.value, 0.8f, 0.9f);	// 0.15 a second
			Assert.Equal(0, Engine.ErrorCount);
		}

		// The keyboard tab's rows are let go without errors when the camp is left (here
		// for the staff roll) after the tab was shown.
		[Fact]
		public void LeavingTheCampAfterTheKeyboardTabLogsNoError()
		{
			var home = EquipmentTests.Camp();
			SaveDataOrganizer.Instance.saveData.talkEventProgress.SetTalkEventWatched(DataTableTalkEvent.ID.Main28A);
			EquipmentTests.OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.Options, Panel.OptionsTop);
			Engine.Frames(30);
			Down(1);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(Panel.OptionsMonotype), 300), "no controls list");
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/rightShoulder");	// the keyboard tab
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(Panel.OptionsTop), 300), "not back at the options top");
			Engine.Frames(30);
			Down(2);	// the staff roll row
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ChapterStaffRoll", 600), "no staff roll");
			Engine.Frames(30);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// After the staff roll was seen (its last talk event, Main28A, watched) the options top
		// lists it; choosing it plays the staff roll and comes back on its row. Quit asks first; Cancel keeps the game.
		[Fact]
		public void TheStaffRollRowPlaysItOnceSeenAndQuitAsksFirst()
		{
			var home = EquipmentTests.Camp();
			SaveDataOrganizer.Instance.saveData.talkEventProgress.SetTalkEventWatched(DataTableTalkEvent.ID.Main28A);
			EquipmentTests.OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.Options, Panel.OptionsTop);
			Engine.Frames(30);
			var rows = home.OptionsTopPanel.GetComponentsInChildren<UXJKSCommonListItem>().Select(r => r.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
			Assert.Contains(DataTableText.ID.Options_Category_StaffRoll.GetLocalizedText(), rows);
			Down(3);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ChapterStaffRoll", 600), "no staff roll");
			var (_, viewport) = StaffRollTests.Build();
			Assert.True(TalkEventScene.Until(() => null != StaffRollTests.Credit(viewport, "Director"), 600), "the roll did not play");
			Assert.True(TalkEventScene.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ChapterHome", 900), "not back");
			home = CampTests.BuildHome();
			Assert.True(TalkEventScene.Until(() => home.IsAsyncInitComplete && home.CheckPanelActive(Panel.OptionsTop), 900), "not back at the options top");
			Engine.Frames(30);
			Assert.Equal((int)UXHOptionsTopPanel.ListItem.StaffRoll, Selected.GetComponent<UXListItem>().Index);

			// Quit asks first; Cancel keeps the game, on the quit row.
			bool quit = false;
			System.Action onQuit = () => quit = true;
			Application.quitting += onQuit;
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;
			Down(1);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => ui.IsConfirmOpen, 60), "no confirm");
			Assert.Contains(DataTableText.ID.QuitGame_CheckDialog.GetLocalizedText(), ui.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text));
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Assert.True(TalkEventScene.Until(() => !ui.IsAnyDialogOpen, 60), "confirm not closed");
			Engine.Frames(30);
			Application.quitting -= onQuit;
			Assert.False(quit);
			Assert.True(home.CheckPanelActive(Panel.OptionsTop));
			Assert.Equal((int)UXHOptionsTopPanel.ListItem.QuitGame, Selected.GetComponent<UXListItem>().Index);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
