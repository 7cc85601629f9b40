/*
 * Three tests drive sample demo components through the headless engine, each after AppWorld.Boot:
 * DemoFade steps the Fader's filler through a timed run of fades, DemoInput copies three row
 * templates into a panel that mirrors the pad's state, and DemoUniTask holds a button
 * uninteractable while its task runs. Two helpers advance frames against Time.time: Seconds
 * measures how long a condition takes to become true, and RunFor runs frames for a span of game
 * time. Input controls set on the pad are reset at the end so they are not left held.
 */
using System.Linq;
using Rensaren.GameFrame.Cartridge;
using Rensaren.GameFrame.DemoFade;
using Rensaren.GameFrame.DemoInput;
using StandIn;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Text = UnityEngine.UI.Text;

namespace Rensaren.Tests.App
{
	public class SampleTests
	{
		/// <summary>
		/// Measures game time, not frames, until done is true; the assert fails if it is not true
		/// within limit frames.
		/// </summary>
		static float Seconds(System.Func<bool> done, int limit)
		{
			float start = Time.time;
			Assert.True(TalkEventScene.Until(done, limit));
			return Time.time - start;
		}

		static void RunFor(float seconds)
		{
			// Time.time moves only when a frame runs, so the loop may overshoot the end by up to
			// one frame.
			float end = Time.time + seconds;
			while (Time.time < end) Engine.Frame();
		}

		[Fact]
		public void DemoFadeFadesInBlackOutBlackThenInWhite()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			var fader = Fader.Instance;
			// Waits out any fade still running from boot, so the fades checked below are the
			// demo's own.
			Assert.True(TalkEventScene.Until(() => !fader.IsFadeExec(), 1000));
			fader.FillerColor = Color.black;   // the scene starts covered
			fader.IsFillerActive = true;
			new GameObject("DemoFade").AddComponent<DemoFade>();
			RunFor(1.5f);   // in from black over 3 s
			Assert.True(fader.IsFadeExec());
			Assert.InRange(fader.FillerColor.a, 0.3f, 0.7f);
			Assert.Equal(0f, fader.FillerColor.r);
			// The run is cumulative: 1.5 s plus 2.5 s is 4 s in, one second into the 2 s fade out
			// that begins at 3 s, so the alpha is again mid-way.
			RunFor(2.5f);   // out to black over 2 s
			Assert.True(fader.IsFadeExec());
			Assert.InRange(fader.FillerColor.a, 0.3f, 0.7f);
			// At 7 s the fade out ended at 5 s and the black hold lasts until 10 s, so no fade
			// runs and the filler is solid black.
			RunFor(3f);     // 5 s on black
			Assert.False(fader.IsFadeExec());
			Assert.True(fader.IsFillerActive);
			Assert.Equal(Color.black, fader.FillerColor);
			// At 12.5 s the 5 s fade in from white, begun at 10 s, is half done; 3 s more, to 15.5
			// s, passes its end.
			RunFor(5.5f);   // in from white over 5 s
			Assert.True(fader.IsFadeExec());
			Assert.InRange(fader.FillerColor.a, 0.3f, 0.7f);
			RunFor(3f);
			Assert.False(fader.IsFadeExec());
			Assert.False(fader.IsFillerActive);
		}

		static Text Text(string name, Transform parent)
		{
			var t = new GameObject(name).AddComponent<Text>();
			t.transform.SetParent(parent, false);
			return t;
		}

		static Image Image(string name, Transform parent)
		{
			var i = new GameObject(name).AddComponent<Image>();
			i.transform.SetParent(parent, false);
			return i;
		}

