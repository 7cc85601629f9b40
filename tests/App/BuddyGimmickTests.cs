using System.Linq;
using App;
using App.ActorCartridge;
using App.AIBuddy;
using App.AICore;
using App.AIEnemy;
using App.Core;
using StandIn;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Item = App.DataTableBuddyItem.ID;

namespace Rensaren.Tests.App
{
	// Buddy A puts down each item she is given and it does its work.
	public class BuddyGimmickTests : AppServicesTestBase
	{
		// From MISSION_0003's start, the items taken in turn by pad (L3 held and released with A; R1 steps the active item):
		// the Bomb's blast and the Mine's (an infantry placed on it) hurt an infantry; the Decoy draws an infantry's target to
		// it for its lifetime, then is gone; the jar raises the player's HP lowered by an infantry's blow; the Shield takes an
		// infantry's blow (its weight throws the knockback back on the infantry); the Spike hurts the infantry on it, again
		// after its interval. Each item appears where A stands when she puts it down, the contacts raised where shapes overlap.
		[Fact]
		public void BuddyATakesEachItemInTurnAndItDoesItsWork()
		{
			MissionScene.StartMission(() => {
				foreach (var (name, z) in new[] { ("Watcher", 9f), ("Bombed", 12f), ("Mined", 15f), ("Striker", 18f) }) {
					var at = MissionScene.Place(name, DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, new Vector3(1f, 0f, z));
					at.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
					at.gameObject.SetActive(true);
				}
			});
			var gm = GameManager.Instance;
			var a = WorldObjects.Instance.buddyA;
			var player = WorldObjects.Instance.player;
			Actor Enemy(string name) => MissionSystem.Instance.FindActor(name);
			float Hp(Actor actor) => actor.parameter.actorParameter.hp.t;
			Collider Body(Actor actor) => actor.physicsCollider;
			Collider Blow(Actor attacker, int frames) => BattleDamageTests.ColliderOf(attacker, frames).GetComponent<Collider>();

			// A's slots hold the items, as a save's state may; no shipped row gives these items a use (their baseUseCount is 0
			// and the treasure box table's two boxes hold bombs), so each slot holds one, as a box would give it
			void Hold(params Item[] items) {
				for (int i = 0; i < Constants.BuddyMaxEquippableItemCount; i++) { gm.SetEquippedBuddyItem(i, items[i]); gm.SetBuddyItemHeldCount(i, 1); }
			}
			// L3 with A, once she is back beside the player: the active item's gimmick appears where she puts it down
			Actor Use(Item item, DataTableActor.ID gimmick) {
				Assert.True(TalkEventScene.Until(() => ((AIBuddyBase)a.brain.brainClass).thinkModeActive == ThinkMode.Trace, 600), "A in " + a.actPlayback.activeActID);
				Assert.Equal(item, gm.ActiveBuddyItem);
				TalkEventScene.Press("<Gamepad>/leftStickPress", 5);
				Actor put = null;
				for (int i = 0; i < 900 && put == null; i++) {
					Engine.Frame();
					put = Object.FindObjectsOfType<Actor>().FirstOrDefault(g => g.actorID == gimmick && g.IsActive());
				}
				Assert.True(put != null, item + " not put; A in " + a.actPlayback.activeActID);
				// carried (EX_CARRY) until she puts it down (EX_CARRY_END), then its first act begun
				var carried = new[] { DataTableAct.ID.NONE, DataTableAct.ID.EX_CARRY, DataTableAct.ID.EX_CARRY_END };
				Assert.True(TalkEventScene.Until(() => !carried.Contains(put.actPlayback.activeActID), 30), "in " + put.actPlayback.activeActID);
				Assert.True((put.transform.position - a.transform.position).magnitude < 0.01f, "put at " + put.transform.position);
				Assert.Equal(0, gm.GetBuddyItemHeldCount(gm.ActiveBuddyItemIndex));
				return put;
			}

			// the Bomb: its blast, an infantry beside it
			Hold(Item.Bomb, Item.Mine, Item.Decoy);
			var bomb = Use(Item.Bomb, DataTableActor.ID.GIMMICK_CHAR_001);
			var bombed = Enemy("Bombed");
			bombed.transform.position = bomb.transform.position + Vector3.right * 1.5f;
			Engine.RaiseTrigger("OnTriggerStay", Body(bombed), Blow(bomb, 120));
			Assert.True(Hp(bombed) < 30f, "bombed HP " + Hp(bombed));

			// the Mine (R1): an infantry placed on it sets it off
			TalkEventScene.Press("<Gamepad>/rightShoulder", 5);
			var mine = Use(Item.Mine, DataTableActor.ID.GIMMICK_CHAR_061);
			var mined = Enemy("Mined");
			mined.transform.position = mine.transform.position;
			Engine.RaiseTrigger("OnTriggerEnter", Body(mined), Body(mine));
			Engine.RaiseTrigger("OnTriggerStay", Body(mined), Blow(mine, 30));
			Assert.True(Hp(mined) < 30f, "mined HP " + Hp(mined));

			// the Decoy (R1): the infantry ahead takes it as its target for the decoy's lifetime; at its end it plays DEAD_F
			// and is gone, and the infantry's target is the player again
			TalkEventScene.Press("<Gamepad>/rightShoulder", 5);
			var decoy = Use(Item.Decoy, DataTableActor.ID.GIMMICK_CHAR_041);
			var watcher = (AIEnemyBase)Enemy("Watcher").brain.brainClass;
			Engine.Frames(2);
			Assert.Same(decoy, watcher.targetActor);
			bool dead = false;
			int frames = 0;
			for (; frames < 3000 && decoy.IsActive(); frames++) {
				Engine.Frame();
				dead |= decoy.actPlayback.activeActID == DataTableAct.ID.DEAD_F;
			}
			Assert.True(dead && !decoy.IsActive(), "decoy in " + decoy.actPlayback.activeActID);
			Assert.True(frames * Time.fixedDeltaTime >= Constants.kGimmickDecoyLifeTime - 1f, "gone after " + frames);
			Engine.Frames(2);
			Assert.Same(player, watcher.targetActor);

			// the infantry's blow lowers the player's HP; the jar (R1 to the first slot) raises it
			Hold(Item.RecoveryPotion, Item.Shield, Item.Spike);
			var striker = Enemy("Striker");
			striker.transform.position = player.transform.position + player.transform.forward * 1.5f;
			striker.transform.rotation = Quaternion.LookRotation(-player.transform.forward);
			Engine.RaiseTrigger("OnTriggerStay", Body(player), Blow(striker, 600));
			var hp = player.parameter.actorParameter.hp;
			float lowered = hp.t;
			Assert.True(lowered < hp.max, "HP " + lowered);
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/rightShoulder", 5);
			var jar = Use(Item.RecoveryPotion, DataTableActor.ID.GIMMICK_CHAR_091);
			Assert.True((jar.transform.position - player.transform.position).magnitude < 3f, "jar out of reach");
			Assert.True(TalkEventScene.Until(() => hp.t > lowered, 60), "HP " + hp.t);

			// the Shield (R1) between the infantry and the player takes its blow: the shield's HP falls, not the player's, and
			// the infantry is thrown back
			TalkEventScene.Press("<Gamepad>/rightShoulder", 5);
			var shield = Use(Item.Shield, DataTableActor.ID.GIMMICK_CHAR_031);
			var away = shield.transform.position - player.transform.position;
			away.y = 0f;
			away.Normalize();
			striker.transform.position = shield.transform.position + away;
			striker.transform.rotation = Quaternion.LookRotation(-away);
			var blow = Blow(striker, 600);
			var reach = blow.transform.TransformPoint(((SphereCollider)blow).center);
			Assert.True((reach - shield.transform.position - Vector3.up).magnitude < 0.5f, "blow at " + reach);	// on the shield's top
			Assert.True((reach - player.transform.position - Vector3.up).magnitude > 1f, "blow at " + reach);	// clear of the player
			float playerHp = hp.t;
			Engine.RaiseTrigger("OnTriggerStay", Body(shield), blow);
			Assert.True(Hp(shield) < 100f, "shield HP " + Hp(shield));
			Assert.Equal(playerHp, hp.t);
			Engine.Frames(20);
			Assert.True((striker.transform.position - shield.transform.position).magnitude > 1.5f, "striker at " + striker.transform.position);

			// the Spike (R1): the infantry on it is hurt, and again after the interval
			TalkEventScene.Press("<Gamepad>/rightShoulder", 5);
			var spike = Use(Item.Spike, DataTableActor.ID.GIMMICK_CHAR_051);
			striker.transform.position = spike.transform.position;
			var spikes = Blow(spike, 10);
			Engine.RaiseTrigger("OnTriggerStay", Body(striker), spikes);
			float once = Hp(striker);
			Assert.True(once < 30f, "striker HP " + once);
			Engine.Frames(40);
			Engine.RaiseTrigger("OnTriggerStay", Body(striker), spikes);
			Assert.True(Hp(striker) < once, "striker HP " + Hp(striker));
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
