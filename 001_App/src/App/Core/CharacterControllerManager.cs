/*
 * Moves every registered character controller once per late fixed update by sweeping its body
 * through the physics scene with batched sphere and capsule casts. Callers register a controller
 * through RegisterWork, which takes a pooled CCWork. mainUpdate splits the works into grounded and
 * airborne lists and slides each along its plane with colliderAndSlide. Grounded actors then probe
 * downward for ground and steps, while airborne actors cast along their vertical motion to detect
 * landing or head hits. Each work's accumulated position is written back as the controller's
 * velocity and the work returns to the pool, so registration has to be repeated before every
 * update.
 */
using System;
using System.Collections.Generic;
using App.ActorCartridge;
using Rensaren.Core;
using Rensaren.GameFrame;
using UniRx;
using Unity.Burst;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using static Rensaren.Core.RayCast3D;
using SD.Anim;

namespace App.Core
{
    /// <summary>
    /// The pool of kMaxActor works is filled in Entry, and a work belongs to a controller only from
    /// RegisterWork until the end of the next update.
    /// </summary>
    public class CharacterControllerManager : CartridgeBase<CharacterControllerManager>
    {
        /// <summary>
        /// Per-step scratch state for one registered controller. The field prefixes group fields by
        /// phase: a_ for the plane slide, b_ for ground probing, d_ for airborne vertical motion.
        /// </summary>
        public class CCWork
        {
            /// <summary>
            /// The controller being moved; set by RegisterWork and cleared by RemoveWork when the
            /// work goes back to the pool.
            /// </summary>
            public CharacterControllerPlus ccp = null;

            /// <summary>
            /// Marks a work as finished within the current phase so later cast batches skip it;
            /// each phase sets it back to false before it starts.
            /// </summary>
            public bool isLocalOperationEnd = false;
            /// <summary>
            /// Set at registration; it forces the controller off the ground before moving and stops
            /// a downward hit from landing it in procNotGroundedActor.
            /// </summary>
            public bool isForceNotGround = false;

            /// <summary>
            /// Rigidbody position at the start of the step; its difference to position at the end
            /// yields the new velocity.
            /// </summary>
            public Vector3 initialPosition = Vector3.zero;
            /// <summary>
            /// Running position that each phase adds its collision displacements to.
            /// </summary>
            public Vector3 position = Vector3.zero;
            /// <summary>
            /// Whole movement for this step, velocity times delta time.
            /// </summary>
            public Vector3 displacement = Vector3.zero;



            /// <summary>
            /// Plane normals handed by reference to UpdateSlidingPlanes. Grounded actors start with
            /// the stable ground normal and airborne ones with their up vector, while the sliding
            /// normal starts at zero.
            /// </summary>
            public Vector3 a_groundPlaneNormal = Vector3.zero;
            public Vector3 a_slidingPlaneNormal = Vector3.zero;
            /// <summary>
            /// Part of the displacement still to be swept along the plane; each hit in
            /// colliderAndSlide reduces it.
            /// </summary>
            public Vector3 a_plane_displacement = Vector3.zero;

            //b ProcGrounded
            public float b_groundProbingDistance = 0.0f;
            /// <summary>
            /// Direction down the slope of a too-steep surface, used by the second probing cast.
            /// </summary>
            public Vector3 b_downwardsDirection = Vector3.zero;
            /// <summary>
            /// Hit on a too-steep surface found by the first probe; it is restored as ground info
            /// when the slope cast hits a surface that is also too steep.
            /// </summary>
            public CollisionInfo b_unstableGroundCollisionInfo = new CollisionInfo();


            //d  Air
            public Vector3 d_verticalDisplacement = Vector3.zero;
        }

        //workPool
        Stack<CCWork> m_workStack = new Stack<CCWork>(kMaxActor);
        /// <summary>
        /// Works registered since the last update, in registration order; cleared after each
        /// update.
        /// </summary>
        List<CCWork> m_actorWorkList = new List<CCWork>(kMaxActor);


        //a GroundAlignment
        List<CCWork> m_actorGroundWorkList = new List<CCWork>(kMaxActor);
        /// <summary>
        /// Rebuilt each update from m_actorWorkList together with the grounded list above;
        /// kinematic bodies go into neither list.
        /// </summary>
        List<CCWork> m_actorNotGroundWorkList = new List<CCWork>(kMaxActor);





        /// <summary>
        /// Layer 9 bit, included in the ground mask but not in the slide mask.
        /// </summary>
        public const int kDynamicRigidbodyMaskBit = 1 << 9;

        /// <summary>
        /// Layers 0 and 19; the mask for horizontal slide casts.
        /// </summary>
        public const int kColliderAndSlideMaskBit = 0
                                                    | 1
                                                    | (1 << 19);
                                                    
        /// <summary>
        /// Layers 0 and 9; the mask for ground probes and airborne vertical casts.
        /// </summary>
        public const int kGroundLayerMaskBit = 0
                                                | 1
                                                | kDynamicRigidbodyMaskBit;



        /// <summary>
        /// Size of the work pool. More registrations than this between two updates empty the stack,
        /// and Stack.Pop then throws InvalidOperationException.
        /// </summary>
        private const int kMaxActor = 512;
        /// <summary>
        /// Maximum sweep-and-slide passes per step; displacement still left after the last pass is
        /// not applied.
        /// </summary>
        public const int kMaxSlideIterations = 3;
        /// <summary>
        /// Minimum downward probe length. Together with stepOffset it is also the distance past
        /// which a steep hit counts as not grounded.
        /// </summary>
        public const float kGroundCheckDistance = 0.1f;


