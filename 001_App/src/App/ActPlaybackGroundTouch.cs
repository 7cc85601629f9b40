/*
 * Plays ground-contact sounds and effects when an action timeline reaches one of its ground-touch
 * entries. OnEvent reads the surface under the actor from its controller, falling back to Soil. It
 * then runs two independent random rolls. One picks a sound from the SE table and plays it at the
 * rigidbody position. The other calls updateEffectParameter to choose the effect, scale and rate
 * for that surface, then spawns and poses the effect. updateEffectParameter returns its result
 * through m_lastEffectParameter, which OnEvent reads right after, so the two calls must stay in
 * that order.
 */
using Rensaren.Tool.DataTable;
using Rensaren.GameFrame;
using App.Core;
using Rensaren.Core;
using UnityEngine;
using App.ActorCartridge;

namespace App
{
    /// <summary>
    /// アクション再生：接地、足音、エフェクト.
    /// </summary>
    public class ActPlaybackGroundTouch : ActPlaybackBase<ActPlaybackGroundTouch.Parameter>
    {
        /// <summary>
        /// Each rate is a probability tested against a uniform roll in 0..1. A rate of 0 or less
        /// disables that half of the event; a rate of 1 or more always passes, since
        /// Random.Range(0f, 1f) never exceeds 1.
        /// </summary>
        [System.Serializable]
        public struct GroundTouchParameter
        {
            public DataTableActGroundSEType.ID seType;
            public float seSpawnRate;
            public DataTableActGroundEffectType.ID effectType;
            public float effectSpawnRate;
            public float effectScale;
            public Vector3 effectRotation;
            public DataTableBoneCollection.ID effectSpawnNode;
            public Vector3 effectOffset;
            public float effectLifeTime;
            public bool nodeAttach;

            public void Initialize()
            {
                seType = DataTableActGroundSEType.ID.NONE;
                seSpawnRate = 1f;
                effectType = DataTableActGroundEffectType.ID.NONE;
                effectSpawnRate = 1f;
                effectScale = 1f;
                effectRotation = Vector3.zero;
                effectSpawnNode = DataTableBoneCollection.ID.ROOT;
                effectOffset = Vector3.zero;
                effectLifeTime = 1f;
                nodeAttach = false;
            }
        }

        [System.Serializable]
        public struct Parameter : IActPlaybackParameter
        {
            public GroundTouchParameter groundTouchParameter;
            public ActPlaybackSystemParameter systemData;

