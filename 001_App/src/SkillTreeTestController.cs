/*
 * Test panel with no sub-panels: it waits for the frame to report all cartridges ready and for an
 * Update-timed zero-frame delay, then sets the flag its update checks, and otherwise does nothing.
 */
using System;

using UnityEngine;

using Cysharp.Threading.Tasks;

using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;


public class SkillTreeTestController
:	UXMasterPanel 
{
	#region Accessors
	public override int				SubPanelCount
	{
		get { return 0; }
	}
	#endregion

	#region Implimentation
	protected override void			OnCreate()
	{
		base.OnCreate();

		StartingTask(GameFrame.appCancelToken).Forget();
	}

	private async UniTaskVoid		StartingTask(System.Threading.CancellationToken _cancellationToken)
	{
		await GameFrame.AllReadyWaitTask().WithCancellation(GameFrame.appCancelToken);

		await UniTask.DelayFrame(delayFrameCount: 0, PlayerLoopTiming.Update);

		m_bIsAsyncInit				= true;
	}

	protected override void			_update(float _fDeltaTime)
	{
		if (!m_bIsAsyncInit) return;
	}

	#endregion
	
	#region Member Variables
	private bool					m_bIsAsyncInit					= false;
	#endregion
}
