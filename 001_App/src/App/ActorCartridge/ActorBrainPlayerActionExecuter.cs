/*
 * Holds the per-buddy executers for buddy action mode. SetInBuddyAction picks one by the active
 * buddy and calls OnInitialize. buddyAction calls OnUpdate every fixed step while IsInBuddyAction
 * holds. Leaving the mode, whether from inside an executer or from the brain, calls OnExit, which
 * restores the battle camera and the trigger-pane flags. Each executer uses a two-phase
 * StateMachine. Phase00 sends its camera switch and shows its guide once, and Phase01 just waits
 * while input is handled. Each update ends with brain.moveAction, so the player can keep moving.
 * The executers are built once and reused, so OnInitialize resets their state machines.
 */
using DataTableBuddy = App.DataTableBuddy;
using DataTableMessage = App.DataTableMessage;
using DataTableBuddyItem = App.DataTableBuddyItem;
using DataTableSE = App.DataTableSE;


using App.AIBuddy;
using App.Core;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using UnityEngine;


namespace App.ActorCartridge {
	public partial class ActorBrainPlayer : IActorBrain {

		abstract class BuddyActionExecuterBase {
			/// <summary>
			/// Set on each OnInitialize, and used to reach the brain's input, moveAction and
			/// SetInBuddyAction.
			/// </summary>
			protected ActorBrainPlayer brain { get; set; }

			public virtual void OnInitialize(ActorBrainPlayer brain) {
				this.brain = brain;
			}
			public virtual void OnUpdate(float deltaTime) { }
			public virtual void OnExit() { }
			/// <summary>
			/// Read by buddyActionPreGuid to hide the lift guide while an action is running.
			/// </summary>
			public abstract bool IsExecuting { get; }
		}

		sealed class BuddyActionExecuterA : BuddyActionExecuterBase {
			private enum PhaseState {
				Phase00,
				Phase01,
				None = -1,
			}

			/// <summary>
			/// Starts in Phase00 and restarts the guide for the current item. It also sets both
			/// trigger-pane flags, so the item can be used right away.
			/// </summary>
			public override void OnInitialize(ActorBrainPlayer brain) {
				base.OnInitialize(brain);
				m_localState.ReInitialize();
				m_localState.Request((int)PhaseState.Phase00);

				// 作れるアクション
				var itemID = GameManager.Instance.ActiveBuddyItem;

				guide = GuideManager.Instance.GetBuddyAGuide(itemID);

				guide.Restart();
				BattleUIManager.Instance.buddyActionTriggerPane.CanExecuteBuddyAction = true;
				BattleUIManager.Instance.buddyActionTriggerPane.IsBuddyActionMode = true;
			}
			private Rensaren.Core.StateMachine m_localState = new Rensaren.Core.StateMachine((int)PhaseState.None);
			/// <summary>
			/// A separate repeat timer, decremented in innerUpdate, so a held L1 or R1 steps items
			/// every third of a second.
			/// </summary>
			const float kButtonRepeat = 0.33333333f;
			/// <summary>
			/// ボタンリピートの時間
			/// </summary>
			float buttonRepeatTimer = 0;
			GuideBuddyAAction guide;
			public override void OnUpdate(float deltaTime) {
				base.OnUpdate(deltaTime);
				m_localState.Update(deltaTime);

				innerUpdate(deltaTime);
			}
			public override void OnExit() {
				base.OnExit();
				innerExit();

				BattleUIManager.Instance.buddyActionTriggerPane.CanExecuteBuddyAction = false;
				BattleUIManager.Instance.buddyActionTriggerPane.IsBuddyActionMode = false;
			}

			/// <summary>
			/// A state of -1 (None) means not executing, and any requested phase means executing.
			/// </summary>
			public override bool IsExecuting => (-1 != m_localState.activeState);

