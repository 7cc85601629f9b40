/*
 * Runs the AI for a boss head that either rides on a separate body actor or roams freely, and
 * keeps the body's HP bar, eye-damage animations and death in step with the head and its two eye
 * actors. CustomInitialize supplies the head root, body, eyes and grasp root, and parents the head
 * to the body. AIUpdate then runs each frame: it mirrors HP into the body, detects eye breaks and
 * steps the body's eye animation layers. Outside the first battle, breaking both eyes drops the
 * head (Attack15) so it fights on its own, and a time or HP threshold later brings it back through
 * the grasp mode (Attack16), whose exit re-attaches it and refills the eyes. ThinkHeadWait picks
 * each next behavior and maps it through RequestThinkMode(LotsBehavior) onto the nested think
 * classes that AIInitialize registers.
 */
using App.AIEnemy.Utility;
using App.AICore;
using App.Core;
using App.ActorCartridge;
using Rensaren.GameFrame;
using UnityEngine;

namespace App.AIEnemy
{
    /// <summary>
    /// Head brain of the two-part boss. While attached, its attacks are carried out by the body AI.
    /// While detached, it moves and attacks with its own act table.
    /// </summary>
    [System.Serializable]
    public class AIEnemyBossLastHead : AIEnemyBossBase
    {
        #region Accessor

        /// <summary>
        /// Body animator layer indices for the left and right eye damage chains. UpdateBodyMotion
        /// skips all eye motion when the body animator has kLLayer or fewer layers.
        /// </summary>
        private const int kLLayer = 2;
        private const int kRLayer = 3;

        /// <summary>
        /// Full-path hashes of the body's eye damage states, compared against
        /// AnimatorStateInfo.fullPathHash. Each eye goes From, then To, then Cmlp, then back to
        /// idle on its own layer.
        /// </summary>
        private const int kDmgEyeLFromHash = -851457022;
        private const int kDmgEyeLToHash = -555295263;
        private const int kDmgEyeLCmlpHash = -817233460;
        private const int kDmgEyeRFromHash = 1014752164;
        private const int kDmgEyeRToHash = 495866329;
        private const int kDmgEyeRCmlpHash = -1112325693;

        /// <summary>
        /// Local pose of the head under HeadRoot. CustomInitialize and ThinkGrasp.OnExit snap to
        /// it, and ThinkGrasp eases toward it while returning.
        /// </summary>
        private Vector3 HeadRootOffset => new Vector3(0, -0.8f, -0.3f);

        /// <summary>
        /// Body axes read from the body's transform. They are valid only after CustomInitialize has
        /// set a body whose brain is an AIEnemyBossLastBody.
        /// </summary>
        public Vector3 BodyForward => BodyAI.actor.transform.forward;
        public Vector3 BodyUp => BodyAI.actor.transform.up;
        public Vector3 BodyRight => BodyAI.actor.transform.right;

        /// <summary>
        /// Horizontal vector from the head to the target. With no target it is myForward scaled by
        /// 1e10, so TargetDistance becomes huge: a forward of (0,0,1) gives a distance of 1e10,
        /// beyond any range group.
        /// </summary>
        public Vector3 DirectionPlaneToTarget => Vector3.ProjectOnPlane(targetActor != null ? targetPosition - myPosition : myForward * 10000000000.0f, Vector3.up);
        public float TargetDistance => DirectionPlaneToTarget.magnitude;
        public float TargetDistanceSqr => DirectionPlaneToTarget.sqrMagnitude;

        /// <summary>
        /// Attack16Params[0] as a fraction of max HP. For example, 500 against a max of 5000 gives
        /// 0.1, and each drop lowers the get-on HP ratio threshold by that amount.
        /// </summary>
        private float DmgOfGetOnUnit => RangeParameter(AIRangeGroup.Long).Attack16Params[0] / actor.parameter.actorParameter.hp.max;
        /// <summary>
        /// True while the think mode that ran before the current one was Attack04, the summon.
        /// ThinkHeadWait uses this to skip move-only draws right after a summon.
        /// </summary>
        private bool IsSummoned => thinkModeOld == ThinkMode.Attack04;

        private Transform m_headRoot;
        private Actor m_bodyActor;
        private Actor m_eyeL;
        private Actor m_eyeR;
        private Transform m_graspTargetRoot;
        /// <summary>
        /// Set at the end of CustomInitialize and cleared by OnRemove. Until it is set, AIUpdate
        /// and ThinkHeadWait do nothing.
        /// </summary>
        private bool m_isInitialized = false;

        /// <summary>
        /// Per-eye broken flags. AIUpdate re-reads them from eye HP every frame, so they fall back
        /// to false as soon as an eye's HP is no longer zero.
        /// </summary>
        private bool m_isBreakEyeL;
        private bool m_isBreakEyeR;

        /// <summary>
        /// Seconds spent off the body since the last drop. DamageSequence resets it and AIUpdate
        /// accumulates it while m_isOnBody is false.
        /// </summary>
        private float m_droppedTime;
        /// <summary>
        /// Off-body time after which the head tries to get back on, read once from
        /// Attack16Params[1] in CustomInitialize.
        /// </summary>
        private float m_thresholdTimeOfGetOn;
        /// <summary>
        /// HP ratio below which the head tries to get back on. It starts at 1.0, is lowered by
        /// DmgOfGetOnUnit on each drop, and is reset to the current ratio when the time threshold
        /// fires instead.
        /// </summary>
        private float m_thresholdHpRatioOfGetOn;

        public Actor BodyActor => m_bodyActor;
        /// <summary>
        /// Cast with 'as', so this is null when the body's brain is not an AIEnemyBossLastBody.
        /// </summary>
        public AIEnemyBossLastBody BodyAI => m_bodyActor.brain.brainClass as AIEnemyBossLastBody;
        /// <summary>
        /// Written through 'out' by ThinkHeadWait when it draws a behavior. ThinkHeadConfront and
        /// ThinkBodySmash read it to size timers and counts for the range just chosen.
        /// </summary>
        private AIRangeGroup m_latestRangeGroup = default;
        public AIRangeGroup LatestRangeGroup => m_latestRangeGroup;

        public Transform HeadRoot => m_headRoot;
        public Transform GraspTargetRoot => m_graspTargetRoot;
        public Actor EyeL => m_eyeL;
        public Actor EyeR => m_eyeR;

        public bool IsOnBody => m_isOnBody;
        public bool IsInitialised => m_isInitialized;

        /// <summary>
        /// 空気風船状態であるか
        /// </summary>
        public bool IsFree => actor.transform.parent != m_headRoot && actor.transform.parent != m_graspTargetRoot;

        /// <summary>
        /// Starts true. DamageSequence sets it false on a drop, GetOnBody sets it true again, and
        /// most think modes bail out to Wait when it does not match their side.
        /// </summary>
        private bool m_isOnBody = true;
        /// <summary>
        /// Index 0 is the left eye and index 1 the right. Each flag records whether that eye's
        /// offset has been applied since the last CustomInitialize.
        /// </summary>
        private bool[] m_isSetupEyes = new bool[2];

        /// <summary>
        /// 左目破壊状態であるか
        /// </summary>
        public bool IsBreakEyeL => m_isBreakEyeL;

