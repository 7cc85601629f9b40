/*
 * Single-selection tab strip. On creation it gathers every IUXTab in its children, inactive ones
 * included, and wraps each in a RingTargetDatum inside a UXRingMaster. The ring master handles
 * cycling input and the selected index. A selection change arrives through each datum's Selected
 * setter, which updates the tab, raises TabChangedEvent and may play the cursor sound.
 * SetTabActive switches tabs on and off, and two optional key sprite controllers are created,
 * refreshed and disposed with the field. The field is not created on Awake, so its owner must call
 * Create.
 */
using System;
using UnityEngine;

/// <summary>
/// tabを特定の一つのタブを選択できるUXコンポーネント。
/// </summary>
public sealed class UXTabField : UXBehaviour, IUXKeySpriteRefreshable {
	#region CachedState

	//cached
	[SerializeField, InspectorReadOnly]
	UXRingMaster<RingTargetDatum> m_ringMaster;

	IUXTab[] m_tabArray;
	int m_tabCount;

	[SerializeField]
	int m_initialTab;

	// ListのタブをInspector上で見たいので暫定なのでプロパティじゃなくて直接Serializeする。
	[SerializeField]
	UXRingInputController.CycleMethod m_cycleMethod = UXRingInputController.CycleMethod.ShoulderPads;

	CommonEvents.IntChangedEvent m_tabChangedEvent;

	[SerializeField]
	UXSingleKeySpriteController m_regressKeySpriteController;

	[SerializeField]
	UXSingleKeySpriteController m_advanceKeySpriteController;

	bool m_bAreAllTabsInactive;

	bool m_bIsMute;

	#endregion //CachedState

	/// <summary>
	/// When the field has a parent, visibility is the parent GameObject's, so showing or hiding the
	/// field toggles its container.
	/// </summary>
	public override bool IsActive {
		get {
			if (null == transform.parent)
				return base.IsActive;
			else
				return transform.parent.gameObject.activeSelf;
		}
		set {
			if (null == transform.parent)
				base.IsActive = value;
			else
				transform.parent.gameObject.SetActive (value);
		}
	}

	/// <summary>
	/// The selection lives in the ring master; this property reads and writes its element index.
	/// </summary>
	public int SelectedTab {
		get {
			return m_ringMaster.SelectedElementIndex;
		}
		set {
			m_ringMaster.SelectedElementIndex = value;
		}
	}

	public int PreviousTab {
		get {
			return m_ringMaster.PreviousElement;
		}
	}

	/// <summary>
	/// Indexes follow the array filled in OnCreate, and an index outside 0..TabCount-1 throws.
	/// </summary>
	public IUXTab GetTab (int _nIdx) {
		return m_tabArray [_nIdx];
	}

	/// <summary>
	/// Writes each tab's Selected flag directly rather than through the ring datum, so no change
	/// event or sound fires.
	/// </summary>
	void FullRefresh () {
		for (int i = 0; i < m_tabCount; ++i)
			m_tabArray [i].Selected = SelectedTab == i;
	}

	/// <summary>
	/// ボタンの表示・非表示を更新する関数。
	/// </summary>
	public void RequestFullRefresh () {
		FullRefresh ();
	}

	public int TabCount {
		get {
			return m_tabCount;
		}
	}



	/// <summary>
	/// Counts the tabs flagged Active; the datum uses this count to stay silent when only one tab
	/// can be chosen.
	/// </summary>
	public int CalcActiveTabCount () {
		int nResult = 0;

		for (int i = 0, nMaxCount = m_tabCount; i < nMaxCount; ++i) {
			if (m_tabArray[i].Active)
				++nResult;
		}

		return nResult;
	}

	public int InitialTab {
		get {
			return m_initialTab;
		}
	}

	public CommonEvents.IntChangedEvent TabChangedEvent {
		get {
			return m_tabChangedEvent;
		}
	}

	/// <summary>
	/// 任意のタイミングで現在の状態のタブの通知を再通知する関数。
	/// 必要であれば状態更新後（タブコンテンツの変更後）に通知したいタイミングで呼ぶこと。
	/// </summary>
	public void RunTabReflectionEvents () {
		// The ring master's constructor already selects the initial tab, before m_ringMaster is set.
		if (null == m_ringMaster)
			return;
		this.TabChangedEvent.Invoke (this.SelectedTab);
	}

