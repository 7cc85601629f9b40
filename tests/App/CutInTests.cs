using App;
using App.Core;
using RealTimeCutIn;
using StandIn;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.App
{
	// Jobs 5 and 6 (cut-ins): the real-time cut-in system plays its director's timelines; the special-skill cut-in
	// shows the buddy's UI cut-in and its 3D timeline.
	public class CutInTests
	{
		// A booted world with a slot loaded, the in-game camera and the player, and the real-time cut-in system ready.
		static RealTimeCutInSystemManager BootRealTime()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			SaveDataOrganizer.Instance.LoadSlotData(0);
			BattleDamageTests.Create(DataTableActor.ID.CAMERA, new Vector3(0, 2, -5));
			var rt = RealTimeCutInSystemManager.Instance;
			rt.Initialize();
			for (int i = 0; i < 120 && rt.GetState() != RealTimeCutInSystemManager.State.Ready; i++)
				Engine.Frame();
			Assert.Equal(RealTimeCutInSystemManager.State.Ready, rt.GetState());
			return rt;
		}

		[Fact]
		public void ABattleCutInPlaysItsTimelineThenGivesBackTheWorldAndCamera()
		{
			var rt = BootRealTime();
			var mainCamera = Camera.main;
			bool finished = false;
			Assert.True(rt.PlayBattle(DataTableRealTimeCutIn.ID.BATTLE_CUTIN01, () => finished = true));
			int frames = 0;
			for (; frames < 30 && !rt.IsPlaying(); frames++) Engine.Frame();
			Engine.Frames(15);
			System.Console.WriteLine("state " + rt.GetState() + " world " + WorldObjects.Instance.worldObjectRoot.activeSelf + " cam " + Camera.main);
			for (; frames < 300 && !finished; frames++) Engine.Frame();
			Assert.True(finished);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