        /// <summary>
        /// 右目破壊状態であるか
        /// </summary>
        public bool IsBreakEyeR => m_isBreakEyeR;

        /// <summary>
        /// ボス戦 1戦目
        /// </summary>
        public bool IsFirstBattle => GameManager.isInstancing == false || GameManager.Instance.IsReady() == false ? true : GameManager.Instance.PlayMissionID == DataTableMission.ID.MISSION_0016;

        #endregion

        #region Method

        /// <summary>
        /// Must run before the AI does any work. With both a head root and a body it enters the
        /// attached state; otherwise it leaves the head as a free physics actor.
        /// </summary>
        public void CustomInitialize(Transform headRoot, Actor bodyActor, Actor eyeL, Actor eyeR, Transform graspTargetRoot)
        {
            m_headRoot = headRoot;
            m_bodyActor = bodyActor;
            m_eyeL = eyeL;
            m_eyeR = eyeR;
            m_graspTargetRoot = graspTargetRoot;

            // Prepares the head's own look-at, character controller and velocity handling, which
            // the free-moving modes need once it drops.
            actor.controller.targetLookAt.Initialize(actor);
            actor.controller.characterController.Initialize(actor, actor.unityRigidbody, actor.bodyInformation, actor.physicsCollider);
            actor.controller.velocityManager.Initialize();

            m_thresholdHpRatioOfGetOn = 1.0f;
            // Reads the get-on time threshold from the Long range parameters. DmgOfGetOnUnit reads
            // index 0 of the same array.
            m_thresholdTimeOfGetOn = RangeParameter(AIRangeGroup.Long).Attack16Params[1];

            // Only the attached setup touches the eyes. Without a body the eye fields stay as
            // passed and no damage handlers are added.
            if (m_headRoot != null && m_bodyActor != null)
            {
                // While attached, the transform is driven by the parent bone, so physics, the
                // character controller and the nav agent are all switched off.
                actor.SetRigidbodyIsKinematic(true);
                actor.SetCharacterController(false);
                actor.navMeshAgent.enabled = false;

                actor.transform.SetParent(m_headRoot);
                actor.transform.localPosition = HeadRootOffset;
                actor.transform.localRotation = Quaternion.identity;

                // The head cannot be locked onto while attached. DamageSequence sets AppLockOn on
                // a drop, and GetOnBody and grasping clear it again.
                actor.ClearRuntimeSpec(Actor.Spec.AppLockOn);

                ResetSpawnPosition();

                m_isOnBody = true;

                // These handlers are removed in OnRemove. Each hit on an eye restarts that eye's
                // damage animation on the body.
                m_eyeL.onDamageEnter += OnEyeLDamaged;
                m_eyeL.ClearRuntimeSpec(Actor.Spec.AppLockOn);
                m_eyeR.onDamageEnter += OnEyeRDamaged;
                m_eyeR.ClearRuntimeSpec(Actor.Spec.AppLockOn);

                m_eyeL.CacheInitialize();
                m_eyeR.CacheInitialize();

                // Clearing these flags makes AIUpdate apply the eye offsets again once each eye's
                // AI reports ready.
                for (int i = 0; i < m_isSetupEyes.Length; i++)
                {
                    m_isSetupEyes[i] = false;
                }
            }
            else
            {
                // Without a body the head starts free: physics and controller on, and m_isOnBody
                // false.
                actor.SetRigidbodyIsKinematic(false);
                actor.SetCharacterController(true);
                m_isOnBody = false;
            }

            m_isInitialized = true;
        }

        /// <summary>
        /// Think modes are registered only when the object is not coming from a pool. A pooled
        /// instance keeps the handlers registered on its first creation.
        /// </summary>
        public override void AIInitialize(bool fromPool)
        {
            base.AIInitialize(fromPool);

            if (!fromPool)
            {
                OverrideThinkMode(ThinkMode.Wait, new ThinkHeadWait());
                OverrideThinkMode(ThinkMode.Confront, new ThinkHeadConfront());
                OverrideThinkMode(ThinkMode.Attack01, new ThinkBodySmash());
                OverrideThinkMode(ThinkMode.Attack02, new ThinkBodySwing());
                OverrideThinkMode(ThinkMode.Attack03, new ThinkBodyMow());
                OverrideThinkMode(ThinkMode.Attack04, new ThinkBodySummon());
                OverrideThinkMode(ThinkMode.Attack05, new ThinkHeadBeam());
                OverrideThinkMode(ThinkMode.Attack06, new ThinkHeadBite());
                OverrideThinkMode(ThinkMode.Attack15, new ThinkDrop());
                OverrideThinkMode(ThinkMode.Attack16, new ThinkGrasp());
            }

            // If CustomInitialize has not run yet, the head is treated as a free actor. AIUpdate
            // still returns early until CustomInitialize has run.
            if (!m_isInitialized)
            {
                actor.SetRigidbodyIsKinematic(false);
                actor.SetCharacterController(true);
                m_isOnBody = false;
            }
        }

