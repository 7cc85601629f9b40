/*
 * Owns the stage's top-level uGUI canvas and every sub-controller under it: the in-game HUD,
 * loyalty-skill cut-in, pause menu, photo-mode edit panel, options list, result UI, result camera,
 * stage title, telop and treasure dialog. Create is not run from Awake, and OnCreate hides the
 * object. The async init then waits for GameFrame to be created and ready, creates each child,
 * waits for some of them, applies InGame mode and shows the whole object. After that,
 * RequestSetGameMode switches between InGame and Result, toggling the HUD against the result UI
 * and starting the result BGM, while the other public members forward to a single child. DoDispose
 * disposes the children and drops every cached reference.
 */
using System;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rensaren.GameFrame.Cartridge;
using App.Core;
using App;

/// <summary>
/// 【B】ベルモンドステージのuGUI表示を担当するクラス。
/// 表示、非表示やステージの進行状況に合わせたコメント出しと、ポーズやリザルトメニューの表示を処理。
/// 色々やることが多いために、サブコントローラーを内包している。
/// </summary>
public sealed class UXBRootUIController : UXFormattedComponent, IUXKeySpriteRefreshable
{
    /// <summary>
    /// Canvasの表示モード
    /// </summary>
    public enum GameMode
    {
        /// <summary>
        /// ゲーム中
        /// </summary>
        InGame,

        /// <summary>
        /// ステージクリア時のリザルト付近
        /// </summary>
        Result,

        /// <summary>
        /// Count is a sentinel for sizing, not a real mode. SetGameMode rejects it, so m_eGameMode
        /// never holds it.
        /// </summary>
        Count
    }

    /// <summary>
    /// GameModeの要素数。ListなどでFor文するときに使えると思うので用意
    /// </summary>
    public const int GameModeCount = (int) GameMode.Count;

    /// <summary>
    /// GameModeはここで管理。
    /// </summary>
    GameMode m_eGameMode;

    /// <summary>
    /// リザルト画面のBGM操作用のAudioSource
    /// bzk_0021153_ラスボス先頭“VS青いボス”ボタン押下時画面遷移後BGMが再生
    /// </summary>
    CriAtomSourceController m_resultBgmAsc;

    /// <summary>
    /// Unity標準のCanvasコンポーネント。
    /// </summary>
    Canvas m_canvas;

    /// <summary>
    /// GameManagerのキャッシュ
    /// </summary>
    GameManager m_gameManager;

    /// <summary>
    /// WorldObjectsのキャッシュ
    /// </summary>
    WorldObjects m_worldObjects;

    /// <summary>
    /// プレイ中に出てくるUI。体力ゲージとか。
    /// </summary>
    [SerializeField]
    private UXBInGameUIController m_inGameUIController;
    /// <summary>
    /// 特定キャラの【奥義】カットイン処理。
    /// </summary>
    [SerializeField]
    private UXBLoyaltySkillCutInController m_loyaltySkillCutInController;
    /// <summary>
    /// ポーズ画面（コンティニュー、ゲームに戻る、など）。
    /// </summary>
    [SerializeField]
    private UXBPauseMenu m_pauseUIController;
    /// <summary>
    /// セルフィーの【みんなふれあいモード】の編集画面のUI。
    /// </summary>
    [SerializeField]
    private UXBPhotoModeEditPanel m_photoModeEditPanel;
    /// <summary>
    /// オプションの値を操作するパネル。
    /// bzk_0021183_ｵﾌﾟｼｮﾝは設定変更時に全項目が同時に変わるように
    /// </summary>
    [SerializeField]
    private UXBOptionsListPanel m_optionsListPanel;

    /// <summary>
    /// クリア時のリザルトの表示や処理。
    /// </summary>
    [SerializeField]
    private UXBResultUIController m_resultUIController;

    /// <summary>
    /// リザルト画面背景のカメラシステム(ルート)。ベルモンドの像を回る。
    /// </summary>
    [SerializeField]
    private UXBResultCameraFinderController m_resultCameraFinder;

