/*
 * Checks the pointer side of GFCInput: mouse buttons, touch points, and gestures such as taps,
 * double taps, flicks and two-finger rotation. Each test boots a fresh GameFrame through
 * InputWorld and sets raw control values by path, one frame at a time. A value stays set until a
 * later frame changes it, and coordinates that are never set read as 0. Timing checks use
 * InputWorld.Wait, which turns seconds into whole frames.
 */
using UnityEngine;
using Xunit;
using Mouse = Rensaren.GameFrame.Cartridge.GFCInput.MouseButtonType;

namespace Rensaren.Tests.GameFrame
{
	public class InputPointTests
	{
		/// <summary>
		/// Prefixes for the two touch controls; tests append press, position/x or position/y.
		/// </summary>
		const string Touch0 = "<Touchscreen>/touch0/", Touch1 = "<Touchscreen>/touch1/";

		[Fact]
		public void MouseClickReadsDownThenReleaseAndTap()
		{
			var input = InputWorld.Boot();
			InputWorld.Frame(("<Mouse>/rightButton", 1));
			// On the press frame, both the edge (Down) and the held state read true.
			Assert.True(input.MouseButtonDown(Mouse.Right) && input.MouseButton(Mouse.Right));
			InputWorld.Frame(("<Mouse>/rightButton", 0));
			// Release and tap arrive on the same frame when the button is let go right after the
			// press.
			Assert.True(input.MouseButtonRelease(Mouse.Right) && input.MouseButtonTap(Mouse.Right));
			Assert.False(input.MouseButton(Mouse.Right));
		}

		[Fact]
		public void LongMousePressReleasesWithoutTap()
		{
			var input = InputWorld.Boot();
			InputWorld.Frame(("<Mouse>/leftButton", 1));
			// Holding for half a second is too long to count as a tap.
			InputWorld.Wait(0.5f);
			InputWorld.Frame(("<Mouse>/leftButton", 0));
			Assert.True(input.MouseButtonRelease(Mouse.Left));
			Assert.False(input.MouseButtonTap(Mouse.Left));
		}

		[Fact]
		public void MouseCursorHidesAfterFiveStillSecondsAndShowsOnMove()
		{
			var input = InputWorld.Boot();
			bool? shown = null;
			input.RegisterMouseCursorVisibilityCallback(visible => shown = visible);
			InputWorld.Frame(("<Mouse>/position/x", 1));
			// 4.9 s of still cursor, about 294 frames at 1/60 s, must not hide it yet. The further
			// 0.2 s crosses five seconds.
			InputWorld.Wait(4.9f);
			Assert.Null(shown);
			InputWorld.Wait(0.2f);
			Assert.False(shown);
			// Any movement reports the cursor visible again.
			InputWorld.Frame(("<Mouse>/position/x", 2));
			Assert.True(shown);
		}

		[Fact]
		public void PointFollowsLeftMouseWithoutTouchscreen()
		{
			var input = InputWorld.Boot();
			// With no touch input, the left mouse button drives the point; y is never set, so it
			// reads 0.
			InputWorld.Frame(("<Mouse>/position/x", 30), ("<Mouse>/leftButton", 1));
			Assert.True(input.PointIsDown());
			Assert.True(input.PointPosition(out var position));
			Assert.Equal(new Vector2(30, 0), position);
			InputWorld.Frame(("<Mouse>/leftButton", 0));
			Assert.True(input.PointIsRelease() && input.PointIsTap());
			// Once released, there is no point position to report.
			Assert.False(input.PointPosition(out _));
		}

