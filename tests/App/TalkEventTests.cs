using System;
using System.Reflection;
using App.Core;
using StandIn;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using Xunit;
using GF = Rensaren.GameFrame.GameFrame;

namespace Rensaren.Tests.App
{
	// The scene of a talk event, as the engine builds it from the scene file: the chapter launcher, its
	// execution controller with the camera, the character holders, the fixed camera positions, the fader,
	// the background and still images, the movie window, and the message window UI (the project's prefab TALKEVENT_UI).
	static class TalkEventScene
	{
		internal static void Set(object target, string field, object value)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		// An inactive object with a Launcher (as every scene object holding the game's components has).
		internal static GameObject Object(string name, Transform parent)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			if (parent != null) go.transform.SetParent(parent, false);
			go.AddComponent<Rensaren.GameFrame.Launcher>();
			return go;
		}

		static T Image<T>(string name, Transform parent) where T : Component
		{
			var go = Object(name, parent);
			go.AddComponent<Image>();
			return go.AddComponent<T>();
		}

		static Transform[] Positions(string name, Transform parent, int count, bool holders)
		{
			var positions = new Transform[count];
			for (int i = 0; i < count; i++)
			{
				var go = Object(name + i, parent);
				if (holders) go.AddComponent<TalkEventCharacterHolder>();
				go.SetActive(true);
				positions[i] = go.transform;
			}
			return positions;
		}

		// Builds the scene under one root and activates it; returns the launcher.
		internal static ChapterTalkEvent Build()
		{
			var root = Object("TalkEvent", null);
			var chapter = root.AddComponent<ChapterTalkEvent>();

			var controller = Object("ExecutionController", root.transform).AddComponent<TalkEventExecutionController>();
			Set(chapter, "m_executionController", controller);

			var cameraRoot = Object("Cameras", root.transform);
			var mainCamera = new GameObject("MainCamera").AddComponent<Camera>();
			mainCamera.transform.SetParent(cameraRoot.transform, false);
			var fadeCamera = new GameObject("FadeCamera").AddComponent<Camera>();
			fadeCamera.transform.SetParent(cameraRoot.transform, false);
			var fadeImage = Object("FadeCameraImage", cameraRoot.transform);
			var rawImage = fadeImage.AddComponent<RawImage>();
			fadeImage.AddComponent<AspectRatioFitter>();
			fadeImage.AddComponent<UXJKSStandardAspectRatioFitter>();
			fadeImage.SetActive(true);
			var lightSets = new GameObject("LightSets").transform;
			lightSets.SetParent(cameraRoot.transform, false);
			var cameraController = cameraRoot.AddComponent<TalkEventCameraController>();
			Set(cameraController, "m_mainCamera", mainCamera);
			Set(cameraController, "m_fadeCamera", fadeCamera);
			Set(cameraController, "m_fadeCameraRawImage", rawImage);
			Set(cameraController, "m_lightSetParent", lightSets);
			cameraRoot.SetActive(true);

			var holderRoot = Object("CharacterHolders", root.transform);
			var holders = holderRoot.AddComponent<TalkEventCharacterHolderParent>();
			Set(holders, "m_positionArray", Positions("Holder", holderRoot.transform, (int)TalkEventCharacterHolderParent.Position.Count, true));
			holderRoot.SetActive(true);

			var fixedRoot = Object("FixedCameraPositions", root.transform);
			var fixedPositions = fixedRoot.AddComponent<TalkEventFixedCameraPositionParent>();
			Set(fixedPositions, "m_positionArray", Positions("Fixed", fixedRoot.transform, TalkEventFixedCameraPositionParent.PositionCount, false));
			fixedRoot.SetActive(true);

			var fader = Image<UXFader>("Fader", root.transform);
			var bg = Image<global::App.UXFormattedImage>("BG", root.transform);
			var still = Image<global::App.UXFormattedImage>("Still", root.transform);
			foreach (var c in new Component[] { fader, bg, still }) c.gameObject.SetActive(true);

			var ui = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("TALKEVENT_UI").Result, root.transform);
			Set(controller, "m_uiController", ui.GetComponent<UXEUIController>());
			Set(controller, "m_cameraController", cameraController);
			Set(controller, "m_characterHolderParent", holders);
			Set(controller, "m_fixedCameraPositionParent", fixedPositions);
			Set(controller, "m_fader", fader);
			Set(controller, "m_bgImage", bg);
			Set(controller, "m_stillImage", still);
			var mana = AppServices.ManaWindow(root.transform);
			mana.gameObject.SetActive(true);
			Set(controller, "m_manaWindow", mana);
			controller.gameObject.SetActive(true);

