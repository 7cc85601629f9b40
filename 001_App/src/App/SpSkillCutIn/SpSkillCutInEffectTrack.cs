/*
 * Timeline track holding SpSkillCutInEffectClip clips and bound to a SpSkillCutInDirectorBinder,
 * which Timeline passes as playerData to the clips' behaviours.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace App.SpSkillCutIn
{
	/// <summary>
	///  エフェクトを再生するトラック
	/// </summary>
	[TrackClipType(typeof(SpSkillCutInEffectClip))]
	[TrackColorAttribute(0.8627451f, 0f, 0.8745098f)]
	[TrackBindingType(typeof(SpSkillCutInDirectorBinder))]
	public class SpSkillCutInEffectTrack : TrackAsset
	{
		/// <summary>
		/// The mixer gets one input per clip on the track.
		/// </summary>
		public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
		{
			return ScriptPlayable<SpSkillCutInEffectMixerBehaviour>.Create(graph, inputCount);
		}
	}
}
