/*
 * Works as the lamp button for a talk-event row: highlight and normal states call the callbacks
 * given to Initialize, and confirming runs the base handling and then the action from
 * SetConfirmedAction, if one is set. ChangeLampColor sets the lamp's alpha to 1.0 or 0.2 and keeps
 * its color.
 */
using App.Core;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using App;
using TMPro;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;

public class UXHDebugTalkEventSelectableIcon : UXEventButton
{
	[SerializeField]
	private Image m_imageLamp;

	private System.Action m_onHighlightAction;
	private System.Action m_onNormalAction;
	private System.Action m_onConfirmedAction;

	public void Initialize(System.Action _onHighlightAction, System.Action _onNormalAction)
	{
		m_onHighlightAction = _onHighlightAction;
		m_onNormalAction = _onNormalAction;
	}

	/// <summary>
	/// Each call replaces the previous action; with none set, confirm does only the base handling.
	/// </summary>
	public void SetConfirmedAction(System.Action _onConfirmedAction)
	{
		m_onConfirmedAction = _onConfirmedAction;
	}

	public void ChangeLampColor(bool _isEnableFlag)
    {
        var tempColor = m_imageLamp.color;
        tempColor.a = _isEnableFlag ? 1.0f : 0.2f;
        m_imageLamp.color = tempColor;
    }

	protected override void MakeHighlight()
	{
		m_onHighlightAction?.Invoke();
	}

	protected override void MakeNormal()
	{
		m_onNormalAction?.Invoke();
	}

	protected override void OnConfirmedExecuteEvent()
	{
		base.OnConfirmedExecuteEvent();
		
		m_onConfirmedAction?.Invoke();
	}
}
