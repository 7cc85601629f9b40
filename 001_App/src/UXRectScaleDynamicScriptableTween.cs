using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Tween that creates and animates a new RectTransform scale
/// using dynamic scripting data
/// </summary>
[CreateAssetMenu(fileName = "UXRectScaleDynamicScriptableTween", menuName = "UI/Tweening/Dynamic/UXRectScaleDynamicScriptableTween")]
public class UXRectScaleDynamicScriptableTween : UXBaseScriptableTween
{
    public override Type InstanceDataType => (typeof(UXRectScaleDynamicScriptableTweenInstanceData)); 
}

/// <summary>
/// Tween instance that creates and animates a new RectTransform scale
/// using dynamic scripting data
/// </summary>
[System.Serializable]
public class UXRectScaleDynamicScriptableTweenInstanceData : UXBaseScriptableTweenInstanceData
{
    #region Instance Data

    /// <summary>
    /// Size delta to animate towards, set through DynamicVector2A before each play.
    /// </summary>
    private Vector2 m_targetSizeDelta = Vector2.zero;
    private RectTransform m_rectTransform = null;

    /// <summary>
    /// Size delta the rect had when the instance was created; the base state returns to it.
    /// </summary>
    private Vector2 m_baseSizeDelta = Vector2.zero;
    
    #endregion

    #region Dynamic Data Access

    public override Vector2 DynamicVector2A
    {
        get { return (m_targetSizeDelta); }
        set { m_targetSizeDelta = (value); }
    }

    #endregion
    
    #region Creation
    
    protected override bool DoCreate()
    {
        if (null == Target) return (false);
        
        m_rectTransform = Target.GetComponent<RectTransform>();
        m_baseSizeDelta = m_rectTransform.sizeDelta;

        return (true);
    }

    #endregion

    #region Scriptable Access

    protected UXRectScaleDynamicScriptableTween ScaleDynamicScriptableTween
    {
        get { return ((UXRectScaleDynamicScriptableTween)(ScriptableTween)); }    
    }

    #endregion
    
    #region Tween Interface

    /// <summary>
    /// Always uses the full duration and ignores the hard reset flag; the tween starts from
    /// whatever size the rect has.
    /// </summary>
    public override Tweener GenerateTween(bool _bHardReset)
    {
        UXRectScaleDynamicScriptableTween scriptTween = (ScaleDynamicScriptableTween);
        
        return (DOTween.To(()  => (m_rectTransform.sizeDelta),
                           x   => m_rectTransform.sizeDelta = x,
                           (m_targetSizeDelta), 
                           (scriptTween.Duration)));   
    }

    #endregion
    
    #region Base State Interface

    public override void ReturnToBaseStateInstant()
    {
        m_rectTransform.sizeDelta = m_baseSizeDelta;
    }
    
    /// <summary>
    /// Reports neither the base nor the out state, so the player's checks never treat this tween as
    /// settled.
    /// </summary>
    public override bool IsInBaseState => (false);

    #endregion
    
    #region Out State Interface
    
    public override void GoToOutStateInstant()
    {
        m_rectTransform.sizeDelta = m_targetSizeDelta;
    }

    public override bool IsInOutState => (false);
    
    #endregion
}
