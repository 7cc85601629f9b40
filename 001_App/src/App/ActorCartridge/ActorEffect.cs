/*
 * Connects an actor to a swappable effect object: Register passes four callbacks to Entry, and
 * each callback forwards to the chosen IActorEffect. The first-time setup waits until every
 * cartridge is ready and then awaits the effect's own first setup. Only after that does isReady
 * turn true. Update and LateUpdate reach the effect only while isReady is true.
 */
using Rensaren.GameFrame;
using UnityEngine;
using UniRx;
using Cysharp.Threading.Tasks;
using System;
using Rensaren.Core;


namespace App.ActorCartridge
{
    [Serializable]
    [DisallowMultipleComponent]
    public class ActorEffect : ActorCartridgeBase<ActorBrain>
    {
        [HeaderAttribute("アクターエフェクトインターフェイスを選択してください")]
        [InterfaceSelctor(includeMono: true)]
        [SerializeReference]
        private IActorEffect m_actorEffect = new ActorEffectDefault();
        internal bool activeRequest = false;

        /// <summary>
        /// カートリッジ登録
        /// </summary>
        public override void Register()
        {
            // 渡したラムダ分だけ呼ばれます。
            Entry(
                firstTimeInitialize: _firstTimeInitialize,
                initialize: _initialize,
                update: _update,
                lateUpdate: _lateUpdate
                );
        }

        private void _firstTimeInitialize(Unit _)
        {
            // The async setup is started without being awaited, so this callback returns at once
            // and isReady stays false until the task completes.
            FirstInitializeTask().Forget();
        }

        private async UniTask FirstInitializeTask()
        {
            // 全カートリッジが準備完了するの待ち
            await GameFrame.AllReadyWaitTask();

            await m_actorEffect.FirstInitializeTask(actor);

            isReady = true;
        }

        private void _initialize(bool fromPool)
        {
            // 初期化したいモノを記述してください。
            m_actorEffect.Initialize(actor, fromPool);

            // An actor taken from the pool is marked ready at once, while a new actor waits for
            // FirstInitializeTask to set isReady.
            if(fromPool == true)
            {
                isReady = true;
            }
        }

        private void _update(float deltaTime)
        {
            if (isReady)
            {
                m_actorEffect.Update(actor, deltaTime);
            }
        }

        private void _lateUpdate(float deltaTime)
        {
            if (isReady)
            {
                m_actorEffect.LateUpdate(actor, deltaTime);
            }
        }

        /// <summary>
        /// コンポーネントの方
        /// </summary>
        public IActorEffect effectClass
        {
            get { return m_actorEffect; }
            set { m_actorEffect = value; }
        }

        /// <summary>
        /// 準備完了している状態か
        /// </summary>
        public bool isReady { get; set; } = false;
    }
}
