using App;
using App.ActorCartridge;
using App.Core;
using StandIn;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Rensaren.Tests.App
{
	// Player control: the pad's left stick reaches the player's brain through GFCInput. Travel comes from
	// the acts' data (no root motion: the animator has no clips): the jump's rise and the dodge's dash are add-move
	// tracks, and in the air the stick steers through the act velocity.
	public class PlayerControlTests : AppServicesTestBase
	{
		[Fact]
		public void TheLeftStickTurnsThePlayerIntoItsMoveActSquareSquareHitsTwiceAndTheComboEndsInIdle()
		{
			BattleHudTests.BuildCanvas();
			var player = WorldObjects.Instance.player;
			// an infantry enemy in the player's way, looking aside (it does not see the player)
			var enemy = BattleDamageTests.Create(DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, new Vector3(2, 0, 0));
			Engine.Frames(10);
			Assert.Equal(DataTableAct.ID.IDLE, player.actPlayback.activeActID);

			InputSystem.SetControl("<Gamepad>/leftStick/x", 1f);
			Engine.Frames(30);
			Assert.Equal(DataTableAct.ID.MOVE, player.actPlayback.activeActID);
			Assert.True(Vector3.Dot(player.transform.forward, Vector3.right) > 0.9f, "faces " + player.transform.forward);

			// Square starts the first attack, whose collider hits the enemy (10 x 1.5 of its 30 HP)
			InputSystem.SetControl("<Gamepad>/leftStick/x", 0f);
			Engine.Frames(5);
			Press("<Gamepad>/buttonWest");
			Assert.Equal(DataTableAct.ID.ATTACK_LOW_00, player.actPlayback.activeActID);
			var first = BattleDamageTests.ColliderOf(player, 10);
			Engine.RaiseTrigger("OnTriggerStay", enemy.physicsCollider, first.GetComponent<Collider>());
			Assert.Equal(15f, enemy.parameter.actorParameter.hp.t, 3);

			// Square again while its combo shift is open chains the next, whose own collider hits too
			Engine.Frames(3);
			Assert.Equal(DataTableAct.ID.ATTACK_LOW_00, player.actPlayback.activeActID);
			Press("<Gamepad>/buttonWest");
			Assert.Equal(DataTableAct.ID.ATTACK_LOW_01, player.actPlayback.activeActID);
			var second = BattleDamageTests.ColliderOf(player, 10);
			Engine.RaiseTrigger("OnTriggerStay", enemy.physicsCollider, second.GetComponent<Collider>());
			Assert.Equal(0f, enemy.parameter.actorParameter.hp.t, 3);

			// the combo's end shifts back to IDLE, where Cross jumps
			Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.IDLE, 60));
			Press("<Gamepad>/buttonSouth");
			Assert.Equal(DataTableAct.ID.JUMP_START, player.actPlayback.activeActID);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// From the mission's start (DROP_RETURN into IDLE), the player standing on
		// the stage's ground, each of the player's acts by pad ends back in IDLE, where it takes input: Triangle
		// (ATTACK_HIGH_00 and its collider); Cross (the jump rises over 1 m, falls and lands on touching the ground); in the
		// jump's rise Square (the air attack), after its top Cross (the air jump: it stays JUMP_RAISE2 while it rises
		// above where it was pressed and above the jump's top), each twice, the ground giving it back; the dodge; R2 + L3 with
		// the special skill's charge full (the cut-in, then SPECIAL_SKILL_START).
		[Fact]
		public void FromTheMissionStartTriangleAJumpWithItsLandingAnAirAttackADodgeAndTheSpecialSkillEachEndInIdle()
		{
			MissionScene.StartMission();
			var player = WorldObjects.Instance.player;
			Assert.Equal(DataTableAct.ID.IDLE, player.actPlayback.activeActID);
			float ground = player.transform.position.y;

			Press("<Gamepad>/buttonNorth");
			Assert.Equal(DataTableAct.ID.ATTACK_HIGH_00, player.actPlayback.activeActID);
			Assert.NotNull(BattleDamageTests.ColliderOf(player, 10));
			Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.IDLE, 60));

			// Cross: the jump rises off the stage's ground, falls and lands on touching it
			float top = ground;
			System.Func<DataTableAct.ID, bool> climbsUntil = act => {
				top = Mathf.Max(top, player.transform.position.y);
				return player.actPlayback.activeActID == act;
			};
			Press("<Gamepad>/buttonSouth");
			Assert.Equal(DataTableAct.ID.JUMP_START, player.actPlayback.activeActID);
			Assert.True(TalkEventScene.Until(() => climbsUntil(DataTableAct.ID.JUMP_FALL), 30));
			float jumpTop = top;
			Assert.True(jumpTop > ground + 1f, "top " + jumpTop);
			Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.JUMP_LANDING, 60));
			Assert.Equal(ground, player.transform.position.y, 2);
			Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.IDLE, 30));

			// in the jump's rise (0.1 s on) Square gives the air attack, after its top (JUMP_FALL) Cross the air jump: each once
			// a jump, given back on landing
			foreach (var (button, act) in new[] { ("<Gamepad>/buttonWest", DataTableAct.ID.ATTACK_AIR_LOW_00), ("<Gamepad>/buttonWest", DataTableAct.ID.ATTACK_AIR_LOW_00),
				("<Gamepad>/buttonSouth", DataTableAct.ID.JUMP_RAISE2), ("<Gamepad>/buttonSouth", DataTableAct.ID.JUMP_RAISE2) }) {
				Press("<Gamepad>/buttonSouth");
				Assert.True(TalkEventScene.Until(() => act == DataTableAct.ID.JUMP_RAISE2 ? player.actPlayback.activeActID == DataTableAct.ID.JUMP_FALL
					: player.actPlayback.actTime >= 0.1, 30));
				if (act == DataTableAct.ID.JUMP_RAISE2)
					AirJumpRises(player);
				else
					Press(button);
				Assert.Equal(act, player.actPlayback.activeActID);
				Assert.True(player.transform.position.y > ground + 0.2f, "at " + player.transform.position.y);
				if (button == "<Gamepad>/buttonWest")
					Assert.NotNull(BattleDamageTests.ColliderOf(player, 10));
				top = player.transform.position.y;
				Assert.True(TalkEventScene.Until(() => climbsUntil(DataTableAct.ID.JUMP_LANDING), 90));
				// the air jump climbs on above the jump's top, then falls
				if (act == DataTableAct.ID.JUMP_RAISE2)
					Assert.True(top > jumpTop + 0.3f, "air jump's top " + top + ", the jump's " + jumpTop);
				Assert.Equal(ground, player.transform.position.y, 2);
				Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.IDLE, 30));
			}

			Dodge(1f);
			Assert.Equal(DataTableAct.ID.DODGE_F, player.actPlayback.activeActID);
			Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.IDLE, 60));

			SaveDataOrganizer.Instance.saveData.playerBasic.SetSkillAvailable(DataTableSkill.ID.FireLv1_HenshinMode);
			player.parameter.playerParameter.specialSkillCharge.Full();
			InputSystem.SetControl("<Gamepad>/rightTrigger", 1f);
			InputSystem.SetControl("<Gamepad>/leftStickPress", 1f);
			Engine.Frames(2);
			InputSystem.SetControl("<Gamepad>/rightTrigger", 0f);
			InputSystem.SetControl("<Gamepad>/leftStickPress", 0f);
			Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.SPECIAL_SKILL_START, 600));
			Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.IDLE, 60));
			Press("<Gamepad>/buttonSouth");
			Assert.Equal(DataTableAct.ID.JUMP_START, player.actPlayback.activeActID);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// Off the edge of a raised ground the player falls (FALL), its fall speed growing
		// each step by the actor's gravity; Cross 3 m down in the fall: the air jump rises; it lands (JUMP_LANDING) on the ground
		// below, then takes input again. The way off is the dodge toward the stick (its travel is the act's; a walk's is the
		// animation's root motion, which the stand-in's animator, with no clips, does not give).
		[Fact]
		public void OffTheEdgeOfARaisedGroundThePlayerFallsAndLandsOnTheGroundBelow()
		{
			MissionScene.StartMission(() => {
				// the stage's ground at the player's start is a raised one, 3 across; the ground below is 6 lower
				var raised = Object.FindObjectOfType<StepMaterial>().GetComponent<BoxCollider>();
				raised.transform.position = new Vector3(1f, -0.5f, 2f);
				raised.size = new Vector3(3f, 1f, 3f);
				MissionScene.Ground(new Vector3(0f, -6f, 0f));
			});
			var player = WorldObjects.Instance.player;
			Assert.Equal(0f, player.transform.position.y, 2);

			Dodge(1f);
			Assert.Equal(DataTableAct.ID.DODGE_F, player.actPlayback.activeActID);
			Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.FALL, 30), "" + player.transform.position);

			// each step in the air the fall speed grows by the same amount: gravity x the actor's multiplier x the step
			float gain = Physics.gravity.y * player.controller.mulGravity * Time.fixedDeltaTime;
			var speeds = new System.Collections.Generic.List<float>();
			while (player.transform.position.y > -3f && speeds.Count < 60) {
				speeds.Add(player.unityRigidbody.velocity.y);
				Engine.Frame();
			}
			Assert.True(speeds.Count > 20, "steps " + speeds.Count);
			for (int i = 1; i < speeds.Count; i++)
				Assert.Equal(gain, speeds[i] - speeds[i - 1], 3);
			AirJumpRises(player);
			Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.JUMP_LANDING, 90));
			Assert.Equal(-6f, player.transform.position.y, 2);
			Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.IDLE, 30));
			Press("<Gamepad>/buttonSouth");
			Assert.Equal(DataTableAct.ID.JUMP_START, player.actPlayback.activeActID);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// Cross in the air: the air jump stays JUMP_RAISE2 while it rises, and rises above the height at which it was pressed.
		static void AirJumpRises(Actor player)
		{
			float pressed = player.transform.position.y;
			Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID != DataTableAct.ID.JUMP_RAISE2 || player.unityRigidbody.velocity.y <= 0f, 30));
			Assert.Equal(DataTableAct.ID.JUMP_RAISE2, player.actPlayback.activeActID);
			Assert.True(player.transform.position.y > pressed + 0.5f, "pressed at " + pressed + ", top " + player.transform.position.y);
		}

		// Select with the stick held to the side: the dodge toward it.
		internal static void Dodge(float stickX)
		{
			InputSystem.SetControl("<Gamepad>/leftStick/x", stickX);
			Press("<Gamepad>/select");
			InputSystem.SetControl("<Gamepad>/leftStick/x", 0f);
		}

		static void Press(string control)
		{
			InputSystem.SetControl(control, 1f);
			Engine.Frame();
			InputSystem.SetControl(control, 0f);
			Engine.Frames(2);
		}

		// the battle HUD, the player (who has learned the parry, Gonosaki) and an infantry enemy facing it, close enough to attack
		static (Actor, Actor) FacingAnEnemy()
		{
			BattleHudTests.BuildCanvas();
			SaveDataOrganizer.Instance.saveData.playerBasic.SetSkillAvailable(DataTableSkill.ID.Gonosaki);
			return (WorldObjects.Instance.player, BattleDamageTests.Create(DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, new Vector3(0, 0, 1.5f), 180f));
		}

		// The dodge button with the stick at rest parries: pressed as an enemy's blow comes,
		// its hit within the parry's first frames takes no HP, the player plays PARRY_SUCCESS and the enemy DMG_PARRY;
		// Square then strikes back (PARRY_ATTACK_LOW, taken at its combo shift's time) and both return to their acts.
		[Fact]
		public void TheDodgeButtonWithTheStickAtRestParriesAnEnemysBlowAndSquareStrikesBack()
		{
			var (player, enemy) = FacingAnEnemy();
			float hp = player.parameter.actorParameter.hp.t;

			// the enemy's attack is under way (its collider comes at 0.2 s): parry, and its collider touches the player
			Assert.True(TalkEventScene.Until(() => enemy.actPlayback.activeActID == DataTableAct.ID.ENEMY_ATTACK_1_EASY_00 && enemy.actPlayback.actTime >= 0.12, 300));
			Press("<Gamepad>/select");
			Assert.Equal(DataTableAct.ID.PARRY, player.actPlayback.activeActID);
			var blow = BattleDamageTests.ColliderOf(enemy, 10);
			Engine.RaiseTrigger("OnTriggerStay", player.physicsCollider, blow.GetComponent<Collider>());
			Assert.Equal(hp, player.parameter.actorParameter.hp.t, 3);
			Engine.Frame();
			Assert.Equal(DataTableAct.ID.PARRY_SUCCESS, player.actPlayback.activeActID);
			Assert.Equal(DataTableAct.ID.DMG_PARRY, enemy.actPlayback.activeActID);

			Press("<Gamepad>/buttonWest");
			Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.PARRY_ATTACK_LOW, 30), "" + player.actPlayback.activeActID);
			Assert.NotNull(BattleDamageTests.ColliderOf(player, 10));
			Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.IDLE, 60));
			Assert.True(TalkEventScene.Until(() => enemy.actPlayback.activeActID != DataTableAct.ID.DMG_PARRY, 60));
			Assert.Equal(0, Engine.ErrorCount);
		}

		// A hit that does not kill sends the actor to its reaction act (DMG_GROUND_0F), whose end shifts back to IDLE:
		// the infantry enemy hit by Square (15 of its 30 HP) attacks again, and the player hit by its blow takes input again.
		[Fact]
		public void AfterAHitThatDoesNotKillTheEnemyAttacksAgainAndThePlayerTakesInputAgain()
		{
			var (player, enemy) = FacingAnEnemy();
			float hp = player.parameter.actorParameter.hp.t;
			Press("<Gamepad>/buttonWest");
			var square = BattleDamageTests.ColliderOf(player, 10);
			Engine.RaiseTrigger("OnTriggerStay", enemy.physicsCollider, square.GetComponent<Collider>());
			Assert.Equal(15f, enemy.parameter.actorParameter.hp.t, 3);
			Engine.Frame();
			Assert.Equal(DataTableAct.ID.DMG_GROUND_0F, enemy.actPlayback.activeActID);

			Assert.True(TalkEventScene.Until(() => enemy.actPlayback.activeActID == DataTableAct.ID.IDLE, 60));
			var blow = BattleDamageTests.ColliderOf(enemy, 60);
			Assert.NotNull(blow);
			Engine.RaiseTrigger("OnTriggerStay", player.physicsCollider, blow.GetComponent<Collider>());
			Assert.Equal(hp - 15f, player.parameter.actorParameter.hp.t, 3);
			Engine.Frame();
			Assert.Equal(DataTableAct.ID.DMG_GROUND_0F, player.actPlayback.activeActID);

			Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.IDLE, 60));
			Press("<Gamepad>/buttonSouth");
			Assert.Equal(DataTableAct.ID.JUMP_START, player.actPlayback.activeActID);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// Stunned, the player shakes it off by mashing: each step the left stick jumps by more than 0.4 cuts the stun's
		// 5 s by 0.5 s, pushed up and down as well as left and right, so ten steps of up/down end it.
		[Fact]
		public void MashingTheLeftStickUpAndDownShortensThePlayersStun()
		{
			BattleDamageTests.World(true);
			var player = BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			Engine.Frames(10);
			player.parameter.battleDefenseParameter.conditionStun.Zero();
			Assert.True(player.parameter.isConditionStun);
			for (int i = 0; i < 12; i++)
			{
				InputSystem.SetControl("<Gamepad>/leftStick/y", i % 2 == 0 ? 1f : -1f);
				Engine.Frame();
			}
			InputSystem.SetControl("<Gamepad>/leftStick/y", 0f);
			Assert.False(player.parameter.isConditionStun);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// The parry's window is its first 0.13 s: pressed as the enemy's attack starts, the blow (at 0.2 s) lands as a hit.
		[Fact]
		public void AParryPressedTooEarlyLetsTheBlowLand()
		{
			var (player, enemy) = FacingAnEnemy();
			float hp = player.parameter.actorParameter.hp.t;

			Assert.True(TalkEventScene.Until(() => enemy.actPlayback.activeActID == DataTableAct.ID.ENEMY_ATTACK_1_EASY_00, 300));
			Press("<Gamepad>/select");
			Assert.Equal(DataTableAct.ID.PARRY, player.actPlayback.activeActID);
			var blow = BattleDamageTests.ColliderOf(enemy, 15);
			Engine.RaiseTrigger("OnTriggerStay", player.physicsCollider, blow.GetComponent<Collider>());
			Assert.Equal(hp - 15f, player.parameter.actorParameter.hp.t, 3);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void CrossJumpsAndTheStickSteersInTheAirTheDodgeButtonDashesTowardTheStick()
		{
			BattleDamageTests.World(true);
			var player = BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			Engine.Frames(10);

			// Cross jumps, and the stick pushes the player right while in the air
			Press("<Gamepad>/buttonSouth");
			Assert.Equal(DataTableAct.ID.JUMP_START, player.actPlayback.activeActID);
			InputSystem.SetControl("<Gamepad>/leftStick/x", 1f);
			Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.JUMP_LANDING, 60));
			InputSystem.SetControl("<Gamepad>/leftStick/x", 0f);
			Assert.True(player.transform.position.x > 0.1f, "at " + player.transform.position);
			Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.IDLE, 60));

			// the dodge button with the stick left: the dodge faces left and dashes 3 that way
			Vector3 before = player.transform.position;
			Dodge(-1f);
			Assert.Equal(DataTableAct.ID.DODGE_F, player.actPlayback.activeActID);
			Assert.True(Vector3.Dot(player.transform.forward, Vector3.left) > 0.99f, "faces " + player.transform.forward);
			Engine.Frames(15);
			Assert.Equal(-3f, player.transform.position.x - before.x, 2);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
