/*
 * Runs the actor's pluggable brain inside the cartridge update loop; the brain is chosen in the
 * inspector and defaults to ActorBrainDefault. First-time setup awaits the brain's async
 * initialization, then calls Initialize and marks the cartridge ready, while pooled reuse calls
 * Initialize directly. Each per-frame hook forwards to the brain only once ready, and only when
 * the actor has no action playback or that playback is enabled, so the brain does not drive an
 * actor whose act data is still loading.
 */
using System;
using UnityEngine;
using Cysharp.Threading.Tasks;
using App.Core;
using Rensaren.GameFrame;
namespace App.ActorCartridge
{
    [Serializable]
    [DisallowMultipleComponent]
    public class ActorBrain : ActorCartridgeBase<ActorBrain>
    {
        [Header("ブレインインターフェイスを選択してください")]
        [SerializeReference, Rensaren.Core.InterfaceSelctor(true)]
        IActorBrain m_actorBrain = new ActorBrainDefault();
        public IActorBrain brainClass { get => m_actorBrain; set => m_actorBrain = value; }


        /// <summary> パフォーマンス考慮編 </summary>
        internal bool activeRequest = false;

        /// <summary> 初期化完了フラグ </summary>
        public bool isReady { get; set; } = false;

        public override void Register()
        {
            Entry(_firstTimeInitialize, _initialize, null, _fixedUpdate, null, _fixedUpdateLast, null, _update, null);
        }

        private void _firstTimeInitialize(UniRx.Unit a)
        {
            FirstInitializeTask().Forget();
        }

        private async UniTask FirstInitializeTask()
        {
            await m_actorBrain.FirstInitializeTask(actor);
            m_actorBrain.Initialize(actor, false);
            // Ready is set only after both the async setup and Initialize finish, so the hooks
            // stay idle until then.
            isReady = true;
        }
        private void _initialize(bool fromPool)
        {
            if (fromPool)
            {
                m_actorBrain.Initialize(actor, true);
                isReady = true;
            }
        }
        private void _fixedUpdate(float deltaTime)
        {
            // Fixed-step hooks stop while the TimeKeeper reports pause.
            if (CartridgeBase<TimeKeeper>.Instance.isPause)
                return;

            if (isReady)
            {
                if (actor.actPlayback == null || actor.actPlayback.enabled == true)
                    m_actorBrain.PreFixedUpdate(actor, deltaTime);
            }
        }
        private void _fixedUpdateLast(float deltaTime)
        {
            if (CartridgeBase<TimeKeeper>.Instance.isPause)
                return;

            if (isReady)
            {
                if (actor.actPlayback == null || actor.actPlayback.enabled == true)
                    m_actorBrain.FixedUpdateLast(actor, deltaTime);
            }
        }
        /// <summary>
        /// Unlike the fixed-step hooks, this one does not check the pause flag.
        /// </summary>
        private void _update(float deltaTime)
        {
            if (isReady)
            {
                if (actor.actPlayback == null || actor.actPlayback.enabled == true)
                    m_actorBrain.Update(actor, deltaTime);
            }
        }
    }
}
