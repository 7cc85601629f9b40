/*
 * Shows one buddy item as a localized name, an addressable icon and a lock overlay.
 * RefreshForBuddyItem caches the requested ID, and ReflectCachedBuddyItemID pushes it into the
 * child widgets. OnCreate fetches the buddy item table and creates the children. It then reflects
 * whatever ID is cached at that moment.
 */
using Rensaren.GameFrame;
using UnityEngine;

using App;
using App.Core;

public class UXHBuddyItemWidget : UXFormattedComponent
{
    DataTableBuddyItem m_dataTableBuddyItem = null;

    private DataTableBuddyItem.ID m_eCachedBuddyItemID = DataTableBuddyItem.ID.NONE;

    [SerializeField]
    private UXDataTableText m_text = null;
    [SerializeField]
    private UXAddressableSpriteImage m_spriteImage = null;
    [SerializeField]
    private GameObject m_lockGO = null;

    public void RefreshForBuddyItem(DataTableBuddyItem.ID _eBuddyItemID)
    {
        // Repeat requests for the cached ID return early, so the icon is not reloaded. Because the
        // cache starts at NONE, a first request for NONE also does nothing here.
        if(m_eCachedBuddyItemID == _eBuddyItemID)
        {
            //No need to refresh
            return;
        }

        // A refresh during an icon load is rejected before the cache changes, so the caller must
        // ask again once IsLoading is false.
        if(m_spriteImage.IsLoading)
        {
            Debug.LogError("Requested refresh while loading!");
            return;
        }

        m_eCachedBuddyItemID = _eBuddyItemID;

        ReflectCachedBuddyItemID();
    }

    private void ReflectCachedBuddyItemID()
    {
        bool bIsNull = (DataTableBuddyItem.ID.NONE == m_eCachedBuddyItemID);
        // The data pack is fetched even for NONE, but its fields are read only when the ID is not
        // NONE.
        DataTableBuddyItem.DataPack buddyItemData = m_dataTableBuddyItem.Data(m_eCachedBuddyItemID);

        m_text.DataTableTextID = bIsNull ? DataTableText.ID.UI_NULL : (DataTableText.ID)buddyItemData.name;

        m_spriteImage.IsActive = !bIsNull;

        if(!bIsNull)
        {
            m_spriteImage.LoadSpriteAtAddress(buddyItemData.iconImageAddress);
        }

        // The lock overlay is shown exactly when no item is set, and hidden together with a
        // visible icon otherwise.
        IsLockActive = bIsNull;
    }

    // Read-only for outside classes
    public bool IsLoading
    {
        get
        {
            if (null == m_spriteImage)
            {
                // State is loading if image wasn't even allocated yet!
                return true;
            }

            return m_spriteImage.IsLoading;
        }
    }

    private bool IsLockActive
    {
        get
        {
            return m_lockGO.activeSelf;
        }
        set
        {
            m_lockGO.SetActive(value);
        }
    }

    /// <summary>
    /// Override this property to disable create on awake behavior (makes Create retryable).
    /// </summary>
    protected override bool RunCreateOnAwake
    {
        get
        {
            return false;
        }
    }
    
    // Override from UIBehaviour
    protected override void OnCreate()
    {
        base.OnCreate();

        // The table must be in place before ReflectCachedBuddyItemID below, which reads it.
        m_dataTableBuddyItem = CartridgeBase<DataTable>.Instance.GetTable<DataTableBuddyItem>();
        m_text.Create();
        m_spriteImage.Create();

        ReflectCachedBuddyItemID();
    }

    // Override from DisposableFreeGameObject
    protected override void DoDispose()
    {
        m_lockGO = null;

        if (null != m_spriteImage)
        {
            m_spriteImage.Dispose();
            m_spriteImage = null;
        }

        if(null != m_text)
        {
            m_text.Dispose();
            m_text = null;
        }

        m_dataTableBuddyItem = null;

        base.DoDispose();
    }
}
