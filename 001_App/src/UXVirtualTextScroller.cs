using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Virtual scroller effect for scrolling text that won't fit on screen.
/// </summary>
public class UXVirtualTextScroller : UXBaseTextScroller
{
    /// <summary>
    /// Setting this caches whether the text has a line return, appends two ideographic spaces when
    /// the text is long enough to scroll, and then runs the base post-set updates.
    /// </summary>
    public override string ScrollTextString
    {
        get
        {
            return m_sScrollTextString;
        }
        set
        {
            m_sScrollTextString = value;
            // The line-return flag is refreshed only while the option is on, so if the option is
            // off, a stale flag stays set but is never read.
            if (m_ignoreScrollForLineReturns)
                m_bTextHasLineReturn = m_sScrollTextString.Contains(c_sLineReturnCode);
            // The two full-width spaces leave a gap between the end of the text and its start when
            // it loops around. They count toward the length, so text of 15 characters ends up as
            // 17.
            if (!IgnoringScrollDueToLineReturn && CalcTextLengthRequiresScroll(m_sScrollTextString))
                m_sScrollTextString += "\u3000\u3000";
            
            DoPostSetTextUpdates();
        }
    }

    /// <summary>
    /// This reads the field and ignores the parameter, so the result always reflects the text that
    /// is currently stored.
    /// </summary>
    private bool CalcTextLengthRequiresScroll(string _sScrollTextString)
    {
        return m_sScrollTextString.Length > MaxCharCount;
    }

    private int MaxCharCount
    {
        get
        {
            return m_overrideMaxCharCount ? m_maxCharCount : DefaultMaxCharCount;
        }
    }

    private bool IgnoringScrollDueToLineReturn
    {
        get
        {
            if (!m_ignoreScrollForLineReturns)
                return false;
            if (!m_bTextHasLineReturn)
                return false;
            return true;
        }
    }

    protected override void DeltaScrollLoopStyle(float _fDeltaT)
    {
        if (!NeedsToScroll)
            return;

        // While the pause task is running, the text holds at its start before scrolling resumes.
        if (m_timedTask.IsRunning)
            return;

        if (!m_charAdvanceTimer.DeltaTick(_fDeltaT))
            return;

        // The start index wraps back to zero once it reaches the full padded length. For example,
        // with a length of 17 the index goes 15, 16, 0.
        m_nDisplayStringStartOffset = MathUtils.LoopingIncrement(m_nDisplayStringStartOffset, m_nDisplayStringLength);
        RefreshScrollTextState();

    }

    /// <summary>
    /// Scrolls one character per tick until the end of the text is in view, holds there for the
    /// pause, then jumps back to the start, where the pause runs again before the next pass.
    /// </summary>
    protected override void DeltaScrollReturnStyle(float _fDeltaT)
    {
        if (!NeedsToScroll)
            return;

        // Holds at either end while the pause task is running.
        if (m_timedTask.IsRunning)
            return;

        if (eReturnScrollState.PausedAtEnd == m_eReturnScrollState)
        {
            // Back at offset 0, RefreshScrollTextState restarts the pause.
            m_eReturnScrollState = eReturnScrollState.Scrolling;
            m_nDisplayStringStartOffset = 0;
            RefreshScrollTextState();
            return;
        }

        if (!m_charAdvanceTimer.DeltaTick(_fDeltaT))
            return;

        int nLastOffset = Mathf.Max(0, m_nDisplayStringLength - MaxCharCount);
        m_nDisplayStringStartOffset = Mathf.Min(m_nDisplayStringStartOffset + 1, nLastOffset);
        RefreshScrollTextState();

        if (m_nDisplayStringStartOffset >= nLastOffset)
        {
            m_eReturnScrollState = eReturnScrollState.PausedAtEnd;
            m_timedTask.RestartExec();
        }
    }

    protected override void RecalculateScrollBasisForText()
    {
        // Refresh state variables.
        m_nDisplayStringLength = m_sScrollTextString.Length;
        // The length includes the padding because the setter has already appended it, so the loop
        // also scrolls through the gap.
        NeedsToScroll = !IgnoringScrollDueToLineReturn && CalcTextLengthRequiresScroll(m_sScrollTextString);
    }

    public override void ResetScroll(bool _bResetPausedState = true)
    {
        m_nDisplayStringStartOffset = 0;
        RefreshScrollTextState();
    }

    private void RefreshScrollTextState()
    {
        if (IgnoringScrollDueToLineReturn)
        {
            scrollText.text = m_sScrollTextString;
            return;
        }

        if (!NeedsToScroll)
        {
            scrollText.text = m_sScrollTextString;
            return;
        }

        // This shows the tail of the text from the offset onward. The display relies on the label
        // clipping the overflow rather than limiting the width here.
        string sDisplayString = StringUtils.SafeSubstring(m_sScrollTextString, m_nDisplayStringStartOffset, m_sScrollTextString.Length - m_nDisplayStringStartOffset);
        scrollText.text = sDisplayString;
        // Each time the text wraps back to the start, the one-second pause is restarted.
        if (m_timedTask != null && m_nDisplayStringStartOffset == 0)
            m_timedTask.RestartExec();
    }

    protected override void OnCreate()
    {
        base.OnCreate();
        // The timer fires every shift duration, which is a quarter second by default, and the loop
        // advances one character per tick.
        m_charAdvanceTimer = new Timer(m_shiftWaitDuration, true);
        m_timedTask = new TimedTask(1f, false);
    }

    /// <summary>
    /// Safe mode only OnValidate callback.
    /// </summary>
    protected override void DoOnValidate()
    {
        base.DoOnValidate();
        if (m_charAdvanceTimer != null)
            m_charAdvanceTimer.ResetWithLimit(m_shiftWaitDuration);
        // The recalculation must run before the reset, so the reset draws with the updated length
        // and scroll need.
        RecalculateScrollBasisForText();
        ResetScroll();
    }

    private void OnEnable()
    {
        if (m_timedTask != null)
            m_timedTask.RestartExec();
    }

    private void OnDisable()
    {
        // When the object is disabled, the text returns to its start, so it always reappears
        // unscrolled.
        ResetScroll();
    }

    [SerializeField] private bool m_overrideMaxCharCount = false;
    /// <summary>
    /// Text strings in the Journal normally exceeded 14 characters.
    /// </summary>
    [SerializeField] private int m_maxCharCount = DefaultMaxCharCount;
    [SerializeField] private bool m_ignoreScrollForLineReturns = true;
    /// <summary>
    /// How long to wait before shifting display text from backlog.
    /// </summary>
    [SerializeField] private float m_shiftWaitDuration = 0.25f;

    
    /// <summary>
    /// Text longer than 14 characters scrolls, unless the max character count is overridden.
    /// </summary>
    private const int DefaultMaxCharCount = 14;
    private const int DefaultMaxBaseVariableTextWidth = 200;
    private const string c_sLineReturnCode = "\n";

    private string m_sScrollTextString = string.Empty;
    private bool m_bTextHasLineReturn = false;
    /// <summary>
    /// Index of string subset shown.
    /// </summary>
    private int m_nDisplayStringStartOffset = 0;
    /// <summary>
    /// Length of string displayed after active reading section.
    /// </summary>
    private int m_nDisplayStringLength = -1;

    private Timer m_charAdvanceTimer = null;
    // Pauses scroll loop at beginning of newly displayed text string.
    private TimedTask m_timedTask = null;
}
