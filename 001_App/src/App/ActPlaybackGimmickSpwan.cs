/*
 * Spawns a gimmick actor when an action timeline reaches one of its gimmick entries, either
 * directly or by sending a game message that carries the entry index and the array. Create is
 * public and static, so other code can spawn with the same rules. It may first wait for an enemy's
 * aim update, then reads the parent pose and creates the actor asynchronously. Next it sets the
 * owner, places the actor in the world or under the bone, and requests its first act. Finally it
 * marks the actor active and invokes the optional callback.
 */
using Rensaren.Tool.DataTable;
using Rensaren.GameFrame;
using App.Core;
using Rensaren.Core;
using UnityEngine;
using App.ActorCartridge;
using Cysharp.Threading.Tasks;
using System;

namespace App
{
    /// <summary>
    /// アクション再生：ギミック生成.
    /// </summary>
    public class ActPlaybackGimmickSpwan : ActPlaybackBase<ActPlaybackGimmickSpwan.Parameter>
    {
        /// <summary>
        /// boneEulerAngle is applied only when worldGimmick is set. baggageGimmick is read only
        /// when the gimmick is attached to the bone.
        /// </summary>
        [System.Serializable]
        public struct GimmickSpwanParameter
        {
            [EnumHierachy(separatePos = 2)] public DataTableActor.ID gimmickActorID;
            public DataTableBoneCollection.ID boneID;
            public bool worldGimmick;
            public bool baggageGimmick;
            public bool rotationIgnoreBone;
            public Vector3 boneEulerAngle;
            public Vector3 boneOffsetPosition;
            public DataTableAct.ID initializeActID;
            public bool sendMessage;

            public void Initialize()
            {
                gimmickActorID = DataTableActor.ID.NONE;
                boneID = DataTableBoneCollection.ID.NONE;
                worldGimmick = false;
                baggageGimmick = false;
                boneEulerAngle = Vector3.zero;
                rotationIgnoreBone = false;
                boneOffsetPosition = Vector3.zero;
                initializeActID = DataTableAct.ID.IDLE;
                sendMessage = false;
            }
            public override string ToString()
            {
                return string.Format("[gimmickActorID:{0} boneID:{1} worldGimmick:{2} boneEulerAngle:{3} boneOffsetPosition:{4} sendMessage{5}]"
                    , gimmickActorID, boneID, worldGimmick, boneEulerAngle, boneOffsetPosition, sendMessage);
            }
        }

        /// <summary>
        /// Timeline entry. Ordering comes from systemData.CompareTo.
        /// </summary>
        [System.Serializable]
        public struct Parameter : IActPlaybackParameter
        {
            public GimmickSpwanParameter gimmickSpwanParameter;
            public ActPlaybackSystemParameter systemData;

            public void Initialize()
            {
                gimmickSpwanParameter.Initialize();
            }

            public double startTime
            {
                get => systemData.start;
            }

            public void SetSystemData(double start, double end, int trackIndex)
            {
                systemData.SetData(start: start, end: end, trackIndex: trackIndex);
            }

            public int CompareTo(Parameter b)
            {
                return systemData.CompareTo(b.systemData);
            }
        }


        protected override void OnEntry(in ActPlaybackDataCollection collection)
        {
            SetArray(collection.dataGimmickSpwan);
        }

        protected override void OnEvent(in Parameter current, int dataIndex)
        {
            // Direct spawns are fire-and-forget, so the event returns before the actor exists. The
            // message path passes dataIndex and m_array so the receiver can find this entry.
            if (current.gimmickSpwanParameter.sendMessage == false)
            {
                //  直接生成.
                CreateGimmick(current).Forget();
            }
            else
            {
                //  メッセージで起動してもらう.
                CartridgeBase<GameManager>.Instance.Send(
                    new GameManagerMessage.Packet(DataTableMessage.ID.ActEventGimmickSpawn, dataIndex, Vector3.zero, actor, m_array)
                );
            }
        }

        /// <summary>
        /// The NONE check lives only on this direct path; the message path in this class has none.
        /// </summary>
        private async UniTaskVoid CreateGimmick(Parameter current)
        {
            var gp = current.gimmickSpwanParameter;
            if (gp.gimmickActorID == DataTableActor.ID.NONE) return;
            await Create(actor, gp);
        }

