using System.Linq;
using App;
using App.Core;
using StandIn;
using Xunit;
using Skill = App.DataTableSkill.ID;

namespace Rensaren.Tests.App
{
	// The camp's skill board, opened by pad from the camp top,
	// lists each buddy's skills, shows a skill's unlock conditions in its detail pane, refuses a skill whose conditions
	// are not met, and unlocks it once they are (its talk events played, then its dialog); its Cancel writes the slot.
	public class SkillBoardTests : AppServicesTestBase
	{
		static TMPro.TextMeshProUGUI Text(UnityEngine.Component root, string path) => root.transform.Find(path).GetComponent<TMPro.TextMeshProUGUI>();

		// A buddy's board in order: its skills named for it, the trait and the ninja technique.
		static string[] Board(string buddy, string trait, string technique) =>
			new[] { "GoldDropsUp_", "SuperArmer_", "UnlockSubMission1_", "ShinobiGaugeMaxUp_", "UnlockSubMission2_", trait, "UnlockSubMission3_", "BondsOfAffection_", "UnlockSubMission4_", "ShinobiGaugeMaxUp2_", "UnlockSubMission5_", technique }
				.Select(s => s.EndsWith("_") ? s + buddy : s).ToArray();

		[Fact]
		public void TheBoardListsEachBuddysSkillsAndUnlocksThemWithTheirTalkEventsAndDialogs()
		{
			var home = EquipmentTests.Camp();
			var org = SaveDataOrganizer.Instance;
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;
			EquipmentTests.OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.SkillBoard, ChapterHome.SubPanel.SkillBoard);
			EquipmentTests.ReadGuide();
			var detail = home.CurrentPanel.GetComponentInChildren<UXHSkillBoardDetailPane>(true);

			// Each buddy's tab lists its twelve skills.
			var lists = home.SkillBoardListPanel.PerBuddyAffectionSkillIDListArray.Select(l => l.Select(s => s.ToString())).ToArray();
			Assert.Equal(Board("Iyo", "Nature_Iyo", "Kasodoraku1"), lists[(int)BuddyType.A]);
			Assert.Equal(Board("Hagane", "Personality_Hagane", "Kikisyorai1"), lists[(int)BuddyType.B]);
			Assert.Equal(Board("Komimi", "Trust_Komimi", "Fubukisenpu1"), lists[(int)BuddyType.C]);

			// Iyo's tab: the first skill waits on affection level 2 (Iyo is at 1): refused.
			Assert.Equal("イヨの親密度Lv2", Text(detail, "Incomplete/InProgress/Condition0/Explanation").text);
			Assert.Equal("1/2", Text(detail, "Incomplete/InProgress/Condition0/Progress").text);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			EquipmentTests.Ok();
			Assert.False(org.saveData.playerBasic.IsSkillOpen(Skill.GoldDropsUp_Iyo));
			// The second is locked until level 5.
			TalkEventScene.Press("<Gamepad>/dpad/down");
			Assert.Equal("5", Text(detail, "Incomplete/Locked/AffectionLevel").text);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Engine.Frames(30);
			Assert.False(ui.IsAnyDialogOpen);
			Assert.False(org.saveData.playerBasic.IsSkillOpen(Skill.SuperArmer_Iyo));

			// The unlock's talk events play through (by pad), then the camp comes back to the board, where the
			// skill's dialog shows.
			void Unlock(string dialog, params DataTableTalkEvent.ID[] talks)
			{
				TalkEventScene.Press("<Gamepad>/buttonSouth");
				foreach (var talk in talks)
				{
					Assert.True(TalkEventScene.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ChapterTalkEvent" && GameManager.Instance.TalkEvent.PlayID == talk, 1800), "no talk event " + talk);
					var chapter = MissionScene.PlayTalkEvent();
					Assert.True(TalkEventScene.Until(() => chapter == null, 1800), "talk event not over");
				}
				Assert.True(TalkEventScene.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ChapterHome", 1800), "not back home");
				home = CampTests.BuildHome(lateLoad: false);
				Assert.True(TalkEventScene.Until(() => home.IsAsyncInitComplete && home.CheckPanelActive(ChapterHome.SubPanel.SkillBoard), 900), "skill board not reopened");
				Assert.True(TalkEventScene.Until(() => ui.IsAlertOpen, 300), "no dialog");
				Assert.Contains(dialog, ui.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text));
				EquipmentTests.Ok();
			}

			// At level 6 (Hagane too), on the next visit (no guide, the cursor back on the board's button), the
			// first (a general unlock) plays its start and end talk events, and its dialog names Iyo and the skill.
			EquipmentTests.BackToTop(home);
			org.saveData.playerBasic.SetAffectionLevel(BuddyType.A, 6);
			org.saveData.playerBasic.SetAffectionLevel(BuddyType.B, 6);
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(ChapterHome.SubPanel.SkillBoard), 300), "skill board not open");
			Engine.Frames(60);
			Assert.Equal("6/2", Text(detail, "Incomplete/InProgress/Condition0/Progress").text);
			Unlock("イヨのお金アップを解放しました", DataTableTalkEvent.ID.Skill11A, DataTableTalkEvent.ID.Skill11C);

			// The third, the first sub mission's, plays Sub00A (no sub mission is open yet).
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/dpad/down");
			Unlock("イヨのUnlock Sub Mission 1 Iyoでサブミッションが解放されました", DataTableTalkEvent.ID.Sub00A);

			// Back at the top the slot holds both; mission select's sub tab (R1) lists the sub mission.
			EquipmentTests.BackToTop(home);
			Assert.True(org.CheckSaveDataInSlot(0).playerBasic.IsSkillOpen(Skill.GoldDropsUp_Iyo));
			Assert.True(org.CheckSaveDataInSlot(0).playerBasic.IsSkillOpen(Skill.UnlockSubMission1_Iyo));
			Engine.Frames(30);
			for (int i = UXHCampTopPanel.MainButtonIndex.SkillBoard; i > UXHCampTopPanel.MainButtonIndex.Mission; i--) TalkEventScene.Press("<Gamepad>/dpad/up");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(ChapterHome.SubPanel.MissionSelect), 300), "no mission select");
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/rightShoulder");
			Assert.Equal(DataTableMission.ID.SUBMISSION_A01, home.FocalMissionID);

			// With a sub mission open, Hagane's first (R1 on the board) shows its dialog, naming her, at once, answered by pad.
			EquipmentTests.BackToTop(home);
			EquipmentTests.OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.SkillBoard, ChapterHome.SubPanel.SkillBoard);
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/rightShoulder");
			TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => ui.IsAlertOpen, 60), "no dialog");
			Assert.Contains(ui.GetComponentsInChildren<TMPro.TextMeshProUGUI>(), t => t.text.StartsWith("ハガネの"));
			EquipmentTests.Ok();
			Assert.True(org.saveData.playerBasic.IsSkillOpen(Skill.UnlockSubMission1_Hagane));
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
