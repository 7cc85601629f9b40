using System.Collections.Generic;
using System.IO;
using App;
using App.Core;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using Xunit;
using Action = UXBPauseMenuInternal.eEndpointAction;

namespace Rensaren.Tests.App
{
	// Pause and photo mode: the battle canvas's pause menu answers its buttons; photo mode takes a
	// screenshot, its edit panel changes the stage volume and the frame, and the UI hides and shows.
	public class PauseTests : AppServicesTestBase
	{
		const string PhotoModeButton = "PauseButton0";	// the first button, selected when the menu opens

		static string Selected => EventSystem.current.currentSelectedGameObject?.name;

		// Pauses the game and opens the menu as MissionSystem does on System_Pause, then presses photo mode.
		static List<Action> ChoosePhotoMode(UXBPauseMenu pause)
		{
			var answers = new List<Action>();
			TimeKeeper.Instance.isPause = true;
			pause.Show(answers.Add);
			Engine.Frames(30);
			Assert.Equal(PhotoModeButton, Selected);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Engine.Frames(30);
			return answers;
		}

		// In a running mission the pad's START pauses (TimeKeeper -> System_Pause -> MissionSystem opens the
		// canvas's pause menu); Cancel answers Nothing and MissionSystem resumes: time, the mission's clock and input.
		// (Retry and retire through the mission: MissionEndTests.RetryFromThePauseMenuReloadsTheMissionAndRetireLeavesIt.)
		[Fact]
		public void StartPausesTheMissionAndCancelResumesIt()
		{
			MissionScene.StartMission();
			var pause = BattleUIManager.Instance.battleController.PauseUIController;
			TalkEventScene.Press("<Gamepad>/start");
			Engine.Frames(30);
			Assert.True(pause.gameObject.activeInHierarchy);
			Assert.Equal(PhotoModeButton, Selected);
			Assert.True(TimeKeeper.Instance.isPause);
			Assert.Equal(0f, Time.timeScale);
			Assert.False(GameManager.Instance.UseInMissionInputBindings);
			float clock = MissionSystem.Instance.MissionRestTime;
			Engine.Frames(30);
			Assert.Equal(clock, MissionSystem.Instance.MissionRestTime);

			TalkEventScene.Press("<Gamepad>/buttonEast");
			Engine.Frames(30);
			Assert.False(pause.gameObject.activeInHierarchy);
			Assert.False(TimeKeeper.Instance.isPause);
			Assert.True(GameManager.Instance.UseInMissionInputBindings);
			Assert.True(MissionSystem.Instance.MissionRestTime > clock);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// In MISSION_0004 started as the game starts it, START pauses (time scale 0); photo mode's South
		// writes one picture (its white flash runs on unscaled time), East leaves photo mode, and East again the pause.
		[Fact]
		public void APhotoInAPausedMissionIsWrittenAndEastLeavesPhotoModeAndThePause()
		{
			MissionScene.StartMission(missionID: DataTableMission.ID.MISSION_0004);
			var pause = BattleUIManager.Instance.battleController.PauseUIController;
			TalkEventScene.Press("<Gamepad>/start");
			Engine.Frames(30);
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(PhotoModeButton, Selected);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => pause.PhotoStage == UXBPauseMenu.PhotoModeStage.Capture, 300), "no photo mode");
			Engine.Frames(30);

			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Engine.Frames(60);
			Assert.Single(Directory.GetFiles(AppServices.SaveFolder, "*.png"));

