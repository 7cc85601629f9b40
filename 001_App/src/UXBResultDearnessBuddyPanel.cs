/*
 * Shows one buddy's affection gain on the result screen as a gauge, a "progress/span" text, a
 * "+added" text and a level number. OnCreate prepares the child UX parts and leaves the Animator
 * off. InitDisplay reads old and current affection from ParameterPlayerBasic, draws the starting
 * state and builds a TimedTask. StartLerpGauge runs that task: progress callbacks fill the gauge
 * and roll over levels, and completion writes the final affection and level back and raises
 * OnCompleteEvent. ForceComplete jumps to that same final state, so InitDisplay must run before
 * either of them.
 */
using Rensaren.GameFrame;
using UnityEngine;
using App;

/// <summary>
/// リザルト画面で使用する、Buddy一人分の仲良し度を表示するUXクラス.
/// </summary>
public class UXBResultDearnessBuddyPanel : UXFormattedAnimator
{
    /// <summary>ゲージアニメーションにかかる時間</summary>
    private const float LERP_GAUGE_TIME = 1.5f;
    /// <summary>ゲージアニメーションの時間に影響する除数</summary>
    private const float LERP_GAUGE_TIME_DIVISION = 0.5f;
    /// <summary>仲良し度のテキスト</summary>
    private const string TOTAL_DEARNESS_FORMAT = "{0,5:D}/{1,5:D}";
    /// <summary>加算仲良し度のテキスト</summary>
    private const string ADD_DEARNESS_FORMAT = "+{0,5:D}";

    [SerializeField]
    private UXFormattedImage m_dearnessGaugeImage;
    [SerializeField]
    private UXFormattedText m_totalAffectionText;
    [SerializeField]
    private UXFormattedText m_additionalAffectionText;
    [SerializeField]
    private UXFormattedText m_affectionLevelText;

    /// <summary>
    /// Player data shared with the caller; InitDisplay stores it and OnCompleteLerpGauge writes the
    /// final affection and level back into it.
    /// </summary>
    private App.ParameterPlayerBasic m_parameterPlayerBasic = null;

    /// <summary>
    /// Built anew by each InitDisplay call, so StartLerpGauge and ForceComplete need InitDisplay to
    /// have run first.
    /// </summary>
    private TimedTask m_lerpGaugeTimer;

    private int m_affectionLevelValue = 0;
    /// <summary>
    /// Affection still to be animated; OnLerpGauge subtracts the part consumed by each level-up
    /// below the top.
    /// </summary>
    private int m_additionalAffectionValue = 0;
    /// <summary>
    /// Clamped end value of the animation; it is also the value that gets saved.
    /// </summary>
    private int m_currentAffectionValue = 0;
    /// <summary>アニメーションの開始地点となる、仲良し度の値</summary>
    private int m_oldAffectionValue = 0;
    /// <summary>仲良しLvに到達する際に必要だった仲良し度の値</summary>
    private int m_currentLevelNeedValue = 0;
    /// <summary>次のレベルに到達するまでに必要な仲良し度</summary>
    private int m_nexthopTargetValue = 0;

    /// <summary>
    /// 仲良し度ゲージが完了した際に呼びたい処理を登録する
    /// ゲージが完了したらイベントを発火させる
    /// </summary>
    private UnityEngine.Events.UnityEvent m_onCompleteEvent = new UnityEngine.Events.UnityEvent();
    /// <summary>ゲージが完了した際に呼びたい処理を登録する</summary>
    public UnityEngine.Events.UnityEvent OnCompleteEvent { get { return m_onCompleteEvent; } }

    /// <summary>仲良し度が最大になっているかどうか</summary>
    public bool IsMaxLevel { get; private set; }
    /// <summary>仲良し度ゲージをアニメーションさせるかどうか</summary>
    public bool IsAddAffection { get { return 0 < m_additionalAffectionValue; } }

    /// <summary>このパネルが表すバディ</summary>
    private App.BuddyType m_panelBuddyType = App.BuddyType.NONE;

    /// <summary>
    /// オーバーライド
    /// </summary>
    protected override void OnCreate()
    {
        base.OnCreate();

        // CacheReferences fills Animator when it is not yet set, so the line below can switch it
        // off.
        if (this.Animator == null)
        {
            CacheReferences();
        }

        // 開始時は、ゲージアニメーションのみ即座に完了させておきたいので、開始前は動かさない
        this.Animator.enabled = false;

        m_dearnessGaugeImage.Create();
        m_totalAffectionText.Create();
        m_additionalAffectionText.Create();
        m_affectionLevelText.Create();
    }

