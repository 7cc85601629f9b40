using App;
using App.ActorCartridge;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.App
{
	// Job 7 (gimmicks): a lever struck by the player's attack switches on and its message opens the gate
	// that listens for it.
	public class GimmickTests
	{
		[Fact]
		public void StrikingALeverOpensTheGateListeningForItsMessage()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			SaveDataOrganizer.Instance.LoadSlotData(0);
			TimeKeeper.Instance.pauseEnable = true;
			BattleDamageTests.Create(DataTableActor.ID.CAMERA, new Vector3(0, 2, -5));
			var player = BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			var lever = BattleDamageTests.Create(DataTableActor.ID.GIMMICK_PROP_SWITCH_LEVER_000, new Vector3(0, 0, 1), 180f);
			var gate = BattleDamageTests.Create(DataTableActor.ID.GIMMICK_PROP_WALL_000, new Vector3(0, 0, 8));
			Engine.Frames(5);
			// the lever rests off (its initial off pose shifts to IDLE), the gate rests closed (state B)
			Assert.Equal(DataTableAct.ID.IDLE, lever.actPlayback.activeActID);
			Assert.Equal(DataTableAct.ID.EX_PHASE003, gate.actPlayback.activeActID);

			Assert.True(player.actPlayback.RequestAct(DataTableAct.ID.ATTACK_LOW_00));
			AttackCollider collider = null;
			for (int i = 0; i < 10 && collider == null; i++) {
				Engine.Frame();
				foreach (var c in Object.FindObjectsOfType<AttackCollider>())
					if (c.actor == player) collider = c;
			}
			Assert.NotNull(collider);
			Engine.RaiseTrigger("OnTriggerStay", lever.physicsCollider, collider.GetComponent<Collider>());
			Engine.Frames(3);
			// the lever turns on, the gate plays its opening phase
			Assert.Equal(DataTableAct.ID.EX_PHASE000, lever.actPlayback.activeActID);
			Assert.Equal(DataTableAct.ID.EX_PHASE000, gate.actPlayback.activeActID);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
