/*
 * Vertical slider that scrolls a list so a cursor item stays visible. Callers set ViewSize,
 * ItemSize and ItemCount. Assigning CursorIndex, or a move event, runs MoveCursor, which finds the
 * visible window from the slider value. When the item falls outside that window, MoveCursor tweens
 * the value to the nearest position that shows it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UXVerticalSlider : UXScalableHandleSlider
{
    #region Configure 
    
    [SerializeField] private float m_scrollStepDuration = 0.4f;

    #endregion

    #region Scrolling Easing/Tweening

    private Tweener m_scrollTweener = null;
    /// <summary>
    /// True while a tweener object is held, even after it has finished.
    /// </summary>
    private bool IsScrollTweenerActive => (null != m_scrollTweener);

    private void KillScrollTweener()
    {
        if (null != m_scrollTweener)
        {
            m_scrollTweener.Kill();
        }
    }
    #endregion

    #region Cursor Navigation

    private int m_nCursorIndex = 0;
    public int CursorIndex
    {
        get
        {
            return m_nCursorIndex;
        }
        set
        {
            m_nCursorIndex = (value);
            MoveCursor(); 
        }
    }

    public float ViewSize { get; set; }
    public float ItemSize { get; set; }
    public int ItemCount { get; set; }

    private float m_fEndValue = 0f;

    /// <summary>
    /// Some modifications to smooth scroll the cursor from point to point
    /// </summary>
    private float SmoothedValue
    {
        // In the getter, bare value is the slider's value. In the setter it is the assigned value,
        // which is why the slider's own value is written as this.value.
        get { return (value); } 
        set
        {
            KillScrollTweener();
            
            // SetUpdate(true) runs the step tween independently of Time.timeScale. The end value
            // is stored so the slider can snap there if the tween is cut short.
            m_scrollTweener = (DOTween.To(()  => (this.value), 
                              (x) => this.value = x, 
                              (value), 
                              (m_scrollStepDuration))).SetUpdate(true);
            m_fEndValue = (value);
        }
    }

    private void MoveCursor()
    {
        // Scrollable distance is content length minus view length. With ItemSize 50, ItemCount 10
        // and ViewSize 200 it is 300, and at value 0 the window spans 0 to 200. Cursor 4 ends at
        // 250, so the value becomes (250 - 200) / 300 ≈ 0.167, bringing its bottom to the window's
        // bottom.
        float fTotalDist = ((ItemSize * ItemCount) - ViewSize);
        float fSliderValueDistScalar = ((this.value) * (fTotalDist));
        float fSliderValueDistLow    = (fSliderValueDistScalar);
        float fSliderValueDistHigh   = (fSliderValueDistScalar + ViewSize);
        if ((CursorIndex * ItemSize) < (fSliderValueDistLow))
        {
            SmoothedValue = ((CursorIndex * ItemSize) / ((ItemSize * ItemCount) - ViewSize));
        }
        else if (((CursorIndex + 1) * ItemSize) > (fSliderValueDistHigh))
        {
            SmoothedValue = (((CursorIndex + 1) * ItemSize) - ViewSize) / ((ItemSize * ItemCount) - ViewSize);
        }

        // An inactive slider does not wait for the tween and jumps straight to the end value.
        if (false == IsActive())
        {
            KillScrollTweener();
            this.value = m_fEndValue;
        }
    }
    
    public override void OnMove(AxisEventData eventData)
    {
        if (false == IsActive())
        {
            base.OnMove(eventData);
            return;
        }

        // The event's move direction is not used here; only the current CursorIndex is brought
        // into view.
        MoveCursor();
    }
    
    #endregion
    
    #region Life Cycle

    protected override void OnDisable()
    {
        base.OnDisable();
        
        bool bIsScrollTweenerActive = (IsScrollTweenerActive);
        KillScrollTweener();
        // Snaps to the last requested end value so disabling mid-tween does not leave the slider
        // partway.
        if (bIsScrollTweenerActive)
        {
            this.value = m_fEndValue;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        // remove extra references
        if (null != m_scrollTweener)
        {
            KillScrollTweener();
            m_scrollTweener = null;
        }
    }

    #endregion
}
