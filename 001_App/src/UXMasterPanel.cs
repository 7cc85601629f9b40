/*
 * Manages a fixed set of sub-panel slots under one canvas, tracking the active slot index and the
 * previous one, with -1 meaning none. SetupPanelProperties must be awaited first. It waits for the
 * save data and persistent UI singletons, builds one parent rect per slot, reparents and creates
 * the panels placed in the inspector, and prepares loaders for empty slots. ChangeActivePanel then
 * picks one of several paths: load from an AssetReference, wait for dynamic init, or relocalize.
 * Every path ends in DoChangeActivePanel, which backs out the current panel, moves ActivePanel and
 * shows the next one. Each frame, _update keeps something selected, ticks the current panel and
 * applies any slot a subclass returns from UpdateCurrentPanel.
 */
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using App;
using App.UI;
using App.Core;

/// <summary>
/// Controls all its panels.  Panels are ADDITIVE - there are no cross out/fade-backs - and are "swapped" at a master level.
/// </summary>
public abstract class UXMasterPanel : UXPanelBase
{
    /// <summary>
    /// When true, SetupPanelProperties neither creates inspector-assigned panels nor waits for
    /// them, and it always allocates the loader array, so panels get created through LoadPanelTask
    /// on first use.
    /// </summary>
    [SerializeField]
    private bool m_forceLateLoadSubPanels = false;
    [InspectorReadOnly][SerializeField] protected int m_activePanelIndex = -1;
    [InspectorReadOnly][SerializeField] protected int m_previousPanelIndex = -1;

    /// <summary>
    /// Reads the CanvasScaler on this object; every slot parent and both hangers are sized to this
    /// resolution.
    /// </summary>
    private Vector2 CalcReferenceResolution() {
        return GetComponent<CanvasScaler>().referenceResolution;
    }

    public int PreviousPanel { get { return m_previousPanelIndex; } }
    protected int ActivePanel {
        get {
            return m_activePanelIndex;
        }
        // Keeps the last real index. Going from -1 to 2 leaves the previous index unchanged, while
        // going from 2 to 5 records 2. Every assignment, even to the same index, reapplies panel
        // properties.
        set {
            if (-1 != m_activePanelIndex) {
                m_previousPanelIndex = m_activePanelIndex;
            }
            m_activePanelIndex = value;
            ApplyPanelProperty(m_activePanelIndex);
        }
    }

    public bool CheckPanelActive(int _nPanelIdx){
        return m_activePanelIndex == _nPanelIdx;
    }

    /// <summary>
    /// Yields null both for an empty slot and for a panel of another type, since the as cast
    /// returns null on a mismatch.
    /// </summary>
    protected T GetTypedSubPanel<T>(int _nIdx) where T : UXSlavePanel {
        UXSlavePanel panel = m_subPanels[_nIdx];
        if (null == panel) { return null; }

        return panel as T;
    }

    [SerializeField]
	protected UXSlavePanel[] m_subPanels;
    [SerializeField]
    private AssetReference[] m_subPanelAssetReferenceArray;
    /// <summary>
    /// Allocated in SetupPanelProperties. Loaders are stored per slot before awaiting, so
    /// overlapping loads of one slot share a single loader.
    /// </summary>
    private ComponentInstanceSingleAssetLoader<UXSlavePanel>[] m_subPanelAssetLoaderArray = null;

    private RectTransform[] m_subPanelParentArray = null;
    private RectTransform m_commonPanelHanger;
    private RectTransform m_popUpPanelHanger;

    public abstract int SubPanelCount { get; }

    /// <summary>
    /// Builds the slot parents only once; later calls do nothing. Each child is named by its index
    /// ("0", "1", ...) and created in slot order under this transform.
    /// </summary>
    private void CheckCreateSubPanelParentArray() {
        if (null == m_subPanelParentArray) {
            Vector2 referenceResolution = CalcReferenceResolution();
            m_subPanelParentArray = new RectTransform[SubPanelCount];
            for(int iItr = 0; iItr < SubPanelCount; ++iItr) {
                RectTransform newRectTransform = new GameObject(iItr.ToString(), typeof(RectTransform)).GetComponent<RectTransform>();
                newRectTransform.position = Vector2.zero;
                newRectTransform.sizeDelta = referenceResolution;
                // Passing false keeps the zero position and size just set as local values, so each
                // rect sits at this transform's origin.
                newRectTransform.SetParent(transform, false);
                m_subPanelParentArray[iItr] = newRectTransform;
            }
        }
    }

