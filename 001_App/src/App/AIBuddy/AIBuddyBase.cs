/*
 * Controls a companion character that follows the player. Each frame, AIUpdate first checks
 * whether this actor is still the active buddy. It then handles the waiting and warp recovery
 * acts, runs the think-mode machine from AIBase, aims the secondary animation, and finally checks
 * distance and height to decide whether to warp. The Entrance and Trace think modes are defined
 * here; Trace steers along a nav path toward a point offset from the player along the camera's
 * ground-plane axes. Attack and action requests arrive as game messages and share one
 * pending-request slot, which derived classes can read and clear through protected members.
 * BuddyAttackActionMove is a helper that is stepped over several frames to reach an attack goal by
 * nav mesh or by a warp act.
 */
using System;
using System.Collections.Generic;
using App.ActorCartridge;
using App.AICore;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.Core;
using Rensaren.GameFrame;
using UniRx;
using UnityEngine;

namespace App.AIBuddy
{
    //================================================================
    // AIBuddyBase.
    //================================================================
    public abstract class AIBuddyBase : AIBase
    {
        /// <summary>
        /// When true and the player has an aim target, AIUpdate points the secondary animation at
        /// the shared buddy aim object every frame.
        /// </summary>
        public bool aimTargetPlayer
        {
            get;
            set;
        } = false;

        //------ Position ------
        private Transform playerHeadNode
        {
            get; set;
        }
        /// <summary>
        /// If the buddy's world height drops below this value, SafePositionUpdate requests the
        /// waiting act instead of warping directly.
        /// </summary>
        protected const float StageYLimiit = -10.00f;
        /// <summary>
        /// Compared against a squared distance, so a warp starts beyond 20 units from the player
        /// (20 * 20 = 400).
        /// </summary>
        protected const float WarpRangeLimiit = 400.0f;
        /// <summary>
        /// Also compared as a squared distance, so it stands for 2 units. SafePositionUpdate only
        /// warps when the distance exceeds both limits.
        /// </summary>
        protected const float WarpMinRangeLimiit = 4.0f;
        /// <summary>
        /// Layer mask used by the ground raycasts in WaitingUpdate and WarpPosition.
        /// </summary>
        private static readonly LayerMask warpLayerMask = 524801;
        /// <summary>
        /// The offset is applied on the camera's ground-plane axes: z along camera forward and x
        /// along camera right. Normally the target is 2 units behind the player as seen by the
        /// camera (z = -2). While the player brain reports a buddy action, the target is 1 unit
        /// ahead instead. A null brain class uses the normal offset.
        /// </summary>
        protected Vector3 moveTargetPosition
        {
            get
            {
                if (info.player.brain.brainClass != null)
                {

                    if ((info.player.brain.brainClass as ActorBrainPlayer).IsInBuddyAction())
                    {
                        return info.playerPosition + kMoveTargetActionOffset.z * info.camraXZPlaneFoward + kMoveTargetActionOffset.x * info.camraXZPlaneRight;
                    }
                    else
                    {
                        return info.playerPosition + kMoveTargetOffset.z * info.camraXZPlaneFoward + kMoveTargetOffset.x * info.camraXZPlaneRight;

                    }
                }
                else
                {
                    return info.playerPosition + kMoveTargetOffset.z * info.camraXZPlaneFoward + kMoveTargetOffset.x * info.camraXZPlaneRight;

                }
            }
        }
        /// <summary>
        /// Normal follow offset, read as (right, unused, forward) in camera axes. Only x and z are
        /// used.
        /// </summary>
        private Vector3 kMoveTargetOffset = new Vector3(0.0f, 0.0f, -2.0f);
        private Vector3 kMoveTargetActionOffset = new Vector3(0.0f, 0.0f, 1.0f);
        /// <summary>
        /// Built once in the constructor. It is registered only on the first, non-pooled
        /// initialize.
        /// </summary>
        private readonly Dictionary<ThinkMode, IThinkBase> baseDictionary;

        /// <summary>
        /// Entrance and Trace are shared by every buddy; each buddy adds its own Wait, BuddyAttack
        /// and BuddyAction over these in AIInitialize.
        /// </summary>
        protected AIBuddyBase()
        {
            baseDictionary = new Dictionary<ThinkMode, IThinkBase>
            {
                { ThinkMode.Entrance, new ThinkEntrance() },
                { ThinkMode.Trace, new ThinkTrace() },
            };
        }

        //------ Setup ---------
        public override AIType AIGeType()
        {
            return AIType.Buddy;
        }

