/*
 * Drives one buddy character's AI by replacing its Wait, BuddyAttack and BuddyAction think modes
 * with its own classes. The Wait think polls request flags on the shared ai object every update
 * and switches mode. When it switches, it hands RequestThinkMode a local callback, and the new
 * think invokes that callback first in OnEntry to fill its own fields. The attack and action
 * thinks both pick a spot beside the player from the camera's forward direction and move there
 * through BuddyAttackActionMove before playing their acts. Each returns to Wait once none of its
 * managed acts is playing, and clears its pending request on the ai in OnExit.
 */
using App.ActorCartridge;
using App.AICore;
using App.Core;
using Rensaren.GameFrame;
using UnityEngine;

namespace App.AIBuddy
{
    /// <summary>
    /// Think instances are installed once in AIInitialize, and base AIUpdate runs only after
    /// isAIReady is set.
    /// </summary>
    public class AIBuddyA : AIBuddyBase
    {
        /// <summary>
        /// Keeps no state and does nothing on entry or exit; every mode decision happens in
        /// OnUpdate on each frame.
        /// </summary>
        private class ThinkWait : ThinkBase<AIBuddyA>
        {
            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
            }

            public override void OnUpdate(float deltaTime)
            {
                // Assumes the think it receives is a ThinkBuddyAction, which holds because it is
                // only passed with the BuddyAction request below. It copies the ai's stored
                // request arguments and casts the integer argument to an item ID.
                void entryInit(IThinkBase think)
                {
                    (think as ThinkBuddyAction).actPointVec = (think as ThinkBuddyAction).ai.attackActionRequestArgVec3;
                    (think as ThinkBuddyAction).actItemID = (DataTableBuddyItem.ID)(think as ThinkBuddyAction).ai.attackActionRequestArgInt;
                }

                // Picks the highest unlocked level of the requested attack. For example, if the
                // level 3 skill is not available but level 2 is, the level becomes Level2. If no
                // check passes, buddyAttackLevel keeps whatever value the reused think already
                // held.
                void entryCallback(IThinkBase think)
                {
                    var playerBasic = CartridgeBase<SaveDataOrganizer>.Instance.saveData.playerBasic;
                    var work = think as ThinkBuddyAttack;

                    var level1SkillID = DataTableSkill.ID.NONE;
                    var level2SkillID = DataTableSkill.ID.NONE;
                    var level3SkillID = DataTableSkill.ID.NONE;
                    if (work.ai.buddyAttackActionRequest == BuddyAttackActionRequest.Attack01)
                    {
                        level1SkillID = DataTableSkill.ID.TsubameHanabi1;
                        level2SkillID = DataTableSkill.ID.TsubameHanabi2;
                        level3SkillID = DataTableSkill.ID.TsubameHanabi3;
                    }
                    else if (work.ai.buddyAttackActionRequest == BuddyAttackActionRequest.Attack02)
                    {
                        level1SkillID = DataTableSkill.ID.Kasodoraku1;
                        level2SkillID = DataTableSkill.ID.Kasodoraku2;
                        level3SkillID = DataTableSkill.ID.Kasodoraku3;
                    }

                    // Checks run from level 3 down so the first match is the highest available
                    // level.
                    if (playerBasic.IsSkillAvailable(level3SkillID))
                    {
                        work.buddyAttackLevel = BuddyAttackLevel.Level3;
                    }
                    else if (playerBasic.IsSkillAvailable(level2SkillID))
                    {
                        work.buddyAttackLevel = BuddyAttackLevel.Level2;
                    }
                    else if (playerBasic.IsSkillAvailable(level1SkillID))
                    {
                        work.buddyAttackLevel = BuddyAttackLevel.Level1;
                    }
                }

                // Nothing switches while isAttackShift is false. An action request returns before
                // the attack request is checked, so it wins when both are set.
                if (!ai.isAttackShift)
                {
                    return;
                }

                if (ai.isBuddyActionRequest)
                {
                    ai.RequestThinkMode(ThinkMode.BuddyAction, entryInit);
                    return;
                }

                if (ai.isBuddyAttackRequest)
                {
                    ai.RequestThinkMode(ThinkMode.BuddyAttack, entryCallback);
                }
                else if (ai.isIdleShift)
                {
                    // Trace is requested only when it is not already active, so the mode is not
                    // re-entered on every frame.
                    if (ai.thinkModeActive != ThinkMode.Trace)
                    {
                        ai.RequestThinkMode(ThinkMode.Trace);
                    }
                }
            }

