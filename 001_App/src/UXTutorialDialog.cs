/*
 * Alert dialog that shows one tutorial page. Show waits until the DataTable and persistent UI
 * controller instances are up. It then asks the pane to refresh with the page and waits for
 * loading to finish before opening the alert with a localised check label. The pane is created
 * during async init, releases its images on close and is disposed with the dialog.
 */
using System;
using App;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;

public sealed class UXTutorialDialog : UXAlertDialog
{
	[SerializeField]
	private UXTutorialGenericPane	m_tutorialGenericPane;

	private async UniTask ShowCommon(DataTableTutorialPage.ID _ePageID)
	{
		// Both waits finish before any refresh request is made.
		await UniTask.WaitUntil(() => CartridgeBase<DataTable>.isInstancing);
		await UniTask.WaitUntil(() => CartridgeBase<PersistentUIControllerGF>.isInstancing);

		// The request and the wait below make sure the page has finished loading before the alert
		// opens.
		m_tutorialGenericPane.RequestRefresh(_ePageID);
        await UniTask.WaitUntil(() => !m_tutorialGenericPane.IsLoadingRefresh);
    }

	public async UniTask Show(DataTableTutorialPage.ID _ePageID, Action<object> _onClosedCallback = null)
	{
		await ShowCommon(_ePageID);
		// A null message; only the localised check label is passed as text.
		await base.Show(null, DataTableExtensions.GetLocalizedText(DataTableText.ID.General_Check), _onClosedCallback);
	}

	protected override void PlayPopUpSE()
	{
		UXSEPlayer.Play(UXSEPlayer.eSE.ShowTutorial);
	}

	protected override void OnClosed()
	{
		// Images are released before base close handling runs.
		m_tutorialGenericPane.RequestImageRelease();

		base.OnClosed();
	}

	// ==================

	protected override Func<System.Threading.CancellationToken, UniTask> AsyncInitFunc
	{
		get
		{
			return AsyncInit;
		}
	}

	private async UniTask AsyncInit(System.Threading.CancellationToken _cancellationToken)
	{
		m_tutorialGenericPane.Create();
		// Async init finishes only once the pane reports it is created.
		await UniTask.WaitUntil(() => m_tutorialGenericPane.IsCreated);
	}

	protected override void DoDispose()
	{
		if(null != m_tutorialGenericPane)
		{
			m_tutorialGenericPane.Dispose();
			m_tutorialGenericPane = null;
		}

		base.DoDispose();
	}

	// ==================
}
