/*
 * Drives a buddy character's AI as a set of think modes. ThinkWait polls the buddy's request flags
 * and hands control to ThinkBuddyAction or ThinkBuddyAttack, or to Trace when idle.
 * ThinkBuddyAction grabs the player's lift target, carries it, aims it along the camera and throws
 * it. ThinkBuddyAttack moves next to the player and plays one of two attack acts at a
 * skill-dependent level. The attack and action modes step through small local state machines and
 * fall back to Wait when their acts stop playing. The static throw-position helper sphere-casts
 * from the camera to choose where a carried object lands.
 */
namespace App.AIBuddy {
    using Cysharp.Text;
    using System;
    using UnityEngine;
    using App.ActorCartridge;

    using ActionID    = App.DataTableAct.ID;
    using AIBase      = App.AICore.AIBase;


    /// <summary>
    /// Think instances are registered once per fresh AI, so their fields carry over between entries
    /// into the same mode.
    /// </summary>
    public sealed class AIBuddyC : AIBuddyBase {
        /// <summary>
        /// Used both as the sphere-cast length and as the distance of the fallback throw point
        /// along the camera ray.
        /// </summary>
        private static readonly float throwLength = 30f;
        private const float MaxPlayerAlignmentForRaycastThrows = 0.6f;
        /// <summary>
        /// A cast hit closer than this to the player is discarded in favour of the full-length
        /// point; see CalcGimmickThrowPosition.
        /// </summary>
        private const float MinPlayerDistanceForRaycastThrows = 6f;

        public static float ThrowLength { get { return throwLength; } }

        /// <summary>
        /// Returns true and fills hitResult with the nearest acceptable hit along the cast. On
        /// false, hitResult holds only what SphereCast itself wrote. ignoreGimmickActor keeps the
        /// carried object from blocking its own throw.
        /// </summary>
        private static bool RaycastHit(Vector3 _v3Start, Vector3 _v3Dir, out Rensaren.Core.RayCast3D.HitInfo hitResult, App.ActorCartridge.Actor ignoreGimmickActor) {
            // The mask adds one bit for each of three distinct layers, which equals OR-ing them.
            // The 0.2 radius lets thin gaps still register a hit.
            int numOfHits = Rensaren.Core.RayCast3D.SphereCast(
                out hitResult,
                _v3Start,
                radius:         0.2f,
                castDirection:  _v3Dir,
                castLength:     throwLength,
                layerMask:      (1 << (int)App.Core.Define.Layer.SolidObject) + (1 << (int)App.Core.Define.Layer.PhysicsObject) + (1 << (int)App.Core.Define.Layer.Interact),
                minmumDistance: 0.0f
            );
            // The hits are read from this work array after the cast, and only its first numOfHits
            // entries are examined.
            var hitInfomations = Rensaren.Core.RayCast3D.RaycastWorkArray();

            // iterate over all hits and return HitInfo.
            float minHitDistance        = float.MaxValue;
            // -1 marks "no acceptable hit yet" and is tested after the loop.
            int   minHitDistanceIndex   = -1;
            for ( int i  = 0; i < numOfHits ; i++ ) {
                // Hits on actor colliders count only when they belong to an enemy actor. Anything
                // else there, including a collider without an Actor on its rigidbody, is skipped.
                if ( hitInfomations[i].collider.gameObject.layer == (int)App.Core.Define.Layer.ActorCollider ) {
                    App.ActorCartridge.Actor hitActor = hitInfomations[i].rigidbody.GetComponent<App.ActorCartridge.Actor>();
                    if ( hitActor == null || hitActor.actorType != DataTableActorType.ID.ENEMY ) { continue; }
                }
                // For interactable and solid hits, the owning actor is looked up first through
                // ActorColliderInfo on the collider, then through the rigidbody. A hit on the
                // ignored actor is skipped.
                if ( hitInfomations[i].collider.gameObject.layer == (int)App.Core.Define.Layer.Interact
                  || hitInfomations[i].collider.gameObject.layer == (int)App.Core.Define.Layer.SolidObject
                ) {
                    App.ActorCartridge.Actor hitActor = hitInfomations[i].collider.GetComponent<ActorColliderInfo>()?.actor;
                    // The null-conditional guards colliders that have no rigidbody.
                    if ( hitActor == null ) { hitActor = hitInfomations[i].rigidbody?.GetComponent<App.ActorCartridge.Actor>(); }
                    if ( ignoreGimmickActor == hitActor ) { continue; }
                }
                // With <=, equal distances pick the later hit.
                if ( hitInfomations[i].distance <= minHitDistance ) {
                    minHitDistance = hitInfomations[i].distance;
                    minHitDistanceIndex = i;
                }
            }

            // No hits, or every hit filtered out, yields false.
            if ( minHitDistanceIndex == -1 ) { return false; }

            // The winning entry is copied into the out parameter together with the cast direction.
            hitResult.setInfo(in hitInfomations[minHitDistanceIndex], _v3Dir);
            return true;
        }

