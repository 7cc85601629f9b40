/*
 * Maps a selectable's state onto Animator triggers and a cursor object for a slot button. Pressed,
 * Highlighted and Selected fire the "Selected" trigger and always show the cursor. Normal,
 * Disabled and any other state fire "Chosen" only while IsChosen is true, and show the cursor only
 * then. TriggerAnimation skips a trigger identical to the last one fired, and OnEnable clears that
 * cache. The Animator is fetched in DoOnInit, so transitions depend on init having run first.
 */
using UnityEngine;

[RequireComponent( typeof( Animator ) )]
public class UXHBuddyItemSlotExternalTransition : UXSelectableExternalTransitionBase
{
  ///////////////////////////////////////////////////////////////////////////
  // Members: Animation trigger strings /////////////////////////////////////

  private const string s_sOpenHighlightedTrigger = "Selected";
  private const string s_sLockedHighlightedTrigger = "Chosen";

  ///////////////////////////////////////////////////////////////////////////
  // Members: Animation control /////////////////////////////////////////////

  [SerializeField] private GameObject m_cursorParent;

  private string m_sCachedAnimParam = string.Empty;

  // "Highlighted" component compared to normal base
  // Code taken from ui panel buttons transition:
  // "_UX/_Panels/@Common/Selectables/UXOpenPanelButtonExternalTransition.cs"

  private Animator m_animator;

  private Animator animator
  {
    get
    {
      return m_animator;
    }
  }

  // Unity parameter name format made safer

  private void TriggerAnimation( string _sAnimParam )
  {
    // Does nothing when the animator is inactive, has no controller, or the parameter is empty.
    if ( !animator.isActiveAndEnabled || ( null == animator.runtimeAnimatorController ) || string.IsNullOrEmpty( _sAnimParam ) )
    {
      return;
    }

    // [BUGFIX]
    // Handle animation after layout rebuild is more
    // a bug of Unity itself.
    if ( _sAnimParam == m_sCachedAnimParam )
    {
      return;
    }

    // Both triggers are reset first so a still-pending trigger cannot fire after the new one.
    animator.ResetTrigger( s_sOpenHighlightedTrigger );
    animator.ResetTrigger( s_sLockedHighlightedTrigger );

    animator.SetTrigger( _sAnimParam );

    m_sCachedAnimParam = _sAnimParam;
  }

  private bool IsCursorActive
  {
    get
    {
      return m_cursorParent.activeSelf;
    }

    set
    {
      m_cursorParent.SetActive( value );
    }
  }

  ///////////////////////////////////////////////////////////////////////////
  // Members: Equipped item ux marker ///////////////////////////////////////

  private bool m_bIsChosen = false;

  public bool IsChosen
  {
    get
    {
      return m_bIsChosen;
    }

    // Re-evaluates the state even when the value is unchanged.
    set
    {
      m_bIsChosen = value;

      ReevaluateState();
    }
  }

  protected override void DoImplementedStateTransition( SelectionState state, bool instant )
  {
    // Stays empty for Normal or Disabled while not chosen, so no trigger fires and the animator
    // keeps its last state.
    string sAnimParam = string.Empty;

    bool bIsCursorActive;

    switch ( state )
    {
      case SelectionState.Normal:
      case SelectionState.Disabled:
      default:
        if ( IsChosen ) sAnimParam = s_sLockedHighlightedTrigger;

        bIsCursorActive = IsChosen;
        break;

      case SelectionState.Pressed:
      case SelectionState.Highlighted:
      case SelectionState.Selected :

        sAnimParam = s_sOpenHighlightedTrigger;

        bIsCursorActive = true;
        break;
    }

    IsCursorActive = bIsCursorActive;

    TriggerAnimation( sAnimParam );
  }

  protected override void DoOnInit()
  {
    base.DoOnInit();

    // Locals
    m_animator = GetComponent<Animator>();
  }

  protected override void OnEnable()
  {
    base.OnEnable();

    // Clearing the cache lets the same trigger fire again after re-enabling.
    m_sCachedAnimParam = string.Empty;
  }

  protected override void DoDispose()
  {
    base.DoDispose();

    // Locals
    m_animator = null;

    m_cursorParent = null;
  }
}
