/*
 * Keeps a fixed array of ring elements with one selected index and moves that selection forward or
 * backward with wrap-around, skipping elements that report themselves unselectable. Every accepted
 * selection turns the previous element's Selected off and the new one's on, then raises
 * OnElementChanged with the new index. Advance and Regress set changedEventCause for the duration
 * of that call. Input can come from a UXRingInputController on a given GameObject or from Button
 * components on the optional advance and regress widgets. An owner panel's AllowInputEvent turns
 * the whole ring on or off through IsEnabled, and Dispose releases all of these and every element.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

#region PublicDataStructures
[System.Serializable]
public class UXRingMaster<T> : IRingMaster, IControllableRing where T : IRingElement, System.IDisposable
{
    public bool IsEnabled
    {
        get
        {
            return m_isEnabled;
        }

        // Disabling also switches the input controller off, and while the ring is disabled the
        // SelectedElementIndex setter ignores every assignment.
        set
        {
            if (value == m_isEnabled)
            {
                return;
            }

            m_isEnabled = value;
            if (null == m_inputController)
            {
                return;
            }

            if (m_isEnabled)
            {
                // Re-enabling restores the input controller state last chosen through
                // EnableInputControl, rather than forcing it on. This applies only when an input
                // controller was created.
                m_inputController.enabled = m_bBackupEnableInputControl;
                return;
            }

            m_inputController.enabled = false;
        }
    }

    [SerializeField]
    //UserInput
    private UXRingControlWidget m_advanceControlWidget;
    private Button              m_advanceButton;

    [SerializeField]
    private UXRingControlWidget m_regressControlWidget;
    private Button              m_regressButton;
    private UXRingInputController m_inputController;

    private UXRingControlWidget AdvanceControlWidget
    {
        get
        {
            return m_advanceControlWidget;
        }

        set
        {
            m_advanceControlWidget = value;
        }
    }
    private void OnClickAdvanceButton()
    {
        Advance();
    }

    private UXRingControlWidget RegressControlWidget
    {
        get
        {
            return m_regressControlWidget;
        }

        set
        {
            m_regressControlWidget = value;
        }
    }
    private void OnClickRegressButton()
    {
        Regress();
    }

    public UXRingInputController InputController
    {
        get
        {
            return m_inputController;
        }
    }

    /// <summary>
    /// The value is kept as a backup so that re-enabling the ring restores it. The setter needs an
    /// input controller, which exists only when the constructor received a controller GameObject.
    /// </summary>
    public bool EnableInputControl
    {
        get
        {
            return m_bBackupEnableInputControl;
        }

        set
        {
            m_bBackupEnableInputControl = value;
            m_inputController.enabled   = m_bBackupEnableInputControl;
        }
    }

    /// <summary>
    /// Moves the selection like a button click and also briefly highlights the matching widget, if
    /// one was given.
    /// </summary>
    public void AdvanceFromInput()
    {
        Advance();

        if (null != AdvanceControlWidget)
        {
            AdvanceControlWidget.RequestTimedHighlight();
        }
    }

    public void RegressFromInput()
    {
        Regress();

        if (null != RegressControlWidget)
        {
            RegressControlWidget.RequestTimedHighlight();
        }
    }

    [InspectorReadOnly][SerializeField]
    //Element
    private bool m_isEnabled = true;

    [InspectorReadOnly][SerializeField]
    private T[] m_elementArray;

    [SerializeField] //have to serialize, otherwise unity cannot serialize UXRingMaster well
    [InspectorReadOnly]
    private int m_elementCount;

    public T GetElement(int _nIdx)
    {
        return m_elementArray[_nIdx];
    }
    /// <summary>
    /// The setter changes only the stored count, not the array.
    /// </summary>
    public int ElementCount
    {
        get
        {
            return m_elementCount;
        }

        set
        {
            m_elementCount = value;
        }
    }

    /// <summary>
    /// Logs and fails for any negative index, and for an index at or past the count when there is
    /// at least one element; with zero elements every non-negative index passes. Example with three
    /// elements: 2 passes and 3 fails.
    /// </summary>
    private bool IsIndexInRange(int _nIdx, bool _bShowError = true)
    {
        if (_nIdx < 0 || _nIdx >= m_elementCount && m_elementCount > 0)
        {
            Debug.LogError(string.Format("Element out of range( 0~{0} ): {1}!", m_elementCount, _nIdx));
            return false;
        }
        return true;
    }

    [InspectorReadOnly]
    [SerializeField]
    private int m_selectedElementIndex;

    [InspectorReadOnly]
    [SerializeField]
    private int m_previousElementIndex;

    /// <summary>
    /// Index selected during construction, 0 unless set otherwise.
    /// </summary>
    [SerializeField]
    private int m_initialElementIndex;

    /// <summary>
    /// True after Advance and false after Regress; other selection changes leave it unchanged.
    /// </summary>
    private bool m_bLastReselectionWasAdvance;

    public int SelectedElementIndex
    {
        get
        {
            return m_selectedElementIndex;
        }

        // Ignored when the ring is disabled, the index is out of range or the target element is
        // not selectable. Otherwise the old index becomes the previous one, and the old element is
        // deselected before the new one is selected. Assigning the current index again therefore
        // deselects and then reselects that element, so it ends selected. OnElementChanged fires
        // even when the index did not change.
        set
        {
            if (!m_isEnabled)
            {
                return;
            }

            if (!IsIndexInRange(value))
            {
                return;
            }

            if (0 != m_elementCount && !m_elementArray[value].Selectable)
            {
                return;
            }

            m_previousElementIndex  = m_selectedElementIndex;
            m_selectedElementIndex = value;

            if (0 != m_elementCount)
            {
                m_elementArray[m_previousElementIndex].Selected = false;
                m_elementArray[m_selectedElementIndex].Selected = true;
            }
            RunElementReflectionEvents();
        }
    }

    /// <summary>
    /// Indexes the array directly, so it needs at least one element.
    /// </summary>
    public T SelectedElement
    {
        get
        {
            return m_elementArray[SelectedElementIndex];
        }
    }

    /// <summary>
    /// Moves the selection without touching any element's Selected flag and without raising
    /// OnElementChanged. It also ignores IsEnabled and Selectable.
    /// </summary>
    public void SetSelectedElementSilent(int _nIdx)
    {
        if (!IsIndexInRange(_nIdx))
        {
            return;
        }

        m_previousElementIndex  = m_selectedElementIndex;
        m_selectedElementIndex = _nIdx;
    }

    public int PreviousElement
    {
        get
        {
            return m_previousElementIndex;
        }
    }

    public bool LastReselectionWasAdvance
    {
        get
        {
            return m_bLastReselectionWasAdvance;
        }
    }

    /// <summary>
    /// Starts one past the current index and wraps at the end, trying at most ElementCount
    /// candidates with the current element last. Example with four elements, current index 3 and
    /// element 0 unselectable: 4 wraps to 0, which is skipped, so 1 is selected. If no element is
    /// selectable, nothing changes.
    /// </summary>
    private void Advance()
    {
        m_bLastReselectionWasAdvance = true;

        int nNextIdx = m_selectedElementIndex + 1;

        for(int nIdx = 0; nIdx < m_elementCount; nIdx++)
        {
            if(nNextIdx >= m_elementCount)
            {
                nNextIdx -= m_elementCount;
            }

            if(m_elementArray[nNextIdx].Selectable)
            {
                // The cause is set only around the setter so that OnElementChanged listeners can
                // read it; it returns to Direct for every other change.
                m_eChangedEventCause    = ChangedEventCause.Advance;
                SelectedElementIndex    = nNextIdx;
                ResetChangedEffectCause();
                return;
            }

            nNextIdx++;
        }
    }

    /// <summary>
    /// Mirrors Advance: steps down from the current index and wraps below 0 by adding the count, so
    /// from 0 with three elements it tries 2 first.
    /// </summary>
    private void Regress()
    {
        m_bLastReselectionWasAdvance = false;

        int nNextIdx = m_selectedElementIndex - 1;

        for (int nIdx = 0; nIdx < m_elementCount; nIdx++)
        {
            if (nNextIdx < 0)
            {
                nNextIdx += m_elementCount;
            }

            if (m_elementArray[nNextIdx].Selectable)
            {
                m_eChangedEventCause    = ChangedEventCause.Regress;
                SelectedElementIndex    = nNextIdx;
                ResetChangedEffectCause();
                return;
            }

            nNextIdx--;
        }
    }

    /// <summary>
    /// Sets every element's Selected in one pass, true only at the selected index, so any other
    /// element left selected is cleared.
    /// </summary>
    private void FullRefresh()
    {
        for (int nElementIdx = 0; nElementIdx < m_elementCount; nElementIdx++)
        {
            m_elementArray[nElementIdx].Selected = SelectedElementIndex == nElementIdx;
        }
    }
    
    [System.Serializable]
    public class ElementChangedEvent : UnityEvent<int>
    { }

    //Reflection event
    private ElementChangedEvent m_elementChangedEvent;

    public ElementChangedEvent OnElementChanged
    {
        get
        {
            return m_elementChangedEvent;
        }
    }

    /// <summary>
    /// Public so that callers can rebroadcast the current index without changing it.
    /// </summary>
    public void RunElementReflectionEvents()
    {
        OnElementChanged.Invoke(m_selectedElementIndex);
    }

    public enum ChangedEventCause
    {
        Direct = 0,
        Advance,
        Regress,
        Count,
    }

    private ChangedEventCause m_eChangedEventCause;
    public ChangedEventCause changedEventCause
    {
        get
        {
            return m_eChangedEventCause;
        }
    }

    private void ResetChangedEffectCause()
    {
        m_eChangedEventCause = ChangedEventCause.Direct;
    }
    #endregion //PublicDataStructures

    #region PublicSetup
    private UXPanel             m_ownerPanel;

    /// <summary>
    /// Input controller state chosen through EnableInputControl and restored when IsEnabled turns
    /// back on.
    /// </summary>
    private bool m_bBackupEnableInputControl = true;

    public UXRingMaster(T[] _elementArray, GameObject _controllerAttachGO, UXPanel _ownerPanel, UXRingControlWidget _advanceControlWidget = null, UXRingControlWidget _regressControlWidget = null, bool _bFullRefreshOnStart = false)
    {
        // Created first because the SelectedElementIndex assignment below raises it.
        m_elementChangedEvent = new ElementChangedEvent();
        
        //Element
        m_elementArray = _elementArray;
        m_elementCount = m_elementArray.Length;
        for(int nElementIdx = 0; nElementIdx < m_elementCount; nElementIdx++)
        {
            // Each element learns its slot before the first selection.
            m_elementArray[nElementIdx].InitAsRingElement(this, nElementIdx);
        }
        // Runs through the full setter, so the initial element is selected and OnElementChanged
        // fires before the caller can subscribe to it.
        SelectedElementIndex = m_initialElementIndex;

        //Control
        if (null != _controllerAttachGO)
        {
            CreateInputController(_controllerAttachGO);
        }

        AdvanceControlWidget = _advanceControlWidget;
        RegressControlWidget = _regressControlWidget;

        // Clicks on widget buttons call Advance and Regress directly, without the highlight that
        // the FromInput methods add.
        if (null != _advanceControlWidget)
        {
            m_advanceButton = _advanceControlWidget.GetComponent<Button>();

            if (null != m_advanceButton)
            {
                m_advanceButton.onClick.AddListener(OnClickAdvanceButton);
            }
        }
        if (null != _regressControlWidget)
        {
            m_regressButton = _regressControlWidget.GetComponent<Button>();

            if (null != m_regressButton)
            {
                m_regressButton.onClick.AddListener(OnClickRegressButton);
            }
        }

        if (_bFullRefreshOnStart)
        {
            FullRefresh();
        }

        // From here on the panel's input permission drives IsEnabled; Dispose removes this
        // listener.
        if (null != _ownerPanel)
        {
            m_ownerPanel = _ownerPanel;
            
            m_ownerPanel.AllowInputEvent.AddListener(AllowInputFromPanelState);
        }
    }

    private void CreateInputController(GameObject _controllerAttachGO)
    {
        m_inputController = _controllerAttachGO.SafeGetComponent<UXRingInputController>();
        m_inputController.Create(this);
    }

    private void AllowInputFromPanelState(bool _allowInput)
    {
        IsEnabled = _allowInput;
    }
    #endregion //PublicSetup

    #region PublicDestructor
    public void Dispose()
    {
        DoDispose();
    }

    /// <summary>
    /// Releases the widgets, button listeners and input controller first. It then disposes each
    /// non-null element and clears its slot, drops all change listeners and unsubscribes from the
    /// owner panel.
    /// </summary>
    protected virtual void DoDispose()
    {
        if (null != m_advanceControlWidget)
        {
            m_advanceControlWidget.Dispose();
            m_advanceControlWidget = null;
        }
        if(null != m_advanceButton)
        {
            m_advanceButton.onClick.RemoveAllListeners();
            m_advanceButton = null;
        }

        if (null != m_regressControlWidget)
        {
            m_regressControlWidget.Dispose();
            m_regressControlWidget = null;
        }
        if (null != m_regressButton)
        {
            m_regressButton.onClick.RemoveAllListeners();
            m_regressButton = null;
        }
        if (null != m_inputController)
        {
            m_inputController.Dispose();
            m_inputController = null;
        }

        if (null != m_elementArray)
        {
            for (int nElementIdx = 0; nElementIdx < m_elementArray.Length; nElementIdx++)
            {
                if (null != m_elementArray[nElementIdx])
                {
                    m_elementArray[nElementIdx].Dispose();
                    m_elementArray[nElementIdx] = default(T);
                }
            }
            m_elementArray = null;
        }

        if (null != m_elementChangedEvent)
        {
            m_elementChangedEvent.RemoveAllListeners();
            m_elementChangedEvent = null;
        }

        if (null != m_ownerPanel)
        {
            m_ownerPanel.AllowInputEvent.RemoveListener(AllowInputFromPanelState);
            m_ownerPanel = null;
        }
    }
    #endregion //PublicDestructor
}
