/*
 * Runs an in-battle UI test harness: it drives game state from pad input and shows the results on
 * the real battle UI panes. AsyncInitialize keeps the component disabled while it waits for sound,
 * the UI controller's preconditions and persistent UI to load. It then resets money, buddies,
 * gauges, mission time and player HP, creates the UI and caches its panes. Only after all that
 * does it enable itself and set IsInit. Each update, while the mode is InGame, DoUpdateInGame
 * reads buttons and calls GameManager, WorldObjects and pane request methods. Some buttons, such
 * as PadUp, L1, R1, Triangle and the number keys, trigger several tests in the same frame.
 * Button10 switches to the Result mode, and the result-complete event switches back.
 */
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using App;
using App.ActorCartridge;
using App.Core;

public class BattleUITestController : LauncherCartridgeBase<BattleUITestController>
{
    /// <summary>
    /// Read by _update and _fixedUpdate to choose the per-mode work; only SetGameMode writes it.
    /// </summary>
    private UXBRootUIController.GameMode m_eGameMode;

    /// <summary>
    /// Guards the AddListener call in SetGameMode so ReturnToInGame is added to
    /// OnResultCompleteEvent once, however many times the mode changes.
    /// </summary>
    private bool m_bRegisteredOnResultCompleteEvent;

    [SerializeField]
    private long m_deltaGold = 1000;

    [SerializeField]
    private bool m_buddyAUnlocked = true;

    [SerializeField]
    private bool m_buddyBUnlocked = true;

    [SerializeField]
    private bool m_buddyCUnlocked = true;

    /// <summary>
    /// Unlock flags indexed by (int)BuddyType, filled by ReinitBuddyState from the three inspector
    /// toggles and read when choosing or searching for the active buddy.
    /// </summary>
    private bool[] m_isBuddyUnlockedArray = new bool[Constants.BuddyMax];

    [SerializeField]
    private bool m_buddyAActionAvailable = true;

    [SerializeField]
    private bool m_buddyBActionAvailable = true;

    [SerializeField]
    private bool m_buddyCActionAvailable = true;

    private GameManager m_gameManager;

    private const long InitialGold = 0;

    /// <summary>
    /// Preferred active buddy; ReinitBuddyState falls back to the first unlocked one if this one is
    /// locked, and NONE forces every unlock flag off.
    /// </summary>
    [SerializeField]
    private BuddyType m_initialBuddyType = BuddyType.A;

    /// <summary>
    /// Buddy gauges are written as t = ratio * BuddyTensionMax, so a ratio of 0.5 is stored as 50.
    /// </summary>
    private const float BuddyTensionMax = 100.0f;

    /// <summary>
    /// SearchSubsequentBuddy returns early while this is below 2.
    /// </summary>
    private int m_nUnlockedBuddyCount;

    private WorldObjects m_worldObjects;

    [SerializeField]
    private int m_initialMissionTimeMinutes = 10;

    private const float PlayerHPMax = 100.0f;

    private const float PlayerSPMax = 100.0f;

    [SerializeField]
    private float m_tensionChargeSpeed = 0.1f;

    [SerializeField]
    private bool m_playLoyaltyCutsceneAfterCutIn;

    /// <summary>
    /// A non-null value means lock-on is engaged; IsLockedOn and the per-frame marker refresh read
    /// it.
    /// </summary>
    private Actor m_lockOnTarget;

    private UXBRootUIController m_uiController;

    private UXBStatementDisplayPane m_statementDisplayPane;

    private UXBBossGroupPane m_bossGroupPane;

    private UXBBuddyActionShortcutPane m_buddyActionShortcutPane;

    private UXBBuddyActionTriggerPane m_buddyActionTriggerPane;

    private UXBLoyaltySkillCutInController m_loyaltySkillCutInController;

    private UXBDamageDisplayController m_damageDisplayController;

    private UXBLockOnMarkerPane m_lockOnMarkerPane;

    private const DataTableVoicedStatement.ID c_eTsumugiTestVoicedStatementID = DataTableVoicedStatement.ID.TUMUGI_BATTLE17_0001;

    private const DataTableVoicedStatement.ID c_eIyoTestVoicedStatementID = DataTableVoicedStatement.ID.IYO_BATTLE17_0001;

    private const DataTableVoicedStatement.ID c_eHaganeTestVoicedStatementID = DataTableVoicedStatement.ID.HAGANE_BATTLE17_0001;

    private const DataTableVoicedStatement.ID c_eKomimiTestVoicedStatementID = DataTableVoicedStatement.ID.KOMIMI_BATTLE17_0001;

    private const DataTableVoicedStatement.ID c_eNobunagaTestVoicedStatementID = DataTableVoicedStatement.ID.B13_STA_0010_NOBU;

