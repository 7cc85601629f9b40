/*
 * Tracks left-button presses and hover over a UI element and turns them into one visual state,
 * which subclasses draw by overriding MakeNormal, MakeHighlighted and MakeDisabled. Every pointer
 * event and every enable re-runs ReflectState, which picks a state by priority: platform
 * legibility mode, then the logical IsEnabled flag, then hover, then normal. OnClick fires on the
 * left press itself, not on release, and only while the element is hovered, enabled and
 * functional. Hover is recorded only while the mouse cursor is visible.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rensaren.GameFrame;
using Rensaren.Tool.DataTable;
using Unity.Mathematics;
using UnityEngine;
using App.Core;

/// <summary>
/// A component that represents a button that the user can point the mouse at and click
/// </summary>

public abstract class UXPointerReactableBase : UXFormattedComponent,
    UnityEngine.EventSystems.IPointerDownHandler,
    UnityEngine.EventSystems.IPointerUpHandler,
    UnityEngine.EventSystems.IPointerEnterHandler,
    UnityEngine.EventSystems.IPointerExitHandler
{
    private bool m_bIsFunctional = true;

    /// <summary>
    /// This bool should be if this instance has all of it's required resources.  This will
    /// allow instances to be enabled before usage.
    /// </summary>
    public bool IsFunctional
    {
        get { return m_bIsFunctional; }
        set
        {
            // References are cached before the flag and hook run, so a subclass's
            // OnReflectIsFunctional can use them. The component's enabled state is set last, and
            // turning it back on runs OnEnable, which redraws the state.
            CacheReferences();
            m_bIsFunctional = value;
            OnReflectIsFunctional(value);
            enabled = m_bIsFunctional;
        }
    }

    protected virtual void OnReflectIsFunctional(bool _bIsFunctional)
    { }

    private bool m_bIsEnabled = true;

    /// <summary>
    /// The is to be able to represent a logical enable/disabled state.  This does
    /// not represent the componente state.  The componentes can be disabled to
    /// prevent the update loop from running in the background.
    /// </summary>
    public bool IsEnabled
    {
        get { return m_bIsEnabled; }
        set
        {
            m_bIsEnabled = value;
            ReflectState();
        }
    }

    private bool m_bIsPointerDown = false;

    /// <summary>
    /// Tracked for subclasses; ReflectState itself does not read it.
    /// </summary>
    protected bool IsPointerDown { get { return m_bIsPointerDown; } }

    private bool m_bIsPointerOver = false;

    protected bool IsPointerOver { get { return m_bIsPointerOver; } }

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left)
        {
            return;
        }

        m_bIsPointerDown = true;
        ReflectState();

        // m_bIsPointerOver is only set while the cursor is visible, so a press without hover does
        // nothing beyond the redraw.
        if (IsFunctional
          && m_bIsPointerOver
          && m_bIsEnabled)
        {
            m_onClick.Invoke();
        }
    }

    public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left)
        {
            return;
        }

        m_bIsPointerDown = false;
        ReflectState();
    }

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (!CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.IsMouseCursorVisible)
        {
            return;
        }

        m_bIsPointerOver = true;
        ReflectState();
    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        m_bIsPointerOver = false;
        ReflectState();
    }

    private bool m_bIsHighlighted = false;

    private CommonEvents.BasicEvent m_onClick = new CommonEvents.BasicEvent();
    public CommonEvents.BasicEvent OnClick { get { return m_onClick; } }

    private void ReflectState()
    {
        // Order matters. Legibility mode wins over everything, including disabled, so a disabled
        // control still looks highlighted in that mode, and MakeHighlighted runs again on every
        // event.
        if (CartridgeBase<PlatformSpecificGF>.Instance.GenericManager.EnhanceTextLegibility)
        {
            MakeHighlighted();
            m_bIsHighlighted = true;
        }
        else if (!IsEnabled)
        {
            MakeDisabled();
            m_bIsHighlighted = false;
        }
        else if (IsPointerOver)
        {
            // The flag prevents a repeat highlight while the pointer stays over the element. The
            // sound in MakeHighlighted then plays once per entry, not on every press or release.
            if (!m_bIsHighlighted)
            {
                MakeHighlighted();
                m_bIsHighlighted = true;
            }
        }
        else
        {
            MakeNormal();
            m_bIsHighlighted = false;
        }
    }

    protected virtual void MakeDisabled()
    {
    }

    protected virtual void MakeHighlighted()
    {
        // Skips the change-value sound while the mouse cursor is not moving. Subclasses call this
        // base method first, so the sound plays before their own visuals change.
        if (Rensaren.GameFrame.Cartridge.GFCInput.IsMouseCursorStill)
        {
            return;
        }

        UXSEPlayer.Play(UXSEPlayer.eSE.ChangeValue);
    }

    protected virtual void MakeNormal()
    {
    }

    protected override void OnCreate()
    {
        base.OnCreate();
    }

    protected override void DoDispose()
    {
        if (m_onClick != null)
        {
            m_onClick.RemoveAllListeners();
            m_onClick = null;
        }

        base.DoDispose();
    }

    /// <summary>
    /// Clears any hover state left from before the component was disabled, then redraws from the
    /// current flags.
    /// </summary>
    private void OnEnable()
    {
        m_bIsPointerOver = false;
        ReflectState();
    }
}
