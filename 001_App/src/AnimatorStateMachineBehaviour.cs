/*
 * Relays the animator's state enter and exit callbacks into two UnityEvents, so code outside the
 * controller asset can subscribe to them. Each callback passes the animator, state info and layer
 * index to every listener of its event.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
public class AnimatorStateMachineBehaviour : StateMachineBehaviour
{
	[Serializable]
	public class ASMOnStateEvent : UnityEvent<Animator,AnimatorStateInfo,int>
	{
	}

	private ASMOnStateEvent m_asmOnStateEnterEvent = new ASMOnStateEvent();

	public ASMOnStateEvent AsmOnStateEnterEvent => m_asmOnStateEnterEvent;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		m_asmOnStateEnterEvent.Invoke(animator, stateInfo, layerIndex);
	}

	private ASMOnStateEvent m_asmOnStateExitEvent = new ASMOnStateEvent();

	public ASMOnStateEvent AsmOnStateExitEvent => m_asmOnStateExitEvent;

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		m_asmOnStateExitEvent.Invoke(animator, stateInfo, layerIndex);
	}
}
