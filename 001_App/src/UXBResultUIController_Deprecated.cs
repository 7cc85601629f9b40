/*
 * Runs an older four-state result screen. Create builds the state hash table, sets up the
 * clickable area, the score counter and the time display, and records the remaining mission time
 * at that moment. A click or an OK press polled in the fixed update calls OnAdvance. OnAdvance
 * fires X_Button only while Result_Loop is the current state. Entering Complete raises
 * OnCompleteEvent. InitDisplay hides the score, caches the money value and shows the elapsed time.
 * OnStartDisplayScore shows the score and rolls it up to that cached value.
 */
using System;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using UnityEngine;
using UnityEngine.Events;
using App.Core;
using App;

public class UXBResultUIController_Deprecated : UXFormattedAnimator
{
	UnityEvent m_onCompleteEvent = new UnityEvent();
	[SerializeField]
	UXClickableArea m_clickableArea;
	[SerializeField]
	UXDigitSpriteSetNumberController m_scoreNumberController;
	[SerializeField]
	float m_scoreRollingCounterDuration = 1f;
	[SerializeField]
	UXDigitSpriteSetMinSecTimeDisplay m_elapsedTimeDisplay;
	int[] m_asmStateFullPathHashArray;
	int m_eCurrentASMState;
	GFCInput m_input;
	DigitSpriteSetRollingCounterTask m_scoreRollingCounterTask;
	long m_lCachedScore;
	int m_nInitialRemainingMissionTime;
	GameManager m_gameManager;

	private static class AnimParam
	{
		public static string X_Button = "X_Button";
	}

	/// <summary>
	/// The values are indices into m_asmStateFullPathHashArray, in the same order as aAnimStates in
	/// Create.
	/// </summary>
	private static class ASMState
	{
		public const int Result_In = 0;
		public const int Result_Loop = 1;
		public const int Result_Out = 2;
		public const int Complete = 3;
		public const int Count = 4;
	}

	private void OnAnimEnter(UnityEngine.Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		m_eCurrentASMState = IEnumerableExtensions.IndexOf(m_asmStateFullPathHashArray, stateInfo.fullPathHash);

		if (m_eCurrentASMState == ASMState.Complete)
		{
			OnComplete();
		}
	}

	private void OnAdvance()
	{
		if (m_eCurrentASMState == ASMState.Result_Loop)
		{
			Animator.SetTrigger(AnimParam.X_Button);
		}
	}

	public UnityEvent OnCompleteEvent
	{
		get
		{
			return m_onCompleteEvent;
		}
	}

	private void OnComplete()
	{
		m_onCompleteEvent.Invoke();
	}

	public void InitDisplay()
	{
		IsScoreActive = false;
		// Resetting the lerp value makes the next roll count up from 0.
		m_scoreRollingCounterTask.CachedLerpValue = 0L;

		m_lCachedScore = m_gameManager.Money;
		int remainingSecs = UXBRootUIController.ConvertRawRemainingMissionTimeToSecs(m_gameManager.MissionRestTime);
		// The elapsed time is the difference from the value recorded in Create. For example, 300
		// seconds left at Create and 180 seconds left now gives 120.
		int elapsedSecs = m_nInitialRemainingMissionTime - remainingSecs;

		m_elapsedTimeDisplay.RefreshDuration(elapsedSecs);
	}

	private bool IsScoreActive
	{
		get
		{
			return m_scoreNumberController.gameObject.activeSelf;
		}
		set
		{
			m_scoreNumberController.gameObject.SetActive(value);
		}
	}

	private void OnStartDisplayScore()
	{
		IsScoreActive = true;

		// Replaces the 1 second duration set in Create with the serialized duration before each
		// roll.
		m_scoreRollingCounterTask.ReplaceTimerDuration(m_scoreRollingCounterDuration);
		m_scoreRollingCounterTask.StartContinuous(m_lCachedScore);
	}

	protected override bool RunCreateOnAwake
	{
		get
		{
			return false;
		}
	}

	public void Create(GameManager _gameManager, GFCInput _input)
	{
		Create();
		m_gameManager = _gameManager;

		string[] aAnimStates =
		{
			nameof(ASMState.Result_In),
			nameof(ASMState.Result_Loop),
			nameof(ASMState.Result_Out),
			nameof(ASMState.Complete)
		};

		m_asmStateFullPathHashArray = AnimatorStateMachineBehaviourUtils.GenerateAnimStateFullPathHashArray(aAnimStates, true, "Base Layer");

		m_input = _input;

		m_clickableArea.Create();
		m_clickableArea.OnClickEvent.AddListener(new UnityAction(OnAdvance));

		m_scoreNumberController.Create();
		// The 1 second duration given here is overridden in OnStartDisplayScore.
		m_scoreRollingCounterTask = new DigitSpriteSetRollingCounterTask(m_scoreNumberController, 1f);
		m_scoreRollingCounterTask.ActiveCountMethod = RollingCounterTaskBase.CountMethod.CountPerDigit;

		m_elapsedTimeDisplay.Create();

		m_nInitialRemainingMissionTime = UXBRootUIController.ConvertRawRemainingMissionTimeToSecs(m_gameManager.MissionRestTime);
	}

	protected override System.Action<float> FixedUpdateAction
	{
		get
		{
			return _fixedUpdate;
		}
	}
	protected virtual void _fixedUpdate(float _fFixedDeltaTime)
	{
		// An OK press here takes the same path as a click on m_clickableArea.
		if (m_input.ButtonDown(PlatformSpecificGF.Instance.GenericManager.OKButton))
		{
			OnAdvance();
		}
	}

	private void OnEnable()
	{
		if (null == Animator)
		{
			CacheReferences();
		}

		AnimatorStateMachineBehaviourUtils.RegisterOnEnterEventAll(Animator, OnAnimEnter);
		// Resets the state to Result_In each time the object is enabled.
		m_eCurrentASMState = 0;
	}

	protected override void DoDispose()
	{
		base.DoDispose();

		m_gameManager = null;

		m_asmStateFullPathHashArray = null;

		m_input = null;

		if (null != m_clickableArea)
		{
			m_clickableArea.Dispose();
			m_clickableArea = null;
		}

		if (m_onCompleteEvent != null)
		{
			m_onCompleteEvent.RemoveAllListeners();
			m_onCompleteEvent = null;
		}

		if (null != m_scoreNumberController)
		{
			m_scoreNumberController.Dispose();
			m_scoreNumberController = null;
		}

		if (m_scoreRollingCounterTask != null)
		{
			m_scoreRollingCounterTask.Dispose();
			m_scoreRollingCounterTask = null;
		}

		if (null != m_elapsedTimeDisplay)
		{
			m_elapsedTimeDisplay.Dispose();
			m_elapsedTimeDisplay = null;
		}
	}
}
