/*
 * Runs the spear infantry enemy's AI by swapping several base think modes for custom ones. Wait is
 * the hub. When the player is inside both active ranges and detected, Wait picks a behavior by
 * distance through CurrentAILotsBehavior or traces the player; otherwise it heads back to the
 * spawn point. Movement modes follow a nav-mesh path, blend the actor's act parameter and request
 * Wait again on arrival, timeout or lost act. Attack mode 8 runs a look, charge-start, charge and
 * charge-end act sequence. Its steering and stop test come from one of four rush patterns that
 * share its state.
 */
using UnityEngine;

namespace App.AIEnemy
{
    [System.Serializable]
    public class AIEnemyInfantrySpear : AIEnemyInfantryBase
    {
        /// <summary>
        /// Default height added above the aim target. Movement modes raise it to 1.5 while active
        /// and restore this value on exit.
        /// </summary>
        const float kAimOffsetY = 1.25f;

        /// <summary>
        /// Detection flag that also drives aiming. Setting it true starts aiming at the target
        /// actor's transform; false, or no target actor, clears the aim target. It stays set across
        /// Wait updates until RequestThinkMode_TryGoHome resets it.
        /// </summary>
        protected bool isFoundPlayer
        {
            get
            {
                return _isFoundPlayer;
            }
            set
            {
                _isFoundPlayer = value;
                actor.secondaryAnimation.aimStart = _isFoundPlayer;
                actor.secondaryAnimation.aimTarget = _isFoundPlayer && targetActor != null ? targetActor.transform : null;
            }
        }
        bool _isFoundPlayer;

        /// <summary>
        /// Spear formation settings from the layout, or null when no layout parameter is set.
        /// ThinkAttack8 reads it throughout its charge.
        /// </summary>
        private LayoutParameterEnemy.FormationAttackSpear FormationAttack
        {
            get { return layoutParameter?.formationAttackSpear; }
        }

        /// <summary>
        /// Per-charge tuning filled by ThinkAttack8.OnEntry from threat-level params. velocity sets
        /// the forward push and a minimum-1 animator speed during Charge; moveDistance is the
        /// distance budget that every rush pattern counts down.
        /// </summary>
        protected struct SpearParam
        {
            public float velocity;
            public float moveDistance;
        }
        protected SpearParam spearParam;

        /// <summary>
        /// Think objects are replaced only on first initialization, so a pooled instance keeps its
        /// existing overrides. The found flag and search settings are reset on every call.
        /// </summary>
        public override void AIInitialize(bool fromPool)
        {
            base.AIInitialize(fromPool);
            if (false == fromPool)
            {
                OverrideThinkMode(App.AICore.ThinkMode.Wait, new ThinkWaitCustom());
                OverrideThinkMode(App.AICore.ThinkMode.GoHome, new ThinkGoHomeCustom());
                OverrideThinkMode(App.AICore.ThinkMode.Trace, new ThinkTraceCustom());
                OverrideThinkMode(App.AICore.ThinkMode.Confront, new ThinkConfrontCustom());
                OverrideThinkMode(App.AICore.ThinkMode.Attack01, new ThinkAttack());
                OverrideThinkMode(App.AICore.ThinkMode.Attack02, new ThinkAttack2());
                OverrideThinkMode(App.AICore.ThinkMode.Attack08, new ThinkAttack8());
            }

            isFoundPlayer = false;
            SearchUpdate(aiTableRecord.searchAngle, -20f, 20f, aiTableRecord.searchLength);
        }

        /// <summary>
        /// Overloads taking a range compare a given length. The parameterless overloads compare
        /// squared distances, so no square root is needed, and the player versions return false
        /// when there is no target actor.
        /// </summary>
        public bool InSearchRange(float range)
        {
            return range <= aiTableRecord.searchLength;
        }
        public bool InSearchRangePlayer()
        {
            return targetActor != null ? (targetPosition - myPosition).sqrMagnitude <= aiTableRecord.searchLength * aiTableRecord.searchLength : false;
        }

        public bool InActiveRangeInit(float range)
        {
            return range <= aiTableRecord.activeRangeInit;
        }
        /// <summary>
        /// Measures distance from the spawn point, not from the target, so it bounds how far the
        /// enemy may roam from home.
        /// </summary>
        public bool InActiveRangeInit()
        {
            Vector3 disp = spawnPosition - myPosition;
            return (disp).sqrMagnitude <= aiTableRecord.activeRangeInit * aiTableRecord.activeRangeInit;
        }
        public bool InActiveRangePlayer(float range)
        {
            return range <= aiTableRecord.activeRangePlayer;
        }
        public bool InActiveRangePlayer()
        {
            return targetActor != null ? (targetPosition - myPosition).sqrMagnitude <= aiTableRecord.activeRangePlayer * aiTableRecord.activeRangePlayer : false;
        }

        /// <summary>
        /// A negative rangeMax, the default, means the table's longRange. Trace instead passes its
        /// targetLength, so arrival is judged against that shorter length.
        /// </summary>
        public bool InAttackRange(float rangeMax = -1f)
        {
            if(rangeMax < 0f)
            {
                rangeMax = aiTableRecord.longRange;
            }
            return targetActor != null ? (targetPosition - myPosition).sqrMagnitude <= rangeMax * rangeMax : false;
        }

        /// <summary>
        /// With reqIdle false the current act is left playing, which is how Confront ends its timed
        /// movement.
        /// </summary>
        protected void RequestThinkMode_Wait(bool reqIdle = true)
        {
            RequestThinkMode(App.AICore.ThinkMode.Wait);
            if(reqIdle)
            {
                RequestIdleAct(DataTableAct.ID.IDLE);
            }
        }

        /// <summary>
        /// Clears detection first, so the next Wait update must detect the player again. Without
        /// idle shift it only waits. Within 3 units of the spawn point it requests nothing and the
        /// current mode keeps running. Otherwise GoHome is requested with the spawn point as
        /// destination.
        /// </summary>
        protected void RequestThinkMode_TryGoHome()
        {
            isFoundPlayer = false;
            if(isIdleShift == false)
            {
                RequestThinkMode_Wait(true);
                return;
            }

            // Squared to 9 below so it can be compared with a squared distance.
            const float kStayDist = 300 * 0.01f; //300cm
            const float kStayDistSqr = kStayDist * kStayDist;
            if ((spawnPosition - myPosition).sqrMagnitude <= kStayDistSqr)
            {
                return;
            }
            
            RequestThinkMode(App.AICore.ThinkMode.GoHome, (t) => {
                (t as ThinkGoHomeCustom).targetPos = spawnPosition;
            });
        }