		[Fact]
		public void TouchPointReadsDownPositionDeltaAndRelease()
		{
			var input = InputWorld.Boot();
			// Position and press arrive in the same frame, so the point is down at that position
			// right away.
			InputWorld.Frame((Touch0 + "position/x", 100), (Touch0 + "position/y", 200), (Touch0 + "press", 1));
			Assert.True(input.PointIsDown() && input.PointIsPress());
			Assert.True(input.PointPosition(out var position));
			Assert.Equal(new Vector2(100, 200), position);
			Assert.Equal(1, input.PointCount());
			InputWorld.Frame((Touch0 + "position/x", 110));
			Assert.True(input.PointDelta(out var delta));
			// Delta is the move since the last frame: 110 - 100 = 10 on x.
			Assert.Equal(new Vector2(10, 0), delta);
			InputWorld.Frame((Touch0 + "press", 0));
			Assert.True(input.PointIsRelease());
			Assert.False(input.PointIsTap()); // moved past the tap radius
			Assert.False(input.PointPosition(out _));
		}

		/// <summary>
		/// One frame pressed and one released, with no movement in between.
		/// </summary>
		static void Tap() { InputWorld.Frame((Touch0 + "press", 1)); InputWorld.Frame((Touch0 + "press", 0)); }

		[Fact]
		public void TwoTapsWithinASecondAreADoubleTap()
		{
			var input = InputWorld.Boot();
			Tap();
			Assert.True(input.PointIsTap());
			Assert.False(input.PointGestureIsWTap());
			InputWorld.Wait(0.3f);
			Tap();
			// The second tap, 0.3 s later, completes a double tap; the first tap alone did not.
			Assert.True(input.PointGestureIsWTap());
		}

		[Fact]
		public void TapsMoreThanASecondApartAreNoDoubleTap()
		{
			var input = InputWorld.Boot();
			Tap();
			InputWorld.Wait(1.1f);
			Tap();
			// 1.1 s between taps is past the one-second window.
			Assert.False(input.PointGestureIsWTap());
		}

		[Fact]
		public void QuickSwipeIsAFlickWithItsAngle()
		{
			var input = InputWorld.Boot();
			InputWorld.Frame((Touch0 + "press", 1));
			InputWorld.Frame((Touch0 + "position/y", 50));
			InputWorld.Frame((Touch0 + "press", 0));
			Assert.True(input.PointGestureFlick(out float angle));
			// Moving straight up by 50 in one frame gives 90 degrees, measured from +x; the vector
			// form reads y = 1.
			Assert.Equal(90f, angle, 3);
			Assert.True(input.PointGestureFlick(out Vector2 direction));
			Assert.Equal(1f, direction.y, 3);
		}

		[Fact]
		public void ShortSwipeIsNoFlick()
		{
			var input = InputWorld.Boot();
			InputWorld.Frame((Touch0 + "press", 1));
			InputWorld.Frame((Touch0 + "position/x", 9));
			InputWorld.Frame((Touch0 + "press", 0));
			// A move of 9 pixels along x is too short to be a flick.
			Assert.False(input.PointGestureFlick(out float _));
		}

		[Fact]
		public void TwoFingersTurningGiveTheRotationUntilOneLifts()
		{
			var input = InputWorld.Boot();
			// Touch0 stays at the origin and touch1 starts at (100, 0), so the starting angle is
			// 0.
			InputWorld.Frame((Touch1 + "position/x", 100), (Touch0 + "press", 1), (Touch1 + "press", 1));
			Assert.True(input.PointGestureRotation(out float angle));
			Assert.Equal(0f, angle);
			InputWorld.Frame((Touch1 + "position/x", 0), (Touch1 + "position/y", 100));
			Assert.True(input.PointGestureRotation(out angle));
			// Moving touch1 to (0, 100) turns the line between the fingers a quarter turn, so the
			// angle is 90 degrees.
			Assert.Equal(90f, angle, 3);
			InputWorld.Frame((Touch1 + "press", 0));
			// One more empty frame passes after touch1 lifts before the rotation is expected to
			// end and read 0.
			InputWorld.Frame();
			Assert.False(input.PointGestureRotation(out angle));
			Assert.Equal(0f, angle);
		}
	}
}
