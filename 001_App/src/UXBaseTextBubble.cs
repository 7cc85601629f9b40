using Rensaren.GameFrame.Cartridge;

using TMPro;

using UnityEngine.UI;
using UnityEngine;

//
// Pure virtual UXFormattedComponent with abstracted implementation-side details relating to string updates to text bubbles.
//
public abstract class UXBaseTextBubble : UXFormattedComponent
{
    protected float ScaleBasisX
    {
        get
        {
            if ( null == m_scaleBasisRect )
            {
                return 1f;
            }

            return m_scaleBasisRect.localScale.x;
        }
    }

    //
    // Get commonly-used Graphic properties.
    //
    public Image BubbleImage { get { return m_bubbleImage; } }

    //
    // Provides the user with a way to extend the bubble's actual target size, excluding m_dummyFillSizeDelta, on a per-instance basis.
    //
    public Vector2 ScaleMultiplier
    {
        get
        {
            return m_scaleMultiplier;
        }
        set
        {
            m_scaleMultiplier = value;
        }
    }

    //
    // Get key fields.
    //
    public TextMeshProUGUI Text { get { return m_text; } }

    //
    // Customizable units.
    // Please avoid implementing any side effects in these virtual functions.
    //
    protected virtual void RegenerateOneGlyphSizeBasis()
    {
        // A single "0" glyph is the height baseline subtracted from each string's measured height.
        m_vGlyphBasisSizeDelta = UXUtils.GeneratedProjectedTextSizeDeltaForStringSafeFixed( m_text, "0", true, true, 0 );
    }

    protected virtual bool DetermineRectSizeFromHeightOnly { get { return false; } }

    //
    // These two virutal getters apply text-based effects to the adaptivity of UITransient's rect size so that text can fit
    // inside the bubble image or other UIPlacementRect.
    //
    protected virtual float CalcBubbleImageSizeVariableFontSizeDelta
    {
        //
        // Expand the bubble size in accordance with how much larger the font's size is than the "0" character when instantiated.
        // This can change, e.g. for tutorial text.
        //
        get
        {
            return 0;
        }
    }
    protected virtual int CalcBubbleImageSizeFixedFontSizeCharacterCountDelta
    {
        //
        // Expand the bubble size by a fixed amount according to how much more text the player sees due to
        // speaker commentary or other effects that clients introduce.
        //
        get
        {
            return 0;
        }
    }

    //
    // Returns the total bubble size corresponding to a string as determined by:
    // - calculating the result of setting the string for the text component on which the UIPlacementControllerTextBubble component is attached
    // - using multipliers as determined by this component and/or derived components
    //
    protected Vector2 CalcBubbleImageSizeDeltaForString( string _sString )
    {
        Vector2 vSizeDelta = UXUtils.GeneratedProjectedTextSizeDeltaForStringSafeFixed( m_text, _sString,
                                                                                        DetermineRectSizeFromHeightOnly, true,
                                                                                        CalcBubbleImageSizeFixedFontSizeCharacterCountDelta );
        // Width is scaled by the canvas root's x scale, or 1 without a CanvasScaler, and never
        // goes negative.
        vSizeDelta.x = UnityEngine.Mathf.Max( ScaleBasisX * vSizeDelta.x, 0 );
        // Only height beyond one line grows the bubble; e.g. measured 60 with glyph basis 20 adds
        // 40, while 15 adds 0.
        vSizeDelta.y = UnityEngine.Mathf.Max( vSizeDelta.y - m_vGlyphBasisSizeDelta.y, 0 );
        // Result is multiplier times (initial + fill + text); e.g. x with initial 50, fill 10,
        // text 100 and multiplier 1 gives 160.
        return new Vector2( m_scaleMultiplier.x * ( m_vBubbleImageInitialSizeDelta.x + m_dummyFillSizeDelta.x + vSizeDelta.x ),
                            m_scaleMultiplier.y * ( m_vBubbleImageInitialSizeDelta.y + m_dummyFillSizeDelta.y + vSizeDelta.y ) );
    }

    //
    // Supplements the game-side instantiation effects for this component, defines initial text bubble dimensions and other constant data.
    //
    [SerializeField]
    private bool m_determineInitialSizeDeltaFromHeightOnly = true;
    protected Vector2 m_vBubbleImageInitialSizeDelta = Vector2.zero;
    protected Vector2 m_vGlyphBasisSizeDelta = Vector2.zero;
    [SerializeField]
    protected Vector2 m_dummyFillSizeDelta = Vector2.zero;
    [SerializeField]
    protected Vector2 m_scaleMultiplier = Vector2.one;
    protected sealed override void OnCreate()
    {
        // The scale basis comes from the nearest CanvasScaler ancestor, found even when inactive.
        CanvasScaler canvasScaler = transform.GetComponentInParentInactiveSafe<CanvasScaler>();
        if ( null != canvasScaler )
        {
            m_scaleBasisRect = canvasScaler.GetComponent<RectTransform>();
        }

        if ( m_determineInitialSizeDeltaFromHeightOnly )
        {
            // Height-only mode makes the starting bubble square, using its height for both axes.
            m_vBubbleImageInitialSizeDelta = new Vector2( m_bubbleImage.rectTransform.sizeDelta.y, m_bubbleImage.rectTransform.sizeDelta.y );
        }
        else
        {
            m_vBubbleImageInitialSizeDelta = m_bubbleImage.rectTransform.sizeDelta;
        }

        // The bubble image is reset to this initial size before subclass setup runs.
        m_bubbleImage.rectTransform.sizeDelta = m_vBubbleImageInitialSizeDelta;

        DoOnCreate();

        // The glyph basis is measured last so it reflects any text settings changed in DoOnCreate.
        RegenerateOneGlyphSizeBasis();
    }

    protected virtual void DoOnCreate() { }

    //
    // API.
    //
    protected override void DoDispose()
    {
        base.DoDispose();
        
        m_scaleBasisRect = null;

        m_bubbleImage = null;

        m_text = null;
    }

    private RectTransform m_scaleBasisRect;

    //
    // Key child component fields.
    //
    [SerializeField]
    protected Image m_bubbleImage;
    [SerializeField]
    protected TextMeshProUGUI m_text;
}