    /// <summary>
    /// 各種表示に必要なデータの初期値を入力し、表示もすぐに変更する
    /// </summary>
    /// <param name="buddyType">このパネルが表すバディ</param>
    /// <param name="parameterPlayerBasic">本来プレイヤーが持っている値</param>
    public void InitDisplay(App.BuddyType buddyType, App.ParameterPlayerBasic parameterPlayerBasic)
    {
        m_panelBuddyType = buddyType;

        m_parameterPlayerBasic = parameterPlayerBasic;

        // Old and current values are both clamped to the top level's threshold, so any surplus
        // past it is neither shown, animated nor saved.
        var affectionMax = m_parameterPlayerBasic.GetAffectionLevelMax();
        var affectionMaxValue = m_parameterPlayerBasic.GetAffectionLevelValue(affectionMax);
        m_oldAffectionValue = m_parameterPlayerBasic.GetAffectionOld(buddyType);
        if (m_oldAffectionValue > affectionMaxValue)
        {
            m_oldAffectionValue = affectionMaxValue;
        }
        m_currentAffectionValue = m_parameterPlayerBasic.GetAffection(buddyType);
        if (m_currentAffectionValue > affectionMaxValue)
        {
            m_currentAffectionValue = affectionMaxValue;
        }

        // Zero here makes IsAddAffection false.
        m_additionalAffectionValue = m_currentAffectionValue - m_oldAffectionValue;

        m_affectionLevelValue = m_parameterPlayerBasic.GetAffectionLevel(buddyType);

        // Cumulative threshold of the current level; gauge and text show affection minus this
        // value against the level's span.
        m_currentLevelNeedValue = m_parameterPlayerBasic.GetAffectionLevelValue(m_affectionLevelValue);

        if (m_affectionLevelValue >= affectionMax)
        {
            IsMaxLevel = true;
            // The top level has no next threshold, so the previous span is reused as the width and
            // the start value is pushed one span up. For example, thresholds 800 and 1000 with old
            // 1000 give width 200 and old 1200, so the text reads 200/200 and the gauge is full.
            m_nexthopTargetValue = (m_currentLevelNeedValue - m_parameterPlayerBasic.GetAffectionLevelValue(m_affectionLevelValue - 1));
            // 本来Displayを参照してはいけないけどMaxLevelの時は工夫してある
            m_oldAffectionValue += m_nexthopTargetValue;
        }
        else
        {
            IsMaxLevel = false;
            // Below the top, the width is the gap between this level's threshold and the next
            // one's; for example, 100 and 150 give 50.
            m_nexthopTargetValue = (m_parameterPlayerBasic.GetAffectionLevelValue(m_affectionLevelValue + 1) - m_currentLevelNeedValue);
        }

        m_totalAffectionText.SetTextBasic(string.Format(TOTAL_DEARNESS_FORMAT, (m_oldAffectionValue - m_currentLevelNeedValue), m_nexthopTargetValue));
        m_additionalAffectionText.SetTextFormatted(ADD_DEARNESS_FORMAT, m_additionalAffectionValue);
        m_affectionLevelText.SetTextUnformattedInt(m_affectionLevelValue);
        m_dearnessGaugeImage.Image.fillAmount = (float)(m_oldAffectionValue - m_currentLevelNeedValue) / m_nexthopTargetValue;

        // アニメーションさせる時間の割合を求める(0.2～0.6の間に加算割合が収まるようにして計算)
        float divisionRatio = CalcDivisionRatio((m_nexthopTargetValue - m_oldAffectionValue < m_additionalAffectionValue ? m_nexthopTargetValue - m_oldAffectionValue : m_additionalAffectionValue), m_nexthopTargetValue);
        // The duration runs from 1.0 s at ratio 0 up to 1.5 s at ratio 1; for example, ratio 0.5
        // gives 1.5 - 0.5 * 0.5 = 1.25 s.
        m_lerpGaugeTimer = new TimedTask(LERP_GAUGE_TIME - LERP_GAUGE_TIME_DIVISION * (1 - divisionRatio));
        // Progress drives OnLerpGauge and completion drives OnCompleteLerpGauge; ForceComplete
        // removes both listeners.
        m_lerpGaugeTimer.OnRefreshTimerProgressEvent.AddListener(OnLerpGauge);
        m_lerpGaugeTimer.OnCompleteEvent.AddListener(OnCompleteLerpGauge);
    }

    /// <summary>
    /// 仲良し度ゲージのアニメーションを実行する
    /// </summary>
    public void StartLerpGauge()
    {
        m_lerpGaugeTimer.RestartExec();
    }