    /// <summary>
    /// ミッション毎の掛け声演出制御。
    /// </summary>
    [SerializeField]
    private UXBStageTitleController m_stageTitleController;

    /// <summary>
    /// 状況毎の掛け声演出制御。
    /// </summary>
    [SerializeField]
    private UXBTelopController m_telopController;

    /// <summary>
    /// 宝箱取得時に出現する獲得アイテム紹介ダイアログ
    /// </summary>
    [SerializeField]
    private UXBTreasureDialog m_treasureBoxDialog;

    /// <summary>
    /// モードを変える。初期状態はGameMode.InGame
    /// </summary>
    private void SetGameMode(GameMode _eGameMode)
    {
        // Returning early on an unchanged mode keeps a repeated Result request from running
        // InitDisplay and StopAllBGM again. Because the field defaults to InGame, a first InGame
        // request also stops here.
        if (m_eGameMode == _eGameMode)
        {
            return;
        }

        // Count is only a size marker, so it is refused and the current mode is kept.
        if (GameMode.Count == _eGameMode)
        {
            return;
        }

        // The field is stored before reflecting, because ReflectGameMode and
        // ReflectUIVisibilityForGameMode read the field and not a parameter.
        m_eGameMode = _eGameMode;
        ReflectGameMode();
    }

    /// <summary>
    /// ゲームモードに適した表示などを行う
    /// </summary>
    private void ReflectGameMode()
    {
        // Only Result has mode-specific work; InGame goes straight to the visibility update.
        switch (m_eGameMode)
        {
            // Entering Result resets the result display first, then stops every BGM and starts the
            // result track. The returned controller is kept in m_resultBgmAsc so that
            // RequestStartFadeOutResultBGM fades that same track later.
            case GameMode.Result:
                {
                    // bzk_0021159_ハクスラののリザルト画面の★が入れ替わることを防止
                    m_resultUIController.InitDisplay();
                    // 全てのBGMを停止
                    Rensaren.GameFrame.CartridgeBase<SoundPlayerGF>.Instance.StopAllBGM();
                    // リザルトBGMを再生
                    m_resultBgmAsc = CartridgeBase<SoundPlayerGF>.Instance
                           .PlayBGMFromTableIDIfNotPlaying(DataTableBGM.ID.BGMRESULT);
                    break;
                }
        }

        // This runs for every mode, including the first InGame applied during the async init.
        ReflectUIVisibilityForGameMode();
    }

    /// <summary>
    /// リザルト表示が終わったのでリザルトBGMのフェードアウトを開始  
    /// bzk_0021153_ラスボス先頭“VS青いボス”ボタン押下時画面遷移後BGMが再生
    /// </summary>
    public void RequestStartFadeOutResultBGM()
    {
        // 再生中のBGMがない場合を考慮
        if (null != m_resultBgmAsc)
        {
            // フェードアウト時間こだわりなしなので、デフォルト値でフェードアウト開始
            m_resultBgmAsc.StartFadeOut(MenuSceneController.DefaultBGMFadeOutDuration);
        }
    }

    /// <summary>
    /// モードのinactiveを切り替えるだけ。内部用
    /// </summary>
    private void ReflectUIVisibilityForGameMode()
    {
        // The HUD and the result UI are switched as a pair, so exactly one of them is active in
        // either valid mode. The pause menu, options panel and the other children are left as they
        // are.
        m_inGameUIController.SetActive(m_eGameMode == GameMode.InGame);
        m_resultUIController.SetActive(GameMode.Result == m_eGameMode);

        if (m_eGameMode == GameMode.Result)
        {
            // The cut-in is hidden at once on entering Result so that it does not stay on top of
            // the result UI.
            m_loyaltySkillCutInController.RequestHideInstant();
        }
    }

    /// <summary>
    /// GameModeを変更する。
    /// </summary>
    public void RequestSetGameMode(GameMode _eGameMode)
    {
        // This is the public entry point, so the same-mode and Count checks in SetGameMode still
        // apply.
        SetGameMode(_eGameMode);
    }

