/*
 * Checks the buttons and axes of GFCInput as it reads gamepad and keyboard controls. InputWorld
 * boots the GameFrame and returns GFCInput.Instance. Frame writes the given control values, which
 * stay in place until set again, and then runs one engine frame, so each assert reads that frame's
 * state. Several button and axis names are aliases that read the same slot.
 */
using Rensaren.GameFrame.Cartridge;
using StandIn;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Button = Rensaren.GameFrame.Cartridge.GFCInput.ButtonType;
using Axis = Rensaren.GameFrame.Cartridge.GFCInput.AxisType;

namespace Rensaren.Tests.GameFrame
{
	// Boots the GameFrame (which adds GFCInput) and drives its devices frame by frame.
	static class InputWorld
	{
		internal static GFCInput Boot()
		{
			Engine.Reset();
			Engine.Boot(typeof(Rensaren.Core.PlayerLoop).Assembly, typeof(Rensaren.GameFrame.GameFrame).Assembly);
			return GFCInput.Instance;
		}

		internal static void Frame(params (string path, float value)[] controls)
		{
			foreach (var (path, value) in controls) InputSystem.SetControl(path, value);
			Engine.Frame();
		}

		/// <summary>
		/// The frame count is seconds divided by the current deltaTime, rounded up; 0.25 s at 0.1 s
		/// per frame gives 3 frames.
		/// </summary>
		internal static void Wait(float seconds) => Engine.Frames(Mathf.CeilToInt(seconds / Time.deltaTime));
	}

	public class InputTests
	{
		[Fact]
		public void PadButtonReadsTriggerThenHoldThenRelease()
		{
			var input = InputWorld.Boot();
			InputWorld.Frame(("<Gamepad>/buttonSouth", 1));
			// The south face button reads as Button01; on its first frame it is both just pressed
			// and held.
			Assert.True(input.ButtonDown(Button.Button01) && input.Button(Button.Button01));
			InputWorld.Frame();
			// Down lasts one frame, while the hold stays as long as the control is 1.
			Assert.False(input.ButtonDown(Button.Button01));
			Assert.True(input.Button(Button.Button01));
			InputWorld.Frame(("<Gamepad>/buttonSouth", 0));
			// Release shows only on the frame the control drops to 0.
			Assert.True(input.ButtonRelease(Button.Button01));
			Assert.False(input.Button(Button.Button01));
			InputWorld.Frame();
			Assert.False(input.ButtonRelease(Button.Button01));
		}

		[Fact]
		public void AliasesReadTheirSlot()
		{
			var input = InputWorld.Boot();
			InputWorld.Frame(("<Gamepad>/buttonEast", 1), ("<Gamepad>/start", 1), ("<Keyboard>/q", 1));
			// The east face button is the slot that A and Circle name. B and Cross name another
			// slot, so they stay off.
			Assert.True(input.ButtonDown(Button.A) && input.ButtonDown(Button.Circle));
			Assert.False(input.Button(Button.B) || input.Button(Button.Cross));
			// Start reads as START, Plus and Options, and keyboard q reads as ZL and L1.
			Assert.True(input.Button(Button.START) && input.Button(Button.Plus) && input.Button(Button.Options));
			Assert.True(input.Button(Button.ZL) && input.Button(Button.L1));
		}

		[Fact]
		public void InjectedPressLastsOneUpdateWithoutHold()
		{
			var input = InputWorld.Boot();
			InputWorld.Frame();
			// Injected after the frame has run, so the checks happen before the next frame clears
			// it.
			input.ButtonSetDown(Button.X);
			Assert.True(input.ButtonDown(Button.Button02));
			// An injected press is only an edge, so the held state stays false.
			Assert.False(input.Button(Button.Button02));
			InputWorld.Frame();
			Assert.False(input.ButtonDown(Button.Button02));
		}

		[Fact]
		public void SticksAndDigitalPadReadAsAxes()
		{
			var input = InputWorld.Boot();
			InputWorld.Frame(("<Gamepad>/leftStick/x", 0.5f), ("<Gamepad>/leftStick/y", -0.25f), ("<Gamepad>/rightStick/y", 1),
				("<Gamepad>/dpad/down", 1), ("<Gamepad>/dpad/left", 1));
			Assert.Equal(new Vector2(0.5f, -0.25f), input.Axis(Axis.L));
			Assert.Equal(new Vector2(0, 1), input.Axis(Axis.RightAxis));
			// Holding dpad down and left together gives (-1, -1) on the pad axis.
			Assert.Equal(new Vector2(-1, -1), input.Axis(Axis.Pad));
			Assert.True(input.ButtonDown(Button.PadDown) && input.Button(Button.PadLeft));
			InputWorld.Frame(("<Gamepad>/leftStick/x", 0), ("<Gamepad>/dpad/down", 0));
			// Only the released parts drop to zero; the stick's y and the pad's left stay.
			Assert.Equal(new Vector2(0, -0.25f), input.Axis(Axis.LeftAxis));
			Assert.Equal(new Vector2(-1, 0), input.Axis(Axis.DigitalPad));
			Assert.True(input.ButtonRelease(Button.PadDown));
		}

		[Fact]
		public void DisablingTheFrameDropsHeldButtonsAndAxes()
		{
			var input = InputWorld.Boot();
			InputWorld.Frame(("<Gamepad>/buttonWest", 1), ("<Gamepad>/leftStick/x", 1));
			Rensaren.GameFrame.GameFrame.instance.enabled = false;
			// With the GameFrame disabled, a held west button (read as Y) and a pushed stick both
			// read as idle at once, without another frame.
			Assert.False(input.Button(Button.Y));
			Assert.Equal(Vector2.zero, input.Axis(Axis.L));
		}
	}
}
