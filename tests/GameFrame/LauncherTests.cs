/*
 * Checks how Launchers run their launcher cartridges through the GameFrame each frame.
 * LogCartridge registers one callback per entry point, each appending "<object>:<entry>" to a
 * shared static log, so a test can read the order across launchers and stages. Make puts a
 * Launcher and a LogCartridge on a new object. The tests cover first-frame initialization,
 * launcher order within a stage, deferred activation through safetyActive, and the launcher
 * capacity set by numLauncherWork.
 */
using System.Collections.Generic;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using StandIn;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.GameFrame
{
	// A launcher cartridge that logs "<object>:<entry>" for each entry point it is given.
	class LogCartridge : LauncherCartridgeBase<LogCartridge>
	{
		/// <summary>
		/// Shared by every instance; tests clear it before the frame they check.
		/// </summary>
		internal static readonly List<string> Log = new List<string>();
		void Add(string what) => Log.Add(name + ":" + what);
		public override void Register() => Entry(
			initialize: _ => Add("init"), fixedUpdate: _ => Add("fixed"), update: _ => Add("update"), lateUpdate: _ => Add("late"));
	}

	class Wakeup : LauncherWakeupCartridgeBase<Wakeup> { }

	public class LauncherTests
	{
		static Launcher Make(string name)
		{
			var go = new GameObject(name);
			var launcher = go.AddComponent<Launcher>();
			go.AddComponent<LogCartridge>();
			return launcher;
		}

		[Fact]
		public void LaunchersRunTheirCartridgesEachFrameAndApplySafetyActiveOnActivation()
		{
			FrameWorld.Boot();
			LogCartridge.Log.Clear();
			var a = Make("a");
			var wakeup = a.gameObject.AddComponent<Wakeup>();
			Make("b");
			Engine.Frame();
			// Init runs for each new launcher in its first frame, before the fixed stage. In every
			// stage, b, made later, runs before a.
			Assert.Equal(new[] { "b:init", "a:init", "b:fixed", "a:fixed", "b:update", "a:update", "b:late", "a:late" }, LogCartridge.Log);
			Assert.Same(wakeup, a.GetWakeupCartridge(wakeup));

			a.safetyActive = false;
			// Turning safetyActive off deactivates the object at once.
			Assert.False(a.gameObject.activeSelf);
			LogCartridge.Log.Clear();
			Engine.Frame();
			Assert.Equal(new[] { "b:fixed", "b:update", "b:late" }, LogCartridge.Log);
			a.safetyActive = true;
			Assert.True(a.isSafetyActiveRequest);
			// Turning it on only records a request. The object comes back on the next frame, and
			// init does not run again.
			Assert.False(a.gameObject.activeSelf);
			LogCartridge.Log.Clear();
			Engine.Frame();
			Assert.True(a.gameObject.activeSelf);
			Assert.False(a.isSafetyActiveRequest);
			Assert.Equal(new[] { "b:fixed", "a:fixed", "b:update", "a:update", "b:late", "a:late" }, LogCartridge.Log);
		}

		[Fact]
		public void SafetyActiveFalseAfterTrueInTheSameFrameKeepsTheLauncherOff()
		{
			FrameWorld.Boot();
			var a = Make("a");
			Engine.Frame();
			a.safetyActive = true;
			a.safetyActive = false;
			LogCartridge.Log.Clear();
			Engine.Frame();
			Assert.False(a.gameObject.activeSelf);
			// The later false in the same frame overrides the pending true.
			Assert.DoesNotContain("a:update", LogCartridge.Log);
		}

		[Fact]
		public void DestroyedLaunchersStopGiveBackTheirSlotAndTheListsCompact()
		{
			// Sets room for 34 launchers; Boot(false) keeps this change.
			FrameWorld.Setting().numLauncherWork = 34;
			FrameWorld.Boot(false);
			LogCartridge.Log.Clear();
			var all = new List<Launcher>();
			for (int i = 0; i < 34; i++) all.Add(Make("l" + i));
			Make("x");
			Engine.Frame();
			// Launcher x is the 35th, so it gets no slot.
			Assert.DoesNotContain(LogCartridge.Log, e => e.StartsWith("x:"));
			UnityEngine.Object.DestroyImmediate(all[0].gameObject);
			LogCartridge.Log.Clear();
			Engine.Frame();
			// 34 minus the destroyed l0 leaves 33, and x still does not take the freed slot.
			Assert.Equal(33, LogCartridge.Log.FindAll(e => e.EndsWith(":update")).Count);
			Assert.DoesNotContain("l0:update", LogCartridge.Log);

			for (int i = 1; i < 33; i++) UnityEngine.Object.DestroyImmediate(all[i].gameObject);
			Make("n");
			LogCartridge.Log.Clear();
			Engine.Frame();
			// After l1 to l32 are gone, only n and l33 run, and n, made later, runs first in each
			// stage.
			Assert.Equal(new[] { "n:init", "n:fixed", "l33:fixed", "n:update", "l33:update", "n:late", "l33:late" }, LogCartridge.Log);
			all[33].GetComponent<LogCartridge>().enabled = false;
			LogCartridge.Log.Clear();
			Engine.Frame();
			// Disabling the LogCartridge component stops its callbacks while its launcher stays
			// active.
			Assert.Equal(new[] { "n:fixed", "n:update", "n:late" }, LogCartridge.Log);
		}
	}
}