			/// <summary>
			/// Leaves at once if the active buddy changed, or if L3 is neither held nor released
			/// this step. The release step therefore still reaches the branch that uses the item.
			/// </summary>
			void innerUpdate(float deltaTime) {
				// アクションに出しているバディが変わったら切る
				var gm = GameManager.Instance;
				if (gm.activeBuddy != BuddyType.A) {
					brain.SetInBuddyAction(false);
					return;
				}

				// アクション終了キー
				if (!brain.input.ButtonRelease(kBuddyActionButton) && !brain.input.Button(kBuddyActionButton)) {
					brain.SetInBuddyAction(false);
					return;
				}

				switch ((PhaseState)m_localState.activeState) {
					case PhaseState.Phase00: {
							// 初期化
							CartridgeBase<GameManager>.Instance.Send(
								new GameManagerMessage.Packet(DataTableMessage.ID.InGame_SwitchCamera, 	(int)MissionCameraController.CameraEvent.RequestBuddyItem, new Vector3(Constants.kCameraBuddyAActionTransitionDuration, 0, 0)));
							m_localState.Request((int)PhaseState.Phase01);
							guide.EnableGuide();
						}
						break;
					case PhaseState.Phase01: {
						}
						break;
				}

				buttonRepeatTimer -= deltaTime;

				// L1
				if (brain.input.ButtonDown(kBuddyActionSelectL) || ((brain.input.Button(kBuddyActionSelectL) && buttonRepeatTimer < 0))) {
					buttonRepeatTimer = kButtonRepeat;
					gm.TryToRegressActiveBuddyItemIndexInvertedSafe();
					var itemID = gm.ActiveBuddyItem;
					guide = GuideManager.Instance.GetBuddyAGuide(itemID);
					guide.EnableGuide();
					return;
				}
				// R1
				else if (brain.input.ButtonDown(kBuddyActionSelectR) || (brain.input.Button(kBuddyActionSelectR) && buttonRepeatTimer < 0)) {
					buttonRepeatTimer = kButtonRepeat;
					gm.TryToAdvanceActiveBuddyItemIndexInvertedSafe();

					// プレビュー変更
					var itemID = gm.ActiveBuddyItem;
					if (itemID == DataTableBuddyItem.ID.NONE) {
						brain.SetInBuddyAction(false);
						return;
					}
					guide = GuideManager.Instance.GetBuddyAGuide(itemID);
					guide.EnableGuide();
					return;
				}
				else if (brain.input.ButtonRelease(kBuddyActionButton)) {
					// 実行
					if (guide.IstEnableColor()) {
						var item = (int)gm.ActiveBuddyItem;

						// none
						if (item == 1225125243) {
							brain.SetInBuddyAction(false);
							return;
						}
						var buddyItemHeldCount = gm.GetBuddyItemHeldCount(gm.ActiveBuddyItemIndex);
						if (buddyItemHeldCount > 0) {
							gm.Send(new GameManagerMessage.Packet(DataTableMessage.ID.InGame_RequestBuddyAction, item, guide.transform.position));
						}
						else {
							// 無し
							CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID(DataTableSE.ID.SE_UI_CANCEL);
						}
					}
					else {
						CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID(DataTableSE.ID.SE_UI_CANCEL);
					}

					brain.SetInBuddyAction(false);
					return;
				}
				else if (brain.input.ButtonDown(kBuddyActionCancel)) {
					// キャンセル
					CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID(DataTableSE.ID.SE_UI_CANCEL);
					brain.SetInBuddyAction(false);
					return;
				}


				// 移動可能な場合
				brain.moveAction(deltaTime);
			}
			/// <summary>
			/// The camera is reverted even if no guide was ever set.
			/// </summary>
			void innerExit() {
				if (guide != null) {
					guide.DisableGuide();
				}
				// カメラ戻ります
				CartridgeBase<GameManager>.Instance.Send(
					new GameManagerMessage.Packet(DataTableMessage.ID.InGame_SwitchCamera, (int)MissionCameraController.CameraEvent.RevertToBattle, new Vector3(Constants.kCameraBuddyAActionTransitionDuration, 0, 0)));

			}
		}
		sealed class BuddyActionExecuterB : BuddyActionExecuterBase {
			private enum PhaseState {
				Phase00,
				Phase01,
				None = -1,
			}

