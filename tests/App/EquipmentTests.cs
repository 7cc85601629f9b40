using System.Reflection;
using App;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;
using Clothes = App.DataTableClothes.ID;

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
	}
}
