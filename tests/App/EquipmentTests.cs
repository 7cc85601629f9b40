using System.Linq;
using App;
using App.Core;
using StandIn;
using Xunit;
using Weapon = App.DataTableWeapon.ID;
using Level = App.DataTableWeaponLevel.ID;

namespace Rensaren.Tests.App
{
	// Equipment: the camp's equipment panels (ChapterHome of the test-built
	// home scene, tests/App/CampTests.cs), reached by pad from the camp top; the equipment top's Cancel
	// writes the slot.
	public class EquipmentTests : AppServicesTestBase
	{
		// The camp open at its top, its first visit's guides (the album's and the hot spring's) read and closed.
		internal static ChapterHome Camp()
		{
			var home = CampTests.OpenCamp();
			ReadGuide();
			return home;
		}

		// A screen's guides pop up in turn; OK closes each page. Returns the titles shown, in order.
		internal static string[] ReadGuide()
		{
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;
			var titles = new System.Collections.Generic.List<string>();
			Assert.True(TalkEventScene.Until(() => ui.IsTutorialOpen, 300), "no guide");
			do
			{
				Engine.Frames(30);
				titles.Add(ui.Tutorial.transform.Find("Content/TutorialGenericPane/TitleText").GetComponent<TMPro.TextMeshProUGUI>().text);
				TalkEventScene.Press("<Gamepad>/buttonSouth");
				Assert.True(TalkEventScene.Until(() => !ui.IsTutorialOpen, 60), "guide not closed: " + titles[titles.Count - 1]);
			} while (TalkEventScene.Until(() => ui.IsTutorialOpen, 60));
			return titles.ToArray();
		}

		// The guide titles of these text rows, as ReadGuide returns them.
		internal static string[] Titles(params DataTableText.ID[] texts) => texts.Select(t => t.GetLocalizedText()).ToArray();

