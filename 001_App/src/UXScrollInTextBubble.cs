/*
 * A character speech bubble played as a chain of tweens: bubble fade in, bubble scale up, text
 * fade in, showing, and then the same steps in reverse. Show prepares the visuals, activates the
 * object and starts the first fade. From then on, each ejectable's TweenCompleteEvent, hooked up
 * in DoOnCreate, advances m_nUsageState and starts the next tween. m_isInUseChangedEvent fires
 * true in Show, and false once the final fade out has deactivated the object. CancelUsage and
 * EndShowingText start the outgoing chain from whichever stage is running. Subclasses hook into
 * this through OnShow and DoOnInComplete.
 */
using App;
using static CommonEvents;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フキダシとテキストを順に出現させるキャラクター吹き出しコンポーネント。
/// </summary>
public class UXScrollInTextBubble : UXBaseTextBubble
{
    //--------------------------------------------------------------------------------
    // メンバ変数.
    //--------------------------------------------------------------------------------

    /// <summary>
    /// 表示策専用.
    /// </summary>
    [SerializeField] UXEjectableRectTransform m_bubbleFadeEjectable;

    /// <summary>
    /// 表示策専用.
    /// </summary>
    [SerializeField] UXEjectableRectTransform m_bubbleScaleEjectable;

    /// <summary>
    /// 表示策専用.
    /// </summary>
    [SerializeField] UXEjectableRectTransform m_textFadeEjectable;

    /// <summary>
    /// サイズ調整用ベクター。
    /// </summary>
    Vector2 m_vBubbleImageTargetSizeDelta = Vector2.zero;

    // メンバ変数 終了.
    //--------------------------------------------------------------------------------

    /// <summary>
    /// 使用状態変化イベント。
    /// </summary>
    protected CommonEvents.BoolChangedEvent m_isInUseChangedEvent = new BoolChangedEvent();

    /// <summary>
    /// 使用状態。
    /// </summary>
    protected int m_nUsageState = eUsageState.Unused;

    /// <summary>
    /// Passes 0.5 to the base class's bubble size calculation; UXSpeechBubbleController overrides
    /// it with 0.
    /// </summary>
    protected override float CalcBubbleImageSizeVariableFontSizeDelta { get { return 0.5f; } }

    #region State for m_usageState
    /// <summary>
    /// 使用状態。
    /// </summary>
    protected static class eUsageState
    {
        /// <summary>
        /// The values follow the order in which the stages run. Unused means the object is
        /// inactive.
        /// </summary>
        public const int Unused             = -1;

        public const int BubbleFadingIn     = 0;
        public const int BubbleScalingIn    = 1;
        public const int TextFadingIn       = 2;

        public const int Showing            = 3;

        public const int TextFadingOut      = 4;
        public const int BubbleScalingOut   = 5;
        public const int BubbleFadingOut    = 6;

        public const int Count              = 7;

    }
    #endregion // State for m_usageState
    #region Bubble scaling
    /// <summary>
    /// フキダシを出現させるときに使用。 => 上へ拡張。
    /// </summary>
    /// <param name="_bIn"></param>
    void BubbleScale(bool _bIn)
    {
        if (_bIn)
        {
            // 上に大きくなって出現.
            m_bubbleScaleEjectable.InTween.InstanceData.DynamicVector2A = m_vBubbleImageTargetSizeDelta;
            m_bubbleScaleEjectable.Show(true);
        }
        else
        {
            // 小さくなって消える。
            m_bubbleScaleEjectable.OutTween.InstanceData.DynamicVector2A = m_vBubbleImageInitialSizeDelta;
            m_bubbleScaleEjectable.Show(false);
        }
    }

    #endregion // Bubble scaling

    #region Interface for External

    /// <summary>
    /// 使っているかどうか。
    /// </summary>
    public bool IsInUse
    {
        get
        {
            return gameObject.activeInHierarchy;
        }
    }

    /// <summary>
    /// 状態変化イベント。
    /// </summary>
    public CommonEvents.BoolChangedEvent IsInUseChangedEvent
    {
        get { return m_isInUseChangedEvent; }
    }

    /// <summary>
    /// 使用中断。
    /// </summary>
    public virtual void CancelUsage()
    {
        // The state is not changed here. Each incoming stage reverses its own tween, and the false
        // branch of its completion handler carries the outgoing chain on. Example: cancelling
        // during TextFadingIn leads to text fade out, then scale down, then bubble fade out, then
        // Unused. Outgoing states and Unused do nothing.
        switch (m_nUsageState)
        {
            case eUsageState.BubbleFadingIn:
                // フェードアウトさせる。
                m_bubbleFadeEjectable.Show(false);
                break;

            case eUsageState.BubbleScalingIn:
                BubbleScale(false);
                break;

            case eUsageState.TextFadingIn:
                m_textFadeEjectable.Show(false);
                break;

            case eUsageState.Showing:
                EndShowingText();
                break;
        }
    }

    /// <summary>
    /// 表示。
    /// </summary>
    public void Show(DataTableText.ID _eTextID)
    {
        Show(_eTextID.GetLocalizedText());
    }

