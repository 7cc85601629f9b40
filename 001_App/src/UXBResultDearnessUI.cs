/*
 * Coordinates the buddy panels on the result screen. Create wires each panel's completion to a
 * shared counter and sets up a 0.7 s delay timer. InitDisplay initializes the panels of open
 * buddies, hides the rest and recenters the row. StartLerpGauges waits out the delay and then
 * starts every active panel that is not at max level, counting max-level panels as already done.
 * When the counter reaches the number of active panels, OnCompleteEvent fires and the gauge sound
 * effect stops.
 */
using Rensaren.GameFrame;

/// <summary>
/// リザルト画面のゲージ関連処理の為のクラス
/// </summary>
public class UXBResultDearnessUI : UXFormattedComponent
{
    /// <summary>タイトルを表すデータテーブル</summary>
    [UnityEngine.SerializeField]
    private UXDataTableText m_titleText;
    /// <summary>使用メンバーの配置を調整する為のUX</summary>
    [UnityEngine.SerializeField]
    private UXElementsCentering m_buddyPanelCentering;

    /// <summary>ゲームマネージャー</summary>
    private App.Core.GameManager m_gameManager = null;

    /// <summary>セーブデータ</summary>
    private App.SaveData m_saveData = null;

    /// <summary>バディパネルのシリアライズ化</summary>
    [UnityEngine.SerializeField]
    private UXBResultDearnessBuddyPanel[] m_buddyPanels = new UXBResultDearnessBuddyPanel[(int)BuddyIndex.Max];

    /// <summary>ゲージ演出が完了したパネルの数</summary>
    private int m_completePanelCount = 0;

    /// <summary>ゲージを動かし始めるまでの待機タイマー</summary>
    private TimedTask m_delayTimer;

    /// <summary>各パネルに対応するバディの種類</summary>
    private readonly App.BuddyType[] BUDDY_TYPE_ARRAY = new App.BuddyType[] { App.BuddyType.A, App.BuddyType.B, App.BuddyType.C };

    /// <summary>
    /// GaugeLerp演出が終了した際に呼びたい処理を登録する
    /// </summary>
    private UnityEngine.Events.UnityEvent m_onCompleteEvent = new UnityEngine.Events.UnityEvent();
    /// <summary>GaugeLerp演出が終了した際に呼びたい処理を登録する</summary>
    public UnityEngine.Events.UnityEvent OnCompleteEvent { get { return m_onCompleteEvent; } }