        static class JobSystemUtility
        {
            /// <summary>
            /// Ceiling of workNum divided by the worker count, used as the minimum commands per job
            /// so a batch splits into about one job per worker. For example, with 8 workers, 20
            /// commands give 20/8 + 1 = 3 and 16 commands give 2.
            /// </summary>
            public static int CalculateWorkNum(int workNum)
            {
                if (workNum % Unity.Jobs.LowLevel.Unsafe.JobsUtility.JobWorkerMaximumCount == 0)
                {
                    return workNum / Unity.Jobs.LowLevel.Unsafe.JobsUtility.JobWorkerMaximumCount;
                }

                return workNum / Unity.Jobs.LowLevel.Unsafe.JobsUtility.JobWorkerMaximumCount + 1;
            }
        }

        public struct ActorIndex
        {
            public int index;

            public ActorIndex(int index)
            {
                this.index = index;
            }
        }

        /// <summary>
        /// Owns TempJob arrays for one batch of sphere casts, with commands and results sharing
        /// indices. actorListIndexs maps a slot back to a list position when only some actors are
        /// cast. Dispose must follow once the results are read, or the TempJob memory stays
        /// allocated.
        /// </summary>
        public struct SpherecastJob : IDisposable
        {
            public NativeArray<ActorIndex> actorListIndexs;
            public NativeArray<RaycastHit> raycastHits;
            public NativeArray<SpherecastCommand> commands;
            public int workNum;
            public int perThreadJonNum;

            public SpherecastJob(int workNum)
            {
                commands = new NativeArray<SpherecastCommand>(workNum, Allocator.TempJob);
                raycastHits = new NativeArray<RaycastHit>(workNum, Allocator.TempJob);

                actorListIndexs = new NativeArray<ActorIndex>(workNum, Allocator.TempJob);

                this.workNum = workNum;
                perThreadJonNum = JobSystemUtility.CalculateWorkNum(workNum);
            }

            public void Dispose()
            {
                commands.Dispose();
                raycastHits.Dispose();
                actorListIndexs.Dispose();

                workNum = 0;
            }

            /// <summary>
            /// Blocks until the results are written; with no work nothing is scheduled.
            /// </summary>
            public void ScheduleBatchAndWait()
            {
                if (workNum > 0)
                {
                    JobHandle jobHandle = SpherecastCommand.ScheduleBatch(commands, raycastHits, perThreadJonNum);
                    jobHandle.Complete();
                }
            }
        }

        /// <summary>
        /// Capsule counterpart of SpherecastJob with the same layout and lifetime rules.
        /// </summary>
        public struct CapsulecastJob : IDisposable
        {
            public NativeArray<ActorIndex> actorListIndexs;
            public NativeArray<RaycastHit> raycastHits;
            public NativeArray<CapsulecastCommand> commands;
            public int workNum;
            public int perThreadJonNum;

            public CapsulecastJob(int workNum)
            {
                commands = new NativeArray<CapsulecastCommand>(workNum, Allocator.TempJob);
                raycastHits = new NativeArray<RaycastHit>(workNum, Allocator.TempJob);

                actorListIndexs = new NativeArray<ActorIndex>(workNum, Allocator.TempJob);

                this.workNum = workNum;
                perThreadJonNum = JobSystemUtility.CalculateWorkNum(workNum);
            }

            public void Dispose()
            {
                commands.Dispose();
                raycastHits.Dispose();
                actorListIndexs.Dispose();
                workNum = 0;
            }

            public void ScheduleBatchAndWait()
            {
                if (workNum > 0)
                {
                    JobHandle jobHandle = CapsulecastCommand.ScheduleBatch(commands, raycastHits, perThreadJonNum);
                    jobHandle.Complete();
                }
            }
        }

        /// <summary>
        /// Holds a sphere batch and a capsule batch side by side so actors of both body types are
        /// cast in one step; s_ selects the sphere set and c_ the capsule set.
        /// </summary>
        public struct BodycastJob : IDisposable
        {
            public NativeArray<ActorIndex> s_actorListIndexs;
            public NativeArray<ActorIndex> c_actorListIndexs;

            public NativeArray<RaycastHit> s_raycastHits;
            public NativeArray<RaycastHit> c_raycastHits;

            public NativeArray<SpherecastCommand> s_commands;
            public NativeArray<CapsulecastCommand> c_commands;

            public int s_workNum;
            public int c_workNum;
            public int s_perThreadJonNum;
            public int c_perThreadJonNum;

            public BodycastJob(int s_WorkNum, int c_WorkNum)
            {
                // An empty side gets default, unallocated arrays, and Dispose skips them by the
                // same count check.
                if (s_WorkNum > 0)
                {
                    s_commands = new NativeArray<SpherecastCommand>(s_WorkNum, Allocator.TempJob);

                    s_raycastHits = new NativeArray<RaycastHit>(s_WorkNum, Allocator.TempJob);

                    s_actorListIndexs = new NativeArray<ActorIndex>(s_WorkNum, Allocator.TempJob);

                    s_workNum = s_WorkNum;
                    s_perThreadJonNum = JobSystemUtility.CalculateWorkNum(s_WorkNum);
                }
                else
                {
                    s_commands = new NativeArray<SpherecastCommand>();

                    s_raycastHits = new NativeArray<RaycastHit>();

                    s_actorListIndexs = new NativeArray<ActorIndex>();

                    s_workNum = 0;
                    s_perThreadJonNum = 0;
                }



                if (c_WorkNum > 0)
                {
                    c_commands = new NativeArray<CapsulecastCommand>(c_WorkNum, Allocator.TempJob);

                    c_raycastHits = new NativeArray<RaycastHit>(c_WorkNum, Allocator.TempJob);

                    c_actorListIndexs = new NativeArray<ActorIndex>(c_WorkNum, Allocator.TempJob);

                    c_workNum = c_WorkNum;
                    c_perThreadJonNum = JobSystemUtility.CalculateWorkNum(c_WorkNum);
                }
                else
                {
                    c_commands = new NativeArray<CapsulecastCommand>();

                    c_raycastHits = new NativeArray<RaycastHit>();

                    c_actorListIndexs = new NativeArray<ActorIndex>();

                    c_workNum = 0;
                    c_perThreadJonNum = 0;
                }
            }