    /// <summary>
    /// 表示。
    /// </summary>
    public void Show(string _sText)
    {
        // Bubble size, alpha and text are reset before activation, so the first visible frame
        // shows nothing from an earlier use.
        m_bubbleImage.rectTransform.sizeDelta = m_vBubbleImageInitialSizeDelta;
        m_bubbleImage.SetAlpha(0.0f);
        m_text.enabled = false;

        gameObject.SetActive(true);

        m_text.text = _sText;
        // The text stays disabled until the scale stage completes; OnBubbleScaleComplete enables
        // it.
        m_text.enabled = false;                        // テキスト本体を消しておく

        // フキダシを文字数に応じてサイズを求める
        m_vBubbleImageTargetSizeDelta = CalcBubbleImageSizeDeltaForString(_sText);
        // During the fade the bubble is a square with sides equal to the target height. Example: a
        // target of (300, 80) fades in at 80x80 and then scales to 300x80.
        m_bubbleImage.rectTransform.sizeDelta
            = new Vector2(m_vBubbleImageTargetSizeDelta.y, m_vBubbleImageTargetSizeDelta.y);
        m_bubbleFadeEjectable.Show(true);

        m_nUsageState = eUsageState.BubbleFadingIn;

        // Show does not check the current state, so calling it while in use restarts at
        // BubbleFadingIn and fires true again.
        m_isInUseChangedEvent.Invoke(true);

        OnShow();
    }
    protected virtual void OnShow() { }

    /// <summary>
    /// トランジションをリセットする。
    /// </summary>
    public void ResetTransitions()
    {
        m_bubbleFadeEjectable.ResetTransitions();
        m_bubbleScaleEjectable.ResetTransitions();
        m_textFadeEjectable.ResetTransitions();
    }

    /// <summary>
    /// UXEjectableRectTransformのDoTweenキャッシュを行う。
    /// </summary>
    public void CacheTweenReferences()
    {
        m_bubbleFadeEjectable.CacheTweenReferences();
        m_bubbleScaleEjectable.CacheTweenReferences();
        m_textFadeEjectable.CacheTweenReferences();
    }

    #endregion // Interface for External

    #region Other private members
    /// <summary>
    /// バブルのフェードが終わった.
    /// </summary>
    void OnBubbleFadeComplete(bool _bShow)
    {
        if (_bShow) {
            // フェードインして現れた、次はサイズを調整。
            BubbleScale(true);
            // The state moves to the next stage only after that stage's tween has been started.
            m_nUsageState = eUsageState.BubbleScalingIn;
        }
        else
        {
            // フェードアウトして消えた
            gameObject.SetActive(false);

            m_nUsageState = eUsageState.Unused;

            m_isInUseChangedEvent.Invoke(false);
        }
    }

    /// <summary>
    /// バブルのスケーリングが終わった.
    /// </summary>
    void OnBubbleScaleComplete(bool _bShow)
    {
        if (_bShow)
        {
            // 拡大して現れた、次はテキストのフェードを開始。
            m_text.SetAlpha(0.0f);
            // Alpha is set to 0 before enabling, so the text does not flash fully opaque before
            // its fade starts.
            m_text.enabled = true;
            m_textFadeEjectable.Show(true);
            m_nUsageState = eUsageState.TextFadingIn;
        }
        else
        {
            // 縮小した、次はフキダシのフェードアウト
            m_bubbleFadeEjectable.Show(false);
            m_nUsageState = eUsageState.BubbleFadingOut;
        }
    }

    /// <summary>
    /// テキストのフェードが終わった.
    /// </summary>
    void OnTextFadeComplete(bool _bShow)
    {
        if (_bShow)
        {
            // テキストが出現、待機へ
            m_nUsageState = eUsageState.Showing;

            // The hook runs after the state becomes Showing, so a subclass can end the display
            // from inside it.
            DoOnInComplete();
        }
        else
        {
            // テキストが消えた
            m_text.enabled = false;           // テキストを消す

            // フキダシを本来のサイズに戻す
            BubbleScale(false);

            m_nUsageState = eUsageState.BubbleScalingOut;
        }
    }
    protected virtual void DoOnInComplete() { }

    /// <summary>
    /// テキスト表示終了させる。
    /// </summary>
    public void EndShowingText()
    {
        // Calls made while the bubble is still transitioning in are ignored here; CancelUsage
        // handles those stages.
        if (eUsageState.Showing == m_nUsageState)
        {
            m_textFadeEjectable.Show(false);
            m_nUsageState = eUsageState.TextFadingOut;
        }
    }

    #endregion // Other private members

    #region UXComponentBase methods
    /// <summary>
    /// 生成時処理。
    /// </summary>
    protected override void DoOnCreate()
    {
        // レイアウトを確定させる。
        Canvas.ForceUpdateCanvases();

        m_bubbleFadeEjectable.TweenCompleteEvent.AddListener(OnBubbleFadeComplete);
        // The scale tween updates in LateUpdate.
        m_bubbleScaleEjectable.updateType = UpdateType.Late;
        m_bubbleScaleEjectable.TweenCompleteEvent.AddListener(OnBubbleScaleComplete);
        m_textFadeEjectable.TweenCompleteEvent.AddListener(OnTextFadeComplete);

        // 殺しておく
        gameObject.SetActive(false);
    }
    #endregion // UXComponentBase methods

    /// <summary>
    /// 破棄実行時処理。
    /// </summary>
    protected override void DoDispose()
    {
        base.DoDispose();
        
        // Ejectableを破棄。
        if (null != m_bubbleFadeEjectable)
        {
            m_bubbleFadeEjectable.Dispose();
            m_bubbleFadeEjectable = null;
        }

        // Ejectableを破棄。
        if (null != m_bubbleScaleEjectable)
        {
            m_bubbleScaleEjectable.Dispose();
            m_bubbleScaleEjectable = null;
        }

        // Ejectableを破棄。
        if (null != m_textFadeEjectable)
        {
            m_textFadeEjectable.Dispose();
            m_textFadeEjectable = null;
        }

        // 外部公開イベント回収。
        if (null != m_isInUseChangedEvent)
        {
            // All external listeners are removed before the event reference is cleared.
            m_isInUseChangedEvent.RemoveAllListeners();
            m_isInUseChangedEvent = null;
        }
    }
}
