using System.Collections.Generic;
using App;
using App.ActorCartridge;
using App.Core;
using StandIn;
using UniRx;
using UnityEngine;
using Xunit;

namespace Rensaren.Tests.App
{
	// Zones are scene objects, made by the test as the scene file would; the player's body
	// entering one is the engine's trigger message raised on the two colliders.
	public class ZoneEventTests
	{
		internal static Collider Zone(string name, DataTableMessage.ID id, string extraJson = null, MonoBehaviour arg00 = null)
		{
			var go = new GameObject(name);
			var box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			var zone = go.AddComponent<ZoneEvent>();
			JsonUtility.FromJsonOverwrite("{\"m_messageID\":" + (int)id + "}", zone);
			// an object reference from the scene file (the stand-in's JsonUtility takes values only)
			typeof(ZoneEvent).GetField("m_zoneEventArg00", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(zone, arg00);
			if (extraJson != null)
				JsonUtility.FromJsonOverwrite(extraJson, go.AddComponent<CameraDistanceSetting>());
			return box;
		}

		[Fact]
		public void ZonesEnteredSendTheirEventsSectionCameraDistanceAndFall()
		{
			var camera = BattleDamageTests.World(true).GetComponent<InGameCamera>();
			var player = BattleDamageTests.Create(DataTableActor.ID.PLAYER00, Vector3.zero);
			var sent = new List<GameManagerMessage.Packet>();
			GameManager.Instance.Reciver().Subscribe(p => sent.Add(p));

			// section change: the actor's section follows the zone's AcrossStageSection
			var sectionGo = new GameObject("Section3");
			var section = sectionGo.AddComponent<AcrossStageSection>();
			section.param = new AcrossStageSectionParameter { sectNo = 3 };
			Engine.RaiseTrigger("OnTriggerEnter", Zone("Across", DataTableMessage.ID.InGameEvent_AcrossStage, arg00: section), player.physicsCollider);
			Assert.Equal(3, player.worldObject.sectionNo);
			Assert.Contains(sent, p => p.id == DataTableMessage.ID.InGameEvent_AcrossStage && p.argInt == 3 && p.argReference1 == player);

			// camera distance: the in-game camera eases to the zone's distance over its time
			Engine.RaiseTrigger("OnTriggerEnter", Zone("Far", DataTableMessage.ID.InGame_SetCameraDistance,
				"{\"m_param\":{\"m_newDistance\":9.0,\"m_transitionDuration\":0.2}}"), player.physicsCollider);
			Engine.Frames(30);
			Assert.Equal(9f, camera.BattleCameraDistance, 3);

			// fall: the player's fall is announced for the mission to take its HP share and respawn
			Engine.RaiseTrigger("OnTriggerEnter", Zone("Pit", DataTableMessage.ID.InGame_PlayerFall), player.physicsCollider);
			Assert.Contains(sent, p => p.id == DataTableMessage.ID.InGame_PlayerFall);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
