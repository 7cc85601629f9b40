using App;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using UnityEngine;


/// <summary>
/// Panel with two modes. In SelectSlot the three slot buttons take input. In SelectItem the scroll
/// list of unlocked items takes input, and confirming a row equips it into ActiveSlot.
/// </summary>
public sealed class UXHBuddyItemSelectPanel
  : UXGridScrollListPanel<UXHBuddyItemSelectPanel.ListDatum>,
    IUXPressAnimationDelayablePanel
{
  ///////////////////////////////////////////////////////////////////////////
  // Accessors: Convenience /////////////////////////////////////////////////

  public ChapterHome ChapterHomeMaster
  {
    get
    {
      return MasterPanel as ChapterHome;
    }
  }

  ///////////////////////////////////////////////////////////////////////////
  // Helpers: Equipped Item Slot Map ////////////////////////////////////////

  // Note: Is a ".Clear()'d Dictionary" the most profiling-safe alternative?
  // ( Not seeing instances of adding or removing to dictionaries
  //   showing up in profiles, dunno about alternatives... best left alone?)
  private Dictionary<DataTableBuddyItem.ID, int> m_buddyItemIDToEquippedSlotDictionary;

  /// <summary>
  /// Resets every known key to -1 rather than clearing, so every row ID keeps a key; the sort
  /// comparator reads with the indexer and would throw KeyNotFoundException for a missing one. The
  /// key snapshot is needed because assigning through the indexer while enumerating Keys can
  /// invalidate the enumerator.
  /// </summary>
  private void RebuildItemEquippedSlotDictionary()
  {
    foreach ( DataTableBuddyItem.ID eBuddyItemID in m_buddyItemIDToEquippedSlotDictionary.Keys.ToList() )
    {
      m_buddyItemIDToEquippedSlotDictionary[ eBuddyItemID ] = -1;
    }

    GameManager gameManager = CartridgeBase<GameManager>.Instance;

    // Slot count is fixed at 3 here and in the other slot loops. If one ID sat in two slots, the
    // later slot index would win.
    for ( int idx = 0; Constants.BuddyMaxEquippableItemCount > idx; ++idx )
    {
      DataTableBuddyItem.ID eEquippedID = gameManager.GetEquippedBuddyItem( idx );

      if ( DataTableBuddyItem.ID.NONE != eEquippedID ) m_buddyItemIDToEquippedSlotDictionary[ eEquippedID ] = idx;
    }
  }

  /// <summary>
  /// Resulting order is equipped rows in slot order, then the rest by FixedIndex. Example: A, B, C,
  /// D with fixed indices 0 to 3, D in slot 0 and B in slot 2, gives D, B, A, C.
  /// </summary>
  private void ReorderRowDataForEquippedState()
  {
    RebuildItemEquippedSlotDictionary();

    // This will resort the rows so that the fixed sort indices serve as the source of truth,
    //  preceded by a test of whether the items are equipped at each slot
    SortRowData(
      ( datumX, datumY ) =>
      {
        // Right now we're not making much of an effort to sort the equiped item list in any way vs
        //  each other. It's always going to be in ascending slot index order.

        int nDatumXEquippedSlotIndex = m_buddyItemIDToEquippedSlotDictionary[ datumX.BuddyItemID ];
        int nDatumYEquippedSlotIndex = m_buddyItemIDToEquippedSlotDictionary[ datumY.BuddyItemID ];

        bool bDatumXIsEquipped = -1 != nDatumXEquippedSlotIndex;
        bool bDatumYIsEquipped = -1 != nDatumYEquippedSlotIndex;

        // Slot indices are 0 to 2, so the subtraction cannot overflow.
        if ( bDatumXIsEquipped && bDatumYIsEquipped )
        {
          // Presently when datumX and datumY are both equipped in different slots,
          //  we're doing a straight nominal "from datumX to datumY" comparison based
          //  on their equipped slot index difference.

          return nDatumXEquippedSlotIndex - nDatumYEquippedSlotIndex;
        }

        if ( bDatumXIsEquipped ) return -1;
        if ( bDatumYIsEquipped ) return 1;

        // When they're not both equipped to items slots, compare with the
        //  fixed row datum index

        return datumX.FixedIndex - datumY.FixedIndex;
      }
    );
  }

  public void SetIsWaitingOnPressAnimation( bool _bIsWaiting )
  {
    // Our UXGridScrollListPanel.OnButtonPress impl is just invoking m_onConfirmSelectionAction.Invoke( ... )
    //  which is running code directly, and not waiting on anything else. I'm conservatively not trying to
    //  mess with m_bIgnoreInput, which is also optionally managed by this delayable.
  }

  ///////////////////////////////////////////////////////////////////////////
  // Members: Button group //////////////////////////////////////////////////

  [SerializeField] private UXButtonGroup m_buttonGroup;

  /// <summary>
  /// Slot given entirely by index ordering.
  /// </summary>
  private int m_nActiveSlot;

  private UXHBuddyItemSlotButton[] m_buddyItemSlotButtonArray;

  private int ActiveSlot
  {
    get
    {
      return m_nActiveSlot;
    }
    set
    {
      m_nActiveSlot = value;
    }
  }

  private void ResetActiveSlot()
  {
    ActiveSlot = 0;

    if ( Mode.SelectSlot == m_eCurrentMode )
    {
      SelectButtonForActiveSlot();
    }
  }

  /// <summary>
  /// Mute is forced only for the duration of Select() and then restored, so a silent reselect never
  /// leaves the button muted.
  /// </summary>
  private void SelectButtonForActiveSlot( bool _bPlaySelectionSE = true )
  {
    UXHBuddyItemSlotButton targetButton = m_buddyItemSlotButtonArray[ ActiveSlot ];

    bool bButtonIsMuted = targetButton.IsMute;
    if( !_bPlaySelectionSE )
    {
      targetButton.IsMute = true;
    }

    targetButton.Select();

    if ( !_bPlaySelectionSE )
    {
      targetButton.IsMute = bButtonIsMuted;
    }
  }

  /// <summary>
  /// An empty slot shows the lock and hides the icon. Its sprite is not reset, so only the active
  /// flag keeps a stale icon out of view.
  /// </summary>
  private void RefreshEquippedItemIcons()
  {
    GameManager gameManager = CartridgeBase<GameManager>.Instance;

    for ( int slotIdx = 0; slotIdx < Constants.BuddyMaxEquippableItemCount; ++slotIdx )
    {
      UXHBuddyItemSlotButton targetButton = m_buddyItemSlotButtonArray[ slotIdx ];

      DataTableBuddyItem.ID eEquippedBuddyItemID = gameManager.GetEquippedBuddyItem( slotIdx );
      
      bool bEquippedItemIsActiveID = DataTableBuddyItem.ID.NONE != eEquippedBuddyItemID;

      targetButton.IsItemIconActive = bEquippedItemIsActiveID;
      targetButton.IsLockActive = !( bEquippedItemIsActiveID );

      if ( bEquippedItemIsActiveID )
      {
        targetButton.SetItemIconSprite( m_buddyItemIconSpriteManager.GetAsset( eEquippedBuddyItemID ) );
      }
    }
  }

  ///////////////////////////////////////////////////////////////////////////
  // Members: Preview Area and Buddy Item SFX Asset Managers ////////////////

  private bool m_bIsPreviewAreaActiveCached = true;

  [SerializeField] private GameObject m_previewAreaBaseGO;

  [SerializeField] private UXManaImage m_previewMovie;
  [SerializeField] private UXDataTableText m_previewNameText;
  [SerializeField] private UXDataTableText m_previewFlavorText;

  /// <summary>
  /// 現在の個数
  /// </summary>
  [SerializeField] private UXDataTableText m_useCountLabelText;
  [SerializeField] private UXFormattedText m_useCountValueText;

  
  /// <summary>
  /// The setter skips unchanged values, and the cache starts true. A true first value would
  /// therefore never reach the GameObject, which is why init calls ReflectPreviewAreaActive
  /// directly.
  /// </summary>
  private bool IsPreviewAreaActive
  {
    get
    {
      return m_bIsPreviewAreaActiveCached;
    }
    set
    {
      if ( value == m_bIsPreviewAreaActiveCached ) return;

      m_bIsPreviewAreaActiveCached = value;

      ReflectPreviewAreaActive();
    }
  }

  private void ReflectPreviewAreaActive()
  {
    m_previewAreaBaseGO.SetActive( m_bIsPreviewAreaActiveCached );
  }

  /// <summary>
  /// NONE only hides the area; the movie and texts keep the last previewed item while hidden.
  /// </summary>
  private void PreviewBuddyItem( DataTableBuddyItem.ID _eBuddyItemID )
  {
    bool bIsValidPreviewID = DataTableBuddyItem.ID.NONE != _eBuddyItemID;

    IsPreviewAreaActive = bIsValidPreviewID;

    // No need to update for an invalid id
    if ( !( bIsValidPreviewID ) ) return;

    DataTableBuddyItem.DataPack curItemData = m_dataTableBuddyItem.Data(_eBuddyItemID);

    DataTableMovie.ID eBuddyItemMovieID = ( DataTableMovie.ID )curItemData.previewMovieID;
    m_previewMovie.TargetMovieID = eBuddyItemMovieID;

    DataTableText.ID eNameTextID = ( DataTableText.ID )curItemData.name;

    m_previewNameText.DataTableTextID = eNameTextID;

    // Flavor text
    DataTableText.ID eFlavorTextID = ( DataTableText.ID )curItemData.flavorText;
    m_previewFlavorText.DataTableTextID = eFlavorTextID;

    // 現在の個数
    m_useCountValueText.SetTextFormatted( "{0}", _eBuddyItemID.CalcCurrentUseCount() );
}

  /// <summary>
  /// An empty active slot yields NONE, which hides the preview.
  /// </summary>
  private void RefreshPreviewForActiveSlotContent()
  {
    DataTableBuddyItem.ID eActiveSlotBuddyItemID = CartridgeBase<GameManager>.Instance.GetEquippedBuddyItem( ActiveSlot );
    PreviewBuddyItem( eActiveSlotBuddyItemID );
  }


  ///////////////////////////////////////////////////////////////////////////
  // Members: Buddy Item Icon Manager ///////////////////////////////////////

  private DataTableAssetManager<Sprite, DataTableBuddyItem.ID> m_buddyItemIconSpriteManager;

  public DataTableAssetManager<Sprite, DataTableBuddyItem.ID> BuddyItemIconSpriteManager
  {
    get
    {
      return m_buddyItemIconSpriteManager;
    }
  }

  ///////////////////////////////////////////////////////////////////////////
  // Members: Scroll list ///////////////////////////////////////////////////

  public sealed class ListDatum : UXListDatum
  {
    /// <summary>
    /// Holds a back-reference to the panel so OnSelected can drive the preview; DoDispose drops it.
    /// </summary>
    public ListDatum( int _nIndex, UXHBuddyItemSelectPanel _master, DataTableBuddyItem.ID _eBuddyItemID )
      : base( _nIndex )
    {
      m_eBuddyItemID = _eBuddyItemID;
      m_master = _master;
    }

    // Some reference to the item ID when we need it.
    // Not exactly best practice, but I don't think it works without cast references to groups

    private UXHBuddyItemSelectPanel m_master;

    public DataTableBuddyItem.ID BuddyItemID
    {
      get
      {
        return m_eBuddyItemID;
      }
    }

    private DataTableBuddyItem.ID m_eBuddyItemID = DataTableBuddyItem.ID.NONE;

    public override void Apply( UXListItem _target )
    {
      UXHBuddyItemSelectListItem Target = _target as UXHBuddyItemSelectListItem;

      if ( null == Target ) return;

      Target.Index = DynamicIndex;

      Target.RefreshForBuddyItemID( m_eBuddyItemID );
    }

    public override void OnSelected()
    {
      m_master.PreviewBuddyItem( m_eBuddyItemID );
    }

    protected override void DoDispose()
    {
      base.DoDispose();

      m_master = null;
    }

  }

  [SerializeField] private GameObject m_scrollListParent;

  ///////////////////////////////////////////////////////////////////////////
  // Members: Help bar profiles /////////////////////////////////////////////

  private const DataTableHelpBarProfile.ID c_eDefaultHelpBarProfile = DataTableHelpBarProfile.ID.Camp_BuddyItemSelectSelectSlot;

  ///////////////////////////////////////////////////////////////////////////
  // Members: Panel mode and accesor ////////////////////////////////////////

  public enum eEndpointAction
  {
    Nothing,
    Back,
  }

  private enum Mode
  {
    SelectSlot,
    SelectItem,
  }

  private Mode m_eCurrentMode = Mode.SelectSlot;

  ///////////////////////////////////////////////////////////////////////////
  // Members: Relevant DataTables ///////////////////////////////////////////

  private DataTableBuddyItem m_dataTableBuddyItem;

  protected override Func<CancellationToken, UniTask> AsyncInitFunc
  {
    get
    {
      return AsyncInit;
    }
  }

  /// <summary>
  /// Uses m_dataTableBuddyItem, which is only assigned in OnCreate. The sprite manager must finish
  /// its async init before anything asks it for icons.
  /// </summary>
  private async UniTask AsyncInit( CancellationToken _cancellationToken )
  {
    ///////////////////////////////////////////////////////////////////////////
    // Init: Sprite Asset Manager Init ////////////////////////////////////////

    m_buddyItemIconSpriteManager = new DataTableAssetManager<Sprite, DataTableBuddyItem.ID>(
      _eID =>
      {
        return DataTableBuddyItem.ID.NONE != _eID;
      },
      _eID =>
      {
        return CartridgeBase<DataTable>.Instance.GetTable<DataTableBuddyItem>().Data(_eID).iconImageAddress;
      }
    );

    await UniTask.WaitUntil( 
      () =>
      {
        return m_buddyItemIconSpriteManager.IsAsyncInit;
      }
    );

    ///////////////////////////////////////////////////////////////////////////
    // Init: DataTable Old Buddy Items ////////////////////////////////////////

    List<DataTableBuddyItem.ID> sortedBuddyItemIDList = EnumUtils.GetValues<DataTableBuddyItem.ID>()
      .Where(
        eID =>
        {
          return ( DataTableBuddyItem.ID.NONE != eID )
            && ( eID.IsUnlocked() )
          ;
        }
      )
      .ToList()
    ;

    // Rows follow the table's index column, not enum order.
    sortedBuddyItemIDList.Sort( ( eX, eY ) => m_dataTableBuddyItem.Data(eX).index - m_dataTableBuddyItem.Data(eY).index );

    int nIdxBuddyItemData = 0;

    foreach ( DataTableBuddyItem.ID eBuddyItemID in sortedBuddyItemIDList )
    {
      if ( DataTableBuddyItem.ID.NONE == eBuddyItemID ) continue;

      // Row indices run consecutively from 0 in that sorted order.
      AddRowDatum( new ListDatum( nIdxBuddyItemData++, this, eBuddyItemID ) );
    }

    // Every listed ID must be seeded with -1 before the first reorder below, or the comparator's
    // indexer has no key for rows that are not equipped.
    m_buddyItemIDToEquippedSlotDictionary = new Dictionary<DataTableBuddyItem.ID, int>( m_dataTableBuddyItem.Count );

    foreach ( DataTableBuddyItem.ID eBuddyItemID in sortedBuddyItemIDList )
    {
      m_buddyItemIDToEquippedSlotDictionary[ eBuddyItemID ] = -1;
    }

    ReorderRowDataForEquippedState();

    ///////////////////////////////////////////////////////////////////////////
    // Init: Button group + init //////////////////////////////////////////////

    m_buttonGroup.Create( this );

    // Set cached data on slot buttons when relevant
    m_buddyItemSlotButtonArray = new UXHBuddyItemSlotButton[ m_buttonGroup.ButtonCount ];
    for ( int nIdxcurrSlotButton = 0; nIdxcurrSlotButton < m_buddyItemSlotButtonArray.Length; ++nIdxcurrSlotButton )
    {
      m_buddyItemSlotButtonArray[ nIdxcurrSlotButton ] = m_buttonGroup.ButtonArray[ nIdxcurrSlotButton ] as UXHBuddyItemSlotButton;

      // Copy of the for-loop variable. A for variable is shared across iterations, so capturing it
      // directly would leave every listener seeing the final count.
      int nClosureButtonIdx = nIdxcurrSlotButton;

      m_buddyItemSlotButtonArray[ nIdxcurrSlotButton ].Create( nIdxcurrSlotButton );

      UXMutableValue mutableValue = new UXMutableValue( UXMutableValue.eContentType.Endpoint );

      // Only a filled slot can be edited. An empty slot shows an alert instead and, once
      // dismissed, puts focus back on the active slot button.
      mutableValue.onSubmitEarly.AddListener(
        () =>
        {
          int nClosureButtonIdxInner = nClosureButtonIdx;

          DataTableBuddyItem.ID eEquippedBuddyItemID = CartridgeBase<GameManager>.Instance.GetEquippedBuddyItem( nClosureButtonIdxInner );

          if ( DataTableBuddyItem.ID.NONE != eEquippedBuddyItemID )
          {
            ActiveSlot = nClosureButtonIdxInner;

            m_buddyItemSlotButtonArray[ nClosureButtonIdx ].IsChosen = true;

            CurrentMode = Mode.SelectItem;
          }
          else
          {
            // The slot is empty

            CartridgeBase<PersistentUIControllerGF>.Instance.PersistentUIController.ShowAlert(
              DataTableText.ID.BuddyItemSelect_CannotEquipErrorDialog.GetLocalizedText(),
              DataTableText.ID.General_Check.GetLocalizedText(),
              ( dialogSelectIdx ) =>
              {
                SelectButtonForActiveSlot();
              }
            );
          }
        }
      );

      // Fires for any way a slot gains selection, including navigation, so ActiveSlot and the
      // preview follow the cursor. The search only checks that the mutable belongs to one of these
      // buttons.
      mutableValue.onIsSelectedChanged.AddListener(
        ( _mutable, _bIsSelected ) =>
        {
          if ( !_bIsSelected ) return;

          // My understanding is that any transition from outside of the panel should be funneling through this

          int nActiveSlotFromMutable = -1;

          for ( int nSearchIdx = 0; nSearchIdx < m_buddyItemSlotButtonArray.Length; ++nSearchIdx )
          {
            if ( _mutable == m_buddyItemSlotButtonArray[ nSearchIdx ].MutableValue )
            {
              nActiveSlotFromMutable = nSearchIdx;

              break;
            }
          }

          if ( -1 == nActiveSlotFromMutable )
          {
            Debug.LogError( $"Missing mutable: { _mutable.ToString() }" );

            return;
          }

          ActiveSlot = nClosureButtonIdx;

          RefreshPreviewForActiveSlotContent();
        }
      );
      
      m_buddyItemSlotButtonArray[ nIdxcurrSlotButton ].MutableValue = mutableValue;
    }

    // Slot buttons navigate along the X axis.
    m_buttonGroup.ReinitNavigation( AppConsts.General.eAxis.X, true );

    ///////////////////////////////////////////////////////////////////////////
    // Init: Preview Video Player Init ////////////////////////////////////////

    m_previewMovie.Create();

    // The text components are created only after the movie reports IsCreated.
    await UniTask.WaitUntil(
      () =>
      {
        return m_previewMovie.IsCreated;
      }
    );

    m_previewNameText.Create();
    m_previewFlavorText.Create();
    
    m_useCountLabelText.Create();
    m_useCountValueText.Create();

    // Pushes the cached preview state to the GameObject; see IsPreviewAreaActive.
    ReflectPreviewAreaActive();

    ///////////////////////////////////////////////////////////////////////////
    // Init: Set default help bar profile for leaving IsCreating area /////////

    DynamicHelpBarProfileID = DataTableHelpBarProfile.ID.Camp_BuddyItemSelectSelectSlot;
  }


  protected override void DoOnShowStart()
  {
    base.DoOnShowStart();

    RefreshEquippedItemIcons();
  }

  /// <summary>
  /// Each time the show animation ends, the panel is in slot mode with slot 0 active.
  /// ResetActiveSlot must follow the mode change, since it only selects the button in SelectSlot.
  /// </summary>
  protected override void OnEndAnim()
  {
    base.OnEndAnim();

    // In the standard home flow, the panel opens in item slot select mode and we allow slot selection immediately

    m_buttonGroup.EnableButtonNavigation = true;

    CurrentMode = Mode.SelectSlot;
    
    ResetActiveSlot();
  }

  private eEndpointAction QueuedAction { get; set; }

  protected override Action OnCancelInputAction
  {
    get
    {
      return OnCancelInput;
    }
  }

  /// <summary>
  /// Cancel steps back one level: item mode returns to slot mode, and slot mode closes the panel.
  /// </summary>
  private void OnCancelInput()
  {
    switch ( CurrentMode )
    {
      case Mode.SelectSlot:

        CloseAndQueueEndpointAction( eEndpointAction.Back );
        break;
      case Mode.SelectItem:

        CurrentMode = Mode.SelectSlot;
        break;
    }
  }

  /// <summary>
  /// The panel change is only requested here. It runs in OnCloseCompleted after the loadout
  /// refresh, so home is not shown before this panel finishes closing.
  /// </summary>
  private void CloseAndQueueEndpointAction( eEndpointAction _eQueuedAction )
  {
    QueuedAction = _eQueuedAction;

    if ( eEndpointAction.Back == QueuedAction )
    {
      ChapterHomeMaster.RequestChangeActivePanelDeferred( ChapterHome.SubPanel.MissionPreview );
    }

    Close();
  }

  /// <summary>
  /// Back is the only handled action; anything else just logs.
  /// </summary>
  protected override void OnCloseCompleted()
  {
    base.OnCloseCompleted();

    if ( eEndpointAction.Back == QueuedAction )
    {
      ChapterHomeMaster.RequestRefreshBuddyItemLoadoutScenewide();

      ChapterHomeMaster.RequestExecuteDeferredChangePanel();

      return;
    }

    Debug.LogError( $"Close completed with unsupported QueuedAction: { QueuedAction }!" );
  }

  private bool IsScrollListActive
  {
    get
    {
      return m_scrollListParent.activeSelf;
    }

    set
    {
      m_scrollListParent.SetActive( value );
    }
  }

  protected override void OnItemConfirmedImmediate( int _nIdx )
  {
    // We're going to just directly apply changes right now because the swap behavior can't be undone,
    // and there's no saving this decision yet. This isn't a final solution on any level.

    UXSEPlayer.Play( UXSEPlayer.eSE.OK );
  }
  /// <summary>
  /// The active slot is cleared before the search so that picking the item it already holds finds
  /// no other slot and simply re-equips it. Example: [A, B, C] with slot 0 active and C chosen
  /// gives slot 0 NONE, then C found in slot 2, then slot 2 = A and slot 0 = C, so [C, B, A]. An
  /// item not equipped anywhere replaces the prior item, which leaves the loadout.
  /// </summary>
  protected override void OnItemConfirmed( int _nIdx )
  {
    ListDatum listDatum = GetRowDatum( _nIdx );

    DataTableBuddyItem.ID eSelectedBuddyItemID = listDatum.BuddyItemID;

    int nSlotWeAreEquipping = ActiveSlot;

    GameManager gameManager = CartridgeBase<GameManager>.Instance;

    DataTableBuddyItem.ID ePriorBuddyItemInSelectedSlot = gameManager.GetEquippedBuddyItem( nSlotWeAreEquipping );

    // Set the slot we're choosing for to be empty, we'll fill it in after
    gameManager.SetEquippedBuddyItem( nSlotWeAreEquipping, DataTableBuddyItem.ID.NONE );

    // Is this item in another already equiped slot?
    int nSlotContainingNewItem = -1;

    for ( int slotIdxCheck = 0; slotIdxCheck < Constants.BuddyMaxEquippableItemCount; ++slotIdxCheck )
    {
      if ( gameManager.GetEquippedBuddyItem( slotIdxCheck ) == eSelectedBuddyItemID )
      {
        nSlotContainingNewItem = slotIdxCheck;

        break;
      }
    }

    if ( -1 != nSlotContainingNewItem )
    {
      gameManager.SetEquippedBuddyItem( nSlotContainingNewItem, ePriorBuddyItemInSelectedSlot );
    }

    gameManager.SetEquippedBuddyItem( nSlotWeAreEquipping, eSelectedBuddyItemID );

    // We're just going to refresh all the equipped items. They're all buttons in the group.
    RefreshEquippedItemIcons();

    // Reorder the rows for the new equipped state
    ReorderRowDataForEquippedState();

    // Back to selecting a slot
    CurrentMode = Mode.SelectSlot;
  }

  /// <summary>
  /// The setter reapplies everything even when the value is unchanged. Slot buttons are interactive
  /// only in SelectSlot, and the list is visible only in SelectItem.
  /// </summary>
  private Mode CurrentMode
  {
    get
    {
      return m_eCurrentMode;
    }

    set
    {
      m_eCurrentMode = value;

      bool bModeIsSelectSlot = ( m_eCurrentMode == Mode.SelectSlot );

      m_buttonGroup.SetChildenEnableInteraction( bModeIsSelectSlot );
      m_buttonGroup.EnableButtonNavigation = bModeIsSelectSlot;

      IsScrollListActive = Mode.SelectItem == m_eCurrentMode;

      DataTableHelpBarProfile.ID eHelpBarProfile;

      switch ( m_eCurrentMode )
      {
        default:

          Debug.LogError( $"Unsupported m_eCurrentMode: { m_eCurrentMode }!" );

          eHelpBarProfile = DataTableHelpBarProfile.ID.Camp_BuddyItemSelectSelectSlot;
          break;

        case Mode.SelectSlot:

          // We need to start handling our per slot ux transition toggle.
          // If you ever toggle on the arcana editor through the buttons it will run through the user callbacks
          // but not actually do the visual changes we need. Anything unexpected about chosen state so far?
          for ( int nIdxSlotButton = 0; nIdxSlotButton < m_buddyItemSlotButtonArray.Length; ++nIdxSlotButton )
          {
            // Undoes the IsChosen set when a slot was submitted, for every slot.
            m_buddyItemSlotButtonArray[ nIdxSlotButton ].IsChosen = false;
          }

          // Keep the item slot active in mute mode. So that moving away reselect the slot instead of
          // moving in the other direction.
          SelectButtonForActiveSlot( false );

          RefreshPreviewForActiveSlotContent();
    
          eHelpBarProfile = DataTableHelpBarProfile.ID.Camp_BuddyItemSelectSelectSlot;
          break;

        case Mode.SelectItem:

          // We already selected the slot we're trying to manipulate
          // Focus the scroll area and continue from where we were last
          GridScrollArea.Select();

          // The list opens on the row holding the active slot's item. That row exists only if the
          // item is unlocked and so was listed.
          DataTableBuddyItem.ID eItemInActiveSlot = CartridgeBase<GameManager>.Instance.GetEquippedBuddyItem( ActiveSlot );

          SetScrollIndexWithoutSelectionSE( FindRowDataDynamicIndexForPredicate( _listDatum => _listDatum.BuddyItemID == eItemInActiveSlot ) );

          // This update because the tilt transition pauses for inactive and we do a deselect / reselect to fade buttons
          ForceRefreshForSelectedIndex();
    
          eHelpBarProfile = DataTableHelpBarProfile.ID.Camp_BuddyItemSelectSelectItem;
          break;
      }

      DynamicHelpBarProfileID = eHelpBarProfile;
      
      // The help bar ID is always stored but only applied immediately while this panel is current.
      if ( ChapterHomeMaster.CurrentPanel == this )
      {
        // As long as we're still the current panel we'll refresh now.
        RefreshHelpBarProfile();
      }
    }
  }

  protected override void OnCreate()
  {
    base.OnCreate();

    m_dataTableBuddyItem = CartridgeBase<DataTable>.Instance.GetTable<DataTableBuddyItem>();
  }

  protected override void DoDispose()
  {
    base.DoDispose();

    // Locals
    m_dataTableBuddyItem = null;
    m_scrollListParent = null;

    if ( null != m_buddyItemIDToEquippedSlotDictionary )
    {
      m_buddyItemIDToEquippedSlotDictionary.Clear();

      m_buddyItemIDToEquippedSlotDictionary = null;
    }

    if ( null != m_buttonGroup )
    {
      m_buttonGroup.Dispose();
      m_buttonGroup = null;
    }

    if ( null != m_buddyItemSlotButtonArray )
    {
      for ( int nSlotIdx = 0; nSlotIdx < m_buddyItemSlotButtonArray.Length; ++nSlotIdx )
      {
        if ( null == m_buddyItemSlotButtonArray[ nSlotIdx ] ) continue;
        
        m_buddyItemSlotButtonArray[ nSlotIdx ].Dispose();
        m_buddyItemSlotButtonArray[ nSlotIdx ] = null;
      }

      m_buddyItemSlotButtonArray = null;
    }

    if ( null != m_previewMovie)
    {
      m_previewMovie.Dispose();
      m_previewMovie = null;
    }

    if ( null != m_previewNameText )
    {
      m_previewNameText.Dispose();
      m_previewNameText = null;
    }

    if ( null != m_previewFlavorText )
    {
      m_previewFlavorText.Dispose();
      m_previewFlavorText = null;
    }

    if ( null != m_useCountLabelText )
    {
      m_useCountLabelText.Dispose();
      m_useCountLabelText = null;
    }

    if ( null != m_useCountValueText )
    {
      m_useCountValueText.Dispose();
      m_useCountValueText = null;
    }

    m_previewAreaBaseGO = null;

    if ( null != m_buddyItemIconSpriteManager )
    {
      m_buddyItemIconSpriteManager.Dispose();
      m_buddyItemIconSpriteManager = null;
    }
  }
}
