using App;
using App.ActorCartridge;
using App.Core;
using StandIn;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Rensaren.Tests.App
{
	// Job 2 (player control): the pad's left stick reaches the player's brain through GFCInput.
	public class PlayerControlTests
	{
		[Fact]
		public void TheLeftStickTurnsThePlayerIntoItsMoveActAndSquareAttacksAndChainsACombo()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			SaveDataOrganizer.Instance.LoadSlotData(0);
			TimeKeeper.Instance.pauseEnable = true;
			BattleDamageTests.Create(DataTableActor.ID.CAMERA, new Vector3(0, 2, -5));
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
	}
}
