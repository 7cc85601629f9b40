/*
 * Fades the alpha of a target's Graphic, its child Graphics and its CanvasGroup between a base
 * alpha captured at creation and a target alpha scaled from it. The ScriptableObject holds the
 * configured target alpha and the hard-reset start alpha. The instance data is built through the
 * base class's Create. Its DoCreate finds the components and reads their current alpha into
 * m_fBaseAlpha. GenerateTween then builds DOTween tweens that write each step back through the
 * TargetAlpha property. Configured alphas are fractions of the base alpha, not absolute values.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tween that fades from one alpha to another
/// </summary>
[CreateAssetMenu(fileName = "UXAlphaFadeScriptableTween", menuName = "UI/Tweening/UXAlphaFadeScriptableTween")]
public class UXAlphaFadeScriptableTween : UXBaseScriptableTween
{
    #region Configuration
    
    /// <summary>
    /// The target alpha of this scriptable tween
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float m_targetAlpha = 0f;
    
    #endregion
    
    #region Scriptable Access
    
    public override Type InstanceDataType => (typeof(UXAlphaFadeScriptableTweenInstanceData));
    public float HardResetStartAlpha => (m_hardResetStartAlpha);
    public float TargetAlpha => (m_targetAlpha);

    /// <summary>
    /// Fraction of the base alpha that a hard reset snaps to before fading; the default of 1 starts
    /// from the full captured alpha.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float m_hardResetStartAlpha = 1f;

    #endregion
}

/// <summary>
/// Tween instance that fades from one alpha to another
/// </summary>
[System.Serializable]
public class UXAlphaFadeScriptableTweenInstanceData : UXBaseScriptableTweenInstanceData, System.IDisposable
{
    #region Configuration

    /// <summary>
    /// Alpha read from the components when DoCreate runs. Every configured alpha is multiplied by
    /// it, and ReturnToBaseStateInstant restores it.
    /// </summary>
    private float m_fBaseAlpha = 1f;

    #endregion
    
    #region Instance Data
    
    private Graphic m_graphic = null;
    private Graphic[] m_graphicChildArray = null;
    private CanvasGroup m_canvasGroup = null;
    private bool m_bHasCanvasGroup = false;
    
    #endregion
    
    #region Alpha Control Interface

    /// <summary>
    /// Despite its name this is the current alpha. Reading prefers the CanvasGroup over the
    /// Graphic. Writing updates the Graphics and then the CanvasGroup as well.
    /// </summary>
    public float TargetAlpha
    {
        get
        {
            if (m_bHasCanvasGroup) return (m_canvasGroup.GetAlpha());
            else                   return (m_graphic.GetAlpha());
        }

        set
        {
            // In recursive mode the child array from DoCreate is written instead of the single
            // Graphic. Null entries are skipped, and the whole array is skipped when no main
            // Graphic was found.
            if (ApplyRecursively)
            {
                if (null != m_graphic)
                {
                    for (int n = 0; n < m_graphicChildArray.Length; ++n)
                    {
                        if(null == m_graphicChildArray[n])
                            continue;
                        
                        m_graphicChildArray[n].SetAlpha(value);
                    }                    
                }    
            }
            else
            {
                if (null != m_graphic) m_graphic.SetAlpha(value);
            }
           
            
            if (m_bHasCanvasGroup) m_canvasGroup.SetAlpha(value);
        }
    }
    
    #endregion
    
    #region Scriptable Access
    
    protected UXAlphaFadeScriptableTween AlphaFadeScriptableTween
    {
        get { return ((UXAlphaFadeScriptableTween)(ScriptableTween)); }    
    }
    
    #endregion
    
    #region Tween Interface

    public override Tweener GenerateTween(bool _bHardReset)
    {
        UXAlphaFadeScriptableTween fadeScriptableTween = (AlphaFadeScriptableTween);
        
        // Without a hard reset, the start alpha used for timing is the full base alpha, not the
        // alpha at this moment.
        float fStartAlphaCorrected = (m_fBaseAlpha);
        if (_bHardReset)
        {
            // A hard reset snaps the components to the scaled start alpha so the fade begins from
            // a known value; for example, base 0.8 and HardResetStartAlpha 0.5 snap to 0.4.
            TargetAlpha = (m_fBaseAlpha * fadeScriptableTween.HardResetStartAlpha);
            fStartAlphaCorrected *= (fadeScriptableTween.HardResetStartAlpha);
        }
        
        // TargetAlpha here is the current alpha, already in the same units as the corrected
        // destination.
        float fTargetAlphaCorrected = (TargetAlpha);
        
        float fDestinationAlphaCorrected = CalcScriptTargetAlphaCorrected();
        
        float fDiffRemaining       = (MathUtils.Diff(fTargetAlphaCorrected, fDestinationAlphaCorrected));
        float fDiffTotal           = (MathUtils.Diff(fStartAlphaCorrected, fDestinationAlphaCorrected));
        // The configured Duration is scaled by how much of the full start-to-destination change is
        // left, so a fade resumed partway runs only for its share of the time. A total change near
        // zero keeps the full Duration and avoids dividing by zero.
        float fDurationScriptAdjust = ((Mathf.Approximately(0f, fDiffTotal)) ? (1f) : (fDiffRemaining / fDiffTotal));
        float fDurationAdjusted    = ((fDurationScriptAdjust) * (fadeScriptableTween.Duration));
        
        // The getter returns the alpha captured above, so the tween starts from the value read at
        // generation time rather than re-reading the components.
        return (DOTween.To(()     => (fTargetAlphaCorrected), 
                           (x)    => TargetAlpha = x, 
                           fDestinationAlphaCorrected, 
                           fDurationAdjusted));   
    }

    private float CalcScriptTargetAlphaCorrected()
    {
        UXAlphaFadeScriptableTween fadeScriptableTween = (AlphaFadeScriptableTween);
        
        // The destination is the configured target as a fraction of the base alpha: base 0.8 and
        // target 0.5 give 0.4.
        float fDestinationAlphaCorrected = ((m_fBaseAlpha) * (fadeScriptableTween.TargetAlpha)); 
     
        return (fDestinationAlphaCorrected);
    }
    
    #endregion    
    
    #region Base State Interface

    public override void ReturnToBaseStateInstant()
    {
        TargetAlpha = m_fBaseAlpha;
    }
    
    /// <summary>
    /// The comparison is approximate, so an alpha left within float tolerance of the base still
    /// counts as the base state.
    /// </summary>
    public override bool IsInBaseState => (Mathf.Approximately(TargetAlpha, m_fBaseAlpha));

    #endregion
    
    #region Out State Interface
    
    public override void GoToOutStateInstant()
    {
        TargetAlpha = CalcScriptTargetAlphaCorrected();
    }

    public override bool IsInOutState => (Mathf.Approximately(TargetAlpha, CalcScriptTargetAlphaCorrected()));
    
    #endregion
    
    #region Creation
    
    protected override bool DoCreate()
    {
        if (null == Target) return (false);

        if (ApplyRecursively)
        {
            // GetComponentsInChildren includes the target itself, so the first element, which is
            // the target's own Graphic when it has one, becomes the main Graphic that TargetAlpha
            // reads.
            m_graphicChildArray = Target.GetComponentsInChildren<Graphic>();
            m_graphic           = (m_graphicChildArray[0]);
        }
        else
        {
            m_graphic = Target.GetComponent<Graphic>();    
        }
        
        m_canvasGroup = Target.GetComponent<CanvasGroup>();
        if (null != m_canvasGroup) m_bHasCanvasGroup = true;

        // This must run after the components are found, since TargetAlpha reads them. The alpha at
        // creation becomes the base that all configured alphas scale.
        m_fBaseAlpha = TargetAlpha;
        
        return (true);
    }
    
    protected override void DoDispose()
    {
        base.DoDispose();
        
        m_graphic = null;
        
        if (null != m_graphicChildArray)
        {
            for (int n = 0; n < m_graphicChildArray.Length; ++n)
            {
                m_graphicChildArray[n] = null;
            }

            m_graphicChildArray = null;
        }

        m_canvasGroup = null;
    }
    #endregion
}
