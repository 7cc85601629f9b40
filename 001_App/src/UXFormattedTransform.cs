/*
 * A life-cycle component that caches its own Transform once during reference caching and drops it
 * on dispose, for subclasses to reach through the protected property.
 */
using UnityEngine;

public class UXFormattedTransform : UXFormattedComponent
{
    /*===========================================================================================*/
    #region Fields, Properties & Events

    /*-------------------------------------------------------------------------------------------*/
    #region Fields

    protected Transform m_transform = default;
    protected Transform Transform => m_transform;

    #endregion // Fields

    /*-------------------------------------------------------------------------------------------*/

    #endregion // Fields, Properties & Events

    /*===========================================================================================*/
    #region BaseLifeCycleRensarenUIComponentFormatted Implementation

    protected override void OnCacheReferences()
    {
        base.OnCacheReferences();

        // A reference assigned beforehand is kept; otherwise the GameObject's Transform is
        // fetched.
        if ( null == m_transform )
            m_transform = GetComponent<Transform>();
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        m_transform = null;
    }

    #endregion // BaseLifeCycleRensarenUIComponentFormatted Implementation
}
