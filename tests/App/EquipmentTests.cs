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
	// Issue 10, job 3 (equipment): the camp's equipment panels, each on its own (the camp's master
	// panel, ChapterHome, is not built here), driven through their confirm handlers and dialogs.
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

		internal static SaveDataOrganizer LoadFreshSlot()
		{
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			org.LoadSlotData(0);
			Assert.True(TalkEventScene.Until(() => org.IsSlotDataLoaded, 300));
			return org;
		}

		internal static T Prefab<T>(string key, Transform parent = null) where T : Component
		{
			return Object.Instantiate(UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>(key).Result, parent).GetComponent<T>();
		}

		// The camp's master panel as the sub-panels see it: its character and buddy lookups, its
		// sub-panel slots and pop-up hanger (ChapterHome's own start loads the camp, not built here).
		internal static ChapterHome Camp()
		{
			var go = new GameObject("ChapterHome", typeof(RectTransform));
			go.SetActive(false);
			var home = go.AddComponent<ChapterHome>();
			var buddies = DataTableExtensions.CreateBuddyTypeIDDictionary();
			TalkEventScene.Set(home, "m_buddyTypeIDDictionary", buddies);
			TalkEventScene.Set(home, "m_buddyIDTypeDictionary", buddies.ToDictionary(kv => kv.Value, kv => kv.Key));
			TalkEventScene.Set(home, "m_battleCharacterTypeIDDictionary", DataTableExtensions.CreateBattleCharacterTypeIDDictionary());
			TalkEventScene.Set(home, "m_subPanels", new UXSlavePanel[ChapterHome.SubPanel.Count]);
			TalkEventScene.Set(home, "m_popUpPanelHanger", new GameObject("PopUps", typeof(RectTransform)).GetComponent<RectTransform>());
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
			Call(panel, "DoOnItemConfirmed", new UXHClothesEquipPanel.ListDatum(0, panel, id));
			Assert.True(TalkEventScene.Until(() => ui.IsConfirmOpen, 60));
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => ui.IsAnyDialogOpen && !ui.IsConfirmOpen, 60));
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => !ui.IsAnyDialogOpen, 60));
		}

		[Fact]
		public void AnOutfitIsBoughtWithGoldAndRefusedWithoutEnough()
		{
			var org = LoadFreshSlot();
			var gm = GameManager.Instance;
			gm.Money = 1500;
			var panel = new GameObject("ClothesEquip", typeof(RectTransform)).AddComponent<UXHClothesEquipPanel>();
			TalkEventScene.Set(panel, "m_gameManager", gm);
			Call(panel, "DoCreateEquipPanel");

			Buy(panel, Clothes.Tsumugi_Swimsuit_1);
			Assert.True(org.saveData.playerBasic.HasClothes(Clothes.Tsumugi_Swimsuit_1));
			Assert.Equal(500, gm.Money);

			Buy(panel, Clothes.Tsumugi_Swimsuit_2);	// 1000 with 500 left: refused
			Assert.False(org.saveData.playerBasic.HasClothes(Clothes.Tsumugi_Swimsuit_2));
			Assert.Equal(500, gm.Money);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// Opens a sub-panel of the camp as its buttons do and waits until it takes input.
		internal static T Open<T>(ChapterHome home, int panel) where T : UXSlavePanel
		{
			home.RequestChangeActivePanel(panel);
			bool ok = TalkEventScene.Until(() => home.CurrentPanel is T p && p.AllowInput && !p.IsAnimating, 300);
			var cp = home.CurrentPanel; var an = (Animator)typeof(UXPanel).GetField("m_animator", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cp);
			System.Console.WriteLine("DBG " + cp + " " + cp?.AllowInput + " " + cp?.IsAnimating + " tw=" + typeof(UXPanel).GetField("m_activeTweenReferenceCount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cp) + " an=" + an + " nt=" + an?.GetCurrentAnimatorStateInfo(0).normalizedTime + " act=" + cp.gameObject.activeInHierarchy + " en=" + an?.enabled + " init=" + ((UXSlavePanel)cp).IsInitLoading + " dyn=" + ((UXSlavePanel)cp).IsDoingDynamicInit + " pop=" + home.WeaponStrengthenPopUpPanel + " act=" + home.ActiveCharacterID);
			Assert.True(ok, typeof(T).Name + " not open");
			Engine.Frames(10);
			return (T)home.CurrentPanel;
		}

		// The pop-up offers the levels the gold pays for (below the cap); the chosen ones are bought
		// and the gold pane shows what is left.
		[Fact]
		public void AWeaponIsStrengthenedByTheLevelsTheGoldAllows()
		{
			var home = CampTests.OpenCamp();
			var org = SaveDataOrganizer.Instance;
			var gm = GameManager.Instance;
			gm.Money = 350;	// levels 2 and 3 cost 100 + 200, level 4 another 300
			EquipmentTop(home);
			var panel = Open<UXHWeaponStrengthenPanel>(home, ChapterHome.SubPanel.WeaponStrengthen);
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;

			TalkEventScene.Press("<Gamepad>/buttonSouth");	// the equipped sword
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
			Assert.Equal("50", home.GoldPane.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
