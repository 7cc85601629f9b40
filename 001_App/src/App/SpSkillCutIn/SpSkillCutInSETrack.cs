/*
 * Timeline track that takes both SE and voice clips, is bound to a SpSkillCutInDirectorBinder, and
 * mixes through SpSkillCutInSEMixerBehaviour with one input per clip.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace App.SpSkillCutIn
{
	/// <summary>
	///  SEと音声の再生を行うトラック
	/// </summary>
	[TrackColorAttribute(0.6509804f, 0.6039216f, 0.7411765f)]
	[TrackClipType(typeof(SpSkillCutInSEClip))]
	[TrackClipType(typeof(SpSkillCutInVoiceClip))]
	[TrackBindingType(typeof(SpSkillCutInDirectorBinder))]
	public class SpSkillCutInSETrack : TrackAsset
	{
		public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
		{
			return ScriptPlayable<SpSkillCutInSEMixerBehaviour>.Create(graph, inputCount);
		}
	}
}