            public void Dispose()
            {
                if (s_workNum > 0)
                {
                    s_commands.Dispose();
                    s_raycastHits.Dispose();
                    s_actorListIndexs.Dispose();
                }


                if (c_workNum > 0)
                {
                    c_commands.Dispose();
                    c_raycastHits.Dispose();
                    c_actorListIndexs.Dispose();
                }

                s_workNum = 0;
                c_workNum = 0;
            }

            /// <summary>
            /// Both batches are scheduled before either is completed so they can run at the same
            /// time.
            /// </summary>
            public void ScheduleBatchAndWait()
            {
                // Default handles stand in for an empty side; Complete is called only on handles
                // that were scheduled.
                JobHandle spherecastJobHandle = new JobHandle();
                JobHandle capsulecastJobHandle = new JobHandle();

                if (s_workNum > 0)
                {
                    spherecastJobHandle = SpherecastCommand.ScheduleBatch(s_commands, s_raycastHits, s_perThreadJonNum);
                }

                if (c_workNum > 0)
                {
                    capsulecastJobHandle = CapsulecastCommand.ScheduleBatch(c_commands, c_raycastHits, c_perThreadJonNum);
                }

                if (s_workNum > 0)
                {
                    spherecastJobHandle.Complete();
                }

                if (c_workNum > 0)
                {
                    capsulecastJobHandle.Complete();
                }
            }
        }

        /// <summary>
        /// Runs one step for all registered works: it classifies them, moves the grounded and
        /// airborne lists, then writes velocity from the net movement and returns every work to the
        /// pool.
        /// </summary>
        private void mainUpdate(float deltaTime)
        {
            m_actorGroundWorkList.Clear();
            m_actorNotGroundWorkList.Clear();

            foreach (var item in m_actorWorkList)
            {
                CharacterControllerPlus ccp = item.ccp;

                // Kinematic bodies are not moved. Their position equals initialPosition, so the
                // velocity written at the end is zero.
                if (item.ccp.rbIsKinematic)
                {
                    item.initialPosition = ccp.rbPosition;
                    item.position = ccp.rbPosition;
                    continue;
                }


                // Runs before isGround is read below so its effect counts when the list is chosen.
                if (item.isForceNotGround)
                {
                    ccp.ForceNotGrounded();
                }

                // Standing on stable ground cancels any accumulated vertical velocity.
                if (ccp.isStableGround)
                {
                    ccp.verticalVelocity = Vector3.zero;
                }

                item.initialPosition = ccp.rbPosition;
                item.position = ccp.rbPosition;
                // Full step displacement from the current velocity; for example, 2 units per
                // second over a 0.02 step gives 0.04.
                item.displacement = ccp.rbVelocity * deltaTime;

                // Grounded actors first carry the movement of their ground for this step and apply
                // their weight at the contact point.
                if (ccp.isGround)
                {
                    item.position += ccp.ProcessDynamicGround(in item.position, deltaTime);
                    ccp.ApplyWeight(ccp.characterCollisionInfo.groundContactPoint);
                    m_actorGroundWorkList.Add(item);
                }
                else
                {
                    m_actorNotGroundWorkList.Add(item);
                }

                item.ccp.UpdateDynamicGround();
            }

            // Grounded actors are processed before airborne ones. Both lists come from the same
            // snapshot, so an actor that loses ground in procGroundActor2 is not cast again as
            // airborne in this step.
            procGroundActor();

            procNotGroundedActor();


            // Includes kinematic works, so every registered work is returned to the pool here.
            foreach (var item in m_actorWorkList)
            {
                // Net movement this step divided by delta time becomes the new velocity; for
                // example, 0.04 units over 0.02 seconds gives 2 units per second.
                Vector3 prevPos = item.position - item.initialPosition;
                item.ccp.rbVelocity = prevPos / deltaTime;


                item.ccp.UpdateAfter(deltaTime);
                // RemoveWork only pushes onto the stack and leaves m_actorWorkList unchanged, so
                // the enumeration stays valid; lateFixedUpdateAfter clears the list afterwards.
                RemoveWork(item);
            }
        }