			root.SetActive(true);
			return chapter;
		}

		internal static bool Until(Func<bool> done, int limit)
		{
			for (int i = 0; i < limit; i++)
			{
				if (done()) return true;
				Engine.Frame();
			}
			return done();
		}

		internal static void Press(string control, int frames = 1)
		{
			InputSystem.SetControl(control, 1);
			Engine.Frames(frames);
			InputSystem.SetControl(control, 0);
			Engine.Frames(frames);
		}

		// Boots the game and starts a scene progress sequence of this talk event followed by the home
		// chapter; returns once the talk event's (empty) scene is the active one.
		internal static void StartSequence(global::App.DataTableTalkEvent.ID eventID)
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			Engine.Frames(10);
			SaveDataOrganizer.Instance.LoadSlotData(0);
			GameManager.Instance.CreateAndInitiateSceneProgressSequence(null,
				new TalkEventSceneProgressDatum(eventID), new ChapterHomeSceneProgressDatum(default(ChapterHome.EntryStateId)));
			Assert.True(Until(() => SceneManager.GetActiveScene().name == "ChapterTalkEvent", 600));
		}
	}

	public class TalkEventTests
	{
		static T Get<T>(object o, string field)
		{
			for (var t = o.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
				if (f != null) return (T)f.GetValue(o);
			}
			throw new MissingFieldException(o.GetType().Name, field);
		}

		// A fresh boot with a UXFader on an active object of the talk event scene.
		static UXFader BootFader()
		{
			AppServices.BootFresh();
			var go = TalkEventScene.Object("Fader", null);
			go.AddComponent<Image>();
			var fader = go.AddComponent<UXFader>();
			go.SetActive(true);
			fader.Create();
			return fader;
		}

		[Fact]
		public void TheFaderIgnoresAFadeThatTheFinishOfACutFadeStarts()
		{
			var fader = BootFader();
			int finished = 0;
			// The finish starts a fade only on its first run, so a fault repeats it once rather than without end.
			fader.FadeOutBlack(1f, () => { if (++finished == 1) fader.FadeInBlack(1f); });
			fader.FadeOutWhite(0f);
			Assert.Equal(1, finished);
			Assert.Equal(Color.white, fader.FillerColor);
			Assert.True(fader.IsFillerActive);
		}

		[Fact]
		public void TheFaderCallsTheFinishGivenWithAnExecuterWhenItsFadeEnds()
		{
			var fader = BootFader();
			int ended = 0;
			fader.FadeFromExecuter(new Rensaren.GameFrame.Cartridge.Fader.FadeColorExecuter(0.1f, Color.black, fader.Image, null, false), () => ended++);
			Engine.Frames(10);
			Assert.Equal(1, ended);
			Assert.False(fader.IsFadeExec());
		}

		[Fact]
		public void TheFaderRunsTheFadeInThatTheFinishOfAFadeOutStarts()
		{
			var fader = BootFader();
			int fadedOut = 0, fadedIn = 0;
			fader.FadeOutBlack(0.1f, () => { fadedOut++; fader.FadeInBlack(0.1f, () => fadedIn++); });
			Engine.Frames(20);
			Assert.Equal((1, 1), (fadedOut, fadedIn));
			Assert.False(fader.IsFadeExec());
			Assert.False(fader.IsFillerActive);
		}

		[Fact]
		public void TalkEventRunsItsScriptInOrderAndTheSequenceGoesOn()
		{
			var eventID = global::App.DataTableTalkEvent.ID.Main00A;
			TalkEventScene.StartSequence(eventID);
			var chapter = TalkEventScene.Build();
			var controller = Get<TalkEventExecutionController>(chapter, "m_executionController");
			var ui = Get<UXEUIController>(controller, "m_uiController");
			var window = ui.MainMessageWindow;
			var sound = SoundPlayerGF.Instance;

			// START holds the script until the sound sheet the script's CUE_SHEET names is in; then the background.
			var bgImage = Get<global::App.UXFormattedImage>(controller, "m_bgImage").GetComponent<Image>();
			Assert.True(TalkEventScene.Until(() => null != bgImage.sprite, 600));
			Assert.Equal("BG_000", bgImage.sprite.name);
			Assert.True(sound.AreSESheetsLoaded(global::App.DataTableSESheet.ID.SE_TALK));

			// Loaded by the event table's address, marked watched, compiled; the statement comes up.
			Assert.True(TalkEventScene.Until(() => ui.IsMainMessageWindowActive, 600));
			// BLACK_OUT and BLACK_IN ran to their ends before the statement came.
			Assert.False(controller.Fader.IsFadeExec());
			Assert.False(Rensaren.GameFrame.Cartridge.Fader.Instance.IsFadeExec());
			Assert.True(SaveDataOrganizer.Instance.saveData.talkEventProgress.IsTalkEventWatched(eventID));
			Assert.True(Get<global::App.UXFormattedImage>(controller, "m_stillImage").gameObject.activeSelf);
			Assert.Equal(global::App.DataTableBGM.ID.BGMOPENING, sound.MostRecentlyStartedBGMID);
			Assert.Equal("目覚めよ。", Get<TMPro.TextMeshProUGUI>(Get<UXFormattedText>(window, "m_statementText"), "m_text").text);
			Assert.Equal("天の声", Get<TMPro.TextMeshProUGUI>(Get<UXFormattedText>(window, "m_nameText"), "m_text").text);
			// CHARA loaded Iyo's menu character model; CHARA_POS put it at its holder, CHARA_POSE posed it.
			var iyo = controller.GetCharacterController(TalkEventExecutionController.CharacterType.Iyo);
			Assert.True(iyo.IsCharacterModelLoaded && iyo.IsCharacterVisible && !iyo.LipSyncController.enabled);
			Assert.Same(controller.CharacterHolderParent.GetHolderTransform(TalkEventCharacterHolderParent.Position.Zero_C), iyo.Transform.parent);
			Assert.Equal(global::App.DataTableAct.ID.ADV_POSE01, Get<global::App.ActorCartridge.Actor>(iyo, "m_characterActor").actPlayback.requestActID);

			// The statement waits for the player: still shown after many frames, its voice over and logged.
			TalkEventScene.Until(() => false, 120);
			Assert.True(ui.IsMainMessageWindowActive);
			Assert.Equal("目覚めよ。", Get<TMPro.TextMeshProUGUI>(Get<UXFormattedText>(window, "m_statementText"), "m_text").text);

			// The advance input moves on to the next statement (after the wait) and logs the first.
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => "時は来た。" == Get<TMPro.TextMeshProUGUI>(Get<UXFormattedText>(window, "m_statementText"), "m_text").text, 300));
			// Iyo says it: her name, and her mouth follows the voice.
			Assert.Equal("イヨ", Get<TMPro.TextMeshProUGUI>(Get<UXFormattedText>(window, "m_nameText"), "m_text").text);
			Assert.True(iyo.LipSyncController.enabled);

			// Autoplay moves on by itself: the script ends and the sequence goes on to the home chapter.
			TalkEventScene.Press("<Gamepad>/buttonNorth");
			Assert.True(controller.IsAutoplay);
			Assert.True(TalkEventScene.Until(() => SceneManager.GetActiveScene().name == "ChapterHome", 900));
			Assert.False(sound.AreSESheetsLoaded(global::App.DataTableSESheet.ID.SE_TALK));
		}

		[Fact]
		public void AMovieAndAPresentPlayAndTheScriptGoesOnToItsEnd()
		{
			// The test event's script: MOVIE (at most half the screen sideways), a line, PRESENT, a line, END.
			TalkEventScene.StartSequence(global::App.DataTableTalkEvent.ID.UnitTest);
			var chapter = TalkEventScene.Build();
			var controller = Get<TalkEventExecutionController>(chapter, "m_executionController");
			var ui = Get<UXEUIController>(controller, "m_uiController");
			var mana = Get<UXFullscreenManaWindow>(controller, "m_manaWindow");
			Func<string> statement = () => Get<TMPro.TextMeshProUGUI>(Get<UXFormattedText>(ui.MainMessageWindow, "m_statementText"), "m_text").text;

			// The movie plays in the scene's movie window, placed sideways within its share; no line meanwhile.
			Assert.True(TalkEventScene.Until(() => mana.IsOpen, 600), "movie");
			Assert.NotNull(mana.GetComponentInChildren<CriWare.CriManaMovieControllerForUI>());
			Assert.InRange(((RectTransform)mana.transform).anchoredPosition.x, -Screen.width / 4f, Screen.width / 4f);
			Assert.False(ui.IsMainMessageWindowActive);
			// Once it has ended the window closes and the script goes on to its line.
			Assert.True(TalkEventScene.Until(() => ui.IsMainMessageWindowActive, 600), "line");
			Assert.False(mana.IsOpen);
			Assert.Equal("目覚めよ。", statement());

			// PRESENT shows the present's pane with its sprite; the advance input goes on.
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			var pane = ui.PresentPane;
			Assert.True(TalkEventScene.Until(() => pane.IsPlaying, 300), "present");
			Assert.Equal("Present_000", pane.GetComponentInChildren<Image>().sprite.name);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => "時は来た。" == statement(), 600), "after the present");
			Assert.False(pane.IsPlaying);

			// END: the sequence goes on.
			TalkEventScene.Press("<Gamepad>/buttonNorth");
			Assert.True(TalkEventScene.Until(() => SceneManager.GetActiveScene().name == "ChapterHome", 900));
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}

