/*
 * Drives a two-layer HP gauge: the basis fill shows the current HP ratio, and after damage a delta
 * layer stays at the old ratio, then drains down to the basis. SetTargetActorParameter resets the
 * gauge to the parameter's ratio and registers OnHPChanged as that parameter's value-change
 * callback. A drop starts a cancellable task that waits, then shrinks the delta each frame. Every
 * reset or change is re-raised through OnHPRatioChangedEvent. Create must run first, because the
 * drain task is built in OnCreate.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

public class UXDeltaHPRatioGaugeController : UXFormattedComponent
{
	[SerializeField]
	private UXDeltaFillGauge m_deltaFillGauge;

	[SerializeField]
	private float m_freshDamageAnimateDeltaDelayDuration = 1.5f;

	[SerializeField]
	private float m_animateDeltaDelayDrainSpeed = 0.25f;

	private CommonEvents.FloatChangedEvent m_onHPRatioChanged = new CommonEvents.FloatChangedEvent();

	private App.RatioParameter m_targetHPRatioParameter;

	private CancellableTask m_animateDeltaTask;

	public CommonEvents.FloatChangedEvent OnHPRatioChangedEvent => m_onHPRatioChanged;

	protected override bool RunCreateOnAwake => false;

	protected void ResetHPRatio(float _fRatio)
	{
		// Zeroing the delta means a newly assigned target starts with no trailing bar left over
		// from the previous one.
		m_deltaFillGauge.DeltaAbsoluteFillAmount = 0f;
		m_deltaFillGauge.BasisFillAmount = _fRatio;
		m_onHPRatioChanged.Invoke(_fRatio);
	}

	protected void OnHPChanged(float _fHPValue, float _fHPMax)
	{
		// The old basis is read before it is overwritten, so the delta can start from the
		// pre-damage ratio.
		float basisFillAmount = m_deltaFillGauge.BasisFillAmount;
		float hpRatio = MathUtils.DivideByZeroSafe(_fHPValue, _fHPMax);
		if (hpRatio < basisFillAmount)
		{
			m_deltaFillGauge.BasisFillAmount = hpRatio;
			// While the gauge reports the delta as active, its current value is kept. Repeated
			// hits then trail from the first pre-damage level instead of from each new hit.
			if (!m_deltaFillGauge.IsDeltaActive)
			{
				m_deltaFillGauge.DeltaAbsoluteFillAmount = basisFillAmount;
			}
			m_animateDeltaTask.StartExecIfNotRunning();
		}
		else
		{
			m_deltaFillGauge.BasisFillAmount = hpRatio;
		}
		m_onHPRatioChanged.Invoke(hpRatio);
	}

	private void ClearValueChangeCallback()
	{
		if (m_targetHPRatioParameter != null)
		{
			m_targetHPRatioParameter.SetValueChangeCallback(null);
		}
	}

	public void SetTargetActorParameter(App.RatioParameter _targetHPRatioParameter)
	{
		if (_targetHPRatioParameter == null)
		{
			Debug.LogFormat("null RatioParameter!");
			return;
		}
		ClearValueChangeCallback();
		m_targetHPRatioParameter = _targetHPRatioParameter;
		ResetHPRatio(m_targetHPRatioParameter.ratio);
		m_targetHPRatioParameter.SetValueChangeCallback(OnHPChanged);
	}

	public void ClearTargetActorParameter()
	{
		// A cancelled drain never reaches the line that clears IsDeltaActive.
		m_animateDeltaTask?.StopExec();
		ClearValueChangeCallback();
		m_targetHPRatioParameter = null;
	}

	private async UniTask ExecAnimateDeltaTask(System.Threading.CancellationToken _ctoken)
	{
		// Example: a drop from 0.8 to 0.6 at 0.25 per second holds for 1.5 s, then drains for 0.8
		// s.
		await UniTask.Delay(TimeSpan.FromSeconds(m_freshDamageAnimateDeltaDelayDuration)).WithCancellation(_ctoken);
		while (m_deltaFillGauge.DeltaAbsoluteFillAmount > m_deltaFillGauge.BasisFillAmount)
		{
			// Multiplying by deltaTime makes the drain speed a rate per second, independent of
			// frame rate.
			m_deltaFillGauge.DeltaAbsoluteFillAmount -= Time.deltaTime * m_animateDeltaDelayDrainSpeed;
			await UniTask.WaitForEndOfFrame(_ctoken);
		}
		m_deltaFillGauge.IsDeltaActive = false;
	}

	protected override void OnCreate()
	{
		base.OnCreate();
		m_deltaFillGauge.Create();
		m_animateDeltaTask = new CancellableTask(ExecAnimateDeltaTask);
	}

	protected override void DoDispose()
	{
		if ((bool)m_deltaFillGauge)
		{
			m_deltaFillGauge.Dispose();
			m_deltaFillGauge = null;
		}
		if (m_animateDeltaTask != null)
		{
			m_animateDeltaTask.Dispose();
			m_animateDeltaTask = null;
		}
		ClearValueChangeCallback();
		if (m_onHPRatioChanged != null)
		{
			m_onHPRatioChanged.RemoveAllListeners();
			m_onHPRatioChanged = null;
		}
		m_targetHPRatioParameter = null;
	}
}
