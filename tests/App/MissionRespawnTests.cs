using App;
using App.Core;
using StandIn;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Rensaren.Tests.App
{
	// Issue 21: the mission sends the player to DROP_RETURN at its start and at each respawn; from there the pad
	// drives the player as soon as the mission runs, and the layout's item boxes are created with their content.
	public class MissionRespawnTests : AppServicesTestBase
	{
		// as soon as the mission runs: the stick turns the player into its move act (facing right), Square attacks
		static void ThePadDrivesThePlayer()
		{
			Assert.True(TalkEventScene.Until(() => MissionScene.State() == MissionSystem.MISSION_STATE.MISSION, 3000), "state " + MissionScene.State());
			var player = WorldObjects.Instance.player;
			InputSystem.SetControl("<Gamepad>/leftStick/x", 1f);
			Engine.Frames(30);
			Assert.Equal(DataTableAct.ID.MOVE, player.actPlayback.activeActID);
			Assert.True(Vector3.Dot(player.transform.forward, Vector3.right) > 0.9f, "faces " + player.transform.forward);
			InputSystem.SetControl("<Gamepad>/leftStick/x", 0f);
			Engine.Frames(5);
			TalkEventScene.Press("<Gamepad>/buttonWest");
			Engine.Frame();
			Assert.Equal(DataTableAct.ID.ATTACK_LOW_00, player.actPlayback.activeActID);
			Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.IDLE, 120));
		}

		[Fact]
		public void FromTheMissionsStartAFallRespawnAndARetryThePadMovesThePlayerAndSquareAttacks()
		{
			// a save whose camp is open, so the pause menu offers retry
			MissionScene.Start(DataTableMission.ID.MISSION_0003, () => SaveDataOrganizer.Instance.saveData.missionProgress.EnableMissionFlag(
				DataTableMission.ID.MISSION_0001, MissionProgress.MissionFlag.NormalCleared, true));
			ThePadDrivesThePlayer();

			GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.InGame_PlayerFall, 0));
			Assert.True(TalkEventScene.Until(() => MissionScene.State() != MissionSystem.MISSION_STATE.MISSION, 60));
			ThePadDrivesThePlayer();

			TalkEventScene.Press("<Gamepad>/start");
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/dpad/up");
			TalkEventScene.Press("<Gamepad>/dpad/up");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => MissionScene.State() == MissionSystem.MISSION_STATE.LOADING, 600), "retry");
			ThePadDrivesThePlayer();
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