    /// <summary>
    /// Null when no slot is active, or when the active slot has not been loaded yet.
    /// </summary>
    public UXPanel CurrentPanel {
        get {
            UXPanel currentPanel = null;
            if(-1 != ActivePanel) {
                currentPanel = m_subPanels[ActivePanel];
            }
            return currentPanel;
        }
    }

    protected void ForceCloseCurrentPanel() {
        UXPanel current = CurrentPanel;
        if( null != current) {
            current.Close();
        } else {
            Debug.LogError("null CurrentPanel on ForceCloseCurrentPanel");
        }
    }

    protected virtual void PreStealPanelControl(UXPanel _panel){}

    /// <summary>
    /// Makes a panel that is already shown the active one, without running the show path. The -1
    /// result means the panel is not in any slot, and the method returns false. Subclasses can act
    /// in PreStealPanelControl before the index changes.
    /// </summary>
    public virtual bool StealPanelControl(UXPanel _panel){
        if (null == m_subPanels) {
            return false;
        }
        int idx = m_subPanels.CalcValueFirstIndexClass(_panel);

        if (-1 == idx) {
            return false;
        }

        PreStealPanelControl(_panel);
        ActivePanel = idx;

        return true;
    }

    /// <summary>
    /// Returns the panel only if it implements IUXRelocalizablePanel and reports dirty
    /// localization; otherwise it returns null.
    /// </summary>
    private static IUXRelocalizablePanel GetRelocalizeSlavePanelIfDirty(UXSlavePanel _slavePanel) {
        IUXRelocalizablePanel relocalizablePanel = (_slavePanel as IUXRelocalizablePanel);
        if (null == relocalizablePanel) { return null; }
        if (!relocalizablePanel.IsLocalizationDirty) { return null; }
        return relocalizablePanel;
    }

    private static bool ShouldRelocalizeSlavePanel(UXSlavePanel _slavePanel) {
        return (null != GetRelocalizeSlavePanelIfDirty(_slavePanel));
    }

	/// <summary>
	/// The async paths chain load, then wait for dynamic init, then the relocalize check, then
	/// DoChangeActivePanel, so a freshly loaded panel still passes the later checks. Those tasks
	/// are not awaited, so this returns before the switch happens.
	/// </summary>
	protected void ChangeActivePanel(int _nNextPanelIdx, IUXMutableValue _mutable = null, bool _bStackPanel = true, bool _bForceSkipAnims = false) {
		UXSlavePanel nextPanel = m_subPanels[_nNextPanelIdx];
		if (null == nextPanel || false == nextPanel.IsCreated) {
			LoadAndChangeToActivePanelTask(_nNextPanelIdx, _mutable, _bStackPanel, _bForceSkipAnims, GameFrame.appCancelToken).Forget();
		} else if (nextPanel.IsDoingDynamicInit) {
			WaitForDynamicInitAndChangeToActivePanelTask(_nNextPanelIdx, _mutable, _bStackPanel, _bForceSkipAnims, GameFrame.appCancelToken).Forget();
		} else if (ShouldRelocalizeSlavePanel(nextPanel)) {
			CheckRelocalizeAndChangeToActivePanelTask(_nNextPanelIdx, _mutable, _bStackPanel, _bForceSkipAnims, GameFrame.appCancelToken).Forget();
		} else {
			DoChangeActivePanel(_nNextPanelIdx, _mutable, _bStackPanel, _bForceSkipAnims);
		}
	}

