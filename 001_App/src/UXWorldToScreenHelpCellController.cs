/*
 * Pairs a world-to-screen follower with a help cell, so the cell tracks a world transform. Both
 * are created when this component is created, not on Awake, and both are disposed with it.
 * SetTargetTransform hands the target straight to the follower.
 */
using UnityEngine;

public class UXWorldToScreenHelpCellController : UXFormattedComponent
{
	[SerializeField]
	private UXWorldToScreen m_worldToScreen;

	[SerializeField]
	private UXHelpCellController m_helpCellController;

	public void SetTargetTransform(Transform _target)
	{
		m_worldToScreen.SetFollowTargetDirect(_target);
	}

	protected override bool RunCreateOnAwake => false;

	protected override void OnCreate()
	{
		base.OnCreate();
		m_worldToScreen.Create();
		m_helpCellController.Create();
	}

	protected override void DoDispose()
	{
		base.DoDispose();
		if ((bool)m_worldToScreen)
		{
			m_worldToScreen.Dispose();
			m_worldToScreen = null;
		}
		if ((bool)m_helpCellController)
		{
			m_helpCellController.Dispose();
			m_helpCellController = null;
		}
	}
}