        /// <summary>
        /// When fromPool is false, this is first-time setup: the think dictionary and the message
        /// subscription are registered once, so reusing a pooled instance does not add a second
        /// subscription. Every initialize, pooled or not, restarts at Entrance, drops any pending
        /// attack or action request, and turns navigation on.
        /// </summary>
        public override void AIInitialize(bool fromPool)
        {
            if (fromPool == false)
            {
                SetThinkModeDictionary(baseDictionary);
                SetMessageReciver();
            }
            RequestThinkMode(ThinkMode.Entrance);
            // Attack Action Request
            ClearBuddyAttackRequest();
            // Action Request
            ClearBuddyActionRequest();
            NavUse(true);
        }

        /// <summary>
        /// Runs in a fixed order: active-buddy check, distance-exit guard, waiting recovery, think
        /// machine, aim, and safe-position check. Each early return skips every later step for that
        /// frame.
        /// </summary>
        public override void AIUpdate(float deltaTime)
        {
            // If another buddy is now active, this one stops thinking and plays the exit act. Its
            // pushing collider is disabled so it no longer pushes other bodies.
            if (GameManager.BuddyActorID(GameManager.Instance.activeBuddy) != actor.actorID)
            {
                ForceExitThink();
                // This guard requests the exit act only once, instead of restarting it every
                // frame.
                if (actor.actPlayback.activeActID != DataTableAct.ID.BUDDY_EXIT)
                {
                    actor.actPlayback.RequestAct(DataTableAct.ID.BUDDY_EXIT);
                    if (actor.pushingCollider != null)
                    {
                        actor.pushingCollider.enabled = false;

                    }
                }
                return;
            }

            DataTableAct.ID activeActID = actor.actPlayback.activeActID;
            // While the distance-exit act plays, nothing else runs, including the think machine
            // and the warp checks.
            if (DataTableAct.ID.BUDDY_DIST_EXIT == activeActID)
            {
                return;
            }

            if (actor.actPlayback.activeActID == DataTableAct.ID.BUDDY_WAITING)
            {
                // A true result ends the frame while waiting. A false result, which happens when a
                // request is pending and a warp was just started, lets the think machine run in
                // the same frame.
                if (WaitingUpdate(deltaTime) == true)
                {
                    return;
                }
            }

            base.AIUpdate(deltaTime);

            if (info.playerAimTarget != null && aimTargetPlayer == true)
            {

                // During a buddy action the aim point is 20 units along the camera forward from
                // the buddy. Otherwise it copies the player's aim target position. Both branches
                // move the same shared aimTargetBuddy object and clear the world offset.
                if (info.player != null && ((ActorBrainPlayer)info.player.brain.brainClass).IsInBuddyAction())
                {
                    var targetPosition = actor.transform.position + info.camraFoward * 20;

                    var secondaryAnimation = (SecondaryAnimation_char)actor.secondaryAnimation;
                    var target = CartridgeBase<WorldObjects>.Instance.aimTargetBuddy;
                    target.transform.position = targetPosition;
                    secondaryAnimation.node_Target = target.transform;
                    secondaryAnimation.node_TargetWorldOffset = Vector3.zero;
                    secondaryAnimation.aimStart = true;
                }
                else
                {
                    var target = CartridgeBase<WorldObjects>.Instance.aimTargetBuddy;
                    target.transform.position = info.playerAimTarget.position;

                    var secondaryAnimation = (SecondaryAnimation_char)actor.secondaryAnimation;
                    secondaryAnimation.node_Target = target.transform;
                    secondaryAnimation.node_TargetWorldOffset = Vector3.zero;
                    secondaryAnimation.aimStart = true;
                }
            }

            // This runs after the think update, so the distance and height checks use this frame's
            // resulting position.
            SafePositionUpdate();
        }

