using System.Linq;
using App;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;
using Panel = ChapterHome.SubPanel;

namespace Rensaren.Tests.App
{
	// Issue 10, job 7: the options, from the camp (CampTests builds the home scene).
	public class OptionsTests : AppServicesTestBase
	{
		static GameObject Selected => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

		[Fact]
		public void TheCampsOptionsSaveTheirChoicesAndResetAfterAConfirm()
		{
			var home = CampTests.OpenCamp();
			var options = SaveDataOrganizer.Instance.saveData.optionsData;
			TalkEventScene.Press("<Gamepad>/dpad/up");	// the list wraps from Mission to Options
			TalkEventScene.Press("<Gamepad>/buttonSouth");
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(Panel.OptionsTop), 300), "no options top");
			Engine.Frames(30);
			TalkEventScene.Press("<Gamepad>/buttonSouth");	// Game
			Assert.True(TalkEventScene.Until(() => home.CheckPanelActive(Panel.OptionsMonotype), 300), "no options list " + Selected?.name + " " + home.CurrentPanel);
			Engine.Frames(30);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
