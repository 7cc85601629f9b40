using App;
using App.ActorCartridge;
using App.AICore;
using App.AIEnemy;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.App
{
	// Job 5 (enemy AI): enemies made by ActorManager from their prefabs, whose brains think from the AI tables.
	public class EnemyAITests
	{
		[Fact]
		public void AnInfantryEnemySeesThePlayerDrawsAnAttackFromItsTableAndAttacks()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			SaveDataOrganizer.Instance.LoadSlotData(0);
			BattleDamageTests.Create(DataTableActor.ID.CAMERA, new Vector3(0, 2, -5));
			var player = BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			var enemy = BattleDamageTests.Create(DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, new Vector3(0, 0, 3), 180f);
			var ai = Assert.IsType<AIEnemyInfantrySword>(enemy.brain.brainClass);

			AttackCollider collider = null;
			for (int i = 0; i < 200 && collider == null; i++) {
				Engine.Frame();
				foreach (var c in Object.FindObjectsOfType<AttackCollider>())
					if (c.actor == enemy) collider = c;
			}
			Assert.True(ai.IsFindPlayer);
			Assert.Same(player, ai.targetActor);
			Assert.NotNull(collider);
			Assert.Equal(DataTableAct.ID.ENEMY_ATTACK_1_EASY_00, enemy.actPlayback.activeActID);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