    /// <summary>有効になっているバディのパネルの数</summary>
    private int ActiveBuddyCount
    {
        get
        {
            // Counts panels whose own GameObject is active, that is, those InitDisplay did not
            // hide; this is the target the completion counter must reach.
            int count = 0;
            foreach (var bbp in m_buddyPanels)
            {
                if (bbp.gameObject.activeSelf)
                {
                    count++;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// 各バディ枠が対応するバディの種類
    /// </summary>
    private enum BuddyIndex
    {
        BuddyA,
        BuddyB,
        BuddyC,

        /// <summary>
        /// Only Max is used here, to size the default array.
        /// </summary>
        Max
    }

    /// <summary>
    /// GaugeUI作成時
    /// </summary>
    /// <param name="_gameManager">ゲームマネージャー</param>
    /// <param name="_saveData">データ・セーブ（あらゆるデータが集約している）</param>
    public void Create(App.Core.GameManager _gameManager, App.SaveData _saveData)
    {
        m_gameManager = _gameManager;
        m_saveData = _saveData;

        // Null entries are skipped here, but the other loops over m_buddyPanels access each entry
        // without a null check.
        foreach (var i in m_buddyPanels)
        {
            if (i == null)
            {
                continue;
            }
            i.Create();
            // Each panel's completion reaches OnPanelLerpComplete, which advances the shared
            // counter.
            i.OnCompleteEvent.AddListener(OnPanelLerpComplete);
        }
        // StartLerpGauges waits on this timer before StartLerpGaugesInner runs.
        m_delayTimer = new TimedTask(0.7f);

        m_delayTimer.OnCompleteEvent.AddListener(StartLerpGaugesInner);

        m_buddyPanelCentering.Create();

        m_titleText.Create();
    }

    /// <summary>
    /// 各種表示に必要なデータの初期値を入力する
    /// </summary>
    public void InitDisplay()
    {
        // Falls back to the save data held by SaveDataOrganizer when Create received none;
        // m_gameManager has no such fallback and must come from Create.
        if (m_saveData == null)
        {
            m_saveData = CartridgeBase<App.Core.SaveDataOrganizer>.Instance.saveData;
        }
        var parameterPlayerBasic = m_saveData.playerBasic;

        foreach (var buddyType in BUDDY_TYPE_ARRAY)
        {
            if (m_gameManager.IsBuddyOpen(buddyType))
            {
                // The panel is picked by the BuddyType's integer value, so the serialized array
                // order must match those values.
                m_buddyPanels[(int)buddyType].InitDisplay(buddyType, parameterPlayerBasic);
            }
            else
            {
                // Hidden panels drop out of ActiveBuddyCount and out of the centering done next.
                m_buddyPanels[(int)buddyType].SetActive(false);
            }
        }

        m_buddyPanelCentering.AdjustCentering();
    }

    /// <summary>
    /// ゲージのGaugeLerp演出を開始する
    /// </summary>
    public void StartLerpGauges()
    {
        m_delayTimer.RestartExec();
    }

    /// <summary>
    /// ゲージのGaugeLerp演出を開始する処理本体
    /// </summary>
    public void StartLerpGaugesInner()
    {
        foreach (var panel in m_buddyPanels)
        {
            if (panel.gameObject.activeSelf)
            {
                // ゲージのアニメーションが必要なければ、完了済みとして数える
                if (panel.IsMaxLevel)
                {
                    // A max-level panel never starts its timer, so it is counted here rather than
                    // through its OnCompleteEvent.
                    m_completePanelCount++;
                }
                else
                {
                    panel.StartLerpGauge();
                }
            }
        }

        // ゲージのアニメーションが必要なプレイヤーがいなかったら、終了時イベントを実行
        if (m_completePanelCount >= ActiveBuddyCount)
        {
            // When every active panel is already at max level, the event fires at once and the
            // gauge sound effect is never started.
            m_onCompleteEvent?.Invoke();
        }
        else
        {
            // The sound effect started here is stopped in OnPanelLerpComplete once the last panel
            // finishes.
            CartridgeBase<App.Core.SoundPlayerGF>.Instance.PlaySEFromTableID(App.DataTableSE.ID.SE_RESULT_DEARNESSGAUGE_UP,
                                                                             true);
        }
    }

    /// <summary>
    /// ゲージ演出が終了した際の各パネルごとの終了処理.
    /// </summary>
    private void OnPanelLerpComplete()
    {
        m_completePanelCount++;
        // With three active panels, the third completion raises OnCompleteEvent and then stops the
        // gauge sound effect if it is playing.
        if (m_completePanelCount >= ActiveBuddyCount)
        {
            m_onCompleteEvent?.Invoke();
            if (CartridgeBase<App.Core.SoundPlayerGF>.Instance.IsPlayingSEFromTableID(App.DataTableSE.ID.SE_RESULT_DEARNESSGAUGE_UP))
            {
                CartridgeBase<App.Core.SoundPlayerGF>.Instance.StopSEFromTableID(App.DataTableSE.ID.SE_RESULT_DEARNESSGAUGE_UP);
            }
        }
    }


    /// <summary>
    /// ゲージのGaugeLerp演出を即座に完了させる
    /// </summary>
    public void ForceComplete()
    {
        foreach (var panel in m_buddyPanels)
        {
            if (panel.gameObject.activeInHierarchy)
            {
                // Panels whose timer is not running return at once, so max-level panels already
                // counted are not counted again. Running panels finish, save and raise their
                // completion, which reaches OnPanelLerpComplete.
                panel.ForceComplete();
            }
        }
    }

    /// <summary>
    /// 解放処理
    /// </summary>
    protected override void DoDispose()
    {
        base.DoDispose();

        m_titleText?.Dispose();
        m_buddyPanelCentering?.Dispose();
        m_delayTimer?.Dispose();

        m_titleText = null;
        m_buddyPanelCentering = null;
        m_delayTimer = null;

        if (m_buddyPanels != null)
        {
            foreach (var bbp in m_buddyPanels)
            {
                // Each panel is disposed before the array is dropped, and null slots are tolerated
                // here.
                bbp?.Dispose();
            }
            m_buddyPanels = null;
        }

        m_gameManager = null;
        m_saveData = null;

        m_onCompleteEvent?.RemoveAllListeners();
        m_onCompleteEvent = null;
    }
}
