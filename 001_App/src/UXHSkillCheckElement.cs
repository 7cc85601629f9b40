/*
 * One skill row in a buddy group, showing a checkmark and a name label. Create must first be
 * called with a skill ID and a skill table. OnCreate then looks up the skill's data row, which
 * Refresh later uses to pick the name it shows.
 */
using App;
using UnityEngine;

public class UXHSkillCheckElement : UXFormattedComponent
{
    private DataTableSkill m_dataTableSkill;
    private DataTableSkill.ID m_eSkillID = DataTableSkill.ID.NONE;
    private DataTableSkill.DataPack m_skillDatum;

    [SerializeField] private GameObject m_checkmarkGO;
    [SerializeField] private UXDataTableText m_nameText;

    public bool IsCheckmarkActive
    {
        private set { m_checkmarkGO.SetActive(value); }
        // Visibility is read straight from the checkmark object, and the buddy group counts these
        // to build its progress text.
        get { return m_checkmarkGO.activeSelf; }
    } //~IsCheckmarkActive

    public void Refresh(AffectionSkillState _eAffectionSkillState)
    {
        IsCheckmarkActive = AffectionSkillState.Complete == _eAffectionSkillState;

        // A locked skill hides its real name behind the shared locked display name. Any other
        // state shows the name text ID stored in the skill's data row, converted to the text ID
        // enum.
        DataTableText.ID eNewNameTextID = AffectionSkillState.Locked == _eAffectionSkillState ?
                                           DataTableText.ID.SkillBoard_LockedSkillDisplayName :
                                           EnumUtils.IntCast<DataTableText.ID>(m_skillDatum.nameTextID);
        m_nameText.DataTableTextID = eNewNameTextID;
    } //~Refresh

    #region LifeCycle
    protected sealed override bool RunCreateOnAwake
    {
        get { return false; }
    } //~RunCreateOnAwake

    public void Create(DataTableSkill.ID _eSkillID, DataTableSkill _dataTableSkill)
    {
        m_dataTableSkill = _dataTableSkill;
        m_eSkillID = _eSkillID;

        Create();
    } //~Create

    protected override void OnCreate()
    {
        base.OnCreate();

        m_skillDatum = m_dataTableSkill.Data(m_eSkillID);

        m_nameText.Create();
    } //~OnCreate

    protected override void DoDispose()
    {
        if (null != m_nameText)
        {
            m_nameText.Dispose();
            m_nameText = null;
        } //if: non-null skill name text

        m_checkmarkGO = null;

        m_dataTableSkill = null;
        
        base.DoDispose();
    } //~DoDispose
    #endregion //LifeCycle
} //~class UXHSkillCheckElement