    /// <summary>
    /// 仲良し度ゲージのアニメーション・再生中のループ処理
    /// </summary>
    /// <param name="timerProgress">アニメーション進行度</param>
    private void OnLerpGauge(float timerProgress)
    {
        // 次のレベルに行くまでになるべく多くアニメーションさせるために、アニメーションで加算させるべき値を求める
        int addTotalDearnessValue = (m_currentLevelNeedValue + m_nexthopTargetValue) > (m_oldAffectionValue + m_additionalAffectionValue) ? m_additionalAffectionValue : (m_currentLevelNeedValue + m_nexthopTargetValue) - m_oldAffectionValue;

        // 進行度に応じたゲージの長さを求める
        float amount = (float)((m_oldAffectionValue - m_currentLevelNeedValue) + (addTotalDearnessValue * timerProgress)) / m_nexthopTargetValue;

        // Example with threshold 100, width 50, old 120 and added 60: the level ends at 150,
        // before 180, so only 30 is animated in this pass. At progress 1 the fill is (20 + 30) /
        // 50 = 1, which enters the level-up loop below.
        m_dearnessGaugeImage.Image.fillAmount = amount;

        m_totalAffectionText.SetTextBasic(string.Format(TOTAL_DEARNESS_FORMAT, (int)((m_oldAffectionValue - m_currentLevelNeedValue) + (addTotalDearnessValue * timerProgress)), m_nexthopTargetValue));

        // 次のレベルに到達した場合はレベルを進める
        while (1 <= amount)
        {
            // 仲良し度ゲージアニメーションが完了しているのであればアニメーションさせる
            if (Animator.enabled)
            {
                // OnCreate left the Animator disabled, so the first level-up only enables it, and
                // later ones replay the level-up state from its start on layer 0.
                Animator.Play("ui_anm_result_dearness_chr_pannel_levelup", 0, 0.0f);
            }
            else
            {
                Animator.enabled = true;
            }

            CartridgeBase<App.Core.SoundPlayerGF>.Instance.PlaySEFromTableID(App.DataTableSE.ID.SE_RESULT_DEARNESS_UP);

            m_affectionLevelValue++;
            m_affectionLevelText.SetTextUnformattedInt(m_affectionLevelValue);
            // The threshold moves up by one span, so the new level's gauge starts from zero.
            m_currentLevelNeedValue += m_nexthopTargetValue;
            if (m_affectionLevelValue >= m_parameterPlayerBasic.GetAffectionLevelMax())
            {
                IsMaxLevel = true;
                m_nexthopTargetValue = (m_currentLevelNeedValue - m_parameterPlayerBasic.GetAffectionLevelValue(m_affectionLevelValue - 1));
                // 本来Displayを参照してはいけないけどMaxLevelの時は工夫してある
                m_oldAffectionValue += m_nexthopTargetValue;
                // At the top level the loop ends here without restarting the timer and without
                // reducing the pending addition.
                return;
            }
            else
            {
                // 加算分を現在の仲良し度に反映させる
                m_additionalAffectionValue -= addTotalDearnessValue;
                m_oldAffectionValue += addTotalDearnessValue;
                m_nexthopTargetValue = (m_parameterPlayerBasic.GetAffectionLevelValue(m_affectionLevelValue + 1) - m_currentLevelNeedValue);
                // Continuing the example, added becomes 30 and old and threshold both become 150,
                // so the recomputed fill is (0 - 30) / width, which is below 1 and stops the loop.
                amount = (float)((m_oldAffectionValue - m_currentLevelNeedValue) - addTotalDearnessValue) / m_nexthopTargetValue;
            }
            if (Animator == null)
            {
                CacheReferences();
            }

            // 再度アニメーションを作り直す
            m_lerpGaugeTimer.ReplaceTimerDuration(CalcDivisionRatio(m_additionalAffectionValue, m_nexthopTargetValue));
            // The timer restarts from zero, so the next progress callbacks animate the remaining
            // addition inside the new level.
            m_lerpGaugeTimer.RestartExec();
        }
    }

