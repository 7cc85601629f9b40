using App;
using App.Core;
using Rensaren.GameFrame;
using UnityEngine;

/// <summary>
/// The treasure boxes of a mission at one difficulty: one slot per box the mission holds at that
/// difficulty (the other slots hide), each with its found mark set when the save data has the box,
/// and a found/total count.
/// </summary>
public class UXHMissionPreviewTreasurePane : UXFormattedComponent
{
    [SerializeField]
    private GameObject[] m_slotArray;

    /// <summary>
    /// One per slot, in the same order: active when that slot's box has been found.
    /// </summary>
    [SerializeField]
    private GameObject[] m_foundMarkArray;

    /// <summary>
    /// Shows "found/total"; may be left empty.
    /// </summary>
    [SerializeField]
    private UXFormattedText m_countText;

    private const string c_sCountFormat = "{0}/{1}";

    private TreasureBoxData m_treasureBoxData;

    /// <summary>
    /// Created by the preview pane once the save data is ready.
    /// </summary>
    protected override bool RunCreateOnAwake
    {
        get { return false; }
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        m_treasureBoxData = CartridgeBase<SaveDataOrganizer>.Instance.saveData.treasureBoxData;

        if (null != m_countText)
        {
            m_countText.Create();
        }
    }

    private static int[] GetTreasureBoxArray(ref DataTableMission.DataPack _missionDatum, DataTableDifficulty.ID _eDifficultyID)
    {
        switch (_eDifficultyID)
        {
        default:
        case DataTableDifficulty.ID.Normal:
            return _missionDatum.tboxItemN;
        case DataTableDifficulty.ID.Hard:
            return _missionDatum.tboxItemH;
        case DataTableDifficulty.ID.Demonic:
            return _missionDatum.tboxItemD;
        }
    }

    public void Refresh(ref DataTableMission.DataPack _missionDatum, DataTableDifficulty.ID _eDifficultyID)
    {
        int[] treasureBoxArray = GetTreasureBoxArray(ref _missionDatum, _eDifficultyID);

        int nTotalCount = 0;
        int nFoundCount = 0;

        for (int i = 0; i < m_slotArray.Length; ++i)
        {
            DataTableTreasureBox.ID eTBoxID = DataTableTreasureBox.ID.NONE;
            if (null != treasureBoxArray && i < treasureBoxArray.Length)
            {
                eTBoxID = (DataTableTreasureBox.ID)treasureBoxArray[i];
            }

            bool bHasBox = (DataTableTreasureBox.ID.NONE != eTBoxID);
            bool bIsFound = bHasBox && m_treasureBoxData.IsGetTreasureBox(eTBoxID);

            m_slotArray[i].SetActive(bHasBox);
            if (null != m_foundMarkArray && i < m_foundMarkArray.Length && null != m_foundMarkArray[i])
            {
                m_foundMarkArray[i].SetActive(bIsFound);
            }

            if (bHasBox) ++nTotalCount;
            if (bIsFound) ++nFoundCount;
        }

        if (null != m_countText)
        {
            m_countText.SetTextFormatted(c_sCountFormat, nFoundCount, nTotalCount);
        }
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        m_treasureBoxData = null;
        if (null != m_countText)
        {
            m_countText.Dispose();
            m_countText = null;
        }

        m_slotArray = null;
        m_foundMarkArray = null;
    }
}
