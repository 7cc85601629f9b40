/*
 * Shows the battle result screen: three score rows (time, money, defeats) that count up one after
 * another, their sub-rank icons, the overall rank and, for a mission already cleared on this
 * difficulty, the previous best ranks. Create must run first, since it stores the GameManager and
 * wires each row's completion to AdvanceScoreElement. _asyncInit then waits for the data table and
 * save data, builds sprite lookups, snapshots the stored record and zeroes the texts. InitDisplay
 * records the new result, compares it with the snapshot, hooks count-up text to each row's
 * TimedTask and moves earned money into the wallet.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using App;

/// <summary>
/// 戦闘ステージのリザルトUIです
/// <para> TimedTask で数え上げながらスコアが表示されます</para>
/// </summary>
public sealed class UXBResultMainUI : UXFormattedComponent
{
    /// <summary>
    /// Minutes and seconds as two zero-padded digits; minutes are clamped to TIME_MIN_MAX, so the
    /// widest time shown is 99:59.
    /// </summary>
    private const string TIME_FORMAT = "{0:00}:{1:00}";
    private const int TIME_MIN_MAX = 99;

    /// <summary>
    /// Digits with group separators and no decimals; money is clamped to MONEY_MAX before
    /// formatting, so at most 999,999 appears.
    /// </summary>
    private const string MONEY_FORMAT = "{0:#,0}";
    private const int MONEY_MAX = 999999;

    /// <summary>
    /// Defeat count is printed as is, after clamping to DEFEATS_MAX.
    /// </summary>
    private const string DEFEATS_FORMAT = "{0}";
    private const int DEFEATS_MAX = 999;

    [Tooltip("UXBResultMainUI側のタイトルコントローラ")]
    [SerializeField]
    private UXScreenTitle m_screenTitle;          // UXBResultMainUI側のタイトルコントローラ

    [Tooltip("ステージタイトル表示コントローラ")]
    [SerializeField]
    private UXBResultStageTitle m_stageTitle;     // ステージタイトル表示コントローラ

    // ===== スコア =====

    [Tooltip("スコアUI")]
    [SerializeField]
    private UXBResultScoreElement[] m_scoreElements = new UXBResultScoreElement[(int)ElementType.Max];     // スコアリザルト

    /// <summary>
    /// Initial size comes from ElementType.Max, but InitDisplay gives every entry the same
    /// overall-rank sprite.
    /// </summary>
    [Tooltip("総合ランクアイコン")]
    [SerializeField]
    private UXFormattedImage[] m_overallRankIcons = new UXFormattedImage[(int)ElementType.Max];    // 総合ランクアイコン
    [Tooltip("総合ランクアイコンのアニメ制御コントローラ")]
    [SerializeField]
    private Animator m_overallRankIconAnimator;   // 総合ランクアイコンのアニメ制御コントローラ

    [Tooltip("過去最高記録ランクアイコンルート")]
    [SerializeField]
    private RectTransform m_bestRankIconRoot;     // 過去最高記録ランクアイコンルート
    /// <summary>
    /// Slots 0 to 2 follow ElementType and hold the saved sub-ranks; slot 3 holds the saved overall
    /// rank. All four are filled in _asyncInit.
    /// </summary>
    [Tooltip("過去最高記録ランクアイコン")]
    [SerializeField]
    private UXFormattedImage[] m_bestRankIcons = new UXFormattedImage[4];             // 過去最高記録ランクアイコン

    [Tooltip("画面上に表示されている所持金のUI")]
    [SerializeField]
    private UXCommonGoldUI m_goldUI;

    /// <summary>
    /// Set in Create and read by _asyncInit and InitDisplay for the mission ID, difficulty and
    /// battle results, so both need Create to have run first.
    /// </summary>
    private App.Core.GameManager m_gameManager;

    /// <summary>
    /// Clear records from save data, fetched in _asyncInit once the SaveDataOrganizer is ready.
    /// </summary>
    private MissionClearData m_missionClearData;

    private int m_initialMoney = 0;

    /// <summary>
    /// Copy of the previous record. It stays null when the battle is outside a mission or the
    /// mission flag for this difficulty is not set, and InitDisplay treats null as a first clear.
    /// </summary>
    private MissionClearData.Data m_savedClearData;

    /// <summary>
    /// Sprite lookups for overall ranks and sub-ranks, built in _asyncInit from the rank tables and
    /// disposed in DoDispose.
    /// </summary>
    private DataTableLocalizedAssetManager<Sprite, App.DataTableRank.ID> m_rankAssetManager = null;
    private DataTableLocalizedAssetManager<Sprite, App.DataTableSubRank.ID> m_subRankAssetManager = null;

    // アスペクト比で横幅調整を行う
    private UXFormattedAspectRatioFitter m_mainAspectRatioFitter = null;
    [Tooltip("アスペクト比で横幅調整を行うコンポーネント")]
    [SerializeField]
    private UXFormattedAspectRatioFitter m_cameraFinderAspectRatioFitter = null;


    public Animator OverallRankIconAnimator => m_overallRankIconAnimator;

    /// <summary>
    /// True when no previous record was snapshotted, or when the overall rank now held in
    /// m_missionClearData differs from the snapshot's.
    /// </summary>
    public bool IsHighOverallRank
    {
        get
        {
            return m_savedClearData == null || m_missionClearData.GetOverallRank(m_gameManager.PlayMissionID, m_gameManager.MissionDifficult) != m_savedClearData.OverallRank;
        }
    }

    /// <summary>
    /// Raised by AdvanceScoreElement once no row is left waiting to start.
    /// </summary>
    public UnityEvent OnCompleteEvent => m_onCompleteEvent;
    private UnityEvent m_onCompleteEvent = new UnityEvent();

    /// <summary>
    /// Indexes m_scoreElements and the first three m_bestRankIcons; Max is the count.
    /// </summary>
    private enum ElementType
    {
        Time = 0,
        Score = 1,
        Defeat = 2,

        Max
    }

    /// <summary>
    /// Calls the base Create, then creates the children. Null entries in the serialized arrays are
    /// skipped here. Each score row's completion is hooked to AdvanceScoreElement so that the rows
    /// play in a chain.
    /// </summary>
    public void Create(App.Core.GameManager _gameManager)
    {
        Create();
        m_gameManager = _gameManager;

        // スコア
        foreach (var score in m_scoreElements)
        {
            if (score == null) continue;
            score.Create();
            score.OnCompleteEvent.AddListener(AdvanceScoreElement);
        }

        // ランク
        foreach (var icon in m_overallRankIcons)
        {
            if (icon == null) continue;
            icon.Create();
        }

        // 過去最高ランク
        foreach (var icon in m_bestRankIcons)
        {
            if (icon == null) continue;
            icon.Create();
        }

        // Money as it stands before InitDisplay adds this battle's earnings.
        m_initialMoney = m_gameManager.Money;

        // ============================================================ //

        m_screenTitle.Create();
        // The stage title needs the GameManager to read the mission and its difficulty.
        m_stageTitle.Create(m_gameManager);

        // ============================================================ //

        m_bestRankIconRoot.SetActive(true);

        // ============================================================ //

        m_goldUI.Create(_gameManager);

        // ------------------------------

        m_mainAspectRatioFitter = this.SafeGetComponent<UXFormattedAspectRatioFitter>();
        // The fitter on this same object is fetched at runtime; the camera-finder fitter comes
        // from the inspector.
        m_mainAspectRatioFitter.Create();

        // ------------------------------

        m_cameraFinderAspectRatioFitter.Create();
    }

    /// <summary>
    /// Supplies _asyncInit as this component's async initialisation step.
    /// </summary>
    protected override System.Func<CancellationToken, UniTask> AsyncInitFunc => _asyncInit;

    private async UniTask _asyncInit(CancellationToken token)
    {
        // Polls every Update until the DataTable cartridge exists and reports ready. The wait is
        // skipped when it is already ready.
        if (!Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.isInstancing
            || !Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.IsReady())
        {
            await UniTask.WaitUntil(() => Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.isInstancing && Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.IsReady(), PlayerLoopTiming.Update);
        }
        App.DataTableRank rankTable = Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.GetTable<App.DataTableRank>();
        App.DataTableSubRank subRankTable = Rensaren.GameFrame.CartridgeBase<App.Core.DataTable>.Instance.GetTable<App.DataTableSubRank>();
        // The predicate rejects NONE, and the mapper turns a rank ID into the localized asset ID
        // taken from that rank's table row.
        m_rankAssetManager = new DataTableLocalizedAssetManager<Sprite, App.DataTableRank.ID>(
            (rankId) => rankId != App.DataTableRank.ID.NONE,
            (rankId) => (App.DataTableLocalizedAsset.ID)rankTable.Data(rankId).standardLocalizedIconID
        );
        m_subRankAssetManager = new DataTableLocalizedAssetManager<Sprite, App.DataTableSubRank.ID>(
            (subRankId) => subRankId != App.DataTableSubRank.ID.NONE,
            (subRankId) => (App.DataTableLocalizedAsset.ID)subRankTable.Data(subRankId).localizedIconID
        );
        // GetAsset is called later in this method and in InitDisplay, so both managers must finish
        // their own async init first.
        await UniTask.WaitUntil(() => m_rankAssetManager.IsAsyncInit && m_subRankAssetManager.IsAsyncInit, PlayerLoopTiming.Update);

        // ============================================================ //

        if (!Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.isInstancing
            || !Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.Instance.IsReady())
        {
            await UniTask.WaitUntil(() => Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.isInstancing && Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.Instance.IsReady(), PlayerLoopTiming.Update);
        }
        // Same wait pattern as the DataTable: the save data must be ready before its clear records
        // are read.
        m_missionClearData = Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.Instance.saveData.missionClearData;

        // ============================================================ //

        // ミッション外での戦闘だった場合
        if (m_gameManager.PlayMissionID == App.DataTableMission.ID.NONE)
        {
            m_bestRankIconRoot.SetActive(true);

            return;
        }

        // ============================================================ //

        if (Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.Instance.saveData.missionProgress.IsEnabledMissionFlag(m_gameManager.PlayMissionID,
        App.MissionProgress.GetMissionFlagConformDifficulty(m_gameManager.MissionDifficult)))
        {
            // The mission flag for this difficulty is set, so the previous best ranks are shown.
            m_bestRankIconRoot.SetActive(true);

            // The snapshot is built here, before InitDisplay passes the new result to
            // m_missionClearData, so later comparisons see the old record.
            m_savedClearData = new MissionClearData.Data(m_missionClearData.GetMissionClearData(m_gameManager.PlayMissionID, m_gameManager.MissionDifficult));
            m_bestRankIcons[(int)ElementType.Time].Sprite = m_subRankAssetManager.GetAsset(m_savedClearData.SubRankClearTime);
            m_bestRankIcons[(int)ElementType.Score].Sprite = m_subRankAssetManager.GetAsset(m_savedClearData.SubRankMoney);
            m_bestRankIcons[(int)ElementType.Defeat].Sprite = m_subRankAssetManager.GetAsset(m_savedClearData.SubRankDefeats);
            // Slot 3 shows the overall rank rather than a sub-rank.
            m_bestRankIcons[3].Sprite = m_rankAssetManager.GetAsset(m_savedClearData.OverallRank);
        }
        else
        {
            // No previous clear on this difficulty: the best-rank icons are hidden and
            // m_savedClearData stays null.
            m_bestRankIconRoot.SetActive(false);
        }

        // ============================================================ //

        m_scoreElements[(int)ElementType.Time].SetScoreText(string.Format(TIME_FORMAT, 0, 0));
        // Each row starts at zero (00:00, 0 and 0) until its count-up runs.
        m_scoreElements[(int)ElementType.Score].SetScoreText(string.Format(MONEY_FORMAT, 0));
        m_scoreElements[(int)ElementType.Defeat].SetScoreText(string.Format(DEFEATS_FORMAT, 0));
    }
    
    /// <summary>
    /// Builds this battle's result, sets each row's rank icon, new-record flags and count-up text,
    /// shows the overall rank and moves the earnings into Money. It needs _asyncInit to have
    /// finished, because it uses m_missionClearData and both asset managers.
    /// </summary>
    public void InitDisplay()
    {
        float missionRestTime = m_gameManager.MissionRestTime;
        // The remaining mission time is converted to whole seconds, and that value is what the
        // time row displays.
        int clearTimeInt = UXBRootUIController.ConvertRawRemainingMissionTimeToSecs(missionRestTime);
        int money = m_gameManager.MoneyInGame;

        int defeats = m_gameManager.NumberOfDefeatsMission;
        // Passes the raw rest time, money and defeats, and gets back the record whose sub-ranks
        // and overall rank are displayed below.
        var clearData = m_missionClearData.SetMissionClearData(m_gameManager.PlayMissionID, m_gameManager.MissionDifficult,
            missionRestTime, money, defeats);

        // サブランク
        m_scoreElements[(int)ElementType.Time].SetRankIcon(m_subRankAssetManager.GetAsset(clearData.SubRankClearTime));
        m_scoreElements[(int)ElementType.Score].SetRankIcon(m_subRankAssetManager.GetAsset(clearData.SubRankMoney));
        m_scoreElements[(int)ElementType.Defeat].SetRankIcon(m_subRankAssetManager.GetAsset(clearData.SubRankDefeats));

        // With a previous record, each row gets two flags: whether it is a new record, and whether
        // it is a new record whose sub-rank also changed.
        if (m_savedClearData != null)
        {
            // 過去記録上位
            bool condition = m_savedClearData.clearTimeInt > clearData.clearTimeInt;
            // Time counts as a record when the new clearTimeInt is smaller than the saved one.
            // Money and defeats count only when the new value is larger.
            m_scoreElements[(int)ElementType.Time].InitDisplay(condition, condition && clearData.SubRankClearTime != m_savedClearData.SubRankClearTime);
            condition = m_savedClearData.money < clearData.money;
            m_scoreElements[(int)ElementType.Score].InitDisplay(condition, condition && clearData.SubRankMoney != m_savedClearData.SubRankMoney);
            condition = m_savedClearData.defeats < clearData.defeats;
            m_scoreElements[(int)ElementType.Defeat].InitDisplay(condition, condition && clearData.SubRankDefeats != m_savedClearData.SubRankDefeats);
        }
        else
        {
            // 初めてのクリア
            m_scoreElements[(int)ElementType.Time].InitDisplay(true, true);
            m_scoreElements[(int)ElementType.Score].InitDisplay(true, true);
            m_scoreElements[(int)ElementType.Defeat].InitDisplay(true, true);
        }

        // Count-up: a is the TimedTask progress, and minutes and seconds are scaled separately.
        // For example, 125 s at a = 0.5 shows (int)(2 × 0.5) = 1 and (int)(5 × 0.5) = 2, giving
        // 01:02.
        GetOnRefreshTimedProgressEvent(ElementType.Time).AddListener((a) =>
        {
            m_scoreElements[(int)ElementType.Time].SetScoreText(string.Format(TIME_FORMAT,
                (int)(Mathf.Clamp(clearTimeInt / 60, 0, TIME_MIN_MAX) * a), (int)((clearTimeInt % 60) * a)));
        });
        // Final text has no scaling, so 125 s gives 02:05. From 5999 s on, seconds are fixed at
        // 59: 6500 s shows 99:59 rather than 99:20.
        GetOnCompleteTimedEvent(ElementType.Time).AddListener(() =>
        {
            m_scoreElements[(int)ElementType.Time].SetScoreText(string.Format(TIME_FORMAT,
                Mathf.Clamp(clearTimeInt / 60, 0, TIME_MIN_MAX),
                (clearTimeInt < 5999) ? clearTimeInt % 60 : 59));
        });

        // Money is clamped to 0..999999 before scaling; for example, 2000 at a = 0.25 shows 500.
        GetOnRefreshTimedProgressEvent(ElementType.Score).AddListener((a) =>
        {
            m_scoreElements[(int)ElementType.Score].SetScoreText(string.Format(MONEY_FORMAT,
                (int)(Mathf.Clamp(money, 0, MONEY_MAX) * a)));
        });
        GetOnCompleteTimedEvent(ElementType.Score).AddListener(() =>
        {
            m_scoreElements[(int)ElementType.Score].SetScoreText(string.Format(MONEY_FORMAT,
                Mathf.Clamp(money, 0, MONEY_MAX)));
        });

        // Defeats follow the same scheme as money, clamped to 999.
        GetOnRefreshTimedProgressEvent(ElementType.Defeat).AddListener((a) =>
        {
            m_scoreElements[(int)ElementType.Defeat].SetScoreText(string.Format(DEFEATS_FORMAT,
                (int)(Mathf.Clamp(defeats, 0, DEFEATS_MAX) * a)));
        });
        GetOnCompleteTimedEvent(ElementType.Defeat).AddListener(() =>
        {
            m_scoreElements[(int)ElementType.Defeat].SetScoreText(string.Format(DEFEATS_FORMAT,
                Mathf.Clamp(defeats, 0, DEFEATS_MAX)));
        });

        // ------------------

        // 総合ランク表示
        Sprite sprite = m_rankAssetManager.GetAsset(clearData.OverallRank);
        // All overall-rank icons share the sprite for the new overall rank.
        foreach (var icon in m_overallRankIcons)
        {
            icon.Sprite = sprite;
        }
        // The animator is left disabled here and exposed through OverallRankIconAnimator.
        m_overallRankIconAnimator.enabled = false;


        // The wallet update goes through the cartridge's GameManager instance, not m_gameManager.
        var gameManager = Rensaren.GameFrame.CartridgeBase<App.Core.GameManager>.Instance;

        // 稼いだ賞金（先に受け取って表示内容は後で調整）
        gameManager.Money += gameManager.MoneyInGame;
        // Cleared so the same earnings are not added twice. The local money value was read before
        // this, so the money row still counts up this battle's earnings.
        gameManager.MoneyInGame = 0;
        // The gold display re-reads Money and now shows the new total.
        m_goldUI?.UpdateGoldValue();
    }

    /// <summary>
    /// スコアアニメーションのスキップ
    /// </summary>
    public void SkipScoreAnimation()
    {
        // Every row is shown, and its AdvanceScoreElement listener is removed before SkipAnim.
        // Completions raised by skipping therefore do not start further rows or raise
        // OnCompleteEvent through the chain.
        foreach (var score in m_scoreElements)
        {
            score.SetActive(true);
            score.OnCompleteEvent.RemoveListener(AdvanceScoreElement);
            score.SkipAnim();
        }
    }

    /// <summary>
    /// スコアアニメーションの進行
    /// </summary>
    public void AdvanceScoreElement()
    {
        // Rows are checked in array order: time, money, defeats. The first row that is neither
        // playing nor finished is activated, and its OnEnable marks it as playing, so the next
        // call moves past it. When no row is waiting, OnCompleteEvent is raised.
        foreach (var score in m_scoreElements)
        {
            // 受付状態のものを発見
            if (score.IsAcceptAnimStart)
            {
                // 次のアニメーションを再生させる
                Rensaren.GameFrame.CartridgeBase<App.Core.SoundPlayerGF>.Instance.PlaySEFromTableID(App.DataTableSE.ID.SE_RESULT_SHOW_PARAMETER);
                score.SetActive(true);
                return;
            }
        }

        // すべてのスコアが表示され終わった
        m_onCompleteEvent?.Invoke();
    }

    /// <summary>
    /// Both helpers return events from the given row's TimedTask; InitDisplay uses them to drive
    /// that row's text.
    /// </summary>
    private CommonEvents.FloatChangedEvent GetOnRefreshTimedProgressEvent(ElementType type)
    {
        return m_scoreElements[(int)type].TextRollTimedTask.OnRefreshTimerProgressEvent;
    }
    private UnityEvent GetOnCompleteTimedEvent(ElementType type)
    {
        return m_scoreElements[(int)type].TextRollTimedTask.OnCompleteEvent;
    }

    /// <summary>
    /// Base dispose runs first, then the children are disposed and references dropped. Score rows
    /// lose all their completion listeners, including AdvanceScoreElement.
    /// </summary>
    protected override void DoDispose()
    {
        base.DoDispose();

        // アスペクト比フィッター解放
        if (null != m_cameraFinderAspectRatioFitter)
        {
            m_cameraFinderAspectRatioFitter.Dispose();
            m_cameraFinderAspectRatioFitter = null;
        }    

        if (null != m_mainAspectRatioFitter)
        {
            m_mainAspectRatioFitter.Dispose();
            m_mainAspectRatioFitter = null;
        }

        m_gameManager = null;

        // スコア
        if (m_scoreElements != null)
        {
            foreach (var score in m_scoreElements)
            {
                score?.OnCompleteEvent?.RemoveAllListeners();
                score?.Dispose();
            }
            m_scoreElements = null;
        }

        // ランク
        if (m_overallRankIcons != null)
        {
            foreach (var icon in m_overallRankIcons)
            {
                icon?.Dispose();
            }
            m_overallRankIcons = null;
        }

        // 過去最高ランク
        if (m_bestRankIcons != null)
        {
            foreach (var icon in m_bestRankIcons)
            {
                icon?.Dispose();
            }
            m_bestRankIcons = null;
        }

        m_screenTitle?.Dispose();
        m_stageTitle?.Dispose();
        m_goldUI?.Dispose();
        m_rankAssetManager?.Dispose();
        m_subRankAssetManager?.Dispose();

        m_screenTitle = null;
        m_stageTitle = null;
        m_goldUI = null;
        m_rankAssetManager = null;
        m_subRankAssetManager = null;

        m_overallRankIconAnimator = null;

        m_bestRankIconRoot = null;

        m_gameManager = null;
        m_missionClearData = null;
        m_savedClearData = null;

        m_onCompleteEvent?.RemoveAllListeners();
        m_onCompleteEvent = null;
    }

}
