/*
 * Shows health panes for up to two bosses, filling slots in request order. The tracked-boss stack
 * doubles as a slot counter: a new boss takes the pane at index Count, and clearing pops in
 * reverse so each pop frees the highest used pane. OnCreate builds both the panes and the stack,
 * so it must run before tracking; until then RequestTrackBoss and IsBossTracked log an error and
 * do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using App.ActorCartridge;

public class UXBBossGroupPane : UXFormattedComponent
{
	private const int c_nMaxBossDisplayCount = 2;

	[SerializeField]
	private UXBBossStatusPane[] m_bossPaneArray;

	private Stack<Actor>? m_trackedBossStack;

	public void RequestTrackBoss(Actor _boss, string? _sDisplayName = null)
	{
		if (null == m_trackedBossStack)
		{
			Debug.LogError("UXBBossGroupPane not initialized!");
			return;
		}

		if (null == _boss)
		{
			Debug.LogError("null _boss!");
			return;
		}

		if (null == _boss.parameter)
		{
			Debug.LogError("_boss parameter is null!");
			return;
		}

		if (null == _boss.parameter.actorParameter)
		{
			Debug.LogError("_boss actorParameter is null!");
			return;
		}

		// With both slots in use, the request only logs an error; for example, at Count 2 of 2
		// nothing changes.
		if (m_trackedBossStack.Count >= c_nMaxBossDisplayCount)
		{
			Debug.LogError($"Insufficient space to track _boss: {_boss} ({m_trackedBossStack.Count}/{c_nMaxBossDisplayCount} UI slots in use)!");
			return;
		}

		// With one boss tracked, Count is 1, so the new boss binds to the second pane and is
		// pushed afterwards.
		var bossPane = m_bossPaneArray[m_trackedBossStack.Count];
		var bossHp = _boss.parameter.actorParameter.hp;
		bossPane.SetTargetActorParameter(bossHp);
		// A null or empty display name falls back to the actor's object name.
		if (string.IsNullOrEmpty(_sDisplayName))
		{
			bossPane.SetBossName(_boss.name);
		}
		else
		{
			bossPane.SetBossName(_sDisplayName);
		}
		bossPane.IsActive = true;

		m_trackedBossStack.Push(_boss);
	}

	public bool IsBossTracked(Actor _boss)
	{
		if (null == m_trackedBossStack)
		{
			Debug.LogError("UXBBossGroupPane not initialized!");
			return false;
		}

		if (null == _boss)
		{
			Debug.LogError("null _boss!");
			return false;
		}

		return m_trackedBossStack.Contains(_boss);
	}

	public void ClearTrackedBosses()
	{
		while (m_trackedBossStack!.Count > 0)
		{
			m_trackedBossStack.Pop();

			// Read after Pop, so Count is the index of the pane the popped boss used: from 2, Pop
			// leaves 1 and pane 1 is cleared first.
			var bossPane = m_bossPaneArray[m_trackedBossStack.Count];
			bossPane.ClearTargetActorParameter();
			bossPane.IsActive = false;
		}
	}

	protected override bool RunCreateOnAwake => false;

	protected override void OnCreate()
	{
		base.OnCreate();

		// Creates only the first two serialized panes, so the array needs at least that many
		// entries.
		for (int i = 0; i < c_nMaxBossDisplayCount; i++)
		{
			m_bossPaneArray[i].Create();
		}

		m_trackedBossStack = new Stack<Actor>(c_nMaxBossDisplayCount);
	}

	protected override void DoDispose()
	{
		if (null != m_bossPaneArray)
		{
			for (int i = 0; i < m_bossPaneArray.Length; i++)
			{
				if (null == m_bossPaneArray[i])
				{
					continue;
				}
				m_bossPaneArray[i].Dispose();
				m_bossPaneArray[i] = null;
			}
			m_bossPaneArray = null;
		}

		if (null != m_trackedBossStack)
		{
			m_trackedBossStack.Clear();
			m_trackedBossStack = null;
		}

		base.DoDispose();
	}
}
