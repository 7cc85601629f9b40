using App;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;
using Panel = ChapterHome.SubPanel;

namespace Rensaren.Tests.App
{
	// A watched talk event chosen in the camp's album replays and the returning
	// camp reopens the album on it.
	public class AlbumTalkReplayTests : AppServicesTestBase
	{
		[Fact]
		public void AWatchedTalkEventChosenInTheAlbumReplaysAndTheCampReopensTheAlbumOnIt()
		{
			var home = EquipmentTests.Camp();	// past the first visit's guide
			SaveDataOrganizer.Instance.saveData.talkEventProgress.SetTalkEventWatched(DataTableTalkEvent.ID.Main00A);
			SaveDataOrganizer.Instance.saveData.talkEventProgress.SetTalkEventWatched(DataTableTalkEvent.ID.Main01A);

			// Album, from the camp top: the watched events are listed; choosing the second plays it as a talk event chapter.
			EquipmentTests.OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.Album, Panel.Album);
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ChapterTalkEvent", 600), "no talk event");
			Assert.Equal(DataTableTalkEvent.ID.Main01A, GameManager.Instance.TalkEvent.PlayID);

			// The talk event plays (on autoplay) to its end; the sequence goes back to the camp to reopen the album on it.
			TalkEventScene.Build();
			Engine.Frames(60);
			TalkEventScene.Press("<Gamepad>/buttonNorth");
			Assert.True(TalkEventScene.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ChapterHome", 1800), "not back home");
			Assert.Equal(ChapterHome.EntryStateId.ReturnFromAlbumTalkEvent, ChapterHome.EntryState);

			// The returning camp, its panels present from the scene, reopens the album with the event's row (row 1) selected.
			home = CampTests.BuildHome(lateLoad: false);
			Assert.True(TalkEventScene.Until(() => home.IsAsyncInitComplete && home.CheckPanelActive(Panel.Album), 900), "album not reopened");
			Engine.Frames(60);
			var selected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
			Assert.Equal(1, selected.GetComponent<UXListItem>().Index);
			// the reopened album takes the pad: Cancel comes back to the camp top
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Assert.True(TalkEventScene.Until(() => home.IsInCampTop, 300), "not back at the top");
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
