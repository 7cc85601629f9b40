/*
 * Trigger-zone component that acts on colliders entering or leaving it, according to its
 * configured message ID. Depending on the ID, it sends a packet to `GameManager`, or changes state
 * on the entering actor: its section number, wet flag or step-material list. Other IDs forward to
 * components such as `StageEffectController`, `EnvironmentSE` or the in-game camera. Two
 * inspector-set MonoBehaviour arguments carry the per-event data, and their expected types depend
 * on the ID. On enter, IDs without their own case send a plain packet only if they are in a static
 * set of mission, switch, respawn and room IDs. Exit handles a smaller group of IDs.
 */
namespace App
{
    using App.ActorCartridge;
    using App.AIEnemy;
    using App.Core;
    using Rensaren.Core;
    using Rensaren.GameFrame;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [AddComponentMenu("App/ForStage/ZoneEvent")]
    public class ZoneEvent : GameFrameBehaviour
    {
        [EnumHierachy, SerializeField]
        private DataTableMessage.ID m_messageID = DataTableMessage.ID.NONE;
        [SerializeField]
        internal MonoBehaviour m_zoneEventArg00;
        [SerializeField]
        internal MonoBehaviour m_zoneEventArg01;
        /// <summary>
        /// Built once by the static constructor and only read afterwards, by the default case in
        /// `OnTriggerEnter`.
        /// </summary>
        private static HashSet<DataTableMessage.ID> kHashSetMissionID;

        static ZoneEvent()
        {
            // `InGameEvent_Dummy` is in this set, so entering a Dummy zone sends its packet
            // through the default case. Exiting sends it again through its own case.
            HashSet<DataTableMessage.ID> set = new HashSet<DataTableMessage.ID> {
                DataTableMessage.ID.Mission_Event00,
                DataTableMessage.ID.Mission_Event01,
                DataTableMessage.ID.Mission_Event02,
                DataTableMessage.ID.Mission_Event03,
                DataTableMessage.ID.Mission_Event04,
                DataTableMessage.ID.Mission_Event05,
                DataTableMessage.ID.Mission_Event06,
                DataTableMessage.ID.Mission_Event07,
                DataTableMessage.ID.Mission_Event08,
                DataTableMessage.ID.Mission_Event09,
                DataTableMessage.ID.Mission_Event10,
                DataTableMessage.ID.Mission_Event11,
                DataTableMessage.ID.Mission_Event12,
                DataTableMessage.ID.Mission_Event13,
                DataTableMessage.ID.Mission_Event14,
                DataTableMessage.ID.Mission_Event15,
                DataTableMessage.ID.Mission_Switch00,
                DataTableMessage.ID.Mission_Switch01,
                DataTableMessage.ID.Mission_Switch02,
                DataTableMessage.ID.Mission_Switch03,
                DataTableMessage.ID.Mission_Switch04,
                DataTableMessage.ID.Mission_Switch05,
                DataTableMessage.ID.Mission_Switch06,
                DataTableMessage.ID.Mission_Switch07,
                DataTableMessage.ID.Mission_Switch08,
                DataTableMessage.ID.Mission_Switch09,
                DataTableMessage.ID.Mission_Switch10,
                DataTableMessage.ID.Mission_Switch11,
                DataTableMessage.ID.Mission_Switch12,
                DataTableMessage.ID.Mission_Switch13,
                DataTableMessage.ID.Mission_Switch14,
                DataTableMessage.ID.Mission_Switch15,
                DataTableMessage.ID.Mission_PlayerRespawn00,
                DataTableMessage.ID.Mission_PlayerRespawn01,
                DataTableMessage.ID.Mission_PlayerRespawn02,
                DataTableMessage.ID.Mission_PlayerRespawn03,
                DataTableMessage.ID.Mission_PlayerRespawn04,
                DataTableMessage.ID.Mission_PlayerRespawn05,
                DataTableMessage.ID.Mission_PlayerRespawn06,
                DataTableMessage.ID.Mission_PlayerRespawn07,
                DataTableMessage.ID.Mission_PlayerRespawn08,
                DataTableMessage.ID.Mission_PlayerRespawn09,
                DataTableMessage.ID.Mission_PlayerRespawn10,
                DataTableMessage.ID.Mission_PlayerRespawn11,
                DataTableMessage.ID.Mission_PlayerRespawn12,
                DataTableMessage.ID.Mission_PlayerRespawn13,
                DataTableMessage.ID.Mission_PlayerRespawn14,
                DataTableMessage.ID.Mission_PlayerRespawn15,
                DataTableMessage.ID.Room_00_Start,
                DataTableMessage.ID.Room_00_End,
                DataTableMessage.ID.Room_01_Start,
                DataTableMessage.ID.Room_01_End,
                DataTableMessage.ID.Room_02_Start,
                DataTableMessage.ID.Room_02_End,
                DataTableMessage.ID.Room_03_Start,
                DataTableMessage.ID.Room_03_End,
                DataTableMessage.ID.Room_04_Start,
                DataTableMessage.ID.Room_04_End,
                DataTableMessage.ID.Room_05_Start,
                DataTableMessage.ID.Room_05_End,
                DataTableMessage.ID.Room_06_Start,
                DataTableMessage.ID.Room_06_End,
                DataTableMessage.ID.Room_07_Start,
                DataTableMessage.ID.Room_07_End,
                DataTableMessage.ID.Room_08_Start,
                DataTableMessage.ID.Room_08_End,
                DataTableMessage.ID.InGameEvent_Dummy
            };
            kHashSetMissionID = set;
        }