        /// <summary>
        /// Returns a world point to throw _gimmickActor at. Example: camera at (0,5,-10) looking
        /// along +Z with no hit gives (0,5,20), which is 30 units out. A hit 4 units out returns
        /// that hit point, unless the player stands within 6 units of it, in which case (0,5,20) is
        /// returned again.
        /// </summary>
        public static Vector3 CalcGimmickThrowPosition(App.ActorCartridge.Actor _gimmickActor) {
            var worldObjects    = Rensaren.GameFrame.CartridgeBase<App.Core.WorldObjects>.Instance;
            var inGameCamera    = worldObjects.camera.GetComponent<InGameCamera>();
            Vector3 cameraPos   = inGameCamera.position;
            // The ray follows the camera's look-at line, not the player's facing.
            Vector3 cameraDir   = (inGameCamera.at - inGameCamera.position).normalized;

            bool    hit         = RaycastHit(cameraPos, cameraDir, out var hitResult, _gimmickActor);
            // The fallback point is computed before any hit handling so every early return can use
            // it.
            Vector3 throwPos    = cameraPos + cameraDir * throwLength;

            // A clear line of sight throws to the fixed-length point.
            if ( !hit ) { return throwPos; }


            // The player-distance check is applied only when the world holds a buddyC object.
            // Otherwise any hit point is used.
            if ( null != Rensaren.GameFrame.CartridgeBase<App.Core.WorldObjects>.Instance?.buddyC ) {
                var playerPos   = worldObjects.player.transform.position;

                float dist  = Vector3.Distance(playerPos, hitResult.point);

                // Hits very near the player (under 6 units) are replaced by the far point.
                if ( dist < MinPlayerDistanceForRaycastThrows ) { return throwPos; }
            }

            return hitResult.point;
        }



        /// <summary>
        /// Think handlers are created only on first initialization. A pooled reuse keeps the
        /// existing instances and their state, such as buddyAttackLevel.
        /// </summary>
        public override void AIInitialize(bool fromPool) {
            base.AIInitialize(fromPool);

            // The base is initialized first so the think-mode table exists before overriding
            // entries.
            if ( !fromPool ) {
                OverrideThinkMode(App.AICore.ThinkMode.Wait,         new ThinkWait());
                OverrideThinkMode(App.AICore.ThinkMode.BuddyAttack,  new ThinkBuddyAttack() );
                OverrideThinkMode(App.AICore.ThinkMode.BuddyAction,  new ThinkBuddyAction() );
            }
        }

        /// <summary>
        /// Until the AI reports ready, the base update and every think-mode update are skipped.
        /// </summary>
        public override void AIUpdate(float deltaTime) {
            if ( !isAIReady ) { return; }

            base.AIUpdate(deltaTime);
        }

        //--------------------------------------------------------
        //
        // Root of AI.
        //      スタートアップ時（プレイヤーの出撃指示が出た直後）1回だけ実行される処理です。
        //      通常 Wait に設定する。
        //
        private class Entrance : App.AICore.ThinkBase<AIBuddyC> {
            /// <summary>
            /// Does nothing on its own and immediately switches to Wait; update and exit are empty.
            /// </summary>
            public override void OnEntry(Action<App.AICore.IThinkBase> entryCallback) {
                ai.RequestThinkMode( App.AICore.ThinkMode.Wait );
            }
            public override void OnUpdate(float deltaTime) { }
            public override void OnExit() { }
        }

        //--------------------------------------------------------
        //
        //      何のアクションも起こさないで立っています。プレイヤーを探しています。
        //
        private class ThinkWait : App.AICore.ThinkBase<AIBuddyC> {
            public override void OnEntry(Action<App.AICore.IThinkBase> entryCallback) { }

