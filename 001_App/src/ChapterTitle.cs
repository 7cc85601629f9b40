/*
 * Runs the title scene with three sub-panels indexed by SubPanel. Async init waits for DLC
 * entitlement and the core singletons, starts the title movie, unloads slot data and trims actor
 * caches. It then preloads the persistent UI, loads the screen title panel and sets up panels.
 * Finally it opens the main title panel or the save data select panel, depending on the static
 * EntryState. EntryState returns to Default after init, so a non-default entry lasts for one visit
 * only. Advancing needs a scene progress sequence, which LockLoadDefaultSceneProgressSequence
 * creates with the home chapter as its target.
 */
using Cysharp.Threading.Tasks;
using System.Threading;
using App;
using App.Core;
using UnityEngine;
using UniRx;

public sealed class ChapterTitle : MenuSceneController
{
    //
    //  カスタム
    //

    //
    //  役割を外部に見せる
    //

    public enum EntryStateId
    {
        Default,

        StartFromActivityGameIntent,
    }

    /// <summary>
    /// This is static, so a value set while no title scene exists is kept. It is read once in
    /// DoAdditionalAsyncInit and reset in OnAsyncInitComplete.
    /// </summary>
    public static EntryStateId EntryState { get; set; }

    public static void EntryStateToDefault()
    {
        EntryState = EntryStateId.Default;
    }

    /// <summary>
    /// The as cast yields null if the stored panel is not a UXScreenTitlePanel.
    /// </summary>
    public UXScreenTitlePanel ScreenTitlePanel => m_subPanels[SubPanel.ScreenTitle] as UXScreenTitlePanel;
    public async UniTask LoadScreenTitlePanelTask()
    {
        await LoadPanelTask(SubPanel.ScreenTitle);
    }
    public void RequestShowScreenTitlePanel(bool _bShow)
    {
        BackgroundShowPanel(SubPanel.ScreenTitle, _bShow);
    }

    //
    //  シーン動作
    //  自分のシーンで行われる初期化・終了処理などを記入
    //

    //
    //  private
    //

    //変数
    [SerializeField] private UXManaImage m_movie;

    //サブパネル
    public UXTSaveDataSelectPanel SaveDataSelectPanel => m_subPanels[SubPanel.SaveDataSelect] as UXTSaveDataSelectPanel;

    protected override bool UseSpeechSystem => true;

    /// <summary>
    /// Reads and writes the game manager's active language directly; this scene keeps no copy.
    /// </summary>
    public AppConsts.Options.Language TargetLanguage 
    { 
        get { return GameManager.Instance.ActiveLanguage; }
        set { GameManager.Instance.ActiveLanguage = value; } 
    }

    protected override DataTableBGM.ID FixedBGMID => DataTableBGM.ID.BGMOPENING;

    public void LockLoadDefaultSceneProgressSequence()
    {
        GameManager gameManager = GameManager.Instance;

        //続き作成ホーム画面に行く
        {
            var d = new ChapterHomeSceneProgressDatum(ChapterHome.EntryStateId.Default);
            gameManager.CreateSceneProgressSequence(d);
        }
    }
    protected override bool HasNextChapter => GameManager.Instance.IsInSceneProgressSequence;
    protected override void DoAdvanceChapter()
    {
        GameManager gameManager = GameManager.Instance;

        if (false == gameManager.IsInSceneProgressSequence)
        {
            // Without a sequence, this logs an error and does nothing. Callers must create one
            // first, for example through LockLoadDefaultSceneProgressSequence.
            Debug.LogError("SceneProgressSequence not created prior to DoAdvanceChapter!");
            return;
        }

        gameManager.AdvanceSceneProgress(() =>
        {
            //要求を出す前にシャットダウンしに行く
            DoOnSceneChangeGeneric(); //シーン移行
        });
    }

    protected override bool ShouldLocalizeSlavePanelFonts => true;

    /// <summary>
    /// This only asks the platform manager and fades the BGM out; the chapter change is not
    /// requested here.
    /// </summary>
    public void RequestAdvanceChapterFromActivityGameIntent()
    {
        //アクティビティーゲームが返す意図を取得
        PlatformSpecificGF.Instance.GenericManager.RequestStartFromActivityGameIntent();

        //フェード開始
        StartFadeOutBGM();
    }

