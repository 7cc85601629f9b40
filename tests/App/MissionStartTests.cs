using System.Reflection;
using App;
using App.Core;
using StandIn;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Xunit;
using GF = Rensaren.GameFrame.GameFrame;

namespace Rensaren.Tests.App
{
	// Mission start: GameManager's mission sequence requests ChapterInGame; its launcher, created
	// in the loaded (empty) chapter scene as the engine would from the scene file, runs MissionInitialize over the
	// mission's stage and layout; the layout's player start (a scene object of the layout) is created by the test.
	static class MissionScene
	{
		internal static MissionSystem.MISSION_STATE State()
		{
			var f = typeof(MissionSystem).GetField("state", BindingFlags.Instance | BindingFlags.NonPublic);
			return (MissionSystem.MISSION_STATE)f.GetValue(MissionSystem.Instance);
		}

		// Boots with no save data, loads slot 0, starts the mission's scene progress sequence (playing its pre-mission talk event) and builds the chapter's launcher
		// and the layout's player start; returns once the mission's start sequence has been entered.
		internal static void Start(DataTableMission.ID missionID, System.Action layout = null)
		{
			AppServices.BootFresh();
			Engine.Frames(10);
			SaveDataOrganizer.Instance.LoadSlotData(0);

			GameManager.Instance.CreateMissionSceneProgressSequence(missionID, DataTableDifficulty.ID.Normal);
			GameManager.Instance.AdvanceSceneProgress(null);
			// a pre-mission talk event (the mission never cleared) plays first, on autoplay, then hands on to the mission
			Assert.True(TalkEventScene.Until(() => SceneManager.GetActiveScene().name is "ChapterInGame" or "ChapterTalkEvent", 600));
			if (SceneManager.GetActiveScene().name == "ChapterTalkEvent") PlayTalkEvent();
			Assert.True(TalkEventScene.Until(() => SceneManager.GetActiveScene().name == "ChapterInGame", 1800));
			Assert.Equal(missionID, GameManager.Instance.PlayMissionID);
			Build(layout);
		}

		// The loaded ChapterInGame's launcher, the stage's header and start camera and the layout's player start (and
		// the caller's layout objects), as the engine would build them from the scene files.
		internal static void Build(System.Action layout)
		{
			// the chapter scene's launcher
			var root = TalkEventScene.Object("InGame", null);
			// (ChapterInGame is internal to App)
			root.AddComponent(typeof(GameManager).Assembly.GetType("ChapterInGame", true));
			root.SetActive(true);

			// the stage's base scene becomes the active one; the layout's player start is placed in it
			Assert.True(TalkEventScene.Until(() => SceneManager.GetActiveScene().name == "STG_0010_BASE", 600));
			Ground(Vector3.zero);
			Place("PlayerStart", DataTableActor.ID.PLAYER00, new Vector3(1f, 0f, 2f)).gameObject.SetActive(true);
			// the stage's header (its post-process volume) and start camera
			var header = TalkEventScene.Object("StageHeader", null);
			var volume = header.AddComponent<Volume>();
			volume.sharedProfile = Addressables.LoadAssetAsync<VolumeProfile>("Stage/VOLUMEPROFILE_STAGE").Result;
			header.AddComponent<StageHeader>().volume = volume;
			header.SetActive(true);
			var startCamera = TalkEventScene.Object("StartCamera", null);
			startCamera.AddComponent<StageStartCamera2>();
			startCamera.SetActive(true);
			layout?.Invoke();
		}

		// The stage's ground (a scene object of the stage): a box on the default layer, which App's ground and slide casts
		// take, its top at the given point, with its StepMaterial.
		internal static void Ground(Vector3 top, float size = 200f)
		{
			var go = TalkEventScene.Object("Ground", null);
			go.transform.position = top + Vector3.down * 0.5f;
			go.AddComponent<BoxCollider>().size = new Vector3(size, 1f, size);
			TalkEventScene.Set(go.AddComponent<StepMaterial>(), "m_colliderStepMaterial", DataTableStageGroundType.ID.Soil);
			go.SetActive(true);
		}

		// The sequence's talk event scene, built as the engine would, played through on autoplay (pad).
		internal static ChapterTalkEvent PlayTalkEvent()
		{
			var chapter = TalkEventScene.Build();
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/buttonNorth");
			return chapter;
		}

		// The mission script's win; OK pages through the result until the sequence goes on to the next scene.
		internal static void Clear(string next)
		{
			GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.InGame_MissionClear, 0));
			Assert.True(TalkEventScene.Until(() => State() == MissionSystem.MISSION_STATE.RESULT_AFTER, 3000), "state " + State());
			for (int i = 0; i < 40 && SceneManager.GetActiveScene().name != next; i++) { TalkEventScene.Press("<Gamepad>/buttonSouth"); Engine.Frames(30); }
			Assert.Equal(next, SceneManager.GetActiveScene().name);
		}

		// A layout object that places an actor at the mission's start, inactive: the caller adds its layout parameters, then activates it.
		internal static MissionActorPositioning Place(string name, DataTableActor.ID actorID, Vector3 position)
		{
			var positioning = TalkEventScene.Object(name, null).AddComponent<MissionActorPositioning>();
			positioning.transform.position = position;
			positioning.SetActorID(actorID);
			positioning.SetInitSet(true);
			return positioning;
		}

		// The layout's mission header (a scene object of the layout), giving the mission its script.
		internal static void Header(string scriptKey)
		{
			var header = TalkEventScene.Object("MissionHeader", null);
			var headerType = typeof(GameManager).Assembly.GetType("MissionHeader", true);
			headerType.GetField("missionScript").SetValue(header.AddComponent(headerType), Addressables.LoadAssetAsync<MissionScriptableObject>(scriptKey).Result);
			header.SetActive(true);
		}

		// Starts the mission (MISSION_0003 unless named) as above (layout: more of the layout's objects, placed with the
		// player start), lets the stage title, the start cut-in and the telop play out and returns once the state is MISSION.
		internal static void StartMission(System.Action layout = null, DataTableMission.ID missionID = DataTableMission.ID.MISSION_0003)
		{
			Start(missionID, layout);
			Assert.True(TalkEventScene.Until(() => State() == MissionSystem.MISSION_STATE.MISSION, 1200), "state " + State());
			Engine.Frames(60);
		}
	}

	public class MissionStartTests : AppServicesTestBase
	{
		// The sequence reaches ChapterInGame, whose MissionInitialize loads the tables, camera, buddies, stage, layout (the
		// player at its start, a preset enemy) and builds the battle canvas; the start (stage title, the start
		// cut-in, telop) ends in MISSION with the player and the active buddy out and the mission's input on.
		[Fact]
		public void TheMissionSequenceLoadsStageLayoutPlayerAndBuddyAndItsStartEndsInMission()
		{
			MissionScene.StartMission(() => {
				MissionScene.Place("Enemy", DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, new Vector3(3f, 0f, 8f)).gameObject.SetActive(true);
			});
			var world = WorldObjects.Instance;
			Assert.NotNull(world.player);
			Assert.NotNull(world.camera);
			Assert.NotNull(world.buddyA);
			Assert.True(world.player.IsActive());
			Assert.True(world.buddyA.gameObject.activeSelf);
			Assert.Equal(new Vector3(1f, 0f, 2f), world.player.transform.position);
			Assert.True(GameManager.Instance.UseInMissionInputBindings);
			var enemy = Assert.Single(world.enemyList);
			Assert.Equal(DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, enemy.actorID);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