        /// <summary>
        /// Returns true when the waiting act should keep the frame. With a pending attack or action
        /// request, it warps and returns false. After more than 1 of act time, it warps only if the
        /// player is grounded and ground is found 1 unit behind the player; it returns true either
        /// way, so waiting repeats until both conditions hold. Before that, the buddy is parked
        /// above the player.
        /// </summary>
        public bool WaitingUpdate(float deltaTime)
        {
            if (isBuddyAttackRequest == true || isBuddyActionRequest == true)
            {
                WarpPosition();

                return false;
            }
            if (actor.actPlayback.actTime > 1)
            {
                var warpPosition = info.playerPosition + -info.playerFoward;

                RayCast3D.HitInfo hitInfo;
                // The ray starts 3 units above the spot and reaches 4 units down, so it finds
                // ground from 3 units above to 1 unit below the player's height at that spot.
                if (info.player.controller.characterController.isGround && 0 < RayCast3D.Raycast(out hitInfo, warpPosition + Vector3.up * 3.0f, Vector3.down * 4.0f,
                        warpLayerMask, 0.0f, true))
                {
                    WarpPosition();
                    return true;
                }

                return true;
            }
            else
            {
                // Every frame until the act time passes 1, the buddy is held 100 units above the
                // player.
                var warpPosition = info.playerPosition + Vector3.up * 100.0f;
                actor.transform.position = warpPosition;
                return true;
            }

        }

        /// <summary>
        /// Skipped during the distance-exit and waiting acts. Example: a player 25 units away gives
        /// a squared distance of 625 &gt; 400, so the buddy warps. At 15 units the result is 225
        /// and nothing happens. A buddy below -10 in height instead requests the waiting act, which
        /// WaitingUpdate later resolves with a warp.
        /// </summary>
        public void SafePositionUpdate()
        {
            if (actor.actPlayback.activeActID == DataTableAct.ID.BUDDY_DIST_EXIT)
            {
                return;
            }
            if(actor.actPlayback.activeActID == DataTableAct.ID.BUDDY_WAITING)
            {
                return;
            }

            var sqrLength = (info.playerPosition - myPosition).sqrMagnitude;

            if (sqrLength > WarpRangeLimiit && sqrLength > WarpMinRangeLimiit)
            {
                WarpPosition();
                return;
            }
            else if (myPosition.y < StageYLimiit)
            {
                actor.actPlayback.RequestAct(DataTableAct.ID.BUDDY_WAITING);
                return;
            }

        }

        /// <summary>
        /// Plays the warp-in act, resets the physics bones, and places the buddy 1 unit behind the
        /// player along the player's forward direction. It faces the player's forward direction,
        /// and the nav agent is warped and its path cleared so the next search plans from the new
        /// spot.
        /// </summary>
        public void WarpPosition()
        {
            actor.actPlayback.RequestAct(DataTableAct.ID.BUDDY_WARP_IN);
            actor.ResetPhysicsBone();

            // For an AIBuddyB instance, the hand gimmick is exited before the move.
            if (((object)this) is AIBuddyB)
            {
                (((object)this) as AIBuddyB).ExitHandGimmick();
            }

            var warpPosition = info.playerPosition;
            warpPosition += -info.playerFoward;


            var rayStart = warpPosition;
            RayCast3D.HitInfo hitInfo;
            // The ray runs from 10 units above to 5 units below the spot. If it misses, the
            // player's own height is kept.
            if (0 < RayCast3D.Raycast(out hitInfo, rayStart + Vector3.up * 10.0f, Vector3.down * 15.0f,
                warpLayerMask, 0.0f, true))
            {
                warpPosition.y = hitInfo.point.y;
            }

            SetPosition(warpPosition);

            var warpForward = info.playerFoward;
            SetRotation(warpForward);

            NavWarp(warpPosition);
            NavResetPath();
        }

        //------ BuddyAttack ------
        protected enum BuddyAttackActionRequest
        {
            /// <summary>
            /// Attack01 and Attack02 count as attack requests, Action counts as an action request,
            /// and None marks an empty slot. All of them share m_attackActionRequest, so only one
            /// request of any kind is pending at a time.
            /// </summary>
            Attack01,
            Attack02,
            Action,
            None,
        };

        protected BuddyAttackActionRequest buddyAttackActionRequest
        {
            get
            {
                return m_attackActionRequest;
            }
        }

