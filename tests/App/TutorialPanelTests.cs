using System.Linq;
using System.Reflection;
using App;
using App.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Category = App.DataTableTutorialCategory.ID;
using Page = App.DataTableTutorialPage.ID;

namespace Rensaren.Tests.App
{
	// Issue 10, job 6 (album and tutorial), the tutorial part: the camp's tutorial panel lists each
	// category under its header with its pages in order, leaves out the pages that stand in for
	// another on the keyboard, and a selected page shows in the tutorial pane. The panel is built on
	// its own (its master, ChapterHome, only opens and closes it).
	public class TutorialPanelTests : AppServicesTestBase
	{
		static GameObject Ui(string name, Transform parent)
		{
			var go = new GameObject(name, typeof(RectTransform));
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		static T Add<T>(string name, Transform parent) where T : Component => Ui(name, parent).AddComponent<T>();

		static T Text<T>(string name, Transform parent) where T : Component
		{
			var go = Ui(name, parent);
			var tmp = go.AddComponent<TextMeshProUGUI>();
			var c = go.AddComponent<T>();
			TalkEventScene.Set(c, "m_text", tmp);
			return c;
		}

		static UXHTutorialPanel Build(out UXTutorialGenericPane pane)
		{
			var root = Ui("TutorialPanel", null);
			root.SetActive(false);
			var panel = root.AddComponent<UXHTutorialPanel>();

			pane = Add<UXTutorialGenericPane>("TutorialGenericPane", root.transform);
			TalkEventScene.Set(pane, "m_titleText", Text<UXDataTableText>("TitleText", pane.transform));
			TalkEventScene.Set(pane, "m_detailText", Text<UXFormattedText>("DetailText", pane.transform));
			var image = Ui("BufferedImage", pane.transform);
			image.AddComponent<Image>();
			TalkEventScene.Set(pane, "m_bufferedImage", image.AddComponent<UXBufferedAddressableSpriteImage>());
			var movie = Ui("MovieImage", pane.transform);
			movie.AddComponent<RawImage>();
			TalkEventScene.Set(pane, "m_movieImage", movie.AddComponent<UXManaImage>());
			TalkEventScene.Set(panel, "m_tutorialGenericPane", pane);

			// A row: its name, and a content item per mode (category header, page).
			var row = Ui("TutorialRow", null);
			var item = row.AddComponent<UXHTutorialListItem>();
			TalkEventScene.Set(item, "m_nameText", Add<TextMeshProUGUI>("Name", row.transform));
			var header = Add<UXHTutorialListHeaderItem>("Header", row.transform);
			var page = Add<UXHTutorialListContentItem>("Page", row.transform);
			var transition = page.gameObject.AddComponent<UXHBuddyItemSlotExternalTransition>();	// the one transition App has
			TalkEventScene.Set(transition, "m_cursorParent", Ui("Cursor", page.transform));
			TalkEventScene.Set(page, "m_selectableExternalTransition", transition);
			TalkEventScene.Set(item, "m_modeContentItemArray", new UXHTutorialListContentItemBase[] { header, page });

			var area = Ui("ScrollArea", root.transform);
			((RectTransform)area.transform).sizeDelta = new Vector2(800, 600);
			var scroll = area.AddComponent<ScrollRect>();
			var viewport = Ui("Viewport", area.transform);
			((RectTransform)viewport.transform).sizeDelta = new Vector2(800, 600);
			var content = Ui("Content", viewport.transform);
			scroll.viewport = (RectTransform)viewport.transform;
			scroll.content = (RectTransform)content.transform;
			var grid = area.AddComponent<UXGridScrollArea>();
			((RectTransform)row.transform).sizeDelta = new Vector2(800, 100);
			row.transform.SetParent(content.transform, false);
			TalkEventScene.Set(grid, "m_viewTemplate", row.transform);
			TalkEventScene.Set(grid, "m_cellSize", new Vector2(800, 100));
			TalkEventScene.Set(panel, "m_listScrollArea", grid);
			root.SetActive(true);
			return panel;
		}

		static UXHTutorialPanel.ListDatum[] Rows(UXHTutorialPanel panel)
		{
			var t = typeof(UXGridScrollListPanel<UXHTutorialPanel.ListDatum>);
			int count = (int)t.GetProperty("RowDataCount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
			var get = t.GetMethod("GetRowDatum", BindingFlags.Instance | BindingFlags.NonPublic);
			return Enumerable.Range(0, count).Select(i => (UXHTutorialPanel.ListDatum)get.Invoke(panel, new object[] { i })).ToArray();
		}

		[Fact]
		public void CategoriesShowUnderHeadersWithTheirPagesInOrderAndASelectedPageShowsInThePane()
		{
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			org.LoadSlotData(0);
			Assert.True(TalkEventScene.Until(() => org.IsSlotDataLoaded, 300));
			var panel = Build(out var pane);
			panel.Create();
			Assert.True(TalkEventScene.Until(() => panel.IsCreated, 300));

			// Every category's header in category order; Basic Controls' pages by their in-category
			// index; the Steam keyboard stand-in page of Iyo's loyalty attack is left out.
			var rows = Rows(panel);
			Assert.Equal(new[] { Category.BasicControls, Category.SkillBoard, Category.Buddies, Category.Skills, Category.BuddyItems, Category.Weapons, Category.Advice },
				rows.Where(r => r.IsHeader).Select(r => r.CategoryID).ToArray());
			Assert.Equal(new[] {
				(Category.BasicControls, Page.NONE), (Category.BasicControls, Page.DoubleJump), (Category.BasicControls, Page.Movement),
				(Category.SkillBoard, Page.NONE), (Category.Buddies, Page.NONE), (Category.Buddies, Page.IyoLoyaltyAttack) },
				rows.Take(6).Select(r => (r.CategoryID, r.PageID)).ToArray());
			Assert.DoesNotContain(rows, r => r.PageID == Page.IyoLoyaltyAttack_Steam);
			Assert.False(rows[0].IsSelectable);

			// The rows on screen carry the header's and the page's names.
			var names = panel.GetComponentsInChildren<UXHTutorialListItem>().Select(i => i.transform.Find("Name").GetComponent<TextMeshProUGUI>().text).ToArray();
			Assert.Contains("BasicControls", names);
			Assert.Contains("Double Jump", names);

			// Selecting a page shows its title in the pane.
			rows[2].OnSelected();
			Engine.Frames(5);
			Assert.Equal("Movement", pane.transform.Find("TitleText").GetComponent<TextMeshProUGUI>().text);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