        /// <summary>
        /// Assumes the other collider's object carries `ActorColliderInfo`. The null checks in some
        /// cases test only the `actor` it returns.
        /// </summary>
        private Actor GetActorComponent(GameObject go) => 
            go.GetComponent<ActorColliderInfo>().actor;

        private void OnTriggerEnter(Collider other)
        {
            switch (this.m_messageID)
            {
                case DataTableMessage.ID.InGameEvent_AcrossStage:
                {
                    // `zoneEventArg00` must hold an `AcrossStageSection`. Its section number is
                    // stored on the entering actor's world object and sent as the packet's int
                    // value, together with that actor.
                    int sectNo = this.zoneEventArg00.GetComponent<AcrossStageSection>().param.sectNo;
                    Actor op = this.GetActorComponent(other.gameObject);
                    op.worldObject.SetSectionNo(sectNo);
                    CartridgeBase<GameManager>.Instance.Send(new GameManagerMessage.Packet(this.m_messageID, sectNo, Vector4.zero, this.zoneEventArg00, op));
                    break;
                }

                case DataTableMessage.ID.InGameEvent_StepMaterial:
                {
                    Actor actorComponent = this.GetActorComponent(other.gameObject);
                    if (actorComponent != null)
                    {
                        // A null list returns at once. This leaves the method instead of just
                        // leaving the case, which makes no difference here.
                        StepMaterialList stepMaterialList = actorComponent.controller.stepMaterialList;
                        if (stepMaterialList == null)
                        {
                            return;
                        }
                        // `zoneEventArg00` must be a `StepMaterial`. The same material is removed
                        // again in `OnTriggerExit`.
                        StepMaterial material = (StepMaterial) this.zoneEventArg00;
                        stepMaterialList.Register(material);
                    }
                    break;
                }

                case DataTableMessage.ID.InGameEvent_Zone:
                    // The int value is 1 on enter and 0 on exit, so the receiver can tell which
                    // happened.
                    CartridgeBase<GameManager>.Instance.Send(new GameManagerMessage.Packet(this.m_messageID, 1, Vector4.zero, this.zoneEventArg00, this.zoneEventArg01));
                    break;

                case DataTableMessage.ID.InGameEvent_EmissionEffect:
                    ((StageEffectController) this.zoneEventArg00).OnEmissionEvent(this);
                    break;

                case DataTableMessage.ID.InGameEvent_EnvSEArea:
                {
                    // The `EnvironmentSE` is looked up on this zone's own object, not on the
                    // collider that entered.
                    EnvironmentSE component = base.gameObject.GetComponent<EnvironmentSE>();
                    if (component != null)
                    {
                        component._OnTriggerEnter();
                    }
                    break;
                }

                case DataTableMessage.ID.InGameEvent_MissionScript:
                    CartridgeBase<GameManager>.Instance.Send(new GameManagerMessage.Packet(this.m_messageID, 0, Vector4.zero, this.zoneEventArg00, this.zoneEventArg01));
                    break;

                case DataTableMessage.ID.InGameEvent_Wet:
                {
                    Actor actorComponent = this.GetActorComponent(other.gameObject);
                    DataTableActorType.ID actorType = actorComponent.actorType;
                    // Only player and buddy actors get the wet flag. `OnTriggerExit` clears it for
                    // the same two types.
                    if ((actorType == DataTableActorType.ID.PLAYER) || (actorType == DataTableActorType.ID.BUDDY))
                    {
                        actorComponent.parameter.isWetZone = true;
                    }
                    break;
                }

                case DataTableMessage.ID.InGame_PlayerFall:
                case DataTableMessage.ID.InGame_PlayerFallHard:
                case DataTableMessage.ID.InGame_PlayerLava:
                {
                    Actor actorComponent = this.GetActorComponent(other.gameObject);
                    // The player sends the fall or lava packet. An enemy with an `AIEnemyBase`
                    // brain handles its own fall. Any other actor is ignored.
                    if (CartridgeBase<WorldObjects>.Instance.player == actorComponent)
                    {
                        CartridgeBase<GameManager>.Instance.Send(new GameManagerMessage.Packet(this.m_messageID, 0, Vector4.zero, null, null));
                    }
                    else if (actorComponent.worldObject.objectType == DataTableWorldObject.ID.ENEMY)
                    {
                        AIEnemyBase brainClass = actorComponent.brain.brainClass as AIEnemyBase;
                        if (brainClass != null)
                        {
                            brainClass.AIEnemyFall();
                        }
                    }
                    break;
                }

                case DataTableMessage.ID.InGameEvent_DSPSnapshot:
                    // Only the player triggers the snapshot. The int value is 0 on enter and 1 on
                    // exit, the reverse of the Zone event.
                    if (CartridgeBase<WorldObjects>.Instance.player == this.GetActorComponent(other.gameObject))
                    {
                        CartridgeBase<GameManager>.Instance.Send(new GameManagerMessage.Packet(this.m_messageID, 0, Vector4.zero, this.zoneEventArg00, this.zoneEventArg01));
                    }
                    break;

                case DataTableMessage.ID.InGame_MissionClear:
                case DataTableMessage.ID.Mission_Clear:
                    // Sent for any collider that enters, without checking which actor it is.
                    CartridgeBase<GameManager>.Instance.Send(new GameManagerMessage.Packet(this.m_messageID, 0, Vector4.zero, null, null));
                    break;

                case DataTableMessage.ID.InGame_SetCameraDistance:
                {
                    Actor actorComponent = this.GetActorComponent(other.gameObject);
                    if (CartridgeBase<WorldObjects>.Instance.player == actorComponent)
                    {
                        // The `CameraDistanceSetting` is read from this zone object. If it is
                        // missing, the case logs a message and does nothing else.
                        CameraDistanceSetting component = base.gameObject.GetComponent<CameraDistanceSetting>();
                        if (null == component)
                        {
                            Debug.Log("ZoneEvent object: " + base.gameObject.name + " with InGame_SetCameraDistance has no CameraDistanceSetting!");
                            break;
                        }
                        float newDistance = component.Param.NewDistance;
                        float transitionDuration = component.Param.TransitionDuration;
                        InGameCamera.SendSetCameraDistancePacket(newDistance, transitionDuration);
                    }
                    break;
                }

                default:
                    // IDs with no case and not in the set do nothing on enter.
                    if (kHashSetMissionID.Contains(this.m_messageID))
                    {
                        CartridgeBase<GameManager>.Instance.Send(new GameManagerMessage.Packet(this.m_messageID, 0, Vector4.zero, null, null));
                    }
                    break;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            switch (this.m_messageID)
            {
                case DataTableMessage.ID.InGameEvent_StepMaterial:
                {
                    Actor actorComponent = this.GetActorComponent(other.gameObject);
                    if (actorComponent != null)
                    {
                        StepMaterialList stepMaterialList = actorComponent.controller.stepMaterialList;
                        if (stepMaterialList == null)
                        {
                            return;
                        }
                        StepMaterial material = (StepMaterial) this.zoneEventArg00;
                        stepMaterialList.Remove(material);
                    }
                    break;
                }

                case DataTableMessage.ID.InGameEvent_Zone:
                    // Mirrors the enter packet with an int value of 0.
                    CartridgeBase<GameManager>.Instance.Send(new GameManagerMessage.Packet(this.m_messageID, 0, Vector4.zero, this.zoneEventArg00, this.zoneEventArg01));
                    break;

                case DataTableMessage.ID.InGameEvent_DSPSnapshot:
                {
                    Actor op = this.GetActorComponent(other.gameObject);
                    if (CartridgeBase<WorldObjects>.Instance.player == op)
                    {
                        CartridgeBase<GameManager>.Instance.Send(new GameManagerMessage.Packet(this.m_messageID, 1, Vector4.zero, this.zoneEventArg00, this.zoneEventArg01));
                    }
                    break;
                }

                case DataTableMessage.ID.InGameEvent_Dummy:
                    CartridgeBase<GameManager>.Instance.Send(new GameManagerMessage.Packet(this.m_messageID, 0, Vector4.zero, null, null));
                    break;

                case DataTableMessage.ID.InGameEvent_EnvSEArea:
                {
                    EnvironmentSE component = base.gameObject.GetComponent<EnvironmentSE>();
                    if (component != null)
                    {
                        component._OnTriggerExit();
                    }
                    break;
                }

                case DataTableMessage.ID.InGameEvent_Wet:
                {
                    Actor actorA = this.GetActorComponent(other.gameObject);
                    DataTableActorType.ID actorType = actorA.actorType;
                    if ((actorType == DataTableActorType.ID.PLAYER) || (actorType == DataTableActorType.ID.BUDDY))
                    {
                        actorA.parameter.isWetZone = false;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Unity calls this when the component is added or reset in the inspector. It clears the
        /// configuration and moves the object to the ZoneEvent layer number.
        /// </summary>
        private void Reset()
        {
            this.m_messageID = DataTableMessage.ID.NONE;
            this.m_zoneEventArg00 = null;
            this.m_zoneEventArg01 = null;
            base.gameObject.layer = (int)ConstSettings.LayerNo.ZoneEvent;
        }

        internal DataTableMessage.ID messageID
        {
            get => 
                this.m_messageID;
            set => 
                this.m_messageID = value;
        }

        /// <summary>
        /// Readable by any code, but assignable only within the assembly.
        /// </summary>
        public MonoBehaviour zoneEventArg00
        {
            get => 
                this.m_zoneEventArg00;
            internal set => 
                this.m_zoneEventArg00 = value;
        }

        public MonoBehaviour zoneEventArg01
        {
            get => 
                this.m_zoneEventArg01;
            internal set => 
                this.m_zoneEventArg01 = value;
        }
    }
}