            public void Initialize()
            {
                groundTouchParameter.Initialize();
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

        /// <summary>
        /// Written by updateEffectParameter with the surface last used for an effect.
        /// </summary>
        private DataTableStageGroundType.ID m_lastGroundType = DataTableStageGroundType.ID.NONE;

        /// <summary>
        /// Effect, scale and rate chosen for one surface from a DataTableActGroundEffectType row.
        /// </summary>
        private struct EffectParameter
        {
            public DataTableEffect.ID effectid;
            public float scale;
            public float spawnRate;
        }

        /// <summary>
        /// Output of updateEffectParameter; valid only right after that call.
        /// </summary>
        private EffectParameter m_lastEffectParameter;

        protected override void OnEntry(in ActPlaybackDataCollection collection)
        {
            SetArray(collection.dataGroundTouch);
        }

        protected override void OnEvent(in Parameter current, int dataIndex)
        {
            DataTableStageGroundType.ID ground_type = DataTableStageGroundType.ID.NONE;

            if ((actor.controller != null))
            {
                ground_type = actor.controller.GetStageGroundType();
            }

            // A missing controller or unknown surface is treated as Soil, so the SE label and
            // effect columns always come from a listed surface.
            if (ground_type == DataTableStageGroundType.ID.NONE)
            {
                ground_type = DataTableStageGroundType.ID.Soil;
            }

            // The surface is read even before the game is ready, but nothing plays until GameFrame
            // reports ready.
            if (!GameFrame.IsAllReady())
            {
                return;
            }

            {
                // The surface's selector label goes with every sound played below.
                var seSelect = (DataTableSESelectorLabel.ID)CartridgeBase<DataTable>.Instance.GetTable<DataTableStageGroundType>().Data(ground_type).seSelectorLabel;

                if (current.groundTouchParameter.seType != DataTableActGroundSEType.ID.NONE)
                {
                    // 0 は処理しない(スポーンレートに依存).
                    if (current.groundTouchParameter.seSpawnRate > 0)
                    {
                        var ta_se = CartridgeBase<DataTable>.Instance.GetTable<DataTableActGroundSEType>().Data(current.groundTouchParameter.seType);
                        // Example: seSpawnRate 0.25 plays on roughly a quarter of events.
                        if (current.groundTouchParameter.seSpawnRate >= UnityEngine.Random.Range(0f, 1f))
                        {
                            // A threshold of 0, or an actor without an animator, always uses seid0
                            // and skips the speed check.
                            if ((ta_se.seThreshold == 0.0f) || (actor.animator == null))
                            {
                                var wp = actor.unityRigidbody.position;
                                CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID(
                                    (DataTableSE.ID)ta_se.seid0,
                                    wp,
                                    false,
                                    1.0f, seSelect);
                            }
                            else
                            {
                                // Speed is the z component of the current act parameter; at or
                                // above seThreshold the second sound is used. Example: threshold 3
                                // with speed 4 picks seid1, while speed 2 keeps seid0.
                                float speed = actor.actPlayback.actParameter.z;
                                var wp = actor.unityRigidbody.position;
                                var se_id = (DataTableSE.ID)ta_se.seid0;
                                if (speed >= ta_se.seThreshold)
                                {
                                    se_id = (DataTableSE.ID)ta_se.seid1;
                                }
                                CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID(
                                    se_id,
                                    wp,
                                    false,
                                    1.0f, seSelect);
                            }
                        }
                    }

                }

                if (current.groundTouchParameter.effectType != DataTableActGroundEffectType.ID.NONE)
                {
                    // 0 は処理しない(スポーンレートに依存).
                    if (current.groundTouchParameter.effectSpawnRate > 0)
                    {
                        var ta_e = CartridgeBase<DataTable>.Instance.GetTable<DataTableActGroundEffectType>().Data(current.groundTouchParameter.effectType);

                        // The row is passed by ref, avoiding a struct copy; the chosen values land
                        // in m_lastEffectParameter.
                        updateEffectParameter(ref ta_e, ground_type);

                        var eP = m_lastEffectParameter;
                        // The surface rate and the entry rate multiply: 0.5 and 0.5 give a 0.25
                        // chance.
                        if (eP.spawnRate * current.groundTouchParameter.effectSpawnRate >= UnityEngine.Random.Range(0f, 1f))
                        {
                            // エフェクト生成.
                            var go = CartridgeBase<EffectPlayer>.Instance.Play(eP.effectid);
                            // A failed spawn ends the whole event; the sound above has already
                            // played by then.
                            if (go == null) return;

                            var root = CartridgeBase<WorldObjects>.Instance.worldObjectRoot.transform;
                            float waterHight = 0f;

                            // Attached effects are parented to the bone. With no spawn node, the
                            // effect is left unparented and unposed, as Play returned it.
                            if (current.groundTouchParameter.nodeAttach == true)
                            {
                                if (current.groundTouchParameter.effectSpawnNode != DataTableBoneCollection.ID.NONE)
                                {
                                    var bone = actor.boneCollection.GetBone(current.groundTouchParameter.effectSpawnNode);
                                    go.transform.SetParent(bone);
                                    go.transform.localRotation = Quaternion.Euler(current.groundTouchParameter.effectRotation.x, current.groundTouchParameter.effectRotation.y, current.groundTouchParameter.effectRotation.z);
                                    go.transform.localPosition = current.groundTouchParameter.effectOffset;
                                    // Scale is the entry scale times the surface scale, for
                                    // example 2 × 0.5 = 1 on every axis.
                                    go.transform.localScale = Vector3.one * current.groundTouchParameter.effectScale * eP.scale;
                                }
                            }
                            else
                            {
                                // Detached effects take the node's or the actor's world pose once,
                                // then live under the world root.
                                Vector3 wp;
                                Quaternion wr;
                                if (current.groundTouchParameter.effectSpawnNode != DataTableBoneCollection.ID.NONE)
                                {
                                    var bone = actor.boneCollection.GetBone(current.groundTouchParameter.effectSpawnNode);
                                    wp = bone.position;
                                    wr = bone.rotation;
                                }
                                else
                                {
                                    wp = actor.transform.position;
                                    wr = actor.transform.rotation;
                                }
                                var wpoff = current.groundTouchParameter.effectOffset;
                                Quaternion wi;

                                if (ground_type == DataTableStageGroundType.ID.Water)
                                {
                                    if (actor.controller != null)
                                    {
                                        var water = actor.controller.GetStageGroundWaterTransform();
                                        if (water != null)
                                        {
                                            waterHight = water.position.y;
                                        }
                                    }
                                }

                                go.transform.SetParent(root);
                                // The Euler rotation is applied in the node's frame, and the
                                // offset is rotated by the result. With node yaw 180 and zero
                                // Euler, offset (0,0,1) sits at world (0,0,-1) from the node.
                                wi = wr * Quaternion.Euler(current.groundTouchParameter.effectRotation.x, current.groundTouchParameter.effectRotation.y, current.groundTouchParameter.effectRotation.z);
                                go.transform.SetPositionAndRotation(wp + wi * wpoff, wi);
                                go.transform.localScale = Vector3.one * current.groundTouchParameter.effectScale * eP.scale;
                            }

                            var ec = go.ExSafeAddComponent<EffectController>();
                            var isGround = false;
                            // Water is flagged as ground for the controller and carries the water
                            // surface Y from the controller's water transform. Other surfaces pass
                            // false and 0.
                            if (ground_type == DataTableStageGroundType.ID.Water)
                            {
                                isGround = true;
                                if (actor.controller != null)
                                {
                                    var water = actor.controller.GetStageGroundWaterTransform();
                                    if (water != null)
                                    {
                                        waterHight = water.position.y;
                                    }
                                }
                            }

                            // Lifetime always uses EffectTime mode with the entry's
                            // effectLifeTime.
                            ec.StartupInitialize(
                                ActPlaybackEffect.EffectParameter.LifeMode.EffectTime,
                                actor, current.groundTouchParameter.effectLifeTime,
                                isGround,
                                waterHight // @for water.
                            );

                            go.SetActive(true);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Copies the row's effect, scale and rate columns that match the surface. A surface
        /// outside the seven listed cases gets effect NONE with scale 1 and rate 1.
        /// </summary>
        private void updateEffectParameter(ref DataTableActGroundEffectType.DataPack record, DataTableStageGroundType.ID groundType)
        {
            switch (groundType)
            {
                default:
                    m_lastEffectParameter.effectid = DataTableEffect.ID.NONE;
                    m_lastEffectParameter.scale = 1f;
                    m_lastEffectParameter.spawnRate = 1f;
                    break;
                case DataTableStageGroundType.ID.Soil:
                    m_lastEffectParameter.effectid = (DataTableEffect.ID)record.soil;
                    m_lastEffectParameter.scale = record.soilScale;
                    m_lastEffectParameter.spawnRate = record.soilSpawnRate;
                    break;
                case DataTableStageGroundType.ID.Grass:
                    m_lastEffectParameter.effectid = (DataTableEffect.ID)record.grass;
                    m_lastEffectParameter.scale = record.grassScale;
                    m_lastEffectParameter.spawnRate = record.grassSpawnRate;
                    break;
                case DataTableStageGroundType.ID.Stone:
                    m_lastEffectParameter.effectid = (DataTableEffect.ID)record.stone;
                    m_lastEffectParameter.scale = record.stoneScale;
                    m_lastEffectParameter.spawnRate = record.stoneSpawnRate;
                    break;
                case DataTableStageGroundType.ID.Wood:
                    m_lastEffectParameter.effectid = (DataTableEffect.ID)record.wood;
                    m_lastEffectParameter.scale = record.woodScale;
                    m_lastEffectParameter.spawnRate = record.woodSpawnRate;
                    break;
                case DataTableStageGroundType.ID.Ice:
                    m_lastEffectParameter.effectid = (DataTableEffect.ID)record.ice;
                    m_lastEffectParameter.scale = record.iceScale;
                    m_lastEffectParameter.spawnRate = record.iceSpawnRate;
                    break;
                case DataTableStageGroundType.ID.Lava:
                    m_lastEffectParameter.effectid = (DataTableEffect.ID)record.lava;
                    m_lastEffectParameter.scale = record.lavaScale;
                    m_lastEffectParameter.spawnRate = record.lavaSpawnRate;
                    break;
                case DataTableStageGroundType.ID.Water:
                    m_lastEffectParameter.effectid = (DataTableEffect.ID)record.water;
                    m_lastEffectParameter.scale = record.waterScale;
                    m_lastEffectParameter.spawnRate = record.waterSpawnRate;
                    break;
            }
            m_lastGroundType = groundType;
        }

        protected override void OnExit()
        {
        }
    }
}