	private async UniTaskVoid LoadAndChangeToActivePanelTask(int _nNextPanelIdx, IUXMutableValue _mutable, bool _bStackPanel, bool _bForceSkipAnims, CancellationToken _cancellationToken) {
		await LoadPanelTask(_nNextPanelIdx);
		WaitForDynamicInitAndChangeToActivePanelTask(_nNextPanelIdx, _mutable, _bStackPanel, _bForceSkipAnims, _cancellationToken).Forget();
	}

	/// <summary>
	/// For an empty slot it creates or reuses that slot's loader, which instantiates the asset
	/// under the slot parent, then stores the instance. A filled slot is just reparented. Either
	/// way, fonts are localized and Create is called, and the task ends once IsInitLoading clears.
	/// </summary>
	protected async UniTask LoadPanelTask(int _nPanelIdx, Transform _overrideParent = null) {
		CheckCreateSubPanelParentArray();

		UXSlavePanel panel;
		if (null == m_subPanels[_nPanelIdx]) {
			ComponentInstanceSingleAssetLoader<UXSlavePanel> loader = m_subPanelAssetLoaderArray[_nPanelIdx];
			if (null == loader) {
				AssetReference panelRef = m_subPanelAssetReferenceArray[_nPanelIdx];
				loader = new ComponentInstanceSingleAssetLoader<UXSlavePanel>();
				m_subPanelAssetLoaderArray[_nPanelIdx] = loader;
				loader.LoadAssetFromReference(panelRef, m_subPanelParentArray[_nPanelIdx].transform);
			}
			// A second call for the same slot finds the stored loader and waits on the same load
			// instead of starting another.
			await UniTask.WaitUntil(() => !loader.IsLoading);
			panel = loader.Instance;
			m_subPanels[_nPanelIdx] = panel;
		} else {
			panel = m_subPanels[_nPanelIdx];
			panel.transform.SetParent(m_subPanelParentArray[_nPanelIdx], false);
		}

		UXSlavePanel panelToCreate = m_subPanels[_nPanelIdx];
		FontLocalizeSlavePanel(panelToCreate);

		panelToCreate.Create(this);

		await UniTask.WaitUntil(() => !panelToCreate.IsInitLoading);
	}

	private async UniTaskVoid WaitForDynamicInitAndChangeToActivePanelTask(int _nNextPanelIdx, IUXMutableValue _mutable, bool _bStackPanel, bool _bForceSkipAnims, CancellationToken _cancellationToken) {
		// The panel is read before awaiting, and the same instance is polled until its dynamic
		// init ends.
		UXSlavePanel nextPanel = m_subPanels[_nNextPanelIdx];
		await UniTask.WaitUntil(() => !nextPanel.IsDoingDynamicInit);
		CheckRelocalizeAndChangeToActivePanelTask(_nNextPanelIdx, _mutable, _bStackPanel, _bForceSkipAnims, _cancellationToken).Forget();
	}

	private async UniTaskVoid CheckRelocalizeAndChangeToActivePanelTask(int _nNextPanelIdx, IUXMutableValue _mutable, bool _bStackPanel, bool _bForceSkipAnims, CancellationToken _cancellationToken) {
		UXSlavePanel nextPanel = m_subPanels[_nNextPanelIdx];
		IUXRelocalizablePanel relocalizablePanel = GetRelocalizeSlavePanelIfDirty(nextPanel);
		if (null != relocalizablePanel) {
			// The shared persistent UI is relocalized first, only when dirty, and then the panel.
			// Each dirty flag is cleared only after its request completes.
			PersistentUIControllerGF persistentUIController = CartridgeBase<PersistentUIControllerGF>.Instance;
			if (persistentUIController.IsLocalizationDirty) {
				await persistentUIController.RequestRelocalize(_cancellationToken);
				persistentUIController.IsLocalizationDirty = false;
			}
			await relocalizablePanel.RequestRelocalize(_cancellationToken);
			relocalizablePanel.IsLocalizationDirty = false;
		}
		DoChangeActivePanel(_nNextPanelIdx, _mutable, _bStackPanel, _bForceSkipAnims);
	}

