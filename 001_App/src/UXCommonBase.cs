/*
 * Base for a popup-style panel whose Show call runs its whole lifecycle: an optional delay, the
 * open animation, showing until hidden, the close animation, then a callback with the result. The
 * state only moves forward in enum order. ClearState at the start of Show resets it to Opening,
 * and after that Hide, ForceHide and Close can only advance it. Show returns at once while an
 * earlier run has not reached Closed. The open and close animations come from the tween panel when
 * one is assigned; otherwise a fixed 0.2-second tween runs a value from 0 to 1 that subclasses can
 * read.
 */
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public abstract class UXCommonBase : UXFormattedComponent
{
	#region Priority
	private const int c_nMaxPriority = 5;
	[Range(0, c_nMaxPriority)]
	[SerializeField]
	private int m_priority = 0;
	#endregion
	#region CanvasGroup
	[SerializeField]
	private CanvasGroup m_canvasGroup;
	#endregion
	#region TweenHandler
	[SerializeField]
	private UXPanel m_tweenPanel = null;
	#endregion

	public enum eState
	{
		Opening,
		Showing,
		Hiding,
		Closing,
		Closed,
	}

	private eState m_eState = eState.Closed;

	public eState State
	{
		get => m_eState;
		protected set
		{
			Debug.Log($"State: {State}");

			// Backward moves are ignored: Hide during Closing leaves the state at Closing.
			if (m_eState < value)
			{
				m_eState = value;
			}
		}
	}
	/// <summary>
	/// Closing and Closed both count as not open.
	/// </summary>
	public bool IsOpen => eState.Opening == State || eState.Showing == State || eState.Hiding == State;

	protected virtual void ClearState()
	{
		m_bForceHide = false;
		m_eState = eState.Opening;
	}

	#region Getters
	public int Priority => m_priority;
	protected CanvasGroup CanvasGroup => m_canvasGroup;
	public UXPanel TweenPanel => m_tweenPanel;
	public bool HasTweenPanel => null != m_tweenPanel;
	#endregion

	private object m_result = null;
	/// <summary>
	/// Show resets m_result directly to null, which frees this one-shot setter for the next run.
	/// </summary>
	public object Result
	{
		get => m_result;
		protected set
		{
			// 不会被设置第二次
			if (m_result == null)
			{
				m_result = value;
			}
		}
	}
	private float m_fShowDelay = 0.0f;

	private Timer m_delayTimer = new Timer(1.0f, true);

	protected float ShowDelay
	{
		get => m_fShowDelay;
		set
		{
			m_fShowDelay = value;
			m_delayTimer.ResetWithLimit(m_fShowDelay);
		}
	}

	private const float c_fAutocloseDisplayDuration = 1.0f;
	private bool m_bIsAutoclose = false;
	private Timer m_autocloseTimer = new Timer(c_fAutocloseDisplayDuration, true);
	protected bool IsAutoclose => m_bIsAutoclose;

	private const float c_fAutoCloseSpeed = 1.0f;
	private float m_autoCloseSpeed = c_fAutoCloseSpeed;
	public float AutoCloseSpeed
	{
		get => m_autoCloseSpeed;
		// Clamped to at least 0.01 so the display time stays finite: a speed of 0 acts as 0.01,
		// and a 1-second display then lasts 100 seconds.
		set => m_autoCloseSpeed = Mathf.Max(value, 0.01f);
	}
	public void SetDefaultAutoCloseSpeed() => AutoCloseSpeed = c_fAutoCloseSpeed;

	private const float c_fOpeningTweenDuration = 0.2f;

	private bool m_bForceHide = false;

	// Show表示界面从打开到关闭的整个流程
	public virtual async UniTask Show(Action<object>? _onClosedCallback = null, float _fShowDelay = 0.0f, bool _bIsAutoclose = false, float? _fDisplayDuration = null)
	{
		// 不重复操作
		if (State < eState.Closed)
		{
			return;
		}

		// The component stays disabled through the delay and opening, and is enabled only after
		// the open animation ends.
		enabled = false;

		m_result = null;

		ClearState();
		// 自动关闭相关的计时器初始化
		m_bIsAutoclose = _bIsAutoclose;
		if (m_bIsAutoclose)
		{
			m_autocloseTimer.ResetWithLimit(_fDisplayDuration ?? c_fAutocloseDisplayDuration);
		}

		// 延迟显示
		ShowDelay = _fShowDelay;
		if (_fShowDelay > 0.0f)
		{
			await UniTask.Delay(TimeSpan.FromSeconds(_fShowDelay), true);
		}

		// 打开GameObject
		gameObject.SetActive(true);

		OnOpenStart();
		OnOpenStartUnique();
		if (HasTweenPanel)
		{
			TweenPanel.Show(0);
		}

		await OnOpening();

		OnOpenEnd();

		enabled = true;

		// After a hide during opening the state is already Hiding, so the wait below passes at
		// once.
		if (!m_bForceHide)
		{
			State = eState.Showing;
		}

		// 自动关闭的计时器开始
		if (m_bIsAutoclose)
		{
			// Display time is the given duration (or the constant) divided by AutoCloseSpeed; a speed of 2 halves it.
			await UniTask.Delay(TimeSpan.FromSeconds(MathUtils.DivideByZeroSafe(_fDisplayDuration ?? c_fAutocloseDisplayDuration, AutoCloseSpeed)), true);
			Hide();
		}

		// 等待离开显示状态，之后禁用enabled
		await UniTask.WaitUntil(() => eState.Showing < State);
		enabled = false;

		// 任何情况下均会执行关闭逻辑，除非Hide之后会进行获得结果，并回调完成Close流程
		if (State <= eState.Hiding)
		{
			// Reached only through Hide or ForceHide. If Close moved the state to Closing, Close
			// runs these steps and its own callback, and Show's callback is never invoked.
			OnCloseStart();
			if (HasTweenPanel)
			{
				TweenPanel.Hide(0, false);
			}

			await OnClosing();

			State = eState.Closed;

			OnClosed();
			OnClosedUnique();

			if (null != _onClosedCallback)
			{
				_onClosedCallback.Invoke(Result);
			}
		}
	}

	public virtual async UniTask Close(Action<object>? _onClosedCallback = null)
	{
		// 未操作，未手动提前关闭
		if (State <= eState.Showing)
		{
			// A Close during Opening or Showing jumps straight to Closing, so the pending Show
			// sees Closing and skips its own close branch.
			State = eState.Closing;

			OnCloseStart();
			if (HasTweenPanel)
			{
				TweenPanel.Hide(0, false);
			}

			await OnClosing();

			// Unlike in Show, this callback runs before the state becomes Closed and before
			// OnClosed deactivates the GameObject.
			if (null != _onClosedCallback)
			{
				_onClosedCallback.Invoke(Result);
			}

			State = eState.Closed;

			OnClosed();

			OnClosedUnique();
		}
		// 被提前关闭了，等待关闭结束即可
		else
		{
			// Once the state is Hiding or later, this only waits for the running close sequence to
			// reach Closed; if it is already Closed, it returns at once.
			await UniTask.WaitUntil(() => State >= eState.Closed);
		}
	}

	protected virtual void OnOpenStart() { }

	protected virtual void OnOpenStartUnique() { }

	protected virtual float OnOpeningT { get; set; } = 0;
	protected virtual async UniTask OnOpening()
	{
		if (HasTweenPanel)
		{
			// Waits for the animation started by TweenPanel.Show in Show to report that it has
			// finished.
			await UniTask.WaitUntil(() => !m_tweenPanel.IsAnimating);
		}
		else
		{
			OnOpeningT = 0;
			// SetUpdate(true) runs the tween on unscaled time, so opening still finishes while the
			// time scale is 0; the delays in Show pass true for the same reason.
			await DOTween.To(() => OnOpeningT, x => OnOpeningT = x, 1, c_fOpeningTweenDuration).SetUpdate(true);
		}
	}

	protected virtual void OnOpenEnd() { }

	public void ForceHide()
	{
		m_bForceHide = true;
		Hide();
		OnForceHide();
	}

	protected virtual void OnForceHide() { }

	// hide需要手动调用，如果是自动关闭就与其他逻辑无关
	public void Hide()
	{
		State = eState.Hiding;
		DoOnHide();
	}

	protected virtual void DoOnHide() { }

	// close只会在两种情况下被调用：1.调用了hide 2.调用了force hide
	// 因此closed与其他逻辑无关
	// 调用closing之前，调用了get result
	protected virtual void OnCloseStart() { }

	private const float c_fClosingTweenDuration = 0.2f;

	// https://dotween.demigiant.com/documentation.php?f=AsyncAwait
	protected virtual float OnClosingT { get; set; } = 0;
	protected virtual async UniTask OnClosing()
	{
		if (HasTweenPanel)
		{
			await UniTask.WaitUntil(() => !m_tweenPanel.IsAnimating);
		}
		else
		{
			OnClosingT = 0;
			await DOTween.To(() => OnClosingT, x => OnClosingT = x, 1, c_fClosingTweenDuration).SetUpdate(true);
		}
	}

	/// <summary>
	/// An override that skips base leaves the GameObject active after closing.
	/// </summary>
	protected virtual void OnClosed()
	{
		gameObject.SetActive(false);
	}

	protected virtual void OnClosedUnique() { }
}