			TalkEventScene.Press("<Gamepad>/buttonEast");
			Engine.Frames(60);
			Assert.Equal(UXBPauseMenu.PhotoModeStage.None, pause.PhotoStage);
			Assert.Equal(PhotoModeButton, Selected);
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Engine.Frames(30);
			Assert.False(pause.gameObject.activeInHierarchy);
			Assert.False(TimeKeeper.Instance.isPause);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// From pause, the menu's second button opens the game options; left lowers the BGM volume a
		// step in the save data, and Cancel closes them back to the menu on that button.
		[Fact]
		public void ThePauseMenusOptionsSaveAChoiceAndCancelComesBack()
		{
			MissionScene.StartMission();
			var options = BattleUIManager.Instance.battleController.OptionsListPanel;
			TalkEventScene.Press("<Gamepad>/start");
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/dpad/down");
			Assert.Equal("PauseButton1", Selected);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => options.gameObject.activeInHierarchy && !options.IsAnimating, 300), "no options");
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/dpad/left");
			Assert.Equal(90, SaveDataOrganizer.Instance.saveData.optionsData.BGMVolumeAbsolute);
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Engine.Frames(60);
			Assert.False(options.gameObject.activeInHierarchy);
			Assert.Equal("PauseButton1", Selected);
			Assert.True(TimeKeeper.Instance.isPause);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// Without the stage's volume photo mode cannot start: the button logs an error and only closes the menu, which
		// answers Nothing (the game resumes) rather than a retry.
		[Fact]
		public void PhotoModeWithoutAStageVolumeOnlyClosesTheMenu()
		{
			var pause = BattleHudTests.BuildCanvas(stageVolume: false).PauseUIController;
			Assert.False(pause.IsPhotoModeVolumeInitialized);
			Assert.Equal(new[] { Action.Nothing }, ChoosePhotoMode(pause).ToArray());
			Assert.Equal(UXBPauseMenu.PhotoModeStage.None, pause.PhotoStage);
			Assert.False(pause.gameObject.activeInHierarchy);
			Assert.Equal(2, Engine.ErrorCount);	// 'null _postProcessVolume!' at the canvas's build, then the refused photo mode
		}

		[Fact]
		public void PhotoModeShootsEditsTheVolumeAndFrameHidesTheUIAndComesBack()
		{
			new PauseTests().Dispose();	// no save data (nor earlier shots) on disk
			var root = BattleHudTests.BuildCanvas();
			var pause = root.PauseUIController;
			var edit = root.PhotoModeEditPanel;
			var helpBar = PersistentUIControllerGF.ObjectInstance.HelpBar;
			GameManager.Instance.volume.profile.TryGet<DepthOfField>(out var dof);
			float focus = dof.focusDistance.value;

			Assert.Empty(ChoosePhotoMode(pause));	// photo mode keeps the menu open
			Assert.Equal(UXBPauseMenu.PhotoModeStage.Capture, pause.PhotoStage);
			Assert.True(edit.CameraHelpPane.gameObject.activeInHierarchy);
			Assert.False(edit.gameObject.activeInHierarchy);

			TalkEventScene.Press("<Gamepad>/buttonSouth");	// OK: a flash, then the shot
			Engine.Frames(60);
			Assert.Single(Directory.GetFiles(AppServices.SaveFolder, "*.png"));

			TalkEventScene.Press("<Gamepad>/buttonNorth");	// Y hides the UI, again shows it
			Assert.False(helpBar.IsVisible);
			Assert.False(edit.CameraHelpPane.IsActive);
			TalkEventScene.Press("<Gamepad>/buttonNorth");
			Assert.True(helpBar.IsVisible);
			Assert.True(edit.CameraHelpPane.IsActive);

			TalkEventScene.Press("<Gamepad>/rightStickPress");	// R3: the edit panel, on the lens page
			Engine.Frames(30);
			Assert.Equal(UXBPauseMenu.PhotoModeStage.Edit, pause.PhotoStage);
			Assert.True(edit.AllowInput);
			float start = dof.focusDistance.value;
			TalkEventScene.Press("<Gamepad>/dpad/right");
			Assert.Equal(start + 1f, dof.focusDistance.value);	// one step of the focus distance slider
			var frame = root.GetComponentInChildren<UXBPhotoModeFramePane>(true);
			Assert.False(frame.IsActive);
			TalkEventScene.Press("<Gamepad>/leftShoulder");	// the frame page (the tabs wrap)
			Engine.Frames(10);
			Assert.Equal((int)UXBPhotoModeEditPanel.ContentType.Frame, root.GetComponentInChildren<UXTabField>(true).SelectedTab);
			TalkEventScene.Press("<Gamepad>/dpad/right");
			Engine.Frames(10);
			Assert.True(frame.IsActive);

			TalkEventScene.Press("<Gamepad>/buttonEast");	// back to capture, then out of photo mode
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Engine.Frames(60);
			Assert.Equal(UXBPauseMenu.PhotoModeStage.None, pause.PhotoStage);
			Assert.Equal(focus, dof.focusDistance.value);	// the stage's own value is back
			Assert.Equal(PhotoModeButton, Selected);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