        /// <summary>
        /// Stopping distance is taken one band closer than the given group: Long uses middleRange,
        /// Middle uses shortRange and Short uses half of shortRange. With shortRange 4 and Short,
        /// len is 2, so Trace stops within 1.6 and starts slowing inside 3.
        /// </summary>
        protected void RequestThinkMode_Trace(AIEnemyBase.AIRangeGroup rangegroup = AIEnemyBase.AIRangeGroup.Long)
        {
            if (isIdleShift == false)
            {
                RequestThinkMode_Wait(true);
                return;
            }

            RequestThinkMode(App.AICore.ThinkMode.Trace, (t) =>
            {
                float len = rangegroup == AIRangeGroup.Long ? aiTableRecord.middleRange : (rangegroup == AIRangeGroup.Middle ? aiTableRecord.shortRange : aiTableRecord.shortRange * 0.5f);
                (t as ThinkTraceCustom).targetActor = targetActor;
                (t as ThinkTraceCustom).targetLength = len * 0.8f;
                (t as ThinkTraceCustom).targetLengthSlowDown = len + 1f;
            });
        }

        /// <summary>
        /// Makes two passes over the behavior returned by CurrentAILotsBehavior. The first turns
        /// any attack into MoveSide when MoveStep.IsBehindCamera is true for this enemy. The second
        /// maps the result to a think mode, gated by isIdleShift or isAttackShift.
        /// </summary>
        protected void RequestThinkMode_LotsBehavior(float range)
        {
            AIRangeGroup rangeGroup;
            var behavior = CurrentAILotsBehavior(range, out rangeGroup);
            switch (behavior)
            {
                case LotsBehavior.Attack01:
                case LotsBehavior.Attack02:
                case LotsBehavior.Attack03:
                case LotsBehavior.Attack04:
                case LotsBehavior.Attack05:
                case LotsBehavior.Attack06:
                case LotsBehavior.Attack07:
                case LotsBehavior.Attack08:
                case LotsBehavior.Attack16:
                    {
                        if (App.AIEnemy.Utility.MoveStep.IsBehindCamera(this))
                        {
                            behavior = LotsBehavior.MoveSide;
                        }
                    }
                    break;
            }

            // Wait and movement behaviors confront only in the Short group, for a duration from
            // RangeParameterBehaviorTime. In farther groups they trace the player instead.
            switch (behavior)
            {
                case LotsBehavior.Wait:
                    {
                        if (isIdleShift)
                        {
                            if (rangeGroup == AIRangeGroup.Short)
                            {
                                float actTime = RangeParameterBehaviorTime(behavior, rangeGroup);
                                RequestThinkMode(App.AICore.ThinkMode.Confront, (think) => { (think as ThinkConfrontCustom).actTime = actTime; (think as ThinkConfrontCustom).movetype = behavior; });
                            }
                            else
                            {
                                RequestThinkMode_Trace(rangeGroup);
                            }
                        }
                    }
                    break;
                case LotsBehavior.MoveForward:
                case LotsBehavior.MoveBack:
                case LotsBehavior.MoveSide:
                    {
                        if (isIdleShift)
                        {
                            if (rangeGroup == AIRangeGroup.Short)
                            {
                                float actTime = RangeParameterBehaviorTime(behavior, rangeGroup);
                                RequestThinkMode(App.AICore.ThinkMode.Confront, (think) =>
                                {
                                    (think as ThinkConfrontCustom).actTime = actTime;
                                    (think as ThinkConfrontCustom).movetype = behavior;
                                });
                            }
                            else
                            {
                                RequestThinkMode_Trace(rangeGroup);
                            }
                        }
                    }
                    break;
                case LotsBehavior.Attack01:
                    {
                        if (isAttackShift)
                        {
                            RequestThinkMode(App.AICore.ThinkMode.Attack01, (think) => {  });
                        }
                    }
                    break;
                case LotsBehavior.Attack02:
                    {
                        if (isAttackShift)
                        {
                            RequestThinkMode(App.AICore.ThinkMode.Attack02, (think) => { });
                        }
                    }
                    break;
                // Attack03 to Attack07 all go to the Attack16 think mode, gated by idle shift
                // rather than attack shift.
                case LotsBehavior.Attack03:
                case LotsBehavior.Attack04:
                case LotsBehavior.Attack05:
                case LotsBehavior.Attack06:
                case LotsBehavior.Attack07:
                    {
                        if (isIdleShift)
                        {
                            RequestThinkMode(App.AICore.ThinkMode.Attack16, (think) => { });
                        }
                    }
                    break;
                case LotsBehavior.Attack08:
                    {
                        if (isAttackShift)
                        {
                            RequestThinkMode(App.AICore.ThinkMode.Attack08, (think) => { });
                        }
                    }
                    break;
                case LotsBehavior.Attack16:
                    {
                        if (isIdleShift)
                        {
                            RequestThinkMode(App.AICore.ThinkMode.Attack16, (think) => { });
                        }
                    }
                    break;
                default:
                    break;
            }

            // If no branch made a request, for example because its gating flag was false or the
            // behavior fell to the default case, the enemy falls back to Wait with an idle act.
            if (thinkModeRequest == App.AICore.ThinkMode.None)
            {
                RequestThinkMode_Wait(true);
            }
        }

        /// <summary>
        /// Turns the actor toward direction by at most rotDegree and returns the full target
        /// rotation, not the new one, so callers can test alignment. A zero vector returns the
        /// current rotation untouched. Non-unit vectors are normalized first, for example (0,0,2)
        /// becomes (0,0,1).
        /// </summary>
        protected Quaternion RotateTo(Vector3 direction, float rotDegree)
        {
            var lsqMag = direction.sqrMagnitude;
            if (lsqMag <= 0f)
            {
                return actor.gameObject.transform.rotation;
            }
            var finalRotation = Quaternion.LookRotation(Mathf.Abs(lsqMag - 1f) < float.Epsilon ?
                direction : direction * (1f / Mathf.Sqrt(lsqMag)), Vector3.up);
            actor.gameObject.transform.rotation = Quaternion.RotateTowards(actor.gameObject.transform.rotation, finalRotation, rotDegree);
            return finalRotation;
        }

        protected Quaternion RotateToPlayer(float rotDegree)
        {
            // The offset is flattened onto the ground plane, so the enemy only yaws toward the
            // player. Without a target the current rotation is returned.
            return targetActor != null ? RotateTo(Vector3.ProjectOnPlane(targetPosition - myPosition, Vector3.up), rotDegree) : actor.transform.rotation;
        }

