/*
 * Slot button that shows either an item icon or a lock, passes a chosen flag through to its
 * external transition component, and keeps its slot index. Create(int) stores the index and then
 * runs the normal creation, whose OnCreate creates the icon and turns on the transition. The
 * select panel sets IsItemIconActive and IsLockActive to opposite values for each slot, and sets
 * IsChosen while that slot's item is being replaced.
 */
using UnityEngine;
using App;


public sealed class UXHBuddyItemSlotButton : UXMutableButton
{
  ///////////////////////////////////////////////////////////////////////////
  // Members: Element Visibility ////////////////////////////////////////////

  [SerializeField] private UXFormattedImage m_itemIcon;
  [SerializeField] private GameObject m_lockGO;
  [SerializeField] private GameObject m_selectionMarker;

  public bool IsItemIconActive
  {
    get
    {
      return m_itemIcon.gameObject.activeSelf;
    }

    set
    {
      m_itemIcon.gameObject.SetActive( value );
    }
  }

  public void SetItemIconSprite(Sprite _sprite)
  {
    m_itemIcon.Sprite = _sprite;
  }

  public bool IsLockActive
  {
    get
    {
      return m_lockGO.activeSelf;
    }
    set
    {
      m_lockGO.SetActive( value );
    }
  }

  ///////////////////////////////////////////////////////////////////////////
  // Members: Button selection state ////////////////////////////////////////

  [SerializeField] UXHBuddyItemSlotExternalTransition m_externalTransition;

  /// <summary>
  /// Reads and writes the transition's flag, so setting it immediately re-evaluates the animated
  /// state.
  /// </summary>
  public bool IsChosen
  {
    get
    {
      return m_externalTransition.IsChosen;
    }

    set
    {
      m_externalTransition.IsChosen = value;
    }
  }

  ///////////////////////////////////////////////////////////////////////////
  // Members: Stores slot info that would be stored by an initializer ///////

  private int m_nSlot;

  public int Slot
  {
    get
    {
      return m_nSlot;
    }
  }

  /// <summary>
  /// The slot index is stored before the base Create runs, so Slot is already valid during creation
  /// callbacks.
  /// </summary>
  public void Create( int _nSlot )
  {
    m_nSlot = _nSlot;

    Create();
  }

  protected override void OnCreate()
  {
    base.OnCreate();

    m_itemIcon.Create();

    m_externalTransition.CanTransition = true;
  }

  /// <summary>
  /// The icon is disposed before base disposal; the other references are only cleared.
  /// </summary>
  protected override void DoDispose()
  {
    m_externalTransition = null;

    m_selectionMarker = null;

    m_lockGO = null;

    if ( null != m_itemIcon )
    {
      m_itemIcon.Dispose();
      m_itemIcon = null;
    }

    base.DoDispose();
  }
}
