using System.Linq;
using System.Reflection;
using App;
using App.Core;
using StandIn;
using TMPro;
using UnityEngine;
using Xunit;
using Category = App.DataTableTutorialCategory.ID;
using Page = App.DataTableTutorialPage.ID;

namespace Rensaren.Tests.App
{
	// The camp's tutorial panel, opened by
	// pad from the camp top, lists each category under its header with its pages in order, leaves out the pages
	// that stand in for another on the keyboard; the opened list's page shows in the tutorial pane and the pad
	// walks the pages in order, passing the headers, and stays in the list.
	public class TutorialPanelTests : AppServicesTestBase
	{
		static UXHTutorialPanel.ListDatum[] Rows(UXHTutorialPanel panel)
		{
			var t = typeof(UXGridScrollListPanel<UXHTutorialPanel.ListDatum>);
			int count = (int)t.GetProperty("RowDataCount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
			var get = t.GetMethod("GetRowDatum", BindingFlags.Instance | BindingFlags.NonPublic);
			return Enumerable.Range(0, count).Select(i => (UXHTutorialPanel.ListDatum)get.Invoke(panel, new object[] { i })).ToArray();
		}

		[Fact]
		public void CategoriesShowUnderHeadersWithTheirPagesInOrderAndThePadWalksThePagesShowingEachInThePane()
		{
			var home = EquipmentTests.Camp();
			EquipmentTests.OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.Tutorial, ChapterHome.SubPanel.Tutorial);
			var panel = home.GetComponentInChildren<UXHTutorialPanel>();
			Engine.Frames(60);

			// Every category's header in category order; Basic Controls' pages by their in-category
			// index; the Steam keyboard stand-in page of Iyo's loyalty attack is left out.
			var rows = Rows(panel);
			Assert.Equal(new[] { Category.BasicControls, Category.SkillBoard, Category.Buddies, Category.Skills, Category.BuddyItems, Category.Weapons, Category.Advice },
				rows.Where(r => r.IsHeader).Select(r => r.CategoryID).ToArray());
			Assert.Equal(new[] {
				(Category.BasicControls, Page.NONE), (Category.BasicControls, Page.DoubleJump), (Category.BasicControls, Page.Movement),
				(Category.BasicControls, Page.Evasion), (Category.BasicControls, Page.LockOn), (Category.BasicControls, Page.Shortcut),
				(Category.BasicControls, Page.Attacking), (Category.BasicControls, Page.GuideLockOn),
				(Category.SkillBoard, Page.NONE), (Category.SkillBoard, Page.SkillboardUsage), (Category.Buddies, Page.NONE), (Category.Buddies, Page.IyoLoyaltyAttack) },
				rows.Take(12).Select(r => (r.CategoryID, r.PageID)).ToArray());
			Assert.DoesNotContain(rows, r => r.PageID == Page.IyoLoyaltyAttack_Steam);
			Assert.False(rows[0].IsSelectable);

			// The rows on screen carry the header's and the page's names.
			var names = panel.GetComponentsInChildren<UXHTutorialListItem>().Select(i => i.transform.Find("Name").GetComponent<TextMeshProUGUI>().text).ToArray();
			Assert.Contains("BasicControls", names);
			Assert.Contains("Double Jump", names);

			// The opened page shows in the pane; down walks the pages (rows 1 to 7, then 9 past the header); up walks back.
			var title = panel.transform.Find("TutorialGenericPane/TitleText").GetComponent<TextMeshProUGUI>();
			var walk = new[] { title.text }.Concat(new[] { "down", "down", "down", "down", "down", "down", "down", "up", "up" }.Select(dir =>
			{
				TalkEventScene.Press("<Gamepad>/dpad/" + dir);
				Engine.Frames(5);
				return title.text + " " + UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponent<UXListItem>()?.Index;
			})).ToArray();
			Assert.Equal(new[] { "Double Jump", "Movement 2", "Evasion 3", "Lock On 4", "Shortcut 5", "Attacking 6", "Lock On 7", "スキルボード 9", "Lock On 7", "Attacking 6" }, walk);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
