using App;
using App.Core;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Rensaren.Tests.App
{
	// Clear, fail, retry: the mission's messages, as the stage's zones, the player's death and
	// the mission script send them, take the mission to its result, a respawn, a game over and a retry.
	public class MissionEndTests : AppServicesTestBase
	{
		static void Send(DataTableMessage.ID id) => GameManager.Instance.Send(new GameManagerMessage.Packet(id, 0));

		[Fact]
		public void AFallCostsItsShareOfHpAndRespawnsThePlayerAtTheSpawn()
		{
			MissionScene.StartMission();
			var player = WorldObjects.Instance.player;
			var hp = player.parameter.actorParameter.hp;
			float before = hp.t;
			MissionSystem.SetActorTransform(player, new Vector3(4f, -30f, 9f), Quaternion.identity);

			Send(DataTableMessage.ID.InGame_PlayerFall);
			Assert.Equal(before - hp.max * Constants.kFallDamageNormal[0] / 100f, hp.t, 3);
			Assert.True(TalkEventScene.Until(() => MissionScene.State() == MissionSystem.MISSION_STATE.MISSION
				&& WorldObjects.Instance.player.transform.position == new Vector3(1f, 0f, 2f), 600));
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void ThePlayersDeathWithoutExtraLivesEndsInGameOverAndRetriesTheMission()
		{
			MissionScene.StartMission();
			var player = WorldObjects.Instance.player;
			player.parameter.actorParameter.hp.t = 0f;
			Send(DataTableMessage.ID.InGame_PlayerDead);
			Assert.Equal(MissionSystem.MISSION_STATE.LOSE, MissionScene.State());

			Assert.True(TalkEventScene.Until(() => MissionScene.State() == MissionSystem.MISSION_STATE.MISSION, 3000), "state " + MissionScene.State());
			var again = WorldObjects.Instance.player;
			Assert.Equal(again.parameter.actorParameter.hp.max, again.parameter.actorParameter.hp.t);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// MISSION_0003's row holds a layout, the player's start cut-in and a weapon reward; MISSION_0004's (as the other
		// rows mission select offers) none of them.
		[Theory]
		[InlineData(DataTableMission.ID.MISSION_0003)]
		[InlineData(DataTableMission.ID.MISSION_0004)]
		public void AClearSavesTheMissionsProgressAndGoesOnToTheResult(DataTableMission.ID mission)
		{
			MissionScene.StartMission(null, mission);
			// the mission's buddy A gains affection (as a defeated enemy gives it)
			var basic = SaveDataOrganizer.Instance.saveData.playerBasic;
			basic.AddAffection(BuddyType.A, 120);
			Assert.Null(basic.GetWeapon(DataTableWeapon.ID.MetumanoKen));
			Send(DataTableMessage.ID.InGame_MissionClear);
			var progress = SaveDataOrganizer.Instance.saveData.missionProgress;
			Assert.True(TalkEventScene.Until(() => MissionScene.State() == MissionSystem.MISSION_STATE.RESULT_AFTER, 3000), "state " + MissionScene.State());
			Assert.True(progress.IsEnabledMissionFlag(mission, MissionProgress.MissionFlag.NormalCleared));
			// the affection pane shows buddy A's gain
			var result = BattleUIManager.Instance.battleController;
			var added = System.Array.Find(result.GetComponentsInChildren<Transform>(true), t => t.name == "ResultDearness0Add");
			Assert.Equal("+  120", added.GetComponent<UXFormattedText>().Text.text);
			// OK pages through the result; its end goes on with the sequence, to the camp
			for (int i = 0; i < 40 && SceneManager.GetActiveScene().name != "ChapterHome"; i++) {
				TalkEventScene.Press("<Gamepad>/buttonSouth");
				Engine.Frames(30);
				if (result != null) BattleHudTests.ShowWeaponPaneOnItsPage(result);
			}
			Assert.Equal("ChapterHome", SceneManager.GetActiveScene().name);
			// the gauge wrote the gain and the level it reached to the save when it finished; a weapon reward was added
			Assert.Equal(120, basic.GetAffectionOld(BuddyType.A));
			Assert.Equal(2, basic.GetAffectionLevel(BuddyType.A));
			Assert.Equal(mission == DataTableMission.ID.MISSION_0003 ? DataTableWeaponLevel.ID.MetumanoKen_Level01 : (DataTableWeaponLevel.ID?)null, basic.GetWeapon(DataTableWeapon.ID.MetumanoKen)?.currentLevel);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void RetryFromThePauseMenuReloadsTheMissionAndRetireLeavesIt()
		{
			// a save whose camp is open, so the pause menu offers retire below retry
			MissionScene.StartMission(() => SaveDataOrganizer.Instance.saveData.missionProgress.EnableMissionFlag(
				DataTableMission.ID.MISSION_0001, MissionProgress.MissionFlag.NormalCleared, true));
			MissionSystem.SetActorTransform(WorldObjects.Instance.player, new Vector3(6f, 0f, 7f), Quaternion.identity);
			void Choose(int up)
			{
				TalkEventScene.Press("<Gamepad>/start");
				Engine.Frames(60);
				for (int i = 0; i < up; i++) TalkEventScene.Press("<Gamepad>/dpad/up");
				TalkEventScene.Press("<Gamepad>/buttonSouth");
			}

			Choose(2);
			Assert.True(TalkEventScene.Until(() => MissionScene.State() == MissionSystem.MISSION_STATE.LOADING, 600), "retry");
			Assert.True(TalkEventScene.Until(() => MissionScene.State() == MissionSystem.MISSION_STATE.MISSION, 3000), "state " + MissionScene.State());
			Assert.Equal(new Vector3(1f, 0f, 2f), WorldObjects.Instance.player.transform.position);
			Engine.Frames(200);

			Choose(1);
			Assert.True(TalkEventScene.Until(() => SceneManager.GetActiveScene().name == "ChapterHome", 1200), SceneManager.GetActiveScene().name);
			Assert.False(GameManager.Instance.IsInSceneProgressSequence);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
