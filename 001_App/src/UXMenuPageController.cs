/*
 * Test cartridge that switches the selection between two menu buttons with the pad. On first
 * initialize it creates both buttons and selects index 0. Each fixed update, once input is ready,
 * pad down and pad up step the index forward or back within the two-button count. Setting the
 * index unlocks only the matching button and locks the other.
 */
using UnityEngine;
using UnityEngine.UI;

using App.Core;

using UniRx;

using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;

[AddComponentMenu("App/Launcher/Cartridge/UXMenuPageController")]
internal class UXMenuPageController
:	LauncherCartridgeBase<UXMenuPageController>
{
	public sealed override void Register()
	{
		Entry(
			(_) => _firstTimeInitialize(_),
			update:			null,
			fixedUpdate:		(_) => _fixedUpdate(_),
			lateUpdate:		null
		);
	}

	
	#region Implimentation
	private void		_firstTimeInitialize(UniRx.Unit _nUnit)
	{
		m_testMenuButtonA.Create();
		m_testMenuButtonB.Create();

		// Runs after both Create calls, because the setter writes lock state to both buttons.
		TestSelectedMenuButtonIndex					= 0;
	}
	
	private void		_fixedUpdate(float _fFixedDeltaTime)
	{
		GFCInput					input				= GameFrame.GetCartridge<GFCInput>();
		if (null == input) return;

		// No pad input is read until the input cartridge reports ready.
		if (!input.IsReady()) return;
		
		if (input.ButtonDown(GFCInput.ButtonType.PadDown))
		{
			TestSelectedMenuButtonIndex					= MathUtils.LoopingIncrement(TestSelectedMenuButtonIndex, TestSelectedMenuButtonCount);
		}
		if (input.ButtonDown(GFCInput.ButtonType.PadUp))
		{
			TestSelectedMenuButtonIndex					= MathUtils.LoopingDecrement(TestSelectedMenuButtonIndex, TestSelectedMenuButtonCount);
		}
	}
	
	protected override void			OnDestroy()
	{
		base.OnDestroy();
	}
	#endregion
	
	
	#region Variables
	[SerializeField]
	private UXMenuButton			m_testMenuButtonA					= null;
	
	[SerializeField]
	private UXMenuButton			m_testMenuButtonB					= null;
	
	private int						m_nTestSelectedMenuButtonIndex		= 0;
	#endregion
	
	#region Accessors
	private int						TestSelectedMenuButtonIndex
	{
		get { return m_nTestSelectedMenuButtonIndex; }
		// Each assignment pushes lock state to both buttons: index 0 unlocks A and locks B, and
		// index 1 does the reverse.
		set
		{
			m_nTestSelectedMenuButtonIndex				= value;
			
			m_testMenuButtonA.IsLocked					= m_nTestSelectedMenuButtonIndex != 0;
			m_testMenuButtonB.IsLocked					=(m_nTestSelectedMenuButtonIndex != 1);
		}
	}

	private int						TestSelectedMenuButtonCount
	{
		get { return 2; }
	}

	
	#endregion
}