            public override void OnExit()
            {
            }
        }

        private class ThinkBuddyAttack : ThinkBase<AIBuddyA>
        {
            /// <summary>
            /// Indexed by (int)buddyAttackLevel, so the element order must follow the numeric order
            /// of Level1 to Level3 in that enum.
            /// </summary>
            private static readonly DataTableAct.ID[] kActionID_Attack1 = new[]
            {
                DataTableAct.ID.BUDDY_ATTACK_00,
                DataTableAct.ID.BUDDY_ATTACK_00_Level2,
                DataTableAct.ID.BUDDY_ATTACK_00_Level3,
            };

            private static readonly DataTableAct.ID[] kActionID_Attack2 = new[]
            {
                DataTableAct.ID.BUDDY_ATTACK_01,
                DataTableAct.ID.BUDDY_ATTACK_01_Level2,
                DataTableAct.ID.BUDDY_ATTACK_01_Level3,
            };

            /// <summary>
            /// Start acts handed to moveWork.Update while the buddy travels to its spot.
            /// </summary>
            private static readonly DataTableAct.ID[] kActionID_StartArray = new[]
            {
                DataTableAct.ID.BUDDY_ATTACK_START,
                DataTableAct.ID.BUDDY_STEP_IN,
                DataTableAct.ID.BUDDY_WARP_IN,
            };

            /// <summary>
            /// Union of every act this think owns. OnUpdate falls back to Wait as soon as none of
            /// these is active.
            /// </summary>
            private static readonly DataTableAct.ID[] kManagedActIDArray = new[]
            {
                kActionID_Attack1[0],
                kActionID_Attack1[1],
                kActionID_Attack1[2],
                kActionID_Attack2[0],
                kActionID_Attack2[1],
                kActionID_Attack2[2],
                kActionID_StartArray[0],
                kActionID_StartArray[1],
                kActionID_StartArray[2],
            };



            /// <summary>
            /// The angles are degrees of yaw applied to the camera's flat forward vector, and the
            /// length is the distance from the player.
            /// </summary>
            private const float kBuddyAttack1OffsetAngle = 110;
            private const float kBuddyAttack2OffsetAngle = 70;
            private const float kBuddyAttackOffsetLength = 1.25f;



            public BuddyAttackActionRequest buddyAttackType = BuddyAttackActionRequest.None;
            public BuddyAttackLevel buddyAttackLevel;
            
            /// <summary>
            /// Never reset, so a request that matches neither case below leaves the previous attack
            /// act in place.
            /// </summary>
            private DataTableAct.ID currentAttackAction = DataTableAct.ID.NONE;

            private BuddyAttackActionMove moveWork = new BuddyAttackActionMove();

