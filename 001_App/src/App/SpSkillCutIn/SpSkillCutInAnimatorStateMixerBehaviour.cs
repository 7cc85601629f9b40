/*
 * Timeline track that accepts animator-state clips and binds to a SpSkillCutInDirectorBinder. Its
 * mixer is an empty behaviour, so each clip's behaviour does all the work itself and receives the
 * binder as playerData.
 */
namespace App.SpSkillCutIn
{
	using UnityEngine;
	using UnityEngine.Playables;
	using UnityEngine.Timeline;

	[TrackClipType(typeof(SpSkillCutInAnimatorStateClip))]
	[TrackBindingType(typeof(SpSkillCutInDirectorBinder))]
	[TrackColor(0.855f, 0.4623f, 0.47f)]
	public class SpSkillCutInAnimatorStateTrack : TrackAsset
	{
		public override bool CanCreateTrackMixer()
		{
			return base.CanCreateTrackMixer();
		}
		public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
		{
			return ScriptPlayable<SpSkillCutInAnimatorStateMixerBehaviour>.Create(graph, inputCount);
		}
	}

	public class SpSkillCutInAnimatorStateMixerBehaviour : PlayableBehaviour
	{
	}
}
