using System.Linq;
using App;
using App.Core;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Panel = ChapterHome.SubPanel;

namespace Rensaren.Tests.App
{
	// The camp's guides of a game over and of 1500 gold show in turn, each closed by pad, and the
	// camp top takes the pad after them (the album opens).
	public class CampGuideTests : AppServicesTestBase
	{
		// A save whose first mission is cleared (so the pause menu offers retire): mission 2 chosen in mission select, an
		// infantry enemy's blows take the player's HP to 0 (a wall at his back stops their knockback: a walk has no travel
		// here, so the enemy would not close in again); the game over retries the mission, whose pause menu's retire goes
		// back to the camp, which shows Advice3.
		[Fact]
		public void AfterAGameOverTheCampShowsAdvice3()
		{
			var home = CampTests.OpenCamp(save: () => SaveDataOrganizer.Instance.saveData.missionProgress.EnableMissionFlag(DataTableMission.ID.MISSION_0001, MissionProgress.MissionFlag.NormalCleared, true));
			Assert.Equal(EquipmentTests.Titles(DataTableText.ID.TutorialPage_Title_GuideAlbum, DataTableText.ID.TutorialPage_Title_WeaponSkill, DataTableText.ID.TutorialPage_Title_Onsen), EquipmentTests.ReadGuide());
			EquipmentTests.OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.Mission, Panel.MissionSelect);
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(Panel.MissionPreview), 300), "no preview");
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => SceneManager.GetActiveScene().name == "ChapterInGame", 600), SceneManager.GetActiveScene().name);
			Assert.Equal(DataTableMission.ID.MISSION_0002, GameManager.Instance.PlayMissionID);
			MissionScene.Build(() => {
				var wall = TalkEventScene.Object("Wall", null);
				wall.transform.position = new Vector3(1f, 1f, 1f);
				wall.AddComponent<BoxCollider>().size = new Vector3(10f, 2f, 1f);
				wall.SetActive(true);
				var at = MissionScene.Place("Enemy", DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, new Vector3(1f, 0f, 3.5f));
				at.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
				at.gameObject.SetActive(true);
			});
			Assert.True(TalkEventScene.Until(() => MissionScene.State() == MissionSystem.MISSION_STATE.MISSION, 1200), "state " + MissionScene.State());

			// each blow's attack collider touching the player (the engine's contact raised) takes its share of his HP
			var player = WorldObjects.Instance.player;
			var enemy = WorldObjects.Instance.enemyList.Single();
			for (int i = 0; i < 40 && MissionScene.State() == MissionSystem.MISSION_STATE.MISSION; i++)
			{
				var collider = BattleDamageTests.ColliderOf(enemy, 600);
				Assert.True(collider != null, "no blow; HP " + player.parameter.actorParameter.hp.t);
				Engine.RaiseTrigger("OnTriggerStay", player.physicsCollider, collider.GetComponent<Collider>());
				TalkEventScene.Until(() => !collider.gameObject.activeInHierarchy, 300);
			}
			Assert.Equal(MissionSystem.MISSION_STATE.LOSE, MissionScene.State());
			Assert.Equal(0f, player.parameter.actorParameter.hp.t);

			// the game over retries the mission; its pause menu's retire goes back to the camp
			Assert.True(TalkEventScene.Until(() => MissionScene.State() == MissionSystem.MISSION_STATE.MISSION, 3000), "state " + MissionScene.State());
			Engine.Frames(200);
			TalkEventScene.Press("<Gamepad>/start");
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/dpad/up");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => SceneManager.GetActiveScene().name == "ChapterHome", 1200), SceneManager.GetActiveScene().name);
			home = CampTests.EnterCamp();
			Assert.Equal(EquipmentTests.Titles(DataTableText.ID.TutorialPage_Title_Advice3), EquipmentTests.ReadGuide());
			EquipmentTests.OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.Album, Panel.Album);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// A save holding 1500 gold: the camp shows the reinforcing guide among its first visit's.
		[Fact]
		public void ACampWith1500GoldShowsTheReinforcingGuide()
		{
			var home = CampTests.OpenCamp(save: () => SaveDataOrganizer.Instance.saveData.playerBasic.money = 1500);
			Assert.Equal(EquipmentTests.Titles(DataTableText.ID.TutorialPage_Title_GuideAlbum, DataTableText.ID.TutorialPage_Title_GuideReinforcingWeapons, DataTableText.ID.TutorialPage_Title_Onsen), EquipmentTests.ReadGuide());
			EquipmentTests.OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.Album, Panel.Album);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