namespace Rensaren.Tests.App
{
	public class TalkEventScriptCheckTests
	{
		// A script as its asset holds it: command name, then parameters A.. (the rest empty).
		static TalkEventTable Script(params string[][] rows)
		{
			var table = ScriptableObject.CreateInstance<TalkEventTable>();
			var array = new TalkEventTable.Row[rows.Length];
			for (int i = 0; i < rows.Length; i++)
			{
				var p = new string[8];
				for (int j = 0; j < 8; j++) p[j] = j < rows[i].Length ? rows[i][j] : "";
				array[i] = new TalkEventTable.Row(Rensaren.Core.CRC32.ComputeIntWithCheck(p[0]), p[1], p[2], p[3], p[4], p[5], p[6], p[7]);
			}
			TalkEventScene.Set(table, "m_rowArray", array);
			return table;
		}

		static string[] R(params string[] cells) => cells;

		[Fact]
		public void AScriptWithAnErrorIsRefused()
		{
			// The same commands in a right order compile.
			Assert.NotNull(TalkEventCommandUtils.CompileTalkEventTable(Script(
				R("START"), R("CHARA", "Tsumugi"), R("CHARA_POS", "Tsumugi", "Zero_C"), R("CAMERA_FIX", "2"), R("END"))));
			// No START.
			Assert.Null(TalkEventCommandUtils.CompileTalkEventTable(Script(
				R("CHARA", "Tsumugi"), R("CHARA_POS", "Tsumugi", "Zero_C"), R("END"))));
			// A character placed before CHARA shows it.
			Assert.Null(TalkEventCommandUtils.CompileTalkEventTable(Script(
				R("START"), R("CHARA_POS", "Tsumugi", "Zero_C"), R("CHARA", "Tsumugi"), R("END"))));
			// A fixed camera position past the three there are (0, 1, 2).
			Assert.Null(TalkEventCommandUtils.CompileTalkEventTable(Script(
				R("START"), R("CAMERA_FIX", "3"), R("END"))));
		}
	}
}
