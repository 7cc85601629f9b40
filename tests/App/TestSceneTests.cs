using System;
using System.Linq;
using App.Core;
using StandIn;
using UniRx;
using Unity.Collections;
using UnityEngine;
using Xunit;
using Line = App.DataTableVoicedStatement.ID;

namespace Rensaren.Tests.App
{
	// The test scenes' controllers, each created in its scene as the engine would.
	public class TestSceneTests : AppServicesTestBase
	{
		static Component Create(string typeName, string name)
		{
			var go = TalkEventScene.Object(name, null);
			return go.AddComponent(Type.GetType(typeName, true));
		}

		[Fact]
		public void TheEaseTestPingPongsBetweenItsTwoPoints()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			var call = (callTest)Create("callTest, App", "EaseTest");
			call.ease = Rensaren.Core.Tweening.EaseType.Linear;
			call.m_duration = 0.5f;
			call.startpos = Vector3.zero;
			call.endpos = Vector3.forward * 2;
			call.gameObject.SetActive(true);

			// Out to the end point over the duration, back to the start over the next, on the line between.
			float last = -1;
			bool top = false, fell = false;
			for (int i = 0; i < 120 && call.m_time < 1f; i++)
			{
				Engine.Frame();
				var p = call.transform.position;
				Assert.Equal(0f, p.x);
				Assert.Equal(0f, p.y);
				Assert.InRange(p.z, 0f, 2f + 1e-4f);
				if (!top) { Assert.True(p.z >= last); top = p.z >= 2f - 1e-4f; }
				else { Assert.True(p.z <= last); fell |= p.z < last; }
				last = p.z;
			}
			Assert.True(top);
			Assert.True(fell);
			Assert.True(last < 0.2f);
		}

		[Fact]
		public void TheSoundObjectPlaysItsSEEveryPeriodAndHopsThenSinks()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			Engine.Frames(10);
			var sound = Create("App.SoundObjectTest, App", "SoundObject");
			sound.transform.position = new Vector3(3, 0, 0);
			TalkEventScene.Set(sound, "seid", global::App.DataTableSE.ID.SE_HIT_SMALL);
			TalkEventScene.Set(sound, "seTimer", 2f);
			sound.gameObject.SetActive(true);

