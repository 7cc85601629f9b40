using System.Collections.Generic;
using App;
using App.ActorCartridge;
using App.Core;
using Cysharp.Threading.Tasks;
using StandIn;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace Rensaren.Tests.App
{
	// Battle HUD: BattleUIManager builds the battle canvas from its resource row; the HUD follows
	// the mission's values.
	public class BattleHudTests
	{
		// App booted, a slot loaded, the stage's ground, the camera and the player made (CraeteUI waits for the player), then
		// the canvas. With buddyALocked, A is locked and B active before the canvas is built.
		internal static UXBRootUIController BuildCanvas(bool campOpen = false, bool stageVolume = true, bool buddyALocked = false)
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			SaveDataOrganizer.Instance.LoadSlotData(0);
			if (campOpen)
				SaveDataOrganizer.Instance.saveData.missionProgress.EnableMissionFlag(DataTableMission.ID.MISSION_0001, MissionProgress.MissionFlag.NormalCleared, true);
			if (buddyALocked)
			{
				GameManager.Instance.SetBuddyOpen(BuddyType.A, false);
				GameManager.Instance.activeBuddy = BuddyType.B;
			}
			GameManager.Instance.PlayMissionID = DataTableMission.ID.MISSION_0003;
			// the stage's post-process volume (a scene object with the stage's profile), as its StageHeader hands it over
			var volume = new GameObject("Volume").AddComponent<UnityEngine.Rendering.Volume>();
			volume.sharedProfile = Addressables.LoadAssetAsync<UnityEngine.Rendering.VolumeProfile>("Stage/VOLUMEPROFILE_STAGE").Result;
			GameManager.Instance.volume = stageVolume ? volume : null;
			MissionScene.Ground(Vector3.zero);
			BattleDamageTests.Create(DataTableActor.ID.CAMERA, new Vector3(0, 2, -5));
			BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			bool done = false;
			UniTask.Void(async () => { await BattleUIManager.Instance.CraeteUI(); done = true; });
			for (int i = 0; i < 300 && !done; i++)
				Engine.Frame();
			Assert.True(done, "CraeteUI");
			return BattleUIManager.Instance.battleController;
		}

		static T Part<T>(Component root, string name) where T : Component
		{
			foreach (var t in root.GetComponentsInChildren<Transform>(true))
				if (t.name == name) return t.GetComponent<T>();
			return null;
		}

		static string Text(Component root, string name) => Part<UXFormattedText>(root, name).Text.text;

		// The result's weapon page: in the engine its clip shows the weapon pane, which adds the weapon as it opens. The
		// stand-in plays no clips, so a test shows the pane while the page waits, as it raises the physics messages.
		internal static bool ShowWeaponPaneOnItsPage(Component root)
		{
			if (!Part<Animator>(root, "Result").GetCurrentAnimatorStateInfo(0).IsName("WeaponHelpIn")) return false;
			Part<Transform>(root, "ResultWeapon").gameObject.SetActive(true);
			return true;
		}

		[Fact]
		public void BattleUIManagerBuildsTheCanvasAndTheHudFollowsTheMission()
		{
			var root = BuildCanvas();
			Assert.True(root.IsCreated);
			Assert.True(root.IsActiveAll);
			var ui = BattleUIManager.Instance;
			var hud = root.InGameUIController;
			Assert.Same(hud.PartyStatusPane, ui.partyStatusPane);
			var gm = GameManager.Instance;
			var player = WorldObjects.Instance.player;

			// HP and SP gauges
			var hp = player.parameter.actorParameter.hp;
			hp.t = hp.max * 0.5f;
			Assert.Equal(0.5f, Part<UXGaugeImage>(root, "HPBasis").fillAmount, 3);
			var sp = player.parameter.playerParameter.specialSkillCharge;
			sp.t = sp.max * 0.25f;
			Assert.Equal(0.25f, Part<UXNormalizedFillGauge>(root, "SPFill").NormalizedFillAmount, 3);

			// gold rolls up to the mission's gold, the remaining time shows minutes and seconds
			gm.MoneyInGame += 1234;
			gm.MissionRestTime = 125.5f;
			Engine.Frames(90);
			Assert.Equal("1,234", Text(root, "GoldText"));
			Assert.Equal("02", Text(root, "Minutes"));
			Assert.Equal("05", Text(root, "Seconds"));

			// party status: the active buddy's bond gauge follows its attack gauge
			var bond = gm.BuddyAttackRatioParameter(gm.activeBuddy);
			bond.t = bond.max * 0.5f;
			var pane = System.Array.Find(root.GetComponentsInChildren<UXBBuddyStatusPane>(true), b => b.BuddyType == gm.activeBuddy);
			Assert.Equal(0.5f, pane.GetComponentInChildren<UXBBuddyBondGauge>(true).fillAmount, 3);

			// a tracked boss shows its name and HP; the player's hit on it takes its gauge and shows the damage number
			var boss = BattleDamageTests.Create(DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, new Vector3(0, 0, 1), 180f);
			ui.bossGroupPane.RequestTrackBoss(boss, "Boss");
			Assert.True(Part<Transform>(root, "Boss0").gameObject.activeSelf);
			Assert.Equal("Boss", Text(root, "Boss0Name"));
			Assert.True(player.actPlayback.RequestAct(DataTableAct.ID.ATTACK_LOW_00));
			var collider = BattleDamageTests.ColliderOf(player, 10);
			Engine.RaiseTrigger("OnTriggerStay", boss.physicsCollider, collider.GetComponent<Collider>());
			Assert.Equal(0.5f, Part<UXGaugeImage>(root, "Boss0Basis").fillAmount, 3);
			var shown = System.Array.Find(root.GetComponentsInChildren<UXBDamageDisplayElement>(true), d => d.IsInUse);
			Assert.Equal("15", shown.GetComponentInChildren<UXFormattedText>(true).Text.text);

			// continue icons
			hud.RequestShowContinueIconCount(2);
			Assert.Equal(2, System.Array.FindAll(root.GetComponentsInChildren<UXBContinueIconAnimator>(true), c => c.IsPlaying).Length);

			// buddy shortcuts: R2 held shows them in buddy mode, and the active buddy's button calls her in beside the player
			gm.activeBuddy = BuddyType.A;
			var buddy = BattleDamageTests.Create(DataTableActor.ID.BUDDY_A, new Vector3(6, 0, 0));
			UnityEngine.InputSystem.InputSystem.SetControl("<Gamepad>/rightTrigger", 1f);
			Engine.Frames(2);
			Assert.True(hud.BuddyActionShortcutPane.IsAnimatorEnabled);
			Assert.Equal(BuddyOrAction.Buddy, hud.BuddyActionShortcutPane.BuddyOrActionMode);
			TalkEventScene.Press("<Gamepad>/buttonWest");
			UnityEngine.InputSystem.InputSystem.SetControl("<Gamepad>/rightTrigger", 0f);
			Assert.Equal(1.5f, Vector3.Distance(buddy.transform.position, player.transform.position), 2);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// Buddy A, locked when the HUD is built, is unlocked in play: the buddy item pane and a party status pane for her show.
		[Fact]
		public void ABuddyUnlockedInPlayShowsHerItemAndStatusPanes()
		{
			var root = BuildCanvas(buddyALocked: true);
			var hud = root.InGameUIController;
			bool AShown() => System.Array.Exists(hud.PartyStatusPane.GetComponentsInChildren<UXBBuddyStatusPane>(true), b => b.IsActive && b.BuddyType == BuddyType.A);
			Engine.Frames(30);
			Assert.Equal((false, false), (hud.BuddyItemPane.IsActive, AShown()));
			GameManager.Instance.SetBuddyOpen(BuddyType.A, true);
			Engine.Frames(2);
			Assert.Equal((true, true), (hud.BuddyItemPane.IsActive, AShown()));
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void LowHpTurnsTheFaceToDangerAndWhileTheSkillRunsTheSpGaugeShowsItsTimer()
		{
			var root = BuildCanvas();
			var status = root.InGameUIController.PlayerStatusPane;
			var player = WorldObjects.Instance.player.parameter;
			var hp = player.actorParameter.hp;
			hp.t = hp.max * 0.3f;
			Assert.Equal(AppConsts.UI.eFacialExpression.DANGER, status.FacialExpression);
			hp.t = hp.max * 0.31f;
			Assert.Equal(AppConsts.UI.eFacialExpression.NORMAL, status.FacialExpression);

			// while the skill runs the gauge shows its timer, not the charge
			var fill = Part<UXNormalizedFillGauge>(root, "SPFill");
			var sp = player.playerParameter.specialSkillCharge;
			sp.Zero();
			player.playerParameter.specialSkillTimer.Initialize(10f);
			Assert.Equal(1f, fill.NormalizedFillAmount, 3);
			sp.t = sp.max * 0.5f;
			Assert.Equal(1f, fill.NormalizedFillAmount, 3);
			Engine.Frames(30);
			float timer = player.playerParameter.specialSkillTimer.ratio;
			Assert.InRange(timer, 0.5f, 0.99f);
			Assert.Equal(timer, fill.NormalizedFillAmount, 3);
			Assert.Equal(0, Engine.ErrorCount);
		}

		// The pause menu (as MissionSystem opens it on System_Pause) answers resume, retry and retire.
		[Fact]
		public void ThePauseMenuAnswersResumeRetryAndRetire()
		{
			var root = BuildCanvas();
			var answers = new List<UXBPauseMenuInternal.eEndpointAction>();
			void Open()
			{
				root.PauseUIController.Show(answers.Add);
				Engine.Frames(60);
				Assert.False(root.InGameUIController.IsVisible);
			}
			Open();
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Engine.Frames(60);
			// up from the first button wraps to the last: retry while the camp is locked, retire once it is open
			Open();
			TalkEventScene.Press("<Gamepad>/dpad/up");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Engine.Frames(60);
			Assert.Equal(new[] { UXBPauseMenuInternal.eEndpointAction.Nothing, UXBPauseMenuInternal.eEndpointAction.Retry }, answers.ToArray());
			Assert.True(root.InGameUIController.IsVisible);
			Assert.Equal(0, Engine.ErrorCount);
			root = BuildCanvas(campOpen: true);
			answers.Clear();
			Open();
			TalkEventScene.Press("<Gamepad>/dpad/up");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Engine.Frames(60);
			Assert.Equal(new[] { UXBPauseMenuInternal.eEndpointAction.Retire }, answers.ToArray());
			Assert.Equal(0, Engine.ErrorCount);
		}

		// The result records the clear, rolls the score, moves the mission's gold to the purse, and OK advances
		// it page by page to completion.
		[Fact]
		public void TheResultRecordsTheClearRollsTheScoreAndOkAdvancesItToCompletion()
		{
			var root = BuildCanvas();
			var gm = GameManager.Instance;
			gm.MissionDifficult = DataTableDifficulty.ID.Normal;
			gm.MoneyInGame = 1500;
			gm.MissionRestTime = 125f;
			gm.MissionGetWeaponId = DataTableWeapon.ID.MetumanoKen;
			int purse = gm.Money;
			bool complete = false;
			root.OnResultCompleteEvent.AddListener(() => complete = true);
			root.RequestSetGameMode(UXBRootUIController.GameMode.Result);
			Assert.Equal(purse + 1500, gm.Money);
			Assert.Equal(0, gm.MoneyInGame);
			Assert.NotEqual(DataTableRank.ID.NONE, SaveDataOrganizer.Instance.saveData.missionClearData.GetOverallRank(DataTableMission.ID.MISSION_0003, gm.MissionDifficult));
			Engine.Frames(120);
			Assert.Equal("02:05", Text(root, "ResultScore0Number"));
			Assert.Equal("1,500", Text(root, "ResultScore1Number"));
			// a weapon not yet owned gets its page before the end, and showing it adds the weapon
			bool weaponPage = false;
			for (int i = 0; i < 20 && !complete; i++) {
				TalkEventScene.Press("<Gamepad>/buttonSouth");
				Engine.Frames(30);
				weaponPage |= ShowWeaponPaneOnItsPage(root);
			}
			Assert.True(complete);
			Assert.True(weaponPage, "weapon page");
			Assert.NotNull(gm.GetWeapon(DataTableWeapon.ID.MetumanoKen));
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
