/*
 * Timeline track holding SpSkillCutInObjectClip clips and bound to a SpSkillCutInDirectorBinder,
 * which Timeline passes as playerData to each clip's behaviour.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace App.SpSkillCutIn
{
	/// <summary>
	///  オブジェクトを再生するトラック
	/// </summary>
	[TrackClipType(typeof(SpSkillCutInObjectClip))]
	[TrackColorAttribute(0f, 255f, 255f)]
	[TrackBindingType(typeof(SpSkillCutInDirectorBinder))]
	public class SpSkillCutInObjectTrack : TrackAsset
	{
		/// <summary>
		/// The mixer does no work; it only gives the track one input per clip.
		/// </summary>
		public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
		{
			return ScriptPlayable<SpSkillCutInObjectMixerBehaviour>.Create(graph, inputCount);
		}
	}
}
