using App;
using App.Core;
using StandIn;
using UnityEngine.InputSystem;
using UnityEngine;
using App.ActorCartridge;
using Xunit;
using Item = App.DataTableBuddyItem.ID;

namespace Rensaren.Tests.App
{
	// Buddy items: the buddy item panel, opened by pad from a mission's
	// preview (square), puts an item into a slot of the loadout in the slot data; an empty slot is refused.
	// In a mission, L3 with A puts down the active item, the time bomb, which blasts.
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

		// In MISSION_0003 on a fresh save (its first slot holds the time bomb), with an infantry placed
		// beside the spot where A goes, L3 held and released with A: she takes the item and puts it down once her walk
		// times out (navigation finds no path here); the time bomb appears where she puts it, carried, and once she puts
		// it down it stays there in the world: the player dodges away (the dodge's travel is the act's) until A, left
		// more than 20 m behind, warps in behind the player, and the bomb stays put. About 5 s after it appeared it
		// blasts; its blast, raised on the infantry within its reach, takes HP. The slot's held count
		// drops by one and nothing is logged as an error.
		[Fact]
		public void InAMissionL3WithBuddyAPutsDownTheTimeBombWhichBlastsTheInfantryBesideIt()
		{
			MissionScene.StartMission(() => {
				MissionScene.Place("Enemy", DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, new Vector3(3.5f, 0f, 1.5f)).gameObject.SetActive(true);
			});
			var gm = GameManager.Instance;
			var a = WorldObjects.Instance.buddyA;
			var enemy = Assert.Single(WorldObjects.Instance.enemyList);
			Assert.Equal((Item.TimeBomb, 0), (gm.ActiveBuddyItem, gm.ActiveBuddyItemIndex));
			var held = gm.GetBuddyItemHeldCount(0);
			Assert.True(held > 0);
			InputSystem.SetControl("<Gamepad>/leftStickPress", 1f);
			Engine.Frames(5);
			InputSystem.SetControl("<Gamepad>/leftStickPress", 0f);
			Assert.True(TalkEventScene.Until(() => a.actPlayback.activeActID == DataTableAct.ID.BUDDY_ACTION_01, 600), "in " + a.actPlayback.activeActID);
			Assert.Equal(held - 1, gm.GetBuddyItemHeldCount(0));

			// the bomb appears where A puts it down
			Actor bomb = null;
			Assert.True(TalkEventScene.Until(() => (bomb = System.Array.Find(Object.FindObjectsOfType<Actor>(), x => x.actorID == DataTableActor.ID.GIMMICK_CHAR_081 && x.IsActive())) != null, 60), "no bomb");
			float appeared = Time.time;
			var put = a.transform.position;
			Assert.Equal(put, bomb.transform.position);
			var world = WorldObjects.Instance.worldObjectRoot.transform;
			Assert.True(TalkEventScene.Until(() => bomb.transform.parent == world, 30), "under " + bomb.transform.parent);

			// the player dodges away until A warps in behind the player; the bomb stays where she put it
			var player = WorldObjects.Instance.player;
			for (int i = 0; i < 10 && (a.transform.position - put).magnitude < 1f; i++) {
				PlayerControlTests.Dodge(-1f);
				Assert.True(TalkEventScene.Until(() => player.actPlayback.activeActID == DataTableAct.ID.IDLE, 60), "in " + player.actPlayback.activeActID);
			}
			Assert.True((a.transform.position - put).magnitude > 15f, "A at " + a.transform.position);
			Assert.Equal(put, bomb.transform.position);
			Assert.Same(world, bomb.transform.parent);

			// about 5 s after it appeared it blasts; the infantry beside it is within the blast's reach and takes HP
			AttackCollider blast = null;
			while (Time.time - appeared < 10f && blast == null) {
				Engine.Frame();
				blast = System.Array.Find(Object.FindObjectsOfType<AttackCollider>(), c => c.actor == bomb);
			}
			Assert.NotNull(blast);
			Assert.InRange(Time.time - appeared, 4.8f, 5.3f);
			Assert.True(Vector3.Distance(enemy.transform.position, blast.transform.position) < blast.parameter.radius, "out of reach");
			var hp = enemy.parameter.actorParameter.hp.t;
			Engine.RaiseTrigger("OnTriggerStay", enemy.physicsCollider, blast.GetComponent<Collider>());
			Assert.True(enemy.parameter.actorParameter.hp.t < hp, "hp " + enemy.parameter.actorParameter.hp.t);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
