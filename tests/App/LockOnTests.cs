using App;
using App.ActorCartridge;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.App
{
	// Lock-on: the pad's R3 reaches the player's brain through GFCInput; the in-game camera and the HUD's
	// lock-on marker follow WorldObjects.lockTarget.
	public class LockOnTests
	{
		static void R3() => TalkEventScene.Press("<Gamepad>/rightStickPress", 2);

		static InGameCamera.CameraType CameraNow() => WorldObjects.Instance.camera.GetComponent<InGameCamera>().activeCameraType;

		[Fact]
		public void R3LocksOnTheEnemyInRangeWithTheCameraAndMarkerAndR3OrItsDeathReleasesIt()
		{
			var marker = BattleHudTests.BuildCanvas().InGameUIController.LockOnMarkerPane;
			var player = WorldObjects.Instance.player;
			var enemy = BattleDamageTests.Create(DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, new Vector3(0, 0, 20), 180f);

			R3();
			Assert.Same(enemy, WorldObjects.Instance.lockTarget);
			Assert.True(TalkEventScene.Until(() => CameraNow() == InGameCamera.CameraType.LockOnCamera, 30));
			Assert.True(marker.gameObject.activeSelf);
			// the marker sits on the enemy's screen point
			var at = Camera.main.WorldToScreenPoint(enemy.transform.position);
			Assert.True(Vector2.Distance(marker.transform.position, at) < 2f, "marker " + marker.transform.position + " enemy " + at);

			// R3 again: released, the battle camera comes back and the marker fades out
			R3();
			Assert.Null(WorldObjects.Instance.lockTarget);
			Assert.True(TalkEventScene.Until(() => CameraNow() == InGameCamera.CameraType.BattleCamera, 30));
			Assert.True(TalkEventScene.Until(() => !marker.gameObject.activeSelf, 120));

			// locked again, the enemy dies of the player's hit: released
			R3();
			Assert.Same(enemy, WorldObjects.Instance.lockTarget);
			enemy.parameter.actorParameter.hp.t = 10f;
			TalkEventScene.Press("<Gamepad>/buttonWest");
			var collider = BattleDamageTests.ColliderOf(player, 10);
			Engine.RaiseTrigger("OnTriggerStay", enemy.physicsCollider, collider.GetComponent<Collider>());
			Assert.True(enemy.parameter.actorParameter.hp.IsZero());
			Engine.Frames(2);
			Assert.Null(WorldObjects.Instance.lockTarget);
			Assert.True(TalkEventScene.Until(() => CameraNow() == InGameCamera.CameraType.BattleCamera, 30));
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void R3LocksTheHigherPriorityEnemyBeyondANearerLowerOne()
		{
			BattleHudTests.BuildCanvas();
			BattleDamageTests.Create(DataTableActor.ID.ENEMY_ZAKO_0001_A_LV1, new Vector3(0, 0, 10), 180f);
			var chief = BattleDamageTests.Create(DataTableActor.ID.ENEMY_CHIEF_0001_A_LV1, new Vector3(5, 0, 20), 180f);
			chief.lockOnPriority = 1;

			R3();
			Assert.Same(chief, WorldObjects.Instance.lockTarget);
			Assert.Equal(0, Engine.ErrorCount);
		}

		[Fact]
		public void R3WithTheOnlyEnemyBeyondRangeLocksNothingAndALockedEnemyBeyondTheKeepRangeIsReleased()
		{
			BattleHudTests.BuildCanvas();
			var chief = BattleDamageTests.Create(DataTableActor.ID.ENEMY_CHIEF_0001_A_LV1, new Vector3(0, 0, 35), 180f);

			// beyond the start range (30 m): nothing
			R3();
			Assert.Null(WorldObjects.Instance.lockTarget);
			Engine.Frames(15);
			Assert.Equal(InGameCamera.CameraType.BattleCamera, CameraNow());

			// within it the chief is taken; carried beyond the keep range (80 m) it is let go
			chief.transform.position = new Vector3(0, 0, 25);
			R3();
			Assert.Same(chief, WorldObjects.Instance.lockTarget);
			chief.transform.position = new Vector3(0, 0, 90);
			Engine.Frames(2);
			Assert.Null(WorldObjects.Instance.lockTarget);
			Assert.True(TalkEventScene.Until(() => CameraNow() == InGameCamera.CameraType.BattleCamera, 30));
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
