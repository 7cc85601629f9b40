/*
 * Test panel that, once the frame is ready, fetches the input cartridge, creates the fullscreen
 * mana window and waits until it reports created. After that, any button or a left click while the
 * window is closed pops up the logo movie with auto-close on.
 */
using System;

using UnityEngine;

using Cysharp.Threading.Tasks;

using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;


public class ManaTestController
:	UXMasterPanel 
{
	#region Accessors
	public override int				SubPanelCount
	{
		get { return 0; }
	}
	
	protected GFCInput				Input
	{
		get { return m_input; }
	}
	#endregion
	

	#region Implimentation
	protected override	void		OnCreate()
	{
		base.OnCreate();

		StartingTask(GameFrame.appCancelToken).Forget();
	}
	
	private async UniTaskVoid		StartingTask(System.Threading.CancellationToken _cancellationToken)
	{
		await GameFrame.AllReadyWaitTask().WithCancellation(GameFrame.appCancelToken);

		await UniTask.DelayFrame(delayFrameCount: 0, PlayerLoopTiming.Update);

		m_input						= GameFrame.GetCartridge<GFCInput>();

		
		m_manaWindow.Create();

		await UniTask.WaitUntil(() => m_manaWindow.IsCreated, PlayerLoopTiming.Update);

		// _update checks this flag first, so input is only read once m_input is set and the window
		// exists.
		m_bIsAsyncInit				= true;
	}
	
	protected override void			_update(float _fDeltaTime)
	{
		if (!m_bIsAsyncInit) return;

		// No new popup starts while one is open.
		if (m_manaWindow.IsOpen) return;

		if (Input.AnyButtonDown() || Input.MouseButtonDown(GFCInput.MouseButtonType.Left))
		{
			// The selection callback is empty; only the popup itself matters here.
			m_manaWindow.PopUpForMana(App.DataTableMovie.ID.CLELogo, (dialogSelectIdx) => {}, _bIsAutoClose: true);
		}
	}
	#endregion

	#region Member Variables
	[SerializeField]
	private UXFullscreenManaWindow	m_manaWindow					= default;
	
	private GFCInput				m_input							= null;

	private bool					m_bIsAsyncInit					= false;
	#endregion
}
