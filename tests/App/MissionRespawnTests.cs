using System.Collections.Generic;
using App;
using App.Core;
using StandIn;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Rensaren.Tests.App
{
	// The mission sends the player to DROP_RETURN at its start and at each respawn; from there the pad
	// drives the player as soon as the mission runs, and the layout's item boxes are created with their content.
	public class MissionRespawnTests : AppServicesTestBase
	{
		// as soon as the mission runs: the stick turns the player into its move act (facing right), Square attacks
		internal static void ThePadDrivesThePlayer()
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

			// the player enters a pit's fall zone
			Engine.RaiseTrigger("OnTriggerEnter", ZoneEventTests.Zone("Pit", DataTableMessage.ID.InGame_PlayerFall), WorldObjects.Instance.player.physicsCollider);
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

		// A box whose item is already gotten (saved) and a box of an itemboxId the mission's list lacks (refused by
		// GetTBoxID, which logs it) are both created as money boxes: touched by the player, each opens and pays the
		// mission's Normal box money (100) through its coins, asking for no item (each box has its own guid, so one opening does not
		// open the other).
		[Fact]
		public void ABoxAlreadyGottenAndABoxOfAnUnknownIdPayTheirMoney()
		{
			MissionActorPositioning gotten = null, unknown = null;
			MissionScene.StartMission(() => {
				SaveDataOrganizer.Instance.saveData.treasureBoxData.GetTreasureBox(DataTableTreasureBox.ID.Battle12OpenRight);
				gotten = Box(new Vector3(1, 0, 3), 0);
				unknown = Box(new Vector3(3, 0, 3), 10);
			});
			var sent = new List<GameManagerMessage.Packet>();
			GameManager.Instance.Reciver().Subscribe(p => sent.Add(p));
			int before = GameManager.Instance.MoneyInGame;
			var player = WorldObjects.Instance.player;
			foreach (var at in new[] { gotten, unknown })
			{
				var box = MissionSystem.Instance.FindActor(at.positionName);
				Assert.NotNull(box);
				Engine.RaiseTrigger("OnTriggerEnter", player.physicsCollider, box.physicsCollider);
				Engine.Frames(120);
				Assert.Equal(DataTableAct.ID.EX_PHASE000, box.actPlayback.activeActID);
			}
			Assert.Equal(before + 200, GameManager.Instance.MoneyInGame);
			Assert.DoesNotContain(sent, p => p.id == DataTableMessage.ID.InGame_ItemGetTBOX);
			Assert.True(MissionSystem.Instance.IsMissionUpdate());
			Assert.Equal(1, Engine.ErrorCount);
		}

		static MissionActorPositioning Box(Vector3 position, int itemboxId)
		{
			var at = MissionScene.Place("ItemBox" + itemboxId, DataTableActor.ID.GIMMICK_PROP_ITEMBOX_000, position);
			JsonUtility.FromJsonOverwrite("{\"m_guid\":" + (itemboxId + 1) + ",\"data\":{\"itemboxId\":" + itemboxId + "}}", at.gameObject.AddComponent<LayoutParameterGimmickItemBox>());
			at.gameObject.SetActive(true);
			return at;
		}
	}
}