        public override void AIUpdate(float deltaTime)
        {
            // Nothing runs until CustomInitialize has supplied a body, and after OnRemove clears
            // it.
            if (IsInitialised == false || m_bodyActor == null)
            {
                return;
            }

            base.AIUpdate(deltaTime);

            // Head death takes the body down too: its HP is zeroed and DEAD_B is requested at
            // SystemHigh priority, but only if the body is not already dying or dead.
            if (actor.actPlayback.isState(ActPlaybackState.State.ActTypeDead) || actor.actPlayback.isState(ActPlaybackState.State.Dead))
            {
                if (m_bodyActor.actPlayback.isState(ActPlaybackState.State.ActTypeDead) == false && m_bodyActor.actPlayback.isState(ActPlaybackState.State.Dead) == false)
                {
                    m_bodyActor.parameter.actorParameter.hp.Zero();
                    m_bodyActor.actPlayback.RequestActWithPriority(DataTableAct.ID.DEAD_B, ActorActPlayback.ActRequestPriority.SystemHigh);
                }
            }

            // Repeats every frame while the body stays in the Dead state.
            if (m_bodyActor.actPlayback.isState(ActPlaybackState.State.Dead))
            {
                m_bodyActor.layoutParameter.SendMessage();
            }

            // Set Initializes
            if (!m_isSetupEyes[0] && (m_eyeL.brain.brainClass as AIEnemyBossLastEye).isAIReady)
            {
                (m_eyeL.brain.brainClass as AIEnemyBossLastEye).ApplyOffset(new Vector3(-0.9176053f, 2.050173f, 1.155534f));
                // The right eye gets the same offset with x negated at the next step. Each offset
                // is applied only once per CustomInitialize, the first frame that eye's AI is
                // ready.
                m_isSetupEyes[0] = true;
            }

            if (!m_isSetupEyes[1] && (m_eyeR.brain.brainClass as AIEnemyBossLastEye).isAIReady)
            {
                (m_eyeR.brain.brainClass as AIEnemyBossLastEye).ApplyOffset(new Vector3(0.9176053f, 2.050173f, 1.155534f));
                m_isSetupEyes[1] = true;
            }

            if (!m_isOnBody)
            {
                // The drop timer only runs while detached, and DamageSequence zeroes it on each
                // drop.
                m_droppedTime += deltaTime;

                // Get-on fires when HP is below the threshold or time is up, but only while the
                // head is in Idle_Shift, in Wait mode, and above 10% HP. For example, with a
                // threshold of 0.9 and a time of 30, the head climbs back once HP falls under 90%
                // or after 30 s off the body, whichever comes first.
                var isTimeOver = m_thresholdTimeOfGetOn < m_droppedTime;
                if ((m_thresholdHpRatioOfGetOn > actor.parameter.actorParameter.hp.ratio || isTimeOver) &&
                    actor.actPlayback.isState(ActPlaybackState.State.Idle_Shift) &&
                    thinkModeActive == ThinkMode.Wait &&
                    actor.parameter.actorParameter.hp.ratio > 0.1f)
                {
                    // After a timeout, the threshold becomes the current ratio. The next drop then
                    // subtracts from there: a ratio of 0.95 followed by a 0.1 unit gives a next
                    // threshold of 0.85.
                    if (isTimeOver) m_thresholdHpRatioOfGetOn = actor.parameter.actorParameter.hp.ratio;
                    RequestThinkMode(ThinkMode.Attack16);
                }
            }

            Quaternion targetLook;
            // The body's rotation comes from the body's own look-at controller. The body is only
            // rotated on frames where Update returns true.
            if (m_bodyActor.controller.targetLookAt.Update(deltaTime, out targetLook))
            {
                m_bodyActor.transform.rotation = targetLook;
            }

            // In the first battle the body's bar shows the summed eye HP: eyes at 300/300 and
            // 150/300 show 450/600. Otherwise it mirrors the head's HP. Both cases overwrite the
            // body's values every frame.
            if (IsFirstBattle)
            {
                m_bodyActor.parameter.actorParameter.hp.max = m_eyeL.parameter.actorParameter.hp.max + m_eyeR.parameter.actorParameter.hp.max;
                m_bodyActor.parameter.actorParameter.hp.t = m_eyeL.parameter.actorParameter.hp.t + m_eyeR.parameter.actorParameter.hp.t;
            }
            else
            {
                m_bodyActor.parameter.actorParameter.hp.max = actor.parameter.actorParameter.hp.max;
                m_bodyActor.parameter.actorParameter.hp.t = actor.parameter.actorParameter.hp.t;
            }

            // Damaged Eyes
            if (m_isBreakEyeL == false && m_eyeL.parameter.actorParameter.hp.IsZero())
            {
                // Acts only on the frame the eye first reaches zero: it starts the From state on
                // the left layer, plays a sound at the eye and runs DamageSequence. If both eyes
                // hit zero on the same frame, this call still sees the right eye as unbroken, and
                // the right eye's call below triggers the both-broken path.
                m_isBreakEyeL = true;
                m_bodyActor.animator.Play(kDmgEyeLFromHash, kLLayer, 0f);
                SoundPlayerGF.Instance.PlaySEFromTableID(DataTableSE.ID.SE_VCE_DMAGE_EYE_NOBUNAGADEMON, m_eyeL.transform.position);
                DamageSequence();
            }
            // Re-synced from HP every frame, so the flag clears once the eye is refilled, for
            // example by GetOnBody.
            m_isBreakEyeL = m_eyeL.parameter.actorParameter.hp.IsZero();

            if (m_isBreakEyeR == false && m_eyeR.parameter.actorParameter.hp.IsZero())
            {
                m_isBreakEyeR = true;
                m_bodyActor.animator.Play(kDmgEyeRFromHash, kRLayer, 0f);
                SoundPlayerGF.Instance.PlaySEFromTableID(DataTableSE.ID.SE_VCE_DMAGE_EYE_NOBUNAGADEMON, m_eyeR.transform.position);
                DamageSequence();
            }
            m_isBreakEyeR = m_eyeR.parameter.actorParameter.hp.IsZero();

            // Motion
            UpdateBodyMotion(deltaTime);
        }

        /// <summary>
        /// Advances each eye's damage chain once its current state has played through, so
        /// normalizedTime is 1 or more.
        /// </summary>
        private void UpdateBodyMotion(float deltaTime)
        {
            if (m_bodyActor.animator.layerCount <= kLLayer)
            {
                return;
            }

            var currentInfoL = m_bodyActor.animator.GetCurrentAnimatorStateInfo(kLLayer);
            if (currentInfoL.normalizedTime >= 1)
            {
                switch (currentInfoL.fullPathHash)
                {
                    case kDmgEyeLFromHash: m_bodyActor.animator.Play(kDmgEyeLToHash, kLLayer, 0f); break;
                    // The To state holds for as long as the eye stays broken. Only after the eye
                    // is restored does it move on to Cmlp, and from there back to the idle state,
                    // which is played by the lowercase name of IDLE.
                    case kDmgEyeLToHash: if (!m_isBreakEyeL) m_bodyActor.animator.Play(kDmgEyeLCmlpHash, kLLayer, 0f); break;
                    case kDmgEyeLCmlpHash: m_bodyActor.animator.Play(AnimatorStateID.IDLE.ToString().ToLower(), kLLayer, 0f); break;
                }
            }

            var currentInfoR = m_bodyActor.animator.GetCurrentAnimatorStateInfo(kRLayer);
            if (currentInfoR.normalizedTime >= 1)
            {
                switch (currentInfoR.fullPathHash)
                {
                    // Same chain for the right eye on kRLayer.
                    case kDmgEyeRFromHash: m_bodyActor.animator.Play(kDmgEyeRToHash, kRLayer, 0f); break;
                    case kDmgEyeRToHash: if (!m_isBreakEyeR) m_bodyActor.animator.Play(kDmgEyeRCmlpHash, kRLayer, 0f); break;
                    case kDmgEyeRCmlpHash: m_bodyActor.animator.Play(AnimatorStateID.IDLE.ToString().ToLower(), kRLayer, 0f); break;
                }
            }
        }

        /// <summary>
        /// Detaches from the body and eyes. Afterwards AIUpdate returns early until
        /// CustomInitialize runs again. Eye handlers are removed only for eyes that were set.
        /// </summary>
        public void OnRemove()
        {
            m_isInitialized = false;
            m_headRoot = null;
            m_bodyActor = null;
            m_graspTargetRoot = null;

            if (m_eyeL != null)
            {
                m_eyeL.onDamageEnter -= OnEyeLDamaged;
                m_eyeL = null;
            }

            if (m_eyeR != null)
            {
                m_eyeR.onDamageEnter -= OnEyeRDamaged;
                m_eyeR = null;
            }
        }

