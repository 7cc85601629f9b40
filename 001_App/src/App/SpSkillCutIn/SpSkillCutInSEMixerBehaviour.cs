/*
 * Track mixer whose empty ProcessFrame leaves all playback to the clip behaviours.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace App.SpSkillCutIn
{
	/// <summary>
	/// SEと音声のMixer
	/// </summary>
	public class SpSkillCutInSEMixerBehaviour : PlayableBehaviour
	{
		public override void ProcessFrame(Playable playable, FrameData info, object playerData)
		{
		}
	}
}
