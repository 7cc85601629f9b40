using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Rensaren.Tests.App
{
	// Debug panels: the debug scenes' SimpleMenu, made from its prefab Resources/SimpleMenu.
	public class SimpleMenuTests
	{
		static void Submit(Component c) => c.GetComponent<Button>().OnSubmit(new BaseEventData(EventSystem.current));

		[Fact]
		public void SimpleMenuListsSelectsCancelsAndClearsItsItems()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			var menu = SimpleMenu.Instantiate();
			var list = menu.GetComponentInChildren<VerticalLayoutGroup>().transform;
			menu.SetTitle("Stages");
			foreach (var name in new[] { "Stage A", "Stage B", "Stage C" })
				menu.Add(name);
			menu.Open();
			Engine.Frames(2);
			Assert.Equal(3, list.childCount);
			Assert.Equal("Stage B", list.GetChild(1).GetComponentInChildren<TMPro.TextMeshProUGUI>().text);

			// The second item decides with its own index and closes the menu.
			Submit(list.GetChild(1));
			Assert.True(menu.isEnd());
			Assert.True(menu.isDecide());
			Assert.False(menu.isCancel());
			Assert.Equal(1, menu.GetIndex());

			// Opened again, the cancel button ends it as cancelled.
			menu.Open();
			Assert.False(menu.isEnd());
			Assert.False(menu.isDecide());
			Submit(menu.transform.Find("CancelButton"));
			Assert.True(menu.isEnd());
			Assert.True(menu.isCancel());

			// Clear takes every item away; items added after it are numbered from 0 again.
			menu.Clear();
			Engine.Frames(2);
			Assert.Equal(0, list.childCount);
			menu.Add("Stage D");
			menu.Open();
			Submit(list.GetChild(0));
			Assert.Equal(0, menu.GetIndex());
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
