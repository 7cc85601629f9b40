/*
 * Plays a talk event scene and does not fade in by itself on start. Async init loads the talk
 * event asset chosen by the game manager's play ID, records that event as watched in save data and
 * creates the execution controller; execution is released once init completes. On advancing, a
 * shared teardown runs: it performs the scene change, releases character controllers and unpauses
 * time. It runs either ahead of an override completion action inside the loading sequence, or
 * through the game manager's scene progress.
 */
using App;
using App.Core;
using Cysharp.Threading.Tasks;
using System.Threading;
using UnityEngine;

public sealed class ChapterTalkEvent : MenuSceneController
{
    //
    //  private
    //

    //変数
    [SerializeField] private TalkEventTable m_targetScript;
    private SingleAssetLoader<TalkEventTable> m_talkEventLoader;

    //参照
    [SerializeField] private TalkEventExecutionController m_executionController;

    public override int SubPanelCount => 0;

    protected override void DoAdvanceChapter()
    {
        GameManager gameManager = GameManager.Instance;

        // Shared by both exit paths below, so teardown is identical whichever one is taken.
        System.Action doOnEndSceneAction = () =>
        {
            //要求を出す前にシャットダウンしに行く
            DoOnSceneChangeGeneric(); //シーン移行

            //コントローラーの解放を要求する
            m_executionController.RequestReleaseCharacterControllers();

            //時間が止まったままなので、解除する
            TimeKeeper timeKeeper = TimeKeeper.Instance;
            timeKeeper.isPause = false;
        };

        // An override action takes priority over scene progress. Teardown runs first, then the
        // override action, both inside the callback handed to the loading sequence.
        if (gameManager.TalkEvent.HasOverrideOnCompleteAction)
        {
            void OverrideOnCompleteAction()
            {
                doOnEndSceneAction();
                GameManager.Instance.TalkEvent.InvokeOverrideOnCompleteAction();
            }
            PersistentUIController persistentUIController = PersistentUIControllerGF.ObjectInstance;
            persistentUIController.StartEnterLoadingSequence(OverrideOnCompleteAction);
        }
        else
        {
            gameManager.AdvanceSceneProgress(() =>
            {
                doOnEndSceneAction();
            });
        }
    }

    /// <summary>
    /// True when either exit path in DoAdvanceChapter has something to continue to.
    /// </summary>
    protected override bool HasNextChapter => GameManager.Instance.IsInSceneProgressSequence || GameManager.Instance.TalkEvent.HasOverrideOnCompleteAction;

    private DataTableTalkEvent.ID LoadTalkEventID => GameManager.Instance.TalkEvent.PlayID;
    private bool HasLoadTalkEventID => DataTableTalkEvent.ID.NONE != LoadTalkEventID;

    protected sealed override bool DoesAutoFadeInOnStart => false;

    protected sealed override async UniTask DoAdditionalAsyncInit(CancellationToken _cancellationToken)
    {
        await base.DoAdditionalAsyncInit(_cancellationToken);

        // With no play ID, the serialized m_targetScript is used and no watched flag is written.
        if (HasLoadTalkEventID)
        {
            //データの用意
            var eTargetTalkEventID = LoadTalkEventID;
            DataTableTalkEvent.DataPack targetDataPack = DataTable.Instance.GetTable<DataTableTalkEvent>().Data(eTargetTalkEventID);

            //ロード開始
            m_talkEventLoader = new SingleAssetLoader<TalkEventTable>();
            m_talkEventLoader.LoadAssetAtAddress(targetDataPack.scriptableObjectAddress);
            await UniTask.WaitUntil(() => { return !m_talkEventLoader.IsLoading; });

            //ロードが終わったら、参照を整えて
            m_targetScript = m_talkEventLoader.GetAsset();

            //会話イベントの見た記録を保存
            SaveDataOrganizer saveDataOrganizer = SaveDataOrganizer.Instance;
            // The event is marked as watched as soon as its asset has loaded, before it plays.
            saveDataOrganizer.saveData.talkEventProgress.SetTalkEventWatched(eTargetTalkEventID, true);
        }

        if (false == HasNextChapter)
        {
            Debug.LogWarning("Attempted to start execution outside of SceneProgressSequence with no OverrideOnCompleteAction supplied!");
        }

        m_executionController.Create(this, m_targetScript);
        await UniTask.WaitUntil(() => { return m_executionController.IsCreated; });
    }

    protected sealed override void OnAsyncInitComplete()
    {
        base.OnAsyncInitComplete();

        // Script execution is released only after all of init has finished, including the wait for
        // the controller to report created.
        m_executionController.RequestAllowScriptExecutionToStart();
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        m_targetScript = null;
        if (null != m_talkEventLoader)
        {
            m_talkEventLoader.Dispose();
            m_talkEventLoader = null;
        }

        m_executionController = null;
    }
}
