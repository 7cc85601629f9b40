using App.Core;
using StandIn;
using TMPro;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.App
{
	public class DataTableViewerTests
	{
		[Fact]
		public void TheBGMViewerStepsThroughTheTableAndPlaysTheChosenBGM()
		{
			AppWorld.Boot();
			// The viewer scene: the common viewer with its four texts and the BGM module.
			var root = DataTableViewerModuleTests.Viewer<DataTableBGMViewerModule>(out var module);
			var data = root.transform.Find("Data").GetComponent<TMP_Text>();
			var tableName = root.transform.Find("TableName").GetComponent<TMP_Text>();
			var index = root.transform.Find("IDIndex").GetComponent<TMP_Text>();
			var id = root.transform.Find("ID").GetComponent<TMP_Text>();
			root.SetActive(true);
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			var bgmTable = global::App.Core.DataTable.Instance.GetTable<global::App.DataTableBGM>();
			int count = bgmTable.GetDataCount();
			Assert.True(TalkEventScene.Until(() => !string.IsNullOrEmpty(tableName.text), 300));

			// The table's name, its first row and where it stands among the rows.
			Assert.Equal("App.DataTableBGM", tableName.text);
			Assert.Equal($"000_[000/{count - 1:000}]", index.text);
			Assert.Equal("NONE\n" + (int)global::App.DataTableBGM.ID.NONE, id.text);

			// Right steps to the next row; A plays it.
			TalkEventScene.Press("<Gamepad>/dpad/right", 2);
			Assert.Equal($"001_[001/{count - 1:000}]", index.text);
			Assert.StartsWith(bgmTable.GetKeyStringFromIndex(1) + "\n", id.text);
			Assert.Equal(bgmTable.GetDataFromIndex(1).ToString(), data.text);
			TalkEventScene.Press("<Gamepad>/buttonEast", 2);
			Assert.Equal((global::App.DataTableBGM.ID)bgmTable.GetKeyFromIndex(1), SoundPlayerGF.Instance.MostRecentlyStartedBGMID);

			// Left from the first row wraps round to the last.
			TalkEventScene.Press("<Gamepad>/dpad/left", 2);
			TalkEventScene.Press("<Gamepad>/dpad/left", 2);
			Assert.Equal($"{count - 1:000}_[{count - 1:000}/{count - 1:000}]", index.text);
		}
	}
}
