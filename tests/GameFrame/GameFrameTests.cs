/*
 * Boots the GameFrame and checks its cartridges, entry-point streams, screen log and frame pacing.
 * FrameWorld.Setting resets the engine and returns the loaded setting asset so a test can change
 * it. Boot(false) then boots without a second reset, which keeps that change. Boot returns
 * GameFrame.instance, through which tests reach the fader, input, launcher organizer and debug
 * text.
 */
#define RENSAREN_DEBUG_SCREENLOG // ScreenLog.Puts is [Conditional]: the debug build calls it
using System.Collections.Generic;
using ScreenLog = Rensaren.Core.ScreenLog;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using StandIn;
using UniRx;
using UnityEngine;
using Xunit;
using GF = Rensaren.GameFrame.GameFrame;

namespace Rensaren.Tests.GameFrame
{
	// Boots the way the engine does: Core's player-loop hooks, then the GameFrame prefab before the scene.
	static class FrameWorld
	{
		internal static RensarenGameFrameSetting Setting()
		{
			Engine.Reset();
			return Resources.Load<RensarenGameFrameSetting>("RensarenGameFrameSetting");
		}

		internal static GF Boot(bool reset = true)
		{
			if (reset) Engine.Reset();
			Engine.Boot(typeof(Rensaren.Core.PlayerLoop).Assembly, typeof(GF).Assembly);
			return GF.instance;
		}
	}

	public class GameFrameTests
	{
		[Fact]
		public void BootAddsCartridgesPublishesStreamsAndGetsReady()
		{
			// Adding to firstCartridges before boot makes the GameFrame add ForceRenderRate during
			// boot, alongside the cartridges it adds by itself.
			FrameWorld.Setting().firstCartridges.list.Add(new ForceRenderRate());
			var gf = FrameWorld.Boot(false);
			Assert.NotNull(gf.fader); Assert.NotNull(gf.input); Assert.NotNull(gf.launcherOrg);
			Assert.NotNull(GF.GetCartridge<SceneOrganizer>()); Assert.NotNull(GF.GetCartridge<ScreenLogUpdater>());
			Assert.NotNull(GF.GetCartridge<ForceRenderRate>());
			var seen = new List<string>();
			var ep = gf.entryPoints;
			ep.onInitialization.Subscribe(_ => seen.Add("init"));
			ep.onPreFixedUpdate.Subscribe(_ => seen.Add("preFixed"));
			ep.onFixedUpdate.Subscribe(_ => seen.Add("fixed"));
			ep.onLateFixedUpdate.Subscribe(_ => seen.Add("lateFixed"));
			ep.onLateFixedUpdateAfter.Subscribe(_ => seen.Add("lateFixedAfter"));
			ep.onFixedUpdateLast.Subscribe(_ => seen.Add("fixedLast"));
			ep.onPreUpdate.Subscribe(_ => seen.Add("preUpdate"));
			ep.onUpdate.Subscribe(_ => seen.Add("update"));
			ep.onLateUpdate.Subscribe(_ => seen.Add("late"));
			ep.onPostLateUpdate.Subscribe(_ => seen.Add("postLate"));
			Engine.Frame();
			// All ten streams fire within one frame in this order, with the fixed-step ones before
			// the Update ones.
			Assert.Equal(new[] { "init", "preFixed", "fixed", "lateFixed", "lateFixedAfter", "fixedLast", "preUpdate", "update", "late", "postLate" }, seen);
			// One frame after boot, every cartridge reports ready.
			Assert.True(GF.IsAllReady());
		}

		[Fact]
		public void ScreenLogUpdaterWritesTheLogEachFrame()
		{
			var text = FrameWorld.Boot().transform.Find("DebugScreenText").GetComponent<TMPro.TMP_Text>();
			ScreenLog.Puts("hp {0}", 3);
			Engine.Frame();
			// The line formatted by Puts shows on the next frame; Trim drops any whitespace around
			// it.
			Assert.Equal("hp 3", text.text.Trim());
			Engine.Frame();
			// The text is rewritten every frame, so with no new Puts it is empty on the frame
			// after.
			Assert.Equal("", text.text);
		}

		[Fact]
		public void ForceRenderRatePacesFramesToTheSettingRate()
		{
			FrameWorld.Boot();
			var start = Time.realtimeSinceStartup;
			GF.AddCartridge<ForceRenderRate>();
			Assert.Equal(9999, Application.targetFrameRate);
			Assert.Equal(0, QualitySettings.vSyncCount);
			// Compared to five decimal places because 1/60 is not exact as a float.
			Assert.Equal(1f / 60f, Time.fixedDeltaTime, 5);
			Engine.Frames(6);
			// With vsync off and a 9999 target, the pacing is left to the cartridge: six frames
			// must take at least 6/60 s of real time.
			Assert.True(Time.realtimeSinceStartup - start >= 6f / 60f);
		}
	}
}
