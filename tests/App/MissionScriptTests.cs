using System.Collections.Generic;
using App;
using App.Core;
using StandIn;
using UniRx;
using UnityEngine.AddressableAssets;
using Xunit;
using GF = Rensaren.GameFrame.GameFrame;

namespace Rensaren.Tests.App
{
	// Job 8 (mission script): the script runs one command a frame per group, as MissionSystem.Update calls it,
	// and hears GameManager's messages as MissionSystem passes them on.
	public class MissionScriptTests
	{
		[Fact]
		public void CommandsRunInOrderThroughJumpsMessagesWinAndLose()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);

			var asset = Addressables.LoadAssetAsync<MissionScriptableObject>("MissionScript/MISSIONSCRIPT_ORDER").Result;
			Assert.NotNull(asset);
			var script = new MissionScript();
			script.Setup(asset);

			var sent = new List<DataTableMessage.ID>();
			GameManager.Instance.Reciver().Subscribe(p => { sent.Add(p.id); script.OnRecvMessage(p); });

			var states = new List<MissionSystem.MISSION_STATE>();
			for (int i = 0; i < 30; i++) {
				Engine.Frame();
				script.Update();
				var s = GF.GetCartridge<MissionSystem>().state_req;
				if (states.Count == 0 || states[states.Count - 1] != s)
					states.Add(s);
			}

			Assert.Equal(0, Engine.ErrorCount);
			// the first jump passes the MSN_LOSE it skips, the message group hears its own message, then WIN,
			// then the taken IF_GOTO skips the second message and LOSE runs
			Assert.Equal(new[] { DataTableMessage.ID.InGameEvent_Dummy }, sent.ToArray());
			Assert.Equal(new[] { MissionSystem.MISSION_STATE.MISSION, MissionSystem.MISSION_STATE.WIN, MissionSystem.MISSION_STATE.LOSE }, states.ToArray());
		}
	}
}