    /// <summary>
    /// RootUIControllerを活性化or不活性化。SetActiveと実質同じ
    /// </summary>
    public bool IsActiveAll
    {
        get
        {
            // activeSelf reflects only this object's own flag, so it can read true while a parent
            // is inactive.
            return gameObject.activeSelf;
        }

        set
        {
            gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Unityのルート（という構成）のCanvasの表示。CanvasのisEnabledと実質同じ
    /// </summary>
    public bool IsVisibleAll
    {
        get
        {
            // Disabling the Canvas stops drawing its UI while the GameObject stays active.
            // m_canvas is only set in the async init, so this property needs that init to have
            // run.
            return m_canvas.enabled;
        }

        set
        {
            m_canvas.enabled = value;
        }
    }

    /// <summary>
    /// ゲーム中表示のUIのコントローラーへの参照を取得
    /// </summary>
    public UXBInGameUIController InGameUIController
    {
        get { return m_inGameUIController; }
    }

    public UXBLoyaltySkillCutInController LoyaltySkillCutInController
    {
        get { return m_loyaltySkillCutInController; }
    }

    /// <summary>
    /// ゲーム中のポーズ画面のコントローラーへの参照を取得
    /// </summary>
    public UXBPauseMenu PauseUIController
    {
        get { return m_pauseUIController; }
    }

    public UXBPhotoModeEditPanel PhotoModeEditPanel
    {
        get { return m_photoModeEditPanel; }
    }

    public UXBOptionsListPanel OptionsListPanel
    {
        get { return m_optionsListPanel; }
    }

    /// <summary>
    /// リザルトメニューでの処理完了時に呼ばれるイベント
    /// </summary>
    public UnityEvent OnResultCompleteEvent
    {
        get
        {
            if (null == m_resultUIController)
            {
                // This is null once DoDispose has cleared the result controller, so callers must
                // check it before adding listeners.
                return null;
            }

            return m_resultUIController.OnCompleteEvent;
        }
    }

    /// <summary>
    /// リザルト背景カメラの操作。GameObject.SetActiveと実質同じ
    /// </summary>
    public bool IsResultCameraFinderActive
    {
        get
        {
            return m_resultCameraFinder.IsActive;
        }
        set
        {
            m_resultCameraFinder.IsActive = value;
        }
    }

    /// <summary>
    /// 「GOGOベルモンド！」を表示
    /// </summary>
    public void PlayStageTitle(Action _onCompleteAction)
    {
        // The stage title was created with the play mission ID during init, so this shows that
        // mission's texts. The action is handed over unchanged.
        m_stageTitleController?.PlayWithOnCompleteAction(_onCompleteAction);
    }

    /// <summary>
    /// 「GOGOベルモンド！」が表示中
    /// </summary>
    public bool IsPlayingStageTitle
    {
        get
        {
            // A missing or disposed title controller counts as not playing, so a caller waiting on
            // this property sees false.
            if (null == m_stageTitleController)
            {
                return false;
            }

            return m_stageTitleController.IsPlaying;
        }
    }

    /// <summary>
    /// 「GOGOベルモンド！」を飛ばす
    /// </summary>
    public void SkipPlayingStageTitle()
    {
        if (null == m_stageTitleController)
        {
            return;
        }

        m_stageTitleController.SkipPlaying();
    }

    /// <summary>
    /// キャラ固有の掛け声を表示
    /// </summary>
    public void PlayTelop(UXBTelopController.AnimType _eAnimType, Action _onCompleteAction)
    {
        // The anim type selects which Animator branch plays. The telop controller refuses the call
        // while an earlier action is still pending.
        m_telopController?.PlayWithOnCompleteAction(_eAnimType, _onCompleteAction);
    }

    /// <summary>
    /// キャラ固有の掛け声を表示中
    /// </summary>
    public bool IsPlayingTelop
    {
        get
        {
            if (null == m_telopController)
            {
                return false;
            }

            return m_telopController.IsPlaying;
        }
    }

    /// <summary>
    /// 宝箱取得時に出現した獲得アイテム紹介ダイアログ表示中か
    /// </summary>
    public bool IsTreasureDialogOpen
    {
        get
        {
            if (null == m_treasureBoxDialog)
            {
                return false;
            }

            return m_treasureBoxDialog.IsOpen;
        }
    }

    /// <summary>
    /// 宝箱取得時に出現する獲得アイテム紹介ダイアログを表示する
    /// </summary>
    public UXBTreasureDialog ShowTreasureDialog(DataTableTreasureBox.ID _eTreasureBoxID, Action<System.Object> _onClosedCallback = null)
    {
        UXBTreasureDialog dialog = m_treasureBoxDialog;
        // When no dialog exists, nothing is shown and null is returned, so the caller must check
        // the result before using it.
        if (null == dialog)
        {
            return null;
        }

        dialog.Show(_eTreasureBoxID, _onClosedCallback);

        return dialog;
    }

    /// <summary>
    /// 時間制限チャレンジのミッションの残り時間。仕様として秒未満は切り捨て
    /// </summary>
    public static int ConvertRawRemainingMissionTimeToSecs(float _fRawRemainingMissionTime)
    {
        // 残り時間
        // 仕様として秒未満は切り捨て
        return (int) _fRawRemainingMissionTime;
    }

    public RawImage ResultBGRawImage
    {
        get
        {
            // This is null after the result controller has been disposed.
            return m_resultUIController?.BGRawImage;
        }
    }

    /// <summary>
    /// Only the HUD, the photo-mode panel and the result UI are refreshed; the other children are
    /// not touched.
    /// </summary>
    public void RequestKeySpriteRefresh()
    {
        m_inGameUIController?.RequestKeySpriteRefresh();
        m_photoModeEditPanel?.RequestKeySpriteRefresh();
        m_resultUIController?.RequestKeySpriteRefresh();
    }

    /// <summary>
    /// Create must be called explicitly. OnCreate then keeps the object hidden until the async init
    /// finishes.
    /// </summary>
    protected override bool RunCreateOnAwake { get { return false; } }

    /// <summary>
    /// This is static so other code can await the same readiness. It waits in sequence: first until
    /// GameFrame reports its instance created, then until it reports all ready, each condition
    /// polled once per frame.
    /// </summary>
    public static async UniTask AsyncInitPreconditions()
    {
        //GameFrameのインスタンスが自動で作成されてCreateメソッドが呼ばれたか
        await UniTask.WaitUntil(() => { return GameFrame.IsCreateInstance(); });
        //GameFrameのインスタンスが作成完了したか
        await UniTask.WaitUntil(() => { return GameFrame.IsAllReady(); });
    }

    /// <summary>
    /// 本オブジェクトを生成
    /// </summary>
    protected override void OnCreate()
    {
        base.OnCreate();

        //表示を一旦オフ。Createで切り替わる
        IsActiveAll = false;
    }

    protected override Func<System.Threading.CancellationToken, UniTask> AsyncInitFunc
    {
        get
        {
            return async (_cancellationToken) =>
            {
                // Waiting first means the cartridge instances used below are only looked up after
                // GameFrame reports ready.
                await AsyncInitPreconditions();
                // Applies the persistent UI's font override to every text under this transform
                // before the children are created.
                CartridgeBase<PersistentUIControllerGF>.Instance.FontLanguageController.RequestApplyFontOverrideToHierarchySection(transform);

                //Canvasからモード項目への参照を取得
                m_canvas = GetComponent<Canvas>();

                // The input cartridge is only handed to the result UI.
                var gfcInput = CartridgeBase<GFCInput>.Instance;

                //GameManagerのキャッシュ
                m_gameManager = CartridgeBase<GameManager>.Instance;

                DataTableMission.ID ePlayMissionID = CartridgeBase<GameManager>.Instance.PlayMissionID;
                // A NONE mission is replaced by MISSION_0001 with a warning, so the stage title
                // always gets a concrete mission to look up. Only the stage title receives this
                // ID.
                if (DataTableMission.ID.NONE == ePlayMissionID)
                {
                    ePlayMissionID = DataTableMission.ID.MISSION_0001;
                    Debug.LogWarning(string.Format("GameManager.Instance.PlayMissionIDはNONEのために参照ePlayMissionIDを強制的に{0}にした！", ePlayMissionID));
                }
                //WorldObjectsのキャッシュ
                m_worldObjects = CartridgeBase<WorldObjects>.Instance;

                // bzk_0018720_通信遅延時タップで操作開始
                // ゲーム進行系のコントローラーのタスクを実行
                m_inGameUIController.Create(m_gameManager, m_worldObjects);
                // The cut-in receives the HUD controller, so its Create is called after the HUD's.
                m_loyaltySkillCutInController.Create(m_gameManager, m_inGameUIController);
                // The pause menu and the options panel both receive this root controller.
                m_pauseUIController.Create(this);
                m_photoModeEditPanel.Create();
                m_optionsListPanel.Create(this);
                m_resultUIController.Create(m_gameManager, gfcInput);
                m_resultCameraFinder.Create();
                m_stageTitleController.Create(ePlayMissionID);
                m_telopController.Create();
                m_treasureBoxDialog.Create();

                // bzk_0018720_通信遅延時タップで操作開始
                //ゲーム進行で使うコントローラー系の起動待ち
                await UniTask.WaitUntil(() => { return m_inGameUIController.IsCreated; });

                //ポーズメニューの起動待ち
                await UniTask.WaitUntil(() => { return m_pauseUIController.IsCreated; });

                // Only the HUD, pause menu, options panel, telop and treasure dialog are polled
                // for IsCreated. The cut-in, photo-mode panel, result UI, result camera and stage
                // title are not awaited here.
                await UniTask.WaitUntil(() => { return m_optionsListPanel.IsCreated; });

                await UniTask.WaitUntil(() => { return m_telopController.IsCreated; });
                await UniTask.WaitUntil(() => { return m_treasureBoxDialog.IsCreated; });

                //初期値のモードをゲーム中にする
                //表示フラグは変更がなくても表示幅のリフレッシュ的な意味で必要（さもないとGO表示が見切れる）
                m_eGameMode = GameMode.InGame;
                // This is called directly rather than through SetGameMode. SetGameMode's same-mode
                // check would return early, because the field already defaults to InGame.
                ReflectGameMode();

                //表示を有効化
                IsActiveAll = true;
            };
        }
    }

    protected override void DoDispose()
    {
        // Children are disposed in reverse of their creation order, and each one is null-checked
        // so a repeated DoDispose skips it. The fields are nulled so the null-guarded properties
        // above return false or null afterwards.
        if (null != m_treasureBoxDialog)
        {
            m_treasureBoxDialog.Dispose();
            m_treasureBoxDialog = null;
        }
        if (null != m_telopController)
        {
            m_telopController.Dispose();
            m_telopController = null;
        }
        if (null != m_stageTitleController)
        {
            m_stageTitleController.Dispose();
            m_stageTitleController = null;
        }
        if (null != m_resultUIController)
        {
            m_resultUIController.Dispose();
            m_resultUIController = null;
        }
        if (null != m_resultCameraFinder)
        {
            m_resultCameraFinder.Dispose();
            m_resultCameraFinder = null;
        }
        if (null != m_optionsListPanel)
        {
            m_optionsListPanel.Dispose();
            m_optionsListPanel = null;
        }
        if (null != m_photoModeEditPanel)
        {
            m_photoModeEditPanel.Dispose();
            m_photoModeEditPanel = null;
        }
        if (null != m_pauseUIController)
        {
            m_pauseUIController.Dispose();
            m_pauseUIController = null;
        }
        if (null != m_loyaltySkillCutInController)
        {
            m_loyaltySkillCutInController.Dispose();
            m_loyaltySkillCutInController = null;
        }
        if (null != m_inGameUIController)
        {
            m_inGameUIController.Dispose();
            m_inGameUIController = null;
        }

        // The cached cartridge instances are only dropped here, not disposed.
        m_gameManager = null;
        m_worldObjects = null;

        m_canvas = null;

        // Base teardown runs last, after every child is gone.
        base.DoDispose();
    }
}