        /// <summary>
        /// Moves airborne actors. The displacement is split into a plane part slid by
        /// colliderAndSlide and a vertical part swept with one sphere cast each. A downward hit
        /// lands the actor, and a hit while ascending is reported as a head hit.
        /// </summary>
        private unsafe void procNotGroundedActor()
        {
            int workNum = m_actorNotGroundWorkList.Count;
            if (workNum == 0)
            {
                return;
            }

            foreach (CCWork item in m_actorNotGroundWorkList)
            {
                CharacterControllerPlus ccp = item.ccp;

                // Cleared so colliderAndSlide casts every airborne actor in its first pass.
                item.isLocalOperationEnd = false;


                Vector3 characterUp = item.ccp.rbUp;

                // The horizontal part of the move relative to the character's up; the vertical
                // part is handled by the cast further down.
                item.a_plane_displacement = Vector3.ProjectOnPlane(item.displacement, characterUp);
                item.a_groundPlaneNormal = characterUp;
                item.a_slidingPlaneNormal = Vector3.zero;

                item.d_verticalDisplacement = Vector3.Project(item.displacement, characterUp);
            }

            colliderAndSlide(m_actorNotGroundWorkList, false);

            LayerMask mask = kGroundLayerMaskBit;
            int workNum_notGround = m_actorNotGroundWorkList.Count;
            var job = new SpherecastJob(workNum_notGround);
            SpherecastCommand* _commands = (SpherecastCommand*)job.commands.GetUnsafePtr();
            // Commands are written in list order, so slot i belongs to list element i and
            // actorListIndexs is not needed here.
            for (int i = 0; i < workNum_notGround; i++)
            {
                var item = m_actorNotGroundWorkList[i];

                CharacterControllerPlus ccp = item.ccp;

                // Resets the flag that colliderAndSlide may have set.
                item.isLocalOperationEnd = false;


                Vector3 characterUp = item.ccp.rbUp;

                // Sign of the vertical move in the body's local space. Mathf.Sign returns 1 for
                // zero, but verticalMovement is then zero, so the cast still goes downward.
                float verticalDirectionSign = Mathf.Sign(ccp.rb.transform.InverseTransformDirection(item.d_verticalDisplacement).y);
                float verticalMovement = verticalDirectionSign * item.d_verticalDisplacement.magnitude;

                // The cast starts half a body height plus 0.01 behind the leading end (top when
                // rising, bottom when falling) and runs that far plus the vertical move. For
                // example, height 2 falling 0.3 starts 1.01 above the bottom center and casts 1.31
                // down.
                float castDistance = item.ccp.bodyInformation.height / 2f + 0.01f;
                Vector3 dir = verticalMovement > 0 ? characterUp : -characterUp;
                Vector3 origin = verticalMovement > 0 ? ccp.bodyInformation.TopCenter(item.position, characterUp) - dir * castDistance : ccp.bodyInformation.BottomCenter(item.position, characterUp) - dir * castDistance;
                // The cast length is never shorter than 0.02.
                float distance = math.max(math.abs(verticalMovement) + castDistance, 0.02f);

                //spherecast
                *_commands = new SpherecastCommand(origin, item.ccp.bodyInformation.skinRadius, dir, distance, mask);
                _commands += 1;
            }


            job.ScheduleBatchAndWait();

            RaycastHit* _results = (RaycastHit*)job.raycastHits.GetUnsafePtr();
            _commands = (SpherecastCommand*)job.commands.GetUnsafePtr();
            for (int i = 0; i < workNum_notGround; i++)
            {
                CCWork item = m_actorNotGroundWorkList[i];
                CharacterControllerPlus ccp = item.ccp;

                ref SpherecastCommand command = ref UnsafeUtility.AsRef<SpherecastCommand>(_commands);
                ref RaycastHit hit = ref UnsafeUtility.AsRef<RaycastHit>(_results);

                Vector3 commandDir = command.direction * command.distance;
                // The same half-height-plus-0.01 the cast was started back by, handed to
                // UpdateCollisionInfo as the skin width.
                float skinWidth = item.ccp.bodyInformation.height / 2f + 0.01f;
                HitInfo newHitInfo = new HitInfo();
                newHitInfo.setInfoWithHitState(in hit, commandDir);

                CollisionInfo collisionInfo;
                item.ccp.UpdateCollisionInfo(out collisionInfo, item.position, in newHitInfo, commandDir, skinWidth, mask);
                // Position moves by the collision displacement whether or not the cast hit.
                item.position += collisionInfo.displacement;

                bool isCollision = collisionInfo.collision;
                // While ascending, a hit only fires onHeadHit. Otherwise a hit becomes ground
                // unless the work forces not grounded.
                if (item.ccp.isAscending)
                {
                    if (isCollision && item.ccp.onHeadHit != null)
                    {
                        item.ccp.onHeadHit.Invoke(collisionInfo);
                    }
                }
                else if (isCollision && !item.isForceNotGround)
                {
                    item.ccp.SetGroundCollisionInfo(in collisionInfo);
                    if (item.ccp.onGroundedStateEnter != null)
                    {
                        item.ccp.onGroundedStateEnter.Invoke(ccp.localVelocity);
                    }
                }

                // Advance one slot in the command and result arrays.
                _commands = (SpherecastCommand*)((IntPtr)_commands + sizeof(SpherecastCommand));
                _results = (RaycastHit*)((IntPtr)_results + sizeof(RaycastHit));
            }
            job.Dispose();


            // Records the velocity the controller had before mainUpdate writes the new one.
            foreach (var item in m_actorNotGroundWorkList)
            {
                Vector3 inputVelocity = item.ccp.rbVelocity;
                item.ccp.inputVelocity = inputVelocity;
            }
        }


