using System.Collections.Generic;
using App;
using App.ActorCartridge;
using App.Core;
using StandIn;
using UniRx;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.App
{
	// Gimmicks: a lever struck by the player's attack switches on and its message opens the gate
	// that listens for it; the player's body touching an item box opens it and asks for its item; a
	// checkpoint's message lights it and makes the spawn beside it the respawn point.
	public class GimmickTests
	{
		// the layout position's parameters, written into the actor as the mission writes them at placement
		static void Layout<T>(Actor actor, string json) where T : LayoutParameterBase
		{
			var position = new GameObject("Position").AddComponent<T>();
			JsonUtility.FromJsonOverwrite(json, position);
			actor.layoutParameter.WriteLayoutParameter(position);
		}

		[Fact]
		public void StrikingALeverOpensTheGateListeningForItsMessage()
		{
			BattleDamageTests.World(true);
			var player = BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			var lever = BattleDamageTests.Create(DataTableActor.ID.GIMMICK_PROP_SWITCH_LEVER_000, new Vector3(0, 0, 1), 180f);
			var gate = BattleDamageTests.Create(DataTableActor.ID.GIMMICK_PROP_WALL_000, new Vector3(0, 0, 8));
			Engine.Frames(5);
			// the lever rests off (its initial off pose shifts to IDLE), the gate rests closed (state B)
			Assert.Equal(DataTableAct.ID.IDLE, lever.actPlayback.activeActID);
			Assert.Equal(DataTableAct.ID.EX_PHASE003, gate.actPlayback.activeActID);

			Assert.True(player.actPlayback.RequestAct(DataTableAct.ID.ATTACK_LOW_00));
			var collider = BattleDamageTests.ColliderOf(player, 10);
			Assert.NotNull(collider);
			Engine.RaiseTrigger("OnTriggerStay", lever.physicsCollider, collider.GetComponent<Collider>());
			Engine.Frames(3);
			// the lever turns on, the gate plays its opening phase
			Assert.Equal(DataTableAct.ID.EX_PHASE000, lever.actPlayback.activeActID);
			Assert.Equal(DataTableAct.ID.EX_PHASE000, gate.actPlayback.activeActID);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void ThePlayerTouchingAnItemBoxOpensItAndAsksForItsItemOnce()
		{
			BattleDamageTests.World(true);
			var player = BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			var box = BattleDamageTests.Create(DataTableActor.ID.GIMMICK_PROP_ITEMBOX_000, new Vector3(0, 0, 1));
			Layout<LayoutParameterGimmickItemBox>(box, "{\"m_guid\":7,\"data\":{\"itemboxId\":2}}");
			var sent = new List<GameManagerMessage.Packet>();
			GameManager.Instance.Reciver().Subscribe(p => sent.Add(p));

			Engine.RaiseTrigger("OnTriggerEnter", player.physicsCollider, box.physicsCollider);
			Engine.RaiseTrigger("OnTriggerEnter", player.physicsCollider, box.physicsCollider);
			Engine.Frames(3);
			// the item (the mission's box list entry 2) once, the used message to the boxes of its guid, the opening act
			Assert.Single(sent, p => p.id == DataTableMessage.ID.InGame_ItemGetTBOX && p.argInt == 2);
			Assert.Single(sent, p => p.id == DataTableMessage.ID.Mission_GimmickUsed && p.argInt == 7);
			Assert.Equal(DataTableAct.ID.EX_PHASE000, box.actPlayback.activeActID);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// A box whose twin (same itemboxId) gave the item leaves; the next box placed takes its actor from the
		// pool, written with its own layout as the mission writes it before activating, and stays and opens.
		[Fact]
		public void ABoxTakenFromThePoolAfterItsTwinGaveTheItemStaysAndOpens()
		{
			BattleDamageTests.World(true);
			var player = BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			var box = BattleDamageTests.Create(DataTableActor.ID.GIMMICK_PROP_ITEMBOX_000, new Vector3(0, 0, 1));
			var twin = BattleDamageTests.Create(DataTableActor.ID.GIMMICK_PROP_ITEMBOX_000, new Vector3(4, 0, 1));
			Layout<LayoutParameterGimmickItemBox>(box, "{\"m_guid\":7,\"data\":{\"itemboxId\":2}}");
			Layout<LayoutParameterGimmickItemBox>(twin, "{\"m_guid\":8,\"data\":{\"itemboxId\":2}}");
			Engine.RaiseTrigger("OnTriggerEnter", player.physicsCollider, box.physicsCollider);
			Engine.Frames(3);
			Assert.False(twin.gameObject.activeSelf);

			Actor next = null;
			Cysharp.Threading.Tasks.UniTask.Void(async () => next = await ActorManager.Instance.CreateActor(DataTableActor.ID.GIMMICK_PROP_ITEMBOX_000, false, new Vector3(0, 0, -2), Quaternion.identity, true));
			Engine.Frames(3);
			Assert.Same(twin, next);
			Layout<LayoutParameterGimmickItemBox>(next, "{\"m_guid\":9,\"data\":{\"itemboxId\":3}}");
			next.SetActive(true);
			Engine.Frames(5);
			var sent = new List<GameManagerMessage.Packet>();
			GameManager.Instance.Reciver().Subscribe(p => sent.Add(p));
			Engine.RaiseTrigger("OnTriggerEnter", player.physicsCollider, next.physicsCollider);
			Engine.Frames(3);
			Assert.True(next.gameObject.activeSelf);
			Assert.Single(sent, p => p.id == DataTableMessage.ID.InGame_ItemGetTBOX && p.argInt == 3);
			Assert.Equal(DataTableAct.ID.EX_PHASE000, next.actPlayback.activeActID);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void ACheckpointsMessageLightsItAndMakesItsSpawnTheRespawnPoint()
		{
			BattleDamageTests.World(true);
			var checkpoint = BattleDamageTests.Create(DataTableActor.ID.GIMMICK_CHECKPOINT_000, new Vector3(0, 0, 10));
			var spawn = BattleDamageTests.Create(DataTableActor.ID.PLAYER_SPAWN, new Vector3(0, 0, 11));
			string listen = "{\"m_reciveMessageID\":" + (int)DataTableMessage.ID.Mission_PlayerRespawn01 + "}";
			Layout<LayoutParameterGimmickCheckPoint>(checkpoint, listen);
			Layout<LayoutParameterPlayerSpawn>(spawn, listen);
			Assert.NotSame(spawn.layoutParameter.gameObject, GameManager.Instance.spawn);

			GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.Mission_PlayerRespawn01));
			Engine.Frames(3);
			Assert.Equal(DataTableAct.ID.EX_PHASE000, checkpoint.actPlayback.activeActID);
			Assert.Same(spawn.layoutParameter.gameObject, GameManager.Instance.spawn);
			Assert.Equal(0, Engine.ErrorCount);
		}
			// In a running mission, the layout's box (entry 0 of the mission's box list: the bomb) opens on the
		// player's touch; the mission pauses, saves the box as gotten, gives the item, shows the HUD's treasure
		// dialog, then the item's guide page, and goes on once they are closed.
		[Fact]
		public void AnItemBoxInAMissionSavesItsBoxAsGottenAndShowsItsItemUntilClosed()
		{
			MissionActorPositioning boxAt = null;
			MissionScene.StartMission(() => {
				boxAt = MissionScene.Place("ItemBox", DataTableActor.ID.GIMMICK_PROP_ITEMBOX_000, new Vector3(1, 0, 3));
				JsonUtility.FromJsonOverwrite("{\"data\":{\"itemboxId\":0}}", boxAt.gameObject.AddComponent<LayoutParameterGimmickItemBox>());
				boxAt.gameObject.SetActive(true);
			});
			var box = MissionSystem.Instance.FindActor(boxAt.positionName);
			var tboxes = SaveDataOrganizer.Instance.saveData.treasureBoxData;
			Assert.False(tboxes.IsGetTreasureBox(DataTableTreasureBox.ID.Battle12OpenRight));

			Engine.RaiseTrigger("OnTriggerEnter", WorldObjects.Instance.player.physicsCollider, box.physicsCollider);
			var dialog = Object.FindObjectOfType<UXBTreasureDialog>();
			Assert.True(TalkEventScene.Until(() => !MissionSystem.Instance.IsMissionUpdate(), 10));
			Assert.True(tboxes.IsGetTreasureBox(DataTableTreasureBox.ID.Battle12OpenRight));
			Assert.Equal(1, DataTableBuddyItem.ID.Bomb.CalcCurrentUseCount());
			Assert.Equal(DataTableTreasureBox.ID.Battle12OpenRight, dialog.TreasureBoxID);

			Assert.True(TalkEventScene.Until(() => dialog.State == UXCommonBase.eState.Showing, 60));
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			EquipmentTests.ReadGuide();	// the bomb's guide page (its unlockTutorialID), new on the first bomb gained
			Assert.True(TalkEventScene.Until(() => MissionSystem.Instance.IsMissionUpdate(), 120));
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
