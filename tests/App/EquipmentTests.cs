using System.Linq;
using System.Reflection;
using App;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;
using Clothes = App.DataTableClothes.ID;
using Weapon = App.DataTableWeapon.ID;
using Level = App.DataTableWeaponLevel.ID;

namespace Rensaren.Tests.App
{
	// Issue 10, job 3 (equipment): the camp's equipment panels, made from their prefabs and created
	// by the camp (ChapterHome of the test-built home scene, tests/App/CampTests.cs), driven through
	// their rows' selection and confirm handlers and the dialogs that follow.
	public class EquipmentTests : AppServicesTestBase
	{
		internal static object Call(object target, string method, params object[] args)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (m != null) return m.Invoke(target, args);
			}
			throw new System.MissingMethodException(target.GetType().Name, method);
		}

		internal static T Prefab<T>(string key, Transform parent = null) where T : Component
		{
			return Object.Instantiate(UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>(key).Result, parent).GetComponent<T>();
		}

		// The camp open at its top, its first visit's guide (the hot spring page) read and closed.
		internal static ChapterHome Camp()
		{
			var home = CampTests.OpenCamp();
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;
			Assert.True(TalkEventScene.Until(() => ui.IsTutorialOpen, 300));
			while (ui.IsTutorialOpen)
			{
				Engine.Frames(30);
				TalkEventScene.Press("<Gamepad>/buttonSouth");
				TalkEventScene.Until(() => !ui.IsTutorialOpen, 30);
			}
			return home;
		}

		// The equipment top panel's prefab in the camp with the state its start leaves (tables, and
		// its weapon detail and gold panes attached to the camp).
		static UXHEquipmentTopPanel EquipmentTop(ChapterHome home)
		{
			var top = Prefab<UXHEquipmentTopPanel>("HOME_EQUIPMENTTOPPANEL");
			var table = global::App.Core.DataTable.Instance;
			TalkEventScene.Set(top, "m_gameManager", GameManager.Instance);
			TalkEventScene.Set(top, "m_dataTableWeapon", table.GetTable<DataTableWeapon>());
			TalkEventScene.Set(top, "m_dataTableWeaponLevel", table.GetTable<DataTableWeaponLevel>());
			TalkEventScene.Set(top, "m_equippableItemCategorySpriteManager", new DataTableAssetManager<Sprite, DataTableEquipableItemCategory.ID>(
				id => DataTableEquipableItemCategory.ID.NONE != id, id => table.GetTable<DataTableEquipableItemCategory>().Data(id).previewImageAddress));
			((UXSlavePanel[])typeof(UXMasterPanel).GetField("m_subPanels", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(home))[ChapterHome.SubPanel.EquipmentTop] = top;
			Assert.True(TalkEventScene.Until(() => top.EquippableItemCategorySpriteManager.IsAsyncInit, 60));
			var detail = top.GetComponentInChildren<UXHEquipmentWeaponDetailPane>();
			detail.Create(top);
			var gold = top.GetComponentInChildren<UXHGoldPane>();
			gold.Create(top);
			Assert.True(TalkEventScene.Until(() => detail.IsCreated, 60));
			home.RequestAttachWeaponDetailPane(detail);
			home.RequestAttachGoldPane(gold);
			return top;
		}

		// Confirms the row of an outfit and answers Yes, then closes the alert that follows.
		static void Buy(UXHClothesEquipPanel panel, Clothes id)
		{
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;
			Confirm(panel, new UXHClothesEquipPanel.ListDatum(0, panel, id));
			Assert.True(TalkEventScene.Until(() => ui.IsConfirmOpen, 60));
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => ui.IsAnyDialogOpen && !ui.IsConfirmOpen, 60));
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => !ui.IsAnyDialogOpen, 60));
		}

		// Confirms a row of a camp equipment panel as the list does (selected, then confirmed).
		static void Confirm(UXHBaseEquipPanel panel, UXListDatum row)
		{
			row.OnSelected();
			Call(panel, "DoOnItemConfirmed", row);
		}

		[Fact]
		public void AWeaponIsEquippedAndAnOutfitBoughtWithGoldOrRefusedWithoutEnough()
		{
			var home = Camp();
			var org = SaveDataOrganizer.Instance;
			var gm = GameManager.Instance;
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;
			EquipmentTop(home);
			org.saveData.playerBasic.AddWeapon(new global::App.Weapon(Weapon.MetumanoKen, Level.MetumanoKen_Level01));
			var weapons = Panel<UXHWeaponEquipPanel>(home, ChapterHome.SubPanel.WeaponEquip);
			Confirm(weapons, new UXHBaseWeaponEquipPanel.ListDatum(1, weapons, Weapon.MetumanoKen));
			Assert.Equal(Weapon.MetumanoKen, gm.GetBattleCharacterActiveWeapon(BattleCharacterType.Tsumugi));
			Assert.True(TalkEventScene.Until(() => ui.IsAlertOpen, 60));
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => !ui.IsAnyDialogOpen, 60));

			gm.Money = 1500;
			var clothes = Panel<UXHClothesEquipPanel>(home, ChapterHome.SubPanel.ClothesEquip);
			Buy(clothes, Clothes.Tsumugi_Swimsuit_1);
			Assert.True(org.saveData.playerBasic.HasClothes(Clothes.Tsumugi_Swimsuit_1));
			Assert.Equal(500, gm.Money);
			Buy(clothes, Clothes.Tsumugi_Swimsuit_2);	// 1000 with 500 left: refused
			Assert.False(org.saveData.playerBasic.HasClothes(Clothes.Tsumugi_Swimsuit_2));
			Assert.Equal(500, gm.Money);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// A sub-panel of the camp made from its prefab and created by the camp, as when first shown.
		internal static T Panel<T>(ChapterHome home, int panel) where T : UXSlavePanel
		{
			var p = Prefab<T>(CampTests.PanelKeys[panel], home.transform);
			p.Create(home);
			Assert.True(TalkEventScene.Until(() => p.IsCreated && !p.IsInitLoading, 300), typeof(T).Name + " not created");
			return p;
		}

		// The pop-up offers the levels the gold pays for (below the cap); the chosen ones are bought
		// and the gold pane shows what is left.
		[Fact]
		public void AWeaponIsStrengthenedByTheLevelsTheGoldAllows()
		{
			var home = Camp();
			var org = SaveDataOrganizer.Instance;
			var gm = GameManager.Instance;
			gm.Money = 350;	// levels 2 and 3 cost 100 + 200, level 4 another 300
			EquipmentTop(home);
			var panel = Panel<UXHWeaponStrengthenPanel>(home, ChapterHome.SubPanel.WeaponStrengthen);
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;

			Confirm(panel, (UXListDatum)Call(panel, "GetRowDatum", 0));	// the sword
			var popup = home.WeaponStrengthenPopUpPanel;
			Assert.True(TalkEventScene.Until(() => popup.State == UXCommonBase.eState.Showing, 60));
			Assert.Equal(1, popup.LevelDelta);
			TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/dpad/down");	// a third level is more than the gold
			Assert.Equal(2, popup.LevelDelta);
			Assert.Equal(300, popup.CalcPriceForCurrentLevelDelta());
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => ui.IsConfirmOpen, 60));
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => ui.IsAnyDialogOpen && !ui.IsConfirmOpen, 60));
			Assert.Equal(Level.HamanoKen_Level03, org.saveData.playerBasic.GetWeapon(Weapon.HamanoKen).currentLevel);
			Assert.Equal(50, gm.Money);
			Assert.Equal("50", home.GoldPane.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
