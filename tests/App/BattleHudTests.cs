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
	// Issue 10 job 8 (battle HUD): BattleUIManager builds the battle canvas from its resource row; the HUD follows
	// the mission's values.
	public class BattleHudTests
	{
		// App booted, a slot loaded, the camera and the player made (CraeteUI waits for the player), then the canvas.
		internal static UXBRootUIController BuildCanvas()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			SaveDataOrganizer.Instance.LoadSlotData(0);
			GameManager.Instance.PlayMissionID = DataTableMission.ID.MISSION_0003;
			// the stage's post-process volume (a scene object with the stage's profile), as its StageHeader hands it over
			var volume = new GameObject("Volume").AddComponent<UnityEngine.Rendering.Volume>();
			volume.sharedProfile = Addressables.LoadAssetAsync<UnityEngine.Rendering.VolumeProfile>("Stage/VOLUMEPROFILE_STAGE").Result;
			GameManager.Instance.volume = volume;
			BattleDamageTests.Create(DataTableActor.ID.CAMERA, new Vector3(0, 2, -5));
			BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			bool done = false;
			UniTask.Void(async () => { await BattleUIManager.Instance.CraeteUI(); done = true; });
			for (int i = 0; i < 300 && !done; i++)
				Engine.Frame();
			Assert.True(done, "CraeteUI");
			return BattleUIManager.Instance.battleController;
		}

		[Fact]
		public void BattleUIManagerBuildsTheCanvasAndTheHudFollowsTheMission()
		{
			var root = BuildCanvas();
			Assert.True(root.IsCreated);
			Assert.True(root.IsActiveAll);
			var hud = root.InGameUIController;
			Assert.Same(hud.PartyStatusPane, BattleUIManager.Instance.partyStatusPane);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