    private const DataTableVoicedStatement.ID c_eTakedaTestVoicedStatementID = DataTableVoicedStatement.ID.B23_STA_0020_SIN;

    private const DataTableVoicedStatement.ID c_eUesugiTestVoicedStatementID = DataTableVoicedStatement.ID.B33_STA_0010_KEN;

    private const DataTableVoicedStatement.ID c_eDemonLordTestVoicedStatementID = DataTableVoicedStatement.ID.B13_STA_0010_NOBU;

    private bool m_bIsInit;

    /// <summary>
    /// Set when RequestShow refuses on R1 press, so the show request is retried on every following
    /// frame while R1 stays held.
    /// </summary>
    private bool m_bBufferedShortcutPress;

    //--------------------------------------------------------------------------
    //  ゲームモード操作
    //--------------------------------------------------------------------------
    private void SetGameMode(UXBRootUIController.GameMode _eGameMode)
    {
        // Count is rejected before anything happens, so it never reaches RequestSetGameMode or
        // m_eGameMode.
        if (UXBRootUIController.GameMode.Count == _eGameMode)
        {
            return;
        }

        // The controller is looked up on every call rather than taken from m_uiController.
        UXBRootUIController uiController = Object.FindObjectOfType<UXBRootUIController>();
        if (null == uiController)
        {
            Debug.LogError("UXBRootUIController not found!");
        }
        else
        {
            // 結果リザルト完了時処理を購読
            if (!m_bRegisteredOnResultCompleteEvent)
            {
                // The listener is added only once; after that the flag stays true, so a null event
                // is reported again on each later call.
                UnityEvent onResultCompleteEvent = uiController.OnResultCompleteEvent;
                if (null == onResultCompleteEvent)
                {
                    Debug.LogError("OnResultCompleteEvent null!");
                }
                else
                {
                    uiController.OnResultCompleteEvent.AddListener(ReturnToInGame);
                    m_bRegisteredOnResultCompleteEvent = true;
                }
            }

            // The request goes to the UI controller before the local mode is updated below.
            uiController.RequestSetGameMode(_eGameMode);
        }

        // Stored even when no UI controller was found, so the update dispatch switches mode
        // anyway.
        m_eGameMode = _eGameMode;
    }
    
    //--------------------------------------------------------------------------
    //  GameManagerアクセスヘルパ
    //--------------------------------------------------------------------------
    private void AddDeltaGold()
    {
        Gold += m_deltaGold;
    }

    private long Gold
    {
        get { return m_gameManager.MoneyInGame; }
        // The long is narrowed to int, so the stored money is limited to the int range.
        set { m_gameManager.MoneyInGame = (int)value; }
    }

    private void AdvanceSelectedBuddy()
    {
        SearchSubsequentBuddy(true);
    }

    private void RegressSelectedBuddy()
    {
        SearchSubsequentBuddy(false);
    }

    private void SearchSubsequentBuddy(bool _bSearchForward)
    {
        // With fewer than two unlocked buddies there is no other buddy to switch to.
        if (m_nUnlockedBuddyCount < 2)
        {
            return;
        }
        BuddyType eFirstBuddyType = m_gameManager.activeBuddy;
        BuddyType eOpenBuddyType = eFirstBuddyType;
        int nSearchCount = 0;
        // そもそもすべてロック状態だとこれは無限ループする.
        do
        {
            if (_bSearchForward)
            {
                // Steps one index at a time with MathUtils.LoopingIncrement or LoopingDecrement
                // over Constants.BuddyMax. The loop stops at the first unlocked entry or after 2 *
                // BuddyMax steps.
                eOpenBuddyType = (BuddyType)MathUtils.LoopingIncrement((int)eOpenBuddyType, Constants.BuddyMax);
            }
            else
            {
                eOpenBuddyType = (BuddyType)MathUtils.LoopingDecrement((int)eOpenBuddyType, Constants.BuddyMax);
            }
            nSearchCount++;
        } while (!m_isBuddyUnlockedArray[(int)eOpenBuddyType] && (nSearchCount < 2*Constants.BuddyMax));
        // If the bounded search found nothing unlocked, the active buddy is left as it was.
        if (!m_isBuddyUnlockedArray[(int)eOpenBuddyType])
        {
            Debug.LogError("Loop would be indefinite!");
            eOpenBuddyType = eFirstBuddyType;
        }
        m_gameManager.activeBuddy = eOpenBuddyType;
    }

    private void TryToAdvanceBuddyItemSlot()
    {
        // Item slot moves are done entirely by GameManager; these wrappers add nothing.
        m_gameManager.TryToAdvanceActiveBuddyItemIndexInvertedSafe();
    }

    private void TryToRegressBuddyItemSlot()
    {
        m_gameManager.TryToRegressActiveBuddyItemIndexInvertedSafe();
    }

