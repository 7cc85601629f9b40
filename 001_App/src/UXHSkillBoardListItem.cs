/*
 * List item for one affection skill on the skill board: it shows a preview image, a changed mark,
 * and one state pane chosen by the skill's AffectionSkillState. Both the state setter and OnCreate
 * go through ReflectAffectionSkillState to switch panes. The affection level goes only to the
 * locked pane, which is cached from index 0. The base class reads confirmability through
 * IsConfirmable, which returns a flag set from outside.
 */
using UnityEngine;
using App;

public sealed class UXHSkillBoardListItem : UXListItem
{
    [SerializeField] private UXFormattedImage m_previewImage;
    [SerializeField] private UXHSkillBoardListItemStatePaneBase[] m_statePaneArray;
    /// <summary>
    /// Cached in OnCreate from slot 0 of m_statePaneArray, so slot 0 must hold the locked pane for
    /// SetAffectionLevel to reach it.
    /// </summary>
    private UXHSkillBoardListItemStatePaneLocked m_lockedStatePane;

    private App.AffectionSkillState m_eAffectionSkillState;
    [SerializeField] private GameObject m_changedMarkParent;
    
    private bool m_bIsConfirmableDynamic;
    
    public void SetPreviewSprite(Sprite _sprite)
    {
        m_previewImage.Sprite = _sprite;
    }

    #region AffectionSkillState
    public App.AffectionSkillState AffectionSkillState
    {
        get { return m_eAffectionSkillState; }
        set
        {
            // Unchanged values are skipped so panes are not toggled again. OnCreate calls
            // ReflectAffectionSkillState directly, so the default state is still shown.
            if (m_eAffectionSkillState == value)
                return;

            m_eAffectionSkillState = value;

            ReflectAffectionSkillState();
        } //set
    } //~AffectionSkillState

    private void ReflectAffectionSkillState()
    {
        // The enum's integer value is also the pane index. For example, a state whose value is 2
        // activates pane 2 and deactivates every other pane.
        int nActiveIdx = (int)m_eAffectionSkillState;
        for (int nStateIdx = 0; nStateIdx < Constants.AffectionSkillStateCount; nStateIdx++)
        {
            m_statePaneArray[nStateIdx].IsActive = (nStateIdx == nActiveIdx);
        } //~forEachState
    } //~ReflectAffectionSkillState
    #endregion //AffectionSkillState

    public void SetAffectionLevel(int _nAffectionLevel)
    {
        m_lockedStatePane.AffectionLevel = _nAffectionLevel;
    }
    
    public bool IsChangedMarkActive
    {
        get { return m_changedMarkParent.activeSelf; }
        set { m_changedMarkParent.SetActive(value); }
    } //~IsChangedMarkActive

    public bool IsConfirmableDynamic
    {
        get { return m_bIsConfirmableDynamic; }
        set { m_bIsConfirmableDynamic = value; }
    } //~IsConfirmableDynamic

    protected override bool IsConfirmable
    {
        get { return m_bIsConfirmableDynamic; }
    } //~IsConfirmable
    
    protected override void OnCreate() 
    {
        base.OnCreate();

        m_previewImage.Create();

        for (int nIdx = 0; nIdx < Constants.AffectionSkillStateCount; nIdx++)
        {
            m_statePaneArray[nIdx].Create();
        } //~forEachState

        m_lockedStatePane = m_statePaneArray[0] as UXHSkillBoardListItemStatePaneLocked;

        ReflectAffectionSkillState();
    } //~OnCreate

    protected override void DoDispose() 
    {
        // Children are released before base.DoDispose. Each slot is checked for null, so disposal
        // still works on an array that is only partly filled.
        m_changedMarkParent = null;
        m_lockedStatePane = null;

        if (null != m_statePaneArray)
        {
            for (int nIdx = 0; nIdx < m_statePaneArray.Length; nIdx++)
            {
                if (null == m_statePaneArray[nIdx])
                    continue;

                m_statePaneArray[nIdx].Dispose();
                m_statePaneArray[nIdx] = null;
            } //~forEachState

            m_statePaneArray = null;
        } //if: non-null array

        if (null != m_previewImage)
        {
            m_previewImage.Dispose();
            m_previewImage = null;
        } //if: non-null preview image


        base.DoDispose();
    } //~DoDispose
} //~class UXHSkillBoardListItem
