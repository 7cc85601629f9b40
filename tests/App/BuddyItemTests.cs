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
			SaveDataOrganizer.Instance.saveData.treasureBoxData.GetTreasureBox(DataTableTreasureBox.ID.Battle12OpenRight);	// holds a bomb
			var panel = EquipmentTests.Panel<UXHBuddyItemSelectPanel>(home, ChapterHome.SubPanel.BuddyItemSelect);
			Item[] Slots() => new[] { gm.GetEquippedBuddyItem(0), gm.GetEquippedBuddyItem(1), gm.GetEquippedBuddyItem(2) };
			Assert.Equal(new[] { Item.TimeBomb, Item.NONE, Item.NONE }, Slots());

			// The list holds the owned items, the equipped ones first in slot order. The bomb goes
			// into the second slot; chosen for the first slot, it swaps places with the time bomb.
			Assert.Equal(Item.Bomb, ((UXHBuddyItemSelectPanel.ListDatum)EquipmentTests.Call(panel, "GetRowDatum", 1)).BuddyItemID);
			TalkEventScene.Set(panel, "m_nActiveSlot", 1);
			EquipmentTests.Call(panel, "OnItemConfirmed", 1);
			Assert.Equal(new[] { Item.TimeBomb, Item.Bomb, Item.NONE }, Slots());
			TalkEventScene.Set(panel, "m_nActiveSlot", 0);
			EquipmentTests.Call(panel, "OnItemConfirmed", 1);
			Assert.Equal(new[] { Item.Bomb, Item.TimeBomb, Item.NONE }, Slots());

			SaveDataOrganizer.Instance.RequestFlushLoadedSlotData();
			Engine.Frames(30);
			AppServices.Restart();
			SaveDataOrganizer.Instance.LoadSlotData(0);
			Assert.True(TalkEventScene.Until(() => SaveDataOrganizer.Instance.IsSlotDataLoaded, 300));
			gm = GameManager.Instance;
			Assert.Equal(new[] { Item.Bomb, Item.TimeBomb, Item.NONE }, Slots());
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
