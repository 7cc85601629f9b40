/*
 * Abstract selection dialog with any number of text buttons, which a subclass supplies through
 * Init. OnCreate wires each button. An early confirmation locks the outcome and disables
 * submission on all buttons. A full confirmation mutes that button, stores its index as Result and
 * hides the dialog. Show checks the content count and the initial index, mutes every button, fills
 * texts and message, then awaits the base Show. Buttons stay unsubmittable and muted until
 * OnOpenEnd re-enables them. Cancelling reports index 0.
 */
using System;
using App;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public abstract class UXMultiSelectDialog : UXAutocloseDialog
{
	protected UXTextButton[] m_activeTextButtonArray;

	[SerializeField]
	private AppConsts.General.eAxis m_buttonNavigationAxis;

	// ==================

	public const int	DefaultInitSelectIndex = 0;

	// ==================

	private int	m_nInitSelectIndex;

	// ==================

	protected abstract void Init();

	// ==================

	private void OnButtonIndexEarly(int _nIdx)
	{
		// Locking at the early stage stops the cancel button and other buttons from overriding the
		// choice before the full confirmation arrives.
		LockOutcome();
	}

	protected override void OnLockOutcome()
	{
		base.OnLockOutcome();

		for(int i = 0; i < m_activeTextButtonArray.Length; ++i)
		{
			m_activeTextButtonArray[i].Button.EnableSubmission = false;
		}
	}

	private void OnButtonIndex(int _nIdx)
	{
		// A disabled component ignores confirmations.
		if(!enabled)
		{
			return;
		}

		m_activeTextButtonArray[_nIdx].Button.Mute(true);
		// Result is the button's position in the array. The third button, for example, yields 2.
		Result = _nIdx;

		Hide();
	}

	public void SelectButtonIndex(int _nIdx)
	{
		UXAutocloseDialog.SelectButton(m_activeTextButtonArray[_nIdx].Button);
	}

	protected void ReinitNavigation()
	{
		var aSelectableArray = new Selectable[m_activeTextButtonArray.Length];
		for(int i = 0; i < m_activeTextButtonArray.Length; ++i)
		{
			aSelectableArray[i] = m_activeTextButtonArray[i].Button;
		}

		UXUtils.ReinitNavigation(aSelectableArray, m_buttonNavigationAxis);
	}

	private int InitSelectIndex
	{
		get
		{
			return m_nInitSelectIndex;
		}

		set
		{
			m_nInitSelectIndex = value;
		}
	}

	// ==================

	protected override void OnCreate()
	{
		base.OnCreate();

		Init();

		if(null == m_activeTextButtonArray)
		{
			Debug.LogError("m_activeTextButtonArray still null!");
			return;
		}
		for(int i = 0; i < m_activeTextButtonArray.Length; ++i)
		{
			// A per-iteration copy, so each listener captures its own index and not the shared
			// loop variable.
			int nClosureIdx = i;

			m_activeTextButtonArray[i].Create();
			m_activeTextButtonArray[i].Button.OnIsSelectionConfirmedEarlyEvent.AddListener((_button) => { OnButtonIndexEarly(nClosureIdx); });
			m_activeTextButtonArray[i].Button.OnIsSelectionConfirmedEvent.AddListener((_button) => { OnButtonIndex(nClosureIdx); });
		}

		ReinitNavigation();

		// With no cancel selectable assigned, the first button takes that role. This matches
		// DoOnHideFromCancel reporting index 0.
		if(null == CancelSelectable && 0 != m_activeTextButtonArray.Length)
		{
			CancelSelectable = m_activeTextButtonArray[0].Button;
		}
	}

	protected override void DoDispose()
	{
		if(null != m_activeTextButtonArray)
		{
			for(int i = 0; i < m_activeTextButtonArray.Length; ++i)
			{
				if(null == m_activeTextButtonArray[i])
				{
					continue;
				}

				m_activeTextButtonArray[i].Dispose();
				m_activeTextButtonArray[i] = null;
			}

			m_activeTextButtonArray = null;
		}

		base.DoDispose();
	}

	// ==================

	private bool ShowCommon(int _nContentLength, int _nInitSelectIdx = DefaultInitSelectIndex)
	{
		if(null == m_activeTextButtonArray)
		{
			Debug.LogError("m_activeTextButtonArray still null!");
			return false;
		}

		if(_nContentLength != m_activeTextButtonArray.Length)
		{
			Debug.LogError(string.Format("_nContentLength: {0} doesn't match m_activeTextButtonArray.Length: {1}!", _nContentLength, m_activeTextButtonArray.Length));
			return false;
		}

		if(_nInitSelectIdx < 0 || _nInitSelectIdx >= m_activeTextButtonArray.Length)
		{
			Debug.LogError(string.Format("_nInitSelectIdx: {0} is out of range: 0~{1}!", _nInitSelectIdx, m_activeTextButtonArray.Length));
			return false;
		}

		foreach(var button in m_activeTextButtonArray)
		{
			button.Button.Mute(true);
		}

		InitSelectIndex = _nInitSelectIdx;

		return true;
	}

	protected async UniTask Show(char[] _cMessageContent, int _nInitSelectIdx = DefaultInitSelectIndex, Action<object> _onClosedCallback = null, params char[][] _cButtonContent)
	{
		// Null or empty content returns before the base Show, so the close callback is never
		// passed on.
		if(null == _cButtonContent)
		{
			Debug.LogError("_cButtonContent is null!");
			return;
		}
		if(0 == _cButtonContent.Length)
		{
			Debug.LogError("_cButtonContent has zero length!");
			return;
		}

		if(!ShowCommon(_cButtonContent.Length, _nInitSelectIdx))
		{
			return;
		}

		for(int i = 0; i < m_activeTextButtonArray.Length; ++i)
		{
			// Button i receives content i, so the order of the arguments fixes the Result index.
			m_activeTextButtonArray[i].Text.Text.SetCharArray(_cButtonContent[i]);
		}

		SetUpMessage(_cMessageContent);

		await base.Show(_onClosedCallback);
	}

	protected async UniTask Show(string _sMessageContent, int _nInitSelectIdx = DefaultInitSelectIndex, Action<object> _onClosedCallback = null, params string[] _sButtonContent)
	{
		if(null == _sButtonContent)
		{
			Debug.LogError("_sButtonContent is null!");
			return;
		}
		if(0 == _sButtonContent.Length)
		{
			Debug.LogError("_sButtonContent has zero length!");
			return;
		}

		if(!ShowCommon(_sButtonContent.Length, _nInitSelectIdx))
		{
			return;
		}

		for(int i = 0; i < m_activeTextButtonArray.Length; ++i)
		{
			m_activeTextButtonArray[i].Text.SetTextBasic(_sButtonContent[i]);
		}

		SetUpMessage(_sMessageContent);

		await base.Show(_onClosedCallback);
	}

	protected override void OnOpenStart()
	{
		base.OnOpenStart();

		for(int i = 0; i < m_activeTextButtonArray.Length; ++i)
		{
			// Submission stays off through the open transition and is switched back on in
			// OnOpenEnd.
			m_activeTextButtonArray[i].Button.EnableSubmission = false;
			m_activeTextButtonArray[i].Button.SetExternalCanTransition(true);	//For uninterrupted transition away from zero input
		}
		// Clears any existing selection before the initial button is selected.
		ClearSelectable();
		SelectButtonIndex(InitSelectIndex);
	}

	protected sealed override void OnOpenStartUnique()
	{
		// Autoclose dialogs leave the help bar profile unchanged.
		if(IsAutoclose)
		{
			return;
		}

		InterruptHelpBar(DataTableHelpBarProfile.ID.UI_General_VerticalLayoutGroupDialogue);
	}

	protected override void OnOpenEnd()
	{
		base.OnOpenEnd();

		foreach(var button in m_activeTextButtonArray)
		{
			button.Button.Mute(false);
			button.Button.EnableSubmission = true;
		}
	}

	// ==================

	protected sealed override void OnClosedUnique()
	{
		RevertInterruptHelpBar();
	}

	protected override void DoOnHideFromCancel()
	{
		Result = 0;	//First one defaults to cancel
		PlayCancelSE();
	}

	protected override bool SupportsCancel
	{
		get
		{
			return	true;
		}
	}

	// ==================
}
