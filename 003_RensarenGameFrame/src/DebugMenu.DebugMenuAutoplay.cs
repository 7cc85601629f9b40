/*
 * Holds two static autoplay switches, one for the whole game and one for mission 1, that other
 * code reads through the getters. Create builds a "自動プレイ" directory under the debug menu's appNode
 * with one toggle per switch. Each toggle callback first stores the new value and then raises the
 * matching change event. The ?. call skips the event while no listener has been assigned to it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Rensaren.GameFrame
{
	/// <summary>
	/// 自動プレイに対するデバッグメニュー各ノードを操作機能を提供する機能のバインド用クラス
	/// </summary>
	public static class DebugMenuAutoplay
	{
		/// <summary>
		/// ゲーム全体の自動プレイの有効状態
		/// </summary>
		private static bool s_bIsWholeGameAutoplayEnabled;
		/// <summary>
		/// 全体自動プレイの有効状態が変化した通知イベント
		/// </summary>
		private static UnityEvent<bool> s_wholeGameAutoplayChangedEvent;
		/// <summary>
		/// ミッション１の自動プレイの有効状態
		/// </summary>
		private static bool s_bIsMission1AutoplayEnabled;
		/// <summary>
		/// ミッション１の自動プレイの有効状態が変化した通知イベント
		/// </summary>
		private static UnityEvent<bool> s_mission1AutoplayChangedEvent;

		/// <summary>
		/// ゲーム全体の自動プレイが有効であるか否か
		/// </summary>
		public static bool IsWholeGameAutoplayEnabled
		{
			get
			{
				return s_bIsWholeGameAutoplayEnabled;
			}
		}

		/// <summary>
		/// ミッション１の自動プレイが有効であるか否か
		/// </summary>
		public static bool IsMission1AutoplayEnabled
		{
			get
			{
				return s_bIsMission1AutoplayEnabled;
			}
		}

		/// <summary>
		/// 自動プレイ操作のデバッグメニュー用ノードを構築する
		/// </summary>
		public static void Create()
		{
			DebugMenu debugMenu = GameFrame.GetDebugMenu();
			DebugMenuNodeDirectory dirNode = debugMenu.CreateDirectory(debugMenu.appNode, "自動プレイ");

			// The current flag is passed as the initial value, so the toggle starts in the same
			// state as the stored switch.
			debugMenu.CreateToggle(dirNode, "全ゲーム自動プレイ", (bool isEnabled) =>
			{
				s_bIsWholeGameAutoplayEnabled = isEnabled;
				s_wholeGameAutoplayChangedEvent?.Invoke(isEnabled);
			}, s_bIsWholeGameAutoplayEnabled);

			debugMenu.CreateToggle(dirNode, "ミッション１自動プレイ", (bool isEnabled) =>
			{
				s_bIsMission1AutoplayEnabled = isEnabled;
				s_mission1AutoplayChangedEvent?.Invoke(isEnabled);
			}, s_bIsMission1AutoplayEnabled);
		}
	}
}
