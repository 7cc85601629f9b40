/*
 * Runs two data table viewer modules under the common viewer controller. Gamepad input is fed in,
 * and the test checks what each module drives: sound playback and the snapshot and selector texts
 * for the SE module, and spawned objects for the effect module. The internal Text and Viewer
 * helpers are also used by the BGM viewer test.
 */
using App.Core;
using StandIn;
using TMPro;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.App
{
	public class DataTableViewerModuleTests
	{
		/// <summary>
		/// The child is parented without keeping its world position, and its name is what
		/// Transform.Find looks up later.
		/// </summary>
		internal static TMP_Text Text(string name, Transform parent)
		{
			var t = new GameObject(name).AddComponent<TextMeshProUGUI>();
			t.transform.SetParent(parent, false);
			return t;
		}

		// The viewer scene: the common viewer with its four texts and the module.
		internal static GameObject Viewer<T>(out T module) where T : Component
		{
			// The root stays inactive while the caller wires the module's own fields, so no Awake
			// or OnEnable runs while those references are still unset.
			var root = new GameObject("DataTableViewer");
			root.SetActive(false);
			var viewer = root.AddComponent<DataTableViewerCommonController>();
			module = root.AddComponent<T>();
			TalkEventScene.Set(viewer, "m_Text", Text("Data", root.transform));
			TalkEventScene.Set(viewer, "m_TableName", Text("TableName", root.transform));
			TalkEventScene.Set(viewer, "m_IDIndexText", Text("IDIndex", root.transform));
			TalkEventScene.Set(viewer, "m_IDText", Text("ID", root.transform));
			TalkEventScene.Set(viewer, "m_module", module);
			return root;
		}

		[Fact]
		public void TheSEViewerPlaysTheChosenSEAndStepsSnapshotSelectorNameAndLabel()
		{
			AppWorld.Boot();
			var root = Viewer<global::App.DataTableSEViewerModule>(out var module);
			var snapshot = Text("Snapshot", root.transform);
			var selectorName = Text("SelectorName", root.transform);
			var selectorLabel = Text("SelectorLabel", root.transform);
			TalkEventScene.Set(module, "m_snapshotIDText", snapshot);
			TalkEventScene.Set(module, "m_selectorNameText", selectorName);
			TalkEventScene.Set(module, "m_selectorLabelText", selectorLabel);
			root.SetActive(true);
			// Once the app is ready, the module first shows the Dry snapshot and the
			// GroundAttribute selector name.
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			Assert.True(TalkEventScene.Until(() => snapshot.text == "Dry", 300));
			Assert.Equal("GroundAttribute", selectorName.text);
			Engine.Frames(5);

			// Right chooses the first SE; A plays it.
			TalkEventScene.Press("<Gamepad>/dpad/right", 2);
			var sound = SoundPlayerGF.Instance;
			// buttonEast is held down instead of pressed, so the check for the playing SE runs
			// while the button is still down, within 3 frames. It is released afterwards.
			UnityEngine.InputSystem.InputSystem.SetControl("<Gamepad>/buttonEast", 1);
			Assert.True(TalkEventScene.Until(() => sound.IsPlayingSEFromTableID(global::App.DataTableSE.ID.SE_HIT_SMALL), 3));
			UnityEngine.InputSystem.InputSystem.SetControl("<Gamepad>/buttonEast", 0);
			Engine.Frames(2);

			// The shoulders step the snapshot round its rows, past NONE.
			TalkEventScene.Press("<Gamepad>/rightShoulder", 2);
			Assert.Equal("Reverb", snapshot.text);
			TalkEventScene.Press("<Gamepad>/leftShoulder", 2);
			TalkEventScene.Press("<Gamepad>/leftShoulder", 2);
			Assert.Equal("Menu", snapshot.text);
			TalkEventScene.Press("<Gamepad>/leftShoulder", 2);
			Assert.Equal("OutSideCastle", snapshot.text);

			// Down moves to the next selector name; the triggers step round that name's labels.
			TalkEventScene.Press("<Gamepad>/dpad/down", 2);
			Assert.Equal("ActiveBuddy", selectorName.text);
			TalkEventScene.Press("<Gamepad>/rightTrigger", 2);
			Assert.Equal("ActiveBuddy_Iyo", selectorLabel.text);
			TalkEventScene.Press("<Gamepad>/leftTrigger", 2);
			Assert.Equal("ActiveBuddy_Komimi", selectorLabel.text);
		}

		[Fact]
		public void TheEffectViewerSpawnsTheChosenEffectUnderItsDisplay()
		{
			AppWorld.Boot();
			var root = Viewer<DataTableEffectViewerModule>(out var module);
			var pool = new GameObject("Pool").transform;
			var display = new GameObject("Display").transform;
			// The pool and display parents are wired before activation, and the spawned effect is
			// expected under the display.
			TalkEventScene.Set(module, "m_poolParent", pool);
			TalkEventScene.Set(module, "m_displayParent", display);
			root.SetActive(true);
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			Engine.Frames(30);

			// Right chooses the effect; A spawns it under the display.
			TalkEventScene.Press("<Gamepad>/dpad/right", 2);
			// Choosing an effect with right spawns nothing by itself. Only A adds a child to the
			// display, and that child is active and named after the chosen effect.
			Assert.Equal(0, display.childCount);
			TalkEventScene.Press("<Gamepad>/buttonEast", 2);
			Assert.Equal(1, display.childCount);
			Assert.StartsWith("EFFECT_EFF_STEP_GRAY", display.GetChild(0).name);
			Assert.True(display.GetChild(0).gameObject.activeSelf);
		}
	}
}