    //--------------------------------------------------------------------------
    //  WorldObjectsアクセスヘルパ
    //--------------------------------------------------------------------------
    private float MissionRestTime
    {
        get { return m_gameManager.MissionRestTime; }
        // Clamped at zero, so with 0.01 seconds left and a 0.02 step, the result is 0, not -0.01.
        set { m_gameManager.MissionRestTime = Mathf.Max(value, 0.0f); }
    }

    private float PlayerHPRatio
    {
        get { return m_worldObjects.playerParameterCollection.hp.ratio; }
        set
        {
            // The ratio is clamped by ClampToTSpace, then scaled by PlayerHPMax. For example, 0.6
            // - 0.15 = 0.45 is stored as t = 45.
            value = MathUtils.ClampToTSpace(value);
            m_worldObjects.playerParameterCollection.hp.t = (value * PlayerHPMax);
        }
    }


    private float PlayerSPRatio
    {
        get { return m_worldObjects.playerParameterCollection.specialSkillCharge.ratio; }
        set
        {
            value = MathUtils.ClampToTSpace(value);
            // Same clamp and scaling as HP, using PlayerSPMax.
            m_worldObjects.playerParameterCollection.specialSkillCharge.t = (value * PlayerSPMax);
        }
    }

    //--------------------------------------------------------------------------
    //  その他
    //--------------------------------------------------------------------------
    private bool PlayLoyaltyCutsceneAfterCutIn
    {
        get { return m_playLoyaltyCutsceneAfterCutIn; }
    }

    private Actor DamageDisplayTestActor
    {
        // Damage numbers go to the first active buddy (the same pick as LockOnTestActor), whether
        // or not lock-on is engaged. The player is used only when no buddy is active, and null
        // means no number is shown.
        get
        {
            Actor targetIfLockedOn = LockOnTestActor;
            if (null != targetIfLockedOn)
            {
                return targetIfLockedOn;
            }
            // A-Cじゃなく主人公.
            if (null != m_worldObjects.player && m_worldObjects.player.isActiveAndEnabled)
            {
                return m_worldObjects.player;
            }

            return null;
        }
    }

    //--------------------------------------------------------------------------
    //  ロックオン挙動
    //--------------------------------------------------------------------------
    private bool IsLockedOn => (null != m_lockOnTarget);

    private void ReflectLockOnTargetState()
    {
        // The marker's visibility always mirrors whether m_lockOnTarget is set; both StartLockOn
        // and EndLockOn call this after changing it.
        m_lockOnMarkerPane.Show(IsLockedOn);
    }

    private void StartLockOn(Actor _lockOnTarget)
    {
        // A null target leaves the current lock-on state untouched.
        if (null == _lockOnTarget)
        {
            Debug.LogError("null _lockOnTarget");
            return;
        }
        m_lockOnTarget = _lockOnTarget;
        ReflectLockOnTargetState();
    }

    private void EndLockOn()
    {
        m_lockOnTarget = null;
        ReflectLockOnTargetState();
    }

    //--------------------------------------------------------------------------
    //  ロックオン挙動
    //--------------------------------------------------------------------------
    private Actor LockOnTestActor
    {
        get
        {
            // Checks buddyA, then buddyB, then buddyC, and returns the first that exists and is
            // active and enabled.
            if (null != m_worldObjects.buddyA && m_worldObjects.buddyA.isActiveAndEnabled)
            {
                return m_worldObjects.buddyA;
            }
            if (null != m_worldObjects.buddyB && m_worldObjects.buddyB.isActiveAndEnabled)
            {
                return m_worldObjects.buddyB;
            }
            if (null != m_worldObjects.buddyC && m_worldObjects.buddyC.isActiveAndEnabled)
            {
                return m_worldObjects.buddyC;
            }

            return null;
        }
    }

    //--------------------------------------------------------------------------
    //  ライフサイクル
    //--------------------------------------------------------------------------
    private UXBRootUIController FindUIController()
    {
        return Object.FindObjectOfType<UXBRootUIController>();
    }

    public override void Register()
    {
        // Only initialize and update are given to Entry, so _fixedUpdate is not registered here.
        System.Action<bool> initializeAction = _initialize;
        System.Action<float> updateAction = _update;
        Entry(initialize: initializeAction, update: updateAction);
    }

    private void _initialize(bool fromPool)
    {
        // Fire-and-forget: _initialize returns at once, and IsInit stays false until
        // AsyncInitialize reaches its end.
        AsyncInitialize(GameFrame.appCancelToken).Forget();
    }

    public bool IsInit => m_bIsInit;

