using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// Base for scrolling text; derived classes move the text each frame, and this class decides
/// whether that step runs and which style it uses.
/// </summary>
public abstract class UXBaseTextScroller : UXFormattedComponent
{
    // Inspector fields.
    // The text being scrolled.
    [SerializeField]
    private TextMeshProUGUI m_scrollText;

    /// <summary>
    /// Represents the scrolling styles available for a scrolling text element.
    /// Derived classes will implement specific behaviors for each of these styles.
    /// </summary>
    protected enum eScrollStyle
    {
        // This style of scrolling will endlessly loop the text as if text was placed behind itself
        // and the total text thusly scrolled across the rect, end-to-end.  In this style, the scrolling
        // text will eventually pass through the rect entirely, and the view rect will be filled with a block of text
        // so to speak.
        Loop = 0,

        // This style of scrolling will scroll the text completely from the left side of the rect to the
        // far side of the rect. There will be some residual white space coming into view once the text scrolls
        // all the way from left to right, by design.
        Return = 1,
    }

    // In the scrolling return case, the text can be in one of two states.
    protected enum eReturnScrollState
    {
        Scrolling = 0,
        PausedAtEnd = 1,
    }

    // Backing enum, don't want to expose as property within this class.
    [SerializeField]
    protected eScrollStyle m_scrollStyle;

    // Allows derived classes to use return styled scrolling.
    protected eReturnScrollState m_eReturnScrollState;
    protected bool m_bScrollingBackward;

    // You must override this to provide logic for looping scrolling.
    protected abstract void DeltaScrollLoopStyle(float _fDeltaT);

    // You must override this to provide logic for return styled scrolling.
    protected abstract void DeltaScrollReturnStyle(float _fDeltaT);

    // You must override this and provide means to reset scroll to initial (start) position.
    // This should only reset the scroll and not alter the scrolling state, hence the _bResetPausedState member.
    public abstract void ResetScroll(bool _bResetPausedState = true);

    protected abstract void RecalculateScrollBasisForText();

    // Accessor for the scrolling text member.
    protected TextMeshProUGUI scrollText
    {
        get => m_scrollText;
    }

    // The string that this scroller should be scrolling.
    public virtual string ScrollTextString
    {
        get
        {
            return scrollText.text;
        }

        set
        {
            scrollText.text = value;
            // Every assignment, even of the same string, recalculates and resets the scroll.
            // Writing scrollText.text directly skips both.
            DoPostSetTextUpdates();
        }
    }

    protected void DoPostSetTextUpdates()
    {
        // Recalculate before resetting, so the reset works from the new text's basis and not the
        // previous one.
        RecalculateScrollBasisForText();
        // Uses the default, so _bResetPausedState is true.
        ResetScroll();
    }
    // This may be an unnecessary member, but we want to know whether or not when the text is
    // set that it even makes sense to enable scrolling at all.  i.e., if the text fits within the
    // initial bounds of the text element, don't try to scroll at all but none-the-less display the
    // text within the rect for consistency.
    // This is a bit awkward because we have to jump through typographical deduction hoops to satisfy
    // this requirement -- trying to calculate or determine where any given point of a
    // text element will be when its scrolling.  That doesn't look particularly fun 
    protected bool NeedsToScroll { get; set; }

    // From the UXComponent.  Derived calls will implement the delta scroll, which depends upon
    // the scroll style defined in the base class, along with any relevant per-style members in 
    // this derived class.
    private void DeltaScroll(float _fDeltaT)
    {
        // NeedsToScroll starts false, so nothing scrolls until a derived class sets it.
        if (!NeedsToScroll) return;

        // Pausing only skips the step. The scroll position is kept and is not reset.
        if (IsPaused) return;

        switch (m_scrollStyle)
        {
            case eScrollStyle.Loop:
                DeltaScrollLoopStyle(_fDeltaT);
                break;
            case eScrollStyle.Return:
                DeltaScrollReturnStyle(_fDeltaT);
                break;
            // A serialized value outside the enum falls here and the text silently stays still.
            default:
                // Well, this should never happen. 
                break;
        }

    }

    #region Game Play State Methods
    // In the base class, this guy will mean pause the enable state of this text scroller.
    private bool m_bIsPaused = false;

    // Disable basically pauses in this case.
    public bool IsPaused
    {
        get => m_bIsPaused;
        set
        {
            m_bIsPaused = value;
        }
    }

    #endregion

    #region  MonoBehaviour overrides

    protected override void OnCreate()
    {
        base.OnCreate();
    }

    #endregion

    #region ComponentUpdate implementation

    /// <summary>
    /// The base component calls this with each update's delta time, which reaches DeltaScroll.
    /// </summary>
    protected override System.Action<float> UpdateAction => _update;

    private void _update(float _fDeltaTime)
    {
        DeltaScroll(_fDeltaTime);
    }
    #endregion

    protected virtual void DoOnValidate()
    {
    }
}
