using System.IO;
using App;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;
using GF = Rensaren.GameFrame.GameFrame;
using Language = AppConsts.Options.Language;

namespace Rensaren.Tests.App
{
	// App's services (issue 8, jobs 2 to 12), each through App's own code after AppWorld's boot.
	static class AppServices
	{
		internal static string SaveFolder => Path.Combine(Application.persistentDataPath, Rensaren.Core.SaveDataBase.DirectoryName);

		// A first run: no save data on disk, the game booted until every cartridge is ready.
		internal static void BootFresh()
		{
			if (Directory.Exists(SaveFolder))
				Directory.Delete(SaveFolder, true);
			Restart();
		}

		// Another run on the same disk.
		internal static void Restart()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
		}
	}

	public class AppDataTableTests
	{
		[Fact]
		public void TablesAnswerRowsByIdAndTextFollowsTheActiveLanguage()
		{
			AppServices.BootFresh();
			var table = global::App.Core.DataTable.Instance.GetTable<DataTableText>();
			Assert.Equal("Yes", table.Data(DataTableText.ID.General_Yes).contentENG);

			// A first run is in Japanese; the language set through GameManager is the one read next.
			Assert.Equal("はい", DataTableText.ID.General_Yes.GetLocalizedText());
			GameManager.Instance.ActiveLanguage = Language.English;
			Assert.Equal("Yes", DataTableText.ID.General_Yes.GetLocalizedText());
			Assert.Equal("No", ((int)DataTableText.ID.General_No).GetLocalizedText());
			GameManager.Instance.ActiveLanguage = Language.Korean;
			Assert.Equal("예", DataTableText.ID.General_Yes.GetLocalizedText());
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
