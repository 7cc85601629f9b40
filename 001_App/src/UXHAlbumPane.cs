/*
 * Detail pane of the album screen that shows either a talk event or a still, each in its own
 * section, plus a preview image. The Refresh methods record whether the current target is unlocked
 * and switch which section is active. When the switch happened, they pass the section a force flag
 * so it redraws even for an ID it has cached. The preview image is shown only when a sprite
 * arrives for an unlocked target, and it is hidden as soon as a locked one is chosen.
 */
using UnityEngine;
using UnityEngine.UI;

using App;
public sealed class UXHAlbumPane : UXLockRectPane
{
    private UXHAlbumPanel               m_ownerPanel;

    [SerializeField]
    private UXHAlbumPaneTalkEventSection
                                        m_talkEventSection;

    [SerializeField]
    private UXHAlbumPaneStillSection    m_stillSection;

    /// <summary>
    /// Indexed by (int)ContentType and filled in OnCreate.
    /// </summary>
    private UXHAlbumPaneBaseSection[]   m_sectionArray;

    /// <summary>
    /// Starts at Count, which matches no real type, so the first refresh always activates a section
    /// and forces a redraw.
    /// </summary>
    private UXHAlbumPanel.ContentType   m_eCachedActiveContentType = UXHAlbumPanel.ContentType.Count;

    /// <summary>
    /// Activates only the section whose index equals the requested type and deactivates the rest.
    /// It returns true only when the type changed: going from a still to a talk event returns true,
    /// while a second still refresh in a row returns false.
    /// </summary>
    private bool EnableSubsectionsForContentType(UXHAlbumPanel.ContentType _eContentType)
    {
        if(m_eCachedActiveContentType == _eContentType)
        {
            return false;
        }

        for(int nContentIdx = 0; nContentIdx < UXHAlbumPanel.ContentTypeIntCount; nContentIdx++)
        {
            m_sectionArray[nContentIdx].IsActive = nContentIdx == (int)_eContentType;
        }

        m_eCachedActiveContentType = _eContentType;
        return true;
    }

    [SerializeField]
    private Image       m_previewImage;
    private GameObject  m_previewImageGO;
    /// <summary>
    /// Mirrors the preview object's active state so that repeated assignments skip SetActive.
    /// </summary>
    private bool        m_bIsPreviewImageActiveCached;

    private bool        m_bIsCurrentTargetUnlocked = true;

    /// <summary>
    /// The sprite is assigned even for a locked target, so it is already in place if the preview is
    /// shown later.
    /// </summary>
    public void SetPreviewImageSprite(Sprite _sprite)
    {
        m_previewImage.sprite = _sprite;

        //Might need to turn the preview on right after the target unlocked
        if(m_bIsCurrentTargetUnlocked)
        {
            IsPreviewImageActive = true;
        }
    }

    public bool IsPreviewImageActive
    {
        private get
        {
            return m_previewImageGO.activeSelf;
        }

        set
        {
            if(m_bIsPreviewImageActiveCached == value)
            {
                return;
            }

            m_previewImageGO.SetActive(value);
            m_bIsPreviewImageActiveCached = value;
        }
    }

    /// <summary>
    /// Only hides the preview. Turning it on is left to SetPreviewImageSprite, so an unlocked
    /// target shows nothing until its sprite is supplied.
    /// </summary>
    private void RefreshTargetUnlockedState(bool _bIsCurrentTargetUnlocked)
    {
        m_bIsCurrentTargetUnlocked = _bIsCurrentTargetUnlocked;

        //Click before the preview image ready
        if(!m_bIsCurrentTargetUnlocked)
        {
            IsPreviewImageActive = false;
        }
    }

    /// <summary>
    /// Talk events are always treated as unlocked.
    /// </summary>
    public void RefreshForTalkEvent(DataTableTalkEvent.ID _eTalkEventID)
    {
        RefreshTargetUnlockedState(true);

        bool bForceRefresh = EnableSubsectionsForContentType(UXHAlbumPanel.ContentType.TalkEvent);

        m_talkEventSection.Refresh(_eTalkEventID, bForceRefresh);
    }

    public void RefreshForStill(DataTableTalkEventStill.ID _eTalkEventStillID, bool _bIsUnlocked)
    {
        RefreshTargetUnlockedState(_bIsUnlocked);

        bool bForceRefresh = EnableSubsectionsForContentType(UXHAlbumPanel.ContentType.Still);

        m_stillSection.Refresh(_eTalkEventStillID, bForceRefresh, _bIsUnlocked);
    }

    protected override bool RunCreateOnAwake
    {
        get
        {
            return false;
        }
    }
    protected override void OnCreate()
    {
        base.OnCreate();

        m_talkEventSection.Create(this);
        m_stillSection.Create(this);

        m_sectionArray = new UXHAlbumPaneBaseSection[UXHAlbumPanel.ContentTypeIntCount];

        for (int nContentIdx = 0; nContentIdx < UXHAlbumPanel.ContentTypeIntCount; nContentIdx++)
        {
            switch((UXHAlbumPanel.ContentType)nContentIdx)
            {
                case UXHAlbumPanel.ContentType.TalkEvent:
                    m_sectionArray[nContentIdx] = m_talkEventSection;
                    break;

                case UXHAlbumPanel.ContentType.Still:
                    m_sectionArray[nContentIdx] = m_stillSection;
                    break;

                default:
                    break;
            }
        }

        m_previewImageGO                = m_previewImage.gameObject;
        // Must run after m_previewImageGO is set, since the getter reads it; this seeds the cache
        // from the real active state.
        m_bIsPreviewImageActiveCached   = IsPreviewImageActive;
    }
    /// <summary>
    /// Tears down in reverse of OnCreate: its own references and the sections first, the base last.
    /// </summary>
    protected override void DoDispose()
    {
        m_previewImageGO = null;
        if (null != m_previewImage)
        {
            m_previewImage.sprite = null;
            m_previewImage = null;
        }

        if (null != m_sectionArray)
        {
            for (int nContentIdx = 0; nContentIdx < m_sectionArray.Length; nContentIdx++)
            {
                m_sectionArray[nContentIdx] = null;
            }
            m_sectionArray = null;
        }

        if (null != m_stillSection)
        {
            m_stillSection.Dispose();
            m_stillSection = null;
        }

        if (null != m_talkEventSection)
        {
            m_talkEventSection.Dispose();
            m_talkEventSection = null;
        }

        base.DoDispose();
    }
}
