/*
 * Tests the frame's cartridges, its fader and its scene organizer by booting a fresh frame in each
 * test and advancing the engine frame by frame. Cartridge tests add to the frame's cartridge
 * registry and read its readiness. Fader tests start one fade and cut it short with a second fade
 * or a forced finish, or let it run out, then count finish callbacks and read the filler's colour.
 * The chapter test loads a sub-scene and requests a chapter by name, then checks what has changed
 * after each frame.
 */
using System;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using StandIn;
using UniRx;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using GF = Rensaren.GameFrame.GameFrame;

namespace Rensaren.Tests.GameFrame
{
	/// <summary>
	/// A cartridge that does nothing on entry or removal, so it turns ready only when the test
	/// calls SetReady.
	/// </summary>
	class LateReady : CartridgeBase<LateReady>
	{
		public override void Entry(GF gameFrame) { }
		public override void Remove() { }
	}

	public class CartridgeTests
	{
		[Fact]
		public void AllReadyWaitsForEveryCartridgeAndASecondOfOneTypeIsRefused()
		{
			var setting = FrameWorld.Setting();
			// The setting exists but nothing is booted yet, so the frame reports not ready.
			Assert.False(GF.IsAllReady());
			// ForceRenderRate copies this value to Application.targetFrameRate, as the last assert
			// of this test reads.
			setting.frameRate = -1;
			FrameWorld.Boot(false);
			var late = GF.AddCartridge<LateReady>();
			Assert.False(GF.IsAllReady());
			late.SetReady();
			Assert.True(GF.IsAllReady());
			// The registry holds one cartridge per type, so adding a second LateReady throws.
			Assert.Throws<ArgumentException>(() => GF.AddCartridge<LateReady>());
			Assert.True(GF.AddCartridge<ForceRenderRate>().IsReady());
			Assert.Equal(-1, Application.targetFrameRate);
		}

		[Fact]
		public void FaderFinishRunsOnceWhenAFadeIsCutShortOrTakesNoTime()
		{
			var fader = FrameWorld.Boot().fader;
			int first = 0, second = 0, third = 0;
			fader.FadeOutBlack(1f, () => first++);
			Engine.Frame();
			// Starting a new fade finishes the running one at once, and a zero-length fade
			// finishes inside the call, so both counts are already 1 before the next frame.
			fader.FadeOutWhite(0f, () => second++);
			Assert.Equal((1, 1), (first, second));
			Assert.Equal(Color.white, fader.FillerColor);
			Engine.Frame();
			Assert.Equal((1, 1), (first, second));
			Assert.False(fader.IsFadeExec());
			fader.FadeInBlack(1f, () => third++);
			fader.FadeForceFinish();
			// A second forced finish with no fade running must not call the finish again.
			fader.FadeForceFinish();
			Engine.Frames(60);
			Assert.Equal(1, third);
		}

		[Fact]
		public void FaderIgnoresAFadeThatTheFinishOfACutFadeStarts()
		{
			var fader = FrameWorld.Boot().fader;
			int finished = 0;
			// The finish starts a fade only on its first run, so a fault repeats it once rather than without end.
			fader.FadeOutBlack(1f, () => { if (++finished == 1) fader.FadeInBlack(1f); });
			Engine.Frame();
			// Cutting the fade-out runs its finish, but the fade-in that finish starts is dropped
			// and the white fade-out continues.
			fader.FadeOutWhite(0.1f);
			Assert.Equal(1, finished);
			Engine.Frames(10);
			Assert.Equal(Color.white, fader.FillerColor);
		}

		[Fact]
		public void FaderRunsTheFadeInThatTheFinishOfAFadeOutStarts()
		{
			var fader = FrameWorld.Boot().fader;
			int fadedOut = 0, fadedIn = 0;
			// A finish that runs because its fade ended normally may start the next fade, and that
			// fade runs.
			fader.FadeOutBlack(0.1f, () => { fadedOut++; fader.FadeInBlack(0.1f, () => fadedIn++); });
			Engine.Frames(20);
			Assert.Equal((1, 1), (fadedOut, fadedIn));
			Assert.False(fader.IsFadeExec());
			Assert.Equal(new Color(0, 0, 0, 0), fader.FillerColor);
		}

