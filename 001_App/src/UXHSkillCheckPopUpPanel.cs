/*
 * Popup that lists skill completion for three buddies, with one UXHSkillCheckBuddyGroup each.
 * Create must be given the skill board list panel, because OnCreate pulls the skill table, the
 * per-buddy skill ID lists and the buddy IDs from it. Callers then get a group by index through
 * GetBuddyGroup to refresh single skills.
 */
using UnityEngine;

public sealed class UXHSkillCheckPopUpPanel : UXControllableUpdatePopUpPanel
{
    private UXHSkillBoardListPanel m_master;

    [SerializeField] private UXHSkillCheckBuddyGroup[] m_buddyGroupArray = new UXHSkillCheckBuddyGroup[3];

    [SerializeField] private UXDataTableText m_titleText;

    public UXHSkillCheckBuddyGroup GetBuddyGroup(int _nIdx)
    {
        // Only indices 0 to 2 are valid. Any other index logs an error and returns null, so
        // callers must handle null.
        if (_nIdx < 0   ||   _nIdx >= 3)
        {
            Debug.LogError($"_nIdx: {_nIdx} out of range: {0}~{2}!");
            return null;
        } //if: out of range

        return m_buddyGroupArray[_nIdx];
    } //~GetBuddyGroup

    #region LifeCycle
    protected sealed override bool RunCreateOnAwake
    {
        get { return false; }
    } //~RunCreateOnAwake

    public void Create(UXHSkillBoardListPanel _master)
    {
        m_master = _master;

        Create();
    } //~Create

    protected override void OnCreate()
    {
        base.OnCreate();

        m_titleText.Create();

        for (int nIdx = 0; nIdx < 3; nIdx++)
        {
            // The loop index serves both as the BuddyType value and as the index into the master's
            // per-buddy list array, so the groups follow BuddyType order.
            m_buddyGroupArray[nIdx].Create(m_master.SkillTable,
                                           m_master.PerBuddyAffectionSkillIDListArray[nIdx],
                                           m_master.ChapterHomeMaster.BuddyTypeToID((App.BuddyType)nIdx));
        } //~forEachGroupIdx
    } //~OnCreate

    protected override void DoDispose()
    {
        if (null != m_buddyGroupArray)
        {
            for (int nIdx = 0; nIdx < m_buddyGroupArray.Length; nIdx++)
            {
                if (null == m_buddyGroupArray[nIdx])
                    continue;

                m_buddyGroupArray[nIdx].Dispose();
                m_buddyGroupArray[nIdx] = null;
            } //~forEachGroup

            m_buddyGroupArray = null;
        } //if: non-null group array

        if (null != m_titleText)
        {
            m_titleText.Dispose();
            m_titleText = null;
        } //if: non-null title text

        base.DoDispose();
    } //~DoDispose
    #endregion //LifeCycle
} //~class UXHSkillCheckPopUpPanel
