/*
 * Fills the part of the skill detail shown before a skill is complete. It shows the short
 * explanation and either the locked or the in-progress subsection. OnCreate creates the child
 * components, and Refresh picks the subsection from the state. IsReadyToUnlock is true only while
 * the in-progress subsection is active and reports every condition fulfilled.
 */
using UnityEngine;

public class UXHSkillBoardDetailSectionIncomplete
	: UXHSkillBoardDetailSectionBase
{
	// ========================================================================
	// members (inspector assigned)

	[SerializeField] UXDataTableText					m_shortExplanationText;
	[SerializeField] UXHSkillBoardDetailSubsectionLocked		m_lockedSubsection;
	[SerializeField] UXHSkillBoardDetailSubsectionInProgress	m_inProgressSubsection;


	// ========================================================================
	// methods

	public void Refresh(ref App.DataTableSkill.DataPack _skillDatum, App.AffectionSkillState _eAffectionSkillState)
	{
		// Updated for every state, including the unsupported default.
		m_shortExplanationText.DataTableTextID = EnumUtils.IntCast<App.DataTableText.ID>(_skillDatum.shortExplanationTextID);

		bool bActiveInProgress;
		switch (_eAffectionSkillState)
		{
			case App.AffectionSkillState.Locked:
				bActiveInProgress = false;
				m_lockedSubsection.Refresh(ref _skillDatum);
				break;

			case App.AffectionSkillState.InProgress:
				bActiveInProgress = true;
				m_inProgressSubsection.Refresh(ref _skillDatum);
				break;

			// Complete has no subsection here. It logs an error, leaves both subsections
			// unrefreshed and shows the locked one.
			default:
				Debug.LogError($"Unsupported AffectionSkillState: {_eAffectionSkillState}!");
				bActiveInProgress = false;
				break;
		}
		// Exactly one subsection is active after every call.
		m_lockedSubsection.IsActive = !bActiveInProgress;
		m_inProgressSubsection.IsActive = bActiveInProgress;
	}


	// ------------------------------------------------------------------------

	public bool IsReadyToUnlock => m_inProgressSubsection.IsActive && m_inProgressSubsection.AreAllConditionsFulfilled;


	// ========================================================================
	// inherited members

	protected override void OnCreate()
	{
		// The base setup runs before the children are created.
		base.OnCreate();
		m_shortExplanationText.Create();
		m_lockedSubsection.Create(Master);
		m_inProgressSubsection.Create(Master);
	}

	/// <summary>
	/// Releases the children in reverse creation order and nulls each one, so a repeated call skips
	/// them.
	/// </summary>
	protected override void DoDispose()
	{
		if (null != m_inProgressSubsection)
		{
			m_inProgressSubsection.Dispose();
			m_inProgressSubsection = null;
		}

		if (null != m_lockedSubsection)
		{
			m_lockedSubsection.Dispose();
			m_lockedSubsection = null;
		}

		if (null != m_shortExplanationText)
		{
			m_shortExplanationText.Dispose();
			m_shortExplanationText = null;
		}

		base.DoDispose();
	}
}
