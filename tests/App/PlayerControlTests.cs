using App;
using App.ActorCartridge;
using App.Core;
using StandIn;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Rensaren.Tests.App
{
	// Job 2 (player control): the pad's left stick reaches the player's brain through GFCInput. Travel comes from
	// the acts' data (no root motion: the animator has no clips): the jump's rise and the dodge's dash are add-move
	// tracks, and in the air the stick steers through the act velocity.
	public class PlayerControlTests
	{
		[Fact]
		public void TheLeftStickTurnsThePlayerIntoItsMoveActAndSquareAttacksAndChainsACombo()
		{
			BattleDamageTests.World(true);
			var player = BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			Engine.Frames(10);
			Assert.Equal(DataTableAct.ID.IDLE, player.actPlayback.activeActID);

			InputSystem.SetControl("<Gamepad>/leftStick/x", 1f);
			Engine.Frames(30);
			Assert.Equal(DataTableAct.ID.MOVE, player.actPlayback.activeActID);
			Assert.True(Vector3.Dot(player.transform.forward, Vector3.right) > 0.9f, "faces " + player.transform.forward);

			// Square starts the first attack; Square again while its combo shift is open chains the next
			InputSystem.SetControl("<Gamepad>/leftStick/x", 0f);
			Engine.Frames(5);
			InputSystem.SetControl("<Gamepad>/buttonWest", 1f);
			Engine.Frame();
			InputSystem.SetControl("<Gamepad>/buttonWest", 0f);
			Engine.Frames(2);
			Assert.Equal(DataTableAct.ID.ATTACK_LOW_00, player.actPlayback.activeActID);
			Engine.Frames(6);
			Assert.Equal(DataTableAct.ID.ATTACK_LOW_00, player.actPlayback.activeActID);
			InputSystem.SetControl("<Gamepad>/buttonWest", 1f);
			Engine.Frames(2);
			InputSystem.SetControl("<Gamepad>/buttonWest", 0f);
			Engine.Frames(2);
			Assert.Equal(DataTableAct.ID.ATTACK_LOW_01, player.actPlayback.activeActID);
			Assert.Equal(0, Engine.ErrorCount);
		}

		static void Press(string control)
		{
			InputSystem.SetControl(control, 1f);
			Engine.Frame();
			InputSystem.SetControl(control, 0f);
			Engine.Frames(2);
		}

		[Fact]
		public void CrossJumpsAndTheStickSteersInTheAirTheDodgeButtonDashesTowardTheStick()
		{
			BattleDamageTests.World(true);
			var player = BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			Engine.Frames(10);

			// Cross jumps: the rise, and the stick pushes the player right while in the air
			Press("<Gamepad>/buttonSouth");
			Assert.Equal(DataTableAct.ID.JUMP_START, player.actPlayback.activeActID);
			InputSystem.SetControl("<Gamepad>/leftStick/x", 1f);
			Engine.Frames(15);
			InputSystem.SetControl("<Gamepad>/leftStick/x", 0f);
			Assert.Equal(1.5f, player.transform.position.y, 2);
			Assert.True(player.transform.position.x > 0.1f, "at " + player.transform.position);
			Assert.Equal(DataTableAct.ID.JUMP_START, player.actPlayback.activeActID);
			Engine.Frames(20);
			Assert.Equal(DataTableAct.ID.IDLE, player.actPlayback.activeActID);

			// the dodge button with the stick left: the dodge faces left and dashes 3 that way
			Vector3 before = player.transform.position;
			InputSystem.SetControl("<Gamepad>/leftStick/x", -1f);
			Press("<Gamepad>/select");
			InputSystem.SetControl("<Gamepad>/leftStick/x", 0f);
			Assert.Equal(DataTableAct.ID.DODGE_F, player.actPlayback.activeActID);
			Assert.True(Vector3.Dot(player.transform.forward, Vector3.left) > 0.99f, "faces " + player.transform.forward);
			Engine.Frames(15);
			Assert.Equal(-3f, player.transform.position.x - before.x, 2);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
