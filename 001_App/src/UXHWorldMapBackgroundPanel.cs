using System;
using App;
using App.Core;
using Rensaren.GameFrame;
using UnityEngine;

/// <summary>
/// The world map behind mission select and the mission preview. It holds one map object per world
/// map, in the order of DataTableWorldMap.ID without NONE, and shows the map of the mission in
/// focus; with no mission selected the first map shows.
/// </summary>
public sealed class UXHWorldMapBackgroundPanel : UXSlavePanel
{
    [SerializeField]
    private GameObject[] m_worldMapRootArray;

    private static readonly DataTableWorldMap.ID[] s_worldMapIDArray =
    {
        DataTableWorldMap.ID.Outbound,
        DataTableWorldMap.ID.Return,
    };

    private DataTableWorldMap.ID m_eSelectedWorldMapID = DataTableWorldMap.ID.NONE;

    public DataTableWorldMap.ID SelectedWorldMapID => m_eSelectedWorldMapID;

    private ChapterHome ChapterHomeMaster => (ChapterHome)MasterPanel;

    public void RequestShowWorldMapForMission(DataTableMission.ID _eMissionID)
    {
        if (DataTableMission.ID.NONE == _eMissionID)
        {
            ResetSelectionState();
            return;
        }

        DataTableMission.DataPack missionDatum = CartridgeBase<DataTable>.Instance.GetTable<DataTableMission>().Data(_eMissionID);
        m_eSelectedWorldMapID = EnumUtils.IntCast<DataTableWorldMap.ID>(missionDatum.worldMapID);
        ReflectSelectedWorldMap();
    }

    /// <summary>
    /// Forgets the map in focus; the first map shows until a mission is selected again.
    /// </summary>
    public void ResetSelectionState()
    {
        m_eSelectedWorldMapID = DataTableWorldMap.ID.NONE;
        ReflectSelectedWorldMap();
    }

    private void ReflectSelectedWorldMap()
    {
        if (null == m_worldMapRootArray)
        {
            return;
        }

        int nShownIdx = Array.IndexOf(s_worldMapIDArray, m_eSelectedWorldMapID);
        if (nShownIdx < 0)
        {
            nShownIdx = 0;
        }

        for (int i = 0; i < m_worldMapRootArray.Length; ++i)
        {
            if (null != m_worldMapRootArray[i])
            {
                m_worldMapRootArray[i].SetActive(nShownIdx == i);
            }
        }
    }

    protected override void DoOnShowStart()
    {
        base.DoOnShowStart();

        if (ChapterHomeMaster.HasValidFocalMissionID)
        {
            RequestShowWorldMapForMission(ChapterHomeMaster.FocalMissionID);
        }
        else
        {
            ReflectSelectedWorldMap();
        }
    }

    protected override void DoDispose()
    {
        m_worldMapRootArray = null;
        base.DoDispose();
    }
}
