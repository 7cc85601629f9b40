using App;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.App
{
	// A defeated enemy leaves: the layout's enemy, standing on the stage's ground (moved by
	// CharacterControllerPlus), cut down by the player's Square attacks, plays its dead act, is removed from the world when
	// its dead timer runs out, and the mission script's IF_NOT_EXIST_ENEMY then holds and wins the mission.
	public class EnemyDefeatTests : AppServicesTestBase
	{
		[Theory]
		[InlineData(DataTableMission.ID.MISSION_0003, DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1)]
		[InlineData(DataTableMission.ID.MISSION_0005, DataTableActor.ID.ENEMY_CHIEF_0001_A_LV1)]
		public void KillingTheLayoutsEnemyByPadRemovesItAndTheScriptClearsTheMission(DataTableMission.ID mission, DataTableActor.ID enemyID)
		{
			MissionScene.StartMission(() => {
				MissionScene.Header("MissionScript/MISSIONSCRIPT_DEFEAT");
				var at = MissionScene.Place("Enemy", enemyID, new Vector3(1f, 0f, 3f));
				at.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
				at.gameObject.SetActive(true);
			}, mission);
			var world = WorldObjects.Instance;
			var player = world.player;
			var enemy = MissionSystem.Instance.FindActor("Enemy");
			Assert.Contains(enemy, world.enemyList);
			Assert.True(enemy.controller.characterController.isGround);
			Assert.Equal(0f, enemy.transform.position.y, 2);

			// Square until the enemy's HP is gone, each attack's collider touching it
			for (int i = 0; i < 40 && enemy.parameter.actorParameter.hp.t > 0f; i++) {
				TalkEventScene.Press("<Gamepad>/buttonWest");
				var collider = BattleDamageTests.ColliderOf(player, 15);
				if (collider != null)
					Engine.RaiseTrigger("OnTriggerStay", enemy.physicsCollider, collider.GetComponent<Collider>());
				TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.IDLE, 60);
			}
			Assert.Equal(0f, enemy.parameter.actorParameter.hp.t, 3);
			Engine.Frames(2);
			Assert.True(enemy.actPlayback.isState(ActPlaybackState.State.ActTypeDead), "dead act " + enemy.actPlayback.activeActID);

			// dead, it is still listed and found by name, so the script waits
			Assert.Same(enemy, MissionSystem.Instance.FindActor("Enemy"));
			Assert.Equal(MissionSystem.MISSION_STATE.MISSION, MissionScene.State());

			// its dead timer runs out: it leaves the world, the script no longer finds it and wins the mission
			Assert.True(TalkEventScene.Until(() => !world.enemyList.Contains(enemy), 600), "still listed");
			Assert.True(TalkEventScene.Until(() => MissionScene.State() == MissionSystem.MISSION_STATE.RESULT_AFTER, 3000), "state " + MissionScene.State());
			Assert.True(SaveDataOrganizer.Instance.saveData.missionProgress.IsEnabledMissionFlag(mission, MissionProgress.MissionFlag.NormalCleared));
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