	private void DoChangeActivePanel(int _nNextPanelIdx, IUXMutableValue _mutable, bool _bStackPanel, bool _bForceSkipAnims) {
		// Order matters. The old panel backs out before ActivePanel moves, and the setter records
		// the previous index and applies properties, such as mapping the back button, before the
		// next panel is shown.
		int nCurrentPanelIdx = ActivePanel;
		UXPanel currentPanel = (-1 != nCurrentPanelIdx) ? m_subPanels[nCurrentPanelIdx] : null;

		UXSlavePanel nextPanel = m_subPanels[_nNextPanelIdx];

		if (null != currentPanel) {
			currentPanel.PanelForMasterTransitions.Back(0.0f, _bForceSkipAnims);
		}

		ActivePanel = _nNextPanelIdx;
		// Hands the master's showParam to the next panel before ShowMutable runs.
		nextPanel.showParam = showParam;

		// With stacking, the next panel gets a callback that returns to the panel active before
		// this switch; without it, no return path is given.
		Action<int> forwardStackAction = _bStackPanel ? GenerateForwardStackAction(nCurrentPanelIdx, _mutable) : null;

		nextPanel.ShowMutable(_mutable, forwardStackAction, _bForceSkipAnims);
		if (_bForceSkipAnims) {
			OnChangeActivePanelForceSkipAnims(_nNextPanelIdx);
		}
	}

	protected virtual void OnChangeActivePanelForceSkipAnims(int _nNextPanelIdx) { }

	/// <summary>
	/// Captures the current panel and the mutable when created. When invoked, it ignores its int
	/// argument, pops that panel, reselects the mutable and restores the index. For example, after
	/// switching from 1 to 3, it sets ActivePanel to 1 and the previous index to 3. A captured -1
	/// sets ActivePanel back to -1.
	/// </summary>
	public Action<int> GenerateForwardStackAction(int _nCurrentPanel, IUXMutableValue _mutable = null) {
		UXPanel currentPanel = (-1 != _nCurrentPanel) ? m_subPanels[_nCurrentPanel] : null;
		return (x) => {
			if (null != currentPanel) {
				currentPanel.PanelForMasterTransitions.Pop(0.0f);
                    }

			if (null != _mutable) {
				_mutable.Select();
                    }

			ActivePanel = _nCurrentPanel;
		};
	}

    /// <summary>
    /// Called every frame from _update. Returning a slot index requests a switch to it; -1 means
    /// stay.
    /// </summary>
    protected virtual int UpdateCurrentPanel(UXPanel _uxCurrentPanel) {
        return -1;
    }

    public void RequestHideActivePanel() {
        UXPanel currentPanel = CurrentPanel;
        if (null != currentPanel) {
            currentPanel.Hide(0.0f);
        }
    }

    /// <summary>
    /// Shows or hides a slot without touching ActivePanel or stacking, passing no mutable and no
    /// return callback. The slot must already hold a panel.
    /// </summary>
    protected void BackgroundShowPanel(int _nPanelIdx, bool _bShow, bool _bForceSkipAnims = false) {
        UXPanel panel = m_subPanels[_nPanelIdx];

        if (_bShow) {
            panel.ShowMutable(null, null, _bForceSkipAnims);
        } else {
            panel.Hide(0.0f, _bForceSkipAnims);
        }
    }

    public RectTransform CommonPanelHanger { get { return m_commonPanelHanger; } }
    public RectTransform PopUpPanelHanger { get { return m_popUpPanelHanger; } }

    protected virtual bool ShouldLocalizeSlavePanelFonts { get { return false; } }
    private void FontLocalizeSlavePanel(UXSlavePanel _slavePanel) {
        if(!ShouldLocalizeSlavePanelFonts) { return; }
        // The null-conditional passes a null transform when the panel itself is null.
        CartridgeBase<PersistentUIControllerGF>.Instance.FontLanguageController.RequestApplyFontOverrideToHierarchySection(_slavePanel?.transform);
    }
 