			/// <summary>
			/// The trigger pane starts as not executable, and innerUpdate enables it each step
			/// while the camera sphere cast hits something.
			/// </summary>
			public override void OnInitialize(ActorBrainPlayer brain) {
				base.OnInitialize(brain);
				m_localState.ReInitialize();
				m_localState.Request((int)PhaseState.Phase00);

				guide = GuideManager.Instance.buddyBAction;

				BattleUIManager.Instance.buddyActionTriggerPane.IsBuddyActionMode = true;
				BattleUIManager.Instance.buddyActionTriggerPane.CanExecuteBuddyAction = false;

			}
			private Rensaren.Core.StateMachine m_localState = new Rensaren.Core.StateMachine((int)PhaseState.None);

			public override void OnUpdate(float deltaTime) {
				base.OnUpdate(deltaTime);
				m_localState.Update(deltaTime);

				innerUpdate(deltaTime);
			}
			public override void OnExit() {
				base.OnExit();
				innerExit();

				BattleUIManager.Instance.buddyActionTriggerPane.CanExecuteBuddyAction = false;
				BattleUIManager.Instance.buddyActionTriggerPane.IsBuddyActionMode = false;
			}

			GuideBuddyBAction guide;
			public override bool IsExecuting => (-1 != m_localState.activeState);
			/// <summary>
			/// Sphere cast of radius 0.5 and length 16.5 from the gameplay camera along its forward
			/// axis.
			/// </summary>
			private bool IsTargetHit() {
				var rayLength = 16.5f;
				var rayRadius = 0.5f;
				// メインカメラから取る
				Vector3 sphereCastLine = WorldObjects.Instance.camera.transform.position;	// ライン
				Vector3 direction = WorldObjects.Instance.camera.transform.forward;

				if (null != AIBuddyB.SphereCast(sphereCastLine, direction, rayLength, rayRadius, out _, out _)) { return true; }

				return false;
			}
			void innerUpdate(float deltaTime) {
				// アクションに出しているバディが変わったら切る
				var gm = GameManager.Instance;
				if (gm.activeBuddy != BuddyType.B) {
					brain.SetInBuddyAction(false);
					return;
				}
				// アクション終了キー
				if (!brain.input.ButtonRelease(kBuddyActionButton) && !brain.input.Button(kBuddyActionButton)) {
					brain.SetInBuddyAction(false);
					return;
				}


				switch ((PhaseState)m_localState.activeState) {
					case PhaseState.Phase00: {
						// 初期化
						CartridgeBase<GameManager>.Instance.Send(
							new GameManagerMessage.Packet(DataTableMessage.ID.InGame_SwitchCamera, (int)MissionCameraController.CameraEvent.RequestBuddyB, new Vector3(Constants.kCameraBuddyBActionTransitionDuration, 0, 0)));
						m_localState.Request((int)PhaseState.Phase01);
						// 通知
						guide.EnableGuide();
					}
					break;
				case PhaseState.Phase01: {
					}
					break;
				}


				BattleUIManager.Instance.buddyActionTriggerPane.CanExecuteBuddyAction = IsTargetHit();

				// 行動実行
				if (brain.input.ButtonRelease(kBuddyActionButton)) {
					// 攻撃
					gm.Send(new GameManagerMessage.Packet(DataTableMessage.ID.InGame_RequestBuddyAction, 0, guide.transform.position, argReference0:guide.hitActor));
					BattleUIManager.Instance.buddyActionTriggerPane.CanExecuteBuddyAction = false;
					BattleUIManager.Instance.buddyActionTriggerPane.IsBuddyActionMode = false;
					brain.SetInBuddyAction(false);
					return;
				}
				else if (brain.input.IgnoreButtonDown(kBuddyActionButton)) {
					// キャンセル
					CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID(DataTableSE.ID.SE_UI_CANCEL);
					BattleUIManager.Instance.buddyActionTriggerPane.CanExecuteBuddyAction = false;
					BattleUIManager.Instance.buddyActionTriggerPane.IsBuddyActionMode = false;
					brain.SetInBuddyAction(false);
					return;
				}
				// 移動可能な場合
				brain.moveAction(deltaTime);
			}
			void innerExit() {
				guide.DisableGuide();

				CartridgeBase<GameManager>.Instance.Send(
					new GameManagerMessage.Packet(DataTableMessage.ID.InGame_SwitchCamera, (int)MissionCameraController.CameraEvent.RevertToBattle, new Vector3(Constants.kCameraBuddyBActionTransitionDuration, 0, 0)));

			}
		}
		sealed class BuddyActionExecuterC : BuddyActionExecuterBase {
			private enum PhaseState {
				Phase00,
				Phase01,
				None = -1,
			}