            /// <summary>
            /// Checked in priority order each frame: nothing happens unless attack shift is
            /// allowed. An action request beats an attack request, and an idle shift is considered
            /// only when neither is pending.
            /// </summary>
            public override void OnUpdate(float deltaTime) {
                if ( !ai.isAttackShift ) { return; }

                // Returning right after the request keeps a pending attack request from overriding
                // the action in the same frame.
                if ( ai.isBuddyActionRequest ) {
                    ai.RequestThinkMode( App.AICore.ThinkMode.BuddyAction ); return;
                }

                // The attack level is not set here. The local callback runs later inside
                // ThinkBuddyAttack.OnEntry, before that method reads buddyAttackLevel.
                if ( ai.isBuddyAttackRequest ) {
                    // Picks the highest skill tier the player owns for the requested attack. If
                    // none of the three is available, buddyAttackLevel keeps its previous value on
                    // the reused instance.
                    void entryCallback(App.AICore.IThinkBase think) {
                        // For attack strength, refer to your own possession skill, not the ActLevel of the enemy.
                        var playerBasic = Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.Instance.saveData.playerBasic;
                        var thinkBuddyAttack    = think as ThinkBuddyAttack;
                        DataTableSkill.ID actionLevel2ID = DataTableSkill.ID.NONE;
                        DataTableSkill.ID actionLevel3ID = DataTableSkill.ID.NONE;
                        DataTableSkill.ID actionLevel1ID = DataTableSkill.ID.NONE;

                        // Any request other than Attack01 or Attack02 leaves all three IDs as
                        // NONE.
                        switch ( thinkBuddyAttack.ai.buddyAttackActionRequest ) {
                            case BuddyAttackActionRequest.Attack01 : {
                                actionLevel1ID = DataTableSkill.ID.Hyototsusyugeki1;
                                actionLevel2ID = DataTableSkill.ID.Hyototsusyugeki2;
                                actionLevel3ID = DataTableSkill.ID.Hyototsusyugeki3;
                            } break;
                            case BuddyAttackActionRequest.Attack02 : {
                                actionLevel1ID = DataTableSkill.ID.Fubukisenpu1;
                                actionLevel2ID = DataTableSkill.ID.Fubukisenpu2;
                                actionLevel3ID = DataTableSkill.ID.Fubukisenpu3;
                            } break;
                        }

                        // Checking level 3 first means owning level 3 wins even when lower tiers
                        // are owned too.
                        if ( playerBasic.IsSkillAvailable(actionLevel3ID) ) { 
                            thinkBuddyAttack.buddyAttackLevel = BuddyAttackLevel.Level3;
                        } else if ( playerBasic.IsSkillAvailable(actionLevel2ID) ) { 
                            thinkBuddyAttack.buddyAttackLevel = BuddyAttackLevel.Level2;
                        } else if ( playerBasic.IsSkillAvailable(actionLevel1ID) ) {
                            thinkBuddyAttack.buddyAttackLevel = BuddyAttackLevel.Level1;
                        }
                    }

                    // The callback is handed to the think system, which passes it to the new
                    // mode's OnEntry.
                    ai.RequestThinkMode( App.AICore.ThinkMode.BuddyAttack, entryCallback );
                    return;
                }

                // When idle shift is allowed, the buddy switches to Trace. A Trace request is not
                // repeated while Trace is already active.
                if ( !ai.isIdleShift ) { return; }

                if ( ai.thinkModeActive != App.AICore.ThinkMode.Trace ) { ai.RequestThinkMode( App.AICore.ThinkMode.Trace ); }
            }

            public override void OnExit() {}
        }

        //--------------------------------------------------------
        //
        //      ぶつけて持ち上げます。
        //
        private class ThinkBuddyAction : App.AICore.ThinkBase<AIBuddyC> {
            private static readonly DataTableAct.ID kActionID_Take      = ActionID.BUDDY_ACTION_START;                      // 掴んで開始
            private static readonly DataTableAct.ID kActionID_WarpIn    = ActionID.BUDDY_ACTION_00;                         // ワープイン
            private static readonly DataTableAct.ID kActionID_AfterWarp = ActionID.BUDDY_ACTION_01;
            private static readonly DataTableAct.ID kActionID_Throw     = ActionID.BUDDY_ACTION_02;                         // 投げ開始
            private static readonly DataTableAct.ID kActionID_AfterThrow= ActionID.IDLE;

