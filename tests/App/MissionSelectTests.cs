using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using App;
using App.Core;
using StandIn;
using UnityEngine;
using Xunit;
using Mission = App.DataTableMission.ID;
using Flag = App.MissionProgress.MissionFlag;

namespace Rensaren.Tests.App
{
	// Issue 10, job 2 (mission select), part: the camp's mission list rows and its world map, each
	// panel on its own (the camp's master panel, ChapterHome, is not built here: its scene's
	// controllers, characters and sub-scene are not in the assets yet).
	public class MissionSelectTests : AppServicesTestBase
	{
		static Mission[] MainRows(UXHMissionSelectPanel panel)
		{
			var rows = new List<UXHMissionSelectPanel.ListDatum>();
			typeof(UXHMissionSelectPanel).GetMethod("BuildRowDataForContentType", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(panel, new object[] { UXHMissionSelectPanel.ContentType.Main, rows });
			return rows.Select(r => r.MissionID).ToArray();
		}

		[Fact]
		public void TheListShowsTheMainMissionsTheProgressOpensAndTheWorldMapShowsTheSelectedMissionsMap()
		{
			AppServices.BootFresh();
			var org = SaveDataOrganizer.Instance;
			org.LoadSlotData(0);
			Assert.True(TalkEventScene.Until(() => org.IsSlotDataLoaded, 300));

			// A fresh save: the first main mission is listed, the second waits for it to be cleared.
			var select = new GameObject("MissionSelect", typeof(RectTransform)).AddComponent<UXHMissionSelectPanel>();
			var main = MainRows(select);
			Assert.Contains(Mission.MISSION_0001, main);
			Assert.DoesNotContain(Mission.MISSION_0002, main);

			// Cleared on the initial difficulty, the next one is listed right after it (by order index).
			org.saveData.missionProgress.EnableMissionFlag(Mission.MISSION_0001, Flag.NormalCleared, true);
			main = MainRows(select);
			Assert.Equal(System.Array.IndexOf(main, Mission.MISSION_0001) + 1, System.Array.IndexOf(main, Mission.MISSION_0002));

			// The world map shows the map of the selected mission (the second is on the return map);
			// with no mission the first map shows.
			var map = new GameObject("WorldMap", typeof(RectTransform)).AddComponent<UXHWorldMapBackgroundPanel>();
			var outbound = new GameObject("Outbound");
			var back = new GameObject("Return");
			TalkEventScene.Set(map, "m_worldMapRootArray", new[] { outbound, back });
			map.RequestShowWorldMapForMission(Mission.MISSION_0002);
			Assert.Equal(DataTableWorldMap.ID.Return, map.SelectedWorldMapID);
			Assert.True(back.activeSelf);
			Assert.False(outbound.activeSelf);
			map.RequestShowWorldMapForMission(Mission.NONE);
			Assert.True(outbound.activeSelf);
			Assert.False(back.activeSelf);
			Assert.Equal(0, Engine.ErrorCount);
		}
	}
}
