/*
 * Keeps an animator in step with an IUXAnimationSynchronizer: each reported enabled duration
 * becomes a normalized time that the animator seeks to. Call Create with the synchronizer, because
 * OnCreate subscribes to it. The state length is sampled again each time the component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;
using App;

public class UXSynchronizedSlaveAnimator : UXFormattedAnimator
{
	[SerializeField]
	private int m_synchronizeStateIndex = 0;
	private IUXAnimationSynchronizer m_synchronizer;

	private void OnEnable()
	{
		AnimatorStateInfo animStateInfo = Animator.GetCurrentAnimatorStateInfo(m_synchronizeStateIndex);
		// 防止被除数为0.
		m_fAnimationLength = MathUtils.DivideByZeroSafe(animStateInfo.length);
	}

	private float m_fAnimationLength = 1;

	protected override bool RunCreateOnAwake => false;

	public void Create(IUXAnimationSynchronizer _synchronizer)
	{
		m_synchronizer = _synchronizer;
		Create();
	}

	protected override void OnCreate()
	{
		base.OnCreate();
		m_synchronizer.OnRefreshEnabledDuration.AddListener((float _fEnabledDuration)=>
		{
			if (!isActiveAndEnabled)
			{
				return;
			}
			// Elapsed time over the sampled length gives the normalized time: 1.5 seconds over a
			// 1-second length gives 1.5.
			Animator.Play(m_synchronizeStateIndex, -1, _fEnabledDuration / m_fAnimationLength);
		});
	}

	protected override void DoDispose()
	{
		base.DoDispose();
		m_synchronizer = null;
	}
}
