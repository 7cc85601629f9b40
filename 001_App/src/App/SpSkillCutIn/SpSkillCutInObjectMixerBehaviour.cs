using UnityEngine;
using UnityEngine.Playables;

namespace App.SpSkillCutIn
{
	/// <summary>
	///  オブジェクト用のMixer
	/// </summary>
	public class SpSkillCutInObjectMixerBehaviour : PlayableBehaviour
	{
	}
}
