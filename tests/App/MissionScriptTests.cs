using System.Collections.Generic;
using App;
using App.AIEnemy;
using App.Core;
using StandIn;
using UniRx;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using GF = Rensaren.GameFrame.GameFrame;

namespace Rensaren.Tests.App
{
	// Mission script: the script runs one command a frame per group, as MissionSystem.Update calls it,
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

		// A script built from the given groups of command names, run for ten frames as MissionSystem.Update runs it;
		// gives the mission state it asked for.
		static MissionSystem.MISSION_STATE RunScript(params string[][] groups)
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			var asset = ScriptableObject.CreateInstance<MissionScriptableObject>();
			foreach (var names in groups) {
				var group = new MissionScriptCommandGroup();
				foreach (var name in names)
					group.commands.Add(new MissionScriptCommand { commandStr = name });
				asset.data.commands.Add(group);
			}
			var script = new MissionScript();
			script.Setup(asset);
			for (int i = 0; i < 10; i++) {
				Engine.Frame();
				script.Update();
			}
			return GF.GetCartridge<MissionSystem>().state_req;
		}

		// A line playing the default BGM, with no default BGM set, goes on to the next line.
		[Fact]
		public void ADefaultBgmLineWithNoDefaultBgmGoesOnToTheNextLine()
		{
			Assert.Equal(MissionSystem.MISSION_STATE.WIN, RunScript(new[] { "CMD_BGM_DEFAULT", "MSN_WIN", "CMD_END" }));
			Assert.Equal(0, Engine.ErrorCount);
		}

		// A group with no lines is finished from the start, and the groups after it run.
		[Fact]
		public void AGroupWithNoLinesLetsTheGroupsAfterItRun()
		{
			Assert.Equal(MissionSystem.MISSION_STATE.WIN, RunScript(new string[0], new[] { "MSN_WIN", "CMD_END" }));
			Assert.Equal(0, Engine.ErrorCount);
		}
			// In a running mission (the layout's header gives the script), ACTIVE switches the named position's
		// chief off, then, once the script hears its message, on again, and EN_SUMMON asks it for wave 1.
		[Fact]
		public void ActiveAndEnemySummonReachTheNamedPositionsEnemyInOrder()
		{
			MissionActorPositioning chiefAt = null;
			MissionScene.StartMission(() => {
				MissionScene.Header("MissionScript/MISSIONSCRIPT_SUMMON");
				chiefAt = MissionScene.Place("Chief", DataTableActor.ID.ENEMY_CHIEF_0001_A_LV1, new Vector3(0, 0, 30));
				TalkEventScene.Set(chiefAt.gameObject.AddComponent<LayoutParameterEnemySummon>(), "m_reciveMessageID", DataTableMessage.ID.Mission_EventDummy);
				chiefAt.gameObject.SetActive(true);
			});
			var chief = MissionSystem.Instance.FindActor(chiefAt.positionName);
			var ai = Assert.IsAssignableFrom<AIEnemyChiefBase>(chief.brain.brainClass);
			Engine.Frames(3);
			Assert.False(chief.gameObject.activeSelf);
			Assert.Equal(-1, ai.requestSummonWave);

			GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.InGameEvent_Dummy));
			Engine.Frames(3);
			Assert.True(chief.gameObject.activeSelf);
			Assert.Equal(1, ai.requestSummonWave);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// In a mission started as the game starts it, CMD_REALTIMECUTIN plays its cut-in once; once it has
		// ended the world, camera and player come back, the pad drives the player and the script's next line sends its message.
		[Fact]
		public void ARealtimeCutInLinePlaysItsCutInOnceThenThePlayerAndTheScriptGoOn()
		{
			MissionScene.Start(DataTableMission.ID.MISSION_0003, () => MissionScene.Header("MissionScript/MISSIONSCRIPT_REALTIMECUTIN"));
			var sent = new List<DataTableMessage.ID>();
			GameManager.Instance.Reciver().Subscribe(p => sent.Add(p.id));
			Assert.True(TalkEventScene.Until(() => MissionScene.State() == MissionSystem.MISSION_STATE.MISSION, 1200));
			var camera = Camera.main;
			var rt = RealTimeCutInSystemManager.Instance;
			int plays = 0;
			for (int i = 0; i < 600; i++)
			{
				bool was = rt.IsPlaying();
				Engine.Frame();
				if (!was && rt.IsPlaying()) plays++;
			}
			Assert.Equal(1, plays);
			Assert.True(WorldObjects.Instance.worldObjectRoot.activeSelf);
			Assert.Same(camera, Camera.main);
			Assert.True(WorldObjects.Instance.player.gameObject.activeInHierarchy);
			Assert.Contains(DataTableMessage.ID.InGameEvent_Dummy, sent);
			MissionRespawnTests.ThePadDrivesThePlayer();
			Assert.Equal(0, Engine.ErrorCount);
		}

		// A script waiting for the player in an area (IF_AREA_INNER on the layout's 'Area', a trigger box on
		// the zones' layer, 4 to the player's right) holds until the player comes in by pad (the dodge toward the stick), then
		// wins.
		[Fact]
		public void AScriptWaitingForThePlayerInAnAreaGoesOnOnceThePlayerComesIn()
		{
			MissionScene.StartMission(() => {
				MissionScene.Header("MissionScript/MISSIONSCRIPT_AREA");
				var area = TalkEventScene.Object("Area", null);
				area.layer = (int)ConstSettings.LayerNo.ZoneEvent;
				area.transform.position = new Vector3(5f, 0.5f, 2f);
				area.AddComponent<BoxCollider>().isTrigger = true;
				area.SetActive(true);
			});
			Engine.Frames(30);
			Assert.Equal(MissionSystem.MISSION_STATE.MISSION, MissionScene.State());

			PlayerControlTests.Dodge(1f);
			Assert.True(TalkEventScene.Until(() => MissionScene.State() != MissionSystem.MISSION_STATE.MISSION, 60), "at " + WorldObjects.Instance.player.transform.position);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
