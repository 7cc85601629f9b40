/*
 * Defines the two halves of a scriptable UI tween. The first is a ScriptableObject asset that
 * holds the shared ease and duration and names which instance data type to build. The second is an
 * abstract per-target instance data class. Create stores the asset, target and recursion flag
 * before calling the subclass's DoCreate, so subclasses can already use Target and ScriptableTween
 * there. Dispose goes through DoDispose, which subclasses extend and chain to the base to clear
 * those references.
 */
using DG.Tweening;
using System;
using UnityEngine;

         
public abstract class UXBaseScriptableTween : ScriptableObject
{
    #region Scriptable Access
    
    /// <summary>
    /// The player instantiates this type for each target and casts it to
    /// UXBaseScriptableTweenInstanceData.
    /// </summary>
    abstract public Type InstanceDataType { get; } 
    
    #endregion

    #region Configuration

    [SerializeField] private Ease m_ease  = Ease.Linear;
    [SerializeField] private float m_duration = 0.5f;
    
    #endregion

    #region Public Access

    public Ease Ease => (m_ease);
    public float Duration => (m_duration);

    #endregion
}


/// <summary>
/// Abstract base class for the instance data of a scriptable tween
/// </summary>
[System.Serializable]
public abstract class UXBaseScriptableTweenInstanceData : System.IDisposable
{
    #region Instance Data
    
    private Transform m_target = null;
    private UXBaseScriptableTween m_scriptableTween = null;
    private bool m_applyRecursively = false;
    
    #endregion
    
    #region Tween Interface

    public abstract Tweener GenerateTween(bool _bHardReset);  

    #endregion

    #region Base State Interface
    
    public abstract void ReturnToBaseStateInstant();
    public abstract bool IsInBaseState { get; }

    #endregion
    
    #region Out State Interface
    
    public abstract void GoToOutStateInstant();
    public abstract bool IsInOutState { get; }
    
    #endregion
    
    #region Creation

    abstract protected bool DoCreate();

    public bool Create(UXBaseScriptableTween _scriptableTween, Transform _target, bool _applyRecursively)
    {
        m_scriptableTween = _scriptableTween;
        m_target          = _target;
        m_applyRecursively = _applyRecursively;
        
        // Returns DoCreate's result; false tells the caller that the target could not be set up.
        return (DoCreate());
    }

    public void Dispose()
    {
        DoDispose();
    }

    protected virtual void DoDispose()
    {
        m_target          = null;                                     
        m_scriptableTween = null;    
    }

    #endregion
    
    #region Scriptable Accessor

    protected Transform Target => (m_target);
    protected UXBaseScriptableTween ScriptableTween => (m_scriptableTween);
    
    protected bool ApplyRecursively => (m_applyRecursively);
    #endregion

    #region Dynamic Data Access

    /// <summary>
    /// The default ignores assignments and always reads as zero; only subclasses that override it
    /// store dynamic data.
    /// </summary>
    public virtual Vector2 DynamicVector2A { get { return (Vector2.zero); } set { return; } }
    
    #endregion
} 