        /// <summary>
        /// True only for Attack01 or Attack02.
        /// </summary>
        public bool isBuddyAttackRequest
        {
            get
            {
                if (m_attackActionRequest != BuddyAttackActionRequest.None && m_attackActionRequest != BuddyAttackActionRequest.Action)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True only for Action.
        /// </summary>
        protected bool isBuddyActionRequest
        {
            get
            {
                if (m_attackActionRequest != BuddyAttackActionRequest.None && m_attackActionRequest == BuddyAttackActionRequest.Action)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Each clear resets only its own kind, so clearing attacks leaves a pending Action in
        /// place, and the reverse holds too.
        /// </summary>
        protected void ClearBuddyAttackRequest()
        {
            if (m_attackActionRequest == BuddyAttackActionRequest.Attack01 || m_attackActionRequest == BuddyAttackActionRequest.Attack02)
            {
                m_attackActionRequest = BuddyAttackActionRequest.None;
            }
        }

        protected void ClearBuddyActionRequest()
        {
            if (m_attackActionRequest == BuddyAttackActionRequest.Action)
            {
                m_attackActionRequest = BuddyAttackActionRequest.None;
            }
        }

        /// <summary>
        /// First request wins: a new request is stored only when the slot is empty. Any later
        /// request is dropped until the pending one is cleared.
        /// </summary>
        private void SetBuddyAttackRequest(BuddyAttackActionRequest request)
        {
            if (m_attackActionRequest != BuddyAttackActionRequest.None)
            {
                return;
            }
            m_attackActionRequest = request;
        }

        private BuddyAttackActionRequest m_attackActionRequest = BuddyAttackActionRequest.None;
        /// <summary>
        /// Arguments from the most recent action message. attackActionRequestArgInt is also read as
        /// the buddy item ID when the finishing gimmick spawns.
        /// </summary>
        protected Vector3 attackActionRequestArgVec3
        {
            get;
            set;
        }
        protected int attackActionRequestArgInt
        {
            get;
            set;
        }
        protected object attackActionRequestArgObject
        {
            get;
            set;
        }


        protected enum BuddyAttackLevel
        {
            Level1,
            Level2,
            Level3,
        };

        /// <summary>
        /// True while the think machine is in BuddyAttack mode.
        /// </summary>
        public bool IsNowBuddyAttack()
        {
            if (thinkModeActive == ThinkMode.BuddyAttack) return true;
            return false;
        }
        
        /// <summary>
        /// True while the think machine is in BuddyAction mode.
        /// </summary>
        public bool IsNowBuddyAction()
        {
            if (thinkModeActive == ThinkMode.BuddyAction) return true;
            return false;
        }

        //------ Message ---------
        private void SetMessageReciver()
        {
            // Packets are ignored while the actor is inactive. AddTo ties the subscription's
            // lifetime to the actor's game object.
            GameManager.Instance.Reciver().Where(x =>
                {
                    return actor.IsActive();
                })
                .Subscribe(packet =>
                       {
                           switch (packet.id)
                           {
                               case DataTableMessage.ID.InGame_RequestBuddyAttack:
                                   {
                                       // Only the active buddy accepts attacks. argInt 0 maps to
                                       // Attack01 and 1 to Attack02; any other value is ignored.
                                       if (GameManager.BuddyActorID(GameManager.Instance.activeBuddy) != actor.actorID)
                                       {
                                           return;
                                       }
                                       switch (packet.argInt)
                                       {
                                           case 0:
                                               {
                                                   SetBuddyAttackRequest(BuddyAttackActionRequest.Attack01);

                                               }
                                               break;
                                           case 1:
                                               {
                                                   SetBuddyAttackRequest(BuddyAttackActionRequest.Attack02);

                                               }
                                               break;
                                       }
                               }
                                   break;
                               case DataTableMessage.ID.InGame_RequestBuddyAction:
                                   {
                                       if (GameManager.BuddyActorID(GameManager.Instance.activeBuddy) != actor.actorID)
                                       {
                                           return;
                                       }
                                       // A second action request is dropped while one is already
                                       // pending.
                                       if (isBuddyActionRequest == true)
                                       {
                                           return;
                                       }

                                       // The arguments below are written whether or not the slot
                                       // accepted the Action request.
                                       SetBuddyAttackRequest(BuddyAttackActionRequest.Action);
                                       attackActionRequestArgVec3 = packet.argVector3;
                                       attackActionRequestArgObject = packet.argReference0;
                                       attackActionRequestArgInt = packet.argInt;
                                   }
                                   break;
                               case DataTableMessage.ID.ActEventGimmickSpawn:
                                   {
                                       // Handles only spawn events whose first reference is this
                                       // actor. argReference1 is an array of spawn parameters, and
                                       // argInt is the index into it.
                                       if (packet.argReference0 == (object)actor)
                                       {
                                           var gp = ((ActPlaybackGimmickSpwan.Parameter[])packet.argReference1)[packet.argInt].gimmickSpwanParameter;

                                           // This gimmick ID is replaced by the gimmick actor of
                                           // Iyo's currently equipped weapon, then spawned without
                                           // a callback.
                                           if (DataTableActor.ID.GIMMICK_CHAR_011 == gp.gimmickActorID)
                                           {

                                               var weapon = GameManager.Instance.GetBattleCharacterActiveWeapon(BattleCharacterType.Iyo);
                                               var weaponData = CartridgeBase<DataTable>.Instance.GetTable<DataTableWeapon>().Data(weapon);

                                               gp.gimmickActorID = (DataTableActor.ID)weaponData.gimmickActor;

                                               ActPlaybackGimmickSpwan.Create(actor, gp).Forget();
                                               return;
                                           }
                                           //イヨのバディAのトドメギミック生成
                                           if (DataTableActor.ID.GIMMICK_CHAR_001 == gp.gimmickActorID)
                                           {

                                               // The buddy item ID comes from the last action
                                               // request's argInt. The item's actorID replaces the
                                               // gimmick ID, and the callback places the spawned
                                               // actor.
                                               var buddyWeaponID = (DataTableBuddyItem.ID)attackActionRequestArgInt;
                                               var buddyData = CartridgeBase<DataTable>.Instance.GetTable<DataTableBuddyItem>().Data(buddyWeaponID);

                                               var actorID = (DataTableActor.ID)buddyData.actorID;
                                               gp.gimmickActorID = actorID;

                                               ActPlaybackGimmickSpwan.Create(actor, gp, onBuddyAGImmickCreatedCallback).Forget();
                                           }
                                       }
                                   }
                                   break;
                               default:
                                   break;
                           }
                       }).AddTo(actor.gameObject);

        }


        /// <summary>
        /// Sets the spawned gimmick at the body's action Y offset on its local axes. It then moves
        /// it to section -1 and clears the far-clip, stage-section and talk-event inactive flags so
        /// none of them hide it.
        /// </summary>
        private void onBuddyAGImmickCreatedCallback(Actor gimmickActor, Actor parentActor, ActPlaybackGimmickSpwan.GimmickSpwanParameter gp)
        {
            // 座標初期化
            gimmickActor.transform.localPosition = new Vector3(0, gimmickActor.bodyInformation.buddyAActionYOffset, 0);

            //対象をフィールドでの非表示をセクションに変更
            if (gimmickActor.worldObject != null)
            {
                gimmickActor.worldObject.SetSectionNo(-1);
                gimmickActor.worldObject.SetInactive(WorldObject.INACTIVE_TYPE.FAR_CLIP, false);
                gimmickActor.worldObject.SetInactive(WorldObject.INACTIVE_TYPE.STAGE_SECTION, false);
                gimmickActor.worldObject.SetInactive(WorldObject.INACTIVE_TYPE.TALK_EVENT, false);
            }
        }

        //------ ThinkEntrance ---------
        private class ThinkEntrance : ThinkBase<AIBuddyBase>
        {
            /// <summary>
            /// Phase00 has value 0, the local state a think starts in.
            /// </summary>
            private enum LocalState
            {
                Phase00,
                None = -1,
            }

            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
            }
            /// <summary>
            /// In Phase00 it requests Wait, passing entryInit as the entry callback for the next
            /// think.
            /// </summary>
            public override void OnUpdate(float deltaTime)
            {
                void entryInit(IThinkBase think)
                {
                    (think as ThinkTrace).argTestvalue = 123;
                }

                if (localStateActive == (int)LocalState.Phase00)
                {
                    ai.RequestThinkMode(ThinkMode.Wait, entryInit);
                }
            }
            public override void OnExit()
            {

            }
        }

        //------ ThinkTrace ---------
        private class ThinkTrace : ThinkBase<AIBuddyBase>
        {
            /// <summary>
            /// Defaults to -1 and can be set through an entry callback.
            /// </summary>
            public int argTestvalue
            {
                get;
                set;
            } = -1;

            /// <summary>
            /// Turning speeds are in degrees per second. kActionChangeLength is the waypoint
            /// distance that separates MOVE from MOVE_LOOKAT.
            /// </summary>
            private readonly float kThinkActionMOVE_LOOKAT_RotationAnglePerSeconds = 90.0f;
            private readonly float kThinkActionMOVE_RotationAnglePerSeconds = 180.0f;
            private readonly float kActionChangeLength = 2.0f;

            /// <summary>
            /// Calls the entry callback first so the caller can set fields before the first update,
            /// then clears the nav path so the first search plans fresh.
            /// </summary>
            public override void OnEntry(Action<IThinkBase> entryCallback)
            {
                if (entryCallback != null) entryCallback(this);
                //ThinkTrace側のNavは即更新する

                ai.NavResetPath();
            }
            /// <summary>
            /// The first update starts the look-at move and advances the local state. Later updates
            /// replan toward the follow point each frame and steer the current move act.
            /// </summary>
            public override void OnUpdate(float deltaTime)
            {
                //応対無しで即遷移する
                if (0 == localStateActive)
                {
                    ai.actor.actPlayback.RequestAct(DataTableAct.ID.MOVE_LOOKAT);
                    if (ai.actor.actPlayback.activeActID != DataTableAct.ID.MOVE_LOOKAT)
                    {
                        // If the requested act has not become active yet, the blend parameter is
                        // zeroed.
                        ai.actor.actPlayback.SetActParameter(Vector3.zero);
                    }
                    RequestNextLocalState();
                    return;
                }

                // If the act is neither move act, for example after another act took over, control
                // returns to Wait.
                if (DataTableAct.ID.MOVE_LOOKAT != ai.actor.actPlayback.activeActID && DataTableAct.ID.MOVE != ai.actor.actPlayback.activeActID)
                {
                    ai.RequestThinkMode(ThinkMode.Wait);
                    return;
                }

                // A pending attack or action request also hands control back to Wait.
                if (ai.isBuddyActionRequest == true || ai.isBuddyAttackRequest == true)
                {
                    ai.RequestThinkMode(ThinkMode.Wait);
                    return;
                }

                // The path is searched again every frame, and NavNext gives the next waypoint to
                // steer toward.
                ai.NavSearch(ai.myPosition, ai.moveTargetPosition);
                Vector3 gotoPosition;
                ai.NavNext(out gotoPosition);

                //遠すぎる場合 離脱アクション利用の為 ワープしない ワープはBTcore.NavNext() 側で！
                if (ai.navHasPath && !ai.navIsToGoal)
                {
                    // A path exists but does not reach the goal: the buddy stops, returns to Wait,
                    // and plays the distance-exit act, which AIUpdate then leaves untouched until
                    // it ends.
                    ai.actor.actPlayback.SetActParameter(Vector3.zero);
                    ai.RequestThinkMode(ThinkMode.Wait);
                    ai.actor.actPlayback.RequestAct(DataTableAct.ID.BUDDY_DIST_EXIT, false);
                    ai.NavResetPath();
                    return;
                }

                // Horizontal vector to the next waypoint. A zero vector gives a zero direction and
                // zero length.
                var toVector = Vector3.ProjectOnPlane(gotoPosition - ai.myPosition, Vector3.up);
                var toDirection = toVector.normalized;
                var toLength = toVector.magnitude;

                //この実行をしない場合にゃーんは画面奥になって邪魔に見えてしまう
                DataTableAct.ID action = DataTableAct.ID.NONE;
                // Example: a waypoint 1.5 units away selects MOVE_LOOKAT, and one 3 units away
                // selects MOVE.
                if (toLength < kActionChangeLength)
                {
                    action = DataTableAct.ID.MOVE_LOOKAT;
                }
                else
                {
                    action = DataTableAct.ID.MOVE;
                }

                //11/11 以下はアクションだけしか見ていないがにゃーんの場合その状態なのに actTimeが0以上だと再生しないことがあった
                //よってactTimeを少し見る
                if (ai.actor.actPlayback.activeActID != action &&
                    ai.actor.actPlayback.actTime > 0.5f &&
                    ai.actor.actPlayback.isState(ActPlaybackState.State.Idle_Shift))
                {
                    // The switch only happens once the current act has run past 0.5 of act time
                    // and is in the Idle_Shift state.
                    ai.actor.actPlayback.RequestAct(action);
                }

                switch (ai.actor.actPlayback.activeActID)
                {
                    case DataTableAct.ID.MOVE:
                        {
                            // Turns toward the waypoint at 180 degrees per second. x is the
                            // waypoint's lateral component; z is distance times facing, clamped to
                            // 0..1 and halved under 3 units. Example: facing fully and 2.5 away
                            // gives z = 1, halved to 0.5. The blend factor deltaTime * 10 is about
                            // 0.17 per frame at 60 fps.
                            Quaternion toRotation = Quaternion.LookRotation(toDirection, Vector3.up);
                            ai.actor.gameObject.transform.rotation = Quaternion.RotateTowards(ai.actor.gameObject.transform.rotation, toRotation, kThinkActionMOVE_RotationAnglePerSeconds * deltaTime);
                            Vector3 actorRight = ai.actor.gameObject.transform.right;

                            var parameter = Vector3.zero;
                            parameter.x = Vector3.Dot(toDirection, actorRight);
                            var angle = Mathf.Clamp01(Vector3.Dot(toDirection, ai.myForward));
                            parameter.z = Mathf.Clamp01(toLength * angle);
                            if (toLength < kActionChangeLength + 1.0f)
                            {
                                parameter.z *= 0.5f;
                            }

                            parameter = Vector3.Lerp(ai.actor.actPlayback.actParameter, parameter, deltaTime *10 );
                            ai.actor.actPlayback.SetActParameter(parameter);
                        }
                        break;
                    case DataTableAct.ID.MOVE_LOOKAT:
                        {
                            //動く対象 actor. ね
                            Quaternion toRotation = Quaternion.LookRotation(info.playerFoward, Vector3.up);
                            var modelObject = ai.actor.gameObject;
                            modelObject.transform.rotation = Quaternion.RotateTowards(modelObject.transform.rotation, toRotation, kThinkActionMOVE_LOOKAT_RotationAnglePerSeconds * deltaTime);
                            var actorForward = modelObject.transform.forward;
                            Vector3 actorRight = modelObject.transform.right;

                            var parameter = Vector3.zero;
                            parameter.x = Vector3.Dot(toDirection, actorRight);
                            parameter.z = Vector3.Dot(toDirection, actorForward);
                            parameter *= toLength;
                            parameter = Vector3.Lerp(ai.actor.actPlayback.actParameter, parameter, deltaTime);
                            ai.actor.actPlayback.SetActParameter(parameter);
                        }
                        break;
                }
            }

            /// <summary>
            /// Clears the path so the next think does not reuse Trace's route.
            /// </summary>
            public override void OnExit()
            {
                ai.NavResetPath();
            }
        }

        /// <summary>
        /// Stepped over several frames. The first call, with isFirst true, plans and picks a mode
        /// and returns false. Later calls return true once the approach is settled. actIDArray[0]
        /// is the start act, [1] the Warp act and [2] the Warp2 act.
        /// </summary>
        public class BuddyAttackActionMove
        {
            public enum MoveMode
            {
                NavMesh,
                Warp,
                Warp2,
                None = -1,
            }

            /// <summary>
            /// kRayLength is the downward reach of the goal ground probe.
            /// </summary>
            private static readonly LayerMask collisionLayerMask = 524801;
            private static readonly float kRayLength = 10.0f;

            /// <summary>
            /// goalPosition is the input goal and may be overwritten. targetGoal and startDirection
            /// are the results read after Update returns true.
            /// </summary>
            public Vector3 goalPosition = Vector3.zero;
            public Vector3 startDirection = Vector3.forward;
            public MoveMode moveMode = MoveMode.None;
            public Vector3 targetGoal = Vector3.zero;

            //------ function ------
            internal void Initialize()
            {
                goalPosition = Vector3.zero;
                startDirection = Vector3.forward;
                moveMode = MoveMode.None;
                targetGoal = Vector3.zero;
            }
            /// <summary>
            /// Casts a 0.1-radius sphere from 1 unit above the goal down 10 units, which finds
            /// ground from 1 unit above to 9 units below. On a hit it snaps goalPosition.y; on a
            /// miss the goal is left unchanged and the method returns false.
            /// </summary>
            internal bool GoalPositionGround()
            {
                RayCast3D.HitInfo hitInfo;
                if (0 < RayCast3D.SphereCast(out hitInfo, goalPosition + Vector3.up * 1.0f, 0.1f, Vector3.down * kRayLength,
                        collisionLayerMask, 0.0f, true))
                {
                    goalPosition.y = hitInfo.point.y;
                    return true;
                }
                return false;
            }
            internal bool Update(AIBuddyBase ai, bool isFirst, float localStateTime, DataTableAct.ID[] actIDArray)
            {
                //State_Phase00
                //初期化
                if (isFirst)
                {
                    // If the search does not leave navIsSearching set, the goal is treated as
                    // infinitely far, which selects Warp2.
                    var toVector = goalPosition - ai.myPosition;
                    var toSqrLength = toVector.sqrMagnitude;
                    //goalPositionがナビメッシュ上にあれば直接前置はしないので通常移動に戻る

                    ai.NavSearch(ai.myPosition, goalPosition);
                    if (ai.navIsSearching == false)
                    {
                        toSqrLength = float.MaxValue;
                    }

                    toVector = Vector3.ProjectOnPlane(goalPosition - ai.myPosition, Vector3.up);
                    var toDirection = toVector.normalized;

                    ai.SetRotation(toDirection);
                    ai.actor.actPlayback.SetActParameter(new Vector3(0.0f, 0.0f, 0.5f));
                    ai.actor.actPlayback.RequestAct(actIDArray[0]);

                    // Example: 0.5 units away gives 0.25 < 1, so NavMesh. 3 units gives 9 < 36, so
                    // Warp. 8 units gives 64, so Warp2.
                    if (toSqrLength < 1.0f * 1.0f)
                    {
                        moveMode = MoveMode.NavMesh;
                    }
                    //ここで用途が違うが警告なので近い方はNaviMesh
                    //警告にわたやで近い場合はNavenmesh走りたいから
                    else if (toSqrLength < 6.0f * 6.0f)
                    {
                        moveMode = MoveMode.Warp;
                    }
                    else
                    {
                        moveMode = MoveMode.Warp2;
                    }

                    return false;
                }

                //------------ do2

                if (moveMode == MoveMode.NavMesh)
                {
                    // Advances navigation and waits while the state time is under two frames'
                    // worth and no path exists.
                    ai.NavUpdate();

                    //経路が見つからない場合1フレームはリトライ  スタートした瞬間に着くから
                    if (ai.navHasPath == false && localStateTime < Defines.SecondsPerFrame * 2)
                    {
                        return false;
                    }

                    //経路が出来て 実際NavGoal が取れることもあり　開始を開始させる
                    //顔をナビ先に向ける
                    if (ai.navHasPath == true && ai.NavGoal(out goalPosition) == true)
                    {
                        //----------------------------------
                        //後で合わせるように警告側、
                        //攻撃中　開始向き
                        //---------------------------------

                        if (CartridgeBase<WorldObjects>.Instance.lockTarget != null)
                        {
                            startDirection = Vector3.ProjectOnPlane(CartridgeBase<WorldObjects>.Instance.lockTarget.transform.position - goalPosition, Vector3.up).normalized;
                        }
                        else
                        {
                            var worldObjects = CartridgeBase<WorldObjects>.Instance;
                            var playerTransform = worldObjects.player.transform;
                            var searchRange = new SearchRange(playerTransform.position, playerTransform.forward, 60, -1.0f, 1.0f, 15, 0.0f);
                            var enemyActor = searchRange.SearchTarget(worldObjects.enemyList);
                            if (enemyActor != null)
                            {
                                // This direction keeps its vertical component, unlike the
                                // lock-target direction.
                                startDirection = (enemyActor.transform.position - goalPosition).normalized;
                            }
                            else
                            {

                                startDirection = info.camraXZPlaneFoward;
                            }
                        }

                        targetGoal = goalPosition;
                        return true;
                    }

                    // NavMesh mode keeps waiting for up to 0.25 of state time, then falls through
                    // to the block below. moveMode is still NavMesh there, so the switch requests
                    // no act.
                    if (localStateTime < 0.25f)
                    {
                        //移動できないからバディならNavMeshモードを待つ 
                        return false;
                    }
                }


                //ナビメッシュ上にあるから今回の挙動もまだの場合の初期化 ここから実行時の初期化
                {

                    if (CartridgeBase<WorldObjects>.Instance.lockTarget != null)
                    {
                        startDirection = Vector3.ProjectOnPlane(CartridgeBase<WorldObjects>.Instance.lockTarget.transform.position - goalPosition, Vector3.up).normalized;
                    }
                    else
                    {
                        var worldObjects = CartridgeBase<WorldObjects>.Instance;
                        var playerTransform = worldObjects.player.transform;
                        var searchRange = new SearchRange(playerTransform.position, playerTransform.forward, 60, -1.0f, 1.0f, 15, 0.0f);
                        var enemyActor = searchRange.SearchTarget(worldObjects.enemyList);
                        if (enemyActor != null)
                        {
                            startDirection = (enemyActor.transform.position - goalPosition).normalized;
                        }
                        else
                        {

                            startDirection = info.camraXZPlaneFoward;
                        }
                    }

                    targetGoal = goalPosition;

                    // Warp plays actIDArray[1] and Warp2 plays actIDArray[2].
                    switch (moveMode)
                    {
                        case MoveMode.Warp:
                            {
                                ai.actor.actPlayback.RequestAct(actIDArray[1]);
                            }
                            break;
                        case MoveMode.Warp2:
                            {
                                ai.actor.actPlayback.RequestAct(actIDArray[2]);
                            }
                            break;
                    }

                    return true;
                }
            }
        }
    }
}