        /// <summary>
        /// Maps a drawn behavior onto a think mode. Movement and the listed attacks are turned into
        /// a sidestep when MoveStep.IsBehindCamera reports this head. Behaviors without a case
        /// below, such as Attack18 or Attack19 when not replaced, request nothing.
        /// </summary>
        public void RequestThinkMode(LotsBehavior behavior)
        {
            switch (behavior)
            {
                case LotsBehavior.MoveForward:
                case LotsBehavior.MoveBack:
                case LotsBehavior.MoveSide:
                case LotsBehavior.Attack01:
                case LotsBehavior.Attack02:
                case LotsBehavior.Attack03:
                case LotsBehavior.Attack06:
                case LotsBehavior.Attack18:
                case LotsBehavior.Attack19:
                    if (MoveStep.IsBehindCamera(this)) behavior = LotsBehavior.MoveSide;
                    break;
            }

            switch (behavior)
            {
                case LotsBehavior.Wait:
                    RequestThinkMode(ThinkMode.Wait);
                    break;
                case LotsBehavior.MoveForward:
                case LotsBehavior.MoveBack:
                case LotsBehavior.MoveSide:
                    // The lambda stores the behavior on the Confront instance.
                    // ThinkHeadConfront.OnEntry invokes its entry callback before switching on
                    // behavior, which picks forward, back or side.
                    RequestThinkMode(ThinkMode.Confront, a => (a as ThinkHeadConfront).behavior = behavior);
                    break;
                case LotsBehavior.Attack01:
                    RequestThinkMode(ThinkMode.Attack01);
                    break;
                case LotsBehavior.Attack02:
                    RequestThinkMode(ThinkMode.Attack02);
                    break;
                case LotsBehavior.Attack03:
                    RequestThinkMode(ThinkMode.Attack03);
                    break;
                case LotsBehavior.Attack04:
                    RequestThinkMode(ThinkMode.Attack04);
                    break;
                case LotsBehavior.Attack05:
                    RequestThinkMode(ThinkMode.Attack05);
                    break;
                case LotsBehavior.Attack06:
                    RequestThinkMode(ThinkMode.Attack06);
                    break;
                case LotsBehavior.Attack15:
                    RequestThinkMode(ThinkMode.Attack15);
                    break;
                case LotsBehavior.Attack16:
                    RequestThinkMode(ThinkMode.Attack16);
                    break;
            }
        }

        /// <summary>
        /// Forwards to the body AI, which performs the attacks while the head is attached. Returns
        /// the body's result.
        /// </summary>
        public bool RequestBodyAttackAct(DataTableAct.ID actId)
        {
            return BodyAI.RequestAttackAct(actId);
        }

        public bool RequestBodyIdleAct(DataTableAct.ID actId)
        {
            return BodyAI.RequestIdleAct(actId);
        }

        #endregion

        #region Utils

        /// <summary>
        /// Called once per eye-break event from AIUpdate. When both eyes are broken, the first
        /// battle ends with the body's DEAD_F; later battles drop the head instead. A single broken
        /// eye only interrupts the current attack.
        /// </summary>
        private void DamageSequence()
        {
            if (m_isBreakEyeL == true && m_isBreakEyeR == true)
            {
                if (IsFirstBattle)
                {
                    m_bodyActor.parameter.actorParameter.hp.Zero();
                    m_bodyActor.actPlayback.RequestActWithPriority(DataTableAct.ID.DEAD_F, ActorActPlayback.ActRequestPriority.SystemHigh);
                }
                else
                {
                    // The drop: the head becomes detached, navigable and lockable, the get-on
                    // timer restarts, and the HP threshold falls by one unit, from 1.0 to 0.9 with
                    // a 0.1 unit. Reparenting happens in ThinkDrop.
                    m_isOnBody = false;
                    actor.navMeshAgent.enabled = true;

                    actor.SetRuntimeSpec(Actor.Spec.AppLockOn);

                    m_droppedTime = 0;
                    m_thresholdHpRatioOfGetOn -= DmgOfGetOnUnit;

                    RequestThinkMode(ThinkMode.Attack15);
                }
            }
            else
            {
                // ThinkBodySwing and ThinkBodyMow implement IDamageReaction and choose their own
                // recovery act. Any other active mode just sends the body to IDLE.
                if (thinkModeActiveInstance is IDamageReaction reaction)
                {
                    reaction.RequestDamageReaction();
                }
                else
                {
                    m_bodyActor.actPlayback.RequestAct(DataTableAct.ID.IDLE, true);
                }
            }
        }

        /// <summary>
        /// Every hit on the left eye restarts the From state at time 0, and UpdateBodyMotion walks
        /// the chain from there. The return value is always false.
        /// </summary>
        private bool OnEyeLDamaged(Actor actor, AttackCollider col)
        {
            m_bodyActor.animator.Play(kDmgEyeLFromHash, kLLayer, 0f);
            return false;
        }

        private bool OnEyeRDamaged(Actor actor, AttackCollider col)
        {
            m_bodyActor.animator.Play(kDmgEyeRFromHash, kRLayer, 0f);
            return false;
        }

        /// <summary>
        /// Restores the attached state and refills both eyes. AIUpdate's re-sync then keeps the
        /// broken flags false, and the eye animation chains can finish. It does not reparent:
        /// ThinkGrasp does that before calling it from OnExit.
        /// </summary>
        public void GetOnBody()
        {
            m_isOnBody = true;
            actor.navMeshAgent.enabled = false;
            actor.ClearRuntimeSpec(Actor.Spec.AppLockOn);
            m_eyeL.parameter.actorParameter.hp.Full();
            m_isBreakEyeL = false;
            m_eyeR.parameter.actorParameter.hp.Full();
            m_isBreakEyeR = false;
        }

        #endregion

        #region ThinkMode

        /// <summary>
        /// Standby mode. It stays invincible until a player is found, then picks the next behavior
        /// each update, using the body's tables while attached and the head's own tables while
        /// free.
        /// </summary>
        protected class ThinkHeadWait : ThinkWait
        {
            private AIEnemyBossLastHead HeadAI => ai as AIEnemyBossLastHead;
            /// <summary>
            /// Keeps its value across OnUpdate calls of this instance. The first detection uses a
            /// search; later updates keep it true only while the target stays within
            /// activeRangePlayer.
            /// </summary>
            private bool m_isFindPlayer;

            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
            }