        /// <summary>
        /// Slides grounded actors along their stable ground plane, records inputVelocity, then
        /// probes for ground with procGroundActor2.
        /// </summary>
        private void procGroundActor()
        {
            int workNum = m_actorGroundWorkList.Count;
            if (workNum == 0)
            {
                return;
            }

            foreach (CCWork item in m_actorGroundWorkList)
            {
                Vector3 characterUp = item.ccp.rbUp;

                item.isLocalOperationEnd = false;

                // The displacement is projected by the helper onto the stable ground plane, with
                // the normalized cross of displacement and up as its third argument.
                Vector3 plane_displacement = CustomUtilities.ProjectVectorOnPlane(item.displacement, item.ccp.characterCollisionInfo.groundStableNormal, Vector3.Cross(item.displacement, characterUp).normalized, true);

                item.a_plane_displacement = plane_displacement;
                item.a_groundPlaneNormal = item.ccp.characterCollisionInfo.groundStableNormal;
                item.a_slidingPlaneNormal = Vector3.zero;
            }

            colliderAndSlide(m_actorGroundWorkList, true);

            foreach (var item in m_actorGroundWorkList)
            {
                Vector3 inputVelocity = item.ccp.rbVelocity;
                item.ccp.inputVelocity = inputVelocity;
            }


            procGroundActor2();
        }