        /// <summary>
        /// Returns the new gimmick. onCreated receives the gimmick, the spawning actor and the
        /// parameters, in that order, and runs only after placement and activation.
        /// </summary>
        public static async UniTask<Actor> Create(Actor actor, GimmickSpwanParameter gp, Action<Actor, Actor, GimmickSpwanParameter> onCreated = null)
        {
            // @ NOTE 到達位置が保存されたので、いったんAim Targetの更新を待ってから延期,
            if (actor.actorType == DataTableActorType.ID.ENEMY && actor.secondaryAnimation != null && actor.secondaryAnimation as SecondaryAnimation_enmy != null && actor.secondaryAnimation.aimStart == true)
            {
                // The handler unsubscribes itself on its first call. The loop polls the flag once
                // per Update frame, so spawning resumes on the first Update after the aim update
                // fires.
                bool bAimUpdated = false;
                var secondaryAnimSelf = actor.secondaryAnimation;
                Action<SecondaryAnimation> onPostAim = null;
                onPostAim = (sa) =>
                {
                    bAimUpdated = true;
                    sa.onPostAim -= onPostAim;
                };
                secondaryAnimSelf.onPostAim += onPostAim;

                while (bAimUpdated == false)
                    await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
            }

            var world_root = CartridgeBase<WorldObjects>.Instance.worldObjectRoot.transform;
            var bc = actor.boneCollection;
            Transform parentBone;
            if (gp.boneID != DataTableBoneCollection.ID.NONE)
            {
                parentBone = bc.GetBone(gp.boneID);
            }
            else
            {
                parentBone = actor.transform;
            }

            // The pose is captured before the CreateActor await, so a world gimmick lands where
            // the bone was at this moment, not where it is once creation finishes.
            Vector3 parentPosition = parentBone.transform.position;
            Quaternion parentRotation = parentBone.transform.rotation;

            // Keeps the bone's position but uses the actor's facing.
            if (gp.rotationIgnoreBone == true)
            {
                parentRotation = actor.transform.rotation;
            }

            var gimmickActor = await CartridgeBase<ActorManager>.Instance.CreateActor(gp.gimmickActorID, false, true);
            var gimmickGo = gimmickActor.gameObject;
            gimmickActor.ownerActor = actor;

            if (gp.worldGimmick)
            {
                //  ワールド放り込み.
                gimmickGo.transform.SetParent(world_root);
                // Example: parent yaw of 90 degrees, zero Euler and offset (0,0,1). The offset
                // rotates to (1,0,0), so the gimmick lands one unit along world +X from the bone.
                parentRotation *= Quaternion.Euler(gp.boneEulerAngle.x, gp.boneEulerAngle.y, gp.boneEulerAngle.z);
                gimmickGo.transform.rotation = parentRotation;
                gimmickGo.transform.position = parentPosition + parentRotation * gp.boneOffsetPosition;
                gimmickGo.transform.localScale = Vector3.one;

                if (gimmickActor.actPlayback != null)
                {
                    gimmickActor.actPlayback.RequestAct(gp.initializeActID, true);
                }
            }
            else
            {
                // Attached gimmicks take the offset in bone space with identity local rotation and
                // unit scale. Any rigidbody velocity is zeroed.
                gimmickGo.transform.SetParent(parentBone);
                gimmickGo.transform.localPosition = gp.boneOffsetPosition;
                gimmickGo.transform.localRotation = Quaternion.identity;
                gimmickGo.transform.localScale = Vector3.one;

                if (gimmickActor.unityRigidbody != null)
                {
                    gimmickActor.unityRigidbody.velocity = Vector3.zero;
                    gimmickActor.unityRigidbody.angularVelocity = Vector3.zero;
                }

                // Baggage is handed to the actor and given the carry act in place of
                // initializeActID. It is then made gravity-free, a trigger and kinematic.
                if (gp.baggageGimmick)
                {
                    //  荷物.
                    actor.SetBaggage(gimmickActor);

                    if (gimmickActor.actPlayback != null)
                    {
                        gimmickActor.actPlayback.RequestAct(DataTableAct.ID.EX_CARRY, true);
                    }

                    gimmickActor.SetUnityUseGravity(false);
                    gimmickActor.SetColliderIsTrigger(true);
                    gimmickActor.SetRigidbodyIsKinematic(true);
                }
                else
                {
                    if (gimmickActor.actPlayback != null)
                    {
                        gimmickActor.actPlayback.RequestAct(gp.initializeActID, true);
                    }
                }
            }

            // Activation and the callback come only after placement and the act requests.
            gimmickActor.safetyActive = true;
            onCreated?.Invoke(gimmickActor, actor, gp);

            return gimmickActor;
        }



        protected override void OnExit()
        {
        }
    }
}
