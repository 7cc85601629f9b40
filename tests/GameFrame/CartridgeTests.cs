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
	public class CartridgeTests
	{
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
			Assert.True(filler.gameObject.activeSelf);

			gf.fader.FadeInWhite(0.1f, () => done++);
			Engine.Frames(3);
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
