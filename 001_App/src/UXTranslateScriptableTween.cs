/*
 * Moves a Transform's local position between the position it had at creation and that position
 * plus a configured offset. The asset holds the offset and decides whether the tween runs from the
 * offset back to the base, or from the base out to the offset. The instance data captures the base
 * position in DoCreate. It then builds DOTween tweens that read and write Target.localPosition
 * directly.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Concrete UXBaseScriptableTween object to create a UXTranslateScriptableTweenInstanceData object to 
/// translate the positioning of a RectTransform
/// </summary>
[CreateAssetMenu(fileName = "UXTranslateScriptableTween", menuName = "UI/Tweening/UXTranslateScriptableTween")]
public class UXTranslateScriptableTween : UXBaseScriptableTween
{
    #region Scriptable Access
    
    public override Type InstanceDataType => (typeof(UXTranslateScriptableTweenInstanceData));
    public Vector3 offset => (m_offset);
    public bool fromOffset => (m_fromOffset);

    /// <summary>
    /// offset position for object to animate to from initial position
    /// </summary>
    [SerializeField] private  Vector3 m_offset = Vector3.zero;

    /// <summary>
    /// should animate from offset position or to offset position
    /// </summary>
    [SerializeField] private  bool m_fromOffset = true;

    #endregion
}

[System.Serializable]
public class UXTranslateScriptableTweenInstanceData : UXBaseScriptableTweenInstanceData
{
    #region Instance Data
    
    /// <summary>
    /// Local position of the target when DoCreate ran; both tween ends and the base state derive
    /// from it.
    /// </summary>
    private Vector3 m_vBasePos = Vector3.zero;
    
    #endregion
    
        #region Creation
    
    protected override bool DoCreate()
    {
        if (null == Target) return (false);

        m_vBasePos = Target.localPosition;
        
        return (true);
    }

    #endregion
    
    #region Scriptable Access
    
    protected UXTranslateScriptableTween TranslateScriptableTween
    {
        get { return ((UXTranslateScriptableTween)(ScriptableTween)); }    
    }
    
    #endregion
    
    #region Tween Interface

    public override Tweener GenerateTween(bool _bHardReset)
    {
        UXTranslateScriptableTween translateScriptableTween = (TranslateScriptableTween);

        Vector3 vFrom_LocalPosition = (m_vBasePos);
        Vector3 vTarget_LocalPosition = (m_vBasePos);

        // With fromOffset, the tween starts at base plus offset and ends at base; otherwise it
        // starts at base and ends at base plus offset.
        if (translateScriptableTween.fromOffset)
            vFrom_LocalPosition += (translateScriptableTween.offset);
        else
            vTarget_LocalPosition += (translateScriptableTween.offset);
        
        if (_bHardReset)
        {
            // A hard reset snaps to the start position; without it, the tween continues from
            // wherever the target currently is.
            Target.localPosition = (vFrom_LocalPosition);
        }
        
        // Distances use Vector2, so only x and y shape the duration. The configured Duration is
        // scaled by the share of the offset still to travel: offset (100, 0), Duration 0.5 and 50
        // units left give 0.25.
        float fDistanceFrom = Vector2.Distance(Target.localPosition, vTarget_LocalPosition);
        float fDistanceTotal = Vector2.Distance(Vector3.zero, translateScriptableTween.offset);
        float fDurationRatio = ((fDistanceFrom / fDistanceTotal) * (translateScriptableTween.Duration));
        
        return (DOTween.To(()  => (Target.localPosition), 
                           x   => Target.localPosition = x, 
                           vTarget_LocalPosition, 
                           fDurationRatio)); 
    }

    #endregion
    
    #region Base State Interface

    public override void ReturnToBaseStateInstant()
    {
        Target.localPosition = m_vBasePos;
    }
    
    /// <summary>
    /// Uses Unity's Vector3 equality, which compares within a small tolerance.
    /// </summary>
    public override bool IsInBaseState => (Target.localPosition == m_vBasePos);

    #endregion
    
    #region Out State Interface
    
    private Vector3 CalcOutPos
    {
        get
        {
            UXTranslateScriptableTween translateScriptableTween = (TranslateScriptableTween);
            // The out position is base plus offset whichever direction fromOffset selects.
            return (m_vBasePos + translateScriptableTween.offset);
        }
    }

    public override void GoToOutStateInstant()
    {
        Target.localPosition = CalcOutPos;
    }

    public override bool IsInOutState => (Target.localPosition == CalcOutPos);
    
    #endregion
} 
