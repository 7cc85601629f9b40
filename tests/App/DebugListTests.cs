/*
 * Boots the app and builds the talk event and staff roll debug menus from the project's
 * select-panel prefabs. Each test checks that the list shows the table's entries and that choosing
 * one loads the matching chapter scene with the chosen ID. The talk event test compares against
 * the enum sorted by table index and submits through the event system. The staff roll test moves
 * with the gamepad, waits for the roll's credits, and waits for the menu scene to come back.
 */
using System;
using System.Linq;
using App.Core;
using StandIn;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Rensaren.Tests.App
{
	public class DebugListTests
	{
		[Fact]
		public void TheTalkEventListShowsEveryEventAndPlaysTheChosenOne()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			Engine.Frames(10);
			SaveDataOrganizer.Instance.LoadSlotData(0);

			// The debug scene: its launcher with the select panel (the project's prefab) as its one sub-panel.
			var root = TalkEventScene.Object("TalkEventDebugMenu", null);
			root.AddComponent<Canvas>();
			root.AddComponent<UnityEngine.UI.CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
			var menu = root.AddComponent<TalkEventDebugMenuController>();
			// The panel prefab is loaded synchronously through the Addressables result and placed
			// under the menu root. It becomes the menu's only sub-panel.
			var panel = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("DEBUG_TALKEVENTSELECTPANEL").Result, root.transform).GetComponent<UXDTalkEventSelectPanel>();
			TalkEventScene.Set(menu, "m_subPanels", new UXSlavePanel[] { panel });
			TalkEventScene.Set(menu, "m_ownScene", new AssetReference("TalkEventDebugMenu"));
			root.SetActive(true);
			// The row checks below run only after the menu's async init has completed and the
			// panel is active in the hierarchy.
			Assert.True(TalkEventScene.Until(() => menu.IsAsyncInitComplete && panel.gameObject.activeInHierarchy, 600));

			// Every event but NONE, in the table's order.
			var ids = Enum.GetValues(typeof(global::App.DataTableTalkEvent.ID)).Cast<global::App.DataTableTalkEvent.ID>()
				.Where(id => id != global::App.DataTableTalkEvent.ID.NONE)
				.OrderBy(id => global::App.Core.DataTable.Instance.GetTable<global::App.DataTableTalkEvent>().Data(id).index).ToArray();
			// The panel's private row data, read through its generic base class, must hold exactly
			// one entry per event. The visible items may be fewer.
			Assert.Equal(ids.Length, ((System.Collections.ICollection)typeof(UXGridScrollListPanel<UXDTalkEventSelectPanel.ListDatum>).GetField("m_rowData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(panel)).Count);
			// Only active list items are kept, sorted by their Index, so they line up with the
			// table order.
			var items = panel.GetComponentsInChildren<UXJKSCommonListItem>().Where(i => i.gameObject.activeSelf).OrderBy(i => i.Index).ToArray();
			Assert.NotEmpty(items);
			Assert.Equal("Main00A", items[0].NameText.text);
			// The visible names must match the first events in table order, one for one.
			Assert.Equal(ids.Take(items.Length).Select(id => id.ToString()), items.Select(i => i.NameText.text));

			// Submitting the first plays it, and the menu comes back after.
			ExecuteEvents.Execute(items[0].gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
			// Playing switches the active scene to ChapterTalkEvent, and the game manager must
			// report Main00A as the event it plays.
			Assert.True(TalkEventScene.Until(() => SceneManager.GetActiveScene().name == "ChapterTalkEvent", 600));
			Assert.Equal(global::App.DataTableTalkEvent.ID.Main00A, GameManager.Instance.TalkEvent.PlayID);
		}
			[Fact]
		public void TheStaffRollListShowsEveryStaffRollAndPlaysTheChosenOne()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			Engine.Frames(10);

			var root = TalkEventScene.Object("StaffRollDebugMenu", null);
			root.AddComponent<Canvas>();
			root.AddComponent<UnityEngine.UI.CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
			var menu = root.AddComponent<StaffRollDebugMenuController>();
			var panel = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("DEBUG_STAFFROLLSELECTPANEL").Result, root.transform).GetComponent<UXDStaffRollSelectPanel>();
			TalkEventScene.Set(menu, "m_subPanels", new UXSlavePanel[] { panel });
			TalkEventScene.Set(menu, "m_ownScene", new AssetReference("StaffRollDebugMenu"));
			root.SetActive(true);
			Assert.True(TalkEventScene.Until(() => menu.IsAsyncInitComplete && panel.gameObject.activeInHierarchy, 600));

			var items = panel.GetComponentsInChildren<UXJKSCommonListItem>().Where(i => i.gameObject.activeSelf).OrderBy(i => i.Index).ToArray();
			// Exactly five staff rolls are expected, in this fixed order.
			Assert.Equal(new[] { "JPN", "ENG", "ENG_Asia", "UnitTest", "LayoutTest" }, items.Select(i => i.NameText.text));

			// The pad moves down to ENG and submits it: its roll runs, then the list's scene comes back.
			TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => SceneManager.GetActiveScene().name == "ChapterStaffRoll", 600));
			Assert.Equal(global::App.DataTableStaffRoll.ID.ENG, GameManager.Instance.StaffRoll.PlayID);
			// The viewport from StaffRollTests.Build is polled until a Director credit shows. The
			// test then waits up to 900 frames for the debug menu scene to return.
			var (_, viewport) = StaffRollTests.Build();
			Assert.True(TalkEventScene.Until(() => null != StaffRollTests.Credit(viewport, "Director"), 600));
			Assert.True(TalkEventScene.Until(() => SceneManager.GetActiveScene().name == "StaffRollDebugMenu", 900));
			// The whole run, from boot through the roll and back, must have logged no errors.
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