            /// <summary>
            /// Acts this mode considers its own. The update falls back to Wait as soon as none of
            /// them is playing, and OnExit uses the list to decide whether to reset to IDLE.
            /// </summary>
            private static readonly DataTableAct.ID[] kManagedActIDArray = new DataTableAct.ID[] {
                kActionID_WarpIn, kActionID_AfterWarp, kActionID_Take, kActionID_Throw, kActionID_AfterThrow,
                ActionID.BUDDY_DMG_EXIT
            };
            
            private Vector3 startDirection  = Vector3.forward;
            /// <summary>
            /// Lift target position captured on the first NavMesh frame. A target that moves
            /// afterwards does not update it.
            /// </summary>
            private Vector3 targetGoal      = Vector3.zero;
            /// <summary>
            /// Recomputed every Warp frame and reused by Warp2 so the throw faces the last aimed
            /// point.
            /// </summary>
            private Vector3 cameraThrowPos  = Vector3.zero;
            private InGameCamera inGameCamera;
            private ActorBrainPlayer m_plBrain;
            /// <summary>
            /// Bone the carried actor is parented to while lifted.
            /// </summary>
            private Transform liftTrans;

            /// <summary>
            /// Turns on navmesh search for the duration of the mode; OnExit turns it off. Caches
            /// the camera, the player brain and the lift bone for the state machine.
            /// </summary>
            public override void OnEntry(Action<App.AICore.IThinkBase> entryCallback) {
                ai.NavMeshSearchEnable(true);

                inGameCamera    = Rensaren.GameFrame.CartridgeBase<App.Core.WorldObjects>.Instance.camera.GetComponent<InGameCamera>();


                // Later states read button input through this cast. They assume the player's brain
                // is an ActorBrainPlayer.
                var m_plBrainBase = AIBase.info.player.brain.brainClass;
                m_plBrain = m_plBrainBase as ActorBrainPlayer;

                // bone collection character 持ち上げた後のアニメーションをするキャラ
                liftTrans       = ai.actor.boneCollection.GetBone(App.DataTableBoneCollection.ID.PRG_EFFECT);

                var actPlayback = ai.actor.actPlayback;
                // Clears any act parameter left from a previous act before the grab starts.
                actPlayback.SetActParameter(Vector3.zero);

                // あまり意味がない
                Rensaren.GameFrame.CartridgeBase<App.Core.BattleUIManager>.Instance.partyStatusPane.RequestBuddyExpression(BuddyType.C, DataTableBattleBuddyExpression.ID.Angered_Temporary);
                Rensaren.GameFrame.CartridgeBase<App.Core.PlatformSpecificGF>.Instance.GenericManager.UnlockOnUseBuddyActionTrophy(DataTableBuddy.ID.Komimi);
            }