            public override void OnUpdate(float deltaTime)
            {
                if (HeadAI.IsInitialised == false)
                {
                    return;
                }

                // Check player distance
                if (m_isFindPlayer == false)
                {
                    if (HeadAI.IsOnBody)
                    {
                        // Before first contact, detection goes through SearchIsWithIn on the body
                        // or the head, matching the current attachment.
                        m_isFindPlayer = HeadAI.BodyAI.SearchIsWithIn(info.targetList, 1f);
                    }
                    else
                    {
                        m_isFindPlayer = HeadAI.SearchIsWithIn(info.targetList, 1f);
                    }
                }
                else
                {
                    if (HeadAI.IsOnBody)
                    {
                        // After contact, compares squared distances: an activeRangePlayer of 20
                        // keeps the player found while TargetDistanceSqr is 400 or less.
                        m_isFindPlayer = HeadAI.TargetDistanceSqr <= HeadAI.BodyAI.aiTableRecord.activeRangePlayer * HeadAI.BodyAI.aiTableRecord.activeRangePlayer;
                    }
                    else
                    {
                        m_isFindPlayer = HeadAI.TargetDistanceSqr <= HeadAI.aiTableRecord.activeRangePlayer * HeadAI.aiTableRecord.activeRangePlayer;
                    }
                }

                // The head and both eyes are invincible exactly while no player is found.
                HeadAI.actor.actPlayback.setState(!m_isFindPlayer, ActPlaybackState.State.ArmorTypeInvincible);
                HeadAI.EyeL.actPlayback.setState(!m_isFindPlayer, ActPlaybackState.State.ArmorTypeInvincible);
                HeadAI.EyeR.actPlayback.setState(!m_isFindPlayer, ActPlaybackState.State.ArmorTypeInvincible);

                if (!m_isFindPlayer)
                {
                    return;
                }

                // Think Do
                AIEnemyBase.LotsBehavior lots = LotsBehavior.None;

                // Summoning takes priority whenever the head has not just summoned and the body
                // allows it. The body starts the summon here, and Attack04 runs ThinkBodySummon.
                if (HeadAI.IsSummoned == false && HeadAI.BodyAI.CheckEnableSummon())
                {
                    HeadAI.BodyAI.RequestSummon();
                    lots = LotsBehavior.Attack04;
                }
                else
                {
                    if (HeadAI.IsSummoned)
                    {
                        // Right after a summon, the draw is repeated up to 10000 times until it
                        // yields an attack rather than a move or None. If every draw fails,
                        // Attack01 is used.
                        for (int i = 0; i < 10000; i++)
                        {
                            lots = HeadAI.IsOnBody ? HeadAI.BodyAI.CurrentAILotsBehavior(HeadAI.TargetDistance, out HeadAI.m_latestRangeGroup) : HeadAI.CurrentAILotsBehavior(HeadAI.TargetDistance, out HeadAI.m_latestRangeGroup);

                            if (lots != default &&
                                lots != LotsBehavior.MoveForward &&
                                lots != LotsBehavior.MoveSide &&
                                lots != LotsBehavior.MoveBack &&
                                lots != LotsBehavior.None)
                            {
                                break;
                            }
                        }

                        if (lots == default ||
                            lots == LotsBehavior.MoveForward ||
                            lots == LotsBehavior.MoveSide ||
                            lots == LotsBehavior.MoveBack ||
                            lots == LotsBehavior.None)
                        {
                            lots = LotsBehavior.Attack01;
                        }
                    }
                    else if (HeadAI.IsOnBody)
                    {
                        lots = HeadAI.BodyAI.CurrentAILotsBehavior(HeadAI.TargetDistance, out HeadAI.m_latestRangeGroup);
                    }
                    else
                    {
                        lots = HeadAI.CurrentAILotsBehavior(HeadAI.TargetDistance, out HeadAI.m_latestRangeGroup);
                    }
                }

                (HeadAI as AIEnemyBossLastHead).RequestThinkMode(lots);
            }

            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// Free-roaming movement for the detached head. It turns toward the target at 75 degrees
        /// per second and walks forward, back or sideways until its timer ends.
        /// </summary>
        public class ThinkHeadConfront : ThinkBase<AIEnemyBossLastHead>
        {
            public AIEnemyBase.LotsBehavior behavior { get; set; }

            private float m_actTimer;
            private float m_directionRotate;

            private const float kRotationYAngle = 75f;
            private const DataTableAct.ID kMoveActId = DataTableAct.ID.MOVE;

            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
                entryCallback?.Invoke(this);

                switch (behavior)
                {
                    // Direction offset relative to the head's forward, in degrees: 180 for back,
                    // the MoveStep side angle for side, 0 for forward.
                    case LotsBehavior.MoveBack: m_directionRotate = 180f; break;
                    case LotsBehavior.MoveSide: m_directionRotate = MoveStep.CalcMoveSideAngleDeg(ai); break;
                    default: m_directionRotate = 0f; break;
                }

                // Duration comes from the range parameters for this behavior and the range group
                // chosen in ThinkHeadWait.
                m_actTimer = ai.RangeParameterBehaviorTime(behavior, ai.LatestRangeGroup);
            }

            public override void OnUpdate(float deltaTime)
            {
                // Movement only applies while detached, so an attached head returns to Wait at
                // once.
                if (ai.IsOnBody)
                {
                    ai.RequestThinkMode(ThinkMode.Wait);
                    return;
                }

                if (localStateActive == 0)
                {
                    ai.RequestIdleAct(kMoveActId, false);

                    RequestNextLocalState();
                    return;
                }
                
                // Any act other than MOVE, such as one started by something else, ends the move
                // and returns to Wait.
                if (ai.activeActID != kMoveActId)
                {
                    ai.RequestThinkMode(ThinkMode.Wait);
                    return;
                }

                var targetRotation = Quaternion.LookRotation((ai.targetPosition - ai.myPosition).normalized, Vector3.up);
                // The turn is capped at 75·deltaTime degrees, so 1.5 degrees on a 0.02 s frame.
                ai.actor.transform.rotation = Quaternion.RotateTowards(ai.actor.transform.rotation, targetRotation, kRotationYAngle * deltaTime);

                var toDirection = Quaternion.Euler(0, m_directionRotate, 0) * ai.myForward;
                // Probes the nav mesh a short step, one unit per second times deltaTime, in the
                // chosen direction.
                var moveTargetPosition = ai.myPosition + toDirection.normalized * deltaTime;

                ai.NavMeshSearch(ai.myPosition, moveTargetPosition, 0, 0, false);

                // Only forward movement steers along the nav path. The next path point is turned
                // into local right/forward components, smoothed by 5·deltaTime, and set as the act
                // parameter. Back and side moves return to Wait once the timer has run out.
                if (ai.NavMeshSearchNextPosition(out var moveTargetPositionResult) && Mathf.Approximately(m_directionRotate, 0f))
                {
                    toDirection = moveTargetPositionResult - ai.myPosition;
                    var dir = new Vector3(Vector3.Dot(toDirection, ai.myRight), 0, Vector3.Dot(toDirection, ai.myForward)).normalized;
                    dir = Vector3.Lerp(ai.actor.actPlayback.actParameter, dir, 5f * deltaTime);

                    ai.actor.actPlayback.SetActParameter(dir);
                }
                else if (!Mathf.Approximately(m_directionRotate, 0f) && m_actTimer <= 0f)
                {
                    ai.RequestThinkMode(ThinkMode.Wait);
                    return;
                }

                m_actTimer -= deltaTime;

                // Forward movement ends once the timer has expired and the head faces the target
                // closely: |dot| above 0.95 means within about 36 degrees, since 2·acos(0.95) ≈
                // 36.4.
                if (m_actTimer <= 0f && Mathf.Abs(Quaternion.Dot(ai.actor.transform.rotation, targetRotation)) > 0.95f)
                {
                    ai.RequestThinkMode(ThinkMode.Wait);
                }
            }

            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// Body smash, repeated a set number of times. Index 0 of each act array is the act started
        /// for each smash; index 1 is the follow-up requested per range group while the body
        /// signals InnerState00.
        /// </summary>
        public class ThinkBodySmash : ThinkBase<AIEnemyBossLastHead>
        {
            private int[] LShortAct => ai.BodyAI.AILevelAct.Attack01;
            private int[] LMiddleAct => ai.BodyAI.AILevelAct.Attack02;
            private int[] LLongAct => ai.BodyAI.AILevelAct.Attack03;

