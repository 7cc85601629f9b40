/*
 * Shows album stills full screen, one at a time, and lets the player cycle through them with the
 * vertical D-pad. Create(list) stores the data tables and the still IDs, then OnCreate wraps each
 * ID in a ring element and builds a ring master over them. Selecting an element calls back into
 * the window, which looks up the still's asset address and loads its sprite through the buffered
 * image. OnRefreshSpriteEvent fires once a sprite is ready, either right away or from the image's
 * load-complete event, and LoadedSprite then returns it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;

using App;
using App.Core;
public sealed class UXHAlbumFullscreenImageWindow : UXFullscreenImageWindow
{
    private DataTableTalkEvent                  m_dataTableTalkEvent;
    private DataTableTalkEventStill             m_dataTableEventStill;

    private UXBufferedAddressableSpriteImage    m_bufferedImage;
    public Sprite LoadedSprite
    {
        get
        {
            return m_bufferedImage.Sprite;
        }
    }

    private CommonEvents.BasicEvent             m_onRefreshSpriteEvent = new CommonEvents.BasicEvent();
    public CommonEvents.BasicEvent OnRefreshSpriteEvent
    {
        get
        {
            return m_onRefreshSpriteEvent;
        }
    }

    [InspectorReadOnly][SerializeField]
    private UXRingMaster<UXStillRingTargetDatum> m_targetRingMaster;

    public UXRingMaster<UXStillRingTargetDatum> TargetRingMaster
    {
        get
        {
            return m_targetRingMaster;
        }
    }
    /// <summary>
    /// Valid only after OnCreate has built the ring master; it reads the still ID of whichever
    /// element the ring has selected.
    /// </summary>
    public DataTableTalkEventStill.ID SelectedStillID
    {
        get
        {
            return m_targetRingMaster.SelectedElement.EventStillID;
        }
    }

    /// <summary>
    /// Ring element for one still. It holds its position in the list, the window that owns it and
    /// the still ID it stands for, and selecting it is what starts the sprite load.
    /// </summary>
    [System.Serializable]
    public class UXStillRingTargetDatum : IRingElement, System.IDisposable
    {
        [SerializeField]
        [InspectorReadOnly]
        private DataTableTalkEventStill.ID      m_eEventStillID = DataTableTalkEventStill.ID.NONE;
        
        private int                             m_index;
        private UXHAlbumFullscreenImageWindow   m_owner;
        
        public UXStillRingTargetDatum(int _nIdx, UXHAlbumFullscreenImageWindow _owner, DataTableTalkEventStill.ID _eEventStillID)
        {
            m_index         = _nIdx;
            m_owner         = _owner;
            m_eEventStillID = _eEventStillID;
        }

        public void InitAsRingElement(IRingMaster _ringMaster, int _nElementIdx)
        {
            
        }

        public int Index
        {
            get
            {
                return m_index;
            }
        }

        /// <summary>
        /// Every still can be selected; the setter ignores its value.
        /// </summary>
        public bool Selectable
        {
            get
            {
                return true;
            }
            set
            {

            }
        }

        /// <summary>
        /// Only a true value does anything. It asks the owner to load this still and, if the window
        /// is already open, records the still as viewed in the save data; deselection is a no-op.
        /// </summary>
        public bool Selected
        {
            set
            {
                if (value)
                {
                    m_owner.OnSelectStill(m_eEventStillID);

                    if(m_owner.IsOpen)
                    {
                        CartridgeBase<SaveDataOrganizer>.Instance.saveData.uiData.SetStillViewed(m_eEventStillID, true);
                    }
                }
            }
        }

        public DataTableTalkEventStill.ID EventStillID
        {
            get
            {
                return m_eEventStillID;
            }
        }

        /// <summary>
        /// Drops the back reference to the window; the ring master calls this on each element when
        /// it is disposed.
        /// </summary>
        public void Dispose()
        {
            m_owner = null;
        }
    }

    private void StartRefreshEvent(DataTableTalkEvent.ID _eEventID)
    {
        DataTableTalkEvent.DataPack dtTalkEventData = m_dataTableTalkEvent.Data(_eEventID);
        StartRefreshCommon(dtTalkEventData.previewImageAddress);
    }

    private void StartRefreshStill(DataTableTalkEventStill.ID _eStillID)
    {
        DataTableTalkEventStill.DataPack dtTalkEventStill = m_dataTableEventStill.Data(_eStillID);
        StartRefreshCommon(dtTalkEventStill.assetAddress);
    }

    /// <summary>
    /// Loads the sprite at the address through the buffered image. If the image is not loading once
    /// the call returns, the sprite is ready and listeners are told now; otherwise the
    /// load-complete listener added in OnCreate raises the same event later.
    /// </summary>
    private void StartRefreshCommon(string _sAssetAddress)
    {
        m_bufferedImage.LoadSpriteAtAddressBuffered(_sAssetAddress, true);

        if (!m_bufferedImage.IsLoading)
        {
            OnRefreshSpriteEvent.Invoke();
        }
    }

    public void RequestChangeEvent(DataTableTalkEvent.ID _eEventID)
    {
        StartRefreshEvent(_eEventID);
    }

    private void OnSelectStill(DataTableTalkEventStill.ID _eStillID)
    {
        StartRefreshStill(_eStillID);
    }

    public void RequestChangeStill(DataTableTalkEventStill.ID _eStillID)
    {
        StartRefreshStill(_eStillID);
    }

    /// <summary>
    /// Finds the ring index holding the still by linear search. An unknown ID logs an error and
    /// hands Result to the callback without opening the window. Otherwise the still is marked
    /// viewed here, because the element's Selected setter only does that while IsOpen. The still is
    /// then selected, which starts its sprite load, and the window pops up.
    /// </summary>
    public void PopUpForStillID(DataTableTalkEventStill.ID _eStillID, System.Action<object> _callback = null)
    {
        int nFoundIndex = -1;
        for(int nIdx = 0; nIdx < m_targetRingMaster.ElementCount; nIdx++)
        {
            if(m_targetRingMaster.GetElement(nIdx).EventStillID == _eStillID)
            {
                nFoundIndex = nIdx;
                break;
            }
        }

        if(-1 == nFoundIndex)
        {
            Debug.LogError($"Unsupported _eStillID: {_eStillID}!");
            if (null != _callback)
            {
                _callback(Result);
            }

            return;
        }

        CartridgeBase<SaveDataOrganizer>.Instance.saveData.uiData.SetStillViewed(_eStillID, true);

        m_targetRingMaster.SelectedElementIndex = nFoundIndex;
        PopUp(_callback);
    }

    /// <summary>
    /// Blocks the window's controllable update while a sprite is loading; otherwise the base
    /// conditions decide.
    /// </summary>
    protected override bool AllowControllableUpdateAdditionalConditions
    {
        get
        {
            if(m_bufferedImage.IsLoading)
            {
                return false;
            }

            return base.AllowControllableUpdateAdditionalConditions;
        }
    }

    /// <summary>
    /// Each Triangle press toggles the help bar; nothing happens if no input instance exists.
    /// </summary>
    protected override void UpdateAdditional()
    {
        GFCInput gfcInput = CartridgeBase<GFCInput>.Instance;
        if (null == gfcInput)
        {
            return;
        }

        if (gfcInput.ButtonDown(GFCInput.ButtonType.Triangle))
        {
            IsShowingHelpBar = !IsShowingHelpBar;
        }
    }

    private List<DataTableTalkEventStill.ID> m_showStillSpriteList;

    /// <summary>
    /// The tables and the still list must be stored before Create(), because OnCreate reads
    /// m_showStillSpriteList to build the ring.
    /// </summary>
    public void Create(List<DataTableTalkEventStill.ID> _showStillSpriteList)
    {
        m_dataTableTalkEvent    = CartridgeBase<DataTable>.Instance.GetTable<DataTableTalkEvent>();
        m_dataTableEventStill   = CartridgeBase<DataTable>.Instance.GetTable<DataTableTalkEventStill>();

        m_showStillSpriteList = _showStillSpriteList;

        Create();
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        m_bufferedImage = Image as UXBufferedAddressableSpriteImage;
        m_bufferedImage.OnLoadCompleteEvent.AddListener(() => { OnRefreshSpriteEvent.Invoke(); });

        UXStillRingTargetDatum[] targetDataArray = new UXStillRingTargetDatum[m_showStillSpriteList.Count];
        for(int nIdx = 0; nIdx < targetDataArray.Length; nIdx++)
        {
            targetDataArray[nIdx] = new UXStillRingTargetDatum(nIdx, this, m_showStillSpriteList[nIdx]);
        }

        // The window's own GameObject hosts the ring's input controller. No owner panel is passed,
        // so the ring's enabled state is not tied to a panel's input permission.
        m_targetRingMaster  = new UXRingMaster<UXStillRingTargetDatum>(targetDataArray, gameObject, null);

        m_targetRingMaster.InputController.SetCycleMethodActive(UXRingInputController.CycleMethod.DPadVertical, true);

        // Selecting index 0 sets element 0's Selected to true, which loads the first still's
        // sprite. With an empty list no element is touched and only OnElementChanged fires.
        m_targetRingMaster.SelectedElementIndex     = 0;
    }

    /// <summary>
    /// Disposing the ring master disposes every still element, which clears their references back
    /// to this window. Listeners on the refresh event are removed before the event is dropped.
    /// </summary>
    protected override void DoDispose()
    {
        base.DoDispose();

        m_showStillSpriteList = null;
        if (null != m_targetRingMaster)
        {
            m_targetRingMaster.Dispose();
            m_targetRingMaster = null;
        }

        if(null != m_onRefreshSpriteEvent)
        {
            m_onRefreshSpriteEvent.RemoveAllListeners();
            m_onRefreshSpriteEvent = null;
        }

        m_bufferedImage         = null;
        m_dataTableEventStill   = null;
        m_dataTableTalkEvent    = null;
    }
}
