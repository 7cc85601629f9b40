using App;
using App.Core;
using StandIn;
using Xunit;
using Skill = App.DataTableSkill.ID;

namespace Rensaren.Tests.App
{
	// Issue 10, job 4 (skill board), issue 17: the camp's skill board, opened by pad from the camp top,
	// shows a skill's unlock conditions in its detail pane, refuses a skill whose conditions are not
	// met, and unlocks it once they are; its Cancel writes the slot.
	public class SkillBoardTests : AppServicesTestBase
	{
		static TMPro.TextMeshProUGUI Text(UnityEngine.Component root, string path) => root.transform.Find(path).GetComponent<TMPro.TextMeshProUGUI>();

		[Fact]
		public void ASkillUnlocksOnceItsConditionsAreMetAndIsSaved()
		{
			var home = EquipmentTests.Camp();
			var org = SaveDataOrganizer.Instance;
			EquipmentTests.OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.SkillBoard, ChapterHome.SubPanel.SkillBoard);
			EquipmentTests.ReadGuide();
			var detail = home.CurrentPanel.GetComponentInChildren<UXHSkillBoardDetailPane>(true);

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
			Assert.False(PersistentUIControllerGF.Instance.PersistentUIController.IsAnyDialogOpen);
			Assert.False(org.saveData.playerBasic.IsSkillOpen(Skill.SuperArmer_Iyo));

			// At level 2, on the next visit (no guide, the cursor back on the board's button), the
			// first unlocks.
			EquipmentTests.BackToTop(home);
			org.saveData.playerBasic.SetAffectionLevel(BuddyType.A, 2);
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(ChapterHome.SubPanel.SkillBoard), 300), "skill board not open");
			Engine.Frames(60);
			Assert.Equal("2/2", Text(detail, "Incomplete/InProgress/Condition0/Progress").text);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			EquipmentTests.Ok();
			EquipmentTests.BackToTop(home);
			Assert.True(org.CheckSaveDataInSlot(0).playerBasic.IsSkillOpen(Skill.GoldDropsUp_Iyo));
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