            public override void OnEntry(System.Action<IThinkBase> entryCallback )
            {
                // Runs first so buddyAttackLevel is set before the switch indexes with it. With a
                // null callback, the level from the previous entry is used.
                entryCallback?.Invoke(this);

                moveWork.Initialize();

                buddyAttackType = ai.buddyAttackActionRequest;

                var diff = kBuddyAttack1OffsetAngle;

                switch (buddyAttackType)
                {
                    case BuddyAttackActionRequest.Attack01:
                        currentAttackAction = kActionID_Attack1[(int)buddyAttackLevel];
                        diff = kBuddyAttack1OffsetAngle;
                        break;

                    case BuddyAttackActionRequest.Attack02:
                        currentAttackAction = kActionID_Attack2[(int)buddyAttackLevel];
                        diff = kBuddyAttack2OffsetAngle;
                        break;
                }

                // 表情
                CartridgeBase<BattleUIManager>.Instance.partyStatusPane.RequestBuddyExpression(BuddyType.A,
                    DataTableBattleBuddyExpression.ID.Angered_Temporary);

                // 指定位置までの算出

                // プレイヤーの正面と直行方向にあるベクトルを用いて指定位置を算出
                Vector3 direction = Quaternion.Euler(0, diff, 0) * info.camraXZPlaneFoward;
                // With camera forward (0,0,1), 110 degrees gives about (0.94,0,-0.34), which times
                // 1.25 places the buddy about 1.18 to the right and 0.43 behind the player. The 70
                // degrees of Attack02 gives the same side offset but 0.43 ahead.
                Vector3 buddyPlacePosition = info.playerPosition + direction * kBuddyAttackOffsetLength;

                // The ground adjustment below runs after this because it works on the goal already
                // stored.
                moveWork.goalPosition = buddyPlacePosition;

                // 移動先の設定の後で挿入する処理なのであまりこんなことはしない
                if (buddyAttackType == BuddyAttackActionRequest.Attack02 &&
                    !info.player.controller.characterController.isGround)
                {
                    // 移動先が地上でなかった場合、地面に接地するように設定を調整する
                    moveWork.GoalPositionGround();
                }

                // トロフィー
                CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.UnlockOnUseBuddyAttackATrophy(DataTableBuddy.ID.Iyo);
            }

            /// <summary>
            /// State 0 travels to the goal, and state 1 snaps into place and starts the attack.
            /// While moving, the early return also skips the managed-act check at the bottom.
            /// </summary>
            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {
                    case 0:
                        if (moveWork.Update(ai, isLocalStateFirst, localStateTime, kActionID_StartArray))
                        {
                            RequestNextLocalState();
                        }
                        else
                        {
                            return;
                        }
                        break;

                    case 1:

                        // On the first frame of state 1, warp modes jump straight to the target.
                        // NavMesh mode needs no jump because the buddy walked there.
                        if (isLocalStateFirst)
                        {
                            // モード別処理
                            switch (moveWork.moveMode)
                            {
                                case BuddyAttackActionMove.MoveMode.NavMesh:
                                    break;

                                case BuddyAttackActionMove.MoveMode.Warp:
                                    ai.SetPosition(moveWork.targetGoal);
                                    break;

                                case BuddyAttackActionMove.MoveMode.Warp2:
                                    ai.SetPosition(moveWork.targetGoal);
                                    ai.SetRotation(moveWork.startDirection);
                                    break;
                            }
                        }

                        // ちょっと余韻をもって
                        if (localStateTime > 0.050000004f)
                        {
                            // 移動と向きを確定
                            ai.SetPosition(moveWork.targetGoal);
                            // After 0.05 s the position and facing are set again in every mode,
                            // then the attack act is requested and control goes back to Wait.
                            ai.SetRotation(moveWork.startDirection);

                            // バディのアタック開始
                            ai.actor.actPlayback.RequestAct(currentAttackAction);

                            // 解放
                            ai.RequestThinkMode(ThinkMode.Wait);
                        }
                        break;
                }
                // Guards against the act being interrupted: if no managed act is playing, the
                // think gives up and returns to Wait.
                if (ai.actor.actPlayback.isActiveAct(kManagedActIDArray) == false)
                {
                    ai.RequestThinkMode(ThinkMode.Wait);
                }
            }