			var se = SoundPlayerGF.Instance;
			Assert.True(TalkEventScene.Until(() => se.IsPlayingSEFromTableID(global::App.DataTableSE.ID.SE_HIT_SMALL), 200));
			Assert.Equal(3f, sound.transform.position.x);
			Assert.Equal(1f - Time.deltaTime, sound.transform.position.y, 4);	// lifted one unit, then sinking from the same frame
			Engine.Frames(10);
			var y = sound.transform.position.y;
			Assert.True(y < 1f && y > 0f);
			Assert.True(TalkEventScene.Until(() => sound.transform.position.y == 0f, 120));
			// The next period plays it again.
			Assert.True(TalkEventScene.Until(() => se.IsPlayingSEFromTableID(global::App.DataTableSE.ID.SE_HIT_SMALL), 200));
			Assert.Equal(3f, sound.transform.position.x);
			Assert.Equal(1f - Time.deltaTime, sound.transform.position.y, 4);	// lifted one unit, then sinking from the same frame
		}

		[Fact]
		public void TheJobTestsMoveTheirPositionsByJobAndCastTheirSpheresInOneBatch()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			var jobs = Create("App.JobSystemTest, App", "JobSystemTest");
			var ray = Create("JobSystemTestRayCast, App", "JobSystemTestRayCast");
			TalkEventScene.Set(jobs, "execJobSystem", true);
			jobs.gameObject.SetActive(true);
			ray.gameObject.SetActive(true);
			Engine.Frames(11);

			// Ten completed jobs: every position is ten frames of its velocity (ten units a second) up.
			var position = (NativeArray<Vector3>)jobs.GetType().GetField("position", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(jobs);
			Assert.Equal(10 * 10 * Time.deltaTime, position[0].y, 3);
			Assert.Equal(position[0], position[position.Length - 1]);
			Assert.Equal(0, Engine.ErrorCount);
			UnityEngine.Object.Destroy(jobs.gameObject);
			UnityEngine.Object.Destroy(ray.gameObject);
			Engine.Frames(2);
		}

		[Fact]
		public void TheEffectPoolDemoLoadsChecksOutGrowsAndRecallsByPad()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			var demo = Create("EffectPoolTestDemoController, App", "EffectPoolTest");
			var checkedOut = new GameObject("CheckedOut").transform;
			TalkEventScene.Set(demo, "m_checkedOutEffectParent", checkedOut);
			demo.gameObject.SetActive(true);
			var pool = demo.transform;

			// Five of the table's second row and three of its third, loaded under the demo.
			Assert.True(TalkEventScene.Until(() => pool.childCount == 8, 300));
			Engine.Frames(5);

			// L1 checks out two of the edit effect; the left stick press recalls the oldest.
			TalkEventScene.Press("<Gamepad>/leftShoulder", 2);
			Assert.Equal(2, checkedOut.childCount);
			Assert.All(new[] { checkedOut.GetChild(0), checkedOut.GetChild(1) }, t => Assert.StartsWith("EFFECT_EFF_STEP_GRAY", t.name));
			TalkEventScene.Press("<Gamepad>/leftStickPress", 2);
			Assert.Equal(1, checkedOut.childCount);
			Assert.Equal(7, pool.childCount);

			// West grows the edit effect to six; up recalls every one.
			TalkEventScene.Press("<Gamepad>/buttonWest", 2);
			Assert.True(TalkEventScene.Until(() => pool.childCount == 8, 300));
			TalkEventScene.Press("<Gamepad>/dpad/up", 2);
			Assert.Equal(0, checkedOut.childCount);
			Assert.Equal(9, pool.childCount);
		}

		[Fact]
		public void TheMovieTestPopsUpTheLogoMovieOnAnyButtonAndClosesWhenItEnds()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			Engine.Frames(10);
			// The test scene: its panel with the fullscreen movie window, as in the logo scene.
			var root = TalkEventScene.Object("ManaTest", null);
			root.AddComponent<Canvas>();
			root.AddComponent<UnityEngine.UI.CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
			var mana = AppServices.ManaWindow(root.transform);
			var test = root.AddComponent<ManaTestController>();
			TalkEventScene.Set(test, "m_manaWindow", mana);
			mana.gameObject.SetActive(true);
			root.SetActive(true);
			Assert.True(TalkEventScene.Until(() => mana.IsCreated, 300));
			Engine.Frames(10);
			Assert.False(mana.IsOpen);

			// Any button pops the window up over the hidden help bar with the movie playing; it closes by itself at the end.
			var ui = PersistentUIControllerGF.ObjectInstance;
			Assert.True(ui.IsHelpBarVisible);
			UnityEngine.InputSystem.InputSystem.SetControl("<Gamepad>/buttonSouth", 1);
			Assert.True(TalkEventScene.Until(() => mana.IsOpen, 10));
			UnityEngine.InputSystem.InputSystem.SetControl("<Gamepad>/buttonSouth", 0);
			Assert.False(ui.IsHelpBarVisible);
			Assert.True(TalkEventScene.Until(() => !mana.IsOpen, 300));
			Assert.True(ui.IsHelpBarVisible);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void TheStageLoadingTestListsEveryStage()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			var root = TalkEventScene.Object("TestLoadStages", null);
			root.AddComponent<Canvas>();
			var sections = new GameObject("SelectStageSection");
			sections.transform.SetParent(root.transform, false);
			var loader = root.AddComponent<TestLoadStages>();
			TalkEventScene.Set(loader, "selectStageSectionObj", sections);
			root.SetActive(true);

			// The debug list of every stage row, in the table's order; the section picker stays hidden.
			Assert.True(TalkEventScene.Until(() => root.GetComponentInChildren<SimpleMenu>() != null, 60));
			var menu = root.GetComponentInChildren<SimpleMenu>();
			var list = menu.GetComponentInChildren<UnityEngine.UI.VerticalLayoutGroup>().transform;
			Engine.Frames(2);
			Assert.False(sections.activeSelf);
			Assert.Equal(new[] { "STAGE_0010" }, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, list.childCount), i => list.GetChild(i).GetComponentInChildren<TMPro.TextMeshProUGUI>().text)));
			Assert.False(menu.isEnd());

		}

		[Fact]
		public void TheActorTestSpawnsAPlayerUpInIdleThenASecondAndPutsTheSecondBackInTheCache()
		{
			BattleDamageTests.World();
			var players = ActorManager.Instance.CacheNum(global::App.DataTableActor.ID.PLAYER00);
			Create("App.actorTest, App", "ActorTest").gameObject.SetActive(true);

			// A fresh player, five units up and active, in idle.
			Assert.True(TalkEventScene.Until(() => WorldObjects.Instance.player != null && WorldObjects.Instance.player.isActiveAndEnabled, 120));
			var first = WorldObjects.Instance.player;
			Assert.Equal(5f, first.transform.position.y, 1);
			Assert.True(TalkEventScene.Until(() => first.actPlayback.activeActID == global::App.DataTableAct.ID.IDLE, 30));

			// 120 frames on, a second one is taken and activated; 600 frames later it goes back to the cache.
			global::App.ActorCartridge.Actor second = null;
			Assert.True(TalkEventScene.Until(() => (second = System.Linq.Enumerable.FirstOrDefault(UnityEngine.Object.FindObjectsOfType<global::App.ActorCartridge.Actor>(), a => a != first && a.actorID == global::App.DataTableActor.ID.PLAYER00)) != null && second.gameObject.activeSelf, 150));
			Assert.True(first.isActiveAndEnabled);
			Engine.Frames(550);
			Assert.True(second.gameObject.activeSelf);
			Assert.True(TalkEventScene.Until(() => !second.gameObject.activeSelf, 100));
			Assert.Equal(players + 1, ActorManager.Instance.CacheNum(global::App.DataTableActor.ID.PLAYER00));
			Assert.True(first.isActiveAndEnabled);
		}

		class Track : UnityEngine.Timeline.TrackAsset { }
		class Clip : UnityEngine.Playables.PlayableAsset
		{
			public override UnityEngine.Playables.Playable CreatePlayable(UnityEngine.Playables.PlayableGraph graph, GameObject owner) => UnityEngine.Playables.ScriptPlayable<Seen>.Create(graph);
		}
		class Seen : UnityEngine.Playables.PlayableBehaviour
		{
			internal static readonly System.Collections.Generic.HashSet<object> bound = new System.Collections.Generic.HashSet<object>();
			public override void ProcessFrame(UnityEngine.Playables.Playable playable, UnityEngine.Playables.FrameData info, object playerData) => bound.Add(playerData);
		}

		[Fact]
		public void TheBindTestBindsThePlayerBuddyAndParticleToTheirTracksAfterTwoSecondsAndPlaysTheTimeline()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			// The scene's timeline: a track per stream name, one second each.
			var timeline = ScriptableObject.CreateInstance<UnityEngine.Timeline.TimelineAsset>();
			var tracks = new System.Collections.Generic.List<UnityEngine.Timeline.TrackAsset>();
			foreach (var stream in new[] { "PlayerAnimationTrack", "BuddyAnimationTrack", "Particle" })
			{
				var track = ScriptableObject.CreateInstance<Track>();
				track.name = stream;
				var clip = new UnityEngine.Timeline.TimelineClip();
				TalkEventScene.Set(clip, "m_Duration", 1.0);
				TalkEventScene.Set(clip, "m_Asset", ScriptableObject.CreateInstance<Clip>());
				TalkEventScene.Set(track, "m_Clips", new System.Collections.Generic.List<UnityEngine.Timeline.TimelineClip> { clip });
				tracks.Add(track);
			}
			TalkEventScene.Set(timeline, "m_Tracks", tracks);
			var test = (bindTest)Create("bindTest, App", "BindTest");
			var director = test.gameObject.AddComponent<UnityEngine.Playables.PlayableDirector>();
			director.playableAsset = timeline;
			var player = new GameObject("Player").AddComponent<Animator>();
			var buddy = new GameObject("Buddy").AddComponent<Animator>();
			var particle = new GameObject("Particle").AddComponent<ParticleSystem>();
			TalkEventScene.Set(test, "player", player);
			TalkEventScene.Set(test, "buddy", buddy);
			TalkEventScene.Set(test, "particle", particle);
			TalkEventScene.Set(test, "director", director);
			Seen.bound.Clear();
			test.gameObject.SetActive(true);

			Engine.Frames((int)(1.9f / Time.deltaTime));
			Assert.Equal(UnityEngine.Playables.PlayState.Paused, director.state);
			Assert.True(TalkEventScene.Until(() => director.state == UnityEngine.Playables.PlayState.Playing, 20));
			Engine.Frames(2);
			Assert.Equal(new object[] { player, buddy, particle.gameObject }, Seen.bound);
			bool stopped = false;
			director.stopped += d => stopped = true;
			Assert.True(TalkEventScene.Until(() => stopped, (int)(1.1f / Time.deltaTime)));
		}

		[Fact]
		public void TheActionTestPausesOnStartRevivesTheDeadPlayerAndPutsTheFallenOneBack()
		{
			BattleDamageTests.World();
			var player = BattleDamageTests.Create(global::App.DataTableActor.ID.PLAYER00, new Vector3(1, 0, 2));
			var messages = new System.Collections.Generic.List<global::App.DataTableMessage.ID>();
			GameManager.Instance.Reciver().Subscribe(p => messages.Add(p.id));
			// The scene: its volume at the root and the test launcher.
			var volume = new GameObject("Volume").AddComponent<UnityEngine.Rendering.Volume>();
			volume.sharedProfile = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<UnityEngine.Rendering.VolumeProfile>("Stage/VOLUMEPROFILE_STAGE").Result;
			Create("ActionTestUIManager, App", "ActionTest").gameObject.SetActive(true);
			Assert.True(TalkEventScene.Until(() => BattleUIManager.Instance.battleController != null && TimeKeeper.Instance.pauseEnable, 300));
			Assert.Same(volume, GameManager.Instance.volume);
			Engine.Frames(10);

			// START pauses and opens the pause menu; Cancel closes it and play goes on.
			var pause = BattleUIManager.Instance.battleController.PauseUIController;
			TalkEventScene.Press("<Gamepad>/start", 2);
			Assert.True(TimeKeeper.Instance.isPause);
			Assert.True(TalkEventScene.Until(() => pause.IsOpen, 60));
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonEast", 2);
			Assert.True(TalkEventScene.Until(() => !TimeKeeper.Instance.isPause, 120));
			Assert.False(pause.IsOpen);

			// Dead: the revive confirm opens; its default (give up) sends Continue and refills HP.
			var hp = player.parameter.actorParameter.hp;
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;
			hp.t = 0;
			GameManager.Instance.Send(new GameManagerMessage.Packet(global::App.DataTableMessage.ID.InGame_PlayerDead));
			Assert.True(TalkEventScene.Until(() => ui.IsConfirmOpen, 60));
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonSouth", 2);
			Assert.True(TalkEventScene.Until(() => !ui.IsConfirmOpen, 60));
			Assert.Contains(global::App.DataTableMessage.ID.InGame_Continue, messages);
			Assert.Equal(1f, hp.ratio);
			// Again, yes (left of it): HP refilled in place, no Continue.
			messages.Clear();
			hp.t = 0;
			GameManager.Instance.Send(new GameManagerMessage.Packet(global::App.DataTableMessage.ID.InGame_PlayerDead));
			Assert.True(TalkEventScene.Until(() => ui.IsConfirmOpen, 60));
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/dpad/left", 2);
			TalkEventScene.Press("<Gamepad>/buttonSouth", 2);
			Assert.True(TalkEventScene.Until(() => !ui.IsConfirmOpen, 60));
			Assert.DoesNotContain(global::App.DataTableMessage.ID.InGame_Continue, messages);
			Assert.Equal(1f, hp.ratio);

			// Fallen: back to its first position with no velocity.
			player.transform.position = new Vector3(5, -40, 5);
			player.unityRigidbody.velocity = Vector3.down * 10;
			GameManager.Instance.Send(new GameManagerMessage.Packet(global::App.DataTableMessage.ID.InGame_PlayerFall, 0));
			Assert.Equal(new Vector3(1, 0, 2), player.transform.position);
			Assert.Equal(Vector3.zero, player.unityRigidbody.velocity);
		}

		[Fact]
		public void TheBattleUITestDrivesTheHudByPadUntilTheResult()
		{
			AppServices.BootFresh();
			SaveDataOrganizer.Instance.LoadSlotData(0);
			BattleDamageTests.Create(global::App.DataTableActor.ID.CAMERA, new Vector3(0, 2, -5));
			var player = BattleDamageTests.Create(global::App.DataTableActor.ID.PLAYER00, Vector3.zero);
			GameManager.Instance.PlayMissionID = global::App.DataTableMission.ID.MISSION_0003;
			// The scene: the stage's volume (as its header hands it over), the battle canvas and the test controller.
			GameManager.Instance.volume = new GameObject("Volume").AddComponent<UnityEngine.Rendering.Volume>();
			GameManager.Instance.volume.sharedProfile = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<UnityEngine.Rendering.VolumeProfile>("Stage/VOLUMEPROFILE_STAGE").Result;
			var canvas = UnityEngine.AddressableAssets.Addressables.InstantiateAsync("UI_BATTLEUICANVAS", null, false);
			Assert.True(TalkEventScene.Until(() => canvas.IsDone, 60));
			var test = (BattleUITestController)Create("BattleUITestController, App", "BattleUITest");
			test.gameObject.SetActive(true);
			Assert.True(TalkEventScene.Until(() => test.IsInit, 600));
			var root = canvas.Result.GetComponent<UXBRootUIController>();
			var hud = root.InGameUIController;
			var game = GameManager.Instance;
			Assert.Equal(0, game.MoneyInGame);
			Assert.Equal(600f, game.MissionRestTime);

			// Up adds the gold step (and says a line); Circle takes 10-20% of HP; right tracks the player on the boss gauge.
			TalkEventScene.Press("<Gamepad>/dpad/up", 2);
			Assert.Equal(1000, game.MoneyInGame);
			TalkEventScene.Press("<Gamepad>/buttonEast", 2);
			Assert.InRange(WorldObjects.Instance.playerParameterCollection.hp.ratio, 0.8f, 0.9f);
			TalkEventScene.Press("<Gamepad>/dpad/right", 2);
			Assert.True(hud.BossGroupPane.IsBossTracked(player));
			Assert.Equal(0, Engine.ErrorCount);

			// L1 puts the lock-on mark on the buddy; a second L1 lets it fade out.
			game.activeBuddy = global::App.BuddyType.A;
			BattleDamageTests.Create(global::App.DataTableActor.ID.BUDDY_A, new Vector3(2, 0, 0));
			TalkEventScene.Press("<Gamepad>/leftShoulder", 2);
			Assert.True(hud.LockOnMarkerPane.gameObject.activeSelf);
			TalkEventScene.Press("<Gamepad>/leftShoulder", 2);
			Assert.True(TalkEventScene.Until(() => !hud.LockOnMarkerPane.gameObject.activeSelf, 120));

			// Left says a random speaker's statement (left again while it shows takes it back): each speaker's shows in turn.
			var pane = hud.StatementDisplayPane;
			var text = pane.GetComponentInChildren<UXFormattedText>(true).Text;
			var lines = new[] { Line.TUMUGI_BATTLE17_0001, Line.IYO_BATTLE17_0001, Line.HAGANE_BATTLE17_0001, Line.KOMIMI_BATTLE17_0001, Line.B13_STA_0010_NOBU, Line.B23_STA_0020_SIN, Line.B33_STA_0010_KEN }
				.Select(global::App.DataTableExtensions.GetLocalizedText).ToArray();
			var said = new System.Collections.Generic.HashSet<string>();
			for (int i = 0; i < 200 && !said.SetEquals(lines); i++)
			{
				TalkEventScene.Press("<Gamepad>/dpad/left", 2);
				said.Add(text.text);
			}
			Assert.Equal(lines.OrderBy(l => l), said.OrderBy(l => l));
			Assert.Contains("タケダのセリフ", said);
			// L1 held with 2, then 1, turns the buddy's face joyful, then neutral again.
			UnityEngine.InputSystem.InputSystem.SetControl("<Gamepad>/leftShoulder", 1);
			TalkEventScene.Press("<Keyboard>/2", 2);
			TalkEventScene.Press("<Keyboard>/1", 2);
			UnityEngine.InputSystem.InputSystem.SetControl("<Gamepad>/leftShoulder", 0);
			Assert.Equal(0, Engine.ErrorCount);

			// Tab ends the game: the result shows in place of the HUD and the pad drives nothing more.
			TalkEventScene.Press("<Keyboard>/tab", 2);
			Assert.False(hud.gameObject.activeSelf);
			TalkEventScene.Press("<Gamepad>/dpad/right", 2);
			Assert.True(hud.BossGroupPane.IsBossTracked(player));
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
