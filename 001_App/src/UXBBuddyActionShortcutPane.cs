using UnityEngine;

/// <summary>
/// \~english.
/// An interaction pane in Buddy Action Mode that uses keyboard shortcuts ('1/2/3/...') to
/// change the selected Buddy.
/// \~japanese.
/// キーボードショートカット('1'/'2'/'3'/...)で相棒を
/// 切り替えるバディ・アクション・モードのインターアクション設置面。
/// </summary>
public sealed class UXBBuddyActionShortcutPane
	: UXPlayOnOffAnimatorAutoDisable, IUXKeySpriteRefreshable
{
	/// <summary>
	/// \~english.
	/// The name of the animator parameter for buddy selection.
	/// \~japanese.
	/// 相棒選択のアニメーター・パラメーターの名前。
	/// </summary>
	private const string c_sBuddyTypeParamName = "BuddyType";

	/// <summary>
	/// \~english.
	/// The value of the BuddyType animator parameter that indicates
	/// no Buddy should be selected.
	/// \~japanese.
	/// いずれの相棒も選択されないべきことを示す
	/// BuddyTypeアニメーターパラメーターの値。
	/// </summary>
	private const int c_nNullBuddyTypeAnimValue = -1;

	/// <summary>
	/// \~english.
	/// The Buddy to select when the animator reaches a 'Play' state.
	/// \~japanese.
	/// アニメーターが「Play」ステートに到達したときに選択する相棒。
	/// </summary>
	private App.BuddyType? m_queuedBuddyAction;

	/// <summary>
	/// \~english.
	/// The buddy icons in order of inner to outer rings.
	/// \~japanese.
	/// 内リング・外リングの順に並べられたバディアイコン。
	/// </summary>
	[SerializeField]
	private UXBBuddyActionShortcutIcon[] m_iconArray;

	/// <summary>
	/// \~english.
	/// The state of Buddy or Action display mode.
	/// \~japanese.
	/// バディ・アクションの表示切り替え状態。
	/// </summary>
	private App.BuddyOrAction
		m_eBuddyOrActionMode;

	#region Game Manager Reference
	/// \~english.
	/// The game manager of this application.
	/// \~japanese.
	/// このアプリケーションのゲーム・マネージャー。
	private App.Core.GameManager
		m_gameManager;
	#endregion

	#region Play Control
	/// <summary>
	/// \~english.
	/// Starts of stops playing this UI.
	/// \~japanese.
	/// このUIの再生を開始または停止します。
	/// </summary>
	protected override void SetAnimatorPlay(bool _bPlay)
	{
		// Reflect the request to switch Buddy immediately
		// when re-enabling this UI, so that the request
		// will not be polluted by multiple key presses
		// beyond the current show/hide animation.
		if (Animator.isActiveAndEnabled)
		{
			// Only the queued selection is pushed here, and only while the animator is active;
			// _bPlay itself is not read.
			ReflectQueuedBuddyAction();
		}
	}
	#endregion

	#region IUXPlayOnOffAnimatorAutoDisable Interface
	/// <summary>
	/// \~english.
	/// Invokes the request to play this UI.
	/// \~japanese.
	/// このUI要素の再生要求を行います。
	/// </summary>
	/// <returns>
	/// \~english.
	/// True if this UI should start playing the show/hide animation immediately, or
	/// false if this UI cannot start playing.
	/// \~japanese.
	/// 直ちにこのUIが表示/非表示のアニメーションを
	/// 再生すべきであればtrue、再生開始できなかったらfalse。
	/// </returns>
	public bool RequestShow()
	{
		if(!IsCreated)
		{
			return false;
		}

		if(!IsAnimatorEnabled)
		{
			// Reset the queue state so any old request cannot go through.
			m_queuedBuddyAction = null;
			IsAnimatorEnabled = true;
			// On OnEnable, the animator parameter will be set
			// from the cleared queue state.
			return true;
		}
		// Already enabled, so returns false and keeps whatever selection is queued.
		return false;
	}
	#endregion

	#region Requests
	/// <summary>
	/// \~english.
	/// Requests that this UI cancels the selection of Buddy.
	/// \~japanese.
	/// この要素が相棒の選択を中止するように要求します。
	/// </summary>
	public void RequestCancel()
	{
		// Cancel queues NONE rather than clearing the queue, so it goes through the same
		// validation as a buddy key.
		RequestBuddyChangeOrAction(App.BuddyType.NONE);
	}

	/// <summary>
	/// \~english.
	/// Requests that this UI should change the Buddy or request Buddy action
	/// associated with a key.
	/// \~japanese.
	/// この要素がキーに対応する相棒の切り替えまたは相棒アクションの
	/// 実行を要求するように要求します。
	/// </summary>
	public void RequestBuddyChangeOrAction(App.BuddyType _eBuddyActionType)
	{
		if (!IsCreated)
		{
			return;
		}

		// Only the latest request is kept; an earlier one that was never applied is overwritten.
		m_queuedBuddyAction = _eBuddyActionType;
		ReflectQueuedBuddyAction();
	}

	/// <summary>
	/// \~english.
	/// Updates the animator parameter variable to invoke the request queued
	/// and make it exclusive.
	/// \~japanese.
	/// 真であることが要求された遷移条件がある場合は、その遷移が発火するように、
	/// なければ丸める処理を行うAnimatorのパラメーター設定を行います。
	/// </summary>
	private void ReflectQueuedBuddyAction()
	{
		if(!IsCreated)
		{
			return;
		}

		if (!Animator.isActiveAndEnabled)
		{
			// The animator is not ready to be controlled.
			// Request to play this UI will invoke this method again
			// via SetAnimatorPlay sub-routine, with all input
			// queue states cleared.
			return;
		}

		// Validate the requested Buddy selection state.
		if (m_queuedBuddyAction.HasValue)
		{
			// Values 0 to 2 index m_iconArray, matching the A, B and C order used by the status
			// handlers. Values of 3 or more skip the icon check and reach the animator unchanged.
			int nQueuedBuddyIndex = (int)m_queuedBuddyAction.Value;
			if (nQueuedBuddyIndex < 3)
			{
				// Use the index to access the target icon controller.
				if (!m_iconArray[nQueuedBuddyIndex].IsUsable)
				{
					// The state of the controller does not allow selection of
					// the corresponding Buddy.
					// Ignore queued request.
					m_queuedBuddyAction = null;
				}
				// else use the queued state according to the resultant BuddyType
				// index value.
			}
			// else the RequestBuddyAction methods are asked to forcefully
			// switch the animator parameter.
		}

		// Set the animator parameter.

		int nBuddyTypeAnimValue;

		// A dropped or absent selection becomes -1, so the animator selects no buddy state.
		if (m_queuedBuddyAction.HasValue)
		{
			nBuddyTypeAnimValue = (int)m_queuedBuddyAction.Value;
		}
		else
		{
			nBuddyTypeAnimValue = c_nNullBuddyTypeAnimValue;
		}

		Animator.SetInteger(c_sBuddyTypeParamName, nBuddyTypeAnimValue);
	}
	#endregion

	#region UXBBuddyUnlockStateChangedEvent Handling
	/// <summary>
	/// Icon i belongs to the BuddyType cast from i. If A, B or C does not cast from 0 to 2, the
	/// default case leaves that icon untouched.
	/// </summary>
	private void OnBuddyUnlockStatusChanged(bool _bBuddyAUnlocked, bool _bBuddyBUnlocked, bool _bBuddyCUnlocked)
	{
		for (int i = 0; i < 3; i++)
		{
			switch ((App.BuddyType)i)
			{
				case App.BuddyType.A:
					m_iconArray[i].IsBuddyUnlocked = _bBuddyAUnlocked;
					break;
				case App.BuddyType.B:
					m_iconArray[i].IsBuddyUnlocked = _bBuddyBUnlocked;
					break;
				case App.BuddyType.C:
					m_iconArray[i].IsBuddyUnlocked = _bBuddyCUnlocked;
					break;
				default:
					break;
			}
		}
	}
	#endregion

	#region UXBBuddyActionAvailableChangedEvent Handling
	/// <summary>
	/// Uses the same index-to-buddy mapping as the unlock handler, but sets only IsActionAvailable.
	/// </summary>
	private void OnBuddyActionAvailableStatusChanged(bool _bBuddyAActionAvailable, bool _bBuddyBActionAvailable, bool _bBuddyCActionAvailable)
	{
		for(int i = 0; i < 3; i++)
		{
			switch((App.BuddyType)i)
			{
				case App.BuddyType.A:
					m_iconArray[i].IsActionAvailable = _bBuddyAActionAvailable;
					break;
				case App.BuddyType.B:
					m_iconArray[i].IsActionAvailable = _bBuddyBActionAvailable;
					break;
				case App.BuddyType.C:
					m_iconArray[i].IsActionAvailable = _bBuddyCActionAvailable;
					break;
				default:
					break;
			}
		}
	}
	#endregion

	#region BuddyOrActionMode
	/// <summary>
	/// BuddyOrActionMode
	/// </summary>
	/// \~english
	/// <summary>
	/// The state of Buddy or Action display mode.
	/// This value is undefined if this instance is disposed.
	/// </summary>
	/// \~japanese
	/// <summary>
	/// バディ・アクションの表示切り替え状態。
	/// このインスタンスが解放されていると、この値は無意味です。
	/// </summary>
	public App.BuddyOrAction BuddyOrActionMode
	{
		get => m_eBuddyOrActionMode;
		set
		{
			// An unchanged mode skips pushing the value to every icon.
			if (m_eBuddyOrActionMode == value)
			{
				return;
			}
			m_eBuddyOrActionMode = value;
			ReflectBuddyOrActionMode();
		}
	}

	private void ReflectBuddyOrActionMode()
	{
		foreach(UXBBuddyActionShortcutIcon buddyActionIcon in m_iconArray)
		{
			buddyActionIcon.BuddyOrActionMode = m_eBuddyOrActionMode;
		}
	}
	#endregion

	#region IUXKeySpriteRefreshable Interface
	/// <summary>
	/// \~english.
	/// Requests a refresh of key sprite displayed by this UXFormattedComponent.
	/// \~japanese.
	/// UXFormattedKeySpriteComponentが表示するキー画像の更新を要求します。
	/// </summary>
	public void RequestKeySpriteRefresh()
	{
		for (int i = 0; i < 3; i++)
		{
			// Null icons are skipped. The loop still expects at least three entries.
			m_iconArray[i]?.RequestKeySpriteRefresh();
		}
	}
	#endregion

	#region UXFormattedComponent Overrides
	/// <summary>
	/// \~english.
	/// Callback method executed when this component is enabled.
	/// \~japanese.
	/// このコンポーネントが有効化されたときに呼び出されます。
	/// </summary>
	protected override void OnEnable()
	{
		// Runs after base.OnEnable. ReflectQueuedBuddyAction returns early unless the animator is
		// active and enabled.
		base.OnEnable();

		// This method may be called via Create method.
		ReflectQueuedBuddyAction();
	}

	/// <summary>
	/// \~english.
	/// Property that determines if this UXFormattedComponent is created at Awake.
	/// \~japanese.
	/// このUXFormattedComponentがAwake時に生成されるかどうかを判定するプロパティ。
	/// </summary>
	protected override bool RunCreateOnAwake
	{
		// This UI is created by GUIManager. (UIBankControlParams)
		get => false;
	}
	#endregion

	#region Create/Dispose
	public void Create(App.Core.GameManager _gameManager)
	{
		m_gameManager = _gameManager;
		// m_gameManager must be set before Create, because OnCreate reads the buddy unlock states
		// from it.
		Create();
	}

	/// <summary>
	/// \~english.
	/// Creates all UI elements and event subscription in this interface.
	/// \~japanese.
	/// このインターフェース内の全てのUI要素とイベントの購読を生成します。
	/// </summary>
	protected override void OnCreate()
	{
		base.OnCreate();

		for (int i = 0; i < 3; i++)
		{
			// Icons are created before their unlock and mode states are written.
			m_iconArray[i].Create();
		}

		OnBuddyUnlockStatusChanged(
			m_gameManager.IsBuddyOpen(App.BuddyType.A),
			m_gameManager.IsBuddyOpen(App.BuddyType.B),
			m_gameManager.IsBuddyOpen(App.BuddyType.C));

		ReflectBuddyOrActionMode();

		// Starts hidden. RequestShow later enables the animator with a cleared queue.
		IsAnimatorEnabled = false;
	}

	/// <summary>
	/// \~english.
	/// Disposes any element of this UXFormattedComponent.
	/// \~japanese.
	/// このUXFormattedComponent内の全ての要素を解放します。
	/// </summary>
	protected override void DoDispose()
	{
		if (null != m_iconArray)
		{
			for (int i = 0; i < m_iconArray.Length; i++)
			{
				// Entries are disposed without a null check, so none may be null at this point.
				m_iconArray[i].Dispose();
				m_iconArray[i] = null;
			}
			m_iconArray = null;
		}

		m_gameManager = null;

		// The base is disposed last, after the icons are released.
		base.DoDispose();
	}
	#endregion
}
