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

	// Leaves no save data behind for the tests that run next.
	public abstract class AppServicesTestBase : System.IDisposable
	{
		public void Dispose()
		{
			if (Directory.Exists(AppServices.SaveFolder))
				Directory.Delete(AppServices.SaveFolder, true);
		}
	}

	public class AppDataTableTests : AppServicesTestBase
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
	public class AppSaveDataTests : AppServicesTestBase
	{
		[Fact]
		public void ASlotStartsFromDefaultsAndLoadsBackInANewRunWithTheCommonData()
		{
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			Assert.Null(org.CheckSaveDataInSlot(1));
			org.LoadSlotData(1);
			Assert.True(org.IsSlotDataLoaded);
			Assert.Equal(SaveDataInfo.kDevelopVersion, org.saveData.info.developVersion);
			Assert.Equal(OptionsData.VolumeDefaultAbsolute, org.saveData.optionsData.SEVolumeAbsolute);
			Assert.Equal(0, org.saveData.playerBasic.money);
			org.saveData.optionsData.SEVolumeAbsolute = 40;
			org.saveData.optionsData.BGMVolumeAbsolute = 150;	// kept within 0..100
			org.saveData.playerBasic.money = 1234;
			org.RequestFlushLoadedSlotData();
			org.UnloadSlotData();
			Assert.False(org.IsSlotDataLoaded);
			GameManager.Instance.ActiveLanguage = Language.English;
			org.HasPlayedBefore = true;
			org.RequestFlushCommonData();

			AppServices.Restart();
			org = SaveDataOrganizer.Instance;
			Assert.Equal(Language.English, org.ActiveLanguage);
			Assert.True(org.HasPlayedBefore);
			Assert.Equal(1234, org.CheckSaveDataInSlot(1).playerBasic.money);
			Assert.Null(org.CheckSaveDataInSlot(2));
			org.LoadSlotData(1);
			Assert.Equal(40, org.saveData.optionsData.SEVolumeAbsolute);
			Assert.Equal(100, org.saveData.optionsData.BGMVolumeAbsolute);
			Assert.Equal(1234, org.saveData.playerBasic.money);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void ASlotOfAnotherDevelopVersionIsResetAndSaved()
		{
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			org.LoadSlotData(2);
			org.saveData.playerBasic.money = 500;
			org.saveData.info.developVersion = SaveDataInfo.kDevelopVersion - 1;
			org.UnloadSlotData();

			AppServices.Restart();
			org = SaveDataOrganizer.Instance;
			Assert.Equal(500, org.CheckSaveDataInSlot(2).playerBasic.money);
			org.LoadSlotData(2);
			Assert.Equal(0, org.saveData.playerBasic.money);
			var onDisk = org.CheckSaveDataInSlot(2);
			Assert.Equal(SaveDataInfo.kDevelopVersion, onDisk.info.developVersion);
			Assert.Equal(0, onDisk.playerBasic.money);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
