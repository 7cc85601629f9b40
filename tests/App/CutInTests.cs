/*
 * Each test boots one of two cut-in managers, requests a play, then steps the engine one frame at
 * a time in bounded loops until a callback flag or manager state changes. The real-time tests
 * check that the world root is hidden and the main camera swapped while a timeline plays, and that
 * both come back afterwards. They also cover refused requests, early cancelling by input, and the
 * result's pause hand-off. The special-skill tests build the battle canvas first, then watch the
 * UI animator, the switch to 3D and the saved played flags. Every test ends by asserting the
 * engine logged no errors.
 */
using App;
using App.ActorCartridge;
using App.Core;
using App.SpSkillCutIn;
using RealTimeCutIn;
using StandIn;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.App
{
	// Cut-ins: the real-time cut-in system plays its director's timelines; the special-skill cut-in
	// shows the buddy's UI cut-in and its 3D timeline.
	public class CutInTests
	{
		// A booted world with a slot loaded and the in-game camera, and the real-time cut-in system ready.
		static RealTimeCutInSystemManager BootRealTime()
		{
			BattleDamageTests.World();
			var rt = RealTimeCutInSystemManager.Instance;
			rt.Initialize();
			// The 120-frame bound makes a manager that never gets ready fail the assert below
			// instead of hanging the test.
			for (int i = 0; i < 120 && rt.GetState() != RealTimeCutInSystemManager.State.Ready; i++)
				Engine.Frame();
			Assert.Equal(RealTimeCutInSystemManager.State.Ready, rt.GetState());
			return rt;
		}

		[Fact]
		public void ABattleCutInPlaysItsTimelineThenGivesBackTheWorldAndCamera()
		{
			var rt = BootRealTime();
			// Captured before playing so the identity checks can show the cut-in camera replaced
			// Camera.main and that the very same camera object is main again afterwards.
			var mainCamera = Camera.main;
			bool finished = false;
			Assert.True(rt.PlayBattle(DataTableRealTimeCutIn.ID.BATTLE_CUTIN01, () => finished = true));
			// Loading may take several frames before IsPlaying turns true, and the extra 20 frames
			// let the timeline's clips start before anything is inspected.
			for (int i = 0; i < 60 && !rt.IsPlaying(); i++) Engine.Frame();
			Engine.Frames(20);
			// the world is hidden and the cut-in camera shows the timeline's actor, object and effect
			Assert.False(WorldObjects.Instance.worldObjectRoot.activeSelf);
			Assert.NotSame(mainCamera, Camera.main);
			var player = rt.GetActor(DataTableRealTimeCutInActors.ID.PLAYER00);
			Assert.True(player.gameObject.activeInHierarchy);
			// The enum value is cast to int and compared with the animator's full-path hash, so
			// that enum must hold state hashes.
			Assert.Equal((int)AnimatorStateIDRealTimeCutIn.BATTLE_MOVIE_01, player.animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
			Assert.NotNull(Camera.main.transform.Find("RTCUTIN_OBJ_SPEEDLINE(Clone)"));
			Assert.Contains(player.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("EFFECT_EFF_STEP_GRAY"));
			for (int i = 0; i < 120 && !finished; i++) Engine.Frame();
			Assert.True(finished);
			// These checks run two frames after the callback, so restoring the world and camera
			// may trail the callback by that much.
			Engine.Frames(2);
			Assert.True(WorldObjects.Instance.worldObjectRoot.activeSelf);
			Assert.Same(mainCamera, Camera.main);
			Assert.False(WorldObjects.Instance.cutinRoot.activeSelf);
			// After finishing, the actor lookup returns null, so the cut-in's actors do not
			// outlive it.
			Assert.Null(rt.GetActor(DataTableRealTimeCutInActors.ID.PLAYER00));
			Assert.Equal(RealTimeCutInSystemManager.State.Ready, rt.GetState());
			Assert.Equal(0, Engine.ErrorCount);
		}

		// The object clip's prefab is the timeline's own, so a second battle cut-in shows its object again.
		[Fact]
		public void ASecondBattleCutInShowsItsObjectAgain()
		{
			var rt = BootRealTime();
			// Playing twice on one manager shows the second run still spawns the object instead of
			// finding it used up.
			for (int play = 0; play < 2; play++)
			{
				bool finished = false;
				Assert.True(rt.PlayBattle(DataTableRealTimeCutIn.ID.BATTLE_CUTIN01, () => finished = true));
				for (int i = 0; i < 60 && !rt.IsPlaying(); i++) Engine.Frame();
				Engine.Frames(20);
				Assert.NotNull(Camera.main.transform.Find("RTCUTIN_OBJ_SPEEDLINE(Clone)"));
				for (int i = 0; i < 120 && !finished; i++) Engine.Frame();
				Assert.True(finished);
				Engine.Frames(2);
			}
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void TheMissionStartPlaysTheBuddysPartThenThePlayersAndCallsBackOnce()
		{
			var rt = BootRealTime();
			int finished = 0;
			Actor buddy = null, player = null;
			Assert.True(rt.PlayMissionStart(DataTableMission.ID.MISSION_0003, () => finished++));
			// a request while one plays is refused and still calls back
			bool refused = false;
			// The refusal returns false and calls back at once, so the flag is checked without
			// stepping any frames.
			Assert.False(rt.PlayBattle(DataTableRealTimeCutIn.ID.BATTLE_CUTIN01, () => refused = true));
			Assert.True(refused);
			for (int i = 0; i < 300 && finished == 0; i++)
			{
				Engine.Frame();
				// The null-coalescing keeps the first non-null actor seen, since each actor may
				// exist only during its own part of the sequence.
				buddy = buddy ?? rt.GetActor(DataTableRealTimeCutInActors.ID.BUDDY_A);
				player = player ?? rt.GetActor(DataTableRealTimeCutInActors.ID.PLAYER00);
			}
			// Exactly one callback is expected even though the start plays two parts.
			Assert.Equal(1, finished);
			Assert.NotNull(buddy);
			Assert.NotNull(player);
			Engine.Frames(2);
			Assert.True(WorldObjects.Instance.worldObjectRoot.activeSelf);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void AnyPressThenOkWithinTheWindowCancelsTheCutInEarly()
		{
			var rt = BootRealTime();
			bool finished = false;
			rt.PlayBattle(DataTableRealTimeCutIn.ID.BATTLE_CUTIN01, () => finished = true);
			for (int i = 0; i < 60 && !rt.IsPlaying(); i++) Engine.Frame();
			// the first press only opens the cancel window
			TalkEventScene.Press("<Gamepad>/buttonNorth");
			Assert.True(rt.IsPlaying());
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			int frames = 0;
			// The frame count is kept outside the loop so the assert below can compare how quickly
			// the cancel took effect.
			for (; frames < 60 && !finished; frames++) Engine.Frame();
			Assert.True(finished);
			// the timeline's second would take 60 frames
			Assert.True(frames < 30, "cancelled after " + frames + " frames");
			Assert.True(WorldObjects.Instance.worldObjectRoot.activeSelf);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void TheResultHandsOverAtItsPauseTriggerCannotBeCancelledAndLeavesTheWorldHidden()
		{
			var rt = BootRealTime();
			bool finished = false, paused = false;
			// The third argument is the pause callback, fired when the timeline reaches its pause
			// trigger.
			Assert.True(rt.PlayResult(DataTableMission.ID.MISSION_0003, () => finished = true, () => paused = true));
			for (int i = 0; i < 120 && !paused; i++) Engine.Frame();
			Assert.True(paused);
			Assert.Equal(RealTimeCutInSystemManager.State.Pause, rt.GetState());
			// Input presses after the pause must not end it: 60 frames later the finish callback
			// has still not run.
			TalkEventScene.Press("<Gamepad>/buttonNorth");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Engine.Frames(60);
			Assert.False(finished);
			// the mission's end stops it
			rt.Stop();
			for (int i = 0; i < 60 && !finished; i++) Engine.Frame();
			Assert.True(finished);
			// Unlike a battle cut-in, a stopped result leaves the world root hidden.
			Assert.False(WorldObjects.Instance.worldObjectRoot.activeSelf);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// The battle canvas built (BattleUIManager hands its loyalty cut-in to the manager) and the manager ready.
		static SpSkillCutInManager BootSpSkill()
		{
			BattleHudTests.BuildCanvas();
			// the canvas's panels, enabled without a show, hold SE requests off (in the mission their show turns them on)
			SoundPlayerGF.EnableSERequests = true;
			var sp = SpSkillCutInManager.Instance;
			sp.Initialize();
			for (int i = 0; i < 120 && sp.GetState() != SpSkillCutInManager.State.Ready; i++)
				Engine.Frame();
			Assert.Equal(SpSkillCutInManager.State.Ready, sp.GetState());
			return sp;
		}

		[Fact]
		public void TheSpecialSkillCutInShowsTheUiThenTheLevelsTimelineMarksItPlayedAndCallsBack()
		{
			var sp = BootSpSkill();
			var mainCamera = Camera.main;
			var ui = BattleUIManager.Instance.battleController.LoyaltySkillCutInController;
			bool finished = false, uiShown = false, world3D = false, levelPose = false;
			sp.Play(BuddyType.A, SpecialSkillLevel.LV02, () => finished = true);
			for (int i = 0; i < 300 && !finished; i++)
			{
				Engine.Frame();
				// The In state is passed through, so the flag is latched with OR across frames.
				uiShown |= ui.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Base Layer.In");
				// Only the first playing frame is checked, when the 3D part should already have
				// hidden the world and swapped the camera.
				if (sp.IsPlaying() && !world3D)
				{
					world3D = true;
					Assert.False(WorldObjects.Instance.worldObjectRoot.activeSelf);
					Assert.NotSame(mainCamera, Camera.main);
				}
				// the level's timeline poses the buddy
				var binder = Object.FindObjectOfType<SpSkillCutInDirectorBinder>();
				levelPose |= binder != null && binder.BuddyActor != null
					&& binder.BuddyActor.animator.GetCurrentAnimatorStateInfo(0).fullPathHash == (int)AnimatorStateIDSpSkillCutIn.SPSKILLCUTIN_A02;
			}
			Assert.True(levelPose, "level 2 pose");
			Assert.True(uiShown, "UI cut-in");
			Assert.True(world3D, "3D cut-in");
			Assert.True(finished);
			Assert.True(SaveDataOrganizer.Instance.saveData.cutinPlayedFlags.IsPlayed(BuddyType.A, SpecialSkillLevel.LV02));
			Assert.True(WorldObjects.Instance.worldObjectRoot.activeSelf);
			Assert.Same(mainCamera, Camera.main);
			// The manager may reach Ready a few frames after the callback, so up to 30 frames are
			// allowed.
			for (int i = 0; i < 30 && sp.GetState() != SpSkillCutInManager.State.Ready; i++) Engine.Frame();
			Assert.Equal(SpSkillCutInManager.State.Ready, sp.GetState());
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void WithTheCutInOptionOffAnAlreadyPlayedLevelShowsOnlyTheUiCutIn()
		{
			var sp = BootSpSkill();
			var save = SaveDataOrganizer.Instance.saveData;
			// The option is off and the level is already marked played, the case in which the 3D
			// part is skipped.
			save.optionsData.PlayBattleCutInOnOff = OptionsData.OnOff.Off;
			save.cutinPlayedFlags.SetPlayed(BuddyType.A, SpecialSkillLevel.LV01);
			bool finished = false, world3D = false;
			sp.Play(BuddyType.A, SpecialSkillLevel.LV01, () => finished = true);
			for (int i = 0; i < 300 && !finished; i++)
			{
				Engine.Frame();
				// A hidden world root or the manager reporting playing on any frame counts as the
				// 3D part having run.
				world3D |= !WorldObjects.Instance.worldObjectRoot.activeSelf || sp.IsPlaying();
			}
			Assert.True(finished);
			Assert.False(world3D);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