    private async UniTaskVoid AsyncInitialize(CancellationToken _cancellationToken)
    {
        // Kept disabled through the awaits below so no input is handled before the UI panes are
        // cached.
        enabled = false;

        // 初回入力を防ぐ Title.initialViewに任せても良いが, LauncherでInitPreCondition読んでないから本実装ではここで止めておこう
        await UniTask.WaitUntil(() => App.Core.SoundPlayerGF.isInstancing);
        // The first wait ensures Instance exists before IsLoading is read.
        await UniTask.WaitUntil(() => App.Core.SoundPlayerGF.Instance.IsLoading == false);

        // ちょっとだけ無理やりロードしてみよう
        App.Core.SoundPlayerGF.Instance.RequestLoadSESheets(
            App.DataTableSESheet.ID.VCE_BATTLE_GENERAL,
            App.DataTableSESheet.ID.VCE_BATTLE_EVENT
        );

        //------------------------------
        //  生成物の初期化
        //------------------------------
        m_uiController = FindUIController();
        m_uiController.IsActiveAll = false; // すぐ使わずインスタンスを保持する目的

        // Both UI preloads must finish before Create is called below.
        await UXBRootUIController.AsyncInitPreconditions();
        await App.Core.PersistentUIControllerGF.AwaitPreLoadAll(_cancellationToken);

        //  ゲームマネージャの初期化
        m_gameManager = GameManager.Instance;
        //      所持金関係
        Gold = InitialGold;
        //      バディ状態初期化
        ReinitBuddyState();
        //          バディ攻撃度初期化
        for (int i = 0; i < Constants.BuddyMax; ++i)
        {
            // Each buddy gauge is initialized with a maximum of 100 and then emptied.
            var ratioParameter = m_gameManager.BuddyAttackRatioParameter((BuddyType)i);
            ratioParameter.Initialize(BuddyTensionMax);
            ratioParameter.t = 0.0f;    // 比率管理に変わったので.
        }

        //      ミッションタイマー初期化
        MissionRestTime = m_initialMissionTimeMinutes * 60.0f;
        //      アイテム補充.
        m_gameManager.RefillAllBuddyItemSupplies();

        //  ワールドオブジェクトの初期化
        m_worldObjects = WorldObjects.Instance;
        // Only HP gets its maximum here; PlayerHPRatio scales by the same PlayerHPMax.
        m_worldObjects.playerParameterCollection.hp.Initialize(PlayerHPMax);

        //  UIの初期化
        m_uiController.Create();

        // 準備完了待ち
        await UniTask.WaitUntil(() => m_uiController.IsCreated);
        // The panes are read only after IsCreated turns true, because they come from the created
        // InGameUIController.
        m_statementDisplayPane = m_uiController.InGameUIController.StatementDisplayPane;
        m_bossGroupPane = m_uiController.InGameUIController.BossGroupPane;
        m_buddyActionShortcutPane = m_uiController.InGameUIController.BuddyActionShortcutPane;
        m_buddyActionTriggerPane = m_uiController.InGameUIController.BuddyActionTriggerPane;
        m_loyaltySkillCutInController = m_uiController.LoyaltySkillCutInController;
        m_damageDisplayController = m_uiController.InGameUIController.DamageDisplayController;
        m_lockOnMarkerPane = m_uiController.InGameUIController.LockOnMarkerPane;

        // Waits for the SE sheet loads requested at the start before input is enabled.
        await UniTask.WaitUntil(() => App.Core.SoundPlayerGF.Instance.IsLoading == false);

        enabled = true;

        // Set last, so IsInit being true means every cached pane and manager reference is
        // assigned.
        m_bIsInit = true;
    }

