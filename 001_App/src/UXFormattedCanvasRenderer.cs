/*
 * Abstract base for formatted UI components that need a CanvasRenderer, which RequireComponent
 * adds; the renderer is fetched when references are cached, unless one is already set, and cleared
 * on dispose.
 */
using UnityEngine;
using UnityEngine.UI;

using App.Core;

[RequireComponent(typeof(CanvasRenderer))]
public abstract class UXFormattedCanvasRenderer
:	UXFormattedComponent
{
	protected override void			OnCacheReferences()
	{
		base.OnCacheReferences();

		if (null == m_canvasRenderer)
		{
			m_canvasRenderer				= GetComponent<CanvasRenderer>();
		}
	}
	
	protected override void			DoDispose()
	{
		base.DoDispose();

		m_canvasRenderer				= null;
	}

	#region Accessors
	protected		CanvasRenderer	CanvasRenderer	{ get { return m_canvasRenderer; } }
	#endregion
	
	#region Members
	protected		CanvasRenderer	m_canvasRenderer				= null;	
	#endregion
}