		// From the camp top (the cursor on Mission), the pad opens a main button's screen.
		internal static void OpenFromTop(ChapterHome home, int button, int panel)
		{
			Engine.Frames(30);
			for (int i = UXHCampTopPanel.MainButtonIndex.Mission; i < button; i++) TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(panel), 300), "not opened: " + panel);
		}

		// OK on the open dialog (an alert, or Yes on a confirm); waits for the next one or none.
		internal static void Ok()
		{
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;
			Assert.True(TalkEventScene.Until(() => ui.IsAnyDialogOpen, 60), "no dialog");
			bool confirm = ui.IsConfirmOpen;
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => confirm ? ui.IsAnyDialogOpen && !ui.IsConfirmOpen : !ui.IsAnyDialogOpen, 60), "dialog not answered");
		}

		// Cancel back to the camp top.
		internal static void BackToTop(ChapterHome home)
		{
			while (!home.IsInCampTop)
			{
				Engine.Frames(60);
				TalkEventScene.Press("<Gamepad>/buttonEast");
				TalkEventScene.Until(() => home.IsInCampTop, 120);
			}
		}

		// Equipment, the equipment top's guide read (then atTop, if given), then its row (weapon, clothes,
		// strengthen) by pad.
		static void OpenEquipment(ChapterHome home, int row, int panel, System.Action atTop = null)
		{
			OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.Equipment, ChapterHome.SubPanel.EquipmentTop);
			ReadGuide();
			atTop?.Invoke();
			Engine.Frames(30);
			for (int i = 0; i < row; i++) TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(panel), 300), "not opened: " + panel);
			Engine.Frames(60);
		}

		[Fact]
		public void AnotherWeaponIsEquippedAndSaved()
		{
			var home = Camp();
			var org = SaveDataOrganizer.Instance;
			org.saveData.playerBasic.AddWeapon(new global::App.Weapon(Weapon.MetumanoKen, Level.MetumanoKen_Level01));
			OpenEquipment(home, 0, ChapterHome.SubPanel.WeaponEquip);
			TalkEventScene.Press("<Gamepad>/dpad/down");	// from the equipped sword to the second
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Ok();
			BackToTop(home);
			Assert.Equal(Weapon.MetumanoKen, org.CheckSaveDataInSlot(0).playerBasic.getBattleCharacterActiveWeapon(BattleCharacterType.Tsumugi));
			Assert.Equal(0, Engine.ErrorCount);
		}

		// The bought outfit is worn (the camp's character is built again in it), then Cancel goes back to the top.
		[Fact]
		public void AnOutfitIsBoughtWithGoldAndWornAndRefusedWithoutEnough()
		{
			var home = Camp();
			var gm = GameManager.Instance;
			gm.Money = 1500;
			OpenEquipment(home, 1, ChapterHome.SubPanel.ClothesEquip);
			TalkEventScene.Press("<Gamepad>/dpad/down");	// below the worn uniform: a bath towel, 1000
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Ok();	// Yes
			Ok();	// bought
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonSouth");	// worn
			Engine.Frames(120);
			TalkEventScene.Press("<Gamepad>/dpad/down");	// a swimsuit, 1000 with 500 left
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Ok();
			Ok();	// refused
			BackToTop(home);
			var saved = SaveDataOrganizer.Instance.CheckSaveDataInSlot(0).playerBasic;
			Assert.Equal((true, false, 500), (saved.HasClothes(DataTableClothes.ID.Tsumugi_Bath_Towel_1), saved.HasClothes(DataTableClothes.ID.Tsumugi_Swimsuit_1), saved.money));
			Assert.Equal(DataTableClothes.ID.Tsumugi_Bath_Towel_1, saved.getBattleCharacterActiveClothes(BattleCharacterType.Tsumugi));
			Assert.Equal(0, Engine.ErrorCount);
		}

		// The equipment top's overview names the worn outfit's category beside its name.
		[Fact]
		public void TheEquipmentTopsOverviewShowsTheOutfitsCategory()
		{
			var home = Camp();
			OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.Equipment, ChapterHome.SubPanel.EquipmentTop);
			ReadGuide();
			Assert.Equal("Clothes", home.EquipmentTopPanel.transform.Find("OverviewDetailPane/ClothesCategory").GetComponent<TMPro.TextMeshProUGUI>().text);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// The texts a weapon detail pane's player parameter rows show, in order: label, value, skill name.
		static string[] Shown(UnityEngine.Component pane) => pane.transform.Find("WeaponSection/CommonGroup/PlayerParameters").GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text).ToArray();

		// The equipment top's detail shows the equipped sword's level 1 row (attack, HP),
		// its stun level's name and its skill slots, the second locked until level 3. The pop-up offers
		// the levels the gold pays for (below the cap); the detail pane shows the chosen level's values
		// beside the current ones; the chosen levels are bought and the gold pane shows what is left.
		// MetumanoKen (mission 3's reward) is at its cap: refused.
		[Fact]
		public void AWeaponIsStrengthenedByTheLevelsTheGoldAllows()
		{
			var home = Camp();
			var basic = SaveDataOrganizer.Instance.saveData.playerBasic;
			basic.AddWeapon(new global::App.Weapon(Weapon.MetumanoKen, Level.MetumanoKen_Level01));
			GameManager.Instance.Money = 350;	// levels 2 and 3 cost 100 + 200, level 4 another 300
			OpenEquipment(home, 2, ChapterHome.SubPanel.WeaponStrengthen, () => Assert.Equal(new[] {
				"Attack", "10", "HP", "400", "Stun", "Low",
				"Skill 1", "Light Attack Up 1: weapon skill explanation", "Light Attack Up 1",
				"Skill 2", "Unlocks at Lv 3", "Heavy Attack Up 1" }, Shown(home.EquipmentTopPanel.transform.Find("OverviewDetailPane"))));
			TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/buttonSouth");	// MetumanoKen
			Ok();	// at its max level
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/dpad/up");
			TalkEventScene.Press("<Gamepad>/buttonSouth");	// the sword
			var popup = home.WeaponStrengthenPopUpPanel;
			Assert.True(TalkEventScene.Until(() => popup.State == UXCommonBase.eState.Showing, 60));
			Assert.Equal(1, popup.LevelDelta);
			TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/dpad/down");	// a third level is more than the gold
			Assert.Equal(2, popup.LevelDelta);
			const string to = " <sprite index=224> <color=#00FFFF>";
			Assert.Equal(new[] {
				"Attack", "10" + to + "14</color>", "HP", "400" + to + "500</color>", "Stun", "Low",
				"Skill 1", "Light Attack Up 1: weapon skill explanation", "Light Attack Up 1",
				"Skill 2", "Heavy Attack Up 1: weapon skill explanation", "<color=#00FFFF>Heavy Attack Up 1</color>" }, Shown(home.WeaponDetailPane));
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Ok();	// Yes
			Assert.Equal("50", home.GoldPane.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text);
			Ok();	// strengthened
			BackToTop(home);
			var saved = SaveDataOrganizer.Instance.CheckSaveDataInSlot(0).playerBasic;
			Assert.Equal((Level.HamanoKen_Level03, Level.MetumanoKen_Level01, 50), (saved.GetWeapon(Weapon.HamanoKen).currentLevel, saved.GetWeapon(Weapon.MetumanoKen).currentLevel, saved.money));
			Assert.Equal(0, Engine.ErrorCount);
		}

		// Cancel on the weapon, clothes and strengthen panels comes back to the equipment top on the
		// row that opened them.
		[Fact]
		public void TheEquipmentTopsRowsOpenTheirPanelsAndCancelComesBack()
		{
			var home = Camp();
			OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.Equipment, ChapterHome.SubPanel.EquipmentTop);
			ReadGuide();
			foreach (var screen in new[] { ChapterHome.SubPanel.WeaponEquip, ChapterHome.SubPanel.ClothesEquip, ChapterHome.SubPanel.WeaponStrengthen })
			{
				Engine.Frames(60);
				if (screen != ChapterHome.SubPanel.WeaponEquip) TalkEventScene.Press("<Gamepad>/dpad/down");
				TalkEventScene.Press("<Gamepad>/buttonSouth");
				Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(screen), 300), "not opened: " + screen);
				Engine.Frames(60);
				TalkEventScene.Press("<Gamepad>/buttonEast");
				Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(ChapterHome.SubPanel.EquipmentTop), 300), "not back from " + screen);
			}
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
