using System.Collections.Generic;
using System.Linq;
using App;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;
using Still = App.DataTableTalkEventStill.ID;

namespace Rensaren.Tests.App
{
	// The album's fullscreen still window (a pop-up the camp's album panel loads
	// from its prefab), created with the stills the album lists; and the album's stills by pad from the camp.
	public class AlbumStillWindowTests : AppServicesTestBase
	{
		[Fact]
		public void AStillOpensMarkedViewedTheRingStepsToTheNextAndAnUnlistedStillIsRefused()
		{
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			org.LoadSlotData(1);
			Assert.True(TalkEventScene.Until(() => org.IsSlotDataLoaded, 300));

			// Loaded from its prefab by App's loader (inactive, as the album panel does), then created with
			// the album's stills.
			var loader = new ComponentInstanceSingleAssetLoader<UXHAlbumFullscreenImageWindow>();
			loader.LoadAssetAtAddress("UI_ALBUMFULLSCREENIMAGEWINDOW", null, false, true, true);
			Assert.True(TalkEventScene.Until(() => !loader.IsLoading, 120));
			var window = loader.Instance;
			window.Create(new List<Still> { Still.Still_000, Still.Still_001 });
			Engine.Frames(5);

			// Creating selects the first still without marking it viewed.
			var ui = org.saveData.uiData;
			Assert.Equal(Still.Still_000, window.SelectedStillID);
			Assert.False(ui.IsStillViewed(Still.Still_000));

			// Opened on the second still, that one is viewed; down steps round the ring to the first,
			// now viewed as the window is open.
			object result = null;
			bool closed = false;
			window.PopUpForStillID(Still.Still_001, r => { closed = true; result = r; });
			Assert.True(TalkEventScene.Until(() => window.State == UXCommonBase.eState.Showing, 120));
			Assert.Equal(Still.Still_001, window.SelectedStillID);
			Assert.True(ui.IsStillViewed(Still.Still_001));
			Assert.False(ui.IsStillViewed(Still.Still_000));
			TalkEventScene.Press("<Gamepad>/dpad/down");
			Assert.True(TalkEventScene.Until(() => window.SelectedStillID == Still.Still_000, 30));
			Assert.True(ui.IsStillViewed(Still.Still_000));

			// Cancel closes it with a negative answer.
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Assert.True(TalkEventScene.Until(() => closed, 120));
			Assert.Equal(UXSubmitCancelDialog.eSelection.Negative, result);
			Assert.False(window.IsOpen);
			Assert.Equal(0, Engine.ErrorCount);

			// A still the window does not list is refused: the callback answers at once, nothing opens.
			closed = false;
			window.PopUpForStillID(Still.Still_002, r => closed = true);
			Assert.True(closed);
			Engine.Frames(5);
			Assert.False(window.IsOpen);
			Assert.False(ui.IsStillViewed(Still.Still_002));
			Assert.Equal(1, Engine.ErrorCount);
		}

		// In the camp's album, R1 (the multi-content list's switch) lists the stills; an unlocked still
		// opens in the window, marked viewed in the save; a locked one is refused with an alert and stays unviewed.
		[Fact]
		public void TheAlbumSwitchesToTheStillsOpensAnUnlockedOneAndRefusesALockedOne()
		{
			var home = EquipmentTests.Camp();
			var save = SaveDataOrganizer.Instance.saveData;
			save.talkEventProgress.SetTalkEventWatched(DataTableTalkEvent.ID.Main00A);	// unlocks Still_000
			EquipmentTests.OpenFromTop(home, UXHCampTopPanel.MainButtonIndex.Album, ChapterHome.SubPanel.Album);
			var album = home.GetComponentInChildren<UXHAlbumPanel>();
			string[] Rows() => album.GetComponentsInChildren<UXJKSCommonListItem>().OrderBy(r => r.Index).Select(r => r.GetComponentInChildren<TMPro.TextMeshProUGUI>().text).ToArray();
			// The side pane shows the selected row's section and title, at open and after each switch.
			string Pane() => album.GetComponentsInChildren<UXHAlbumPaneBaseSection>().Single(s => s.IsActive).transform.Find("Title").GetComponent<TMPro.TextMeshProUGUI>().text;
			Engine.Frames(60);
			Assert.Equal(Rows()[0], Pane());
			TalkEventScene.Press("<Gamepad>/rightShoulder");
			Engine.Frames(30);
			Assert.Equal(new[] { "Still 000", "Locked Still" }, Rows().Take(2));
			Assert.Equal("Still 000", Pane());

			TalkEventScene.Press("<Gamepad>/buttonSouth");
			var window = album.FullscreenImageWindow;
			Assert.True(TalkEventScene.Until(() => window.State == UXCommonBase.eState.Showing, 120), "still not open");
			Assert.Equal(Still.Still_000, window.SelectedStillID);
			Assert.True(save.uiData.IsStillViewed(Still.Still_000));
			TalkEventScene.Press("<Gamepad>/buttonEast");
			Assert.True(TalkEventScene.Until(() => !window.IsOpen, 120));

			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/dpad/down");
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			var ui = PersistentUIControllerGF.Instance.PersistentUIController;
			Assert.True(TalkEventScene.Until(() => ui.IsAlertOpen, 120), "no alert");
			Assert.False(window.IsOpen);
			Assert.False(save.uiData.IsStillViewed(Still.Still_001));
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => !ui.IsAlertOpen, 120));
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/leftShoulder");
			Engine.Frames(30);
			Assert.Equal(Rows()[0], Pane());
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
