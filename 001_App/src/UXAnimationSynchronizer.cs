/*
 * Adds up the time since the component was last enabled and broadcasts the running total on every
 * update tick, so listeners can seek to the same moment. OnEnable restarts the count at zero.
 */
using System;
using UnityEngine.Events;
public class UXAnimationSynchronizer : UXFormattedComponent
{
	private float m_fEnabledDuration;
	private CommonEvents.FloatChangedEvent m_onRefreshEnabledDuration = new CommonEvents.FloatChangedEvent();
	public CommonEvents.FloatChangedEvent OnRefreshEnabledDuration => m_onRefreshEnabledDuration;

	private void OnEnable()
	{
		m_fEnabledDuration = 0;
	}

	protected override sealed Action<float> UpdateAction => _update;

	private void _update(float _fDeltaTime)
	{
		m_fEnabledDuration += _fDeltaTime;
		m_onRefreshEnabledDuration.Invoke(m_fEnabledDuration);
	}

	protected override void DoDispose()
	{
		base.DoDispose();
		if (null != m_onRefreshEnabledDuration)
		{
			m_onRefreshEnabledDuration.RemoveAllListeners();
			m_onRefreshEnabledDuration = null;
		}
	}
}
