/*
 * Drives the debug menu built by the GameFrame prefab through simulated pointer and gamepad
 * events. It checks navigation, node kinds and saved values. Click sends down, up and click in
 * order, while Press sends only down or only up, so a hold can span several frames. Node values
 * are written to menu.saveData under each node's uniqkey, and the last test reads them back after
 * a second boot. Static flags such as autoplay keep their value between tests, so those checks
 * compare against the value read first.
 */
#define RENSAREN_DEBUG_MENU
using System.Linq;
using Rensaren.GameFrame;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Rensaren.Tests.GameFrame
{
	public class DebugMenuTests
	{
		// Boots the GameFrame (its prefab holds the menu) from a fresh save file.
		static DebugMenu Boot(bool freshSave = true)
		{
			Engine.Reset();
			if (freshSave) { var s = new DebugMenuSaveData(); if (s.DoesFileExist) s.Delete(); }
			Engine.Boot(typeof(Rensaren.Core.PlayerLoop).Assembly, typeof(Rensaren.GameFrame.GameFrame).Assembly);
			return Rensaren.GameFrame.GameFrame.GetDebugMenu();
		}

		// What the event system sends when a person clicks the object.
		static void Click(GameObject go)
		{
			var e = new PointerEventData(EventSystem.current);
			// ExecuteHierarchy walks up from the object to the first handler, so a click on a
			// child graphic reaches the component on its parent.
			ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerClickHandler);
		}

		// Presses or lets go of the object, as the event system does for a held pointer.
		static void Press(DebugMenu menu, string path, bool down)
		{
			var go = menu.transform.Find(path).gameObject;
			var e = new PointerEventData(EventSystem.current);
			// Execute targets only this object. Sending down without up leaves the button held
			// across the frames that follow.
			if (down) ExecuteEvents.Execute(go, e, ExecuteEvents.pointerDownHandler);
			else ExecuteEvents.Execute(go, e, ExecuteEvents.pointerUpHandler);
		}

		static void Click(DebugMenu menu, string path) => Click(menu.transform.Find(path).gameObject);

		static DebugMenuNodeBase Child(DebugMenuNodeBase dir, string name) => dir.children.First(c => c.name == name);

		static string PathText(DebugMenu menu) => menu.transform.Find("Menu/Path").GetComponent<TMP_Text>().text;

		// Holds the open button until the menu shows, then shows the directory (if given).
		static void Open(DebugMenu menu, DebugMenuNodeBase dir = null)
		{
			Press(menu, "OpenButton", true);
			// The frame count is 0.7 s divided by the fixed step, rounded up; a 0.02 s step gives
			// 35 frames. The button is not released here.
			Engine.Frames(Mathf.CeilToInt(0.7f / Time.fixedDeltaTime));
			if (dir != null) menu.SetActiveNode(dir);
		}

		[Fact]
		public void HoldingTheOpenButtonOpensTheMenu()
		{
			var menu = Boot();
			Press(menu, "OpenButton", true);
			Engine.Frames(10);
			Press(menu, "OpenButton", false);
			// Ten held frames and then a release is too short a hold; sixty more frames confirm
			// the menu does not open late.
			Engine.Frames(60);
			Assert.False(menu.isOpen);
			Open(menu);
			Assert.True(menu.isOpen);
			// At the root the path shows depth 00 and nothing after the space.
			Assert.Equal("[00] ", PathText(menu));
			Click(menu, "Menu/CloseButton");
			Assert.False(menu.isOpen);
		}

		[Fact]
		public void PadSelectOpensAndClosesTheMenu()
		{
			var menu = Boot();
			InputWorld.Frame(("<Gamepad>/select", 1));
			Assert.True(menu.isOpen);
			InputWorld.Frame(("<Gamepad>/select", 0));
			InputWorld.Frame(("<Gamepad>/select", 1));
			Assert.False(menu.isOpen);
		}

		[Fact]
		public void DirectoriesOpenGoBackAndAreRemembered()
		{
			var menu = Boot();
			Open(menu);
			var contents = menu.transform.Find("Menu/Contents");
			Assert.Equal(menu.rootNode.children.Count, contents.childCount);
			var close = menu.transform.Find("Menu/CloseButton").GetComponent<Selectable>();
			// Moving up from the first row of the contents leads to the close button.
			Assert.Same(close, contents.GetChild(0).GetComponent<Selectable>().navigation.selectOnUp);

			Click(menu.systemNode.gameObject);
			Click(Child(menu.systemNode, "数値調整").gameObject);
			Assert.Equal("[02] /システム/数値調整", PathText(menu));
			Assert.True(menu.transform.Find("Menu/BackButton").gameObject.activeSelf);
			Click(menu, "Menu/BackButton");
			// Back from depth 2 returns to /システム and refills the contents with that directory's
			// children.
			Assert.Equal("[01] /システム", PathText(menu));
			Assert.Equal(menu.systemNode.children.Count, contents.childCount);

			Click(menu, "Menu/CloseButton");
			Open(menu);
			// Closing and reopening shows the last directory, not the root.
			Assert.Equal("[01] /システム", PathText(menu));
			Click(menu, "Menu/BackButton");
			// At the root the Back button is hidden.
			Assert.False(menu.transform.Find("Menu/BackButton").gameObject.activeSelf);
		}

		[Fact]
		public void RemovingSceneLocalNodesReturnsToTheEmptiedFolder()
		{
			var menu = Boot();
			var dir = menu.CreateDirectory(menu.sceneNode, "scene");
			Open(menu, dir);
			// Removing the scene-local nodes while one of them is on screen closes the menu.
			menu.RemoveSceneLocal();
			Assert.False(menu.isOpen);
			Assert.Empty(menu.sceneNode.children);
			Engine.Frame();
			// The node object is gone only after a frame passes, so Unity's == null check for
			// destroyed objects comes after Engine.Frame.
			Assert.True(dir.gameObject == null);
			Open(menu);
			// Reopening lands on the SceneLocal folder that held the removed directory.
			Assert.Equal("[02] /アプリケーション/SceneLocal", PathText(menu));
		}

		[Fact]
		public void TogglesCallBackAndSave()
		{
			var menu = Boot();
			var fps = Child(menu.systemNode, "FPS/メモリー表示");
			Open(menu, menu.systemNode);
			Assert.False(Rensaren.GameFrame.GameFrame.instance.debugInformation.gameObject.activeSelf);
			Click(fps.gameObject);
			Assert.True(Rensaren.GameFrame.GameFrame.instance.debugInformation.gameObject.activeSelf);
			// The toggle's new state is stored as a bool under its uniqkey.
			Assert.True(menu.saveData.Bool(fps.uniqkey, false));

			var autoplayDir = Child(menu.appNode, "自動プレイ");
			menu.SetActiveNode(autoplayDir);
			var autoplay = Child(autoplayDir, "全ゲーム自動プレイ");
			var wasOn = DebugMenuAutoplay.IsWholeGameAutoplayEnabled;
			Click(autoplay.gameObject);
			// Compared with the starting value because the flag is static and may carry over from
			// another test.
			Assert.Equal(!wasOn, DebugMenuAutoplay.IsWholeGameAutoplayEnabled);

			bool? uiEvent = null;
			wasOn = DebugMenuDebugCamera.IsUIEnabled;
			DebugMenuDebugCamera.OnUIEnableChanged.AddListener(b => uiEvent = b);
			var camera = Child(menu.systemNode, "デバッグカメラ");
			menu.SetActiveNode(camera);
			Click(Child(camera, "UI 表示/非表示").gameObject);
			Assert.Equal(!wasOn, DebugMenuDebugCamera.IsUIEnabled);
			// The event passes the new state, so the listener sees the same value as IsUIEnabled.
			Assert.Equal(!wasOn, uiEvent);
		}

		[Fact]
		public void TwoAndThreeWayTogglesReportTheChoice()
		{
			var menu = Boot();
			int got2 = -1, got3 = -1;
			var t2 = menu.CreateToggle2(menu.appNode, "t2", "a", "b", i => got2 = i, 1);
			var t3 = menu.CreateToggle3(menu.appNode, "t3", "a", "b", "c", i => got3 = i, 0);
			// Creating a toggle calls its callback once with the initial index, before any click.
			Assert.Equal((1, 0), (got2, got3));
			Assert.True(t2.gameObject.transform.Find("toggle_1").GetComponent<Toggle>().isOn);
			Open(menu, menu.appNode);
			Click(t2.gameObject.transform.Find("toggle_0").gameObject);
			Click(t3.gameObject.transform.Find("toggle_2").gameObject);
			Assert.Equal((0, 2), (got2, got3));
			// The chosen index, 2 here, is stored as an int under the toggle's uniqkey.
			Assert.Equal(2, menu.saveData.Int(t3.uniqkey, -1));
		}

		[Fact]
		public void SliderSetsThePhotoModeDistance()
		{
			var menu = Boot();
			Assert.Equal(2f, DebugMenuParameterConfig.PhotoModeDistance);
			var node = Child(Child(menu.systemNode, "数値調整"), "撮影モード");
			// Setting the slider value directly fires its change callback without any pointer
			// event.
			node.gameObject.transform.Find("sliderbar").GetComponent<Slider>().value = 9f;
			// The value 9 lies past the slider's range, so the distance, the shown text and the
			// saved value all settle at 6.
			Assert.Equal(6f, DebugMenuParameterConfig.PhotoModeDistance);
			Assert.Equal("6", node.gameObject.transform.Find("valuetext").GetComponent<TMP_Text>().text);
			Assert.Equal(6f, menu.saveData.Float(node.uniqkey, 0f));
		}

		[Fact]
		public void TextNodesUpdateAndButtonsCallBack()
		{
			var menu = Boot();
			object got = null;
			var button = menu.CreateButton(menu.appNode, "b", o => got = o, "arg");
			Open(menu);
			Click(menu.systemNode.gameObject);
			Click(Child(menu.systemNode, "システム情報").gameObject);
			Engine.Frame();
			menu.SetActiveNode(menu.appNode);
			// The text node under システム情報 has an empty name. Its text is filled in once its
			// directory was shown and a frame ran above.
			var info = Child(Child(menu.systemNode, "システム情報"), "");
			Assert.StartsWith("OS : ", info.gameObject.transform.Find("text").GetComponent<TMP_Text>().text);
			Click(button.gameObject);
			// The button passes back the argument it was given at creation.
			Assert.Equal("arg", got);
		}

		[Fact]
		public void SavedValuesComeBackOnTheNextRun()
		{
			var menu = Boot();
			Open(menu, menu.systemNode);
			Click(Child(menu.systemNode, "FPS/メモリー表示").gameObject);
			Child(Child(menu.systemNode, "数値調整"), "撮影モード").gameObject.transform.Find("sliderbar").GetComponent<Slider>().value = 3.5f;
			// Quit ends the first run. The reboot below keeps the save file, so both values have
			// to come from it.
			Application.Quit();

			menu = Boot(freshSave: false);
			Assert.True(Rensaren.GameFrame.GameFrame.instance.debugInformation.gameObject.activeSelf);
			Assert.Equal(3.5f, DebugMenuParameterConfig.PhotoModeDistance);
		}
	}
}