    //サブパネルアイデンティファイア
    public static class SubPanel
    {
        /// <summary>
        /// These values index m_subPanels. Count is what SubPanelCount reports, and Undefined lies
        /// outside the valid range.
        /// </summary>
        public const int MainTitle = 0;
        public const int SaveDataSelect = 1;
        public const int ScreenTitle = 2;

        public const int Count = 3;
        public const int Undefined = -1;
    }
    public override int SubPanelCount => SubPanel.Count;
    //接続
    public void RequestChangeActivePanel(int _nSubPanel)
    {
        ChangeActivePanel(_nSubPanel);
    }

    protected sealed override async UniTask DoAdditionalAsyncInit(CancellationToken _cancellationToken)
    {
        await base.DoAdditionalAsyncInit(_cancellationToken);

        //DLCの購入状態が取得できるまで、初期生成を止めておく
        await UniTask.WaitUntil(() => { return PlatformSpecificGF.IsDLCEntitlementStateKnown; });
        await UniTask.WaitUntil(() => { return SaveDataOrganizer.isInstancing; });

        // タイトル背景
        m_movie.Create();
        await UniTask.WaitUntil(() => { return m_movie.IsCreated; });

        m_movie.gameObject.SetActive(true);
        m_movie.TargetMovieID = DataTableMovie.ID.Title;

        // ユーザーデータ破棄
        await UniTask.WaitUntil(() => { return DataTable.isInstancing; });
        // Both waits come before the slot unload and the cache cleanup that uses DataTable and
        // ActorManager.
        await UniTask.WaitUntil(() => { return ActorManager.isInstancing; });
        SaveDataOrganizer.Instance.UnloadSlotData();

        // キャッシュ破棄
        DataTable dataTable = DataTable.Instance;
        DataTableBattleCharacter dataTableBattleCharacter = dataTable.GetTable<DataTableBattleCharacter>();
        DataTableMenuCharacter dataTableMenuCharacter   = dataTable.GetTable<DataTableMenuCharacter>();

        ActorManager actorManager = ActorManager.Instance;
        // For each battle character except NONE, its menu character maps to an actor ID.
        // DeleteCache is called with 1 only when CacheNum is at least 1; for example, a count of 0
        // leaves that actor untouched.
        foreach (DataTableBattleCharacter.ID ID in EnumUtils.GetValues<DataTableBattleCharacter.ID>())
        {
            if (ID != DataTableBattleCharacter.ID.NONE)
            {
                DataTableBattleCharacter.DataPack dataPack = dataTableBattleCharacter.Data(ID);
                DataTableActor.ID actorId = (DataTableActor.ID)dataTableMenuCharacter.Data((DataTableMenuCharacter.ID)dataPack.menuCharacterID).actorID;

                if(actorManager.CacheNum(actorId) >= 1) 
                { 
                    actorManager.DeleteCache(actorId, 1); 
                }
            }
        }

        await PersistentUIControllerGF.AwaitPreLoadAll(_cancellationToken);

        //UIキーアイコンの名前の状態を合わせにいく
        PersistentUIControllerGF.Instance.KeySpriteController.ReflectActiveInputUITypeFromSavedData();

        await LoadScreenTitlePanelTask();
        ScreenTitlePanel.SetScreenTitleID(DataTableScreenTitle.ID.SaveData);

        await SetupPanelProperties();

        // Panels switch only after the movie reports playing.
        await UniTask.WaitUntil(() => { return m_movie.IsPlaying; });

        // Default opens the main title panel, while StartFromActivityGameIntent goes straight to
        // save data select.
        switch (EntryState)
        {
            case ChapterTitle.EntryStateId.Default:
                ChangeActivePanelInstantOnEnter(SubPanel.MainTitle);
                break;

            case ChapterTitle.EntryStateId.StartFromActivityGameIntent:
                ChangeActivePanelInstantOnEnter(SubPanel.SaveDataSelect);
                break;
        }
    }

    protected sealed override void OnAsyncInitComplete()
    {
        base.OnAsyncInitComplete();

        EntryStateToDefault();
    }

    protected override void DoDispose()
    {
        // The movie is disposed and nulled before the base dispose runs.
        if (null != m_movie)
        {
            m_movie.Dispose();
            m_movie = null;
        }

        base.DoDispose();
    }
}
