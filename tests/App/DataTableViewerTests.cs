using App.Core;
using StandIn;
using TMPro;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.App
{
	public class DataTableViewerTests
	{
		static TMP_Text Text(string name, Transform parent)
		{
			var t = new GameObject(name).AddComponent<TextMeshProUGUI>();
			t.transform.SetParent(parent, false);
			return t;
		}

		static void Press(string control)
		{
			UnityEngine.InputSystem.InputSystem.SetControl(control, 1);
			Engine.Frames(2);
			UnityEngine.InputSystem.InputSystem.SetControl(control, 0);
			Engine.Frames(2);
		}

		[Fact]
		public void TheBGMViewerStepsThroughTheTableAndPlaysTheChosenBGM()
		{
			AppWorld.Boot();
			// The viewer scene: the common viewer with its four texts and the BGM module.
			var root = new GameObject("DataTableViewer");
			root.SetActive(false);
			var viewer = root.AddComponent<DataTableViewerCommonController>();
			var module = root.AddComponent<DataTableBGMViewerModule>();
			var data = Text("Data", root.transform);
			var tableName = Text("TableName", root.transform);
			var index = Text("IDIndex", root.transform);
			var id = Text("ID", root.transform);
			TalkEventScene.Set(viewer, "m_Text", data);
			TalkEventScene.Set(viewer, "m_TableName", tableName);
			TalkEventScene.Set(viewer, "m_IDIndexText", index);
			TalkEventScene.Set(viewer, "m_IDText", id);
			TalkEventScene.Set(viewer, "m_module", module);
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
			Press("<Gamepad>/dpad/right");
			Assert.Equal($"001_[001/{count - 1:000}]", index.text);
			Assert.StartsWith(bgmTable.GetKeyStringFromIndex(1) + "\n", id.text);
			Assert.Equal(bgmTable.GetDataFromIndex(1).ToString(), data.text);
			Press("<Gamepad>/buttonEast");
			Assert.Equal((global::App.DataTableBGM.ID)bgmTable.GetKeyFromIndex(1), SoundPlayerGF.Instance.MostRecentlyStartedBGMID);

			// Left from the first row wraps round to the last.
			Press("<Gamepad>/dpad/left");
			Press("<Gamepad>/dpad/left");
			Assert.Equal($"{count - 1:000}_[{count - 1:000}/{count - 1:000}]", index.text);
		}
	}
}
