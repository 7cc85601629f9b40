using App;
using App.ActorCartridge;
using App.AIBuddy;
using App.AICore;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.App
{
	// Job 6 (buddies): the active buddy made by ActorManager from its prefab, its brain thinking beside the player.
	public class BuddyTests
	{
		[Fact]
		public void TheActiveBuddyFollowsThePlayer()
		{
			AppWorld.Boot();
			Assert.True(AppWorld.FramesUntilReady(600) > 0);
			SaveDataOrganizer.Instance.LoadSlotData(0);
			BattleDamageTests.Create(DataTableActor.ID.CAMERA, new Vector3(0, 2, -5));
			var player = BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			GameManager.Instance.activeBuddy = BuddyType.A;
			var buddy = BattleDamageTests.Create(DataTableActor.ID.BUDDY_A, new Vector3(6, 0, 0));
			var ai = Assert.IsType<AIBuddyA>(buddy.brain.brainClass);
			Assert.Same(buddy, WorldObjects.Instance.buddyA);

			Engine.Frames(60);
			Assert.Equal(ThinkMode.Trace, ai.thinkModeActive);
			// running for its place two metres behind the player (on the camera's ground axis), turned towards it
			Assert.Equal(DataTableAct.ID.MOVE, buddy.actPlayback.activeActID);
			var toPlace = (player.transform.position - 2f * AIBase.info.camraXZPlaneFoward - buddy.transform.position).normalized;
			Assert.True(Vector3.Dot(buddy.transform.forward, toPlace) > 0.95f, "faces " + buddy.transform.forward + " for " + toPlace);
			Assert.True(buddy.actPlayback.actParameter.z > 0.5f, "runs " + buddy.actPlayback.actParameter);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
