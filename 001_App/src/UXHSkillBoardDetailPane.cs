/*
 * Draws the detail view for one skill: a title area and, below it, either an incomplete or a
 * complete section chosen by the affection skill state. AsyncInit must finish first. It fetches
 * the skill table, creates every child component and loads the number template. Refresh compares
 * its arguments with the cached skill ID and state and returns early when nothing changed.
 * DoDispose releases the children in the reverse of their creation order.
 */
using Cysharp.Threading.Tasks;
using System.Threading;
using UnityEngine;
using Rensaren.GameFrame;
using App;
using App.Core;

public sealed class UXHSkillBoardDetailPane
	: UXSlaveDetailPane<UXHSkillBoardListPanel>
{
	// ========================================================================
	// fields

	private DataTableSkill		m_dataTableSkill;
	/// <summary>
	/// Starts at NONE, so the first Refresh with any real skill ID redraws the title area.
	/// </summary>
	private DataTableSkill.ID	m_eCachedSkillID = DataTableSkill.ID.NONE;


	// ========================================================================
	// members (inspector assigned)

	[SerializeField]                    UXDataTableText                         m_titleNameText;
	[SerializeField]                    UXFormattedText                         m_titleNumberText;
	/// <summary>
	/// Loaded in AsyncInit, so the title number can't be formatted before initialization.
	/// </summary>
	string                                                                      m_sSkillNumberTemplate;
	[SerializeField]                    UXFormattedImage                        m_titleImage;
	[SerializeField]                    UXHSkillBoardDetailSectionIncomplete    m_incompleteSection;
	[SerializeField]                    UXHSkillBoardDetailSectionComplete      m_completeSection;


	/// <summary>
	/// Together with m_eCachedSkillID, this decides whether a Refresh call does any work.
	/// </summary>
	private AffectionSkillState m_eCachedAffectionSkillState;


	// ========================================================================
	// methods

	public void Refresh(DataTableSkill.ID _eSkillID, AffectionSkillState _eAffectionSkillState)
	{
		bool bUpdateLeftSection = (m_eCachedSkillID != _eSkillID);
		bool bUpdateRightSection = (m_eCachedAffectionSkillState != _eAffectionSkillState);
		// The early return needs both values to match. Once either differs, the section switch
		// below runs anyway, so a new skill that keeps the Complete state still gets its complete
		// section refilled with the new data.
		if (!bUpdateLeftSection && !bUpdateRightSection)
		{
			return;
		}


		// Looked up once and passed by ref to whichever section is refreshed.
		DataTableSkill.DataPack skillData = m_dataTableSkill.Data(_eSkillID);

		if (bUpdateLeftSection)
		{
			m_titleNameText.DataTableTextID = EnumUtils.IntCast<DataTableText.ID>(skillData.nameTextID);

			DataTableBuddy.ID eTargetBuddyID = EnumUtils.IntCast<DataTableBuddy.ID>(skillData.targetBuddyID);
			// The template receives two arguments: the target buddy's localized name, then
			// displayNum.
			m_titleNumberText.SetTextFormatted(m_sSkillNumberTemplate, eTargetBuddyID.GetNameTextID().GetLocalizedText(), skillData.displayNum);

			m_titleImage.Sprite = Master.PreviewSpriteManager.GetAsset(_eSkillID);
		}


		bool bShowCompleteSection;
		switch (_eAffectionSkillState)
		{
			case AffectionSkillState.Locked:
			case AffectionSkillState.InProgress:
				m_incompleteSection.Refresh(ref skillData, _eAffectionSkillState);
				bShowCompleteSection = false;
				break;

			case AffectionSkillState.Complete:
				m_completeSection.Refresh(ref skillData);
				bShowCompleteSection = true;
				break;

			// An unsupported state logs an error and falls back to showing the incomplete section
			// without refreshing it.
			default:
				Debug.LogError($"Unsupported AffectionSkillState: {_eAffectionSkillState}!");
				bShowCompleteSection = false;
				break;
		}
		// Exactly one of the two sections is active after every Refresh that gets past the early
		// return.
		m_incompleteSection.IsActive = !bShowCompleteSection;
		m_completeSection.IsActive	= bShowCompleteSection;


		// cached values
		m_eCachedSkillID = _eSkillID;
		// Cached only after drawing, so repeating the same arguments returns early.
		m_eCachedAffectionSkillState = _eAffectionSkillState;
	}


	// ------------------------------------------------------------------------

	public bool IsReadyToUnlock => m_incompleteSection.IsActive && m_incompleteSection.IsReadyToUnlock;


	// ========================================================================
	// inherited methods

	protected override System.Func<CancellationToken, UniTask> AsyncInitFunc => AsyncInit;

	/// <summary>
	/// Only the complete section's IsCreated is awaited before initialization counts as done.
	/// </summary>
	private async UniTask AsyncInit(CancellationToken _cancellationToken)
	{
		// update fields
		m_dataTableSkill = CartridgeBase<DataTable>.Instance.GetTable<DataTableSkill>();


		// init members (inspector assigned)
		m_titleNameText.Create();
		m_titleNumberText.Create();
		m_sSkillNumberTemplate = DataTableText.ID.SkillBoard_SkillNumberTemplate.GetLocalizedText();
		m_titleImage.Create();
		m_incompleteSection.Create(Master);
		m_completeSection.Create(Master);


		// wait and return
		await UniTask.WaitUntil(() => m_completeSection.IsCreated);
	}
	/// <summary>
	/// Each member is nulled after Dispose, so a repeated call skips what was already released. The
	/// base cleanup runs last.
	/// </summary>
	protected override void DoDispose()
	{
		if (null != m_completeSection)
		{
			m_completeSection.Dispose();
			m_completeSection = null;
		}

		if (null != m_incompleteSection)
		{
			m_incompleteSection.Dispose();
			m_incompleteSection = null;
		}

		if (null != m_titleImage)
		{
			m_titleImage.Dispose();
			m_titleImage = null;
		}

		if (null != m_titleNumberText)
		{
			m_titleNumberText.Dispose();
			m_titleNumberText = null;
		}

		if (null != m_titleNameText)
		{
			m_titleNameText.Dispose();
			m_titleNameText = null;
		}


		// fields
		m_dataTableSkill = null;

		base.DoDispose();
	}
}
