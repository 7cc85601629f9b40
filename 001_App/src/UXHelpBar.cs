using App.Core;
using static App.DataTableHelpBarProfile;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using System;
using System.Threading;
using UnityEngine;
using App;

/// <summary>
/// A help bar that explains in the bottom-right corner key bindings specific to the current context.
/// </summary>
public sealed class UXHelpBar : UXCommonBase
{
	//### INSPECTOR PROPERTIES

	[SerializeField]
	private UXHelpBarCellGroup m_cellGroup;
	[SerializeField]
	private UXFormattedImage m_bgImage;

	[SerializeField, Range(0, 4)] // 0 through (Enum.GetNames(typeof(EInputUIType)).Length - 1)
	private int m_activeInputUIType;

	//### PUBLIC ACCESSORS

	public bool IsVisible
	{
		get => gameObject.activeSelf;
		set => gameObject.SetActive(value);
	}

	/// <summary>
	/// Throws up a temporary helpbar that can be reverted.
	/// </summary>
	public void SetInterruptHelpBarProfileID(ID _eHelpBarProfileID)
	{
		// A hidden bar ignores interrupts and leaves the stack untouched. A Revert issued while
		// hidden likewise does nothing, so pushes and pops can fall out of step across hiding.
		if (!IsVisible)
			return;

		// The current profile is pushed before it is replaced, so Revert restores it. Nested
		// interrupts unwind in last-in, first-out order.
		m_eHelpBarProfileIDInterruptStack.Push(m_cellGroup.HelpBarProfileID);
		m_cellGroup.HelpBarProfileID = _eHelpBarProfileID;
	}

	/// <summary>
	/// Returns to a previously dropped helpbar profile. If there are none, there is no effect.
	/// </summary>
	public void RevertInterruptHelpBarProfileID()
	{
		if (!IsVisible)
			return;

		if (!m_eHelpBarProfileIDInterruptStack.IsEmpty())
			m_cellGroup.HelpBarProfileID = m_eHelpBarProfileIDInterruptStack.Pop();
	}

	public void Show(ID _eHelpBarProfileID)
	{
		IsVisible = true;
		m_cellGroup.HelpBarProfileID = _eHelpBarProfileID;
		// Clearing after the new profile is set means interrupts pushed before this Show can never
		// be reverted into.
		m_eHelpBarProfileIDInterruptStack.Clear();
	}

	//### UX LIFETIME

	protected override Func<CancellationToken, UniTask> AsyncInitFunc => AsyncInit;

	private async UniTask AsyncInit(CancellationToken _cancellationToken)
	{
		var dataTable = CartridgeBase<DataTable>.Instance;
		// Waits, polling on Update, until the data table is ready. Cells and background are only
		// created after that.
		await UniTask.WaitUntil(
			() => dataTable.IsReady(),
			PlayerLoopTiming.Update
		);

		m_activeInputUIType = GameFrame.GetCartridge<PersistentUIControllerGF>().KeySpriteController.ActiveInputUIType;
		m_cellGroup.Create();
		m_bgImage.Create();

		if (CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.EnhanceTextLegibility)
		{
			// With enhanced legibility the background is forced fully opaque.
			m_bgImage.Alpha = 1.0f;
		}
	}

	protected override void DoDispose()
	{
		if (null != m_eHelpBarProfileIDInterruptStack)
		{
			m_eHelpBarProfileIDInterruptStack.Clear();
			m_eHelpBarProfileIDInterruptStack = null;
		}

		if (null != m_bgImage)
		{
			m_bgImage.Dispose();
			m_bgImage = null;
		}

		if (null != m_cellGroup)
		{
			m_cellGroup.Dispose();
			m_cellGroup = null;
		}

		base.DoDispose();
	}

	private System.Collections.Generic.Stack<ID> m_eHelpBarProfileIDInterruptStack = new();
}
