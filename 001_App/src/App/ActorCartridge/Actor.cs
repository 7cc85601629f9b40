/*
 * Component that gathers an actor's sub-components, Unity physics references and behaviour flags,
 * and switches them as a group. Flags live twice: m_specFlag is serialized, and m_runtimeSpecFlag
 * is the working copy that SpecReset copies from it and SetRuntimeSpec or ClearRuntimeSpec change.
 * isSpec and every physics setting read the working copy. Awake resets flags, records which
 * components start enabled, then takes a unique id from ActorManager. SetUIMode relies on that
 * record to turn those components off and on. CacheInitialize returns a reused actor to that
 * starting state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Rensaren.GameFrame;
using Cysharp.Threading.Tasks;
using App.AICore;

namespace App.ActorCartridge
{
    [DisallowMultipleComponent]
    [AddComponentMenu("App/Launcher/ActorCartridge/Actor")]
    public class Actor : Rensaren.GameFrame.LauncherWakeupCartridgeBase<Actor>
    {
        /// <summary>
        /// Bits 1, 4, 5, 23 and 29 to 31 carry no member, and flags are combined with bitwise OR,
        /// so any new member needs a free bit.
        /// </summary>
        [Flags]
        public enum Spec
        {
            None = 0,
            CharacterControll = 1 << 0,
            VelocityManager = 1 << 2,
            ActPlaybackVelocity = 1 << 3,

            UnityIsTrigger = 1 << 6,
            UnityIsKinematic = 1 << 7,

            UnityGravity = 1 << 8,

            NoUseAnimparameter = 1 << 9,

            UseRootRotationAnimation = 1 << 10,

            FreezeRotaionX = 1 << 11,
            FreezeRotaionY = 1 << 12,
            FreezeRotaionZ = 1 << 13,

            NoFallShift = 1 << 14,
            SuperArmorAddMotion = 1 << 15, // アーマー獲得時にモーションを上書きする場合に使用します.

            AppCarry = 1 << 16,  // キャリーを使用する.
            AppGrab = 1 << 17,  // キャッチを使用する.
            AppAttract = 1 << 18,  // アトラクトを使用する.
            AppLift = 1 << 19,  // リフトを使用する.
            AppEnemyThrow = 1 << 20,  // 敵投げで投げられることを許可する.
            
            StunDamageBuff = 1 << 21,  // スタンダメージ倍化を許可する.
            DeadBomb = 1 << 22, // 死亡時の爆発の指定
            AppLockOn = 1 << 24,  // ロックオンを許可する.

            FreezePositionX = 1 << 25,
            FreezePositionY = 1 << 26,
            FreezePositionZ = 1 << 27,
            
            specAppAttractDecoy = 1 << 28, // 投げたデコイ
        };
        /// <summary>
        /// Replaced in Awake by the counter from ActorManager, so a value set in the inspector does
        /// not last.
        /// </summary>
        [SerializeField] private int m_actorUniqID;
        [SerializeField] DataTableActor.ID m_actorID = DataTableActor.ID.NONE;
        [SerializeField] private bool m_directLayout;
        [SerializeField] private ActorActPlayback m_actPlayback;
        [SerializeField] private ActorBrain m_brain;
        [SerializeField] private ActorController m_controller;
        [SerializeField] private ActorParameter m_parameter;
        [SerializeField] private ActorEffect m_effect;
        [SerializeField] private ActorSetup m_setup;
        [SerializeField] private BoneCollection m_boneCollection;
        [SerializeField] private NavMeshAgent m_navMeshAgent;
        [SerializeField] private Rigidbody m_unityRigidbody;
        public Rensaren.Core.BodyInformation bodyInformation
        {
            get => m_bodyInformation;
            set => m_bodyInformation = value;
        }
        [SerializeField] private Rensaren.Core.BodyInformation m_bodyInformation = Rensaren.Core.BodyInformation.defaultCapsule;
        public float gravityRatio { get; set; } = 1.0f;

        public enum PhysicsColliderType
        {
            None = -1,
            Capsule = 0,
            Sphere = 1,
            Box = 2,
            InnerModel = 3,
        }

        [SerializeField] private PhysicsColliderType m_physicsColliderType = PhysicsColliderType.None;
        [SerializeField] private Collider m_physicsCollider;
        [SerializeField] private Collider m_pushingCollider;
        [SerializeField] private WorldObject m_worldObject;
        [SerializeField] private Renderer m_mainRenderer;
        [SerializeField] private LayoutParameterBase m_layoutParameter;
        [SerializeField] private SecondaryAnimation m_secondaryAnimation;
        [SerializeField] private PhysicsBone[] m_physicsBones;
        [SerializeField] private Animator m_animator;
        [SerializeField] private Animator m_animatorSub;
        [SerializeField] private int m_battleWeight = 50;
        [SerializeField] private GameObject m_shadowObject;
        [SerializeField] private Spec m_specFlag;
        /// <summary>
        /// Working copy read by isSpec, refilled from m_specFlag by SpecReset.
        /// </summary>
        private Spec m_runtimeSpecFlag;
        [SerializeField] private int m_lockOnPriority = 0;

        [SerializeField] private float m_conditionEffectScale = 1.0f;
        [SerializeField] private float m_conditionEffectYOffset = 0.3f;
        [SerializeField] private DataTableBoneCollection.ID m_stunEffectNode = DataTableBoneCollection.ID.CHEST;
        [SerializeField] private DataTableActorType.ID m_actorType = DataTableActorType.ID.NONE;
        [SerializeField] private DataTableBoneCollection.ID m_lockMarkNode = DataTableBoneCollection.ID.NONE;

        /// <summary>
        /// Non-null marks the actor as managed (see isManagedActor). Nothing in this class sets it
        /// apart from the cacheNode setter.
        /// </summary>
        private LinkedListNode<Actor> m_cacheNode;
        /// <summary>
        /// Multiplied with m_animationSystemSpeed to give animationSpeed.
        /// </summary>
        private float m_animationActEventSpeed = 1.0f;
        private float m_animationSystemSpeed = 1.0f;
        public System.Action<Actor, bool> onRemoveActor;
        public System.Action<Actor, Collider, Actor> onActorEventEnter;
        public System.Action<Actor, Collider, Actor> onActorEventExit;
        public System.Action<Actor> onActorBeginDeath;
        public System.Func<Actor, AttackCollider, bool> onDamageEnter;
        public System.Action<Actor, Actor> onAttackHit;

        private Actor m_ownerActor;
        /// <summary>
        /// baggageActor and baggageOwnerActor form a two-way link kept by SetBaggage and
        /// UnsetBaggage.
        /// </summary>
        private Actor m_baggageActor;
        private Actor m_baggageOwnerActor;

        /// <summary>
        /// SpecReset runs before SetComponentDefaultSetting, which records which components are
        /// enabled right now. SetUIMode later uses that record to know which components it may
        /// touch.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            SpecReset();
            SetComponentDefaultSetting();
            actorUniqID = CartridgeBase<App.Core.ActorManager>.Instance.publishUniqCounter();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Clears component references after the base teardown.
            ResetActorPropertys();
        }

        /// <summary>
        /// Prepares a reused actor. SpecReset restores the flags. SetUIMode(false) re-enables the
        /// components recorded at Awake and restores the rigidbody from the flags. Sub-components
        /// that are absent are skipped by the null-conditional calls. Only this actor's own
        /// relation fields are cleared; the back-links held by other actors are left as they are.
        /// </summary>
        public void CacheInitialize()
        {
            SpecReset();
            SetUIMode(false);

            brain?.CacheInitialize();
            actPlayback?.CacheInitialize();
            controller?.CacheInitialize();
            parameter?.CacheInitialize();
            setup?.CacheInitialize();
            effect?.CacheInitialize();

            ownerActor = null;
            baggageActor = null;
            baggageOwnerActor = null;
        }

        #region Cartridge
        public DataTableActor.ID actorID
        {
            get => m_actorID;
            set => m_actorID = value;
        }

        public int actorUniqID
        {
            get => m_actorUniqID;
            set => m_actorUniqID = value;
        }

        public DataTableActorType.ID actorType
        {
            get => m_actorType;
            set => m_actorType = value;
        }

        public ActorActPlayback actPlayback
        {
            get => m_actPlayback;
            set => m_actPlayback = value;
        }
        public ActorBrain brain
        {
            get => m_brain;
            set => m_brain = value;
        }
        public ActorController controller
        {
            get => m_controller;
            set => m_controller = value;
        }
        public ActorParameter parameter
        {
            get => m_parameter;
            set => m_parameter = value;
        }

        public ActorEffect effect
        {
            get => m_effect;
            set => m_effect = value;
        }

        public ActorSetup setup
        {
            get => m_setup;
            set => m_setup = value;
        }

        public LayoutParameterBase layoutParameter
        {
            get => m_layoutParameter;
            set => m_layoutParameter = value;
        }

        public BoneCollection boneCollection
        {
            get => m_boneCollection;
            set => m_boneCollection = value;
        }
        public NavMeshAgent navMeshAgent
        {
            get => m_navMeshAgent;
            set => m_navMeshAgent = value;
        }

        public Rigidbody unityRigidbody
        {
            get => m_unityRigidbody;
            set => m_unityRigidbody = value;
        }

        public PhysicsColliderType physicsColliderType
        {
            get => m_physicsColliderType;
            set => m_physicsColliderType = value;
        }
        public Collider physicsCollider
        {
            get => m_physicsCollider;
            set => m_physicsCollider = value;
        }
        public Collider pushingCollider
        {
            get => m_pushingCollider;
            set => m_pushingCollider = value;
        }
        public WorldObject worldObject
        {
            get => m_worldObject;
            set => m_worldObject = value;
        }

        public SecondaryAnimation secondaryAnimation
        {
            get => m_secondaryAnimation;
            set => m_secondaryAnimation = value;
        }

        public PhysicsBone[] physicsBones
        {
            get => m_physicsBones;
            set => m_physicsBones = value;
        }

        /// <summary>
        /// A null array is treated as nothing to reset. Otherwise Reset is called on each entry in
        /// order.
        /// </summary>
        public void ResetPhysicsBone()
        {
            if (physicsBones == null)
            {
                return;
            }

            foreach (var pb in physicsBones)
            {
                pb.Reset();
            }
        }

        public Renderer mainRenderer
        {
            get => m_mainRenderer;
            set => m_mainRenderer = value;
        }

        public int battleWeight
        {
            get => m_battleWeight;
            set => m_battleWeight = value;
        }

        public GameObject shadowObject
        {
            get => m_shadowObject;
            set => m_shadowObject = value;
        }

        /// <summary>
        /// Reads and writes go straight to the launcher held by the base class.
        /// </summary>
        public bool safetyActive
        {
            get => m_launcher.safetyActive;
            set => m_launcher.safetyActive = value;
        }

        public bool isSafetyActiveRequest
        {
            get => m_launcher.isSafetyActiveRequest;
        }

        public Animator animator
        {
            get => m_animator;
            set => m_animator = value;
        }

        public Animator animatorSub
        {
            get => m_animatorSub;
            set => m_animatorSub = value;
        }

        /// <summary>
        /// A product of two factors, so either one can stop playback. For example, act event 1.5
        /// with system 0 gives 0, and act event 1.5 with system 1 gives 1.5.
        /// </summary>
        public float animationSpeed
        {
            get => m_animationActEventSpeed * m_animationSystemSpeed;
        }

        public float animationActEventSpeed
        {
            get => m_animationActEventSpeed;
            set => m_animationActEventSpeed = value;
        }
        public float animationSystemSpeed
        {
            get => m_animationSystemSpeed;
            set => m_animationSystemSpeed = value;
        }

        /// <summary>
        /// Write-only. Sets only the system factor to 0 or 1, so the act-event factor is kept.
        /// Animators change only when ApplyAnimationSpeed runs next.
        /// </summary>
        public bool animatioinStop
        {
            set
            {
                if (value)
                {
                    m_animationSystemSpeed = 0.0f;
                }
                else
                {
                    m_animationSystemSpeed = 1.0f;
                }
            }
        }

        public DataTableBoneCollection.ID lockMarkNode
        {
            get => m_lockMarkNode;
            set => m_lockMarkNode = value;
        }

        public int lockOnPriority
        {
            get => m_lockOnPriority;
            set => m_lockOnPriority = value;
        }

        /// <summary>
        /// Pushes the combined speed to whichever animators are assigned; it must be called after
        /// changing either factor.
        /// </summary>
        public void ApplyAnimationSpeed()
        {
            if (animator != null)
            {
                animator.speed = animationSpeed;
            }
            
            if (animatorSub != null)
            {
                animatorSub.speed = animationSpeed;
            }
        }

        /// <summary>
        /// Write-only. Changes the serialized flags, but isSpec still reads the old working copy
        /// until SpecReset copies them over.
        /// </summary>
        public Spec specFlag
        {
            set => m_specFlag = value;
        }

        /// <summary>
        /// Nulls the component references and sets the collider type to None. setup,
        /// pushingCollider, layoutParameter, physicsBones and shadowObject keep their values.
        /// </summary>
        public void ResetActorPropertys()
        {
            m_actPlayback = null;
            m_brain = null;
            m_controller = null;
            m_parameter = null;
            m_effect = null;
            m_boneCollection = null;
            m_navMeshAgent = null;
            m_animator = null;
            m_animatorSub = null;
            m_navMeshAgent = null;
            m_unityRigidbody = null;
            m_physicsCollider = null;
            m_physicsColliderType = PhysicsColliderType.None;
            m_worldObject = null;
            m_secondaryAnimation = null;
            m_mainRenderer = null;
        }

        public float conditionEffectScale
        {
            get => m_conditionEffectScale;
            set => m_conditionEffectScale = value;
        }

        public float conditionEffectYOffset
        {
            get => m_conditionEffectYOffset;
            set => m_conditionEffectYOffset = value;
        }

        public DataTableBoneCollection.ID stunEffectNode
        {
            get => m_stunEffectNode;
            set => m_stunEffectNode = value;
        }

        /// <summary>
        /// True while a cache node is assigned.
        /// </summary>
        public bool isManagedActor
        {
            get
            {
                if (m_cacheNode != null)
                {
                    return true;
                }
                return false;
            }
        }

        public LinkedListNode<Actor> cacheNode
        {
            get => m_cacheNode;
            set => m_cacheNode = value;
        }

        public bool dramaActor { get; set; } = false;
        public bool directLayout { get => m_directLayout; }

        /// <summary>
        /// Drops every event handler at once, so any subscriber from a previous use of the actor is
        /// gone.
        /// </summary>
        public void ClearCallbackFunctions()
        {
            onRemoveActor = null;
            onActorEventEnter = null;
            onActorEventExit = null;
            onDamageEnter = null;
            onAttackHit = null;
            onActorBeginDeath = null;
        }

        public Actor ownerActor
        {
            get => m_ownerActor;
            set => m_ownerActor = value;
        }

        public Actor baggageActor
        {
            get => m_baggageActor;
            set => m_baggageActor = value;
        }

        public Actor baggageOwnerActor
        {
            get => m_baggageOwnerActor;
            set => m_baggageOwnerActor = value;
        }

        /// <summary>
        /// baggage must be non-null. Both sides are linked, but no transform is reparented. A link
        /// to earlier baggage is overwritten without clearing that baggage's owner link.
        /// </summary>
        public void SetBaggage(Actor baggage)
        {
            baggage.baggageOwnerActor = this;
            baggageActor = baggage;
        }

        /// <summary>
        /// Acts only when the baggage still points back to this actor. It moves the baggage under
        /// the world object root, then clears both links. If the baggage now points to another
        /// owner, nothing changes, not even baggageActor.
        /// </summary>
        public void UnsetBaggage()
        {
            if (baggageActor != null && baggageActor.baggageOwnerActor == this)
            {
                baggageActor.transform.SetParent(Rensaren.GameFrame.CartridgeBase<App.Core.WorldObjects>.Instance.worldObjectRoot.transform);
                baggageActor.baggageOwnerActor = null;
                baggageActor = null;
            }
        }

        /// <summary>
        /// True while a baggage actor is linked.
        /// </summary>
        public bool hadBaggage()
        {
            if (baggageActor == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True while this actor is carried as baggage by another.
        /// </summary>
        public bool IsBaggage()
        {
            if (baggageOwnerActor == null)
            {
                return false;
            }
            return true;
        }

        public void SetUnityUseGravity(bool bEnable)
        {
            if (unityRigidbody != null)
            {
                unityRigidbody.useGravity = bEnable;
            }
        }

        public void SetColliderIsTrigger(bool bEnable)
        {
            if (physicsCollider != null)
            {
                physicsCollider.isTrigger = bEnable;
            }
        }

        /// <summary>
        /// The collision mode is set before isKinematic. Kinematic bodies get Discrete, and others
        /// get ContinuousSpeculative.
        /// </summary>
        public void SetRigidbodyIsKinematic(bool bEnable)
        {
            if (unityRigidbody != null)
            {
                if (bEnable)
                {
                    unityRigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
                }
                else
                {
                    unityRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
                }
                unityRigidbody.isKinematic = bEnable;
            }
        }

        /// <summary>
        /// Only the runtime flag changes; no component is touched here.
        /// </summary>
        public void SetCharacterController(bool bEnable)
        {
            if (bEnable)
            {
                this.SetRuntimeSpec(Spec.CharacterControll);
            }
            else
            {
                this.ClearRuntimeSpec(Spec.CharacterControll);
            }
        }

        // VelocityManagerのオン・オフ.
        public void SetVelocityManager(bool bEnable)
        {
            // As with SetCharacterController, only the working copy changes, so the next SpecReset
            // brings back the serialized value.
            if (bEnable)
            {
                this.SetRuntimeSpec(Spec.VelocityManager);
            }
            else
            {
                this.ClearRuntimeSpec(Spec.VelocityManager);
            }
        }

        /// <summary>
        /// SetRuntimeSpec does not touch the rigidbody. After changing any Freeze flag, call this
        /// to apply the constraints.
        /// </summary>
        public void SetFreezeSettingFromSpec()
        {
            this.UpdateFreezeSettingFromSpec();
        }

        /// <summary>
        /// Bit layout: 0 brain, 1 controller, 2 parameter, 3 effect, 4 navMeshAgent, 31 UI mode.
        /// For example, if brain and effect are enabled at Awake, the value is 1 + 8 = 9.
        /// </summary>
        private int m_defaultComponentSetting;
        private void SetComponentDefaultSetting()
        {
            // Starting from zero also clears the UI-mode bit.
            m_defaultComponentSetting = 0;
            int i = 0;
            if (m_brain != null && m_brain.enabled)
            {
                m_defaultComponentSetting |= (1 << i);
            }
            i++;
            if (m_controller != null && m_controller.enabled)
            {
                m_defaultComponentSetting |= (1 << i);
            }
            i++;
            if (m_parameter != null && m_parameter.enabled)
            {
                m_defaultComponentSetting |= (1 << i);
            }
            i++;
            if (m_effect != null && m_effect.enabled)
            {
                m_defaultComponentSetting |= (1 << i);
            }
            i++;
            if (m_navMeshAgent != null && m_navMeshAgent.enabled)
            {
                m_defaultComponentSetting |= (1 << i);
            }
            i++;
        }

        /// <summary>
        /// 1 &lt;&lt; 31 is the sign bit of an int, so every test compares with != 0 and never with
        /// &gt; 0.
        /// </summary>
        const int uiModeBit = 31;
        /// <summary>
        /// Does nothing for directLayout actors, so the UI bit stays unchanged for them. Only
        /// components whose Awake bit is set are switched, so a component disabled at Awake is
        /// never enabled when UI mode ends.
        /// </summary>
        public void SetUIMode(bool bUIMmode)
        {
            if (directLayout)
            {
                return;
            }
            int i = 0;
            if (m_brain != null && (m_defaultComponentSetting & (1 << i)) != 0)
            {
                m_brain.enabled = !bUIMmode;
            }
            i++;
            if (m_controller != null && (m_defaultComponentSetting & (1 << i)) != 0)
            {
                m_controller.enabled = !bUIMmode;
            }
            i++;
            if (m_parameter != null && (m_defaultComponentSetting & (1 << i)) != 0)
            {
                m_parameter.enabled = !bUIMmode;
            }
            i++;
            if (m_effect != null && (m_defaultComponentSetting & (1 << i)) != 0)
            {
                m_effect.enabled = !bUIMmode;
            }
            i++;
            if (m_navMeshAgent != null && (m_defaultComponentSetting & (1 << i)) != 0)
            {
                m_navMeshAgent.enabled = !bUIMmode;
            }
            i++;
            // In UI mode the body becomes kinematic with no gravity. On leaving, both settings
            // come from the working flags, not from their state before UI mode.
            if (m_unityRigidbody != null)
            {
                if (bUIMmode)
                {
                    SetRigidbodyIsKinematic(true);
                    SetUnityUseGravity(false);
                }
                else
                {
                    if (isSpec(Spec.UnityIsKinematic))
                    {
                        SetRigidbodyIsKinematic(true);
                    }
                    else
                    {
                        SetRigidbodyIsKinematic(false);
                    }
                    if (isSpec(Spec.UnityGravity))
                    {
                        SetUnityUseGravity(true);
                    }
                    else
                    {
                        SetUnityUseGravity(false);
                    }
                }
            }

            // On entry the UI bit is set and any velocity is zeroed. On exit only the bit is
            // cleared.
            if (bUIMmode)
            {
                m_defaultComponentSetting = m_defaultComponentSetting | (1 << uiModeBit);
                if (m_unityRigidbody)
                {
                    m_unityRigidbody.velocity = Vector3.zero;
                    m_unityRigidbody.angularVelocity = Vector3.zero;
                }
            }
            else
            {
                m_defaultComponentSetting = m_defaultComponentSetting & ~(1 << uiModeBit);
            }
        }

        public bool IsUIMode()
        {
            return (m_defaultComponentSetting & (1 << uiModeBit)) != 0;
        }

        /// <summary>
        /// True when any bit of the mask is set, not all of them. For example,
        /// isSpec(FreezeRotaionX | FreezeRotaionY) is true when only X is set.
        /// </summary>
        public bool isSpec(Spec spec)
        {
            if ((m_runtimeSpecFlag & spec) != 0)
            {
                return true;
            }
            return false;
        }

        public void SetRuntimeSpec(Spec spec)
        {
            m_runtimeSpecFlag |= spec;
        }

        public void ClearRuntimeSpec(Spec spec)
        {
            m_runtimeSpecFlag = m_runtimeSpecFlag & ~spec;
        }

        /// <summary>
        /// Same any-bit test, but against the serialized flags.
        /// </summary>
        public bool isPrefabSpec(Spec spec)
        {
            if ((m_specFlag & spec) != 0)
            {
                return true;
            }
            return false;
        }

        public void SpecReset()
        {
            // The early return applies only in play mode. Outside play mode, directLayout actors
            // are reset as well.
            if (UnityEngine.Application.isPlaying && directLayout)
            {
                return;
            }

            m_runtimeSpecFlag = m_specFlag;

            var ru = unityRigidbody;
            if (ru != null)
            {
                // Sets isKinematic directly, so the collision mode chosen by
                // SetRigidbodyIsKinematic is left unchanged.
                ru.isKinematic = isSpec(Spec.UnityIsKinematic);
                ru.useGravity = isSpec(Spec.UnityGravity);
            }

            if (m_physicsCollider != null)
            {
                m_physicsCollider.isTrigger = isSpec(Spec.UnityIsTrigger);
            }
            this.UpdateFreezeSettingFromSpec();
        }

        /// <summary>
        /// Builds the constraints from None, so any freeze missing from the flags is cleared. For
        /// example, FreezeRotaionX with FreezePositionY gives FreezeRotationX | FreezePositionY,
        /// with every other axis free.
        /// </summary>
        private void UpdateFreezeSettingFromSpec()
        {
            if (unityRigidbody == null)
            {
                return;
            }

            var icf = RigidbodyConstraints.None;
            if (isSpec(Spec.FreezeRotaionX))
            {
                icf = icf | RigidbodyConstraints.FreezeRotationX;
            }
            if (isSpec(Spec.FreezeRotaionY))
            {
                icf = icf | RigidbodyConstraints.FreezeRotationY;
            }
            if (isSpec(Spec.FreezeRotaionZ))
            {
                icf = icf | RigidbodyConstraints.FreezeRotationZ;
            }
            if (isSpec(Spec.FreezePositionX))
            {
                icf = icf | RigidbodyConstraints.FreezePositionX;
            }
            if (isSpec(Spec.FreezePositionY))
            {
                icf = icf | RigidbodyConstraints.FreezePositionY;
            }
            if (isSpec(Spec.FreezePositionZ))
            {
                icf = icf | RigidbodyConstraints.FreezePositionZ;
            }
            unityRigidbody.constraints = icf;
        }
        #endregion
    }
}
