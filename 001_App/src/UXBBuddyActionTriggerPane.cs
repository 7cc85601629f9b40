using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// \~english.
/// The buddy action interaction pane that determines if the
/// player action on buddy action should freeze time.
/// \~japanese.
/// 相棒アクションに関するプレイヤーのアクションによって
/// 時間を止めるべきかどうかを決定する、
/// 相棒アクション設置面。
/// </summary>
public sealed class UXBBuddyActionTriggerPane
	: UXFormattedComponent, IUXKeySpriteRefreshable
{
	/// <summary>
	/// \~english.
	/// The parent game object of the help button for this component.
	/// \~japanese.
	/// このコンポーネントのヘルプボタンの親になるゲームオブジェクト。
	/// </summary>
	[SerializeField]
	GameObject
		m_helpButtonParent;

	/// <summary>
	/// \~english.
	/// The controller of the key sprite of UI.
	/// \~japanese.
	/// UIのキー画像を制御するクラス。
	/// </summary>
	[SerializeField]
	UXSingleKeySpriteController
		m_keySprite;

	/// <summary>
	/// \~english.
	/// The crosshair controller to show crosshair image.
	/// \~japanese.
	/// 照準の画像を表示するためのクロスヘア制御クラス。
	/// </summary>
	[SerializeField]
	UXBBuddyActionCrosshairController
		m_crosshairController;

	/// <summary>
	/// \~english.
	/// Caches the state that determines if this UI is in Buddy Action Mode.
	/// \~japanese.
	/// このUIがバディ・アクション・モードかどうかを
	/// 判定する状態の値をキャッシュします。
	/// </summary>
	private bool
		m_bCachedIsBuddyActionMode;

	/// <summary>
	/// \~english.
	/// Caches the state that determines if the selected buddy action
	/// should be executed immediately.
	/// \~japanese.
	/// 選択した相棒アクションが直接実行されるかどうかを
	/// 判定する状態の値をキャッシュします。
	/// </summary>
	private bool
		m_bCachedCanExecuteBuddyAction;

	#region Properties
	/// <summary>
	/// \~english.
	/// The state that determines if the parent game object of help button
	/// is made active.
	/// \~japanese.
	/// ヘルプボタンの親のゲームオブジェクトが有効化されているかどうか
	/// を判定する状態の値。
	/// </summary>
	private bool ShowHelpButton
	{
		get => m_helpButtonParent.activeSelf;
		set => m_helpButtonParent.SetActive(value);
	}

	/// <summary>
	/// \~english.
	/// The state which determines if this UI show the crosshair.
	/// \~japanese.
	/// このUIがクロスヘアを表示するかどうかを判別する状態の値。
	/// </summary>
	private bool ShowCrosshair
	{
		get => m_crosshairController.ShouldShow;
		set
		{
			m_crosshairController.ShouldShow = value;
		}
	}

	/// <summary>
	/// \~english.
	/// The state of current buddy in buddy action select Pane.
	/// \~japanese.
	/// バディ・アクション設置面の現在選択中のバディの状態。
	/// </summary>
	private App.BuddyType
		m_eCachedBuddyType = App.BuddyType.NONE;

	/// <summary>
	/// \~english.
	/// The state of current buddy(m_eCachedBuddyType).
	/// </summary>
	/// \~japanese.
	/// 現在のバディ(m_eCachedBuddyType)の状態。
	/// </summary>
	private App.BuddyType BuddyType
	{
		get => m_eCachedBuddyType;
		set
		{
			if(m_eCachedBuddyType == value)
			{
				return;
			}

			m_eCachedBuddyType = value;
			ReflectState();
		}
	}

	/// <summary>
	/// \~english.
	/// Callback of method of buddy selection status changed event.
	/// </summary>
	/// \~japanese.
	/// バディ選択の状態変更イベントのメソッドのコールバック。
	private void OnSelectedBuddyChanged(App.BuddyType _eSelectedBuddyType)
	{
		BuddyType = _eSelectedBuddyType;
	}

	/// <summary>
	/// \~english.
	/// Determines if this UI is in Buddy Action Mode.
	/// \~japanese.
	/// このUIがバディ・アクション・モードかどうかを判定します。
	/// </summary>
	public bool IsBuddyActionMode
	{
		get => m_bCachedIsBuddyActionMode;
		set
		{
			if(m_bCachedIsBuddyActionMode == value)
			{
				return;
			}
			m_bCachedIsBuddyActionMode = value;
			ReflectState();
		}
	}

	/// <summary>
	/// \~english.
	/// Determines if the selected buddy action should be executed immediately.
	/// \~japanese.
	/// 選択した相棒アクションを直接実行できる状態かどうかを判定します。
	/// </summary>
	public bool CanExecuteBuddyAction
	{
		get => m_bCachedCanExecuteBuddyAction;
		set
		{
			if(m_bCachedCanExecuteBuddyAction == value)
			{
				return;
			}
			m_bCachedCanExecuteBuddyAction = value;
			ReflectState();
		}
	}

	/// <summary>
	/// \~english.
	/// Make the state of displays reflect its logical states.
	/// </summary>
	/// \~japanese
	/// <summary>
	/// 論理状態に応じて、表示の状態を反映する。
	/// </summary>
	private void ReflectState()
	{
		// The help button is always hidden.
		ShowHelpButton = false;

		bool bIsBuddyPane = m_bCachedIsBuddyActionMode;
		// The range layout is shown only while buddy B is selected.
		bool bIsBuddyARange = App.BuddyType.B == m_eCachedBuddyType;

		// Details are pushed only in buddy action mode. Outside it the crosshair keeps its last
		// values and is just hidden.
		if (bIsBuddyPane)
		{
			// BuddyType must be set before CanExecute, because the CanExecute setter decides item
			// controller visibility from the buddy type.
			m_crosshairController.BuddyType = m_eCachedBuddyType;
			m_crosshairController.CanExecute = m_bCachedCanExecuteBuddyAction;
			m_crosshairController.ShowRange = bIsBuddyARange;
		}

		// Applied after the details so the crosshair appears with them already updated.
		ShowCrosshair = bIsBuddyPane;
	}

	#endregion

	/// <summary>
	/// \~english.
	/// Generic game manager reference.
	/// \~japanese
	/// ゲームマネージャーアクセス
	/// </summary>
	private App.Core.GameManager
		m_gameManager;

#region IUXKeySpriteRefreshable Interface
	/// <summary>
	/// \~english.
	/// Requests a refresh of key sprite displayed by this UXFormattedComponent.
	/// \~japanese.
	/// UXFormattedKeySpriteComponentが表示するキー画像の更新を要求します。
	/// </summary>
	public void RequestKeySpriteRefresh()
	{
		m_keySprite?.RequestKeySpriteRefresh();
	}
#endregion
	#region UXFormattedComponent Overrides
	/// <summary>
	/// \~english.
	/// Property that determines if this UXFormattedComponent is created at Awake.
	/// \~japanese.
	/// このUXFormattedComponentがAwake時に生成されるかどうかを判定するプロパティ。
	/// </summary>
	protected override bool RunCreateOnAwake
	{
		// This UI is created by GUIManager. (UIBankControlParams/["InGame"]/"UXBBuddyActionTriggerPane")
		get => false;
	}
	#endregion

	#region Create/Dispose
	public void Create(App.Core.GameManager _gameManager)
	{
		m_gameManager = _gameManager;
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

		m_keySprite.Create();
		// The crosshair gets the same manager and must exist before ReflectState writes into it.
		m_crosshairController.Create(m_gameManager);
		// Written to the field directly, so ReflectState runs exactly once below even when
		// activeBuddy equals the initial NONE.
		m_eCachedBuddyType = m_gameManager.activeBuddy;
		ReflectState();
		// Subscribed after the initial state is applied, so the first reflect uses activeBuddy as
		// read above.
		m_gameManager.ActiveBuddyChangedEvent.AddListener(OnSelectedBuddyChanged);
	}

	/// <summary>
	/// \~english.
	/// Disposes any element of this UXFormattedComponent.
	/// \~japanese.
	/// このUXFormattedComponent内の全ての要素を解放します。
	/// </summary>
	protected override void DoDispose()
	{
		if (null != m_gameManager && null != m_gameManager.ActiveBuddyChangedEvent)
		{
			m_gameManager.ActiveBuddyChangedEvent.RemoveListener(OnSelectedBuddyChanged);
		}
		m_helpButtonParent = null;
		if (null != m_keySprite)
		{
			m_keySprite.Dispose();
			m_keySprite = null;
		}
		if(null != m_crosshairController)
		{
			m_crosshairController.Dispose();
			m_crosshairController = null;
		}
		m_gameManager = null;

		base.DoDispose();
	}
	#endregion
}