        /// <summary>
        /// Keeps grounded actors on the ground with up to two cast rounds. The first sphere cast
        /// goes straight down from the step-offset bottom: a hit within the slope limit snaps the
        /// actor toward it, and no hit or a far steep hit ungrounds it. A near steep hit queues a
        /// second cast down that slope to look for a walkable surface.
        /// </summary>
        private unsafe void procGroundActor2()
        {
            int workNum = m_actorGroundWorkList.Count;
            if (workNum == 0)
            {
                return;
            }

            foreach (CCWork item in m_actorGroundWorkList)
            {
                item.isLocalOperationEnd = false;
                // On stable ground the probe reaches at least stepDownDistance so the actor
                // follows steps down; otherwise it is only 0.1.
                item.b_groundProbingDistance = item.ccp.isStableGround ? math.max(kGroundCheckDistance, item.ccp.stepDownDistance) : kGroundCheckDistance;
            }

            var job = new SpherecastJob(workNum);
            int newWorkNum;

            ActorIndex* _actorListIndexs = (ActorIndex*)job.actorListIndexs.GetUnsafePtr();
            SpherecastCommand* _commands = (SpherecastCommand*)job.commands.GetUnsafePtr();
            for (int i = 0; i < workNum; i++)
            {
                var item = m_actorGroundWorkList[i];
                Vector3 characterUp = item.ccp.rbUp;

                //spherecast
                Vector3 sphereOriginPos = item.ccp.bodyInformation.OffsettedBottomCenter(item.position, characterUp, item.ccp.stepOffset);
                float sphereRadius = item.ccp.bodyInformation.skinRadius;
                // Cast length is stepOffset + 0.01 to get back to the bottom, plus the probe
                // distance; for example, stepOffset 0.3 and probe 0.5 give 0.81.
                float castDistance = item.ccp.stepOffset + 0.01f;
                float probingDistance = item.b_groundProbingDistance;
                Vector3 dir = -characterUp * (castDistance + probingDistance);

                *_actorListIndexs = new ActorIndex(i);
                *_commands = new SpherecastCommand(sphereOriginPos, sphereRadius, dir.normalized, dir.magnitude, kGroundLayerMaskBit);
                _actorListIndexs += 1;
                _commands += 1;
            }
            job.ScheduleBatchAndWait();

            newWorkNum = 0;
            RaycastHit* _results = (RaycastHit*)job.raycastHits.GetUnsafePtr();
            _commands = (SpherecastCommand*)job.commands.GetUnsafePtr();

            for (int i = 0; i < workNum; i++)
            {
                CCWork item = m_actorGroundWorkList[i];
                CharacterControllerPlus ccp = item.ccp;

                ref SpherecastCommand command = ref UnsafeUtility.AsRef<SpherecastCommand>(_commands);
                ref RaycastHit hit = ref UnsafeUtility.AsRef<RaycastHit>(_results);

                // No ground within reach: the actor is ungrounded and skips the slope pass.
                if (hit.collider == null)
                {
                    ccp.ForceNotGrounded();
                    item.isLocalOperationEnd = true;
                }
                else
                {
                    Vector3 characterUp = item.ccp.rbUp;
                    // The skin width matches the stepOffset + 0.01 that the cast started above the
                    // bottom.
                    float skinWidth = item.ccp.stepOffset + 0.01f;
                    Vector3 commandDir = command.direction * command.distance;
                    HitInfo newHitInfo = new HitInfo();
                    newHitInfo.setInfoWithHitState(in hit, commandDir);


                    CollisionInfo collisionInfo;
                    ccp.UpdateCollisionInfo(out collisionInfo, item.position, in newHitInfo, commandDir, skinWidth, kGroundLayerMaskBit);

                    float angle;
                    // On a stable edge of stable ground the upper face normal decides walkability;
                    // otherwise the hit normal does.
                    if (ccp.IsAStableEdge(collisionInfo) && ccp.isStableGround)
                        angle = Vector3.Angle(characterUp, collisionInfo.edgeUpperNormal);
                    else
                        angle = Vector3.Angle(characterUp, collisionInfo.hitInfo.normal);


                    // Walkable: record ground and move a fraction of the snap, stepUpSpeed when it
                    // goes up in local space and stepDownSpeed otherwise. For example, a 0.2 rise
                    // with stepUpSpeed 0.5 moves 0.1 this step.
                    if (angle <= ccp.slopeLimit)
                    {
                        ccp.SetGroundCollisionInfo(in collisionInfo);
                        Vector3 spot = item.position;
                        spot += collisionInfo.displacement;

                        float lerpFactor = CustomUtilities.InverseTransformVectorUnscaled(item.ccp.rb.transform, collisionInfo.displacement).y > 0 ? item.ccp.stepUpSpeed : item.ccp.stepDownSpeed;

                        item.position += (spot - item.position) * lerpFactor;
                        item.isLocalOperationEnd = true;
                    }
                    else
                    {
                        // Too steep: a hit further than stepOffset + 0.1 ungrounds the actor,
                        // while a nearer one keeps the hit, moves onto it and queues the slope
                        // cast.
                        float stepOffset_skin = item.ccp.stepOffset + kGroundCheckDistance;

                        if (collisionInfo.hitInfo.distance > stepOffset_skin)
                        {
                            ccp.ForceNotGrounded();
                            item.isLocalOperationEnd = true;
                        }
                        else
                        {
                            item.b_unstableGroundCollisionInfo = collisionInfo;
                            item.position += item.b_unstableGroundCollisionInfo.displacement;

                            // Straight down projected onto the steep surface, which points down
                            // its slope, then normalized.
                            item.b_downwardsDirection = Vector3.ProjectOnPlane(-item.ccp.rbUp, item.b_unstableGroundCollisionInfo.hitInfo.normal).normalized;
                            // Every actor in this loop either ends with isLocalOperationEnd true
                            // or is counted here, so the second pass finds exactly newWorkNum
                            // active works.
                            newWorkNum++;
                        }
                    }
                }

                _commands = (SpherecastCommand*)((IntPtr)_commands + sizeof(SpherecastCommand));
                _results = (RaycastHit*)((IntPtr)_results + sizeof(RaycastHit));
            }
            job.Dispose();


            if (newWorkNum != 0)
            {
                var newJob = new SpherecastJob(newWorkNum);
                _actorListIndexs = (ActorIndex*)newJob.actorListIndexs.GetUnsafePtr();
                _commands = (SpherecastCommand*)newJob.commands.GetUnsafePtr();
                // Walks the whole list and skips finished works. actorListIndexs records each
                // queued work's list position because the slots are no longer in list order.
                for (int i = 0; i < workNum; i++)
                {
                    CCWork item = m_actorGroundWorkList[i];
                    if (item.isLocalOperationEnd)
                    {
                        continue;
                    }

                    Vector3 sphereOriginPos = item.ccp.bodyInformation.BottomCenter(item.position, item.ccp.rbUp);
                    // The slope cast length is stepOffset + 0.11.
                    Vector3 dir = item.b_downwardsDirection * (0.11f + item.ccp.stepOffset);
                    *_actorListIndexs = new ActorIndex(i);
                    *_commands = new SpherecastCommand(sphereOriginPos, item.ccp.bodyInformation.skinRadius, dir.normalized, dir.magnitude, kGroundLayerMaskBit);
                    _actorListIndexs += 1;
                    _commands += 1;
                }

                newJob.ScheduleBatchAndWait();

                _results = (RaycastHit*)newJob.raycastHits.GetUnsafePtr();
                _actorListIndexs = (ActorIndex*)newJob.actorListIndexs.GetUnsafePtr();
                _commands = (SpherecastCommand*)newJob.commands.GetUnsafePtr();
                for (int i = 0; i < newWorkNum; i++)
                {
                    ref ActorIndex actorIndex = ref UnsafeUtility.AsRef<ActorIndex>(_actorListIndexs);
                    ref SpherecastCommand command = ref UnsafeUtility.AsRef<SpherecastCommand>(_commands);
                    ref RaycastHit hit = ref UnsafeUtility.AsRef<RaycastHit>(_results);
                    CCWork item = m_actorGroundWorkList[actorIndex.index];


                    Vector3 commandDir = command.direction * command.distance;
                    HitInfo newHitInfo = new HitInfo();
                    newHitInfo.setInfoWithHitState(in hit, commandDir);


                    CollisionInfo collisionInfo;
                    // Uses a 0.01 skin width.
                    item.ccp.UpdateCollisionInfo(out collisionInfo, item.position, in newHitInfo, commandDir, 0.01f, kGroundLayerMaskBit);

                    // A walkable surface found down the slope becomes ground and the actor moves
                    // onto it. A steep one falls back to the first steep hit, and no hit leaves
                    // the ground info unchanged.
                    if (collisionInfo.collision)
                    {
                        float angle = Vector3.Angle(item.ccp.rbUp, collisionInfo.hitInfo.normal);

                        if (angle <= item.ccp.slopeLimit)
                        {
                            item.position += collisionInfo.displacement;
                            item.ccp.SetGroundCollisionInfo(in collisionInfo);
                        }
                        else
                        {
                            item.ccp.SetGroundCollisionInfo(in item.b_unstableGroundCollisionInfo);
                        }
                    }

                    _commands = (SpherecastCommand*)((IntPtr)_commands + sizeof(SpherecastCommand));
                    _results = (RaycastHit*)((IntPtr)_results + sizeof(RaycastHit));
                    _actorListIndexs = (ActorIndex*)((IntPtr)_actorListIndexs + sizeof(ActorIndex));
                }
                newJob.Dispose();
            }
        }