        /// <summary>
        /// Converts a world direction into the actor's local frame: x along right, z along forward,
        /// y dropped. It then lerps the act parameter toward that vector by step. A direction equal
        /// to myRight gives (1,0,0); step 1 applies it at once, while small steps ease in.
        /// </summary>
        protected void MoveTo(Vector3 direction,float step)
        {
            var moveVec = new Vector3(Vector3.Dot(direction, myRight), 0, Vector3.Dot(direction, myForward));
            moveVec = Vector3.Lerp(actor.actPlayback.actParameter, moveVec, step);
            actor.actPlayback.SetActParameter(in moveVec);
        }

        private void SetAimOffset(float yOffset = kAimOffsetY)
        {
            actor.secondaryAnimation.aimTargetWorldOffset = Vector3.up * yOffset;
        }


        #region ThinkClass
        private abstract class ThinkBaseClass : App.AICore.ThinkBase<AIEnemyInfantrySpear>
        {
            /// <summary>
            /// True when actPlayback.isActiveAct reports the managed act list as not active. Think
            /// modes then give up and return to Wait.
            /// </summary>
            protected bool IsActInterrupted(in DataTableAct.ID[] managedActArray)
            {
                return ai.actor.actPlayback.isActiveAct(in managedActArray) ? false : true;
            }
        }
        #region InternalThinkMode
        class ThinkWaitCustom : ThinkBaseClass
        {
            public override void OnEntry(System.Action<App.AICore.IThinkBase> entryCallback)
            {
                entryCallback?.Invoke(this);
            }

            /// <summary>
            /// Checks run only with idle shift. Detection needs both active ranges plus either the
            /// found flag or a search hit on the target list. Inside attack range the real distance
            /// picks a behavior; outside it the enemy traces. Any failed range or detection check
            /// leads to TryGoHome.
            /// </summary>
            public override void OnUpdate(float deltaTime)
            {
                if(ai.isIdleShift == false)
                {
                    return;
                }

                if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
                {
                    if (ai.isFoundPlayer || ai.SearchIsWithIn(AICore.AIBase.info.targetList, 1f))
                    {
                        ai.isFoundPlayer = true;
                        if (ai.InAttackRange())
                        {
                            float dist = (ai.targetPosition - ai.myPosition).magnitude;
                            ai.RequestThinkMode_LotsBehavior(dist);
                        }
                        else
                        {
                            ai.RequestThinkMode_Trace(AIEnemyBase.AIRangeGroup.Long);
                        }
                        return;
                    }
                }

                ai.RequestThinkMode_TryGoHome();
            }

            public override void OnExit()
            {

            }
        }

        /// <summary>
        /// Shared nav-mesh walker for GoHome, Trace and Confront. Local state 0 starts the MOVE
        /// act, later states steer each frame, and each subclass decides in TryNextThink when to
        /// leave.
        /// </summary>
        private abstract class ThinkMoveCustomBase : ThinkBaseClass
        {
            /// <summary>
            /// A 0.25-unit radius, squared, used by Confront to treat the path goal as reached.
            /// </summary>
            protected static readonly float SqrReachDistance = 0.0625f;
            protected readonly float kRotationAnglePerSeconds = 40f;

            public UnityEngine.Vector3 targetPos { get; set; } = Vector3.zero;
            public float targetLength { get; set; } = 1f;
            public float targetLengthSlowDown { get; set; } = 1.5f;
            public App.ActorCartridge.Actor targetActor;

            protected bool isSetSearch = false;
            /// <summary>
            /// Starts far out of reach so the first path point found counts as new.
            /// </summary>
            protected Vector3 lastNextPos = Vector3.up * float.MaxValue;
            protected static readonly DataTableAct.ID[] kManagedActIDArray = new DataTableAct.ID[]{ DataTableAct.ID.MOVE };

            protected abstract void TryNextThink(float deltaTime);

            /// <summary>
            /// entryCallback runs first with this instance. Then nav search is enabled and the
            /// per-entry search state is cleared; OnExit undoes the search and aim changes.
            /// </summary>
            public override void OnEntry(System.Action<App.AICore.IThinkBase> entryCallback)
            {
                entryCallback?.Invoke(this);

                ai.NavMeshSearchEnable(true);
                ai.SetAimOffset(1.5f);

                lastNextPos = Vector3.up * float.MaxValue;
                isSetSearch = false;
            }

            public override void OnUpdate(float deltaTime)
            {
                if (ai.isIdleShift == false)
                {
                    return;
                }

                // Any state past 0 runs the steering branch. If the MOVE act has stopped, the mode
                // aborts to Wait; TryNextThink runs only while UpdateMove reports the mode still
                // going.
                switch(localStateActive)
                {
                    case 0:
                        {
                            UpdateFirstLocalState();
                            RequestNextLocalState();
                        }
                        break;
                    default:
                    case 1:
                        {
                            if (IsActInterrupted(in kManagedActIDArray))
                            {
                                ai.RequestThinkMode_Wait(true);
                                return;
                            }
                            if (UpdateMove(deltaTime))
                            {
                                TryNextThink(deltaTime);
                            }
                        }
                        break;
                }
            }

            protected virtual void UpdateFirstLocalState()
            {
                ai.RequestIdleAct(kManagedActIDArray[0]);
            }

