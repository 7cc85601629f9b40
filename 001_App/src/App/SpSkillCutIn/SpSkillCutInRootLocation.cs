/*
 * Registers this component with the SpSkillCutInManager cartridge on Start and unregisters it on
 * destroy, skipping both when no such cartridge exists.
 */
using UnityEngine;
using App.Core;
using Rensaren.GameFrame;

namespace App.SpSkillCutIn
{
	public class SpSkillCutInRootLocation : MonoBehaviour
	{
		void Start()
		{
			var gf = GameFrame.GetCartridge<SpSkillCutInManager>();
			if (gf != null)
			{
				gf.RegistRootLocation(this);
			}
		}

		private void OnDestroy()
		{
			var gf = GameFrame.GetCartridge<SpSkillCutInManager>();
			if (gf != null)
			{
				gf.UnregisterRootLocation(this);
			}
		}
	}
}