        /// <summary>
        /// Sweeps each actor's remaining plane displacement through slide-mask geometry in up to
        /// kMaxSlideIterations passes. Each pass casts every unfinished actor with its body shape.
        /// A clear cast moves the actor the full remaining amount and finishes it. A hit moves it
        /// to the contact, subtracts that amount, and lets UpdateSlidingPlanes redirect the rest
        /// for the next pass. bGrounded lifts the cast bottom by stepOffset.
        /// </summary>
        private unsafe void colliderAndSlide(List<CCWork> actorList, bool bGrounded)
        {
            int actorNum = actorList.Count;
            if (actorNum == 0)
            {
                return;
            }

            // Extra cast length past the displacement, also handed to UpdateCollisionInfo.
            const float skinWidth = 0.01f;
            LayerMask mask = kColliderAndSlideMaskBit;
            for (int iteration = 0; iteration < kMaxSlideIterations; iteration++)
            {
                int s_newWorkNum = 0;
                int c_newWorkNum = 0;
                // Counts unfinished actors per body type to size this pass's batches.
                foreach (var item in actorList)
                {
                    if (item.isLocalOperationEnd)
                    {
                        continue;
                    }

                    if (item.ccp.bodyInformation.bodyType == BodyInformation.BodyType.Sphere)
                    {
                        s_newWorkNum++;
                    }
                    else
                    {
                        c_newWorkNum++;
                    }
                }


                // Stops early when every actor finished in an earlier pass.
                if ((s_newWorkNum == 0) && (c_newWorkNum == 0))
                {
                    break;
                }

                var job = new BodycastJob(s_newWorkNum, c_newWorkNum);

                // A pointer stays null for an empty side; it is never written because no actor of
                // that type is active.
                ActorIndex* s_actorListIndexs = (s_newWorkNum > 0) ? (ActorIndex*)job.s_actorListIndexs.GetUnsafePtr() : null;
                ActorIndex* c_actorListIndexs = (c_newWorkNum > 0) ? (ActorIndex*)job.c_actorListIndexs.GetUnsafePtr() : null;

                SpherecastCommand* s_Commands = (s_newWorkNum > 0) ? (SpherecastCommand*)job.s_commands.GetUnsafePtr() : null;
                CapsulecastCommand* c_Commands = (c_newWorkNum > 0) ? (CapsulecastCommand*)job.c_commands.GetUnsafePtr() : null;

                // newWorkIndex tracks the position in actorList and also steps over finished
                // works, so the stored index can be used directly with actorList.
                int newWorkIndex = 0;
                foreach (var item in actorList)
                {
                    if (item.isLocalOperationEnd)
                    {
                        newWorkIndex++;
                        continue;
                    }

                    if (item.ccp.bodyInformation.bodyType == BodyInformation.BodyType.Sphere)
                    {
                        // Grounded actors cast from a bottom raised by stepOffset, airborne ones
                        // from the plain bottom center.
                        Vector3 sphereOriginPos;

                        if (!bGrounded)
                            sphereOriginPos = item.ccp.bodyInformation.BottomCenter(item.position, up: item.ccp.rbUp);
                        else
                            sphereOriginPos = item.ccp.bodyInformation.OffsettedBottomCenter(item.position, up: item.ccp.rbUp, stepOffset: item.ccp.stepOffset);
                        Vector3 topSpherePos = item.ccp.bodyInformation.TopCenter(item.position, up: item.ccp.rbUp);

                        // Cast length is the remaining displacement plus skinWidth; for example,
                        // 0.04 remaining gives a 0.05 cast along it.
                        Vector3 commandDir = item.a_plane_displacement + item.a_plane_displacement.normalized * skinWidth;
                        *s_actorListIndexs = new ActorIndex(newWorkIndex);
                        *s_Commands = new SpherecastCommand(sphereOriginPos, item.ccp.bodyInformation.skinRadius, commandDir.normalized, commandDir.magnitude, mask);
                        s_actorListIndexs += 1;
                        s_Commands += 1;
                    }
                    else
                    {
                        Vector3 sphereOriginPos;
                        if (!bGrounded)
                            sphereOriginPos = item.ccp.bodyInformation.BottomCenter(item.position, up: item.ccp.rbUp);
                        else
                            sphereOriginPos = item.ccp.bodyInformation.OffsettedBottomCenter(item.position, up: item.ccp.rbUp, stepOffset: item.ccp.stepOffset);
                        // The capsule spans from the chosen bottom center to the top center.
                        Vector3 bottomSpherePos = sphereOriginPos;
                        Vector3 topSpherePos = item.ccp.bodyInformation.TopCenter(item.position, up: item.ccp.rbUp);
                        Vector3 commandDir = item.a_plane_displacement + item.a_plane_displacement.normalized * skinWidth;
                        *c_actorListIndexs = new ActorIndex(newWorkIndex);
                        *c_Commands = new CapsulecastCommand(bottomSpherePos, topSpherePos, item.ccp.bodyInformation.skinRadius, commandDir.normalized, commandDir.magnitude, mask);
                        c_actorListIndexs += 1;
                        c_Commands += 1;
                    }

                    newWorkIndex++;
                }


                job.ScheduleBatchAndWait();

                // Sphere results are applied first, then capsule results, each reading its work
                // through the stored list index.
                if (s_newWorkNum > 0)
                {
                    ActorIndex* _s_actorListIndexs = (ActorIndex*)job.s_actorListIndexs.GetUnsafePtr();
                    RaycastHit* _results = (RaycastHit*)job.s_raycastHits.GetUnsafePtr();
                    SpherecastCommand* _commands = (SpherecastCommand*)job.s_commands.GetUnsafePtr();

                    for (int i = 0; i < s_newWorkNum; i++)
                    {
                        ref ActorIndex actorIndex = ref UnsafeUtility.AsRef<ActorIndex>(_s_actorListIndexs);
                        ref SpherecastCommand command = ref UnsafeUtility.AsRef<SpherecastCommand>(_commands);
                        ref RaycastHit hit = ref UnsafeUtility.AsRef<RaycastHit>(_results);
                        CCWork item = actorList[actorIndex.index];

                        Vector3 commandDir = command.direction * command.distance;
                        HitInfo newHitInfo = new HitInfo();
                        newHitInfo.setInfoWithHitState(in hit, commandDir);

                        CollisionInfo collisionInfo;
                        item.ccp.UpdateCollisionInfo(out collisionInfo, item.position, in newHitInfo, commandDir, skinWidth, mask);

                        // Clear path: the whole remaining displacement is applied and the actor is
                        // done.
                        if (!newHitInfo.isHit)
                        {
                            item.position += item.a_plane_displacement;
                            // Wall info is recorded only from the first pass.
                            if (iteration == 0)
                            {
                                item.ccp.SetWallCollisionInfo(in collisionInfo);
                            }
                            item.isLocalOperationEnd = true;
                        }
                        else
                        {
                            // Blocked: move to the contact and keep the unused rest.
                            // UpdateSlidingPlanes then adjusts the planes and that rest by
                            // reference.
                            item.position += collisionInfo.displacement;
                            item.a_plane_displacement -= collisionInfo.displacement;

                            item.ccp.UpdateSlidingPlanes(isDynamicGround: false, in collisionInfo, ref item.a_slidingPlaneNormal, ref item.a_groundPlaneNormal, ref item.a_plane_displacement);

                            if (iteration == 0)
                            {
                                item.ccp.SetWallCollisionInfo(in collisionInfo);
                            }
                        }


                        _commands = (SpherecastCommand*)((IntPtr)_commands + sizeof(SpherecastCommand));
                        _results = (RaycastHit*)((IntPtr)_results + sizeof(RaycastHit));
                        _s_actorListIndexs = (ActorIndex*)((IntPtr)_s_actorListIndexs + sizeof(ActorIndex));
                    }
                }

                // Same handling as the sphere results, for capsule bodies.
                if (c_newWorkNum > 0)
                {
                    ActorIndex* _c_actorListIndexs = (ActorIndex*)job.c_actorListIndexs.GetUnsafePtr();
                    RaycastHit* _results = (RaycastHit*)job.c_raycastHits.GetUnsafePtr();
                    CapsulecastCommand* _commands = (CapsulecastCommand*)job.c_commands.GetUnsafePtr();

                    for (int i = 0; i < c_newWorkNum; i++)
                    {
                        ref ActorIndex actorIndex = ref UnsafeUtility.AsRef<ActorIndex>(_c_actorListIndexs);
                        ref CapsulecastCommand command = ref UnsafeUtility.AsRef<CapsulecastCommand>(_commands);
                        ref RaycastHit hit = ref UnsafeUtility.AsRef<RaycastHit>(_results);
                        CCWork item = actorList[actorIndex.index];


                        Vector3 commandDir = command.direction * command.distance;
                        HitInfo newHitInfo = new HitInfo();
                        newHitInfo.setInfoWithHitState(in hit, commandDir);

                        CollisionInfo collisionInfo;
                        item.ccp.UpdateCollisionInfo(out collisionInfo, item.position, in newHitInfo, commandDir, skinWidth, mask);

                        if (!newHitInfo.isHit)
                        {
                            item.position += item.a_plane_displacement;
                            if (iteration == 0)
                            {
                                item.ccp.SetWallCollisionInfo(in collisionInfo);
                            }
                            item.isLocalOperationEnd = true;
                        }
                        else
                        {
                            item.position += collisionInfo.displacement;
                            item.a_plane_displacement -= collisionInfo.displacement;

                            item.ccp.UpdateSlidingPlanes(isDynamicGround: false, in collisionInfo, ref item.a_slidingPlaneNormal, ref item.a_groundPlaneNormal, ref item.a_plane_displacement);

                            if (iteration == 0)
                            {
                                item.ccp.SetWallCollisionInfo(in collisionInfo);
                            }
                        }


                        _commands = (CapsulecastCommand*)((IntPtr)_commands + sizeof(CapsulecastCommand));
                        _results = (RaycastHit*)((IntPtr)_results + sizeof(RaycastHit));
                        _c_actorListIndexs = (ActorIndex*)((IntPtr)_c_actorListIndexs + sizeof(ActorIndex));
                    }
                }

                job.Dispose();
            }
        }


