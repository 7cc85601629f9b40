/*
 * Adds cheat entries to the in-game debug menu. One button sends a mission-clear message and three
 * set the cumulative defeat count just below each defeat trophy's target. Four buttons warp to
 * revive points 0 to 3, and a debug-camera toggle is added only when a keyboard is present.
 */
using System.Diagnostics;
using App;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace Rensaren.GameFrame {
	
	public static class DebugMenuInGame
	{
		/// <summary>
		/// Calls are removed unless SAMPLE_DEBUGLOG_ON is defined; the body is empty.
		/// </summary>
		[Conditional("SAMPLE_DEBUGLOG_ON")]
		static void Log(string format)
		{
		}

		/// <summary>
		/// Calls to Create are removed from builds that do not define RENSAREN_DEBUG_MENU.
		/// </summary>
		[Conditional("RENSAREN_DEBUG_MENU")]
		public static void Create()
		{
			var dbmenu = GameFrame.GetDebugMenu();
			var node = dbmenu.sceneNode;

			// ミッションクリア.
			dbmenu.CreateButton(node, "ミッションクリア", (obj) =>
			{
                CartridgeBase<App.Core.GameManager>.Instance.Send(
					new App.Core.GameManagerMessage.Packet(
							App.DataTableMessage.ID.Mission_Clear
					)
				);
				dbmenu.CloseButtonDown();
			});

			// トロフィー達成のための討伐数の強制設定メニュー項目を作成
			App.DataTableTrophy.ID[] conditionValueTrophyArray = new App.DataTableTrophy.ID[]
			{
				App.DataTableTrophy.ID.DefeatXEnemiesLow,
				App.DataTableTrophy.ID.DefeatXEnemiesMedium,
				App.DataTableTrophy.ID.DefeatXEnemiesHigh
			};
			var trophyTable = CartridgeBase<App.Core.DataTable>.Instance.GetTable<App.DataTableTrophy>();
			for (int i = 0; i < conditionValueTrophyArray.Length; ++i)
			{
				int required = trophyTable.Data(conditionValueTrophyArray[i]).progressiveToBinaryTargetValue;
				// Sets the count five below the target, but at least 1. For example, a target of
				// 20 gives 15, and a target of 3 gives Clamp(-2, 1, 3) = 1.
				int nDebugFunctionSetCount = Mathf.Clamp(required - 5, 1, required);

				string strButtonLabel = string.Format("討伐数を{0}体に強制的に設定", nDebugFunctionSetCount);
				dbmenu.CreateButton(node, strButtonLabel, (o) =>
				{
					// Each button captures its own count, because the variable is declared inside
					// the loop.
					CartridgeBase<App.Core.SaveDataOrganizer>.Instance.saveData.cumulativeInformation.Set(App.DataTableCumulativeType.ID.NumberOfDefeats, nDebugFunctionSetCount);
				});
			}

			// 復帰ポイントへのワープメニュー
			var reviveIDs = new int[] {0,1,2,3};
			for(int i = 0; i < 4; i ++){
				// Copying into a loop-local lets each lambda keep its own ID instead of the shared
				// i, which would read 4 when clicked.
				int no = reviveIDs[i];
				dbmenu.CreateButton(node, string.Format("復帰ポイントへワープ {0}", i + 1), 
					(obj) => {
						MissionUnitility.WarpRevivePoint(no);
						dbmenu.CloseButtonDown();
					}
				);
			}

			if(Keyboard.current != null) {
				// デバッグカメラオンオフ切り替え.
				dbmenu.CreateToggle(node, "デバッグカメラオン/オフ", (b) => {
					// Returns early when the state already matches, so no duplicate camera-switch
					// message is sent.
					if(InGameCameraControllerDebugCamera.IsDebugCamera == b) return;
					InGameCameraControllerDebugCamera.IsDebugCamera = b;

					var p = new App.Core.GameManagerMessage.Packet(
										App.DataTableMessage.ID.InGame_SwitchCamera,
										1,
										Vector3.zero);
					// Turning the camera on overwrites argInt with 10; turning it off leaves the
					// value set by the constructor.
					if(b) p.argInt = 10;
					CartridgeBase<App.Core.GameManager>.Instance.Send(p);
				}, false);
			}
		}
	}
}