            private int[] RShortAct => ai.BodyAI.AILevelAct.Attack04;
            private int[] RMiddleAct => ai.BodyAI.AILevelAct.Attack05;
            private int[] RLongAct => ai.BodyAI.AILevelAct.Attack06;

            private float m_dotRight;
            private int m_smashCount;
            private bool IsRightAttack => m_dotRight > 0.0f;

            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
                // A positive dot with the body's right axis means the target is on the right, so
                // the right-hand act arrays are used.
                m_dotRight = Vector3.Dot(ai.DirectionPlaneToTarget.normalized, ai.BodyRight);
                m_smashCount = Mathf.RoundToInt(ai.RangeParameter(ai.LatestRangeGroup).Attack01Params[0]);
                // The repeat count comes from Attack01Params[0], rounded, with a minimum of 1.
                if (m_smashCount <= 0) m_smashCount = 1;
            }

            public override void OnUpdate(float deltaTime)
            {
                if (ai.IsOnBody == false)
                {
                    ai.RequestThinkMode(ThinkMode.Wait);
                    return;
                }

                if (localStateActive == 0)
                {
                    if (IsRightAttack)
                    {
                        ai.RequestBodyAttackAct((DataTableAct.ID)RShortAct[0]);
                    }
                    else
                    {
                        ai.RequestBodyAttackAct((DataTableAct.ID)LShortAct[0]);
                    }

                    RequestNextLocalState();
                    return;
                }

                // Requested on every frame the body reports InnerState00, with the range group
                // re-drawn each time.
                if (ai.BodyAI.actor.actPlayback.isState(ActPlaybackState.State.InnerState00))
                {
                    RequestSmashImpact();
                }

                // Each return of the body to IDLE spends one repeat. With a count of 3 there are
                // three smashes in total: one from state 0, then two more on the first two IDLEs,
                // and the third IDLE returns to Wait. The side is re-evaluated before each repeat.
                if (ai.BodyAI.actor.actPlayback.activeActID == DataTableAct.ID.IDLE)
                {
                    m_smashCount--;

                    if (m_smashCount <= 0)
                    {
                        ai.RequestThinkMode(ThinkMode.Wait);
                        return;
                    }

                    m_dotRight = Vector3.Dot(ai.DirectionPlaneToTarget.normalized, ai.BodyRight);

                    if (IsRightAttack)
                    {
                        ai.RequestBodyAttackAct((DataTableAct.ID)RShortAct[0]);
                    }
                    else
                    {
                        ai.RequestBodyAttackAct((DataTableAct.ID)LShortAct[0]);
                    }
                }
            }

            public override void OnExit()
            {
            }

