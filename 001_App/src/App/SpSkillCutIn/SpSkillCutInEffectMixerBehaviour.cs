namespace App.SpSkillCutIn
{
	using UnityEngine;
	using UnityEngine.Playables;

	// A behaviour that is attached to a playable
	public class SpSkillCutInEffectMixerBehaviour : PlayableBehaviour
	{
		/// <summary>
		/// No blending is done here; each effect clip manages its own effect.
		/// </summary>
		public override void ProcessFrame(Playable playable, FrameData info, object playerData)
		{
		}
	}
}
