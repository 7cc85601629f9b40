/*
 * Three-button selection dialog. Init orders buttons A, B and C so Result 0, 1 and 2 map to them
 * in that order. Both Show overloads pack the three contents into the base params array.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;
using System;
using Rensaren.GameFrame;

public class UXThreeWayDialog : UXMultiSelectDialog
{
	// ==================

	[SerializeField]
	private UXTextButton	m_buttonA;
	[SerializeField]
	private UXTextButton	m_buttonB;
	[SerializeField]
	private UXTextButton	m_buttonC;

	// ==================

	protected override void Init()
	{
		// Array order defines the Result index and the default cancel button, A.
		m_activeTextButtonArray = new UXTextButton[3]
		{
			m_buttonA,
			m_buttonB,
			m_buttonC
		};
	}

	protected override void DoDispose()
	{
		// base.DoDispose disposes the buttons through the array; these fields only drop their
		// references.
		m_buttonB = null;
		m_buttonC = null;

		base.DoDispose();
	}

	// ==================

	public new async UniTask	Show(char[] _cMessageContent, char[] _cButtonAContent, char[] _cButtonBContent, char[] _cButtonCContent, int _nInitSelectIdx = DefaultInitSelectIndex, Action<object> _onClosedCallback = null)
	{
		// Always passes exactly three entries, matching the array length so the count check in
		// ShowCommon passes.
		await base.Show(_cMessageContent, _nInitSelectIdx, _onClosedCallback, new char[][]{_cButtonAContent, _cButtonBContent, _cButtonCContent});
	}

	public new async UniTask	Show(string _sMessageContent, string _sButtonAContent, string _sButtonBContent, string _sButtonCContent, int _nInitSelectIdx = DefaultInitSelectIndex, Action<object> _onClosedCallback = null)
	{
		await base.Show(_sMessageContent, _nInitSelectIdx, _onClosedCallback, new string[]{_sButtonAContent, _sButtonBContent, _sButtonCContent});
	}

	// ==================
}