            /// <summary>
            /// Local states run in order NavMesh, then Warp, then Warp2, then state 3, and state 3
            /// can loop back to NavMesh. Warp2 and state 3 each need their own act state before
            /// advancing.
            /// </summary>
            public override void OnUpdate(float deltaTime) {
                var brainPlayer = AIBase.info.player.brain.brainClass as ActorBrainPlayer;

                switch ( localStateActive ) {
                    // 掴みに行きます
                    case (int)MoveMode.NavMesh: {
                        // Losing the lift target at this stage aborts to Wait.
                        var liftTarget = (AIBase.info.player.brain.brainClass as ActorBrainPlayer).buddyCLiftTarget;

                        if ( null == liftTarget ) { ai.RequestThinkMode( App.AICore.ThinkMode.Wait ); return; }

                        // First frame: face the target horizontally and start the take act. The
                        // actual snap to the target happens on the following frame.
                        if ( isLocalStateFirst ) {
                            targetGoal  = liftTarget.transform.position;

                            // Projecting on the up plane drops height so the buddy only yaws.
                            // Example: target (3,2,4) from (0,0,0) gives the direction
                            // (0.6,0,0.8).
                            Vector3 dirToTarget = Vector3.ProjectOnPlane(targetGoal - ai.myPosition, Vector3.up);
                            Vector3 dir         = dirToTarget.normalized;

                            ai.SetRotation(dir);
                            ai.actor.actPlayback.RequestAct(kActionID_Take);
                            return;
                        }

                        // Second frame: teleport onto the recorded position, face the camera's
                        // flat forward, make the target play its carried act and register it as
                        // baggage.
                        startDirection = AIBase.info.camraXZPlaneFoward;
                        ai.SetPosition(targetGoal);
                        ai.SetRotation(startDirection);
                        liftTarget.actPlayback.RequestAct(DataTableAct.ID.EX_CARRY);
                        ai.actor.SetBaggage(liftTarget);
                        RequestNextLocalState();
                        return;
                    }

                    // 持ち上げて、投げる方向を向きます
                    case (int)MoveMode.Warp: {
                        // The Warp and Warp2 states depend on baggage registered in the previous
                        // state.
                        App.ActorCartridge.Actor baggageActor = ai.actor.baggageActor;
                        if ( null == baggageActor ) { ai.RequestThinkMode( App.AICore.ThinkMode.Wait ); return; }
                        
                        if ( isLocalStateFirst ) {
                            // The scale is read before reparenting. SetParent keeps world
                            // transforms by default and adjusts localScale, so writing the saved
                            // value back restores the old local scale under the bone.
                            var worldScale = baggageActor.transform.localScale;
                            // リフトから持ち上げる
                            baggageActor.transform.SetParent(liftTrans);
                            // ワールド位置は不明だけど、ワールドサイズは戻す
                            baggageActor.transform.localScale = worldScale;


                            // ローカル座標ちょっと持ち上げる
                            Vector3 localPos = Vector3.zero;
                            // Each actor supplies its own vertical offset above the bone.
                            localPos.y = baggageActor.bodyInformation.buddyCActionYOffset;
                            baggageActor.transform.localPosition = localPos;
                            baggageActor.transform.localRotation = Quaternion.identity;
                            // Velocities are zeroed before the body becomes kinematic so no
                            // leftover motion is kept.
                            if ( baggageActor.unityRigidbody ) {
                                baggageActor.unityRigidbody.velocity        = Vector3.zero;
                                baggageActor.unityRigidbody.angularVelocity = Vector3.zero;
                            }
                            // Gravity, solid collision and dynamics are switched off so physics
                            // does not pull the object off the bone while it is carried.
                            baggageActor.SetUnityUseGravity(false);
                            baggageActor.SetColliderIsTrigger(true);
                            baggageActor.SetRigidbodyIsKinematic(true);
                        }

                        // Runs every frame while aiming, keeping the act parameter at zero.
                        ai.actor.actPlayback.SetActParameter(Vector3.zero);

                        // 投げる目的地を決めます
                        cameraThrowPos          = CalcGimmickThrowPosition(baggageActor);

                        // 投げる目的地の方向を向く
                        Vector3 throwPositionDir = cameraThrowPos - ai.actor.transform.position;
                        // Only the horizontal part of the aim direction is used, so the buddy
                        // stays upright.
                        Quaternion rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(throwPositionDir.normalized, Vector3.up));
                        // RotateTowards limits the turn to the speed constant times deltaTime
                        // degrees per frame. The buddy turns gradually toward the aim point
                        // instead of snapping.
                        ai.actor.transform.rotation = Quaternion.RotateTowards( ai.actor.transform.rotation, rotation, deltaTime * Constants.kBuddyCActionRotationSpeed );

                        // The throw is committed only after the act reaches its shift state and
                        // the buddy action button is released.
                        if (   ai.actor.actPlayback.isState(    ActPlaybackState.State.Attack_Shift                        )
                            && m_plBrain.input.ButtonRelease(   m_plBrain.BuddyActionButton, 0                            )
                        ) {
                            RequestNextLocalState();// -> next : throw
                        }
                    } break;

                    // 投げる動作
                    case (int)MoveMode.Warp2:
                        // On entry the smooth turn is completed instantly so the throw leaves
                        // exactly along the last aim.
                        if ( isLocalStateFirst ) {
                            Vector3 throwPositionDir    = cameraThrowPos - ai.actor.transform.position;
                            Quaternion rotation         = Quaternion.LookRotation(Vector3.ProjectOnPlane(throwPositionDir.normalized, Vector3.up));
                            ai.actor.transform.rotation = rotation;

                            ai.actor.actPlayback.RequestAct(kActionID_Throw);
                        }

                        // Missing baggage aborts to Wait, but only after the first frame has
                        // already requested the throw act.
                        App.ActorCartridge.Actor actor = ai.actor.baggageActor;
                        if ( null == actor ) {
                            ai.RequestThinkMode( App.AICore.ThinkMode.Wait ); return;
                        }

                        // When the buddy's throw act reaches InnerState00, the carried actor
                        // starts its thrown act and the state advances.
                        if ( ai.actor.actPlayback.isState(ActPlaybackState.State.InnerState00) ) {
                            actor.actPlayback.RequestAct(DataTableAct.ID.EX_THROW, false);
                            RequestNextLocalState();
                        }
                        break;
                        
                    // 投げた後、ボタンが押されたら掴みからやり直す
                    case 3:
                        // State 3 aborts to Wait if the lift target has gone.
                        if ( null == (AIBase.info.player.brain.brainClass as ActorBrainPlayer).buddyCLiftTarget ) {
                            ai.RequestThinkMode( App.AICore.ThinkMode.Wait ); return;
                        }

                        // Pressing the button again during InnerState01 restarts from the grab.
                        if (    ai.actor.actPlayback.isState(ActPlaybackState.State.InnerState01)
                            &&  m_plBrain.input.ButtonDown(m_plBrain.BuddyActionButton, 0)
                        ) {
                            RequestLocalState((int)MoveMode.NavMesh);
                        }
                        break;
                }
                