            public override void OnExit()
            {
                // Clearing the request here keeps Wait from starting another attack right after
                // this one ends.
                ai.ClearBuddyAttackRequest();
            }
        }

        /// <summary>
        /// Moves to the spot beside the player, plays a take act, walks toward actPointVec, and
        /// plays a put act on arrival or when time runs out.
        /// </summary>
        private class ThinkBuddyAction : ThinkBase<AIBuddyA>
        {
            private static readonly DataTableAct.ID kActionID_Take = DataTableAct.ID.BUDDY_ACTION_START;
            private static readonly DataTableAct.ID kActionID_Walk = DataTableAct.ID.BUDDY_ACTION_00;
            private static readonly DataTableAct.ID kActionID_Put = DataTableAct.ID.BUDDY_ACTION_01;

            private static readonly DataTableAct.ID[] kActionID_StartArray = new[]
            {
                DataTableAct.ID.BUDDY_ACTION_START,
                DataTableAct.ID.BUDDY_STEP_IN,
                DataTableAct.ID.BUDDY_WARP_IN,
            };

            private static readonly DataTableAct.ID[] kManagedActIDArray = new[]
            {
                kActionID_Take,
                kActionID_Walk,
                kActionID_Put,
                kActionID_StartArray[0],
                kActionID_StartArray[1],
                kActionID_StartArray[2],
            };

            /// <summary>
            /// Turn speed is in degrees per second, and the goal radius is stored squared (0.0625
            /// for 0.25) to compare with a squared distance.
            /// </summary>
            private static readonly float kRotationAnglePerSeconds = 540f;
            private static readonly float kGoalsqrLength = 0.25f * 0.25f;

            /// <summary>
            /// Seconds allowed in the walking state before the item is put down where the buddy
            /// stands.
            /// </summary>
            private static readonly float kTimeOut = 8f;

            private const float kBuddyActionOffsetAngle = 110;

            private const float kBuddyActionOffsetLength = 1.25f;
            
            
            /// <summary>
            /// Taken from the actor in OnEntry; its target node is cleared when walking begins.
            /// </summary>
            private SecondaryAnimation_char secondaryAnimationChar;
            // 開始時点の向き
            private Vector3 startDirection = Vector3.forward;

            // 移動専用の制御構造体
            private BuddyAttackActionMove moveWork = new BuddyAttackActionMove();

            /// <summary>
            /// Both fields are set by the Wait think's entryInit callback, and actItemID is reset
            /// on exit.
            /// </summary>
            public Vector3 actPointVec = Vector3.zero;
            public DataTableBuddyItem.ID actItemID = DataTableBuddyItem.ID.NONE;

            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
                // Invoked without a null check, so this think must always be entered with a
                // callback.
                entryCallback.Invoke(this);

                // 移動の制御の初期化
                moveWork.Initialize();

                // 指定位置までの算出

                // プレイヤーの正面と直行方向にあるベクトルを用いて指定位置を算出
                Vector3 direction = Quaternion.Euler(0, kBuddyActionOffsetAngle, 0) * info.camraXZPlaneFoward;
                Vector3 buddyPlacePosition = info.playerPosition + direction * kBuddyActionOffsetLength;

                moveWork.goalPosition = buddyPlacePosition;

                // アイテム効果
                var itemTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableBuddyItem>();
                var itemData = itemTable.dictionary();

                // バディアイテム数の減少
                CartridgeBase<GameManager>.Instance.DecrementActiveBuddyItemHeldCount();

                // トロフィー
                CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.UnlockUseBuddyItemTrophy(CartridgeBase<GameManager>.Instance.ActiveBuddyItem);

                // トロフィー
                CartridgeBase<PlatformSpecificGF>.Instance.GenericManager
                    .UnlockOnUseBuddyActionTrophy(DataTableBuddy.ID.Iyo);

                // 表情
                CartridgeBase<BattleUIManager>.Instance.partyStatusPane.RequestBuddyExpression(BuddyType.A,
                    DataTableBattleBuddyExpression.ID.Angered_Temporary);

                secondaryAnimationChar = (SecondaryAnimation_char)ai.actor.secondaryAnimation;

                startDirection = info.camraXZPlaneFoward;

                var playback = ai.actor.actPlayback;
                // Zeroes the act parameter so no forward speed from an earlier act carries over
                // before walking starts.
                playback.SetActParameter(Vector3.zero);
            }

            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {
                    case 0:
                        // Unlike the attack think, warp modes snap here at the end of state 0, so
                        // state 1 starts from the target.
                        if (moveWork.Update(ai, isLocalStateFirst, localStateTime, kActionID_StartArray))
                        {
                            switch (moveWork.moveMode)
                            {
                                case BuddyAttackActionMove.MoveMode.Warp:
                                    ai.SetPosition(moveWork.targetGoal);
                                    break;

                                case BuddyAttackActionMove.MoveMode.Warp2:
                                    ai.SetPosition(moveWork.targetGoal);
                                    ai.SetRotation(moveWork.startDirection);
                                    break;

                                case BuddyAttackActionMove.MoveMode.NavMesh:
                                    // Warpにしたのでなし
                                    break;
                            }
                            
                            RequestNextLocalState();
                        }
                        else
                        {
                            return;
                        }
                        break;

                    case 1:
                        if (isLocalStateFirst)
                        {
                            // On the first frame the take act starts and a path to actPointVec is
                            // searched. The return skips the managed-act check on that frame.
                            ai.actor.actPlayback.RequestAct(kActionID_Take);

                            ai.NavSearch(ai.myPosition, actPointVec);
                            return;
                        }
                        else
                        {
                            // Waits until the playing act has become the walk act before steering.
                            // The walk act is not requested anywhere in this class.
                            if (ai.actor.actPlayback.activeActID == kActionID_Walk)
                            {
                                secondaryAnimationChar.node_Target = null;
                                RequestLocalState(16);
                            }
                        }

                        break;
                    
                    case 16:
                    {
                        // Local state time is in seconds, so after 8 s of walking the item is put
                        // down and control goes back to Wait.
                        if (localStateTime > kTimeOut)
                        {
                            ai.actor.actPlayback.RequestAct(kActionID_Put);

                            ai.RequestThinkMode(ThinkMode.Wait);
                            break;
                        }
                        
                        // Searched again on every frame from the buddy's current position, so the
                        // path follows wherever the buddy has drifted.
                        ai.NavSearch(ai.myPosition, actPointVec);

                        if (ai.NavNext(out var goalPosition))
                        {
                            // Projected onto the horizontal plane so height differences affect
                            // neither facing nor the arrival check.
                            Vector3 toGoal = Vector3.ProjectOnPlane(goalPosition - ai.myPosition, Vector3.up);

                            var direction = toGoal.normalized;
                            var directionSqrMagnitude = toGoal.sqrMagnitude;

                            // 方向を徐々に向けていく
                            var goalRotation = Quaternion.LookRotation(direction, Vector3.up);
                            ai.actor.gameObject.transform.rotation = Quaternion.RotateTowards(
                                ai.actor.gameObject.transform.rotation, 
                                goalRotation, 
                                kRotationAnglePerSeconds * deltaTime);

                            // 現在の向きと目的方向の内積
                            // -1 が反対方向, 1 が同じ方向
                            var dot = Vector3.Dot(direction, ai.myForward);
                            // 進行方向に体が向いている状態で 1 になる
                            dot = Mathf.Clamp(dot, 0.1f, 1f);

                            // 前進しながら
                            ai.actor.actPlayback.SetActParameter(new Vector3(0, 0, dot));

                            // 起点まで近づいたら完了へ
                            if (directionSqrMagnitude < kGoalsqrLength)
                            {
                                ai.actor.actPlayback.RequestAct(kActionID_Put);
                                ai.RequestThinkMode(ThinkMode.Wait);
                            }
                        }
                    }
                        break;
                }

                // バディアクションの指定がないのは変
                if (ai.actor.actPlayback.isActiveAct(kManagedActIDArray) == false)
                {
                    ai.RequestThinkMode(ThinkMode.Wait);
                }
            }

            public override void OnExit()
            {
                // Clears the request so Wait does not start the action again, and resets the item
                // ID for the next entry.
                ai.ClearBuddyActionRequest();
                actItemID = DataTableBuddyItem.ID.NONE;
            }
        }

        public override void AIInitialize(bool fromPool)
        {
            base.AIInitialize(fromPool);


            // Pooled reuse keeps the thinks created on first setup, along with any field values
            // left from earlier runs.
            if (!fromPool)
            {
                OverrideThinkMode(ThinkMode.Wait, new ThinkWait());
                OverrideThinkMode(ThinkMode.BuddyAttack, new ThinkBuddyAttack());
                OverrideThinkMode(ThinkMode.BuddyAction, new ThinkBuddyAction());
            }
        }

        public override void AIUpdate(float deltaTime)
        {
            // Until the AI is ready, the base update and all think logic are skipped.
            if (!isAIReady)
            {
                return;
            }

            base.AIUpdate(deltaTime);
        }
    }
}
