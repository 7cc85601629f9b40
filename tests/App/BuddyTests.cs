using System.Linq;
using App;
using App.ActorCartridge;
using App.AIBuddy;
using App.AICore;
using App.Core;
using StandIn;
using UnityEngine.InputSystem;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.App
{
	// Buddies: the active buddy made by ActorManager from its prefab, its brain thinking beside the player.
	public class BuddyTests : AppServicesTestBase
	{
		[Fact]
		public void TheActiveBuddyFollowsThePlayer()
		{
			BattleDamageTests.World();
			var player = BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			GameManager.Instance.activeBuddy = BuddyType.A;
			var buddy = BattleDamageTests.Create(DataTableActor.ID.BUDDY_A, new Vector3(6, 0, 0));
			var ai = Assert.IsType<AIBuddyA>(buddy.brain.brainClass);
			Assert.Same(buddy, WorldObjects.Instance.buddyA);

			Engine.Frames(60);
			Assert.Equal(ThinkMode.Trace, ai.thinkModeActive);
			// running for its place two metres behind the player (on the camera's ground axis), turned towards it
			Assert.Equal(DataTableAct.ID.MOVE, buddy.actPlayback.activeActID);
			var toPlace = (player.transform.position - 2f * AIBase.info.camraXZPlaneFoward - buddy.transform.position).normalized;
			Assert.True(Vector3.Dot(buddy.transform.forward, toPlace) > 0.95f, "faces " + buddy.transform.forward + " for " + toPlace);
			Assert.True(buddy.actPlayback.actParameter.z > 0.5f, "runs " + buddy.actPlayback.actParameter);

			// left more than 20 m behind, it warps in one metre behind the player
			buddy.transform.position = new Vector3(30, 0, 0);
			Engine.Frames(2);
			Assert.Equal(DataTableAct.ID.BUDDY_WARP_IN, buddy.actPlayback.activeActID);
			Assert.True((buddy.transform.position - (player.transform.position - player.transform.forward)).magnitude < 0.01f, "warped to " + buddy.transform.position);

			// once another buddy is the active one, it stops thinking and exits
			GameManager.Instance.activeBuddy = BuddyType.B;
			Engine.Frames(2);
			Assert.Equal(ThinkMode.None, ai.thinkModeActive);
			Assert.Equal(DataTableAct.ID.BUDDY_EXIT, buddy.actPlayback.activeActID);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// In MISSION_0011 (Hagane has joined from MISSION_0006, Komimi from MISSION_0011) the HUD's three
		// slots are open; R1 steps A -> B -> C -> A, each coming in at the player's side, thinking and attacking on Circle;
		// L1 from A steps back past the start of the list to C.
		[Fact]
		public void InAMissionBAndCHaveJoinedR1ChangesTheBuddyInTurnAndEachAttacksOnCircle()
		{
			MissionScene.StartMission(null, DataTableMission.ID.MISSION_0011);
			var gm = GameManager.Instance;
			var player = WorldObjects.Instance.player;
			Assert.Equal(BuddyType.A, gm.activeBuddy);
			var slots = BattleUIManager.Instance.partyStatusPane.GetComponentsInChildren<UXBBuddyStatusPane>(true);
			Assert.Equal(new[] { BuddyType.A, BuddyType.B, BuddyType.C }, slots.Where(s => s.IsActive).Select(s => s.BuddyType).OrderBy(t => t).ToArray());
			Attacks(WorldObjects.Instance.buddyA, BuddyType.A);

			foreach (var (control, type) in new[] { ("rightShoulder", BuddyType.B), ("rightShoulder", BuddyType.C), ("rightShoulder", BuddyType.A), ("leftShoulder", BuddyType.C) }) {
				Press("<Gamepad>/" + control);
				Assert.Equal(type, gm.activeBuddy);
				var buddy = Buddy(type);
				Assert.Equal(DataTableAct.ID.BUDDY_WARP_IN, buddy.actPlayback.activeActID);
				Assert.True((buddy.transform.position - player.transform.position).magnitude < 2f, "came in at " + buddy.transform.position);
				var ai = Assert.IsAssignableFrom<AIBuddyBase>(buddy.brain.brainClass);
				Assert.Equal(type == BuddyType.A ? typeof(AIBuddyA) : type == BuddyType.B ? typeof(AIBuddyB) : typeof(AIBuddyC), ai.GetType());
				Engine.Frames(90);
				Assert.True(buddy.IsActive());
				Assert.Equal(ThinkMode.Trace, ai.thinkModeActive);
				Assert.Same(slots.Single(s => s.IsSelected), slots.Single(s => s.BuddyType == type));
				if (control == "rightShoulder") Attacks(buddy, type);
			}
			Assert.Equal(0, Engine.ErrorCount);
		}

		// The active buddy of the type, once she has come in.
		static Actor Buddy(BuddyType type)
		{
			Actor buddy = null;
			for (int i = 0; i < 60 && buddy == null; i++) {
				Engine.Frame();
				var world = WorldObjects.Instance;
				buddy = type == BuddyType.A ? world.buddyA : type == BuddyType.B ? world.buddyB : world.buddyC;
				if (buddy != null && !buddy.IsActive()) buddy = null;
			}
			Assert.NotNull(buddy);
			return buddy;
		}

		// Circle released with the buddy gauge full: the gauge is spent and the buddy attacks, then goes back to thinking.
		static void Attacks(Actor attacker, BuddyType type)
		{
			var gauge = GameManager.Instance.BuddyAttackRatioParameter(type);
			gauge.Full();
			Press("<Gamepad>/buttonEast");
			Assert.True(gauge.t < gauge.max, "gauge spent");
			var collider = BattleDamageTests.ColliderOf(attacker, 120);
			Assert.NotNull(collider);
			Assert.Equal(DataTableAct.ID.BUDDY_ATTACK_00, attacker.actPlayback.activeActID);
			Engine.Frames(90);
			Assert.NotEqual(ThinkMode.BuddyAttack, ((AIBuddyBase)attacker.brain.brainClass).thinkModeActive);
		}

		static void Press(string control, int frames = 1)
		{
			InputSystem.SetControl(control, 1f);
			Engine.Frames(frames);
			InputSystem.SetControl(control, 0f);
			Engine.Frames(2);
		}

		[Fact]
		public void OnThePlayersBuddyInputTheBuddyAttacksShowsItsGuideAndCarriesItsItem()
		{
			BattleHudTests.BuildCanvas();
			var gm = GameManager.Instance;
			gm.activeBuddy = BuddyType.A;
			var buddy = BattleDamageTests.Create(DataTableActor.ID.BUDDY_A, new Vector3(2, 0, 0));
			Engine.Frames(30);

			Attacks(buddy, BuddyType.A);

			// L3 held shows the guide of the active buddy item; released over the stage's ground, the player sends her the
			// request: she takes the item and walks to the guide's point (navigation finds no path here: she puts it down
			// when her walk times out)
			gm.SetEquippedBuddyItem(0, DataTableBuddyItem.ID.Bomb);
			gm.SetBuddyItemHeldCount(0, 2);
			gm.ActiveBuddyItemIndex = 0;
			var guide = GuideManager.Instance.GetBuddyAGuide(DataTableBuddyItem.ID.Bomb);
			InputSystem.SetControl("<Gamepad>/leftStickPress", 1f);
			Engine.Frames(5);
			Assert.True(guide.IsEnableGuide());
			InputSystem.SetControl("<Gamepad>/leftStickPress", 0f);
			Engine.Frames(5);
			Assert.False(guide.IsEnableGuide());
			bool put = false;
			for (int i = 0; i < 600 && !put; i++) {
				Engine.Frame();
				put = buddy.actPlayback.activeActID == DataTableAct.ID.BUDDY_ACTION_01;
			}
			Assert.True(put, "put " + buddy.actPlayback.activeActID);
			Assert.Equal(1, gm.GetBuddyItemHeldCount(0));

			// B (her wire's rocket punch) and C attack the same way
			foreach (var (type, id) in new[] { (BuddyType.B, DataTableActor.ID.BUDDY_B), (BuddyType.C, DataTableActor.ID.BUDDY_C) }) {
				gm.activeBuddy = type;
				Attacks(BattleDamageTests.Create(id, new Vector3(2, 0, 0)), type);
			}
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void HoldingL3BuddyCLiftsTheObjectInSightAndReleasingThrowsIt()
		{
			BattleHudTests.BuildCanvas();
			GameManager.Instance.activeBuddy = BuddyType.C;
			// a liftable object ahead at the camera's height (the player's search looks 10 degrees up and down), on a ledge
			MissionScene.Ground(new Vector3(0, 2, 3), 2f);
			var lift = BattleDamageTests.Create(DataTableActor.ID.GIMMICK_BULLET_000, new Vector3(0, 2, 3));
			var buddy = BattleDamageTests.Create(DataTableActor.ID.BUDDY_C, new Vector3(2, 0, 0));
			Engine.Frames(30);
			Assert.Same(lift, ((ActorBrainPlayer)WorldObjects.Instance.player.brain.brainClass).buddyCLiftTarget);

			// L3 held: she takes it up in her hands
			InputSystem.SetControl("<Gamepad>/leftStickPress", 1f);
			Engine.Frames(30);
			Assert.Equal(DataTableAct.ID.BUDDY_ACTION_START, buddy.actPlayback.activeActID);
			Assert.Equal(DataTableAct.ID.EX_CARRY, lift.actPlayback.activeActID);
			Assert.Same(buddy, lift.baggageOwnerActor);
			Assert.Same(buddy.boneCollection.GetBone(DataTableBoneCollection.ID.PRG_EFFECT), lift.transform.parent);

			// released: she throws it where the camera aims
			InputSystem.SetControl("<Gamepad>/leftStickPress", 0f);
			Assert.True(TalkEventScene.Until(() => lift.actPlayback.activeActID == DataTableAct.ID.EX_THROW, 30));
			Assert.Null(lift.baggageOwnerActor);
			var velocity = lift.unityRigidbody.velocity;
			Assert.True(Vector3.Dot(velocity.normalized, AIBase.info.camraXZPlaneFoward) > 0.9f, "thrown at " + velocity);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// In MISSION_0011, B called in by R1 aims her wire while L3 is held; on release her hand flies out its
		// full wire (EX_PHASE006), finds nothing in its way, and is wound back (EX_PHASE001,
		// EX_PHASE002) to her wrist; she ends the action in her idle and follows again.
		[Fact]
		public void HoldingL3BuddyBAimsHerWireAndReleasingShootsItOutAndBack()
		{
			MissionScene.StartMission(null, DataTableMission.ID.MISSION_0011);
			Press("<Gamepad>/rightShoulder");
			var buddy = Buddy(BuddyType.B);
			Engine.Frames(90);
			InputSystem.SetControl("<Gamepad>/leftStickPress", 1f);
			Engine.Frames(5);
			Assert.True(GuideManager.Instance.buddyBAction.IsEnableGuide());

			InputSystem.SetControl("<Gamepad>/leftStickPress", 0f);
			Actor hand = null;
			float reach = 0f;
			var handActs = new System.Collections.Generic.List<DataTableAct.ID>();
			var buddyActs = new System.Collections.Generic.List<DataTableAct.ID>();
			for (int i = 0; i < 120; i++) {
				Engine.Frame();
				hand = hand ?? Object.FindObjectsOfType<Actor>().FirstOrDefault(a => a.ownerActor == buddy);
				if (hand == null) continue;
				if (hand.IsActive()) reach = Mathf.Max(reach, (hand.transform.position - buddy.transform.position).magnitude);
				if (handActs.LastOrDefault() != hand.actPlayback.activeActID) handActs.Add(hand.actPlayback.activeActID);
				if (buddyActs.LastOrDefault() != buddy.actPlayback.activeActID) buddyActs.Add(buddy.actPlayback.activeActID);
			}
			Assert.True(reach > 14f, "reached " + reach);
			Assert.Equal(new[] { DataTableAct.ID.EX_PHASE006, DataTableAct.ID.EX_PHASE001, DataTableAct.ID.EX_PHASE002 }, handActs.Where(a => a != DataTableAct.ID.IDLE).ToArray());
			Assert.False(hand.IsActive());
			Assert.Equal(DataTableAct.ID.IDLE, hand.actPlayback.activeActID);
			Assert.Equal(ThinkMode.Trace, ((AIBuddyB)buddy.brain.brainClass).thinkModeActive);
			Assert.Equal(new[] { DataTableAct.ID.BUDDY_ACTION_START, DataTableAct.ID.BUDDY_ACTION_00, DataTableAct.ID.IDLE, DataTableAct.ID.MOVE_LOOKAT }, buddyActs.ToArray());
			Assert.Equal(0, Engine.ErrorCount);
		}

		// In MISSION_0006, where Hagane joins, B called in by R1 aims her wire at the infantry ahead while L3
		// is held; released, her hand catches it and pulls it to a step and a half in front of the player, where it reels
		// (DMG_GROUND_2B) and comes back to its idle.
		[Fact]
		public void InAMissionWhereBJoinsHerWireOnL3CatchesTheInfantryAndPullsIt()
		{
			MissionScene.StartMission(() => {
				MissionScene.Place("Enemy", DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, new Vector3(1f, 0f, 10f)).gameObject.SetActive(true);
			}, DataTableMission.ID.MISSION_0006);
			var player = WorldObjects.Instance.player;
			var enemy = Assert.Single(WorldObjects.Instance.enemyList);
			Press("<Gamepad>/rightShoulder");
			Buddy(BuddyType.B);
			Engine.Frames(30);
			InputSystem.SetControl("<Gamepad>/leftStickPress", 1f);
			Engine.Frames(5);
			Assert.Same(enemy, GuideManager.Instance.buddyBAction.hitActor);
			Assert.Equal(8f, (enemy.transform.position - player.transform.position).magnitude, 1);

			InputSystem.SetControl("<Gamepad>/leftStickPress", 0f);
			Assert.True(TalkEventScene.Until(() => enemy.actPlayback.activeActID == DataTableAct.ID.DMG_GROUND_2B, 60), "in " + enemy.actPlayback.activeActID);
			Engine.Frames(15);
			Assert.Equal(1.5f, (enemy.transform.position - player.transform.position).magnitude, 1);
			Assert.True(Vector3.Dot(enemy.transform.forward, (player.transform.position - enemy.transform.position).normalized) > 0.99f, "faces " + enemy.transform.forward);
			Assert.True(TalkEventScene.Until(() => enemy.actPlayback.activeActID == DataTableAct.ID.IDLE, 60), "in " + enemy.actPlayback.activeActID);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