                // These checks run after the switch, so they are skipped on frames where a case
                // returned early. If no managed act is playing, or the player brain leaves
                // buddy-action mode, control falls back to Wait.
                if ( !ai.actor.actPlayback.isActiveAct( kManagedActIDArray ) ) { ai.RequestThinkMode( App.AICore.ThinkMode.Wait ); return; }
                if ( !brainPlayer.IsInBuddyAction() ) { ai.RequestThinkMode( App.AICore.ThinkMode.Wait ); return; }
            }

            /// <summary>
            /// リフトから開放
            /// </summary>
            public override void OnExit() {
                // Pairs with the enable in OnEntry.
                ai.NavMeshSearchEnable(false);

                // A buddy still holding baggage plays its damage-exit act. Otherwise a managed act
                // that is still playing is replaced with IDLE.
                if ( ai.actor.baggageActor ) {
                    ai.actor.actPlayback.RequestAct( ActionID.BUDDY_DMG_EXIT );
                }
                else if ( ai.actor.actPlayback.isActiveAct( kManagedActIDArray ) ) {
                    // 投げれなかったタイミング
                    ai.actor.actPlayback.RequestAct( ActionID.IDLE );
                }
                // Cleanup is unconditional so the next action request starts from no baggage and
                // no pending request, with the player flag cleared.
                ai.actor.UnsetBaggage();
                ai.ClearBuddyActionRequest();
                (AIBase.info.player.brain.brainClass as ActorBrainPlayer).SetInBuddyAction(false);
            }

            /// <summary>
            /// Values 0 to 2 are used as local state indices. State 3 is handled by its raw number
            /// in OnUpdate.
            /// </summary>
            private enum MoveMode {
                NavMesh     = 0,
                Warp        = 1,
                Warp2       = 2,
                None        = -1
            }
        }

        //--------------------------------------------------------
        //
        //      その場で攻撃します
        //
        private class ThinkBuddyAttack : App.AICore.ThinkBase<AIBuddyC> {
            /// <summary>
            /// Each array is indexed by (int)buddyAttackLevel, so it needs one entry per level in
            /// level order.
            /// </summary>
            private static readonly DataTableAct.ID[] kActionID_Attack1   = new DataTableAct.ID[] {
                DataTableAct.ID.BUDDY_ATTACK_00,
                DataTableAct.ID.BUDDY_ATTACK_00_Level2,
                DataTableAct.ID.BUDDY_ATTACK_00_Level3,
            };
            private static readonly DataTableAct.ID[] kActionID_Attack2   = new DataTableAct.ID[] {
                DataTableAct.ID.BUDDY_ATTACK_01,
                DataTableAct.ID.BUDDY_ATTACK_01_Level2,
                DataTableAct.ID.BUDDY_ATTACK_01_Level3,
            };
            private static readonly DataTableAct.ID[] kActionID_StartArray = new DataTableAct.ID[] {
                DataTableAct.ID.BUDDY_ATTACK_START,
                DataTableAct.ID.BUDDY_STEP_IN,
                DataTableAct.ID.BUDDY_WARP_IN,
            };
            /// <summary>
            /// Covers every act this mode may play, including the approach acts. The updates return
            /// to Wait when none of them is active.
            /// </summary>
            private static readonly DataTableAct.ID[] kManagedActIDArray = new DataTableAct.ID[] {
                kActionID_Attack1[0], kActionID_Attack1[1], kActionID_Attack1[2],
                kActionID_Attack2[0], kActionID_Attack2[1], kActionID_Attack2[2],
                kActionID_StartArray[0], kActionID_StartArray[1], kActionID_StartArray[2],
            };

