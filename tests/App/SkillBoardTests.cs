using App;
using App.Core;
using StandIn;
using Xunit;
using Skill = App.DataTableSkill.ID;

namespace Rensaren.Tests.App
{
	// Issue 10, job 4 (skill board): the camp's skill board panel shows a skill's unlock conditions
	// in its detail pane and checklist, refuses a skill whose conditions are not met, and saves an
	// unlocked one.
	public class SkillBoardTests : AppServicesTestBase
	{
		static TMPro.TextMeshProUGUI Text(UnityEngine.Component root, string path) => root.transform.Find(path).GetComponent<TMPro.TextMeshProUGUI>();

		[Fact]
		public void ASkillUnlocksOnceItsConditionsAreMetAndIsSaved()
		{
			var home = EquipmentTests.Camp();
			var org = SaveDataOrganizer.Instance;
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;
			var board = EquipmentTests.Panel<UXHSkillBoardListPanel>(home, ChapterHome.SubPanel.SkillBoard);
			var detail = board.GetComponentInChildren<UXHSkillBoardDetailPane>(true);
			UXHSkillBoardListPanel.ListDatum Row(int i) => (UXHSkillBoardListPanel.ListDatum)EquipmentTests.Call(board, "GetRowDatum", i);
			void Confirm(int i)
			{
				Row(i).OnSelected();
				EquipmentTests.Call(board, "OnItemConfirmed", i);
				Assert.True(TalkEventScene.Until(() => ui.IsAlertOpen, 60));
				Engine.Frames(30);
				TalkEventScene.Press("<Gamepad>/buttonSouth");
				Assert.True(TalkEventScene.Until(() => !ui.IsAnyDialogOpen, 60));
			}

			// Iyo's tab: the first skill waits on affection level 2 (Iyo is at 1), the second is
			// locked until level 5.
			Assert.Equal(Skill.GoldDropsUp_Iyo, Row(0).SkillID);
			Assert.Equal(AffectionSkillState.InProgress, Row(0).CachedAffectionSkillState);
			Assert.Equal(AffectionSkillState.Locked, Row(1).CachedAffectionSkillState);
			Row(1).OnSelected();
			Assert.Equal("5", Text(detail, "Incomplete/Locked/AffectionLevel").text);
			Row(0).OnSelected();
			Assert.Equal("イヨの親密度Lv2", Text(detail, "Incomplete/InProgress/Condition0/Explanation").text);
			Assert.Equal("1/2", Text(detail, "Incomplete/InProgress/Condition0/Progress").text);
			Assert.False(detail.IsReadyToUnlock);

			Confirm(0);	// refused
			Assert.False(org.saveData.playerBasic.IsSkillOpen(Skill.GoldDropsUp_Iyo));

			org.saveData.playerBasic.SetAffectionLevel(BuddyType.A, 2);
			Row(0).RequestRecalcAffectionSkillState();
			Row(1).OnSelected();
			Confirm(0);
			Assert.True(org.saveData.playerBasic.IsSkillOpen(Skill.GoldDropsUp_Iyo));
			Assert.Equal(AffectionSkillState.Complete, Row(0).CachedAffectionSkillState);

			org.RequestFlushLoadedSlotData();
			Engine.Frames(30);
			AppServices.Restart();
			SaveDataOrganizer.Instance.LoadSlotData(0);
			Assert.True(TalkEventScene.Until(() => SaveDataOrganizer.Instance.IsSlotDataLoaded, 300));
			Assert.True(SaveDataOrganizer.Instance.saveData.playerBasic.IsSkillOpen(Skill.GoldDropsUp_Iyo));
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
