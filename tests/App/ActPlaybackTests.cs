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
	// Job 3 (act playback): an act's tracks take effect when the act's time reaches their start.
	public class ActPlaybackTests
	{
		[Fact]
		public void AnActsTracksPlayAtTheirTimes()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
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
	}
}
