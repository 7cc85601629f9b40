/*
 * Detail section for a talk event that fills the title and description from the talk event's table
 * row.
 */
using UnityEngine;

using App;
using App.Core;
using Rensaren.GameFrame;
public sealed class UXHAlbumPaneTalkEventSection : UXHAlbumPaneBaseSection
{
    private DataTableTalkEvent          m_dataTableTalkEvent;

    [SerializeField]
    private UXDataTableText             m_descriptionText;
    private DataTableTalkEvent.ID       m_eCachedTalkEventID = DataTableTalkEvent.ID.NONE;

    /// <summary>
    /// Skips work for a repeated ID unless forced. Rows flagged isDebug leave both texts as they
    /// were, yet their ID is still cached, so a later refresh of the same debug row is skipped too.
    /// </summary>
    public void Refresh(DataTableTalkEvent.ID _eTalkEventID, bool _bForceRefresh)
    {
        if (m_eCachedTalkEventID == _eTalkEventID && !_bForceRefresh)
        {
            return;
        }

        DataTableTalkEvent.DataPack dtTalkEventData = m_dataTableTalkEvent.Data(_eTalkEventID);
        if(!dtTalkEventData.isDebug)
        {
            TitleText.DataTableTextIDAsInt          = dtTalkEventData.titleTextID;
            m_descriptionText.DataTableTextIDAsInt  = dtTalkEventData.descriptionTextID;
        }
        
        m_eCachedTalkEventID = _eTalkEventID;
    }
    
    protected override void OnCreate()
    {
        base.OnCreate();
        
        m_dataTableTalkEvent = CartridgeBase<DataTable>.Instance.GetTable<DataTableTalkEvent>();
        
        m_descriptionText.Create();
    }

    protected override void DoDispose()
    {
        m_dataTableTalkEvent    = null;

        m_descriptionText       = null;

        base.DoDispose();
    }
}
