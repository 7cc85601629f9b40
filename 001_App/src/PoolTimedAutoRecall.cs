using System;
using UnityEngine;

/// <summary>
/// Base class for components to be attached to child game objects of pool objects, to allow timed
/// auto-recall to the master pool
/// </summary>
public abstract class PoolTimedAutoRecall<T> : Rensaren.GameFrame.LauncherWakeupCartridgeBase<PoolTimedAutoRecall<T>>, IPoolSlave<T>, IDisposable
	where T : UnityEngine.Object
{
	/// <summary>
	/// Set through MasterPool, which casts, so the pool passed in must be a
	/// CachedObjectList&lt;T&gt; or the cast throws.
	/// </summary>
	private CachedObjectList<T> m_masterPool;
	/// <remarks>
	/// In this context, the seconds in which the pooled object can remain checked out
	/// </remarks>
	private TimedTask m_timedTask;
	
	private T m_pooledObject;


	public BaseCachedObject<T> MasterPool
	{
		set { m_masterPool = (CachedObjectList<T>)value; }
	}


	/// <summary>
	/// The timer's existence marks creation; Dispose clears it, so a disposed component counts as
	/// not created again.
	/// </summary>
	private bool IsCreated { get { return null != m_timedTask; } }
	/// <summary>
	/// When the timer finishes, the stored object is handed back to the pool that Create supplied.
	/// </summary>
	private void OnDurationComplete()
	{
		m_masterPool.RequestRecallTarget(m_pooledObject);
	}
	
	/// <summary>
	/// Should only be called once, if there is doubt about whether it has already
	/// been created, the method handles that automatically
	/// </summary>
	public void Create(BaseCachedObject<T> _masterPool, T _pooledObject, float _fDuration)
	{
		MasterPool = _masterPool;
		m_pooledObject = _pooledObject;
		// Repeated Create calls keep the first timer and its listener and only change its
		// duration, so the listener is never added twice.
		if (!IsCreated)
		{
			m_timedTask = new TimedTask(_fDuration, false);
			m_timedTask.OnCompleteEvent.AddListener(OnDurationComplete);
		}
		else
		{
			m_timedTask.ReplaceTimerDuration(_fDuration);
		}
	}
	
	public void Dispose()
	{
		DoDispose();
	}

	protected virtual void DoDispose()
	{
		m_masterPool = null;
		if (null != m_timedTask)
		{
			m_timedTask.Dispose();
			m_timedTask = null;
		}
	}

	/// <summary>
	/// Each enable restarts the countdown, which gives every checkout a full duration.
	/// </summary>
	private void OnEnable()
	{
		if (!IsCreated)
		{
			Debug.LogError($"Enabled before Created!");
			return;
		}
		
		m_timedTask.RestartExec();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		DoDispose();
	}
}