		[Fact]
		public void FaderCallsTheFinishGivenWithAnExecuterWhenItsFadeEndsOrIsCutShort()
		{
			var gf = FrameWorld.Boot();
			var filler = gf.transform.Find("FadeFiller").GetComponent<Image>();
			int ended = 0, cut = 0;
			gf.fader.FadeFromExecuter(new Fader.FadeColorExecuter(0.1f, Color.black, filler, null, false), () => ended++);
			Engine.Frames(10);
			Assert.Equal(1, ended);
			gf.fader.FadeFromExecuter(new Fader.FadeColorExecuter(1f, Color.white, filler, null, false), () => cut++);
			Engine.Frame();
			// Starting a plain fade also cuts a fade begun from an executer and calls its finish
			// once.
			gf.fader.FadeInBlack(0.1f);
			Assert.Equal(1, cut);
			Engine.Frames(10);
			Assert.Equal((1, 1), (ended, cut));
		}

		[Fact]
		public void FaderFadesOutAndInOverTimeAndCallsFinishOnce()
		{
			var gf = FrameWorld.Boot();
			var filler = gf.transform.Find("FadeFiller").GetComponent<Image>();
			int done = 0;
			gf.fader.FadeOutBlack(0.1f, () => done++);
			Assert.True(filler.gameObject.activeSelf);
			Engine.Frames(3);
			Assert.Equal(0.4f, filler.color.a, 3);
			Assert.Equal(0, done);
			Engine.Frames(5);
			Assert.Equal(1, done);
			Assert.False(gf.fader.IsFadeExec());
			Assert.Equal(new Color(0, 0, 0, 1), filler.color);
			// After a fade-out the filler stays shown, so the screen stays covered.
			Assert.True(filler.gameObject.activeSelf);

			gf.fader.FadeInWhite(0.1f, () => done++);
			Engine.Frames(3);
			// Blue and alpha add up to 1 (0.4 and 0.6), so the colour moves from black to white by
			// the same fraction that alpha falls from 1 to 0.
			Assert.Equal(0.4f, filler.color.b, 3);
			Assert.Equal(0.6f, filler.color.a, 3);
			Engine.Frames(5);
			Assert.Equal(2, done);
			Assert.Equal(new Color(1, 1, 1, 0), filler.color);
			Assert.False(filler.gameObject.activeSelf);
		}

		[Fact]
		public void RequestedChapterReplacesTheActiveOneNextFrameAfterSubScenesUnload()
		{
			var setting = FrameWorld.Setting();
			setting.chapterScenes.scenes = new[] { new AssetReference("Chapter2") };
			setting.chapterScenes.sceneNames = new[] { "two" };
			FrameWorld.Boot(false);
			var org = GF.GetCartridge<SceneOrganizer>();
			SceneInstance sub = default;
			org.LoadSubScene(new AssetReference("Sub"), h => sub = h.Result);
			int changes = 0;
			org.onSceneChange.Subscribe(_ => changes++);
			org.RequestChapterSceneFromName("two");
			Assert.True(sub.Scene.isLoaded);
			Assert.Equal(0, changes);
			// The first frame unloads the sub-scene and raises the change once; the chapter
			// becomes active only on the frame after.
			Engine.Frame();
			Assert.Equal(1, changes);
			Assert.False(sub.Scene.isLoaded);
			Assert.NotEqual("Chapter2", SceneManager.GetActiveScene().name);
			Engine.Frame();
			Assert.Equal("Chapter2", SceneManager.GetActiveScene().name);
			Assert.Equal(1, changes);
		}
	}
}
