/*
 * Checks that AdjustScreenSize keeps its RectTransform sizeDelta equal to the screen size, both on
 * creation and one frame after a resolution change. The finally block restores the old resolution
 * even when an assert throws.
 */
using Rensaren.GameFrame.UI;
using StandIn;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.GameFrame
{
	public class AdjustScreenSizeTests
	{
		[Fact]
		public void FollowsTheScreenSize()
		{
			Engine.Reset();
			var rt = (RectTransform)new GameObject("Canvas", typeof(RectTransform), typeof(AdjustScreenSize)).transform;
			Assert.Equal(new Vector2(Screen.width, Screen.height), rt.sizeDelta);
			var (w, h) = (Screen.width, Screen.height);
			try
			{
				Screen.SetResolution(800, 600, false);
				Engine.Frame();
				Assert.Equal(new Vector2(800, 600), rt.sizeDelta);
			}
			finally { Screen.SetResolution(w, h, false); }
		}
	}
}
