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
	// Job 6 (buddies): the active buddy made by ActorManager from its prefab, its brain thinking beside the player.
	public class BuddyTests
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

		[Fact]
		public void RAndLShoulderChangeTheActiveBuddyWhoWarpsInAndThinks()
		{
			BattleDamageTests.World();
			var player = BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			var gm = GameManager.Instance;
			gm.activeBuddy = BuddyType.A;
			BattleDamageTests.Create(DataTableActor.ID.BUDDY_A, new Vector3(2, 0, 0));
			Engine.Frames(30);

			// R1 steps forward to B, L1 from A back past the start of the list to C: each comes in at the player's side and thinks
			foreach (var (control, type) in new[] { ("rightShoulder", BuddyType.B), ("leftShoulder", BuddyType.C) }) {
				gm.activeBuddy = BuddyType.A;
				Press("<Gamepad>/" + control);
				Assert.Equal(type, gm.activeBuddy);
				Actor buddy = null;
				for (int i = 0; i < 60 && buddy == null; i++) {
					Engine.Frame();
					buddy = type == BuddyType.B ? WorldObjects.Instance.buddyB : WorldObjects.Instance.buddyC;
				}
				Assert.NotNull(buddy);
				Assert.Equal(DataTableAct.ID.BUDDY_WARP_IN, buddy.actPlayback.activeActID);
				Assert.True((buddy.transform.position - player.transform.position).magnitude < 2f, "came in at " + buddy.transform.position);
				var ai = Assert.IsAssignableFrom<AIBuddyBase>(buddy.brain.brainClass);
				Assert.Equal(type == BuddyType.B ? typeof(AIBuddyB) : typeof(AIBuddyC), ai.GetType());
				Engine.Frames(90);
				Assert.True(buddy.IsActive());
				Assert.Equal(ThinkMode.Trace, ai.thinkModeActive);
			}
			Assert.Equal(0, Engine.ErrorCount);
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

			// Circle released with the buddy gauge full: the gauge is spent and the buddy attacks
			void Attacks(Actor attacker, BuddyType type)
			{
				var gauge = gm.BuddyAttackRatioParameter(type);
				gauge.Full();
				Press("<Gamepad>/buttonEast");
				Assert.True(gauge.t < gauge.max, "gauge spent");
				var collider = BattleDamageTests.ColliderOf(attacker, 120);
				Assert.NotNull(collider);
				Assert.Equal(DataTableAct.ID.BUDDY_ATTACK_00, attacker.actPlayback.activeActID);
				Engine.Frames(90);
				Assert.NotEqual(ThinkMode.BuddyAttack, ((AIBuddyBase)attacker.brain.brainClass).thinkModeActive);
			}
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

		[Fact]
		public void HoldingL3BuddyBAimsHerWireAndReleasingShootsItOutAndBack()
		{
			BattleHudTests.BuildCanvas();
			GameManager.Instance.activeBuddy = BuddyType.B;
			var buddy = BattleDamageTests.Create(DataTableActor.ID.BUDDY_B, new Vector3(2, 0, 0));
			Engine.Frames(30);
			InputSystem.SetControl("<Gamepad>/leftStickPress", 1f);
			Engine.Frames(5);
			Assert.True(GuideManager.Instance.buddyBAction.IsEnableGuide());

			// released: her hand flies out its full wire; with nothing hit on the way (a grab point needs the engine's
			// hit) she pulls it back and follows again
			InputSystem.SetControl("<Gamepad>/leftStickPress", 0f);
			float reach = 0f;
			bool pulledBack = false;
			for (int i = 0; i < 90; i++) {
				Engine.Frame();
				foreach (var hand in Object.FindObjectsOfType<Actor>())
					if (hand.ownerActor == buddy) reach = Mathf.Max(reach, (hand.transform.position - buddy.transform.position).magnitude);
				pulledBack |= buddy.actPlayback.activeActID == DataTableAct.ID.BUDDY_ACTION_00;
			}
			Assert.True(reach > 14f, "reached " + reach);
			Assert.True(pulledBack);
			Assert.Equal(ThinkMode.Trace, ((AIBuddyB)buddy.brain.brainClass).thinkModeActive);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