    /// <summary>
    /// 仲良し度ゲージが完了した時の処理
    /// </summary>
    private void OnCompleteLerpGauge()
    {
        // The fill is current affection past the reached threshold over the width; for example,
        // 170 with threshold 150 and width 100 gives 0.2.
        var diffOldAndCurrent = m_currentAffectionValue - m_currentLevelNeedValue;

        float fillAmount = (float)diffOldAndCurrent / m_nexthopTargetValue;

        if (IsMaxLevel)
        {
            diffOldAndCurrent = m_nexthopTargetValue;
            // 最高レベルの時は常にゲージが最大になるようにしてある
            fillAmount = 1;
        }

        m_dearnessGaugeImage.Image.fillAmount = fillAmount;
        m_totalAffectionText.SetTextBasic(string.Format(TOTAL_DEARNESS_FORMAT, diffOldAndCurrent, m_nexthopTargetValue));
        m_affectionLevelText.SetTextUnformattedInt(m_affectionLevelValue);

        // アニメーションが完了した時点で値を設定する。
        m_parameterPlayerBasic.SetAffection(m_panelBuddyType, m_currentAffectionValue);
        // Values are saved before OnCompleteEvent fires, so listeners already see the updated
        // affection and level.
        m_parameterPlayerBasic.SetAffectionLevel(m_panelBuddyType, m_parameterPlayerBasic.CalculateAffectionLevel(m_currentAffectionValue));

        m_onCompleteEvent?.Invoke();
    }

    /// <summary>
    /// 仲良し度ゲージのアニメーションを即座に完了させる
    /// </summary>
    public void ForceComplete()
    {
        // Returns when the timer is not running, so a gauge that never started or has already
        // finished is left as is and raises no second completion.
        if (!m_lerpGaugeTimer.IsRunning)
        {
            return;
        }

        // Level, threshold and width are recomputed from the final affection rather than from
        // mid-animation values, so the final display does not depend on how far the animation got.
        m_affectionLevelValue = m_parameterPlayerBasic.CalculateAffectionLevel(m_currentAffectionValue);
        m_currentLevelNeedValue = m_parameterPlayerBasic.GetAffectionLevelValue(m_affectionLevelValue);
        if (m_affectionLevelValue >= m_parameterPlayerBasic.GetAffectionLevelMax())
        {
            IsMaxLevel = true;
            m_nexthopTargetValue = (m_currentLevelNeedValue - m_parameterPlayerBasic.GetAffectionLevelValue(m_affectionLevelValue - 1));
        }
        else
        {
            m_nexthopTargetValue = (m_parameterPlayerBasic.GetAffectionLevelValue(m_affectionLevelValue + 1) - m_currentLevelNeedValue);
        }
        OnCompleteLerpGauge();

        // Listeners are removed before ForceCompleteExec, so whatever that call raises reaches
        // neither OnLerpGauge nor OnCompleteLerpGauge, and saving and the completion event happen
        // only once, through the call above.
        m_lerpGaugeTimer.OnRefreshTimerProgressEvent.RemoveAllListeners();
        m_lerpGaugeTimer.OnCompleteEvent.RemoveAllListeners();
        m_lerpGaugeTimer.ForceCompleteExec();
    }

    /// <summary>
    /// タイマーロック処理終了までにかかる時間を調整する為の計算を行う
    /// </summary>
    /// <param name="add">追加の仲良し度</param>
    /// <param name="lerpTarget">トータルの仲良し度</param>
    /// <returns>割り算結果</returns>
    private float CalcDivisionRatio(float add, float lerpTarget)
    {
        // 0.2～0.6の間に加算割合が収まるようにして計算する
        var ratio = Mathf.Clamp(add / lerpTarget, 0.0f, 1.0f);

        // Example: 40 over 100 gives 0.4, remapped to (0.4 - 0.2) / 0.4 = 0.5, which then passes
        // both checks below unchanged; 0.1 gives 0 and 0.8 gives 1.
        if (ratio < 0.6f && ratio >= 0.2f)
        {
            ratio = (ratio - 0.2f) / (0.6f - 0.2f);
        }
        // These checks read the value after any remap above, so a raw 0.5 remapped to 0.75 also
        // becomes 1, and a raw 0.25 remapped to 0.125 becomes 0.
        if (ratio >= 0.6f)
        {
            ratio = 1;
        }
        else if (ratio < 0.2f)
        {
            ratio = 0;
        }

        return ratio;
    }

    /// <summary>
    /// 解放処理
    /// </summary>
    protected override void DoDispose()
    {
        base.DoDispose();

        // Child UX parts and the timer are disposed before their references are dropped, and the
        // completion event is emptied last.
        m_dearnessGaugeImage?.Dispose();
        m_totalAffectionText?.Dispose();
        m_additionalAffectionText?.Dispose();
        m_affectionLevelText?.Dispose();

        m_lerpGaugeTimer?.Dispose();

        m_dearnessGaugeImage = null;
        m_totalAffectionText = null;
        m_additionalAffectionText = null;
        m_affectionLevelText = null;
        m_lerpGaugeTimer = null;
        m_parameterPlayerBasic = null;

        m_onCompleteEvent?.RemoveAllListeners();
        m_onCompleteEvent = null;
    }
}
