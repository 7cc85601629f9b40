using App;
using App.ActorCartridge;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.App
{
	// Job 10 (camera): InGame_SwitchCamera blends the in-game camera to the requested controller over the given time.
	public class InGameCameraTests
	{
		[Fact]
		public void SwitchCameraBlendsToTheRequestedControllerOverItsDuration()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			SaveDataOrganizer.Instance.LoadSlotData(0);
			TimeKeeper.Instance.pauseEnable = true;
			var cameraActor = BattleDamageTests.Create(DataTableActor.ID.CAMERA, new Vector3(0, 2, -5));
			BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			var camera = cameraActor.GetComponent<InGameCamera>();
			Assert.Equal(InGameCamera.CameraType.BattleCamera, camera.activeCameraType);

			GameManager.Instance.Send(new GameManagerMessage.Packet(DataTableMessage.ID.InGame_SwitchCamera,
				(int)InGameCamera.CameraType.DeadCamera, new Vector3(0.5f, 0f, 0f)));
			Engine.Frames(10);
			Assert.Equal(InGameCamera.CameraType.BattleCamera, camera.activeCameraType);
			Assert.Equal(InGameCamera.CameraType.DeadCamera, camera.nextCameraType);
			Engine.Frames(30);
			Assert.Equal(InGameCamera.CameraType.DeadCamera, camera.activeCameraType);
			Assert.Equal(InGameCamera.CameraType.None, camera.nextCameraType);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
