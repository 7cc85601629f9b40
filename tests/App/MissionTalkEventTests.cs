using System.Collections.Generic;
using System.Reflection;
using App;
using App.Core;
using Rensaren.GameFrame.Cartridge;
using StandIn;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using Xunit;

namespace Rensaren.Tests.App
{
	// A talk event inside a mission (and its movie): MissionSystem.TalkEvent (the mission script's TALK) for a talk event,
	// which hides the mission, plays the event in ChapterTalkEvent loaded as a sub-scene (its launcher made there
	// by the test, as the engine would from the scene file) and resumes the mission after it; a watched event is
	// not played again. The mission is one whose pre-mission talk event plays before it (its row had no script: the
	// talk scene threw loading nothing and never handed on).
	public class MissionTalkEventTests : AppServicesTestBase
	{
		[Fact]
		public void ATalkEventPlaysAsASubSceneAndTheMissionResumesAfterIt()
		{
			var eventID = DataTableTalkEvent.ID.UnitTest;	// its script plays a movie first, then lines and a present
			// MISSION_0027, never cleared: its pre-mission talk event Main27A plays through first, then the mission starts
			MissionScene.StartMission(null, DataTableMission.ID.MISSION_0027);
			Assert.True(SaveDataOrganizer.Instance.saveData.talkEventProgress.IsTalkEventWatched(DataTableTalkEvent.ID.Main27A));
			var player = WorldObjects.Instance.player;

			MissionSystem.Instance.TalkEvent(eventID, true);
			var subScenes = (List<SceneInstance>)typeof(SceneOrganizer).GetField("m_subScenes", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SceneOrganizer.Instance);
			Assert.True(TalkEventScene.Until(() => subScenes.Count == 1, 600), "sub-scene");
			Assert.False(player.gameObject.activeInHierarchy);
			Assert.False(GameManager.Instance.UseInMissionInputBindings);

			var missionScene = SceneManager.GetActiveScene();
			SceneManager.SetActiveScene(subScenes[0].Scene);
			var chapter = TalkEventScene.Build();
			SceneManager.SetActiveScene(missionScene);
			Assert.True(TalkEventScene.Until(() => SaveDataOrganizer.Instance.saveData.talkEventProgress.IsTalkEventWatched(eventID), 600), "watched");
			var ui = chapter.GetComponentInChildren<UXEUIController>();
			var mana = chapter.GetComponentInChildren<UXFullscreenManaWindow>();
			Assert.True(TalkEventScene.Until(() => mana.IsOpen, 600), "movie");
			Assert.True(TalkEventScene.Until(() => ui.IsMainMessageWindowActive, 600), "statement");
			Assert.False(mana.IsOpen);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => ui.PresentPane.IsPlaying, 300), "present");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			TalkEventScene.Press("<Gamepad>/buttonNorth");

			Assert.True(TalkEventScene.Until(() => !MissionSystem.Instance.IsTalkEvent(), 1800), "resumed");
			Assert.Empty(subScenes);
			Assert.True(chapter == null);
			Assert.True(player.gameObject.activeInHierarchy);
			Assert.True(GameManager.Instance.UseInMissionInputBindings);
			Assert.Equal(MissionSystem.MISSION_STATE.MISSION, MissionScene.State());

			// an event already watched is not played again: the mission goes on
			MissionSystem.Instance.TalkEvent(eventID, true);
			Engine.Frames(5);
			Assert.False(MissionSystem.Instance.IsTalkEvent());
			Assert.True(MissionSystem.Instance.IsMissionUpdate());
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