            /// <summary>
            /// The positive angle is used for the approach offset and kBuddyAttackOffsetAngle for
            /// the final facing; both are Y rotations in degrees.
            /// </summary>
            private const float kBuddyAttackStartOffsetAngle    = 45f;
            private const float kBuddyAttack1OffsetXZFowardLength   = 0.5f;
            private const float kBuddyAttack2OffsetXZFowardLength   = 1f;
            private const float kBuddyAttackOffsetAngle         = -45f;
            private const float kBuddyAttackOffsetXZRightLength = 0.65f;

            private BuddyAttackActionRequest    buddyAttackType = BuddyAttackActionRequest.None;
            private DataTableAct.ID             currentAttackAction = ActionID.NONE;
            /// <summary>
            /// Shared movement helper. It is re-initialized on every entry, then given a goal, and
            /// it performs the approach used in the NavMesh state.
            /// </summary>
            private AIBuddyBase.BuddyAttackActionMove   moveWork = new AIBuddyBase.BuddyAttackActionMove();

            /// <summary>
            /// Set by the entry callback from ThinkWait and used as the array index in OnEntry.
            /// </summary>
            public  BuddyAttackLevel            buddyAttackLevel;


            /// <summary>
            /// The callback must run first because it sets buddyAttackLevel, which the switch below
            /// reads.
            /// </summary>
            public override void OnEntry(Action<App.AICore.IThinkBase> entryCallback) {
                entryCallback?.Invoke(this);

                buddyAttackType     = ai.buddyAttackActionRequest;

                //  StepIn, WarpInModeの移動先を設定 AttackOffsetPosをゴールポジションに設定
                moveWork.Initialize();
                // Example for Attack01 with camera forward (0,0,1) and right (1,0,0): the step-in
                // direction rotated 45° is (0.707,0,0.707). The goal is player + (0.65,0,0) +
                // (0.354,0,0.354), which is player + (1.004,0,0.354). Attack02 uses player +
                // (0,0,1).
                switch ( buddyAttackType ) {
                    case BuddyAttackActionRequest.Attack01 : {
                        currentAttackAction = kActionID_Attack1[(int)buddyAttackLevel];

                        Vector3 stepInDirection = Quaternion.Euler(0f, kBuddyAttackStartOffsetAngle, 0f) * AIBase.info.camraXZPlaneFoward;
                        Vector3 buddyCRight     = AIBase.info.camraXZPlaneRight;
                        moveWork.goalPosition   = AIBase.info.playerPosition
                                                        + buddyCRight * kBuddyAttackOffsetXZRightLength
                                                        + stepInDirection * kBuddyAttack1OffsetXZFowardLength;
                    } break;
                    case BuddyAttackActionRequest.Attack02 : {
                        // Any other request leaves currentAttackAction and the goal unchanged from
                        // their previous values.
                        currentAttackAction = kActionID_Attack2[(int)buddyAttackLevel];

                        Vector3 attackDirection = AIBase.info.camraXZPlaneFoward;
                        moveWork.goalPosition   = AIBase.info.playerPosition
                                                    + attackDirection * kBuddyAttack2OffsetXZFowardLength;
                    } break;
                }

                //  位置をグラウンド定義
                if ( !AIBase.info.player.controller.characterController.isGround ) { moveWork.GoalPositionGround(); }

                // あまり意味がない
                Rensaren.GameFrame.CartridgeBase<App.Core.BattleUIManager>.Instance.partyStatusPane.RequestBuddyExpression(BuddyType.C, DataTableBattleBuddyExpression.ID.Angered_Temporary);

                // Navmesh search stays on until OnExit.
                ai.NavMeshSearchEnable(true);

                Rensaren.GameFrame.CartridgeBase<App.Core.PlatformSpecificGF>.Instance.GenericManager.UnlockOnUseBuddyAttackATrophy(DataTableBuddy.ID.Komimi);
            }

            //--------------------------------------------------
            //
            public override void OnUpdate(float deltaTime) {
                // The attack type is fixed at entry, so a request that changes mid-mode does not
                // switch handlers.
                switch ( buddyAttackType ) {
                    case BuddyAttackActionRequest.Attack01 : { Attack1Update(deltaTime); break; }
                    case BuddyAttackActionRequest.Attack02 : { Attack2Update(deltaTime); break; }
                }
            }

