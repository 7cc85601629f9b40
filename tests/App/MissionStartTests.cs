using System.Reflection;
using App;
using App.Core;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using GF = Rensaren.GameFrame.GameFrame;

namespace Rensaren.Tests.App
{
	// Issue 9 job 1 (mission start): GameManager's mission sequence requests ChapterInGame; its launcher, created
	// in the loaded (empty) chapter scene as the engine would from the scene file, runs MissionInitialize over the
	// mission's stage and layout; the layout's player start (a scene object of the layout) is created by the test.
	static class MissionScene
	{
		internal static MissionSystem.MISSION_STATE State()
		{
			var f = typeof(MissionSystem).GetField("state", BindingFlags.Instance | BindingFlags.NonPublic);
			return (MissionSystem.MISSION_STATE)f.GetValue(MissionSystem.Instance);
		}

		// Boots, loads slot 0, starts the mission's scene progress sequence and builds the chapter's launcher
		// and the layout's player start; returns once the mission's start sequence has been entered.
		internal static void Start(DataTableMission.ID missionID)
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			Engine.Frames(10);
			SaveDataOrganizer.Instance.LoadSlotData(0);

			GameManager.Instance.CreateMissionSceneProgressSequence(missionID, DataTableDifficulty.ID.Normal);
			GameManager.Instance.AdvanceSceneProgress(null);
			Assert.True(TalkEventScene.Until(() => SceneManager.GetActiveScene().name == "ChapterInGame", 600));
			Assert.Equal(missionID, GameManager.Instance.PlayMissionID);

			// the chapter scene's launcher
			var root = TalkEventScene.Object("InGame", null);
			// (ChapterInGame is internal to App)
			root.AddComponent(typeof(GameManager).Assembly.GetType("ChapterInGame", true));
			root.SetActive(true);

			// the stage's base scene becomes the active one; the layout's player start is placed in it
			Assert.True(TalkEventScene.Until(() => SceneManager.GetActiveScene().name == "STG_0010_BASE", 600));
			var start = TalkEventScene.Object("PlayerStart", null);
			start.transform.position = new Vector3(1f, 0f, 2f);
			var positioning = start.AddComponent<MissionActorPositioning>();
			positioning.SetActorID(DataTableActor.ID.PLAYER00);
			positioning.SetInitSet(true);
			start.SetActive(true);
		}
	}

	public class MissionStartTests
	{
		[Fact]
		public void TheMissionSequenceLoadsStageLayoutPlayerAndBuddyAndItsStartEndsInMission()
		{
			MissionScene.Start(DataTableMission.ID.MISSION_0003);

			Assert.True(TalkEventScene.Until(() => MissionScene.State() == MissionSystem.MISSION_STATE.MISSION, 3000), "state " + MissionScene.State());
			var world = WorldObjects.Instance;
			Assert.NotNull(world.player);
			Assert.NotNull(world.camera);
			Assert.NotNull(world.buddyA);
			Assert.True(world.player.IsActive());
			Assert.Equal(new Vector3(1f, 0f, 2f), world.player.transform.position);
			Assert.True(GameManager.Instance.UseInMissionInputBindings);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
