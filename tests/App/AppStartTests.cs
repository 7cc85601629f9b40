using App.Core;
using Rensaren.GameFrame;
using StandIn;
using UnityEngine;
using Xunit;
using GF = Rensaren.GameFrame.GameFrame;

namespace Rensaren.Tests.App
{
	// Boots the parts the way the example does: the game's own GameFrame setting (App's cartridges and
	// chapters) in place of 003's default, then the engine's start.
	static class AppWorld
	{
		internal static GF Boot()
		{
			Engine.Reset();
			// App's statics outlive a world, as they would across plays without a domain reload: a panel
			// left mid-show by an earlier test holds SE requests off, so each boot starts them on again.
			SoundPlayerGF.EnableSERequests = true;
			var setting = Resources.Load<RensarenGameFrameSetting>("RensarenGameFrameSetting");
			var game = Resources.Load<RensarenGameFrameSetting>("App/RensarenGameFrameSetting");
			setting.chapterScenes = game.chapterScenes;
			setting.firstCartridges = game.firstCartridges;
			setting.cartridges = game.cartridges;
			Engine.Boot(typeof(Rensaren.Core.PlayerLoop).Assembly, typeof(GF).Assembly,
				typeof(Rensaren.Tool.DataTable.DataTableScriptableObject).Assembly, typeof(global::App.Core.DataTable).Assembly);
			return GF.instance;
		}

		// Runs frames until every cartridge is ready; the number of frames run, or -1 if it never was.
		internal static int FramesUntilReady(int limit)
		{
			for (int i = 1; i <= limit; i++) {
				Engine.Frame();
				if (GF.IsAllReady())
					return i;
			}
			return -1;
		}
	}

	public class AppStartTests
	{
		[Fact]
		public void GameFrameGetsReadyOnlyOnceAppsCartridgesHaveLoaded()
		{
			AppWorld.Boot();
			Assert.Null(GF.GetCartridge<global::App.Core.DataTable>());
			Assert.True(AppWorld.FramesUntilReady(600) > 1);
			Assert.NotNull(global::App.Core.DataTable.Instance.GetTable<global::App.DataTableSESheet>());
			Assert.NotNull(SaveDataOrganizer.Instance.CommonSaveData);
			Assert.True(PersistentUIControllerGF.Instance.PersistentUIController.IsFullyLoaded);
			Assert.NotNull(SoundPlayerGF.Instance);
			Engine.Frames(120);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
