/*
 * Records, for each buddy, which special skill level cut-ins have been played, as bits in one int
 * per DataTableBuddy.ID value. SetPlayed and IsPlayed work on the live array, and the
 * serialization callbacks copy it to and from m_flagsSpSkillCutin.
 */
using System;
using UnityEngine;

namespace App
{
	[Serializable]
	public sealed class CutinPlayedFlags : ISerializationCallbackReceiver
	{
		[SerializeField] private int[]										m_flagsSpSkillCutin;

		private int[]														m_tempSpSkillFlags;

		public CutinPlayedFlags()
		{
			m_tempSpSkillFlags = new int[typeof(DataTableBuddy.ID).GetEnumValues().Length];
			ClearSpSkillCutinFlags();
		}

		public void OnBeforeSerialize()
		{
			m_flagsSpSkillCutin = new int[m_tempSpSkillFlags.Length];
			for(int i=0;i< m_tempSpSkillFlags.Length;i++)
			{
				m_flagsSpSkillCutin[i] = m_tempSpSkillFlags[i];
			}
		}

		public void OnAfterDeserialize()
		{
			ClearSpSkillCutinFlags();
			if (m_flagsSpSkillCutin != null)
			{
				// Clearing first and then copying only the shorter length lets a saved array with
				// a different buddy count load without index errors.
				var count = Math.Min(m_flagsSpSkillCutin.Length, m_tempSpSkillFlags.Length);
				for (var i = 0; i < count; i++)
				{
					m_tempSpSkillFlags[i] = m_flagsSpSkillCutin[i];
				}
			}
		}

		private void ClearSpSkillCutinFlags()
		{
			m_tempSpSkillFlags.SetAllValues(0);
		}

		public void SetPlayed(BuddyType buddyType, SpecialSkillLevel level, bool b = true)
		{
			// The bit position is the level's int value, e.g. level 2 gives mask 4.
			var flag = 1 << EnumUtils.EnumToInt(level);
			if (b)
			{
				m_tempSpSkillFlags[EnumUtils.EnumToInt(buddyType)] = m_tempSpSkillFlags[EnumUtils.EnumToInt(buddyType)] | flag;
			}
			else
			{
				m_tempSpSkillFlags[EnumUtils.EnumToInt(buddyType)] = m_tempSpSkillFlags[EnumUtils.EnumToInt(buddyType)] & ~flag;
			}
		}

		public bool IsPlayed(BuddyType buddyType, SpecialSkillLevel level)
		{
			var flag = 1 << EnumUtils.EnumToInt(level);
			return (m_tempSpSkillFlags[EnumUtils.EnumToInt(buddyType)] & flag) != 0;
		}
	}
}