        /// <summary>
        /// Runs on each late fixed update. Clearing the list means works must be registered again
        /// before the next one.
        /// </summary>
        private void lateFixedUpdateAfter(float deltaTime)
        {
            mainUpdate(deltaTime);

            m_actorWorkList.Clear();
        }


        /// <summary>
        /// Subscribes to the late fixed update, fills the pool with kMaxActor works, then marks the
        /// cartridge ready.
        /// </summary>
        public override void Entry(GameFrame gameFrame)
        {
            gameFrame.entryPoints.onLateFixedUpdateAfter.Subscribe(dt => lateFixedUpdateAfter(dt));


            for (int i = 0; i < kMaxActor; i++)
            {
                m_workStack.Push(new CCWork());
            }

            SetReady();
        }


        public override void Remove()
        {
        }

        /// <summary>
        /// Takes a pooled work for ccp for the next update only; it needs Entry to have filled the
        /// pool first.
        /// </summary>
        public void RegisterWork(CharacterControllerPlus ccp, bool isForceNotGround)
        {
            CCWork work = m_workStack.Pop();
            work.ccp = ccp;
            work.isForceNotGround = isForceNotGround;

            m_actorWorkList.Add(work);
        }

        /// <summary>
        /// Clears the controller reference and returns the work to the pool; mainUpdate calls it
        /// for every work it processed.
        /// </summary>
        public void RemoveWork(CCWork work)
        {
            work.ccp = null;
            m_workStack.Push(work);
        }
    }
}
