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
	// Act playback: an act's tracks take effect when the act's time reaches their start.
	// The enemy's act: state, message, add-move, effect, shift; the player's act: animation, SE (loop slot), system switch
	// (gravity ratio), gimmick spawn and ground touch; look-at.
	public class ActPlaybackTests
	{
		[Fact]
		public void AnActsTracksPlayAtTheirTimes()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			MissionScene.Ground(Vector3.zero);
			var enemy = BattleDamageTests.Create(DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, new Vector3(0, 0, 5));
			var playback = enemy.actPlayback;
			double messageAt = -1;
			GameManager.Instance.Reciver().Subscribe(p => { if (p.id == DataTableMessage.ID.InGameEvent_Dummy && p.argReference0 == enemy) messageAt = playback.actTime; });

			Assert.True(playback.RequestAct(DataTableAct.ID.ATTACK_LOW_01));
			double lastTime = 0;
			bool started = false;
			for (int i = 0; i < 120 && !(started && playback.activeActID == DataTableAct.ID.IDLE); i++) {
				Engine.Frame();
				if (playback.activeActID != DataTableAct.ID.ATTACK_LOW_01)
					continue;
				started = true;
				double t = playback.actTime;
				lastTime = t;
				// state track from 0.1, effect track at 0.15 (1 above the enemy), add-move track from 0.3 (1 back over 0.1 s)
				Assert.Equal(t >= 0.1, playback.isState(ActPlaybackState.State.ArmorTypeSuper));
				bool effect = false;
				foreach (Transform e in WorldObjects.Instance.worldObjectRoot.transform)
					effect |= e.gameObject.activeInHierarchy && e.GetComponent<Actor>() == null && (e.position - new Vector3(0, 1, 5)).magnitude < 0.01f;
				if (t < 0.3)
					Assert.Equal(t >= 0.15, effect);
				if (t < 0.3)
					Assert.Equal(5f, enemy.transform.position.z, 3);
			}
			// message track at 0.2, in the step that reached it
			Assert.InRange(messageAt, 0.2, 0.2 + Time.fixedDeltaTime + 1e-6);
			Assert.Equal(4f, enemy.transform.position.z, 2);
			// shift track at 0.5 requests IDLE, which the next step plays
			Assert.Equal(DataTableAct.ID.IDLE, playback.activeActID);
			Assert.InRange(lastTime, 0.5, 0.5 + Time.fixedDeltaTime + 1e-6);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void ThePlayersActTracksPlayAtTheirTimes()
		{
			BattleDamageTests.World();
			var player = BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			var playback = player.actPlayback;

			Assert.True(playback.RequestAct(DataTableAct.ID.EX_PHASE000));
			double seAt = -1;
			CriAtomSourceController se = null;
			for (int i = 0; i < 60 && !(playback.activeActID == DataTableAct.ID.EX_PHASE000 && playback.actTime >= 0.3); i++) {
				Engine.Frame();
				if (seAt < 0 && SoundPlayerGF.Instance.IsPlayingSEFromTableID(DataTableSE.ID.SE_SWORD_FOLEY)) {
					seAt = playback.actTime;
					// the SE in loop slot 1 follows the player
					se = playback.seHandles[0];
					Assert.Same(player.transform, se.transform.parent);
				}
				if (playback.activeActID == DataTableAct.ID.EX_PHASE000 && playback.actTime < 0.1)
					Assert.Equal(1f, player.gravityRatio);
			}
			// from 0.1: the animator's state, the SE, the gravity ratio switch
			Assert.Equal((int)AnimatorStateID.TREE_MOVE, player.animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
			Assert.InRange(seAt, 0.1, 0.1 + Time.fixedDeltaTime + 1e-6);
			Assert.Equal(0.5f, player.gravityRatio);
			// from 0.2: the wall spawned 2 behind, owned by the player; the ground touch's effect at its feet
			Assert.Contains(Object.FindObjectsOfType<Actor>(), a => a.actorID == DataTableActor.ID.GIMMICK_PROP_WALL_000
				&& a.ownerActor == player && (a.transform.position - new Vector3(0, 0, -2)).magnitude < 0.01f);
			bool effect = false;
			foreach (Transform e in WorldObjects.Instance.worldObjectRoot.transform)
				effect |= e.gameObject.activeInHierarchy && e.GetComponent<Actor>() == null && e.name.Contains("EFF_STEP_BROWN") && e.position.magnitude < 0.01f;
			Assert.True(effect);
			// the act's shift to IDLE at 0.6 stops its slotted SE, which leaves the player
			for (int i = 0; i < 30 && playback.activeActID == DataTableAct.ID.EX_PHASE000; i++)
				Engine.Frame();
			Assert.Null(playback.seHandles[0]);
			Assert.NotSame(player.transform, se.transform.parent);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void TheLookAtTrackTurnsAnEnemyTowardItsTargetFromItsFrameAtItsRate()
		{
			// only actors moved by CharacterControllerPlus look at (ENEMY_ZAKO_0001_A_LV2, standing on the ground)
			BattleDamageTests.World();
			var player = BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			var enemy = BattleDamageTests.Create(DataTableActor.ID.ENEMY_ZAKO_0001_A_LV2, new Vector3(3, 0, 3), 180f);
			Assert.True(enemy.actPlayback.RequestAct(DataTableAct.ID.ATTACK_LOW_02));
			// from 0.1 it turns toward its AI's target (the player), 3 degrees a 60th of a second at most
			Vector3 before = enemy.transform.forward;
			for (int i = 0; i < 25; i++) {
				Engine.Frame();
				float turned = Vector3.Angle(before, enemy.transform.forward);
				before = enemy.transform.forward;
				Assert.Equal(DataTableAct.ID.ATTACK_LOW_02, enemy.actPlayback.activeActID);
				if (enemy.actPlayback.actTime < 0.1)
					Assert.Equal(0f, turned);
				Assert.True(turned <= 3f * Time.fixedDeltaTime * 60f + 0.01f, "turned " + turned);
			}
			Vector3 toPlayer = player.transform.position - enemy.transform.position;
			toPlayer.y = 0f;
			Assert.True(Vector3.Angle(enemy.transform.forward, toPlayer) < 0.5f, "faces " + enemy.transform.forward);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