    /// <summary>
    /// Must finish before ChangeActivePanel or LoadPanelTask run, since both index the slot parent
    /// and loader arrays built here. The two waits poll every frame until each singleton reports
    /// isInstancing.
    /// </summary>
    protected async UniTask SetupPanelProperties(){
        // for save data elements ... this step should probably be init'd earlier,
        // but being 'the way it works' now it's fine here.
        await UniTask.WaitUntil(()=>{
            return CartridgeBase<SaveDataOrganizer>.isInstancing;
        });
        await UniTask.WaitUntil(()=>{
            return CartridgeBase<PersistentUIControllerGF>.isInstancing;
        });
        CheckCreateSubPanelParentArray();
        
        RectTransform rectTransform;

        // The loader array is needed as soon as any slot is empty, or when late loading is forced.
        bool bCreateSubPanelAssetLoaderArray = m_forceLateLoadSubPanels;
        for (int nPanelItr = 0; nPanelItr < SubPanelCount; ++nPanelItr) {
            if (null != m_subPanels[nPanelItr]) {
                m_subPanels[nPanelItr].transform.SetParent(m_subPanelParentArray[nPanelItr], false);
                // Inspector-placed panels start inactive and only appear through the show path.
                m_subPanels[nPanelItr].gameObject.SetActive(false);
                FontLocalizeSlavePanel(m_subPanels[nPanelItr]);
                if (!m_forceLateLoadSubPanels) { m_subPanels[nPanelItr].Create(this); }
            } else {
                bCreateSubPanelAssetLoaderArray = true;
            }
        }
        if (bCreateSubPanelAssetLoaderArray) {
            m_subPanelAssetLoaderArray = new ComponentInstanceSingleAssetLoader<UXSlavePanel>[SubPanelCount];
        }

        Vector2 referenceResolution = CalcReferenceResolution();

        // The hangers are created after the slot parents, so they follow them in sibling order
        // under this transform.
        m_commonPanelHanger = new GameObject("CommonPanelHanger", typeof(RectTransform)).GetComponent<RectTransform>();
        rectTransform = m_commonPanelHanger;
        rectTransform.position = Vector2.zero;
        rectTransform.sizeDelta = referenceResolution;
        rectTransform.SetParent(this.transform, false);

        m_popUpPanelHanger = new GameObject("PopUpPanelHanger", typeof(RectTransform)).GetComponent<RectTransform>();
        rectTransform = m_popUpPanelHanger;
        rectTransform.position = Vector2.zero;
        rectTransform.sizeDelta = referenceResolution;
        rectTransform.SetParent(this.transform, false);

        if (!m_forceLateLoadSubPanels) {
            for (int nPanelItr = 0; nPanelItr < SubPanelCount; ++nPanelItr) {
                if (null != m_subPanels[ nPanelItr ]) {
                    // Waits on slots one at a time, so the task ends only once every inspector
                    // panel reports IsCreated. The shared loop variable cannot change during the
                    // wait because the loop is suspended here.
                    await UniTask.WaitUntil(()=>{
                        return m_subPanels[nPanelItr].IsCreated;
                    });
                }
            }
        }
    }

    [SerializeField]
    private Button m_backButton = null;

    /// <summary>
    /// Runs on every ActivePanel assignment. For -1, or for a slot not yet loaded, it does nothing.
    /// </summary>
    protected virtual void ApplyPanelProperty(int _subPanel) {
        UXPanel desiredPanel = (-1 == _subPanel) ? null : m_subPanels[_subPanel];

        if(null != m_backButton && null != desiredPanel) {
            desiredPanel.MapSelectable(m_backButton);
        }
        if(null != desiredPanel) {
            desiredPanel.RefreshHelpBarProfile();
        }
    }
    public void RefreshCurrentPanelProperty() {
        ApplyPanelProperty(ActivePanel);
    }
    public Button BackButton { get { return m_backButton; } }

    /// <summary>
    /// Input is refused while the master is hijacked, or while the current panel is hijacked,
    /// animating or refusing input itself. With no current panel, only the base rule applies.
    /// </summary>
    public override bool AllowInput {
        get {
            if (this.InputHijacked) { return false; }

            UXPanel currentPanel = CurrentPanel;
            if (null != currentPanel) {
                if (currentPanel.InputHijacked) { return false; }
                if (currentPanel.IsAnimating) { return false; }
                if (!currentPanel.AllowInput) { return false; }
            }

            return base.AllowInput;
        }
    }

