/*
 * Detail section for a still. It shows the still's name as the title when the still is unlocked
 * and a shared locked label otherwise.
 */
using UnityEngine;

using App;
using App.Core;
using Rensaren.GameFrame;
public sealed class UXHAlbumPaneStillSection : UXHAlbumPaneBaseSection
{
    private DataTableTalkEventStill        m_dataTableTalkEventStill;

    private DataTableTalkEventStill.ID      m_eCachedTalkEventStillID = DataTableTalkEventStill.ID.NONE;
    
    /// <summary>
    /// Skips work when the same still is requested again without force. The cached ID is stored
    /// whether or not the still is unlocked. So when the same still turns from locked to unlocked,
    /// it only redraws if _bForceRefresh is true.
    /// </summary>
    public void Refresh(DataTableTalkEventStill.ID _eTalkEventID, bool _bForceRefresh, bool _bIsUnlocked)
    {
        if(m_eCachedTalkEventStillID == _eTalkEventID && !_bForceRefresh)
        {
            return;
        }

        if (_bIsUnlocked)
        {
            DataTableTalkEventStill.DataPack dtTalkEventStill   = m_dataTableTalkEventStill.Data(_eTalkEventID);
            TitleText.DataTableTextIDAsInt                      = dtTalkEventStill.nameTextID;
        }
        else
        {
            TitleText.DataTableTextID                           = DataTableText.ID.TalkEvent_Still_Locked;
        }
        

        m_eCachedTalkEventStillID = _eTalkEventID;
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        m_dataTableTalkEventStill   = CartridgeBase<DataTable>.Instance.GetTable<DataTableTalkEventStill>();
    }

    protected override void DoDispose()
    {
        m_dataTableTalkEventStill   = null;

        base.DoDispose();
    }
}
