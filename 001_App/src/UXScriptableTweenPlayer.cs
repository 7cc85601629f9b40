/*
 * Serializable driver that plays a scriptable tween asset on a target Transform. On first use,
 * CacheReferences instantiates the asset's instance data type and calls its Create. PlayTween
 * kills any running tween and asks the instance data for a new DOTween tweener. It then applies
 * the update mode, ease, delay and completion callback. The instant base-state and out-state calls
 * kill the running tween and forward to the instance data. Dispose releases the instance data, the
 * asset reference and the tween.
 */
using System;
using DG.Tweening;
using UnityEngine;

[System.Serializable]
public class UXScriptableTweenPlayer : IDisposable
{
    #region Configure Interface
    
    [SerializeField] private bool m_enabled = true;
    public bool IsEnabled => (m_enabled);
    
    [SerializeField] private Transform m_target = null;
    [SerializeField] private UXBaseScriptableTween m_scriptableTween  = null;

    [SerializeField] private bool m_applyRecursively = false;

    public UXBaseScriptableTween ScriptableTween => (m_scriptableTween);
    
    #endregion

    #region Update Mode Configuration

    /// <summary>
    /// Used only when IsIndependentUpdate is false.
    /// </summary>
    private UpdateType m_updateType = UpdateType.Normal;

    public UpdateType UpdateType
    {
        get { return (m_updateType); }
        set
        {
            if (value == m_updateType)
                return;
			
            m_updateType = value;
        }
    }
    /// <summary>
    /// When true, PlayTween uses the Normal update type with timeScale ignored, overriding
    /// m_updateType.
    /// </summary>
    public bool IsIndependentUpdate { get; set; } = false;

    #endregion
    
    #region Tween Instance Data

    private UXBaseScriptableTweenInstanceData m_instanceData = null;
    public UXBaseScriptableTweenInstanceData InstanceData => (m_instanceData);
    
    private Tweener m_activeTween = null;
    public Tweener ActiveTween => (m_activeTween);

    /// <summary>
    /// A disabled player reports not tweening even if a tweener is still active.
    /// </summary>
    public bool IsTweening => (IsEnabled == false) ? (false) : (null != m_activeTween && m_activeTween.active);

    #endregion
    
    #region Cached References

    private bool m_bHasCachedReferences = false;
    
    /// <summary>
    /// Only clears the flag, so the next PlayTween or Create builds fresh instance data from the
    /// current asset and target.
    /// </summary>
    public void ClearTweenCache()
    {
        m_bHasCachedReferences = false;
    }

    #endregion
	
    #region Base State Interface

    public void ReturnToBaseStateInstant()
    {
        // There is nothing to reset before instance data exists. Unlike GoToOutStateInstant, this
        // runs even when the player is disabled.
        if (false == m_bHasCachedReferences)
            return;
		
        if (null != m_activeTween)
        {
            m_activeTween.Kill();
        }

        m_instanceData.ReturnToBaseStateInstant();
    }
    
    /// <summary>
    /// Before instance data exists, both state checks report true.
    /// </summary>
    public bool IsInBaseState => (m_bHasCachedReferences == false) ? (true) : (m_instanceData.IsInBaseState);

    #endregion
    
    #region Out State Interface
        
    public void GoToOutStateInstant()
    {
        if (false == IsEnabled)
            return;
        if (false == m_bHasCachedReferences)
            return;

        if (null != m_activeTween)
            m_activeTween.Kill();

        m_instanceData.GoToOutStateInstant();
    }

    public  bool IsInOutState => (m_bHasCachedReferences == false) ? (true) : (m_instanceData.IsInOutState);
    
    #endregion
    
    #region Trigger Fade

    public void PlayTween(float _fDelay = 0f, bool _bHardReset = true, TweenCallback _onCompleteAction = null)
    {
        if (false == IsEnabled)
            return;
        if (null == m_scriptableTween)
            return;
        
        if (null != m_activeTween)
        {
            m_activeTween.Kill();
        }
        
        // Builds instance data lazily on the first play, because GenerateTween below needs it.
        CacheReferences();

        m_activeTween = (m_instanceData.GenerateTween(_bHardReset));
        
        if (null != m_activeTween)
        {
            if (IsIndependentUpdate)
            {
                m_activeTween.SetUpdate(UpdateType.Normal, true);
            }
            else
            {
                m_activeTween.SetUpdate(m_updateType);
            }

            // The instance data builds only the raw tween, so these settings are applied here: the
            // ease comes from the asset and the delay from the caller.
            m_activeTween.SetEase(m_scriptableTween.Ease);
            m_activeTween.SetDelay(_fDelay);

            if (null != _onCompleteAction)
                m_activeTween.onComplete += _onCompleteAction;

            // A zero-length tween, such as a fade already at its destination, completes at once so
            // its end value and completion callback apply right away.
            if (Mathf.Approximately(0f, m_activeTween.Duration()))
            {
                m_activeTween.Complete();
            }
        }
    }

    private void KillTween()
    {
        if (null == m_scriptableTween)
            return;
        
        if (null != m_activeTween)
        {
            m_activeTween.Kill();
        }
    }

    #endregion
    
    #region Initialization

    public void Create()
    {
        CacheReferences();
    }

    private void CacheReferences()
    {
        if (m_bHasCachedReferences)
            return;
        
        if (null != m_scriptableTween)
        {
            // The type comes from the asset, so one player can drive any tween kind whose instance
            // data has a public parameterless constructor.
            m_instanceData = (Activator.CreateInstance(m_scriptableTween.InstanceDataType) as UXBaseScriptableTweenInstanceData);
            if (false == m_instanceData.Create(m_scriptableTween, m_target, m_applyRecursively))
            {
                // A failed Create leaves the flag false, so the next call retries with a new
                // instance.
                return;
            }
        }

        // Only set once an asset is assigned and its instance data was created.
        m_bHasCachedReferences = (null != m_scriptableTween);
    }
    
    
    public void Dispose()
    {
        DoDispose();
    }
    
    private void DoDispose()
    {
        m_target          = null;                                     
  
        if (null != m_scriptableTween)
        {
            if (null != m_instanceData)
            {
                m_instanceData.Dispose();   
                m_instanceData = null;
            }
                
            m_scriptableTween = null;    
        }

        if (null != m_activeTween)
        {
            m_activeTween.Kill();
            m_activeTween = null;
        }
    }

    #endregion
}
