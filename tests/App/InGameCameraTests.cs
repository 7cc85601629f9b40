using App;
using App.ActorCartridge;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.App
{
	// Camera: InGame_SwitchCamera blends the in-game camera to the requested controller over the given time;
	// the stage's start camera (a scene object, made here as the scene file would) eases between its two marks.
	public class InGameCameraTests
	{
		[Fact]
		public void SwitchCameraBlendsToTheRequestedControllerOverItsDuration()
		{
			var cameraActor = BattleDamageTests.World(true);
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

		[Fact]
		public void TheStartCameraEasesFromItsFirstMarkToItsSecond()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			var marks = new GameObject("StartCameraMarks").transform;
			var from = new GameObject("From").transform;
			from.SetParent(marks, false);
			from.SetPositionAndRotation(new Vector3(0, 5, -10), Quaternion.Euler(20, 0, 0));
			var to = new GameObject("To").transform;
			to.SetParent(marks, false);
			to.SetPositionAndRotation(new Vector3(10, 5, -10), Quaternion.Euler(20, 90, 0));
			var go = TalkEventScene.Object("StageStartCamera", null);
			var startCamera = go.AddComponent<StageStartCamera2>();
			TalkEventScene.Set(startCamera, "pointStartCameraPosition", marks.gameObject);
			JsonUtility.FromJsonOverwrite("{\"easeTime\":30.0}", startCamera);
			go.SetActive(true);
			// it waits hidden until the mission's start sequence turns it on
			Assert.Same(startCamera, StageStartCamera2.Instance);
			Assert.False(go.activeSelf);

			StageStartCamera2.Instance.SetActive(true);
			Engine.Frames(10);
			// 30 frames of easing (0.9 s): eased in, behind a linear sweep; the marks are hidden
			Assert.InRange(go.transform.position.x, 0.01f, 1.5f);
			Assert.False(from.gameObject.activeSelf || to.gameObject.activeSelf);
			Engine.Frames(50);
			Assert.Equal(0f, (go.transform.position - to.position).magnitude, 3);
			Assert.True(Quaternion.Angle(go.transform.rotation, to.rotation) < 0.1f);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
