/*
 * Runs the actor's chosen setup object once the game frame and the save data report ready, and
 * ticks it every update. _initialize and RequestUpdate both start initializeTask without awaiting
 * it. RequestUpdate declines while the setup object reports busy. The setup implementation is
 * picked in the inspector through SerializeReference and defaults to ActorSetupDefault.
 */
using Cysharp.Threading.Tasks;
namespace App.ActorCartridge
{
    [System.Serializable]
    [UnityEngine.DisallowMultipleComponent]
    public class ActorSetup : ActorCartridgeBase<ActorSetup>
    {
        //---------------------------------------------
        // ICartridge
        //---------------------------------------------
        public override void Register()
        {
            // イベントの登録
            // 原則変更しないでください
            Entry(
                initialize: _initialize,
                update: _update
            );
        }

        // 初期化タスク
        public async Cysharp.Threading.Tasks.UniTask initializeTask()
        {
            // 全カートリッジの初期化待ち
            await Cysharp.Threading.Tasks.UniTask.WaitUntil(() => Rensaren.GameFrame.GameFrame.IsAllReady());

            // セーブデータの初期化待ち
            await Cysharp.Threading.Tasks.UniTask.WaitUntil(() => Core.SaveDataOrganizer.isInstancing);

            // 初期化開始
            await setupClass.SetupTask(actor);
        }

        // 動的アクター注入用
        public bool RequestUpdate()
        {
            // Returns false while busy, so a second SetupTask does not start on top of a running
            // one. _initialize starts the task with no such check.
            if (setupClass.isBusy) return false;

            initializeTask().Forget();

            return true;
        }

        //---------------------------------------------
        // Event
        //---------------------------------------------
        void _initialize(bool fromPool)
        {
            initializeTask().Forget();
        }

        void _update(float deltaTime)
        {
            // The setup object is ticked every frame, including before the ready waits in
            // initializeTask finish.
            setupClass.Update(deltaTime);
        }

        //---------------------------------------------
        // serialize field
        //---------------------------------------------
        // セットアップクラス
        [Rensaren.Core.InterfaceSelctorAttribute(true)]
        [UnityEngine.SerializeReference]
        [UnityEngine.HeaderAttribute("セットアップクラスを選択してください")]
        IActorSetup m_actorSetup = new App.Setup.ActorSetupDefault();

        // プロパティ
        public IActorSetup setupClass { get { return m_actorSetup; } set { m_actorSetup = value; } }
    }
}
