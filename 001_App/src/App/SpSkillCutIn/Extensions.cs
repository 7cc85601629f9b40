/*
 * Small extension helpers for the cut-in code. They look up animator parameters, using 0 as the
 * "not found" hash, and read floats that fall back to a default for that 0 hash. They also map
 * buddy types to actor and cut-in IDs, pick a per-type color and format log lines stamped with the
 * frame count.
 */
namespace App.SpSkillCutIn
{
	using System;
	using System.Reflection;
	using Core;
	using UnityEngine;
	using Rensaren.GameFrame;
	using Rensaren.GameFrame.Cartridge;

	public static class Extensions
	{
		/// <summary>
		/// Array.Find returns null when no parameter has this name, so the method returns 0, and
		/// GetFloat below treats 0 as "use the default".
		/// </summary>
		public static int GetParameterHash(this AnimatorControllerParameter[] self, string key )
		{
			var param = Array.Find(self, p => p.name == key);
			if (param == null) { return 0; }
			return param.nameHash;
		}

		public static float GetFloat(this Animator self, int hash, float def)
		{
			// A hash of 0 is the "not found" result of GetParameterHash, so the caller's default
			// is returned without touching the animator.
			if(hash==0) { return def; }
			return self.GetFloat(hash);
		}

		public static DataTableActor.ID	ToActorID( this BuddyType type, DataTableActor.ID def= DataTableActor.ID.NONE)
		{
			var id = GameManager.BuddyActorID(type);
			// A NONE result from GameManager is replaced by the caller's fallback, which is NONE
			// itself unless one is given.
			if(id == DataTableActor.ID.NONE) { return def; }
			return id;
		}
	
		public static DataTableSpSkillCutIn.ID	ToSpSkillCutInID(this BuddyType type)
		{
			switch(type)
			{
				case BuddyType.C: return DataTableSpSkillCutIn.ID.SPSKILLCUTIN_C;
				case BuddyType.B: return DataTableSpSkillCutIn.ID.SPSKILLCUTIN_B;
				case BuddyType.A: return DataTableSpSkillCutIn.ID.SPSKILLCUTIN_A;
			}
			// Only buddy types A, B and C have a cut-in; every other value maps to NONE.
			return DataTableSpSkillCutIn.ID.NONE;
		}

		public static string ToColorCode(this System.Type type)
		{
			string[] cols = {
				"FF00FF",
				"E0FFFF",
				"F08080",
				"F4A460",
				"9ACD32",
				"FF69B4",
				"D000D0",
				"FF4500"
			};
			// The shift drops the low 3 bits and the mask clears the sign bit, so the modulo is
			// never negative. For example, a hash of 0x50 gives 10, then 10 % 8 = 2, which picks
			// "F08080".
			int index = ((type.GetHashCode()>>3) & Int32.MaxValue) % cols.Length;
			return cols[index];
		}

		public static string FmtLog(this string fmt, System.Type type=null, MethodBase m= null )
		{
			// At frame 120, a type Foo and a method Bar give "[120] Foo.Bar: msg", and the shorter
			// forms drop whichever part is null.
			if (type != null && m != null) { return string.Format("[{0}] {1}.{2}: {3}", Time.frameCount, type.Name, m.Name, fmt); }
			if (type != null) { return string.Format("[{0}] {1}: {2}", Time.frameCount, type.Name, fmt); }
			if (m != null) { return string.Format("[{0}] {1}: {2}", Time.frameCount, m.Name, fmt); }
			return string.Format("[{0}] {1}", Time.frameCount, fmt);
		}
	}

}
