using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// \~english.
/// The crosshair controller for Buddy action interaction plane.
/// \~japanese.
/// バディ・アクション設置面のクロスヘア制御クラス。
/// </summary>
public sealed class UXBBuddyActionCrosshairController
	: UXPlayOnOffAnimatorAutoDisable
{
	/// <summary>
	/// \~english.
	/// The Game Object that contains the range layout of Kitty.
	/// \~japanese.
	/// キティの射程見た目を含むゲームオブジェクト。
	/// </summary>
	[SerializeField]
	GameObject
		m_rangeParent;

	/// <summary>
	/// \~english.
	/// Caches the state that determines if the range of Kitty is shown.
	/// \~japanese.
	/// キティの射程を表示するかどうかの状態の値を
	/// キャッシュします。
	/// </summary>
	private bool
		m_bShowRangeCached;

	/// <summary>
	/// \~english.
	/// The instantiated game object that contains buddy items slot controller'.
	/// \~japanese.
	/// インスタンス化されたバディ・アイテム・スロット制御クラスのUIゲームオブジェクト
	/// </summary>
	[SerializeField]
	GameObject
		m_buddyItemControllerGO;

	/// <summary>
	/// \~english.
	/// Caches the state that determines if the buddy item slot controller
	/// is made active.
	/// </summary>
	/// \~japanese.
	/// バディ・アイテム・スロット制御クラスが有効化されているか
	/// どうかを判定する状態の値をキャッシュする。
	/// </summary>
	private bool m_bCachedIsBuddyItemControllerActive = true;

	/// <summary>
	/// \~english.
	/// An Image to display if the buddy item is zero.
	/// </summary>
	/// \~japanese.
	/// バディアイテムが0であるときに表示する画像。
	/// </summary>
	[SerializeField]
	GameObject
		m_buddyItemEmptyIconGO;

	/// <summary>
	/// \~english.
	/// Caches the state that determines if the m_buddyItemEmptyIconGO should be shown.
	/// </summary>
	/// \~japanese.
	/// m_buddyItemEmptyIconGO を表示するかどうかを判別する状態の値をキャッシュする。
	/// </summary>
	private bool
		m_bCachedIsBuddyItemEmptyActive;

	/// <summary>
	/// \~english.
	/// Controls count text of buddy item.
	/// </summary>
	/// \~japanese.
	/// バディ・アイテム個数のテキスト制御クラス。
	/// </summary>
	[SerializeField]
	UXBBuddyItemCountTextController
		m_buddyItemCountTextController;

	/// <summary>
	/// \~english.
	/// Caches the current index of buddy item slot.
	/// </summary>
	/// \~japanese.
	/// 現在のバディ・アイテム・スロットのインデックスをキャッシュする。
	/// </summary>
	private int
		m_nCachedSlotIndex;

	/// <summary>
	/// \~english.
	/// Caches the count of buddy items for each slot.
	/// </summary>
	/// \~japanese.
	/// バディ・アイテム・スロット毎の所持数をキャッシュする。
	/// </summary>
	private int[]
		m_cachedItemHeldCount;

	/// <summary>
	/// \~english.
	/// The graphic objects of which the color is changed by the value of m_crosshairColor.
	/// \~japanese.
	/// m_crosshairColor の値に応じて、表示色を書き換える Graphic の配列。
	/// </summary>
	[SerializeField]
	Graphic[]
		m_canExecuteRecolorGraphicArray;

	/// <summary>
	/// \~english.
	/// The generic game objects that are enabled/disabled by the value
	/// representing the execution state.
	/// \~japanese.
	/// 実行状態を表わす値によって有効化/無効化されるゲームオブジェクト。
	/// </summary>
	[SerializeField]
	GameObject[]
		m_canExecuteEnableGOArray;

	/// <summary>
	/// \~english.
	/// The normal color to be applied to the graphic objects in
	/// m_canExecuteRecolorGraphicArray.
	/// \~japanese.
	/// m_canExecuteRecolorGraphicArray 内の Graphic に適用する通常色。
	/// </summary>
	[SerializeField]
	Color
		m_canExecuteCrosshairColor
		= Color.white;

	/// <summary>
	/// \~english.
	/// The color to be applied to the graphic objects in
	/// m_canExecuteRecolorGraphicArray when the execution cannot be done.
	/// \~japanese.
	/// m_canExecuteRecolorGraphicArray 内の Graphic に適用する実行不可状態での色。
	/// </summary>
	[SerializeField]
	Color
		m_cannotExecuteCrosshairColor
		= ColorUtils.ColorFromRGB(255, 102, 102); // Red : #FF6666

	/// <summary>
	/// \~english.
	/// Caches the state that determines if the execution defined by the UI
	/// is possibly completed or not.
	/// \~japanese.
	/// UIが定義する執行が実行できる状態かどうかを判定する状態の値を
	/// キャッシュします。
	/// </summary>
	private bool
		m_bCanExecuteCached;

	/// <summary>
	/// \~english.
	/// Caches the state that determines if the UI is
	/// shot laser by Buddy-A
	/// </summary>
	/// \~japanese.
	/// UI がバディ A によるLaser発動かどうかを判定する状態の値を
	/// キャッシュします。
	/// </summary>
	private App.BuddyType
		m_eCachedBuddyType = App.BuddyType.NONE;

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
	/// Determines if this UI should show the crosshair.
	/// \~japanese.
	/// このUIがクロスヘアを表示すべきかどうかを判別します。
	/// </summary>
	public bool ShouldShow
	{
		// Visibility is the base class play state; there is no separate flag.
		get => IsPlaying;
		set => IsPlaying = value;
	}
	#endregion

	#region Showing Crosshair Details
	/// <summary>
	/// \~english.
	/// Determines if the range is expected to be shown as the crosshair
	/// UI.
	/// \~japanese.
	/// クロスヘアUIとして射程を表示するかどうかを判別します。
	/// </summary>
	public bool ShowRange
	{
		get => m_bShowRangeCached;
		set
		{
			// There is no early-out, so assigning the same value reapplies SetActive.
			m_bShowRangeCached = value;
			ReflectShowRange();
		}
	}

	/// <summary>
	/// \~english.
	/// Applies the given ShowRange parameter.
	/// \~japanese.
	/// 与えられた射程表示パラメーターを反映します。
	/// </summary>
	private void ReflectShowRange()
	{
		m_rangeParent.SetActive(m_bShowRangeCached);
	}

	/// <summary>
	/// \~english.
	/// The state that determines if the buddy item slot controller
	/// is made active.
	/// \~japanese.
	/// バディ・アイテム・スロット制御クラスが有効化されているか
	/// どうかを判定する状態の値。
	/// </summary>
	private bool IsBuddyItemControllerActive
	{
		get => m_bCachedIsBuddyItemControllerActive;
		set
		{
			// The cache starts true. Assigning true before the first reflect does nothing, so
			// OnCreate applies the cached value explicitly.
			if (m_bCachedIsBuddyItemControllerActive == value)
			{
				return;
			}

			m_bCachedIsBuddyItemControllerActive = value;
			ReflectIsBuddyItemControllerActive();
		}
	}

	/// <summary>
	/// Applies buddy item slot controller activation state parameter.
	/// </summary>
	/// \~japanese
	/// バディ・アイテム・スロット制御クラスの有効化の
	/// 状態値を反映する。
	private void ReflectIsBuddyItemControllerActive()
	{
		m_buddyItemControllerGO.SetActive(m_bCachedIsBuddyItemControllerActive);
	}

	/// <summary>
	/// \~english.
	/// Determines if the panel should display buddy empty icon.
	/// \~japanese.
	/// バッディエンプティパネルを表示すべきかどうかを判別する。
	/// </summary>
	private bool IsBuddyItemEmptyActive
	{
		get => m_bCachedIsBuddyItemEmptyActive;
		set
		{
			// The cache starts false, so a first assignment of false does not touch the icon.
			// OnCreate syncs it through ReflectIsBuddyItemEmptyActive.
			if (m_bCachedIsBuddyItemEmptyActive == value)
			{
				return;
			}

			m_bCachedIsBuddyItemEmptyActive = value;
			m_buddyItemEmptyIconGO.SetActive(value);
		}
	}

	/// <summary>
	/// \~english.
	/// Applies buddy item empty image display parameter.
	/// \~japanese.
	/// バディ・アイテム・スロットが空の表示画像の表示パラメーターを反映する。
	/// </summary>
	private void ReflectIsBuddyItemEmptyActive()
	{
		m_buddyItemEmptyIconGO.SetActive(m_bCachedIsBuddyItemEmptyActive);
	}

	/// <summary>
	/// \~english.
	/// Applies buddy item slot controller activation state parameter.
	/// </summary>
	/// \~japanese.
	/// バディ・アイテム・スロット制御クラスの有効化の
	/// 状態値を反映する。
	private void ReflectCanExecuteEnableBuddyItemController()
	{
		// The item slot controller is shown only while the crosshair's buddy is A; CanExecute
		// itself does not affect it.
		IsBuddyItemControllerActive = App.BuddyType.A == m_eCachedBuddyType;
	}

	/// <summary>
	/// \~english.
	/// Callback when the slot index related of buddy item is changed.
	/// </summary>
	/// \~japanese.
	/// バディ・アイテムのスロットの指すインデックスが変更されたときのコールバック。
	private void OnActiveBuddyItemIndexChanged(int _nIdx)
	{
		// The index is stored before refreshing so that the count shown belongs to the new slot.
		m_nCachedSlotIndex = _nIdx;
		RefreshShownItemCount();
	}

	/// <summary>
	/// \~english.
	/// Callback when the item count related of buddy item is changed.
	/// </summary>
	/// \~japanese.
	/// バディ・アイテムの所持数が変更されたときのコールバック。
	private void OnBuddyItemHeldCountChanged(int _nIdx, int _nCount)
	{
		// _nIdx must be 0 to 2. Every slot's count is cached, but only a change to the shown slot
		// redraws the text.
		m_cachedItemHeldCount[_nIdx] = _nCount;
		if(m_nCachedSlotIndex == _nIdx)
		{
			RefreshShownItemCount();
		}
	}

	/// <summary>
	/// \~english.
	/// Refresh to update crosshair info of buddy item count and the displayed item by current slot index.
	/// </summary>
	/// \~japanese.
	/// クロスヘアのバディ・アイテムの所持数テキストとクロスヘアに表示する相棒アイテムを現在のスロットのインデックスから更新する。
	private void RefreshShownItemCount()
	{
		// A count of 0 shows the empty icon and also the text "0".
		int nCount = m_cachedItemHeldCount[m_nCachedSlotIndex];
		m_buddyItemCountTextController.SetCountText(nCount);
		IsBuddyItemEmptyActive = nCount == 0;
	}
	#endregion

	#region Clarify Execution State
	/// <summary>
	/// \~english.
	/// Determines if the execution defined by the UI is possibly
	/// completed or not.
	/// \~japanese.
	/// UIが定義する執行が実行できる状態かどうかを判定します。
	/// </summary>
	public bool CanExecute
	{
		get => m_bCanExecuteCached;
		set
		{
			m_bCanExecuteCached = value;
			ReflectCanExecute();
		}
	}

	/// <summary>
	/// \~english.
	/// Applies the cached execution feasibility.
	/// \~japanese.
	/// キャッシュされている実行可能判定を反映する。
	/// </summary>
	private void ReflectCanExecute()
	{
		ReflectCanExecuteColor();
		ReflectCanExecuteEnableGO();
		ReflectCanExecuteEnableBuddyItemController();
	}

	/// <summary>
	/// \~english.
	/// Applies the cached execution feasibility to the crosshair color.
	/// \~japanese.
	/// キャッシュされている実行可能判定を照準のクロスヘア表示色へ反映する。
	/// </summary>
	private void ReflectCanExecuteColor()
	{
		bool bIsBuddyCrosshair = App.BuddyType.A == m_eCachedBuddyType;

		// Only buddy A can get the cannot-execute colour; every other buddy always gets the normal
		// colour. For example, A with CanExecute false gets #FF6666, and B with CanExecute false
		// gets the normal colour.
		Color canExecuteColor = m_bCanExecuteCached || !bIsBuddyCrosshair
			? m_canExecuteCrosshairColor
			: m_cannotExecuteCrosshairColor;
		foreach (Graphic g in m_canExecuteRecolorGraphicArray)
		{
			g.color = canExecuteColor;
		}
	}

	/// <summary>
	/// \~english.
	/// Applies the cached execution feasibility to the enabled state of game objects.
	/// \~japanese.
	/// キャッシュされている実行可能判定を、ゲームオブジェクト群の有効化状態へ反映する。
	/// </summary>
	private void ReflectCanExecuteEnableGO()
	{
		foreach (GameObject go in m_canExecuteEnableGOArray)
		{
			// These objects follow CanExecute whatever the buddy type.
			go.SetActive(m_bCanExecuteCached);
		}
	}

	public App.BuddyType BuddyType
	{
		get => m_eCachedBuddyType;
		set
		{
			if(m_eCachedBuddyType == value)
			{
				return;
			}

			m_eCachedBuddyType = value;
			// The colour and the item controller visibility depend on the buddy type.
			ReflectCanExecuteColor();
			ReflectCanExecuteEnableBuddyItemController();
		}
	}
	#endregion

	#region UXPlayOnOffPanel Property Method Override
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

	#region Create/Dispose Methods
	/// <summary>
	/// \~english.
	/// Invokes create methods.
	/// It is recommended to execute this method for explicitly managing order of dispose methods.
	/// \~japanese.
	/// 生成処理を実行します。
	/// このインスタンスのライフサイクルを明示的に制御する場合はこのメソッドを呼ぶことを推奨します。
	/// </summary>
	public void Create(App.Core.GameManager _gameManager)
	{
		m_gameManager = _gameManager;
		// m_gameManager must be set first, because OnCreate reads the slot index and counts from
		// it.
		Create();
	}

	protected override void OnCreate()
	{
		base.OnCreate();

		ReflectShowRange();
		m_buddyItemCountTextController.Create();
		m_nCachedSlotIndex = m_gameManager.ActiveBuddyItemIndex;
		m_gameManager.ActiveBuddyItemIndexChangedEvent.AddListener(OnActiveBuddyItemIndexChanged);
		// There are three slots. Indices from ActiveBuddyItemIndex and from the events must lie in
		// 0 to 2.
		m_cachedItemHeldCount = new int[3];
		for(int i = 0; i < 3; ++i)
		{
			m_cachedItemHeldCount[i] = m_gameManager.GetBuddyItemHeldCount(i);
		}
		m_gameManager.BuddyItemHeldCountChangedEvent.AddListener(OnBuddyItemHeldCountChanged);
		ReflectIsBuddyItemControllerActive();
		ReflectIsBuddyItemEmptyActive();
		// Needs both the slot index and the counts, so it runs after both are cached.
		RefreshShownItemCount();

		// Applies colour, enable objects and item controller visibility from the CanExecute and
		// BuddyType values present at creation.
		ReflectCanExecute();
	}

	protected override void DoDispose()
	{
		if (null != m_canExecuteEnableGOArray)
		{
			for (int i = 0; i < m_canExecuteEnableGOArray.Length; i++)
			{
				m_canExecuteEnableGOArray[i] = null;
			}
			m_canExecuteEnableGOArray = null;
		}

		if (null != m_canExecuteRecolorGraphicArray)
		{
			for (int i = 0; i < m_canExecuteRecolorGraphicArray.Length; i++)
			{
				m_canExecuteRecolorGraphicArray[i] = null;
			}
			m_canExecuteRecolorGraphicArray = null;
		}
		m_cachedItemHeldCount = null;
		// Listeners are removed only when both the manager and the event exist.
		if(null != m_gameManager && null != m_gameManager.BuddyItemHeldCountChangedEvent)
		{
			m_gameManager.BuddyItemHeldCountChangedEvent.RemoveListener(OnBuddyItemHeldCountChanged);
		}
		if(null != m_gameManager && null != m_gameManager.ActiveBuddyItemIndexChangedEvent)
		{
			m_gameManager.ActiveBuddyItemIndexChangedEvent.RemoveListener(OnActiveBuddyItemIndexChanged);
		}

		if (null != m_buddyItemCountTextController)
		{
			m_buddyItemCountTextController.Dispose();
			m_buddyItemCountTextController = null;
		}
		m_buddyItemEmptyIconGO = null;
		m_buddyItemControllerGO = null;
		m_rangeParent = null;
		m_gameManager = null;

		base.DoDispose();
	}
	#endregion
}