		[Fact]
		public void DemoInputShowsTheInputStatus()
		{
			AppWorld.Boot();
			// The demo scene: the panel the rows go under and the three rows it copies.
			var root = new GameObject("DemoInput");
			root.SetActive(false);
			var panel = new GameObject("Panel");
			panel.transform.SetParent(root.transform, false);

			var button = new GameObject("ButtonStatus");
			button.transform.SetParent(root.transform, false);
			var buttonStatus = button.AddComponent<InputStatus>();
			TalkEventScene.Set(buttonStatus, "text", Text("Text", button.transform));
			TalkEventScene.Set(buttonStatus, "down", Image("Down", button.transform));
			TalkEventScene.Set(buttonStatus, "release", Image("Release", button.transform));
			TalkEventScene.Set(buttonStatus, "hold", Image("Hold", button.transform));
			TalkEventScene.Set(buttonStatus, "value", Text("Value", button.transform));

			var axis = new GameObject("AxisStatus");
			axis.transform.SetParent(root.transform, false);
			var axisStatus = axis.AddComponent<InputAxisStatus>();
			TalkEventScene.Set(axisStatus, "text", Text("Text", axis.transform));
			TalkEventScene.Set(axisStatus, "x_valueText", Text("X", axis.transform));
			TalkEventScene.Set(axisStatus, "y_valueText", Text("Y", axis.transform));
			var pointer = new GameObject("Pointer");
			pointer.transform.SetParent(axis.transform, false);
			TalkEventScene.Set(axisStatus, "pointer", pointer);

			var values = new GameObject("ValuesStatus");
			values.transform.SetParent(root.transform, false);
			var valuesStatus = values.AddComponent<InputValuesStatus>();
			TalkEventScene.Set(valuesStatus, "text", Text("Text", values.transform));
			TalkEventScene.Set(valuesStatus, "labels", Enumerable.Range(0, 4).Select(i => Text("Label" + i, values.transform)).ToArray());
			TalkEventScene.Set(valuesStatus, "values", Enumerable.Range(0, 4).Select(i => Text("Value" + i, values.transform)).ToArray());

			var demo = root.AddComponent<DemoInput>();
			TalkEventScene.Set(demo, "PanelRoot", panel);
			TalkEventScene.Set(demo, "ButtonStatusOriginal", button);
			TalkEventScene.Set(demo, "AxisStatusOriginal", axis);
			TalkEventScene.Set(demo, "ValuesStatusOriginal", values);
			root.SetActive(true);

			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			// A few more frames let the rows be built and show their first values.
			Engine.Frames(3);
			// One row per stick and gesture, button and value, under the panel; the originals hidden.
			Assert.Equal(4 + 23 + 5, panel.transform.childCount);
			Assert.False(button.activeSelf);

			InputSystem.SetControl("<Gamepad>/buttonSouth", 1);
			InputSystem.SetControl("<Gamepad>/leftStick/x", 0.5f);
			Engine.Frames(2);
			var rows = panel.GetComponentsInChildren<InputStatus>();
			var button01 = rows.Single(r => r.buttonText.text.StartsWith("Button01"));
			// The value label is private, so it is read by reflection; the pad's South button is
			// expected on the Button01 row.
			Assert.Equal("1.00", ((Text)typeof(InputStatus).GetField("value", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(button01)).text);
			var button00 = rows.Single(r => r.buttonText.text.StartsWith("Button00"));
			Assert.Equal("0.00", ((Text)typeof(InputStatus).GetField("value", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(button00)).text);
			var leftAxis = panel.GetComponentsInChildren<InputAxisStatus>().Single(r => r.buttonText.text == "Left Axis");
			Assert.Equal(0.5f, leftAxis.xAxis, 2);
			// With the stick at x 0.5, the copied row's pointer is expected at a local x of 12.
			Assert.Equal(12f, leftAxis.GetComponentsInChildren<Transform>().Single(t => t.name == "Pointer").localPosition.x, 2);
			InputSystem.SetControl("<Gamepad>/buttonSouth", 0);
			InputSystem.SetControl("<Gamepad>/leftStick/x", 0);
		}

		[Fact]
		public void DemoUniTaskHoldsTheButtonWhileItsTaskRuns()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			var demo = new GameObject("DemoUniTask").AddComponent<DemoUniTask>();
			var button = new GameObject("Button").AddComponent<Button>();
			Engine.Frame();
			demo.onClickEntry(button);
			Assert.False(button.interactable);
			// The range allows for frame steps around the task's 3 s run.
			Assert.InRange(Seconds(() => button.interactable, 1000), 2.9f, 3.2f);
		}
	}
}