            /// <summary>
            /// The NavMesh state runs the helper until it reports arrival. The Warp state then
            /// places, orients and fires the attack act on its first frame.
            /// </summary>
            private void Attack1Update(float deltaTime) {
                switch ( localStateActive ) {
                    case (int)MoveMode.NavMesh : {
                        // moveWork.Update returning false means the approach is still in progress.
                        if ( !moveWork.Update(ai, isLocalStateFirst, localStateTime, kActionID_StartArray) ) { return; }
                        RequestNextLocalState();
                    } break;
                    case (int)MoveMode.Warp    : {
                        // Only the first Warp frame does work. It ends by requesting Wait, so this
                        // mode hands over right after starting the attack.
                        if ( !isLocalStateFirst ) { break; }

                        switch ( moveWork.moveMode ) {
                            case AIBuddyBase.BuddyAttackActionMove.MoveMode.Warp  : { ai.SetPosition(moveWork.targetGoal); break; }
                            case AIBuddyBase.BuddyAttackActionMove.MoveMode.Warp2 : { ai.SetPosition(moveWork.targetGoal); ai.SetRotation(moveWork.startDirection); break; }
                            default: break;
                        }

                        // The final facing is camera forward turned by -45°, overriding whatever
                        // startDirection the helper produced.
                        moveWork.startDirection  = Quaternion.Euler(0f, kBuddyAttackOffsetAngle, 0f) * AIBase.info.camraXZPlaneFoward;

                        ai.SetPosition(moveWork.targetGoal); // For some x,z missing setting
                        ai.SetRotation(moveWork.startDirection);
                        ai.actor.actPlayback.RequestAct(currentAttackAction);
                        // The attack act keeps playing after control returns to Wait.
                        ai.RequestThinkMode( App.AICore.ThinkMode.Wait );
                    } break;
                }

                // If none of the start or attack acts is playing, for example after an
                // interruption, the mode ends early.
                if ( !ai.actor.actPlayback.isActiveAct( kManagedActIDArray ) ) { ai.RequestThinkMode( App.AICore.ThinkMode.Wait ); return; }
            }

            private void Attack2Update(float deltaTime) {
                switch ( localStateActive ) {
                    case (int)MoveMode.NavMesh : {
                        if ( !moveWork.Update(ai, isLocalStateFirst, localStateTime, kActionID_StartArray) ) { return; }
                        RequestNextLocalState();
                    } break;
                    case (int)MoveMode.Warp    : {
                        // The first frame applies the helper's warp placement; a NavMesh move
                        // needs no correction.
                        if ( isLocalStateFirst ) {
                            switch ( moveWork.moveMode ) {
                                case AIBuddyBase.BuddyAttackActionMove.MoveMode.NavMesh : break;
                                case AIBuddyBase.BuddyAttackActionMove.MoveMode.Warp    : {
                                    ai.SetPosition(moveWork.targetGoal);
                                } break;
                                case AIBuddyBase.BuddyAttackActionMove.MoveMode.Warp2   : {
                                    ai.SetPosition(moveWork.targetGoal);
                                    ai.SetRotation(moveWork.startDirection);
                                } break;
                            }
                        }

                        // ワープアニメーションが終わる頃に実行したい
                        if ( localStateTime > 0.050000004f ) {
                            // Reached only after the local state has lasted more than 0.050000004
                            // seconds, so the attack starts a few frames after the warp instead of
                            // on its first frame.
                            ai.SetPosition(moveWork.targetGoal); // For some x,z missing setting
                            ai.SetRotation(moveWork.startDirection);
                            ai.actor.actPlayback.RequestAct(currentAttackAction);
                            ai.RequestThinkMode( App.AICore.ThinkMode.Wait );
                        }
                    } break;
                }

                if ( !ai.actor.actPlayback.isActiveAct( kManagedActIDArray ) ) { ai.RequestThinkMode( App.AICore.ThinkMode.Wait ); return; }
            }

            /// <summary>
            /// Clears the attack request so ThinkWait does not re-enter this mode on the next
            /// frame.
            /// </summary>
            public override void OnExit() {
                ai.NavMeshSearchEnable(false);

                ai.ClearBuddyAttackRequest();
            }

            /// <summary>
            /// Only NavMesh and Warp are handled by the attack updates.
            /// </summary>
            private enum MoveMode {
                NavMesh     = 0,
                Warp        = 1,
                Warp2       = 2,
                None        = -1
            }
        }
    }
}
