
/// <summary>
/// スピーチバブル(ゲームで使用するキャラクターのセリフ吹き出し)を制御するコンポーネント。
/// </summary>
public class UXSpeechBubbleController : UXScrollInTextBubble
{
    // メンバ変数.
    bool m_bRequestedEnd;

    /// <summary>
    /// Replaces the 0.5 from UXScrollInTextBubble with 0.
    /// </summary>
    protected override float CalcBubbleImageSizeVariableFontSizeDelta { get { return 0.0f; } }

    protected override int CalcBubbleImageSizeFixedFontSizeCharacterCountDelta { get { return 1; } }

    /// <summary>
    /// 表示終了を要求する。
    /// </summary>
    void EndShowWait()
    {
        // The flag is set before EndShowingText. If the text is still fading in, that call does
        // nothing, and DoOnInComplete ends the display once Showing is reached.
        m_bRequestedEnd = true;
        EndShowingText();
    }

    /// <summary>
    /// 終了処理実行イベント登録処理。
    /// </summary>
    public void RegisterEndEvent(CommonEvents.BasicEvent _endEvent)
    {
        // The listener is added here and is not removed in this class.
        _endEvent.AddListener(EndShowWait);
    }

    /// <summary>
    /// スピーチが終わったよのフラグを取る。
    /// </summary>
    void CancelRequestedEnd()
    {
        m_bRequestedEnd = false;
    }

    protected override void OnShow()
    {
        base.OnShow();
        // The request is cleared on every Show, so an end request left from an earlier line cannot
        // end the new one.
        CancelRequestedEnd();
    }

    /// <summary>
    /// 使用中断。
    /// </summary>
    public override void CancelUsage()
    {
        if (eUsageState.Showing == m_nUsageState)
        {
            EndShowWait();
        }
        else
        {
            base.CancelUsage();
        }
    }

    protected override void DoOnInComplete()
    {
        if (m_bRequestedEnd)
        {
            // At this point the state is Showing, so CancelUsage goes through EndShowWait.
            CancelUsage();
        }
    }
}
