using App;
using App.Core;
using StandIn;
using Xunit;
using Item = App.DataTableBuddyItem.ID;

namespace Rensaren.Tests.App
{
	// Issue 10, job 5 (buddy items): the camp's buddy item panel puts an item into a slot, and the
	// loadout is saved with the slot data.
	public class BuddyItemTests : AppServicesTestBase
	{
		[Fact]
		public void AnItemGoesIntoASlotAndIsSaved()
		{
			var home = EquipmentTests.Camp();
			var gm = GameManager.Instance;
			var panel = EquipmentTests.Panel<UXHBuddyItemSelectPanel>(home, ChapterHome.SubPanel.BuddyItemSelect);
			Assert.Equal(new[] { Item.Bomb, Item.TimeBomb, Item.NONE }, new[] { gm.GetEquippedBuddyItem(0), gm.GetEquippedBuddyItem(1), gm.GetEquippedBuddyItem(2) });

			// The list holds the owned items, equipped ones in slot order; the time bomb chosen for
			// the first slot swaps places with the bomb there.
			Assert.Equal(Item.TimeBomb, ((UXHBuddyItemSelectPanel.ListDatum)EquipmentTests.Call(panel, "GetRowDatum", 1)).BuddyItemID);
			EquipmentTests.Call(panel, "OnItemConfirmed", 1);
			Assert.Equal(new[] { Item.TimeBomb, Item.Bomb }, new[] { gm.GetEquippedBuddyItem(0), gm.GetEquippedBuddyItem(1) });

			SaveDataOrganizer.Instance.RequestFlushLoadedSlotData();
			Engine.Frames(30);
			AppServices.Restart();
			SaveDataOrganizer.Instance.LoadSlotData(0);
			Assert.True(TalkEventScene.Until(() => SaveDataOrganizer.Instance.IsSlotDataLoaded, 300));
			Assert.Equal(Item.TimeBomb, GameManager.Instance.GetEquippedBuddyItem(0));
			Assert.Equal(Item.Bomb, GameManager.Instance.GetEquippedBuddyItem(1));
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