			/// <summary>
			/// Leaves at once when buddyCLiftTarget is null. Because the brain has already stored
			/// this executer, the call runs OnExit and clears it.
			/// </summary>
			public override void OnInitialize(ActorBrainPlayer brain) {
				base.OnInitialize(brain);
				m_localState.ReInitialize();
				m_localState.Request((int)PhaseState.Phase00);

				// 持たせていない場合は何もしない
				if(brain.buddyCLiftTarget == null) {
					brain.SetInBuddyAction(false);
					return;
				}
			}
			private Rensaren.Core.StateMachine m_localState = new Rensaren.Core.StateMachine((int)PhaseState.None);

			public override void OnUpdate(float deltaTime) {
				base.OnUpdate(deltaTime);
				m_localState.Update(deltaTime);

				innerUpdate(deltaTime);
			}
			public override void OnExit() {
				base.OnExit();
				innerExit();

				BattleUIManager.Instance.buddyActionTriggerPane.CanExecuteBuddyAction = false;
				BattleUIManager.Instance.buddyActionTriggerPane.IsBuddyActionMode = false;
			}
			public override bool IsExecuting => -1 != m_localState.activeState;

			/// <summary>
			/// Unlike A and B, this stays active without L3 being held. It ends only when the buddy
			/// changes or on IgnoreButtonDown for L3.
			/// </summary>
			void innerUpdate(float deltaTime) {
				// アクションに出しているバディが変わったら切る
				var gm = GameManager.Instance;
				if (gm.activeBuddy != BuddyType.C) {
					brain.SetInBuddyAction(false);
					return;
				}


				switch ((PhaseState)m_localState.activeState) {
					case PhaseState.Phase00: {
							// 初期化
							CartridgeBase<GameManager>.Instance.Send(
								new GameManagerMessage.Packet(DataTableMessage.ID.InGame_SwitchCamera, (int)MissionCameraController.CameraEvent.RequestBuddyC, new Vector3(Constants.kCameraBuddyCActionTransitionDuration, 0, 0)));
							// The lift is requested once, in Phase00, with no item and a zero
							// position. The trigger pane is set active at the same moment.
							CartridgeBase<GameManager>.Instance.Send(
								new GameManagerMessage.Packet(DataTableMessage.ID.InGame_RequestBuddyAction, 0, Vector3.zero));

							BattleUIManager.Instance.buddyActionTriggerPane.CanExecuteBuddyAction = true;
							BattleUIManager.Instance.buddyActionTriggerPane.IsBuddyActionMode = true;
							m_localState.Request((int)PhaseState.Phase01);
						}
					break;
				case PhaseState.Phase01: {
					}
					break;
				}


				if (brain.input.IgnoreButtonDown(kBuddyActionButton)) {
					brain.SetInBuddyAction(false);
					return;
				}

				brain.moveAction(deltaTime);
			}
			void innerExit() {
				RevertToBattleCamera();
			}

			// 戦闘カメラに戻す
			void RevertToBattleCamera() {
				CartridgeBase<GameManager>.Instance.Send(
					new GameManagerMessage.Packet(DataTableMessage.ID.InGame_SwitchCamera, (int)MissionCameraController.CameraEvent.RevertToBattle, new Vector3(Constants.kCameraBuddyCActionTransitionDuration, 1, 0)));
			}

		}


	}
}
