using App;
using App.ActorCartridge;
using App.Core;
using Cysharp.Threading.Tasks;
using StandIn;
using UnityEngine;
using Xunit;
using GF = Rensaren.GameFrame.GameFrame;

namespace Rensaren.Tests.App
{
	// Damage: actors made by ActorManager from their table rows and prefabs; the engine's trigger
	// message raised as on contact.
	public class BattleDamageTests
	{
		internal static Actor Create(DataTableActor.ID id, Vector3 position, float yaw = 0f)
		{
			Actor made = null;
			UniTask.Void(async () => made = await ActorManager.Instance.CreateActor(id, false, position, Quaternion.Euler(0f, yaw, 0f), true));
			for (int i = 0; i < 60 && made == null; i++)
				Engine.Frame();
			Assert.NotNull(made);
			made.SetActive(true);
			Engine.Frames(5);
			return made;
		}

		// the attack collider the actor puts out within so many frames, or null
		internal static AttackCollider ColliderOf(Actor actor, int frames)
		{
			for (int i = 0; i < frames; i++) {
				Engine.Frame();
				foreach (var c in Object.FindObjectsOfType<AttackCollider>())
					if (c.actor == actor) return c;
			}
			return null;
		}

		// App booted, a slot loaded (as the title does), the stage's ground and the in-game camera made; with time effects on
		// where the test needs them (the mission's start sequence turns them on).
		internal static Actor World(bool timeEffects = false)
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			SaveDataOrganizer.Instance.LoadSlotData(0);
			if (timeEffects)
				TimeKeeper.Instance.pauseEnable = true;
			MissionScene.Ground(Vector3.zero);
			return Create(DataTableActor.ID.CAMERA, new Vector3(0, 2, -5));
		}

		[Fact]
		public void ThePlayersAttackColliderTouchingAnEnemyTakesHpWithHitStopReactionKnockbackAndBuddyGauge()
		{
			World(true);
			var player = Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			var enemy = Create(DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, new Vector3(0, 0, 1), 180f);
			Assert.Same(player, WorldObjects.Instance.player);
			var save = SaveDataOrganizer.Instance.saveData;
			float gaugeBefore = save.playerData.buddyAAttack.t + save.playerData.buddyBAttack.t + save.playerData.buddyCAttack.t;

			// the attack act's collider track puts out its collider at its frame
			Assert.True(player.actPlayback.RequestAct(DataTableAct.ID.ATTACK_LOW_00));
			var collider = ColliderOf(player, 10);
			Assert.NotNull(collider);

			Engine.RaiseTrigger("OnTriggerStay", enemy.physicsCollider, collider.GetComponent<Collider>());
			// 10 x 1.5 (the collider's attack ratio) from 30
			Assert.Equal(15f, enemy.parameter.actorParameter.hp.t, 3);
			Assert.True(save.playerData.buddyAAttack.t + save.playerData.buddyBAttack.t + save.playerData.buddyCAttack.t > gaugeBefore, "buddy gauge");
			bool stopped = false;
			for (int i = 0; i < 4; i++) {
				Engine.Frame();
				stopped |= Time.timeScale == 0f;
			}
			Assert.True(stopped, "hit stop");
			// level 1 less the enemy's Middle defence, facing the player
			Assert.Equal(DataTableAct.ID.DMG_GROUND_0F, enemy.actPlayback.activeActID);
			Engine.Frames(10);
			Assert.True(enemy.transform.position.z > 1.05f, "knockback " + enemy.transform.position);

			// the same collider within its interval does not hit again
			Engine.RaiseTrigger("OnTriggerStay", enemy.physicsCollider, collider.GetComponent<Collider>());
			Assert.Equal(15f, enemy.parameter.actorParameter.hp.t, 3);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void AKillingHitPaysTheEnemysGoldThroughItsCoinsToTheMissionAndTheHud()
		{
			var root = BattleHudTests.BuildCanvas();
			var player = WorldObjects.Instance.player;
			var enemy = Create(DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, new Vector3(0, 0, 1), 180f);
			enemy.parameter.actorParameter.hp.t = 10f;
			int before = GameManager.Instance.MoneyInGame;
			Assert.True(player.actPlayback.RequestAct(DataTableAct.ID.ATTACK_LOW_00));
			var collider = ColliderOf(player, 10);
			Engine.RaiseTrigger("OnTriggerStay", enemy.physicsCollider, collider.GetComponent<Collider>());
			Assert.Equal(0f, enemy.parameter.actorParameter.hp.t, 3);

			// the coin flies to the HUD's counter and pays the enemy's money (5, its difficulty row) when it lands
			var coin = System.Array.Find(Object.FindObjectsOfType<GoldEffectController>(), c => c.gameObject.activeInHierarchy);
			Assert.NotNull(coin);
			Assert.Equal(before, GameManager.Instance.MoneyInGame);
			Engine.Frames(120);
			Assert.False(coin.gameObject.activeInHierarchy);
			Assert.Equal(before + 5, GameManager.Instance.MoneyInGame);
			Assert.Equal((before + 5).ToString("n0"), root.InGameUIController.MissionGoldCounter.GetComponentInChildren<UXFormattedText>(true).Text.text);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