            /// <summary>
            /// Draws the body's lots only to learn the current range group and discards the
            /// behavior. Returns false when the group matches no case.
            /// </summary>
            private bool RequestSmashImpact()
            {
                ai.BodyAI.CurrentAILotsBehavior(ai.TargetDistance, out var rangeGroup);
                if (IsRightAttack)
                {
                    switch (rangeGroup)
                    {
                        case AIRangeGroup.Short: return ai.RequestBodyAttackAct((DataTableAct.ID)RShortAct[1]);
                        case AIRangeGroup.Middle: return ai.RequestBodyAttackAct((DataTableAct.ID)RMiddleAct[1]);
                        case AIRangeGroup.Long: return ai.RequestBodyAttackAct((DataTableAct.ID)RLongAct[1]);
                    }
                }
                else
                {
                    switch (rangeGroup)
                    {
                        case AIRangeGroup.Short: return ai.RequestBodyAttackAct((DataTableAct.ID)LShortAct[1]);
                        case AIRangeGroup.Middle: return ai.RequestBodyAttackAct((DataTableAct.ID)LMiddleAct[1]);
                        case AIRangeGroup.Long: return ai.RequestBodyAttackAct((DataTableAct.ID)LLongAct[1]);
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Follows the body through the Attack07 act chain. m_currentAct tracks which listed act is
        /// playing, and the mode ends once the body plays an act outside the list.
        /// </summary>
        public class ThinkBodySwing : ThinkBase<AIEnemyBossLastHead>, IDamageReaction
        {
            private int[] AttackAct => ai.BodyAI.AILevelAct.Attack07;

            private int m_currentAct;

            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
            }

            public override void OnUpdate(float deltaTime)
            {
                if (ai.IsOnBody == false)
                {
                    ai.RequestThinkMode(ThinkMode.Wait);
                    return;
                }
                
                if (localStateActive == 0)
                {
                    m_currentAct = AttackAct[0];
                    ai.BodyAI.RequestAttackAct((DataTableAct.ID)AttackAct[0]);

                    RequestNextLocalState();
                    return;
                }
                
                // When the body's act changes, it is looked up in the list. If it is not found,
                // m_currentAct stays unchanged and the mode returns to Wait.
                if ((int)ai.BodyAI.ActiveActId != m_currentAct)
                {
                    var prev = m_currentAct;
                    foreach (var act in AttackAct)
                    {
                        if (act == (int)ai.BodyAI.ActiveActId)
                        {
                            m_currentAct = act;
                            break;
                        }
                    }

                    if (m_currentAct == prev)
                    {
                        ai.RequestThinkMode(ThinkMode.Wait);
                        return;
                    }
                }
            }

            public override void OnExit()
            {
            }

            /// <summary>
            /// Called by DamageSequence when a single eye breaks. During the first act the body
            /// jumps to the chain's last act; later in the chain it goes straight to IDLE.
            /// </summary>
            public void RequestDamageReaction()
            {
                if (m_currentAct == AttackAct[0])
                {
                    ai.RequestBodyIdleAct((DataTableAct.ID)AttackAct[AttackAct.Length-1]);
                }
                else
                {
                    ai.RequestBodyIdleAct(DataTableAct.ID.IDLE);
                }
            }
        }

        /// <summary>
        /// Same chain tracking and damage reaction as ThinkBodySwing, over the body's Attack08
        /// acts.
        /// </summary>
        public class ThinkBodyMow : ThinkBase<AIEnemyBossLastHead>, IDamageReaction
        {
            private int[] AttackAct => ai.BodyAI.AILevelAct.Attack08;
            
            private int m_currentAct;

            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
            }

            public override void OnUpdate(float deltaTime)
            {
                if (ai.IsOnBody == false)
                {
                    ai.RequestThinkMode(ThinkMode.Wait);
                    return;
                }
                
                if (localStateActive == 0)
                {
                    m_currentAct = AttackAct[0];
                    ai.BodyAI.RequestAttackAct((DataTableAct.ID)AttackAct[0]);

                    RequestNextLocalState();
                    return;
                }
                
                if ((int)ai.BodyAI.ActiveActId != m_currentAct)
                {
                    var prev = m_currentAct;
                    foreach (var act in AttackAct)
                    {
                        if (act == (int)ai.BodyAI.ActiveActId)
                        {
                            m_currentAct = act;
                            break;
                        }
                    }

                    if (m_currentAct == prev)
                    {
                        ai.RequestThinkMode(ThinkMode.Wait);
                        return;
                    }
                }
            }

            public override void OnExit()
            {
            }

            public void RequestDamageReaction()
            {
                if (m_currentAct == AttackAct[0])
                {
                    ai.RequestBodyIdleAct((DataTableAct.ID)AttackAct[AttackAct.Length-1]);
                }
                else
                {
                    ai.RequestBodyIdleAct(DataTableAct.ID.IDLE);
                }
            }
        }

        /// <summary>
        /// Ensures the body is summoning, then hands control back. Its mode, Attack04, becomes
        /// thinkModeOld afterwards, which is what IsSummoned checks.
        /// </summary>
        public class ThinkBodySummon : ThinkBase<AIEnemyBossLastHead>
        {
            private bool m_isInnerRequest;

            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
                m_isInnerRequest = false;
            }

            public override void OnUpdate(float deltaTime)
            {
                // If ThinkHeadWait already started the summon, state 1 falls through at once to
                // IDLE and Wait. If the summon was started here, state 1 advances once more, and
                // the next update (state 2, no case) finishes the same way.
                switch (localStateActive)
                {
                    case 0:
                        if (ai.BodyAI.thinkModeActive != ThinkMode.Attack04)
                        {
                            ai.BodyAI.RequestSummon();
                            m_isInnerRequest = true;
                        }

                        RequestNextLocalState();
                        return;
                    case 1:
                        if (m_isInnerRequest)
                        {
                            RequestNextLocalState();
                            return;
                        }
                        break;
                }

                ai.RequestBodyIdleAct(DataTableAct.ID.IDLE);
                ai.RequestThinkMode(AIEnemyBase.LotsBehavior.Wait);
            }

            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// Beam attack for the detached head, tracking its own Attack01 chain the same way
        /// ThinkBodySwing tracks the body's.
        /// </summary>
        public class ThinkHeadBeam : ThinkBase<AIEnemyBossLastHead>
        {
            private int[] AttackAct => ai.aiLevelAction.Attack01;

            private int m_currentAct;

            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
            }

            public override void OnUpdate(float deltaTime)
            {
                if (ai.IsOnBody)
                {
                    ai.RequestThinkMode(ThinkMode.Wait);
                    return;
                }
                
                if (localStateActive == 0)
                {
                    m_currentAct = AttackAct[0];
                    ai.RequestAttackAct((DataTableAct.ID)AttackAct[0], false);

                    RequestNextLocalState();
                    return;
                }
                
                if ((int)ai.activeActID != m_currentAct)
                {
                    var prev = m_currentAct;
                    foreach (var act in AttackAct)
                    {
                        if (act == (int)ai.activeActID)
                        {
                            m_currentAct = act;
                            break;
                        }
                    }

                    if (m_currentAct == prev)
                    {
                        ai.RequestThinkMode(ThinkMode.Wait);
                        return;
                    }
                }
            }

            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// Bite attack for the detached head, tracking its own Attack02 chain the same way.
        /// </summary>
        public class ThinkHeadBite : ThinkBase<AIEnemyBossLastHead>
        {
            private int[] AttackAct => ai.aiLevelAction.Attack02;

            private int m_currentAct;

            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
            }

            public override void OnUpdate(float deltaTime)
            {
                if (ai.IsOnBody)
                {
                    ai.RequestThinkMode(ThinkMode.Wait);
                    return;
                }
                
                if (localStateActive == 0)
                {
                    m_currentAct = AttackAct[0];
                    ai.RequestAttackAct((DataTableAct.ID)AttackAct[0], false);

                    RequestNextLocalState();
                    return;
                }
                
                if ((int)ai.activeActID != m_currentAct)
                {
                    var prev = m_currentAct;
                    foreach (var act in AttackAct)
                    {
                        if (act == (int)ai.activeActID)
                        {
                            m_currentAct = act;
                            break;
                        }
                    }

                    if (m_currentAct == prev)
                    {
                        ai.RequestThinkMode(ThinkMode.Wait);
                        return;
                    }
                }
            }

            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// Plays the drop after DamageSequence has marked the head detached. It frees the head from
        /// the body's bone into the world and waits until its act returns to IDLE.
        /// </summary>
        public class ThinkDrop : ThinkBase<AIEnemyBossLastHead>
        {
            private int[] HeadAct => ai.aiLevelAction.Attack15;
            private int[] BodyAct => ai.BodyAI.AILevelAct.Attack15;

            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
            }

            public override void OnUpdate(float deltaTime)
            {
                switch (localStateActive)
                {
                    // Frame one: head and body drop acts start, physics and the controller come
                    // on, and the head is reparented under the world root, facing its horizontal
                    // forward. NoFallShift is held for this frame only.
                    case 0:
                        ai.RequestIdleAct((DataTableAct.ID)HeadAct[0], false);
                        ai.BodyAI.RequestIdleAct((DataTableAct.ID)BodyAct[0]);
                        ai.actor.SetRuntimeSpec(Actor.Spec.NoFallShift);
                        ai.actor.SetRigidbodyIsKinematic(false);
                        ai.actor.SetCharacterController(true);
                        ai.actor.transform.SetParent(WorldObjects.Instance.worldObjectRoot.transform);
                        ai.actor.transform.localRotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(ai.myForward, Vector3.up));
                        RequestNextLocalState();
                        return;

                    // Frame two clears NoFallShift and falls through to the IDLE check, as do all
                    // later frames.
                    case 1:
                        ai.actor.ClearRuntimeSpec(Actor.Spec.NoFallShift);
                        RequestNextLocalState();
                        break;
                }

                if (ai.activeActID == DataTableAct.ID.IDLE)
                {
                    ai.RequestThinkMode(ThinkMode.Wait);
                    return;
                }
            }

            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// Climbs the head back onto the body. It walks to GraspTargetRoot, waits for the body's
        /// grasp signal, rides the hand, then settles under HeadRoot; OnExit makes it attached
        /// again.
        /// </summary>
        public class ThinkGrasp : ThinkBase<AIEnemyBossLastHead>
        {
            /// <summary>
            /// Last frame's position, used to detect a stalled approach.
            /// </summary>
            private Vector3 m_previousPosition = Vector3.zero;

            /// <summary>
            /// The timeout only builds up while the head moves less than 0.03 units per frame. Any
            /// larger step resets it, so 7 s of near-stillness triggers a warp.
            /// </summary>
            private const float kTimeout = 7f;
            private const float kTimeoutResetSqrDistance = 0.03f * 0.03f;
            private float m_timeoutTimer;

            private int[] HeadAct => ai.aiLevelAction.Attack16;
            private int[] BodyAct => ai.BodyAI.AILevelAct.Attack16;

            /// <summary>
            /// Nav searching is switched off again on arrival and in OnExit.
            /// </summary>
            public override void OnEntry(System.Action<IThinkBase> entryCallback)
            {
                ai.NavMeshSearchEnable(true);
            }