    private void ReinitBuddyState()
    {
        // フラグを解除する場合, バディ状態がNONEだとエラー検出で止まるので, ここで変換しておく
        // BuddyNone検出でスキップされて変数リセットされないのがなんだかなーだが..
        bool bFlagCanSetBuddyState = BuddyType.NONE != m_initialBuddyType;

        // Because a NONE initial type forces all three flags false, the selection below falls into
        // its NONE branch and never indexes the array with NONE.
        m_isBuddyUnlockedArray[(int)BuddyType.A] = m_buddyAUnlocked && bFlagCanSetBuddyState;
        m_isBuddyUnlockedArray[(int)BuddyType.B] = m_buddyBUnlocked && bFlagCanSetBuddyState;
        m_isBuddyUnlockedArray[(int)BuddyType.C] = m_buddyCUnlocked && bFlagCanSetBuddyState;

        m_nUnlockedBuddyCount = 0;
        for (int i = 0; i < Constants.BuddyMax; ++i)
        {
            m_gameManager.SetBuddyOpen((BuddyType)i, m_isBuddyUnlockedArray[i]);
            if (m_isBuddyUnlockedArray[i])
            {
                ++m_nUnlockedBuddyCount;
            }
        }

        // 所要バディの設定.
        // どれかのバディがアンロックされているかどうか
        bool bHasUnlockedBuddy = false;
        for (int i = 0; i < Constants.BuddyMax; ++i)
        {
            if (m_isBuddyUnlockedArray[i])
            {
                bHasUnlockedBuddy = true;
                break;
            }
        }

        // Example: initial type A with A locked and B and C unlocked gives B, the lowest unlocked
        // index. With none unlocked, the result is NONE.
        BuddyType activeBuddyType = m_initialBuddyType;

        // UnlockなBuddyないなら, 明示指定を無視して, NONEで.
        if (bHasUnlockedBuddy)
        {
            // 明示指定がロックされてるなら別の.
            if (!m_isBuddyUnlockedArray[(int)activeBuddyType])
            {
                for (int i = 0; i < Constants.BuddyMax; ++i)
                {
                    if (m_isBuddyUnlockedArray[i])
                    {
                        activeBuddyType = (BuddyType)i;
                        break;
                    }
                }
            }
        }
        else
        {
            activeBuddyType = BuddyType.NONE;
        }

        m_gameManager.activeBuddy = activeBuddyType;
        for (int i = 0; i < Constants.BuddyMax; ++i)
        {
            m_gameManager.SetBuddyOpen((BuddyType)i, m_isBuddyUnlockedArray[i]);
            if (m_isBuddyUnlockedArray[i])
            {
                ++m_nUnlockedBuddyCount;
            }
        }
    }

    private void _update(float _fDeltaTime)
    {
        // Only InGame mode does per-frame work; any other mode, including Result, does nothing
        // here.
        switch (m_eGameMode)
        {
            case UXBRootUIController.GameMode.InGame:
                DoUpdateInGame(_fDeltaTime);
                break;
            default:
                break;
        }
    }

