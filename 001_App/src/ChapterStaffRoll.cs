/*
 * Plays a staff roll scene with the staff roll BGM. Async init loads the staff roll asset named by
 * the game manager's play ID, if there is one, then creates the execution controller with that
 * script and waits for it. Script execution is allowed to start only after init completes.
 * Advancing goes through the game manager's scene progress, whose callback runs the generic
 * scene-change teardown.
 */
using Cysharp.Threading.Tasks;
using System.Threading;
using UnityEngine;
using App;
using App.Core;

public sealed class ChapterStaffRoll : MenuSceneController
{
    protected override DataTableBGM.ID FixedBGMID => DataTableBGM.ID.BGMSTAFFROLL;

    //
    //  シーン動作
    //  自分のシーンで行われる初期化・終了処理などを記入
    //

    //
    //  private
    //

    //変数
    [SerializeField] private StaffRollTable m_targetScript;
    private SingleAssetLoader<StaffRollTable> m_staffRollLoader;

    //参照
    [SerializeField] private StaffRollExecutionController m_executionController;

    public override int SubPanelCount => 0;

    protected override void DoAdvanceChapter()
    {
        GameManager gameManager = GameManager.Instance;
        gameManager.AdvanceSceneProgress(() =>
        {
            //要求を出す前にシャットダウンしに行く
            DoOnSceneChangeGeneric(); //シーン移行
        });
    }

    /// <summary>
    /// A next chapter exists only inside a scene progress sequence; DoAdvanceChapter relies on that
    /// sequence.
    /// </summary>
    protected override bool HasNextChapter => GameManager.Instance.IsInSceneProgressSequence;

    private DataTableStaffRoll.ID LoadStaffRollID => GameManager.Instance.StaffRoll.PlayID;
    private bool HasLoadStaffRollID => DataTableStaffRoll.ID.NONE != LoadStaffRollID;

    protected sealed override async UniTask DoAdditionalAsyncInit(CancellationToken _cancellationToken)
    {
        await base.DoAdditionalAsyncInit(_cancellationToken);

        // With no play ID, nothing is loaded and the serialized m_targetScript is passed to the
        // controller as it stands.
        if (HasLoadStaffRollID)
        {
            //データの用意
            var targetID = LoadStaffRollID;
            DataTableStaffRoll.DataPack targetDataPack = DataTable.Instance.GetTable<DataTableStaffRoll>().Data(targetID);

            //ロード開始
            m_staffRollLoader = new SingleAssetLoader<StaffRollTable>();
            m_staffRollLoader.LoadAssetAtAddress(targetDataPack.scriptableObjectAddress);
            await UniTask.WaitUntil(() => { return !m_staffRollLoader.IsLoading; });

            //ロードが終わったら、参照を整えて
            m_targetScript = m_staffRollLoader.GetAsset();
        }

        if (false == HasNextChapter)
        {
            // This is only a warning: without a sequence the controller is still created and the
            // script still runs.
            Debug.LogWarning("Attempted to start execution with no OnCompleteAction supplied!");
        }

        m_executionController.Create(this, m_targetScript);
        await UniTask.WaitUntil(() => { return m_executionController.IsCreated; });
    }

    protected sealed override void OnAsyncInitComplete()
    {
        base.OnAsyncInitComplete();

        // This is called only here, after all awaits in DoAdditionalAsyncInit have finished, so
        // the script cannot start before the controller reports created.
        m_executionController.RequestAllowScriptExecutionToStart();
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        m_targetScript = null;
        if (null != m_staffRollLoader)
        {
            m_staffRollLoader.Dispose();
            m_staffRollLoader = null;
        }

        m_executionController = null;
    }
}