            public override void OnUpdate(float deltaTime)
            {
                // First frame: the body starts its grasp act, BodyAct[0], and the head starts
                // walking.
                if (localStateActive == 0)
                {
                    ai.BodyAI.RequestIdleAct((DataTableAct.ID)BodyAct[0]);
                    ai.RequestIdleAct(DataTableAct.ID.MOVE, false);

                    RequestNextLocalState();
                    return;
                }

                if (ai.activeActID == DataTableAct.ID.MOVE)
                {
                    // Move
                    var toTarget = ai.GraspTargetRoot.position;
                    // The nav path's next point is used only when the path has more than two
                    // points; otherwise the head steers straight at the grasp root.
                    ai.NavMeshSearch(ai.myPosition, toTarget, 0.2f, 0, false);
                    if (ai.NavMeshSearchNextPosition(out var nextPosition) && ai.NavMeshPathPointCount() > 2)
                    {
                        toTarget = nextPosition;
                    }

                    var toTargetDirection = Vector3.ProjectOnPlane(toTarget - ai.myPosition, Vector3.up);
                    // Unlike Confront, the local direction is set without smoothing.
                    ai.actor.actPlayback.SetActParameter(new Vector3(Vector3.Dot(toTargetDirection.normalized, ai.myRight), 0, Vector3.Dot(toTargetDirection.normalized, ai.myForward)));

                    // Judge reached
                    var toDistance = Vector3.ProjectOnPlane(ai.GraspTargetRoot.position - ai.myPosition, Vector3.up);
                    var toDistanceSqr = toDistance.sqrMagnitude;

                    m_timeoutTimer += deltaTime;

                    var selfMoveDistance = m_previousPosition - ai.myPosition;
                    if (selfMoveDistance.sqrMagnitude >= kTimeoutResetSqrDistance)
                    {
                        m_timeoutTimer = 0f;
                    }

                    // Arrival means within 0.01 units horizontally (0.0001 squared) or a timeout.
                    // Either way the head switches to HeadAct[0] and turns off physics, the
                    // controller and nav. A timeout first warps it to the grasp root, facing
                    // opposite the body's forward.
                    if (toDistanceSqr < 0.0001f || m_timeoutTimer >= kTimeout)
                    {
                        // Timeout 時に目標の場所へワープする
                        if (m_timeoutTimer >= kTimeout)
                        {
                            ai.actor.transform.position = ai.GraspTargetRoot.position;
                            ai.actor.transform.rotation = Quaternion.LookRotation(-ai.BodyForward, Vector3.up);
                        }

                        // Judged
                        ai.RequestIdleAct((DataTableAct.ID)HeadAct[0], false);
                        ai.actor.SetRigidbodyIsKinematic(true);
                        ai.actor.SetCharacterController(false);
                        ai.NavMeshSearchEnable(false);
                        ai.actor.navMeshAgent.enabled = false;
                    }

                    // Within 3 units (9 squared), the head turns to face opposite the body's
                    // forward at 28 degrees per second. Farther out, it faces its travel direction
                    // at 8 degrees per second.
                    if (toDistanceSqr < 3 * 3)
                    {
                        // Head tracking
                        var targetRotation = Quaternion.LookRotation(-ai.BodyForward, Vector3.up);
                        ai.actor.transform.rotation = Quaternion.RotateTowards(ai.actor.transform.rotation, targetRotation, 28 * deltaTime);
                    }
                    else
                    {
                        // Body tracking
                        var targetRotation = Quaternion.LookRotation(toTargetDirection.normalized, Vector3.up);
                        ai.actor.transform.rotation = Quaternion.RotateTowards(ai.actor.transform.rotation, targetRotation, 8f * deltaTime);
                    }
                }
                else if ((int)ai.activeActID != HeadAct[0])
                {
                    // If the head has left both MOVE and HeadAct[0] while not yet parented to
                    // either root, it starts walking again.
                    if (ai.actor.transform.parent != ai.GraspTargetRoot && ai.actor.transform.parent != ai.HeadRoot)
                    {
                        ai.RequestIdleAct(DataTableAct.ID.MOVE, false);
                    }
                }

                // Z-aim
                if ((int)ai.activeActID == HeadAct[0] && ai.actor.transform.parent != ai.GraspTargetRoot)
                {
                    // While waiting in HeadAct[0], the head closes 8·deltaTime of the remaining
                    // gap each frame: about 16% on a 0.02 s frame.
                    ai.actor.transform.position = Vector3.Lerp(ai.actor.transform.position, ai.GraspTargetRoot.position, 8f * deltaTime);
                }

                // Grasped timing
                if (ai.BodyAI.actor.actPlayback.isState(ActPlaybackState.State.InnerState00) && (int)ai.activeActID == HeadAct[0])
                {
                    // The grasp happens only when the body reports InnerState00 and the head sits
                    // within 0.01 units of the grasp root. The body then plays BodyAct[1] and the
                    // head is parented to the hand, made unlockable, and dropped as the world lock
                    // target.
                    var diff = ai.GraspTargetRoot.position - ai.myPosition;
                    if (diff.sqrMagnitude < 0.0001f)
                    {
                        // Grasped
                        ai.BodyAI.RequestIdleAct((DataTableAct.ID)BodyAct[1]);
                        ai.actor.transform.SetParent(ai.GraspTargetRoot);
                        ai.actor.ClearRuntimeSpec(Actor.Spec.AppLockOn);

                        if (WorldObjects.Instance.lockTarget == ai.actor)
                        {
                            WorldObjects.Instance.lockTarget = null;
                        }
                    }
                }

                // Start Loose over eyes
                if (ai.BodyAI.actor.actPlayback.isState(ActPlaybackState.State.InnerState01) && ai.activeActID != DataTableAct.ID.IDLE)
                {
                    // The body's InnerState01 moves the head from the hand to HeadRoot and puts
                    // the head in IDLE.
                    ai.RequestIdleAct(DataTableAct.ID.IDLE, false);
                    ai.actor.transform.SetParent(ai.HeadRoot);
                }

                // Roll return
                if (ai.actor.transform.parent == ai.HeadRoot)
                {
                    ai.actor.transform.localPosition = Vector3.Lerp(ai.actor.transform.localPosition, ai.HeadRootOffset, deltaTime * 5f);
                    ai.actor.transform.localRotation = Quaternion.Lerp(ai.actor.transform.localRotation, Quaternion.identity, deltaTime * 4.5f);
                }
                else if (ai.actor.transform.parent == ai.GraspTargetRoot)
                {
                    ai.actor.transform.localPosition = Vector3.Lerp(ai.actor.transform.localPosition, Vector3.zero, deltaTime * 5f);
                }

                // The mode ends when the body returns to IDLE. The position saved below feeds the
                // next frame's stall check.
                if (ai.BodyAI.ActiveActId == DataTableAct.ID.IDLE)
                {
                    ai.RequestThinkMode(ThinkMode.Wait);
                }

                // Save previous position
                m_previousPosition = ai.myPosition;
            }

            /// <summary>
            /// Runs however the mode ends. The local pose is snapped relative to the current
            /// parent, which is HeadRoot after InnerState01 has been handled. GetOnBody then
            /// refills the eyes and marks the head attached.
            /// </summary>
            public override void OnExit()
            {
                ai.NavMeshSearchEnable(false);
                ai.actor.transform.localPosition = ai.HeadRootOffset;
                ai.actor.transform.localRotation = Quaternion.identity;
                // Favor body return
                ai.GetOnBody();
            }
        }

        #endregion
    }
}