	/// <summary>
	/// リングマスターを通して変化した今回のタブ変更が巻き戻しなのかのフラグ。
	/// </summary>
	public bool PreviousTabChangeRegressed {
		get {
			UXRingMaster<RingTargetDatum>.ChangedEventCause eChange = m_ringMaster.changedEventCause;
			if (UXRingMaster<RingTargetDatum>.ChangedEventCause.Advance == eChange) {
				return false;
			}
			else if (UXRingMaster<RingTargetDatum>.ChangedEventCause.Regress == eChange) {
				return true;
			}
			else {
				// With no advance or regress cause, direction falls back to index order. A
				// previous tab of 3 and a selected tab of 1 count as a regress, and equal indexes
				// do not.
				return this.PreviousTab > this.SelectedTab;
			}
		}
	}

	bool HasRegressKeySpriteController {
		get {
			return null != m_regressKeySpriteController;
		}
	}

	bool HasAdvanceKeySpriteController {
		get {
			return null != m_advanceKeySpriteController;
		}
	}

	/// <summary>
	/// Either key sprite controller may be absent and is then skipped.
	/// </summary>
	public void RequestKeySpriteRefresh () {
		if (this.HasRegressKeySpriteController)
			m_regressKeySpriteController.RequestKeySpriteRefresh ();

		if (this.HasAdvanceKeySpriteController)
			m_advanceKeySpriteController.RequestKeySpriteRefresh ();
	}

	public bool AreAllTabsInactive {
		get {
			return m_bAreAllTabsInactive;
		}
	}

	/// <summary>
	/// task-20177 特定タブの有効・無効切り替え
	/// ※リングに含まれるタブは、有効なもの一つ以上で構成される必要があることに注意。
	/// </summary>
	/// <param name="_nTabIdx">_nTabIdx.</param>
	/// <param name="_bActive">If set to <c>true</c> b active.</param>
	public void SetTabActive (int _nTabIdx, bool _bActive) {
		// Read before the change so that, if the tab being switched off was selected, selection
		// passes to the first active tab in array order.
		bool bOld = m_tabArray [_nTabIdx].Selected;
		// The ring element is made unselectable together with the tab, so cycling skips it.
		m_tabArray [_nTabIdx].Active = _bActive;
		m_ringMaster.GetElement (_nTabIdx).Selectable = _bActive;
		// Example: with tabs 0 to 2 active and tab 0 selected, switching off tab 0 selects tab 1.
		// If no tab stays active, nothing is selected and AreAllTabsInactive becomes true.
		if (bOld && !_bActive) {
			for (int i = 0; i < m_tabCount; ++i) {
				if (m_tabArray [i].Active) {
					m_tabArray [i].Selected = true;
					break;
				}
			}
		}
		RecalcAllTabsInactive ();
	}

	public void RecalcAllTabsInactive () {
		// Also stays true when there are no tabs at all.
		m_bAreAllTabsInactive = true;
		for (int i = 0; i < m_tabCount; ++i) {
			if (m_tabArray [i].Active) {
				m_bAreAllTabsInactive = false;
				break;
			}
		}
	}

	public bool IsMute {
		get {
			return m_bIsMute;
		}
		set {
			m_bIsMute = value;
		}
	}

	/// <summary>
	/// No sound plays while the object is inactive in the hierarchy or the field is muted.
	/// </summary>
	void PlayCursorSE () {
		if (!gameObject.activeInHierarchy)
			return;
		if (IsMute)
			return;
		UXSEPlayer.Play (UXSEPlayer.eSE.ChangeCursor);
	}

	/// <summary>
	/// Ring input follows the component's enabled state; before creation there is no ring master
	/// and nothing happens.
	/// </summary>
	void OnEnable () {
		if (null != m_ringMaster)
			m_ringMaster.EnableInputControl = true;
	}

	void OnDisable () {
		if (null != m_ringMaster)
			m_ringMaster.EnableInputControl = false;
	}

	protected override bool RunCreateOnAwake {
		get {
			return false;
		}
	}