    private void DoUpdateInGame(float _fDeltaTime)
    {
        //  入力状態の取得
        var inputManager = CartridgeBase<GFCInput>.Instance;
        // With no input cartridge, none of the tests run, including gauge charging and lock-on
        // tracking.
        if (null == inputManager)
        {
            return;
        }

        // ゲーム終了
        if (inputManager.ButtonDown(GFCInput.ButtonType.Button10))
        {
            // Returning here skips every other test for the frame the mode switches.
            AdvanceToResult();
            return;
        }

        //  ゲームマネージャ状態を変更するテスト
        BuddyType eActiveBuddyType = m_gameManager.activeBuddy;

        // Hpテスト
        if (inputManager.ButtonDown(GFCInput.ButtonType.Circle))
        {
            // Circle lowers HP by 0.1 to 0.2 of the maximum and shows a random damage number from
            // 1 to 9999 at DamageDisplayTestActor's position.
            PlayerHPRatio -= Random.Range(0.1f, 0.2f);

            //  同時にダメージ表示生成テストも行う.
            Actor targetActor = DamageDisplayTestActor;
            if (null != targetActor)
            {
                // 1～9999.
                int nDamage = RandomUtils.RangeInclusive(1, 9999);

                m_damageDisplayController.RequestDisplayDamage(
					nDamage,
					targetActor.transform.position
				);
            }
        }
        else if (inputManager.ButtonDown(GFCInput.ButtonType.Cross))
        {
            // Cross raises HP by 0.05 to 0.1 and sends 777 affection to the buddy that was active
            // at frame start.
            PlayerHPRatio += Random.Range(0.05f, 0.1f);

            m_uiController.InGameUIController.PartyStatusPane.RequestAddAffection(eActiveBuddyType, 777);
        }

        // SPテスト
        if (inputManager.ButtonDown(GFCInput.ButtonType.Square))
        {
            PlayerSPRatio -= Random.Range(0.1f, 0.2f);
        }
        else if (inputManager.ButtonDown(GFCInput.ButtonType.Triangle))
        {
            // Triangle also decrements the item count in the item test below, so one press does
            // both.
            PlayerSPRatio += Random.Range(0.05f, 0.1f);
        }

        // アイテムテスト
        if (inputManager.ButtonDown(GFCInput.ButtonType.Triangle))
        {
            m_gameManager.DecrementActiveBuddyItemHeldCount();
        }

        if (inputManager.ButtonDown(GFCInput.ButtonType.PadDown))
        {
            // PadDown refills every buddy's items, the same call AsyncInitialize makes.
            m_gameManager.RefillAllBuddyItemSupplies();
        }

        //  奥義ゲージ充填
        for (int i = 0; i < Constants.BuddyMax; ++i)
        {
            // 攻撃状態でない限り回復
            // 比率管理になったので乗算ですねん.
            float ratio = m_gameManager.BuddyAttackRatioParameter((BuddyType)i).ratio;
            // Only gauges below full that do not belong to the active buddy charge. With ratio
            // 0.5, a fixed step of 0.02 and speed 0.1, the gauge becomes (0.5 + 0.002) * 100 =
            // 50.2.
            if (ratio < 1.0f && eActiveBuddyType != (BuddyType)i)
            {
                m_gameManager.BuddyAttackRatioParameter((BuddyType)i).t
                            = ((ratio + Time.fixedDeltaTime * m_tensionChargeSpeed) * BuddyTensionMax);
            }
        }
        // 攻撃状態ならゲージを消費
        // ゲージメモリ畳んだ分乗算する
        if (BuddyType.NONE != eActiveBuddyType
        && inputManager.ButtonDown(GFCInput.ButtonType.L1))
        {
            // L1 takes a random 0.2 to 0.4 off the active buddy's gauge; the same press also
            // toggles lock-on below.
            float ratio = m_gameManager.BuddyAttackRatioParameter(eActiveBuddyType).ratio;
            ratio -= Random.Range(0.2f, 0.4f);
            m_gameManager.BuddyAttackRatioParameter(eActiveBuddyType).t = BuddyTensionMax * ratio;
        }

        // 所持金テスト
        if (inputManager.ButtonDown(GFCInput.ButtonType.PadUp))
        {
            AddDeltaGold();
        }

        // ステートメント表示テスト
        if (inputManager.ButtonDown(GFCInput.ButtonType.PadLeft))
        {
            // PadLeft alternates: if the pane is free, it starts a statement; if it is in use, it
            // cancels the current one.
            if (!m_statementDisplayPane.IsInUse)
            {
                // NONE and DemonLord are removed before the random pick.
                List<DataTableDisplayedSpeaker.ID> validDisplayedSpeakerIDArray
                    = EnumUtils.GetValues<DataTableDisplayedSpeaker.ID>()
                        .Where(eID => (DataTableDisplayedSpeaker.ID.NONE != eID)
                                        && (DataTableDisplayedSpeaker.ID.DemonLord != eID))
                        .ToList();
                DataTableDisplayedSpeaker displayedSpeakerTable
                    = CartridgeBase<DataTable>.Instance.GetTable<DataTableDisplayedSpeaker>();
                DataTableDisplayedSpeaker.ID eRandomDisplayedSpeakerID = validDisplayedSpeakerIDArray.PickRandom();
                DataTableVoicedStatement.ID eRandomVoicedStatementID;
                // Each speaker maps to one test statement; any speaker not listed gets Tsumugi's.
                switch (eRandomDisplayedSpeakerID)
                {
                    case DataTableDisplayedSpeaker.ID.Tsumugi:
                        eRandomVoicedStatementID = DataTableVoicedStatement.ID.TUMUGI_BATTLE17_0001;
                        break;
                    case DataTableDisplayedSpeaker.ID.Iyo:
                        eRandomVoicedStatementID = DataTableVoicedStatement.ID.IYO_BATTLE17_0001;
                        break;
                    case DataTableDisplayedSpeaker.ID.Hagane:
                        eRandomVoicedStatementID = DataTableVoicedStatement.ID.HAGANE_BATTLE17_0001;
                        break;
                    case DataTableDisplayedSpeaker.ID.Komimi:
                        eRandomVoicedStatementID = DataTableVoicedStatement.ID.KOMIMI_BATTLE17_0001;
                        break;
                    case DataTableDisplayedSpeaker.ID.Nobunaga:
                        eRandomVoicedStatementID = DataTableVoicedStatement.ID.B13_STA_0010_NOBU;
                        break;
                    case DataTableDisplayedSpeaker.ID.Takeda:
                        eRandomVoicedStatementID = DataTableVoicedStatement.ID.B23_STA_0020_SIN;
                        break;
                    case DataTableDisplayedSpeaker.ID.Uesugi:
                        eRandomVoicedStatementID = DataTableVoicedStatement.ID.B33_STA_0010_KEN;
                        break;
                    case DataTableDisplayedSpeaker.ID.DemonLord:
                        eRandomVoicedStatementID = DataTableVoicedStatement.ID.B13_STA_0010_NOBU;
                        break;

                    default:
                        eRandomVoicedStatementID = DataTableVoicedStatement.ID.TUMUGI_BATTLE17_0001;
                        break;
                }
                m_statementDisplayPane.RequestStatement(eRandomVoicedStatementID);
            }
            else
            {
                m_statementDisplayPane.RequestCancelStatement();
            }
        }

        // ボスゲージテスト
        if (inputManager.ButtonDown(GFCInput.ButtonType.PadRight))
        {
            // Alternates the single tracked boss: if the player was tracked, it switches to
            // buddyA, otherwise to the player. Clearing first leaves only one tracked actor.
            bool bDamaged = m_bossGroupPane.IsBossTracked(m_worldObjects.player);
            m_bossGroupPane.ClearTrackedBosses();
            Actor bossActor = (bDamaged) ? m_worldObjects.buddyA : m_worldObjects.player;
            m_bossGroupPane.RequestTrackBoss(bossActor);
        }

        // ボスゲージ解除テスト
        if (inputManager.ButtonDown(GFCInput.ButtonType.R1))
        {
            // R1 also opens the shortcut pane in the block below during the same press.
            m_bossGroupPane.ClearTrackedBosses();
        }

        // アクションサブ画面
        if (null != m_buddyActionShortcutPane)
        {
            // The press, the release and the held state are checked in that order, so the held
            // branch runs only on frames after the press.
            if (inputManager.ButtonDown(GFCInput.ButtonType.R1))
            {
                // シフト押しっぱなしで表示できなかった場合フレームまたがり防止で再度表示を試みる
                m_bBufferedShortcutPress = !m_buddyActionShortcutPane.RequestShow();
            }
            else if (inputManager.ButtonRelease(GFCInput.ButtonType.R1))
            {
                m_buddyActionShortcutPane.RequestCancel();
                m_bBufferedShortcutPress = false;
            }
            else if (inputManager.Button(GFCInput.ButtonType.R1))
            {
                // The result of the retry is not stored, so it repeats each held frame until R1 is
                // released or a buddy is picked.
                if (m_bBufferedShortcutPress)
                {
                    m_buddyActionShortcutPane.RequestShow();
                }

                // While R1 is held, Circle, Cross and Triangle pick A, B and C.
                // Circle and Cross also run the HP tests above in the same frame.
                if (inputManager.ButtonDown(GFCInput.ButtonType.Circle))
                {
                    // スキャン中でない場合A
                    m_buddyActionShortcutPane.RequestBuddyChangeOrAction(BuddyType.A);
                    // Picking a buddy clears the pending retry.
                    m_bBufferedShortcutPress = false;
                }
                else if (inputManager.ButtonDown(GFCInput.ButtonType.Cross))
                {
                    // スキャン中でない場合B
                    m_buddyActionShortcutPane.RequestBuddyChangeOrAction(BuddyType.B);
                    m_bBufferedShortcutPress = false;
                }
                else if (inputManager.ButtonDown(GFCInput.ButtonType.Triangle))
                {
                    // スキャン中でない場合C
                    m_buddyActionShortcutPane.RequestBuddyChangeOrAction(BuddyType.C);
                    m_bBufferedShortcutPress = false;
                }
            }
        }

        // 字幕テスト
        if (inputManager.ButtonDown(GFCInput.ButtonType.PadUp))
        {
            // PadUp also adds gold above and may start the stage title below in the same press.
            App.Core.PersistentUIControllerGF.ObjectInstance.SubtitlePane.Show(DataTableVoicedStatement.ID.IYO_BATTLE17_0001, null);
        }

        // ロックオンテスト
        if (inputManager.ButtonDown(GFCInput.ButtonType.L1))
        {
            // 直前にロックオンしてたならロック解除.
            if (IsLockedOn)
            {
                EndLockOn();
            }
            else
            {
                // 有効なアクターが取れてたらロックオン.
                Actor targetActor = LockOnTestActor;
                if (null != targetActor)
                {
                    StartLockOn(targetActor);
                }
            }
        }

        // Runs every frame while locked. A target that is gone or inactive releases the lock;
        // otherwise the marker follows the target's position.
        if (IsLockedOn)
        {
            // ロックオン対象が破棄されたらお片づけ.
            if ((null == m_lockOnTarget) || !m_lockOnTarget.isActiveAndEnabled)
            {
                EndLockOn();
            }
            else
            {
                m_lockOnMarkerPane.RefreshTargetWorldPosition(m_lockOnTarget.transform.position);
            }
        }

        // ステージタイトル
        if (inputManager.ButtonDown(GFCInput.ButtonType.PadUp))
        {
            // A new stage title starts only when none is playing.
            if (!m_uiController.IsPlayingStageTitle)
            {
                m_uiController.PlayStageTitle(() => { Debug.Log("STAGE TITLE PLAY COMPLETE!"); });
            }
        }

        // 表情差分テスト
        if (inputManager.Button(GFCInput.ButtonType.L1))
        {
            // With L1 held, keys 1 to 4 set buddy A's expression; keys 3 and 4 also open the
            // treasure dialog below.
            if (inputManager.ButtonDown(GFCInput.ButtonType.Key_1))
            {
                m_uiController.InGameUIController.PartyStatusPane.RequestBuddyExpression(
                    BuddyType.A,
                    DataTableBattleBuddyExpression.ID.Neutral_Persistent);
            }
            else if (inputManager.ButtonDown(GFCInput.ButtonType.Key_2))
            {
                m_uiController.InGameUIController.PartyStatusPane.RequestBuddyExpression(
                    BuddyType.A,
                    DataTableBattleBuddyExpression.ID.Joyful_Persistent);
            }
            else if (inputManager.ButtonDown(GFCInput.ButtonType.Key_3))
            {
                // Only this request passes 5f as an extra argument.
                m_uiController.InGameUIController.PartyStatusPane.RequestBuddyExpression(
                    BuddyType.A,
                    DataTableBattleBuddyExpression.ID.Angered_Temporary,
                    5f);
            }
            else if (inputManager.ButtonDown(GFCInput.ButtonType.Key_4))
            {
                m_uiController.InGameUIController.PartyStatusPane.RequestBuddyExpression(
                    BuddyType.A,
                    DataTableBattleBuddyExpression.ID.Joyful_Temporary);
            }

            // 宝箱選択肢テスト
            bool bDisplayTestOpen = inputManager.ButtonDown(GFCInput.ButtonType.Key_3);
            // Key_3 selects Battle12OpenLeft and Key_4 selects Battle12OpenRight. Key_3 wins if
            // both are pressed in the same frame.
            bool bDisplayTestAmbush = inputManager.ButtonDown(GFCInput.ButtonType.Key_4);
            if (bDisplayTestOpen || bDisplayTestAmbush)
            {
                m_uiController.ShowTreasureDialog(
                    bDisplayTestOpen ? DataTableTreasureBox.ID.Battle12OpenLeft : DataTableTreasureBox.ID.Battle12OpenRight,
                    _selection => { Debug.Log("TREASURE BOX DIALOG COMPLETE!"); }
                );
            }
        }
        else
        {
            // コンティニュー表示
            bool bDisplayTestSingle = inputManager.ButtonDown(GFCInput.ButtonType.Key_3);
            bool bDisplayTestMultiple = inputManager.ButtonDown(GFCInput.ButtonType.Key_4);
            // Without L1, Key_3 requests one continue icon (true) and Key_4 requests three
            // (false).
            if (bDisplayTestSingle)
            {
                m_uiController.InGameUIController.RequestShowContinueIconCount(1, true);
            }
            else if (bDisplayTestMultiple)
            {
                m_uiController.InGameUIController.RequestShowContinueIconCount(3, false);
            }
        }
    }