    private bool m_bBlockNaviProfileUpdates = false;
    public bool BlockNaviProfileUpdates { get { return m_bBlockNaviProfileUpdates; } set{ m_bBlockNaviProfileUpdates = value; } }

    protected override Action<float> UpdateAction { get { return _update; } }
    protected virtual void _update(float _fDeltaTime) {
        UXPanel current = null;
        if (-1 != ActivePanel) {
            current = m_subPanels[ActivePanel];
        }

        if (null == UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject) {
            //If we have nothing selected, we need to retarget to the Panel's fallback target selectable.
            UnityEngine.UI.Selectable targetSelectable = null;
            // Retargets only when no panel is active, or when the panel accepts input. With no
            // panel, a null selectable is passed on.
            if (null == current || ( !current.InputHijacked && current.AllowInput ) ) {
                if (null != current ) {
                    targetSelectable = current.FallbackTargetSelectable;
                }

                UXUtils.TryForceSelectSelectable(targetSelectable);
            }

        }

        // The subclass is asked for a switch before the current panel ticks. A request made while
        // that panel is animating is ignored this frame and must be returned again on a later
        // frame.
        int nNextPanel = UpdateCurrentPanel(current);
        if (null != current) {
            current.DeltaTick(_fDeltaTime);
        }

        if (-1 != nNextPanel && (null == current || false == current.IsAnimating)) {
            // Passes the current panel's last selected mutable, so a stacked return can reselect
            // it.
            ChangeActivePanel(nNextPanel, null != current ? current.LastSelectedMutableValue : null);
        }
    }

    /// <summary>
    /// Disposes loaded panels and their loaders, then drops all slot, reference and parent
    /// references before the base disposal.
    /// </summary>
    protected override void DoDispose() {
        m_popUpPanelHanger = null;
        m_commonPanelHanger = null;

        if (null != m_subPanels) {
            for (int nPanelItr = 0; nPanelItr < m_subPanels.Length; ++nPanelItr) {
                if (null != m_subPanels[nPanelItr]) {
                    m_subPanels[nPanelItr].Dispose();
                    m_subPanels[nPanelItr] = null;
                }
            }
            m_subPanels = null;
        }

        if (null != m_subPanelAssetLoaderArray) {
            for (int nPanelItr = 0; nPanelItr < m_subPanelAssetLoaderArray.Length; ++nPanelItr) {
                if (null != m_subPanelAssetLoaderArray[ nPanelItr ]) {
                    m_subPanelAssetLoaderArray[ nPanelItr ].Dispose();
                    m_subPanelAssetLoaderArray[ nPanelItr ] = null;
                }
            }
            m_subPanelAssetLoaderArray = null;
        }

        if (null != m_subPanelAssetReferenceArray) {
            for (int nPanelItr = 0; nPanelItr < m_subPanelAssetReferenceArray.Length; ++nPanelItr) {
                m_subPanelAssetReferenceArray[ nPanelItr ] = null;
            }
            m_subPanelAssetReferenceArray = null;   
        }

        if (null != m_subPanelParentArray) {
            for (int nPanelItr = 0; nPanelItr < m_subPanelParentArray.Length; ++nPanelItr) {
                m_subPanelParentArray[ nPanelItr ] = null;
            }
            m_subPanelParentArray = null;   
        }

        base.DoDispose();
    }

    /// <summary>
    /// Forwards only out-transitions, and only for the current panel or when no panel is current.
    /// </summary>
    protected void OnSubPanelTransitionComplete(UXPanel _panel, bool _bIn) {
        if (_bIn) { return; }

        UXPanel currentPanel = CurrentPanel;
        if (null != currentPanel && _panel != currentPanel) { return; }

        DoOnSubPanelTransitionComplete(_panel, _bIn);
    }

    protected virtual void DoOnSubPanelTransitionComplete(UXPanel _panel, bool _bIn) {}
}