	protected override void OnCreate () {
		base.OnCreate ();
		m_tabChangedEvent = new CommonEvents.IntChangedEvent ();

		// childrenからIUXTabをかき集める。（任意の順番）
		m_tabArray = GetComponentsInChildren<IUXTab> (true);
		m_tabCount = m_tabArray.Length;

		for (int i = 0; i < m_tabCount; ++i)
			m_tabArray [i].Init (this, i); //initialized manually to avoid deep creation.

		RingTargetDatum[] allocatedRingTargetDatumArray = new RingTargetDatum[m_tabCount];
		for (int i = 0; i < allocatedRingTargetDatumArray.Length; ++i)
			allocatedRingTargetDatumArray [i] = new RingTargetDatum (i, this, m_tabArray [i]);

		m_ringMaster = new UXRingMaster<RingTargetDatum> (
			allocatedRingTargetDatumArray,
			gameObject,
			null, null, null,
			false);
		m_ringMaster.InputController.SetCycleMethodActive (m_cycleMethod, true);
		// Input starts enabled only if the component is already active and enabled, and OnEnable
		// and OnDisable keep it in step afterwards.
		m_ringMaster.EnableInputControl = isActiveAndEnabled;

		if (this.HasRegressKeySpriteController)
			m_regressKeySpriteController.Create ();

		if (this.HasAdvanceKeySpriteController)
			m_advanceKeySpriteController.Create ();

		// Applying the initial tab and then running FullRefresh leaves only that tab flagged as
		// selected.
		SelectedTab = m_initialTab;
		FullRefresh ();
	}

	protected override void DoDispose () {
		// Teardown runs the base first, then the key sprites, the ring master, each tab, and
		// finally the event's listeners.
		base.DoDispose ();

		if (this.HasAdvanceKeySpriteController) {
			m_advanceKeySpriteController.Dispose ();
			m_advanceKeySpriteController = null;
		}

		if (this.HasRegressKeySpriteController) {
			m_regressKeySpriteController.Dispose ();
			m_regressKeySpriteController = null;
		}

		if (m_ringMaster != null) {
			m_ringMaster.Dispose ();
			m_ringMaster = null;
		}

		if (m_tabArray != null) {
			for (int i = 0; i < m_tabArray.Length; ++i) {
				if (m_tabArray [i] != null) {
					m_tabArray [i].Dispose ();
					m_tabArray [i] = null;
				}
			}
			m_tabArray = null;
		}

		if (m_tabChangedEvent != null) {
			m_tabChangedEvent.RemoveAllListeners ();
			m_tabChangedEvent = null;
		}
	}

	/// <summary>
	/// Ring element wrapping one tab. Its index equals the tab's array position, and Selectable is
	/// the flag that SetTabActive switches.
	/// </summary>
	[Serializable]
	class RingTargetDatum : IRingElement, IDisposable {
		int m_index;
		UXTabField m_tabField;
		IUXTab m_tab;
		bool m_bSelectable = true;

		/// <summary>
		/// Required by IRingElement; there is nothing to set up here.
		/// </summary>
		public void InitAsRingElement (IRingMaster _ringMaster, int _nElementIdx) {
		}

		public int Index {
			get {
				return m_index;
			}
		}

		public bool Selectable {
			get {
				return m_bSelectable;
			}
			set {
				m_bSelectable = value;
			}
		}

		public bool Selected {
			set {
				// Selection changes on an inactive tab are ignored entirely, with no event or
				// sound.
				if (!m_tab.Active)
					return;

				bool bWasSelected = m_tab.Selected;
				m_tab.Selected = value;
				// The change event fires on every accepted set, deselection included, and carries
				// the field's current SelectedTab.
				m_tabField.RunTabReflectionEvents ();

				// The cursor sound plays only when the tab newly becomes selected and more than
				// one tab is active.
				if (value && !bWasSelected && m_tabField.CalcActiveTabCount () > 1)
					m_tabField.PlayCursorSE ();
			}
		}

		public RingTargetDatum (int _nIdx, UXTabField _tabField, IUXTab _tab) {
			m_index = _nIdx;
			m_tabField = _tabField;
			m_tab = _tab;
		}

		public void Dispose () {
			m_tabField = null;
			m_tab = null;
		}
	}
}