    private void _fixedUpdate(float _fFixedDeltaTime)
    {
        // Mirrors _update's dispatch, adding the Result mode.
        switch (m_eGameMode)
        {
            case UXBRootUIController.GameMode.InGame:
                DoFixedUpdateInGame(_fFixedDeltaTime);
                break;
            case UXBRootUIController.GameMode.Result:
                DoFixedUpdateResult(_fFixedDeltaTime);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Counts mission time down by the given step, stopping at zero through the MissionRestTime
    /// setter.
    /// </summary>
    private void DoFixedUpdateInGame(float _fFixedDeltaTime)
    {
        //  ミッション残り時間のカウントダウン
        MissionRestTime -= _fFixedDeltaTime;
    }

    private void AdvanceToResult()
    {
        SetGameMode(UXBRootUIController.GameMode.Result);
    }

    private void DoFixedUpdateResult(float _fFixedDeltaTime)
    {
    }

    /// <summary>
    /// Subscribed to OnResultCompleteEvent by SetGameMode, so finishing the result screen resumes
    /// in-game input.
    /// </summary>
    private void ReturnToInGame()
    {
        SetGameMode(UXBRootUIController.GameMode.InGame);
    }

    //--------------------------------------------------------------------------
    //  終了
    //--------------------------------------------------------------------------

    private void OnApplicationQuit()
    {
        // Each missing object logs a warning and skips the money reset.
        var saveDataOrganizer = CartridgeBase<SaveDataOrganizer>.Instance;
        if (null == saveDataOrganizer) { Debug.LogWarning("SaveDataOrganizer null on OnApplicationQuit."); return; }
        if (null == saveDataOrganizer.saveData) { Debug.LogWarning("SaveDataOrganizer.saveData null on OnApplicationQuit."); return; }

        // The saved money is set to 0 when the application quits.
        saveDataOrganizer.saveData.playerBasic.money = 0;
    }

    protected override void OnDestroy()
    {
        // The base cleanup runs first; then every cached manager and pane reference is dropped.
        base.OnDestroy();

        m_isBuddyUnlockedArray = null;
        m_uiController = null;
        m_statementDisplayPane = null;
        m_bossGroupPane = null;
        m_buddyActionShortcutPane = null;
        m_buddyActionTriggerPane = null;
        m_loyaltySkillCutInController = null;
        m_damageDisplayController = null;
        m_lockOnMarkerPane = null;

        m_gameManager = null;
        m_worldObjects = null;
    }
}
