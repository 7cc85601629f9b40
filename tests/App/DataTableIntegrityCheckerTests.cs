/*
 * Boots the app world and builds the integrity checker menu by hand. The colour of its background
 * Image is the verdict the test reads: green once the shipped tables pass, and red after one BGM
 * key has been changed in place.
 */
using App.Core;
using StandIn;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace Rensaren.Tests.App
{
	public class DataTableIntegrityCheckerTests
	{
		/// <summary>
		/// The menu sits under a 1920x1080 canvas, with its background image and an empty sub-panel
		/// array set through private fields before the root is activated. The method returns the
		/// plain Image on the same object, and the test polls that Image's colour.
		/// </summary>
		static UnityEngine.UI.Image Checker(string scene)
		{
			var root = TalkEventScene.Object(scene, null);
			root.AddComponent<Canvas>();
			root.AddComponent<UnityEngine.UI.CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
			var menu = root.AddComponent<DataTableIntegrityCheckerMenuController>();
			var bg = new GameObject("BG");
			bg.transform.SetParent(root.transform, false);
			var shown = bg.AddComponent<UnityEngine.UI.Image>();
			var image = bg.AddComponent<global::App.UXFormattedImage>();
			TalkEventScene.Set(menu, "m_bgImage", image);
			TalkEventScene.Set(menu, "m_subPanels", new UXSlavePanel[0]);
			root.SetActive(true);
			return shown;
		}

		[Fact]
		public void TheCheckerShowsGreenForTheShippedTablesAndRedForATableWithAWrongID()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			Engine.Frames(10);

			var image = Checker("DataTableIntegrityChecker");
			Assert.True(TalkEventScene.Until(() => image.color == Color.green, 600));

			// A row whose ID is not the CRC32 of its name turns the check red.
			var bgm = Addressables.LoadAssetAsync<global::App.DataTableBGM>("DataTableBGM").Result;
			// The private key array lives in the table's generic base class, so reflection has to
			// name that closed base type. The array is then edited in place, which changes the
			// loaded asset itself.
			var keys = (global::App.DataTableBGM.ID[])typeof(Rensaren.Tool.DataTable.BaseClass<global::App.DataTableBGM, global::App.DataTableBGM.DataPack, global::App.DataTableBGM.ID, global::App.DataTableBGM.EnumCompare>)
				.GetField("m_keys", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(bgm);
			var kept = keys[1];
			// The finally block puts the original key back, so the shared asset is intact for the
			// tests that follow.
			keys[1] = (global::App.DataTableBGM.ID)12345;
			try
			{
				var second = Checker("DataTableIntegrityChecker2");
				Assert.True(TalkEventScene.Until(() => second.color == Color.red, 600));
				// Thirty more frames pass before red is checked again, to show that red is the
				// settled result.
				Engine.Frames(30);
				Assert.Equal(Color.red, second.color);
			}
			finally { keys[1] = kept; }
		}
	}
}
