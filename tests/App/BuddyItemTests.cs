using App;
using App.Core;
using StandIn;
using UnityEngine.InputSystem;
using Xunit;
using Item = App.DataTableBuddyItem.ID;

namespace Rensaren.Tests.App
{
	// Issue 10, job 5 (buddy items), issue 17: the buddy item panel, opened by pad from a mission's
	// preview (square), puts an item into a slot of the loadout in the slot data; an empty slot is refused.
	// Issue 31 job 3: in a mission, L3 with A uses the active item.
	public class BuddyItemTests : AppServicesTestBase
	{
		[Fact]
		public void AnItemGoesIntoASlot()
		{
			var home = EquipmentTests.Camp();
			var basic = SaveDataOrganizer.Instance.saveData.playerBasic;
			SaveDataOrganizer.Instance.saveData.treasureBoxData.GetTreasureBox(DataTableTreasureBox.ID.Battle12OpenRight);	// holds a bomb
			Item[] Slots() => new[] { basic.getEquippedBuddyItem(0), basic.getEquippedBuddyItem(1), basic.getEquippedBuddyItem(2) };
			Assert.Equal(new[] { Item.TimeBomb, Item.NONE, Item.NONE }, Slots());
			EquipmentTests.OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.Mission, ChapterHome.SubPanel.MissionSelect);
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(ChapterHome.SubPanel.MissionPreview), 300), "no preview");
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/buttonWest");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(ChapterHome.SubPanel.BuddyItemSelect), 300), "no buddy items");
			Engine.Frames(60);

			// The first slot is chosen; the list (the equipped items first) opens on its time bomb and
			// the bomb below takes its place.
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Engine.Frames(10);
			TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			TalkEventScene.Until(() => basic.getEquippedBuddyItem(0) != Item.TimeBomb, 60);	// once the row's press has played
			Assert.Equal(new[] { Item.Bomb, Item.NONE, Item.NONE }, Slots());

			// South on the empty second slot is refused with its alert; OK puts the focus back on that slot.
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/dpad/right");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			EquipmentTests.Ok();
			Engine.Frames(10);
			Assert.Equal("Slot1", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject?.name);
			Assert.Equal(new[] { Item.Bomb, Item.NONE, Item.NONE }, Slots());
			Assert.Equal(0, Engine.ErrorCount);
		}

		// In MISSION_0003 on a fresh save (its first slot holds the time bomb), L3 held and released with A: her act
		// runs (she takes the item and puts it down once her walk times out, navigation finding no path here), the
		// slot's held count drops by one, and nothing is logged as an error.
		[Fact]
		public void InAMissionL3WithBuddyAUsesTheTimeBomb()
		{
			MissionScene.StartMission();
			var gm = GameManager.Instance;
			var a = WorldObjects.Instance.buddyA;
			Assert.Equal((Item.TimeBomb, 0), (gm.ActiveBuddyItem, gm.ActiveBuddyItemIndex));
			var held = gm.GetBuddyItemHeldCount(0);
			Assert.True(held > 0);
			InputSystem.SetControl("<Gamepad>/leftStickPress", 1f);
			Engine.Frames(5);
			InputSystem.SetControl("<Gamepad>/leftStickPress", 0f);
			Assert.True(TalkEventScene.Until(() => a.actPlayback.activeActID == DataTableAct.ID.BUDDY_ACTION_01, 600), "in " + a.actPlayback.activeActID);
			Assert.Equal(held - 1, gm.GetBuddyItemHeldCount(0));
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
