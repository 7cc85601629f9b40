/*
 * Per-buddy section of the skill check popup: a title with the buddy's name, a row of skill check
 * elements and a completed-count line. RunCreateOnAwake is false, so Create must first be called
 * with the skill table, the skill ID list and the buddy ID. OnCreate then maps each skill ID to
 * its slot and creates one element per listed skill. Later state changes arrive by skill ID
 * through the public RefreshElement. It finds the slot, refreshes that element and, by default,
 * the progress text as well.
 */
using App;
using System.Collections.Generic;
using UnityEngine;

public class UXHSkillCheckBuddyGroup : UXFormattedComponent
{
    private DataTableSkill m_dataTableSkill;
    private List<DataTableSkill.ID> m_skillIDList;
    private Dictionary<DataTableSkill.ID, int> m_skillToIndexDict;

    private DataTableBuddy.ID m_eBuddyID = DataTableBuddy.ID.NONE;
    /// <summary>
    /// Sized to the per-buddy maximum; OnCreate hides the slots past the end of the skill list.
    /// </summary>
    [SerializeField] private UXHSkillCheckElement[] m_skillElementArray = new UXHSkillCheckElement[Constants.AffectionSkillPerBuddyMaxCount];
    [SerializeField] private UXFormattedText m_titleText;
    [SerializeField] private UXFormattedText m_progressText;

    public void RefreshProgressText()
    {
        int nCompletedSkillCount = 0;
        // Every slot up to the maximum is counted by its checkmark, and the result is shown as
        // completed over maximum. For example, 4 checked slots fill the template with 4 and the
        // maximum.
        for (int nSkillIdx = 0; nSkillIdx < Constants.AffectionSkillPerBuddyMaxCount; nSkillIdx++)
        {
            if (m_skillElementArray[nSkillIdx].IsCheckmarkActive)
                nCompletedSkillCount++;
        } //~forEachSkillIdx

        m_progressText.SetTextFormatted(DataTableExtensions.GetLocalizedText(DataTableText.ID.SkillBoard_PerBuddyCompletionCount),
                                        nCompletedSkillCount,
                                        Constants.AffectionSkillPerBuddyMaxCount);
    } //~RefreshProgressText
    
    /// <summary>
    /// Pass false for _bRefreshProgressText when refreshing many elements, then call
    /// RefreshProgressText once at the end.
    /// </summary>
    private void RefreshElement(int _nIdx, AffectionSkillState _eAffectionSkillState, bool _bRefreshProgressText= true)
    {
        if (_nIdx < 0   ||   _nIdx >= Constants.AffectionSkillPerBuddyMaxCount)
        {
            Debug.LogError($"_nIdx: {_nIdx} out of range: {0}~{11}!");
            return;
        } //if: out of range

        m_skillElementArray[_nIdx].Refresh(_eAffectionSkillState);

        if (_bRefreshProgressText)
            RefreshProgressText();
    } //~RefreshElement
    
    public void RefreshElement(DataTableSkill.ID _eSkillID, AffectionSkillState _eAffectionSkillState, bool _bRefreshProgressText = true)
    {
        // Unknown skill IDs are logged and ignored instead of throwing.
        if (false == m_skillToIndexDict.ContainsKey(_eSkillID))
        {
            Debug.LogError($"_eSkillID: {_eSkillID} not in dictionary!");
            return;
        } //if: key not exist

        RefreshElement(m_skillToIndexDict[_eSkillID], _eAffectionSkillState, _bRefreshProgressText);
    } //~RefreshElement

    #region LifeCycle
    protected sealed override bool RunCreateOnAwake
    {
        get { return false; }
    } //~RunCreateOnAwake

    public void Create(DataTableSkill _dataTableSkill, List<DataTableSkill.ID> _skillIDList, DataTableBuddy.ID _eBuddyID)    
    {
        m_dataTableSkill = _dataTableSkill;
        m_skillIDList = _skillIDList;
        m_eBuddyID = _eBuddyID;

        Create();
    } //~Create

    protected override void OnCreate()
    {
        // Built before base.OnCreate. If an ID appears twice in the list, the later index
        // overwrites the earlier one.
        m_skillToIndexDict = new Dictionary<DataTableSkill.ID, int>(m_skillIDList.Count);
        for (int nIdx = 0; nIdx < m_skillIDList.Count; nIdx++)
        {
            m_skillToIndexDict[m_skillIDList[nIdx]] = nIdx;
        } //~forEachSkillID

        base.OnCreate();

        m_titleText.Create();
        m_titleText.SetTextFormatted(DataTableExtensions.GetLocalizedText(DataTableText.ID.SkillBoard_PerBuddyHeaderTemplate),
                                     DataTableExtensions.GetLocalizedText(DataTableExtensions.GetNameTextID(m_eBuddyID)));

        m_progressText.Create();

        // Slot nIdx gets the nIdx-th skill from the list. When there are fewer skills than slots,
        // the remaining slots are deactivated and never created.
        for (int nIdx = 0; nIdx < Constants.AffectionSkillPerBuddyMaxCount; nIdx++)
        {
            if (nIdx >= m_skillIDList.Count)
            {
                m_skillElementArray[nIdx].gameObject.SetActive(false);
                continue;
            }

            m_skillElementArray[nIdx].Create(m_skillIDList[nIdx], m_dataTableSkill);
        } //~forEachSkillIdx
    } //~OnCreate

    /// <summary>
    /// Disposes the elements, then the texts, then the lookup data, before base.DoDispose. The null
    /// checks let disposal run even when creation did not finish.
    /// </summary>
    protected override void DoDispose()
    {
        if (null != m_skillElementArray)
        {
            for (int nIdx = 0; nIdx < m_skillElementArray.Length; nIdx++)
            {
                if (null == m_skillElementArray[nIdx])
                    continue;

                m_skillElementArray[nIdx].Dispose();
                m_skillElementArray[nIdx] = null;
            } //~foreachSkillElement

            m_skillElementArray = null;
        } //if: non-null skill element array

        if (null != m_progressText)
        {
            m_progressText.Dispose();
            m_progressText = null;
        } //if: non-null progress text

        if (null != m_titleText)
        {
            m_titleText.Dispose();
            m_titleText = null;
        } //if: non-null title text

        if (null != m_skillToIndexDict)
        {
            m_skillToIndexDict.Clear();
            m_skillToIndexDict = null;
        } //if: non-null dictionary

        // Clear empties the list object received in Create, so anything else holding that same
        // reference also sees it empty.
        if (null != m_skillIDList)
        {
            m_skillIDList.Clear();
            m_skillIDList = null;
        } //if: non-null skill id list

        m_dataTableSkill = null;

        base.DoDispose();
    } //~DoDispose
    #endregion //LifeCycle
} //~class UXHSkillCheckBuddyGroup
