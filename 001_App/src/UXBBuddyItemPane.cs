using System.Collections.Generic;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;

/// <summary>
/// \~english.
/// The buddy item interaction pane that has 3 slots for equipped buddy item.
/// \~japanese.
/// 装備中のバディ・アイテムに対する3つのスロットを持つ、
/// バディ・アイテムのインタラクション設置面。
/// </summary>
public sealed class UXBBuddyItemPane
	: UXFormattedAnimator, IUXKeySpriteRefreshable
{
#region Defines
	/// <summary>
	/// Various animator parameters for buddy.
	/// </summary>
	/// \~japanese
	/// <summary>
	/// 相棒に対して、アニメーター上で利用する各種パラメーター類。
	/// </summary>
	private static class AnimParam
	{
		/// <summary>
		/// These strings must match the parameter names in the animator controller.
		/// </summary>
		public static string SwitchDirection = "SwitchDirection"; // for Unity Animator
		public static string Confirm = "Confirm"; // for Unity Animator
		public static string SupportConfirm = "SupportConfirm"; // for Unity Animator
	}

	/// <summary>
	/// \~english.
	/// The animation states of this pane, in the order of m_asmStateFullPathHashArray.
	/// \~japanese.
	/// m_asmStateFullPathHashArray の順に並べた、この設置面のアニメーションステート。
	/// </summary>
	private static class ASMState
	{
		/// <summary>
		/// These values index m_asmStateFullPathHashArray, so their order must match the state
		/// names listed in OnCreate.
		/// </summary>
		public const int CenterPosition = 0;
		public const int SelectRight = 1;
		public const int SelectLeft = 2;
		public const int Confirm = 3;
		public const int Count = 4;
	}
#endregion

	/// <summary>
	/// \~english.
	/// Caches the state that determines if Buddy A is unlocked.
	/// \~japanese.
	/// 相棒Aが解放されているかどうかの状態の値をキャッシュする。
	/// </summary>
	private bool
		m_bIsBuddyAUnlocked;

	/// <summary>
	/// \~english
	/// <summary>
	/// The arrays of animation state hash, which theoretically has the same order/size as
	/// ASMState.
	/// This may be null but will be never null when this instance is created.
	/// This value is managed by Create and Dispose method.
	/// </summary>
	/// \~japanese
	/// <summary>
	/// 論理上ASMStateと同じ順序/サイズのアニメーションステートのハッシュ値の配列。
	/// nullとなることもありえるが、このインスタンスが生成されていると
	/// nullとなることはない。
	/// この値はCreateメソッドとDisposeメソッドによって管理される。
	/// </summary>
	private int[]
		m_asmStateFullPathHashArray;

	/// <summary>
	/// \~english.
	/// The enum value of ASMState that the animator is current in.
	/// \~japanese.
	/// アニメーターが現在イるASMStateの列挙値。
	/// </summary>
	private int
		m_eCurrentASMState;

	/// <summary>
	/// \~english.
	/// The controllers of each slot in this buddy item pane.
	/// \~japanese.
	/// この設置面内の各スロットの制御クラス。
	/// </summary>
	[SerializeField]
	UXBBuddyItemSlotController[]
		m_slotControllerArray;

	/// <summary>
	/// \~english.
	/// Caches the index of the buddy item slot currently shown at the center.
	/// </summary>
	/// \~japanese.
	/// 現在中央に表示しているバディ・アイテム・スロットのインデックスをキャッシュする。
	/// </summary>
	private int
		m_nCachedSlotIndex;

	/// <summary>
	/// \~english.
	/// A queue to store slot indice to which buddy item Labels,
	/// such as CenterLabel, UpLabel
	/// and DownLabel, are reassigned.
	/// </summary>
	/// \~japanese.
	/// バディ・アイテムのラベル、CenterLabel/UpLabel/DownLabel
	/// などの割り当てを変更するスロットのインデックスを記録する。
	/// </summary>
	private Queue<int>
		m_slotIndexChangeQueue;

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
	/// The manager of buddy item icon sprites.
	/// This may be null but will be never null when this instance is created.
	/// This value is managed by Create and Dispose method.
	/// </summary>
	/// \~japanese.
	/// バディ・アイテム・アイコン・スプライト群を管理するクラス。
	/// nullとなることもありえるが、
	/// このインスタンスが生成されているとnullとなることはない。
	/// この値はCreateメソッドとDisposeメソッドによって管理される。
	/// </summary>
	private DataTableAssetManager<UnityEngine.Sprite, App.DataTableBuddyItem.ID>
		m_buddyItemIconSpriteManager;

	/// <summary>
	/// \~english.
	/// The regress key sprite controller.
	/// </summary>
	/// \~japanese.
	/// 前のスロットへ戻るキー画像制御クラス。
	/// </summary>
	[SerializeField]
	UXSingleKeySpriteController
		m_regressKeySpriteController;

	/// <summary>
	/// \~english.
	/// The advance key sprite controller.
	/// </summary>
	/// \~japanese.
	/// 次のスロットへ進むキー画像制御クラス。
	/// </summary>
	[SerializeField]
	UXSingleKeySpriteController
		m_advanceKeySpriteController;

	#region Game Manager Reference
	/// \~english.
	/// The game manager of this application.
	/// \~japanese.
	/// このアプリケーションのゲーム・マネージャー。
	private App.Core.GameManager
		m_gameManager;
	#endregion

	#region Viability Member Access
	public bool IsActive
	{
		get => gameObject.activeSelf;
		set => gameObject.SetActive(value);
	}

	private void RefreshIsActiveState()
	{
		// The pane is shown only while buddy A is unlocked; the B and C states are ignored.
		IsActive = m_bIsBuddyAUnlocked;
	}

	private void OnBuddyUnlockStatusChanged(bool _bBuddyAUnlocked, bool _bBuddyBUnlocked, bool _bBuddyCUnlocked)
	{
		m_bIsBuddyAUnlocked = _bBuddyAUnlocked;
		RefreshIsActiveState();
	}
	#endregion

	#region Asynchronous Animation
	/// <summary>
	/// \~english.
	/// Callback when an animator event of Buddy Item Pane is caught.
	/// </summary>
	/// \~japanese.
	/// バディ・アイテム・パネルのアニメのイベントをキャッチした際のコールバック。
	private void OnAnimEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Any state other than CenterPosition leaves CanStartPivotAnimation false until
		// CenterPosition is entered again.
		m_eCurrentASMState = m_asmStateFullPathHashArray.IndexOf(stateInfo.fullPathHash);
		if (m_eCurrentASMState == ASMState.CenterPosition)
		{
			// Clearing SwitchDirection stops a repeat pivot. The slots are then drawn for the
			// index chosen by StartPivotAnimation, and the next queued change is tried.
			Animator.SetInteger(AnimParam.SwitchDirection, 0);
			RefreshSlotControllerContent(m_nCachedSlotIndex);
			TestStartPivotAnimation();
		}
	}

	/// <summary>
	/// \~english.
	/// Determines if the slot index label pivot animation can start now.
	/// \~japanese.
	/// スロットのインデックスのレファレンスの回転アニメーションを
	/// 開始できるかどうかを判別する。
	/// </summary>
	private bool CanStartPivotAnimation
	{
		get => m_eCurrentASMState == ASMState.CenterPosition;
	}

	/// <summary>
	/// \~english.
	/// Callback when the slot index related of buddy item is changed.
	/// </summary>
	/// \~japanese.
	/// バディ・アイテムのスロットの指すインデックスが変更されたときのコールバック。
	private void OnActiveBuddyItemIndexChanged(int _nIdx)
	{
		// Key hints update even while hidden. Changes are queued only while active and enabled,
		// because OnEnable clears the queue and redraws anyway.
		RefreshCanAdvanceRegress();

		if (!isActiveAndEnabled)
			return;
		m_slotIndexChangeQueue.Enqueue(_nIdx);
		TestStartPivotAnimation();
	}

	/// <summary>
	/// \~english.
	/// Tests execution feasibility and starts the pivot animation if it is executable.
	/// </summary>
	/// \~japanese
	/// <summary>
	/// 実行可能性の判定を行って、実行可能である場合はフォーカス回転を実行する。
	/// </summary>
	private void TestStartPivotAnimation()
	{
		if (m_slotIndexChangeQueue.Count == 0)
		{
			return;
		}
		if (!CanStartPivotAnimation)
		{
			return;
		}
		// Only one pivot starts per visit to CenterPosition; later changes wait in the queue.
		m_slotIndexChangeQueue.FastForwardRedundancy();
		int nTargetSlotIdx = m_slotIndexChangeQueue.Dequeue();
		if (nTargetSlotIdx == m_nCachedSlotIndex)
		{
			// When the target is already shown, the rest of the queue is dropped as well.
			m_slotIndexChangeQueue.Clear();
			return;
		}
		// Positive means one slot back and negative one slot forward, with wrap-around. So 1→0 and
		// 0→2 are positive, and 1→2 and 2→0 are negative.
		if (m_nCachedSlotIndex == 0 && nTargetSlotIdx == 2)
		{
			StartPivotAnimation(true, nTargetSlotIdx);
			return;
		}
		if (nTargetSlotIdx == 0 && m_nCachedSlotIndex == 2)
		{
			StartPivotAnimation(false, nTargetSlotIdx);
			return;
		}
		if (nTargetSlotIdx == m_nCachedSlotIndex - 1)
		{
			StartPivotAnimation(true, nTargetSlotIdx);
			return;
		}
		if (nTargetSlotIdx == m_nCachedSlotIndex + 1)
		{
			StartPivotAnimation(false, nTargetSlotIdx);
			return;
		}
		// With indices 0 to 2, every change is handled above, so this runs only for other values.
		Debug.LogWarning(string.Format(
			"Unexpected pivot: m_nCachedSlotIndex: {0} to nTargetSlotIdx: {1}!",
			m_nCachedSlotIndex, nTargetSlotIdx));
		StartPivotAnimation(nTargetSlotIdx > m_nCachedSlotIndex, nTargetSlotIdx);
	}

	/// <summary>
	/// \~english.
	/// Starts slot index label pivot animation.
	/// \~japanese.
	/// スロットのインデックスの回転アニメーションを開始する。
	/// </summary>
	private void StartPivotAnimation(bool _bIsPositive, int _nTargetSlotIndex)
	{
		// The index changes when the pivot starts, so OnAnimEnter draws the target slot once
		// CenterPosition is reached again.
		m_nCachedSlotIndex = _nTargetSlotIndex;
		Animator.SetInteger(AnimParam.SwitchDirection, _bIsPositive ? +1 : -1);
		// Set locally at once so that no second pivot can start before the animator reports the
		// select state.
		m_eCurrentASMState = _bIsPositive ? ASMState.SelectRight : ASMState.SelectLeft;
	}

	/// <summary>
	/// \~english.
	/// Callback when the item count related of buddy item is changed.
	/// </summary>
	/// \~japanese.
	/// バディ・アイテムの所持数が変更されたときのコールバック。
	private void OnBuddyItemHeldCountChanged(int _nIdx, int _nCount)
	{
		// During a pivot only the cache is updated; OnAnimEnter redraws the counts on reaching
		// CenterPosition.
		m_cachedItemHeldCount[_nIdx] = _nCount;
		// アニメーションが始まっていない状態であれば、すぐに表示の所持数を変更
		if(CanStartPivotAnimation)
		{
			for(int i = 0; i < App.Constants.BuddyMaxEquippableItemCount; ++i)
			{
				UXBBuddyItemSlotController s = m_slotControllerArray[i];
				// Controller i shows item slot i plus the current index, wrapped into 0 to 2. With
				// current index 2, controllers 0, 1 and 2 show slots 2, 0 and 1.
				int nIndex = MathUtils.Repeat(i + m_nCachedSlotIndex, App.Constants.BuddyMaxEquippableItemCount);
				// Slots with no equipped item keep their count hidden.
				if(s.IsItemIconActive)
				{
					s.SetCountText(m_cachedItemHeldCount[nIndex]);
				}
			}
		}
	}

	private void RefreshSlotControllerContent(int _nIndexOffset)
	{
		for(int i = 0; i < App.Constants.BuddyMaxEquippableItemCount; ++i)
		{
			int nIndex = MathUtils.Repeat(i + _nIndexOffset, App.Constants.BuddyMaxEquippableItemCount);
			App.DataTableBuddyItem.ID eItemID = m_gameManager.GetEquippedBuddyItem(nIndex);

			// An empty (NONE) slot hides its icon and skips the sprite and count.
			bool bIsAvailable = App.DataTableBuddyItem.ID.NONE != eItemID;
			UXBBuddyItemSlotController s = m_slotControllerArray[i];
			s.IsItemIconActive = bIsAvailable;
			if(bIsAvailable)
			{
				s.SetItemIconSprite(m_buddyItemIconSpriteManager.GetAsset(eItemID));
				s.SetCountText(m_cachedItemHeldCount[nIndex]);
			}
		}
	}

	private void RefreshSlotControllerContentToCurrent()
	{
		m_nCachedSlotIndex = m_gameManager.ActiveBuddyItemIndex;
		RefreshSlotControllerContent(m_nCachedSlotIndex);
	}

	private void RefreshCanAdvanceRegress()
	{
		m_regressKeySpriteController.IsActive = m_gameManager.CanRegressBuddyItemIndexInvertedSafe();
		m_advanceKeySpriteController.IsActive = m_gameManager.CanAdvanceBuddyItemIndexInvertedSafe();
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
		m_regressKeySpriteController?.RequestKeySpriteRefresh();
		m_advanceKeySpriteController?.RequestKeySpriteRefresh();
	}
	#endregion

	#region IUXPlayOnOffAnimator Event Handler
	private void OnFullRefresh()
	{
		// An equip change redraws the slots at the manager's current index straight away and
		// updates the key hints.
		RefreshSlotControllerContentToCurrent();
		RefreshCanAdvanceRegress();
	}
	#endregion

	#region UXFormattedComponent Overrides
	private void OnEnable()
	{
		if (!IsCreated)
		{
			// The instance is not ready; the corresponding
			// callback methods should not be set to animator.
			return;
		}

		// The animator reference may not be cached yet on the first enable after creation.
		if (null == Animator)
		{
			CacheReferences();
		}

		// Reset handling members.
		if(null != m_slotIndexChangeQueue)
		{
			// Pending pivots are dropped and the slots redrawn at the current index, because
			// changes made while disabled were never queued.
			m_slotIndexChangeQueue.Clear();
			RefreshSlotControllerContentToCurrent();
		}

		// Register callback.
		AnimatorStateMachineBehaviourUtils.RegisterOnEnterEventAll(Animator, OnAnimEnter);

		// Starts at CenterPosition so a pivot can begin before the first enter event arrives.
		m_eCurrentASMState = ASMState.CenterPosition;
	}

	/// <summary>
	/// \~english.
	/// Property that determines if this UXFormattedComponent is created at Awake.
	/// \~japanese.
	/// このUXFormattedComponentがAwake時に生成されるかどうかを判定するプロパティ。
	/// </summary>
	protected override bool RunCreateOnAwake
	{
		// This component is supposed to be created by GUIManager.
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

		// Set the state names of Animator to let OnAnimEnter method distinguish them.
		m_asmStateFullPathHashArray = AnimatorStateMachineBehaviourUtils.GenerateAnimStateFullPathHashArray(new string[]
		{
			"CenterPosition",
			"SelectRight",
			"SelectLeft",
			"Confirm"
		}, true, "Base Layer");

		m_slotIndexChangeQueue = new Queue<int>(64);

		// The slot index and counts must be cached before AsyncInit draws the slots.
		m_nCachedSlotIndex = m_gameManager.ActiveBuddyItemIndex;
		m_gameManager.ActiveBuddyItemIndexChangedEvent.AddListener(OnActiveBuddyItemIndexChanged);
		m_cachedItemHeldCount = new int[App.Constants.BuddyMaxEquippableItemCount];
		for(int i = 0; i < App.Constants.BuddyMaxEquippableItemCount; ++i)
		{
			m_cachedItemHeldCount[i] = m_gameManager.GetBuddyItemHeldCount(i);
		}
		m_gameManager.BuddyItemHeldCountChangedEvent.AddListener(OnBuddyItemHeldCountChanged);
		m_gameManager.BuddyItemEquippedStateChangedEvent.AddListener(OnFullRefresh);
		m_gameManager.BuddyOpenChangedEvent.AddListener(OnBuddyUnlockStatusChanged);
	}

	/// <summary>
	/// \~english.
	/// The asynchronous initialization function of this component.
	/// \~japanese.
	/// このコンポーネントの非同期初期化関数。
	/// </summary>
	protected override System.Func<System.Threading.CancellationToken, UniTask> AsyncInitFunc => AsyncInit;


	private async UniTask AsyncInit(System.Threading.CancellationToken _cancellationToken)
	{
		// Checked once at init. With any slot empty, every item except NONE passes the filter;
		// otherwise only the three equipped items pass.
		bool bHasAnyEmptyBuddyItemSlot = false;
		for(int i = 0; i < App.Constants.BuddyMaxEquippableItemCount; ++i)
		{
			if(App.DataTableBuddyItem.ID.NONE == m_gameManager.GetEquippedBuddyItem(i))
			{
				bHasAnyEmptyBuddyItemSlot = true;
				break;
			}
		}

		// Sprite Manager.
		m_buddyItemIconSpriteManager = new DataTableAssetManager<Sprite, App.DataTableBuddyItem.ID>(_eID =>
		{
			if(App.DataTableBuddyItem.ID.NONE == _eID)
			{
				return false;
			}
			if(bHasAnyEmptyBuddyItemSlot)
			{
				return true;
			}

			for(int i = 0; i < App.Constants.BuddyMaxEquippableItemCount; ++i)
			{
				if(_eID == m_gameManager.GetEquippedBuddyItem(i))
				{
					return true;
				}
			}
			return false;
		}, _eID =>
		{
			return CartridgeBase<DataTable>.Instance
				.GetTable<App.DataTableBuddyItem>().Data(_eID).iconImageAddress;
		});

		// Slot drawing reads sprites from the manager, so the slots are created and drawn only
		// after it has finished loading.
		await UniTask.WaitUntil(() => m_buddyItemIconSpriteManager.IsAsyncInit);

		// Run create of central label controllers.
		for(int i = 0; i < m_slotControllerArray.Length; i++)
		{
			m_slotControllerArray[i].Create();
		}
		RefreshSlotControllerContentToCurrent();
		m_regressKeySpriteController.Create();
		m_advanceKeySpriteController.Create();
		RefreshCanAdvanceRegress();
		// Visibility is applied last, once content and key hints are in place.
		OnBuddyUnlockStatusChanged(
			m_gameManager.IsBuddyOpen(App.BuddyType.A),
			m_gameManager.IsBuddyOpen(App.BuddyType.B),
			m_gameManager.IsBuddyOpen(App.BuddyType.C));
	}

	/// <summary>
	/// \~english.
	/// Disposes any element of this UXFormattedComponent.
	/// \~japanese.
	/// このUXFormattedComponent内の全ての要素を解放します。
	/// </summary>
	protected override void DoDispose()
	{
		// The base is disposed before the members here are released.
		base.DoDispose();

		m_asmStateFullPathHashArray = null;

		if (null != m_slotControllerArray)
		{
			for (int i = 0; i < m_slotControllerArray.Length; i++)
			{
				// Null entries are skipped rather than disposed.
				if (null == m_slotControllerArray[i]) continue;

				m_slotControllerArray[i].Dispose();
				m_slotControllerArray[i] = null;
			}
			m_slotControllerArray = null;
		}

		if(null != m_slotIndexChangeQueue)
		{
			m_slotIndexChangeQueue.Clear();
			m_slotIndexChangeQueue = null;
		}

		if(null != m_gameManager && null != m_gameManager.ActiveBuddyItemIndexChangedEvent)
		{
			m_gameManager.ActiveBuddyItemIndexChangedEvent.RemoveListener(OnActiveBuddyItemIndexChanged);
		}
		m_cachedItemHeldCount = null;
		if(null != m_gameManager && null != m_gameManager.BuddyItemHeldCountChangedEvent)
		{
			m_gameManager.BuddyItemHeldCountChangedEvent.RemoveListener(OnBuddyItemHeldCountChanged);
		}

		if (null != m_buddyItemIconSpriteManager)
		{
			m_buddyItemIconSpriteManager.Dispose();
			m_buddyItemIconSpriteManager = null;
		}

		if (null != m_regressKeySpriteController)
		{
			m_regressKeySpriteController.Dispose();
			m_regressKeySpriteController = null;
		}
		if (null != m_advanceKeySpriteController)
		{
			m_advanceKeySpriteController.Dispose();
			m_advanceKeySpriteController = null;
		}

		if(null != m_gameManager && null != m_gameManager.BuddyItemEquippedStateChangedEvent)
		{
			m_gameManager.BuddyItemEquippedStateChangedEvent.RemoveListener(OnFullRefresh);
		}

		if(null != m_gameManager && null != m_gameManager.BuddyOpenChangedEvent)
		{
			m_gameManager.BuddyOpenChangedEvent.RemoveListener(OnBuddyUnlockStatusChanged);
		}

		m_gameManager = null;
	}
	#endregion
}
