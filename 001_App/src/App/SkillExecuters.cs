/*
 * Looks up the executer registered for a skill ID, and holds do-nothing executers whose entry and
 * exit are empty and whose OnUpdate always returns false.
 */
using Rensaren.Tool.DataTable;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
	internal static class SkillExecuters
    {
		static Dictionary<DataTableSkill.ID, ISkillExecuter> m_executerDictionary = new Dictionary<DataTableSkill.ID, ISkillExecuter>();

		public static ISkillExecuter GetExecuter(DataTableSkill.ID id)
		{
			// Returns null for an ID with no entry, so callers have to check the result.
			if (m_executerDictionary.TryGetValue(id, out ISkillExecuter executer))
			{
				return executer;
			}
			return null;
		}
		// 常時発動型でなにもしない
		public class Dummy_PassiveEveryFrame : ISkillExecuter
		{
			void ISkillExecuter.OnEntry()
			{
			}

			void ISkillExecuter.OnExit()
			{
			}

			/// <summary>
			/// Ignores the arguments and returns false.
			/// </summary>
			bool ISkillExecuter.OnUpdate(float deltaTime, ParameterCollectionPlayer pcp)
			{
				return false;
			}
		}

		// 常時発動型でなにもしない
		public class Dummy_PassiveEveryFrame_Floating : ISkillExecuter
		{
			void ISkillExecuter.OnEntry()
			{
			}

			void ISkillExecuter.OnExit()
			{
			}

			/// <summary>
			/// Same empty behavior as Dummy_PassiveEveryFrame.
			/// </summary>
			bool ISkillExecuter.OnUpdate(float deltaTime, ParameterCollectionPlayer pcp)
			{
				return false;
			}
		}

		// ダミー
		public class XXXXXX : ISkillExecuter
		{
			void ISkillExecuter.OnEntry()
			{
			}

			void ISkillExecuter.OnExit()
			{
			}

			bool ISkillExecuter.OnUpdate(float deltaTime, ParameterCollectionPlayer pcp)
			{
				return false;
			}
		}
	}
}
