/*
 * Links a scalable-handle slider to a ScrollRect. ChangeScrollPos copies the slider value,
 * optionally inverted, into the scroll rect's vertical or horizontal normalized position. It then
 * raises OnSliderValueChangedEvent with that value and a flag saying whether code, rather than the
 * user, changed it. Code sets the slider through BasisSliderValue, which is refused while a
 * UXPointerStateTracker on the same object reports the pointer down. BasisSliderValueSilent
 * instead moves only the slider. The slider is enabled only when both SliderEnabled and AllowInput
 * are true.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UXScrollPosition : UXFormattedComponent
{
    #region Configuration

    [SerializeField] private UXScalableHandleSlider m_slider = null;
    private bool m_bSliderEnabled = true;
    
    /// <summary>
    /// Set only for the duration of a BasisSliderValue write, and passed as the event's bool.
    /// </summary>
    private bool m_bIsSliderValueBeingChangedExternally = false;
    /// <summary>
    /// Set only during a BasisSliderValueSilent write so that SliderValue skips its work.
    /// </summary>
    private bool m_bIgnoreSliderValueUpdate = false;
    [SerializeField] private bool m_invertSliderValue = false;

    public bool SliderEnabled
    {
        // Reads the slider's actual enabled state, which is false whenever input is disallowed,
        // even if true was requested.
        get { return (SliderEnabledInternal); }
        set
        {
            m_bSliderEnabled = (value);
            RefreshSliderEnabledInternal();
        }
    }

    private void RefreshSliderEnabledInternal()
    {
        SliderEnabledInternal = (m_bSliderEnabled && m_bAllowInput) ? true : false;
    }
    
    private bool SliderEnabledInternal
    {
        get
        {
            return (m_slider.enabled);
        }

        set
        {
            m_slider.enabled = (value);
        }
    }

    public void SelectSlider()
    {
        if (false == AllowInput)
            return;
        
        UXUtils.TryForceSelectSelectable(m_slider);
    }

    public float BasisSliderValue
    {
        get { return (m_slider.value); }
        set
        {
            // Does nothing while the user holds the pointer, so code cannot fight a drag.
            if (m_bIsPointerDown)
                return;
            
            bool bAllowInput_Cached = (AllowInput);
            // Input is allowed during the write so that ChangeScrollPos, which returns early
            // without input, still runs if the slider change reaches it; the previous setting is
            // restored afterwards.
            AllowInput = (true);
            
            m_bIsSliderValueBeingChangedExternally = (true);
            m_slider.value = (value);
            m_bIsSliderValueBeingChangedExternally = (false);

            AllowInput = (bAllowInput_Cached);
        }
    }

    public float BasisSliderValueSilent
    {
        get { return (m_slider.value); }
        set
        {
            m_bIgnoreSliderValueUpdate = (true);
            m_slider.value = (value);
            m_bIgnoreSliderValueUpdate = (false);
        }
    }
    
    public CommonEvents.FloatBoolChangedEvent OnSliderValueChangedEvent
    {
        get { return (m_onSliderValueChangedEvent); } 
    }

    [SerializeField] private bool m_verticalScroll = true;

    private float SliderValue
    {
        get
        {
            return (m_slider.value);
        }

        set
        {
            // The assigned value is not used. The slider's current value is read, inverted when
            // configured, and written to the scroll rect.
            if (m_bIgnoreSliderValueUpdate)
                return;

            float fSliderValue = (m_slider.value);
            if (m_invertSliderValue)
            {
                fSliderValue = MathUtils.InvertInTSpace(fSliderValue);
            }

            if (m_verticalScroll)
            {
                m_scrollRect.verticalNormalizedPosition = (fSliderValue);
            }
            else
            {
                m_scrollRect.horizontalNormalizedPosition = (fSliderValue);
            }
            
            OnSliderValueChangedEvent.Invoke(fSliderValue, m_bIsSliderValueBeingChangedExternally);
        }
    }
    
    
    private CommonEvents.FloatBoolChangedEvent m_onSliderValueChangedEvent = new CommonEvents.FloatBoolChangedEvent();

    public void ChangeScrollPos()
    {
        if (null == m_slider)
            return; 
        
        if (false == AllowInput)
            return;
        
        SliderValue = (m_slider.value);
    }

    public void ChangeViewableAreaRatio(float _fViewableAreaRatio)
    {
        // The ratio becomes the handle's share of the track; the slider redraws only when the
        // ratio changes.
        m_slider.HandleFillRatio = (_fViewableAreaRatio);
    }
    
    public void RequestUpdateVisuals()
    {
        m_slider.RequestUpdateVisuals();
    }


    private bool m_bIsPointerDown = false;
    public bool IsPointerDown => (m_bIsPointerDown);

    private void IsPointerDownChanged(bool _bIsPointerDown)
    {
        m_bIsPointerDown = (_bIsPointerDown);
    }
    
    private bool m_bAllowInput = (true);
    public bool AllowInput
    {
        get { return (m_bAllowInput); }
        set
        {
            m_bAllowInput = (value);

            RefreshSliderEnabledInternal();
        }
    }
    
    #endregion

    #region Initialization
    
    protected override void OnCreate()
    {
        base.OnCreate();

        // Pointer state feeds m_bIsPointerDown, which BasisSliderValue checks before writing.
        var pointerStateTracker = (transform.SafeGetComponent<UXPointerStateTracker>());
        pointerStateTracker.IsPointerDownChangedEvent.AddListener(IsPointerDownChanged);
    }
    
    protected override void DoDispose()
    {
        base.DoDispose();
        
        m_slider = null;
        
        if (null != m_onSliderValueChangedEvent)
        {
            m_onSliderValueChangedEvent.RemoveAllListeners();
            m_onSliderValueChangedEvent = null;
        }

        m_scrollRect = null;
    }
    
    #endregion

    #region Scroll Rect Handling
    
    [SerializeField] private ScrollRect m_scrollRect = null;

    #endregion
}