            /// <summary>
            /// Steers toward targetPos, which follows targetActor each frame when one is set.
            /// Returns false only after requesting Wait on arrival: goal reached on the path,
            /// within targetLength and facing the path point (quaternion dot above 0.95). A failed
            /// or unsearchable path also requests Wait but still returns true.
            /// </summary>
            protected virtual bool UpdateMove(float deltaTime)
            {
                if (targetActor != null)
                {
                    targetPos = targetActor.transform.position;
                    ai.secondaryAnimation.aimTarget = targetActor.transform;
                }

                const float kLimitedRange = 0.2f;
                const float kLimitedHeight = 1.4f;
                isSetSearch = ai.NavMeshSearch(ai.myPosition, targetPos, kLimitedRange, kLimitedHeight);
                Vector3 nextPos;
                if (
                    isSetSearch &&
                    ai.NavMeshSearchNextPosition(out nextPos))
                {
                    var displacement = nextPos - ai.myPosition;
                    var lookDir = Vector3.ProjectOnPlane(displacement, Vector3.up);
                    var lookRot = ai.RotateTo(lookDir, kRotationAnglePerSeconds * deltaTime);

                    var toTarget = targetPos - ai.myPosition;
                    var toTargetSqrMag = ((toTarget)).sqrMagnitude;

                    // Lerp step for MoveTo. It is 1 while farther than targetLengthSlowDown, so
                    // movement applies fully, and deltaTime*5 inside it, e.g. 0.08 for a 0.016
                    // frame, so the enemy eases down near the target.
                    var deltaTime2 = toTargetSqrMag > (targetLengthSlowDown * targetLengthSlowDown) ?  1f : deltaTime * 5f;

                    ai.MoveTo(lookDir.normalized, deltaTime2);
                    if (ai.NavMeshSearchIsGoalTarget())
                    {
                        if (toTargetSqrMag < targetLength * targetLength)
                        {
                            if (Quaternion.Dot(ai.actor.gameObject.transform.rotation, lookRot) > 0.95f)
                            {
                                ai.RequestThinkMode_Wait(true);
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // When the next path point is not the goal and lies within 0.5 units
                        // horizontally (squared 0.25), navMeshCornerNum is set back to zero.
                        if(lookDir.sqrMagnitude < 0.25f)
                        {
                            ai.navMeshCornerNum = 0;
                        }
                    }
                }else
                if (isSetSearch == false ||
                    ai.NavMeshSearchIsSearchComplete() == -1)
                {
                    ai.RequestThinkMode_Wait(true);
                }

                return true;
            }

            /// <summary>
            /// Restores the default aim height that OnEntry raised to 1.5.
            /// </summary>
            public override void OnExit()
            {
                ai.NavMeshSearchEnable(false);
                ai.SetAimOffset(kAimOffsetY);
            }
        }

        class ThinkGoHomeCustom : ThinkMoveCustomBase
        {
            /// <summary>
            /// Keeps walking home unless the player is back inside every range and detected. In
            /// that case the found flag is set and Wait picks the next step. Arrival itself is
            /// handled by UpdateMove's Wait request.
            /// </summary>
            protected override void TryNextThink(float deltaTime)
            {
                if(ai.InActiveRangeInit() && ai.InActiveRangePlayer() && ai.InSearchRangePlayer() && ai.SearchIsWithIn(AICore.AIBase.info.targetList, 1f))
                {
                    ai.isFoundPlayer = true;
                    ai.RequestThinkMode_Wait(true);
                }
            }
        }

        class ThinkTraceCustom : ThinkMoveCustomBase
        {
            /// <summary>
            /// Stops tracing once the player is within targetLength, letting Wait choose a
            /// behavior. Leaving either active range sends the enemy home.
            /// </summary>
            protected override void TryNextThink(float deltaTime)
            {
                if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
                {
                    if (ai.InAttackRange(targetLength))
                    {
                        ai.RequestThinkMode_Wait(true);
                    }
                }
                else
                {
                    ai.RequestThinkMode_TryGoHome();
                }
            }
        }

        /// <summary>
        /// Strafes in a fixed local direction while turning to face the player, for actTime
        /// seconds. actTime and movetype are set in the callbacks passed from
        /// RequestThinkMode_LotsBehavior.
        /// </summary>
        class ThinkConfrontCustom : ThinkMoveCustomBase
        {
            public float actTime = 1f;
            App.AIEnemy.Utility.DirectionType dirType;
            /// <summary>
            /// Converted at once through MoveStep.CreateDirectionType, so ai must already be
            /// assigned when this setter runs.
            /// </summary>
            public AIEnemyBase.LotsBehavior movetype { set { dirType = App.AIEnemy.Utility.MoveStep.CreateDirectionType(value, ai); } }
            float timer;

            Vector3 moveDirectionPow = Vector3.zero;
            Vector3 moveDirection = Vector3.zero;
            App.AIEnemy.Utility.MoveStep moveStep = new App.AIEnemy.Utility.MoveStep();

            /// <summary>
            /// Requires a target actor, whose transform becomes the aim target at the default
            /// height.
            /// </summary>
            public override void OnEntry(System.Action<App.AICore.IThinkBase> entryCallback)
            {
                base.OnEntry(entryCallback);
                timer = 0;

                moveDirectionPow = Vector3.zero;
                moveDirection = Vector3.zero;
                ai.AimStart(ai.targetActor.transform, kAimOffsetY);
                moveStep.MoveStepResetOnce();
            }

            /// <summary>
            /// The second argument to SetupMoveStep is true when the MOVE act was not already
            /// playing. Direction types map to local unit vectors; any other type, including Wait,
            /// gives zero.
            /// </summary>
            protected override void UpdateFirstLocalState()
            {
                base.UpdateFirstLocalState();
                moveStep.SetupMoveStep(dirType, ai.activeActID != kManagedActIDArray[0]);
                switch (dirType)
                {
                    case App.AIEnemy.Utility.DirectionType.Forward: moveDirectionPow = Vector3.forward; break;
                    case App.AIEnemy.Utility.DirectionType.Back: moveDirectionPow = Vector3.back; break;
                    case App.AIEnemy.Utility.DirectionType.Left: moveDirectionPow = Vector3.left; break;
                    case App.AIEnemy.Utility.DirectionType.Right: moveDirectionPow = Vector3.right; break;
                    default: moveDirectionPow = Vector3.zero; break;
                }
            }

            /// <summary>
            /// For Wait it only eases the act parameter to zero until moveStep.Step reaches 1.
            /// Otherwise the target is recomputed each frame one step ahead in the chosen local
            /// direction, so the enemy keeps sliding until the timer ends.
            /// </summary>
            protected override bool UpdateMove(float deltaTime)
            {
                if (dirType == App.AIEnemy.Utility.DirectionType.Wait)
                {
                    if (moveStep.Step < 1f)
                    {
                        var step = moveStep.UpdateMoveStep(deltaTime);
                        ai.MoveTo(Vector3.zero, step);
                    }
                    return true;
                }

                var dirStep = ai.myRight * moveDirectionPow.x + ai.myForward * moveDirectionPow.z;
                targetPos =  ai.myPosition + dirStep;
                const float kLimitedRange = 0.2f;
                const float kLimitedHeight = 1f;
                isSetSearch = ai.NavMeshSearch(ai.myPosition, targetPos, kLimitedRange, kLimitedHeight);
                Vector3 nextPos;
                if (
                    isSetSearch &&
                    ai.NavMeshSearchNextPosition(out nextPos))
                {
                    // Fine invalid search, but should not make it the stop condition.
                    //  due to searching is rough, and limit moving direction only left or right, so meaningless behavior often happen.
                    if ((lastNextPos - nextPos).sqrMagnitude > 0.01f){
                        // A path point that moved more than 0.1 units (squared 0.01) restarts the
                        // move step through MoveStepReset(0.5f).
                        moveStep.MoveStepReset(0.5f);
                        lastNextPos = nextPos;
                    }

                    moveDirection = Vector3.ProjectOnPlane(nextPos - ai.myPosition, Vector3.up);
                    if(ai.NavMeshSearchIsGoalTarget() && moveDirection.sqrMagnitude < SqrReachDistance)
                    {
                        isSetSearch = false;
                    }
                }

                // Movement applies only while the step is below 1 and the path direction exceeds
                // 0.1 units. Turning toward the player happens every frame regardless, which
                // produces a sideways strafe.
                if (moveStep.Step < 1f && moveDirection.sqrMagnitude > 0.01f)
                {
                    var step = moveStep.UpdateMoveStep(deltaTime);
                    ai.MoveTo(moveDirection.normalized, step);
                }

                ai.RotateToPlayer(kRotationAnglePerSeconds * deltaTime);

                return true;
            }

            /// <summary>
            /// Time accumulates only while UpdateMove lets TryNextThink run. After actTime, Wait is
            /// requested without calling RequestIdleAct. Leaving an active range sends the enemy
            /// home instead.
            /// </summary>
            protected override void TryNextThink(float deltaTime)
            {
                timer += deltaTime;
                if (ai.InActiveRangeInit() && ai.InActiveRangePlayer())
                {
                    if (timer > actTime)
                    {
                        ai.RequestThinkMode_Wait(false);
                    }
                }
                else
                {
                    ai.RequestThinkMode_TryGoHome();
                }
            }
            public override void OnExit()
            {
                base.OnExit();
            }
        }
        /// <summary>
        /// Base for attack modes. On entry it copies the level's act IDs for its mode into
        /// actionIDs. State 0 requests the first as an attack act, and later frames run
        /// UpdateInternal until IsActInterrupted reports the acts gone, which returns to Wait.
        /// </summary>
        private abstract class ThinkAttackCustomBase : ThinkBaseClass
        {
            public App.AICore.ThinkMode exitThinkMode = App.AICore.ThinkMode.Wait;
            protected DataTableAct.ID[] actionIDs;

            protected App.AICore.ThinkMode atkMode = App.AICore.ThinkMode.None;
            protected readonly float kRotationAnglePerSeconds = 80f;

            protected abstract void UpdateInternal(float deltatime);

            public ThinkAttackCustomBase(App.AICore.ThinkMode mode, int numActions = 4)
            {
                atkMode = mode;
                actionIDs = new DataTableAct.ID[numActions];
            }

            public override void OnEntry(System.Action<App.AICore.IThinkBase> entryCallback)
            {
                // Only Attack01 to Attack08 have act lists; any other mode yields null. The chosen
                // list must hold at least actionIDs.Length entries, since the loop reads that
                // many.
                var actIDs = (atkMode == App.AICore.ThinkMode.Attack01 ? ai.aiLevelAction.Attack01 : 
                    (atkMode == App.AICore.ThinkMode.Attack02 ? ai.aiLevelAction.Attack02 : 
                    (atkMode == App.AICore.ThinkMode.Attack03 ? ai.aiLevelAction.Attack03 : 
                    (atkMode == App.AICore.ThinkMode.Attack04 ? ai.aiLevelAction.Attack04 : 
                    (atkMode == App.AICore.ThinkMode.Attack05 ? ai.aiLevelAction.Attack05 : 
                    (atkMode == App.AICore.ThinkMode.Attack06 ? ai.aiLevelAction.Attack06 : 
                    (atkMode == App.AICore.ThinkMode.Attack07 ? ai.aiLevelAction.Attack07 : 
                    (atkMode == App.AICore.ThinkMode.Attack08 ? ai.aiLevelAction.Attack08 : null))))))));
                for (int i = 0; i < actionIDs.Length; ++i)
                {
                    actionIDs[i] = (DataTableAct.ID)actIDs[i];
                }

                entryCallback?.Invoke(this);
            }

            public override void OnUpdate(float deltaTime)
            {
                if(localStateActive == 0)
                {
                    ai.RequestAttackAct(actionIDs[0]);
                    RequestNextLocalState();
                    return;
                }else
                if (IsActInterrupted(in actionIDs))
                {
                    ai.RequestThinkMode_Wait(true);
                    return;
                }

                UpdateInternal(deltaTime);
            }

            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// Attack01 and Attack02 add no per-frame logic; the act list and the base update do all
        /// the work.
        /// </summary>
        class ThinkAttack : ThinkAttackCustomBase
        {
            public ThinkAttack() : base(App.AICore.ThinkMode.Attack01, 4)
            {
            }

            protected override void UpdateInternal(float deltatime)
            {
                
            }
        }

        class ThinkAttack2 : ThinkAttackCustomBase
        {
            public ThinkAttack2() : base(App.AICore.ThinkMode.Attack02, 4)
            {
            }
            protected override void UpdateInternal(float deltatime)
            {
               
            }
        }

        /// <summary>
        /// Charge attack. Acts advance through MoveLookAt (after Wait until the player is within
        /// startRange, when configured), ChargeStart, Charge and ChargeEnd. The selected rush
        /// pattern steers and decides when Charge ends.
        /// </summary>
        class ThinkAttack8 : ThinkAttackCustomBase
        {
            /// <summary>
            /// Indexes into actionIDs, and its member count of 5 sizes that array. The first three
            /// slots come from the level's Attack08 list; OnEntry overwrites MoveLookAt and Wait.
            /// </summary>
            enum ActionType : int
            {
                ChargeStart = 0,
                Charge,
                ChargeEnd,
                MoveLookAt,
                Wait,
            }

            float actElapsedSec;
            int numRepetitions;

            Vector3 targetPosition;
            Vector3 nextPosition;
            Vector3 lastMyPosition;
            float remainMoveDistance;
            Vector3 initFoward;

            /// <summary>
            /// Rush patterns hold no state of their own. These properties read and write
            /// ThinkAttack8's fields, so every pattern sees the same target, path point and
            /// remaining distance.
            /// </summary>
            class RushPatternBase
            {
                private ThinkAttack8 think;
                protected const float lookDegreePerSec = 90f;

                protected AIEnemyInfantrySpear ai { get { return think.ai; } }
                protected Vector3 targetPosition
                {
                    get { return think.targetPosition; }
                    set { think.targetPosition = value; }
                }
                protected Vector3 nextPosition
                {
                    get { return think.nextPosition; }
                    set { think.nextPosition = value; }
                }
                protected Vector3 lastMyPosition
                {
                    get { return think.lastMyPosition; }
                    set { think.lastMyPosition = value; }
                }
                protected float remainMoveDistance
                {
                    get { return think.remainMoveDistance; }
                    set { think.remainMoveDistance = value; }
                }
                protected Vector3 initFoward
                {
                    get { return think.initFoward; }
                    set { think.initFoward = value; }
                }

                public RushPatternBase(ThinkAttack8 th)
                {
                    think = th;
                }
                /// <summary>
                /// Called when ChargeStart or Charge becomes the active act. It resets the target
                /// to the player's position and refills the distance budget from
                /// spearParam.moveDistance.
                /// </summary>
                public virtual void Trigger()
                {
                    TriggerInitParameter(ai.targetPosition);
                }

                protected void TriggerInitParameter(Vector3 target)
                {
                    targetPosition = target;
                    nextPosition = target;
                    lastMyPosition = ai.myPosition;
                    remainMoveDistance = ai.spearParam.moveDistance;
                    initFoward = ai.myForward;
                }

                /// <summary>
                /// Subtracts the distance moved since the previous frame; ThinkAttack8 refreshes
                /// lastMyPosition at the end of UpdateInternal. For example, a budget of 8 at 0.1
                /// per frame runs out after 80 frames.
                /// </summary>
                public virtual void UpdateTarget()
                {
                    remainMoveDistance -= (ai.myPosition - lastMyPosition).magnitude;
                }

                /// <summary>
                /// The path point is replaced only when the search yields one; otherwise the
                /// previous nextPosition stays.
                /// </summary>
                public void UpdateNavSearchNext()
                {
                    const float kLimitedRange = 0.2f;
                    const float kLimitedHeight = 0.5f;
                    ai.NavMeshSearch(ai.myPosition, targetPosition, kLimitedRange, kLimitedHeight, false);

                    Vector3 nextPos;
                    if(ai.NavMeshSearchNextPosition(out nextPos))
                    {
                        nextPosition = nextPos;
                    }
                }

                public virtual void UpdateLookRotate(float deltatime)
                {

                }
                public virtual void UpdateMoveRotate(float deltatime)
                {
                }
                public virtual bool UpdateFinshState()
                {
                    return false;
                }

                /// <summary>
                /// Bit values summed by UpdateFinshState. Each check is skipped once an earlier one
                /// has set a flag, so the sum holds at most one flag, and any non-zero sum ends the
                /// charge.
                /// </summary>
                protected enum FinishStateFlags
                {
                    NavMeshLimit = 1,
                    CloseToTarget = 2,
                    MoveDirectionShift = 4,
                    TargetNextToYours = 8,
                    WentCertainDistance = 16
                }
            }

            /// <summary>
            /// During ChargeStart it turns toward the player at 270 degrees per second while
            /// retargeting. During Charge it goes straight, since it has no move rotation. Trigger
            /// at Charge start fixes targetPosition at the player's position at that moment.
            /// </summary>
            class RushPatternGoPlayer : RushPatternBase
            {
                public RushPatternGoPlayer(ThinkAttack8 th) : base(th)
                {
                }

                public override void UpdateLookRotate(float deltatime)
                {
                    ai.RotateToPlayer(lookDegreePerSec * 3 * deltatime);
                    targetPosition = ai.targetPosition;
                }

                /// <summary>
                /// Ends within 2 units of that fixed point, or when the next path point leaves
                /// about 11 degrees of forward (dot 0.98). It also ends when the live player is
                /// nearly beside or behind (dot below 0.1), or when the budget is spent. For
                /// example, 1.5 units away gives 2.25 &lt; 4, CloseToTarget.
                /// </summary>
                public override bool UpdateFinshState()
                {
                    Vector3 v = Vector3.ProjectOnPlane(nextPosition - ai.myPosition, Vector3.up);
                    int a = 0;
                    int c = a + ((a == 0 && (targetPosition - ai.myPosition).sqrMagnitude < (2f * 2f)) ? (int)FinishStateFlags.CloseToTarget : 0);
                    int d = c + ((c == 0 && Vector3.Dot(v.normalized, ai.myForward) < 0.98f) ? (int)FinishStateFlags.MoveDirectionShift : 0);
                    int e = d + ((d == 0 && Vector3.Dot((ai.targetPosition - ai.myPosition).normalized, ai.myForward) < 0.1f) ? (int)FinishStateFlags.TargetNextToYours : 0);
                    int f = e + ((e == 0 && remainMoveDistance <= 0f) ? (int)FinishStateFlags.WentCertainDistance : 0);
                    return f != 0;
                }
            }

            /// <summary>
            /// Keeps targetPosition on the player each frame and looks at 90 degrees per second
            /// during ChargeStart. During Charge it steers toward the next path point at
            /// FormationAttack.DegreePerSec.
            /// </summary>
            class RushPatternTracking : RushPatternBase
            {
                Vector3 moveDirection = Vector3.forward;
                public RushPatternTracking(ThinkAttack8 th) : base(th)
                {

                }
                public override void UpdateTarget()
                {
                    base.UpdateTarget();
                    targetPosition = ai.targetPosition;
                }
                public override void UpdateLookRotate(float deltatime)
                {
                    ai.RotateToPlayer(lookDegreePerSec * deltatime);
                }

                public override void UpdateMoveRotate(float deltatime)
                {
                    moveDirection = Vector3.ProjectOnPlane(nextPosition - ai.myPosition, Vector3.up);
                    ai.RotateTo(moveDirection, ai.FormationAttack.DegreePerSec * deltatime);
                }

                /// <summary>
                /// NavMeshLimit fires when the next path point is under 1 unit away horizontally;
                /// UpdateMoveRotate refreshes moveDirection just before this test each Charge
                /// frame. It also ends within TrackingRange, when the player falls behind (dot
                /// below 0), or when the budget runs out.
                /// </summary>
                public override bool UpdateFinshState()
                {
                    int a = 0;
                    int b = a + ((a == 0 && moveDirection.sqrMagnitude < 1f) ? (int)FinishStateFlags.NavMeshLimit : 0);
                    int c = b + ((b == 0 && (targetPosition - ai.myPosition).sqrMagnitude < ai.FormationAttack.TrackingRange * ai.FormationAttack.TrackingRange) ? (int)FinishStateFlags.CloseToTarget : 0);
                    int e = c + ((c == 0 && Vector3.Dot((targetPosition - ai.myPosition).normalized, ai.myForward) < 0f) ? (int)FinishStateFlags.TargetNextToYours : 0);
                    int f = e + ((e == 0 && remainMoveDistance <= 0f) ? (int)FinishStateFlags.WentCertainDistance : 0);
                    return f != 0;
                }
            }

            /// <summary>
            /// Charges along the facing held at trigger time, toward a point moveDistance ahead,
            /// with no look or move rotation.
            /// </summary>
            class RushPatternGoStraight : RushPatternBase
            {
                const float navDist = 2.5f;
                const float navDistSqr = navDist * navDist;

                public RushPatternGoStraight(ThinkAttack8 th) : base(th)
                {
                }

                public override void Trigger()
                {
                    Vector3 nextTargetPos = ai.myPosition + ai.myForward * ai.spearParam.moveDistance;
                    TriggerInitParameter(nextTargetPos);

                    const float limitedRange = 0.2f;
                    const float limitedHeight = 0.5f;
                    ai.NavMeshSearch(ai.myPosition, targetPosition, limitedRange, limitedHeight, false);
                }

                public override void UpdateTarget()
                {
                    base.UpdateTarget();
                }
                public override void UpdateLookRotate(float deltatime)
                {
                }

                /// <summary>
                /// Near the path goal it stops when the next point is within about 2.29 units
                /// (squared 5.25) or bends away from forward (dot below 0.93). It also stops when
                /// the player is nearly beside or behind, or when the budget is spent.
                /// </summary>
                public override bool UpdateFinshState()
                {
                    Vector3 displacement = nextPosition - ai.myPosition;
                    int a = 0;
                    int b = a + ((a == 0 && ai.NavMeshSearchIsGoalTarget() && displacement.sqrMagnitude < 5.25f) ? (int)FinishStateFlags.NavMeshLimit : 0);
                    int c = b + ((b == 0 && ai.NavMeshSearchIsGoalTarget() && Vector3.Dot(displacement.normalized, ai.myForward) < 0.93f) ? (int)FinishStateFlags.MoveDirectionShift : 0);
                    int e = c + ((c == 0 && Vector3.Dot((ai.targetPosition - ai.myPosition).normalized, ai.myForward) < 0.1f) ? (int)FinishStateFlags.TargetNextToYours : 0);
                    int d = e + ((e == 0 && remainMoveDistance <= 0f) ? (int)FinishStateFlags.WentCertainDistance : 0);
                    return d != 0;
                }
            }

            /// <summary>
            /// Keeps a target 3 units ahead. During Charge it rotates toward its own right at
            /// DegreePerSec, so the rush sweeps round in a curve.
            /// </summary>
            class RushPatternWhileTurning : RushPatternBase
            {
                const float fowardDist = 3f;
                public RushPatternWhileTurning(ThinkAttack8 th) : base(th)
                {
                }

                public override void Trigger()
                {
                    Vector3 nextTargetPos = ai.myPosition + ai.myForward * fowardDist;
                    TriggerInitParameter(nextTargetPos);
                }

                public override void UpdateTarget()
                {
                    base.UpdateTarget();
                    targetPosition = ai.myPosition + ai.myForward * fowardDist;
                }

                public override void UpdateLookRotate(float deltatime)
                {
                }

                public override void UpdateMoveRotate(float deltatime)
                {
                    ai.RotateTo(ai.myRight, ai.FormationAttack.DegreePerSec * deltatime);
                }

                /// <summary>
                /// Stops when the next path point leaves about 11 degrees of forward (dot 0.98) or
                /// the distance budget is used up.
                /// </summary>
                public override bool UpdateFinshState()
                {
                    int a = 0;
                    int b = a + ((a == 0 && Vector3.Dot((nextPosition - ai.myPosition).normalized, ai.myForward) < 0.98f) ? (int)FinishStateFlags.MoveDirectionShift : 0);
                    int c = b + ((b == 0 && remainMoveDistance <= 0f) ? (int)FinishStateFlags.WentCertainDistance : 0);
                    return c != 0;
                }
            }

            /// <summary>
            /// The order must match RushPattern's integer values, since OnEntry indexes this array
            /// with FormationAttack.Pattern cast to int.
            /// </summary>
            RushPatternBase[] rushPatternList = new RushPatternBase[4];

            RushPatternBase rushPattern;


            /// <summary>
            /// actionIDs gets one slot per ActionType member.
            /// </summary>
            public ThinkAttack8() : base(App.AICore.ThinkMode.Attack08, System.Enum.GetValues(typeof(ActionType)).Length)
            {
                rushPatternList[0] = new RushPatternGoPlayer(this);
                rushPatternList[1] = new RushPatternTracking(this);
                rushPatternList[2] = new RushPatternGoStraight(this);
                rushPatternList[3] = new RushPatternWhileTurning(this);
                rushPattern = rushPatternList[(int)LayoutParameterEnemy.FormationAttackSpear.RushPattern.GoPlayer];
            }

            public override void OnEntry(System.Action<App.AICore.IThinkBase> entryCallback)
            {
                base.OnEntry(entryCallback);

                actionIDs[(int)ActionType.MoveLookAt] = DataTableAct.ID.MOVE_LOOKAT;
                actionIDs[(int)ActionType.Wait] = DataTableAct.ID.IDLE;

                // Without a layout parameter the charge cannot be configured, so Wait is requested
                // and the rest of entry is skipped. Otherwise formationAttack is replaced by a
                // FormationAttackSpear built from it.
                if (ai.FormationAttack == null)
                {
                    if (ai.layoutParameter == null)
                    {
                        ai.RequestThinkMode(App.AICore.ThinkMode.Wait);
                        return;
                    }

                    ai.layoutParameter.formationAttack = new LayoutParameterEnemy.FormationAttackSpear(ai.layoutParameter.formationAttack);
                }

                // Spear parameters are refreshed on every entry, so each repetition uses the
                // current threat level.
                ai.spearParam.velocity = ai.GetThreatLevelParam<AIEnemyInfantryBase.ThreatLevelParamSpear>(AIEnemyInfantryBase.ThreatLevelParamSpear.Velocity);
                ai.spearParam.moveDistance = ai.GetThreatLevelParam<AIEnemyInfantryBase.ThreatLevelParamSpear>(AIEnemyInfantryBase.ThreatLevelParamSpear.MoveDistance);

                ai.NavMeshSearchEnable(true);

                lastMyPosition = ai.myPosition;

                actElapsedSec = 0f;
                rushPattern = rushPatternList[(int)ai.FormationAttack.Pattern];

                // Clears speed changes left over from a previous Charge act.
                ai.actor.animator.speed = 1.0f;
                ai.actor.actPlayback.actVelocity = Vector3.zero;
            }

            public override void OnExit()
            {
                base.OnExit();

                ai.NavMeshSearchEnable(false);
            }

            /// <summary>
            /// Local state 0 starts the first act, state 1 waits for ChargeEnd to become active,
            /// and state 2 waits for it to finish. Checking for the Wait act only in state 2 keeps
            /// the approach wait at the start from being read as the end.
            /// </summary>
            public override void OnUpdate(float deltaTime)
            {
                switch(localStateActive)
                {
                    case 0:
                        {
                            // UntilApproaching with a positive startRange idles in the Wait act
                            // first; otherwise looking begins at once. The idle act is tried
                            // first, with the attack act as fallback.
                            var actionType = (ai.FormationAttack.movementPattern == LayoutParameterEnemy.FormationAttack.MovementPattern.UntilApproaching && ai.FormationAttack.startRange > 0) ?
                                    ActionType.Wait : ActionType.MoveLookAt;
                            if (!ai.RequestIdleAct(actionIDs[(int)actionType]))
                            {
                                ai.RequestAttackAct(actionIDs[(int)actionType]);
                            }
                            RequestNextLocalState();
                        }
                        return;
                    case 1:
                        {
                            if (ai.activeActID == actionIDs[(int)ActionType.ChargeEnd])
                            {
                                RequestNextLocalState();
                            }
                        }
                        break;
                    default:
                        break;
                }

                if (IsActInterrupted(in actionIDs) ||
                    (localStateActive == 2 && ai.activeActID == actionIDs[(int)ActionType.Wait]))
                {
                    // Repeats are counted by pre-increment. With numAttacks 3, the first two ends
                    // request Attack08 again, and the third resets the counter and returns to
                    // Wait. A repeat also needs idle or attack shift.
                    if ((ai.isIdleShift || ai.isAttackShift)
                        && ++numRepetitions < ai.FormationAttack.numAttacks)
                    {
                        ai.RequestThinkMode(App.AICore.ThinkMode.Attack08);
                    }
                    else
                    {
                        numRepetitions = 0;
                        ai.RequestThinkMode_Wait(true);
                    }
                    return;
                }

                UpdateInternal(deltaTime);
            }

            /// <summary>
            /// Runs the act sequence each frame. On an act change it clears the elapsed time and
            /// act velocities, and entering ChargeStart or Charge triggers the rush pattern. The
            /// target and distance budget therefore reset again when Charge begins.
            /// </summary>
            protected override void UpdateInternal(float deltatime)
            {
                if(lastActId != ai.activeActID)
                {
                    actElapsedSec = 0f;

                    ai.actor.actPlayback.ActAnimatorVelocityClear();
                    ai.actor.actPlayback.actVelocity = Vector3.zero;

                    if (ai.activeActID == actionIDs[(int)ActionType.ChargeStart] ||
                        ai.activeActID == actionIDs[(int)ActionType.Charge])
                    {
                        rushPattern.Trigger();
                    }
                }else
                {
                    actElapsedSec += deltatime;
                }

                if (ai.activeActID == actionIDs[(int)ActionType.Wait])
                {
                    // Stays idle until the player is inside startRange, returning before any other
                    // step this frame.
                    if ((ai.targetPosition - ai.myPosition).sqrMagnitude > ai.FormationAttack.startRange * ai.FormationAttack.startRange) return;

                    ai.RequestIdleAct(actionIDs[(int)ActionType.MoveLookAt]);
                }

                if (ai.activeActID == actionIDs[(int)ActionType.MoveLookAt])
                {
                    // For delayTime the enemy side-steps toward the player's lateral offset and
                    // turns at 45 degrees per second. The offset dot is scaled and clamped, so
                    // 0.05 gives about 0.71 and 0.1 saturates at 1. GoStraight skips this and
                    // keeps its facing. After the delay, ChargeStart is requested.
                    if (actElapsedSec < ai.FormationAttack.delayTime)
                    {
                        if (ai.FormationAttack.Pattern != LayoutParameterEnemy.FormationAttackSpear.RushPattern.GoStraight)
                        {
                            var lookdir = (ai.targetPosition - ai.myPosition).normalized;
                            float dot = Vector3.Dot(lookdir, ai.myRight);
                            dot = Mathf.Clamp(dot * 14.285714f, -1f, 1f);
                            ai.MoveTo(ai.myRight * dot, 0.5f);
                            ai.RotateTo(lookdir, 45f * deltatime);
                        }
                    }
                    else
                    {
                        ai.RequestAttackAct(actionIDs[(int)ActionType.ChargeStart]);
                    }
                }

                // Both charge acts update the target and path point; the look rotation applies
                // only during ChargeStart.
                if (ai.activeActID == actionIDs[(int)ActionType.ChargeStart] ||
                        ai.activeActID == actionIDs[(int)ActionType.Charge])
                {
                    rushPattern.UpdateTarget();
                    if (ai.activeActID == actionIDs[(int)ActionType.ChargeStart])
                    {
                        rushPattern.UpdateLookRotate(deltatime);
                    }
                    rushPattern.UpdateNavSearchNext();
                }


                if(ai.activeActID == actionIDs[(int)ActionType.Charge])
                {
                    rushPattern.UpdateMoveRotate(deltatime);
                }


                // During Charge the actor is pushed along its facing at spearParam.velocity, with
                // animator speed at least 1. When the pattern reports a finish, ChargeEnd is
                // requested as an attack act, or as an idle act if that is refused.
                if (ai.activeActID == actionIDs[(int)ActionType.Charge])
                {
                    ai.actor.animator.speed = Mathf.Max(1.0f, ai.spearParam.velocity);
                    ai.actor.actPlayback.actVelocity = ai.myForward * ai.spearParam.velocity;

                    if (rushPattern.UpdateFinshState())
                    {
                        {
                            DataTableAct.ID actid = actionIDs[(int)ActionType.ChargeEnd];
                            if (!ai.RequestAttackAct(actid))
                            {
                                ai.RequestIdleAct(actid);
                            }
                        }
                    }
                }

                // Recorded last so UpdateTarget measures one frame of movement and the next call
                // can detect act changes.
                lastMyPosition = ai.myPosition;
                lastActId = ai.activeActID;
            }

            /// <summary>
            /// Starts at NONE so the first UpdateInternal call counts as an act change.
            /// </summary>
            private DataTableAct.ID lastActId = DataTableAct.ID.NONE;
        }
        #endregion
        #endregion

    }
}
