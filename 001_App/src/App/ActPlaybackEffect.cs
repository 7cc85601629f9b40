/*
 * Plays a visual effect when an action timeline reaches one of its effect entries. OnEntry loads
 * the actor's effect entries into the base playback, which then calls OnEvent for each entry.
 * OnEvent can remap the effect ID through SwapEffectID, spawns the effect through the
 * EffectPlayer, poses it relative to a bone or the actor, and hands its lifetime to an
 * EffectController. It then reparents the effect under the world root. The swap table is fetched
 * on first use and kept in m_effectSwap.
 */
using Rensaren.Tool.DataTable;
using Rensaren.GameFrame;
using App.Core;
using Rensaren.Core;
using UnityEngine;
using UniRx;

namespace App
{
    public class ActPlaybackEffect : ActPlaybackBase<ActPlaybackEffect.Parameter>
    {
        /// <summary>
        /// Stays null until SwapEffectID first runs, and is reused from then on.
        /// </summary>
        private DataTableActEffectSwap m_effectSwap;

        protected override void OnEntry(in ActPlaybackDataCollection collection)
        {
            SetArray(collection.dataEffect);
        }

        /// <summary>
        /// Per-entry authoring data. lifeMode, lifeTime and the actor go unchanged to
        /// EffectController.StartupInitialize, so what they mean is set there.
        /// </summary>
        [System.Serializable]
        public struct EffectParameter
        {
            public enum LifeMode
            {
                EffectTime,
                KillByShiftAction,
                KillByShiftDamageAction,
                EffectTimeAndShiftAction,
                EffectTimeAndShiftActionQuick,
            }

            [EnumHierachy(separatePos = 2)] public DataTableEffect.ID id;
            public DataTableBoneCollection.ID boneID;
            public LifeMode lifeMode;
            public float lifeTime;
            public bool worldEffect;
            public bool rotationForceIdentity;
            public Vector3 boneEulerAngle;
            public Vector3 boneOffsetPosition;
            public Vector3 scale;
            public float playTimeScale;
            public bool effectSwap;

            /// <summary>
            /// Editor defaults: scale starts at one rather than zero, lifeTime at 2 and
            /// playTimeScale at 1.
            /// </summary>
            public void Initialize()
            {
                id = DataTableEffect.ID.EFF_MAP_SMOKE;
                boneID = DataTableBoneCollection.ID.NONE;
                lifeMode = LifeMode.EffectTime;
                worldEffect = false;
                rotationForceIdentity = false;
                boneEulerAngle = Vector3.zero;
                boneOffsetPosition = Vector3.zero;
                scale = Vector3.one;

                lifeTime = 2f;
                playTimeScale = 1f;
                effectSwap = false;
            }
        }

        /// <summary>
        /// Timeline entry. CompareTo defers to systemData, so entries sort in whatever order
        /// ActPlaybackSystemParameter defines.
        /// </summary>
        [System.Serializable]
        public struct Parameter : IActPlaybackParameter
        {
            public EffectParameter effectParameter;
            public ActPlaybackSystemParameter systemData;

            public void Initialize()
            {
                effectParameter.Initialize();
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

        protected override void OnEvent(in Parameter current, int dataIndex)
        {
            // Without the EffectPlayer cartridge nothing can be spawned, so the event is dropped,
            // not queued.
            if (CartridgeBase<EffectPlayer>.isInstancing == false) return;

            var param = current.effectParameter;

            var effectID = param.id;
            if (param.effectSwap)
            {
                // IDを入れ替える.
                effectID = SwapEffectID(param.id);
            }

            // NONE also comes back from SwapEffectID when the ID has no row in the swap table.
            if (effectID == DataTableEffect.ID.NONE) return;

            var go = CartridgeBase<EffectPlayer>.Instance.Play(effectID);
            if (go == null) return;

            var root = CartridgeBase<WorldObjects>.Instance.worldObjectRoot.transform;
            Transform bone = null;
            if (param.boneID != DataTableBoneCollection.ID.NONE)
            {
                bone = actor.boneCollection.GetBone(param.boneID);
            }
            else
            {
                bone = actor.transform;
            }

            // The two trailing arguments are the ground flag and water height that ground-touch
            // effects fill in; here they are fixed to false and zero.
            var ec = go.ExSafeAddComponent<EffectController>();
            ec.StartupInitialize(lifeMode: param.lifeMode, actor, lifeTime: param.lifeTime, false, 0f);

            // Parenting first makes the offset, rotation and scale below local to the bone. The
            // later SetParent(root) keeps the resulting world pose, so the effect starts at the
            // bone but is not a child of it.
            go.transform.SetParent(bone);
            go.transform.localPosition = param.boneOffsetPosition;
            go.transform.localRotation = Quaternion.Euler(param.boneEulerAngle.x, param.boneEulerAngle.y, param.boneEulerAngle.z);
            go.transform.localScale = param.scale;

            // Only non-world effects give the controller the bone and the same local offsets;
            // world effects keep just their spawn pose.
            if (!param.worldEffect)
            {
                var rot = Quaternion.Euler(param.boneEulerAngle.x, param.boneEulerAngle.y, param.boneEulerAngle.z);
                var off = param.boneOffsetPosition;
                var sca = param.scale;
                ec.SetNodeOffsetRTS(bone, nodeOffsetRotaion: rot, nodeOffsetPosition: off, Scale: sca);
            }

            go.transform.SetParent(root);

            // Discards the bone's rotation in world space, and sets scale again after the reparent
            // to root.
            if (param.rotationForceIdentity)
            {
                go.transform.rotation = Quaternion.identity;
                go.transform.localScale = param.scale;
            }
            go.SetActive(true);
        }

        /// <summary>
        /// Looks up the effect ID, used numerically as a swap-table ID. Swap type 0 picks the fire,
        /// electric or ice variant when the actor has a player parameter and its special skill is
        /// on. Every other found case returns the input ID unchanged. An ID with no row returns
        /// NONE, so OnEvent plays nothing.
        /// </summary>
        protected DataTableEffect.ID SwapEffectID(DataTableEffect.ID effectID)
        {
            if (m_effectSwap == null)
            {
                m_effectSwap = CartridgeBase<DataTable>.Instance.GetTable<DataTableActEffectSwap>();
            }

            if (m_effectSwap.TryGetData((DataTableActEffectSwap.ID)effectID, out DataTableActEffectSwap.DataPack data))
            {
                switch (data.swapType)
                {
                    case 0: // Leon,Ashley Special Skill.
                        if (actor.parameter.playerParameter != null && actor.parameter.isSpecialSkill)
                        {
                            switch (actor.parameter.specialSkillElementType)
                            {
                                case DamageProcessing.ElementType.Fire: return (DataTableEffect.ID)data.spSkillFire;
                                case DamageProcessing.ElementType.Electric: return (DataTableEffect.ID)data.spSkillElectric;
                                case DamageProcessing.ElementType.Ice: return (DataTableEffect.ID)data.spSkillIce;
                            }
                        }
                        break;
                }
                return effectID;
            }
            return DataTableEffect.ID.NONE;
        }

        protected override void OnExit()
        {
        }
    }
}
