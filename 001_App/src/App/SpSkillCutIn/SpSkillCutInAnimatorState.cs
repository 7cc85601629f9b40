/*
 * Timeline clip behaviour that plays one animator state on a target actor by hand rather than
 * through Unity's normal update. On play, it switches the actor's main and sub animator graphs to
 * manual update and starts the configured state at time 0. Each later frame it advances both
 * graphs by the clip's elapsed time until each reaches normalized time 1, then stops them. The
 * state moves Stopped, Play, Playing, Stop, Stopped, and after every frame it is written into the
 * binder's AnmBehaviourStates slot for the target type, where other code can read it.
 */
namespace App.SpSkillCutIn
{
	using System.Reflection;
	using UnityEngine;
	using UnityEngine.Playables;
	using ActorCartridge;

	/// <summary>
	/// Serialized clip settings: which actor to drive, which state to play (cast to int and used as
	/// the state hash) and on which layer.
	/// </summary>
	[System.Serializable]
	public class SpSkillCutInAnimatorStateBehaviourBase : PlayableBehaviour
	{
		public Core.SpSkillCutInManager.TargetActorType	targetType => this.m_targetType;
		[SerializeField]
		Core.SpSkillCutInManager.TargetActorType	m_targetType= Core.SpSkillCutInManager.TargetActorType.NONE;

		public AnimatorStateIDSpSkillCutIn	animatorStateId => this.m_animatorStateId;
		[SerializeField]
		AnimatorStateIDSpSkillCutIn	m_animatorStateId = AnimatorStateIDSpSkillCutIn.NONE;

		public int	animatorLayerIndex => this.m_animatorLayerIndex;
		[SerializeField]
		int	m_animatorLayerIndex;
	}

	[System.Serializable]
	public class SpSkillCutInAnimatorStateBehaviour : SpSkillCutInAnimatorStateBehaviourBase
	{
		/// <summary>
		/// Play means "start on the next frame", Playing means advancing, and Stop means "halt
		/// graphs on the next frame"; Stopped is idle.
		/// </summary>
		public enum State : int
		{
			Stopped,
			Play,
			Playing,
			Stop
		}

		/// <summary>
		/// Starts as Stopped, the first enum value, until OnBehaviourPlay requests Play.
		/// </summary>
		protected State	m_state;

		public override void OnBehaviourPlay(Playable playable, FrameData info)
		{
			base.OnBehaviourPlay(playable, info);
			// SetState ignores Play while already Playing, so re-entering the clip does not
			// restart the animation.
			this.SetState(State.Play);
		}

		public override void ProcessFrame(Playable playable, FrameData info, object playerData)
		{
			base.ProcessFrame(playable, info, playerData);

			var binder = playerData as SpSkillCutInDirectorBinder;
			if ( binder == null )
			{
				this._Log(string.Format("Binder is null. TargetType={0}", this.targetType));
				return;
			}

			// Any target type other than camera, player or buddy gives null, and the frame is
			// skipped without updating the binder.
			var actor
				= this.targetType == Core.SpSkillCutInManager.TargetActorType.CAMERA ? binder.CameraActor
				: this.targetType == Core.SpSkillCutInManager.TargetActorType.PLAYER ? binder.PlayerActor
				: this.targetType == Core.SpSkillCutInManager.TargetActorType.BUDDY ? binder.BuddyActor
				: null
				;
			if ( actor == null )
			{
				this._Log(string.Format("Actor is null. TargetType={0}", this.targetType));
				return;
			}

			// UpdateSate runs first, so on the frame that consumes Play the state is already
			// Playing and the graph is evaluated in that same frame.
			this.UpdateSate( actor );
			if (this.m_state == State.Playing)
			{
				double current = playable.GetTime();
				double previous = playable.GetPreviousTime();
				// Because the graphs are in manual mode, they move only by the clip's local time
				// difference since the previous frame. For example, 0.50s to 0.5167s evaluates
				// about 0.0167s.
				float deltaTime = (float)(current - previous);
				actor.animator.playableGraph.Evaluate(deltaTime);
				if ( actor.animatorSub != null ) { actor.animatorSub.playableGraph.Evaluate(deltaTime); }
			}

			// The binder's array has one slot per TargetActorType value, indexed by the enum cast
			// to int.
			binder.AnmBehaviourStates[(int)this.targetType] = this.m_state;
		}

		protected virtual void SetState(State newState)
		{
			switch(newState)
			{
				case State.Play:
					// A Play request is dropped if the animation is already Playing; every other
					// state accepts it.
					if (m_state != State.Playing ) { m_state = newState; }
					break;
				case State.Playing:
				case State.Stop:
				case State.Stopped:
					this.m_state = newState; break;
				default:
					Debug.LogError( $"{this.GetType().FullName}.{MethodBase.GetCurrentMethod().Name}:  Unknown State. {newState}");
					this.m_state = State.Stopped;
					break;
			}
		}

		protected virtual void UpdateSate(Actor actor)
		{
			if (actor == null) { return; }
			switch (this.m_state)
			{
				case State.Play:
					// The main and sub animators get the same treatment, and a missing sub
					// animator is skipped.
					foreach(var anim in new Animator[] {actor.animator, actor.animatorSub })
					{
						if (anim == null) { continue; }
						anim.playableGraph.SetTimeUpdateMode(UnityEngine.Playables.DirectorUpdateMode.Manual);
						anim.Play((int)this.animatorStateId, animatorLayerIndex, 0f);
					}
					this.SetState(State.Playing);
					break;
				case State.Playing:
					// Completion is checked on the main animator first; when a sub animator
					// exists, it must also reach normalized time 1 before Stop is set.
					var checkState = actor.animator.GetCurrentAnimatorStateInfo(this.animatorLayerIndex);
					if (checkState.normalizedTime >= 1.0f)
					{
						if (actor.animatorSub != null)
						{
							checkState = actor.animatorSub.GetCurrentAnimatorStateInfo(this.animatorLayerIndex);
							if (checkState.normalizedTime >= 1.0f)
							{
								this.SetState(State.Stop);
							}
						}
						else
						{
							this.SetState(State.Stop);
						}
					}
					break;
				case State.Stop:
					// Halting both playback and the graph leaves the animators frozen until the
					// next Play.
					actor.animator.StopPlayback();
					actor.animator.playableGraph.Stop();
					if (actor.animatorSub != null)
					{
						actor.animatorSub.StopPlayback();
						actor.animatorSub.playableGraph.Stop();
					}
					this.SetState(State.Stopped);
					break;
				case State.Stopped:
					break;
			}
		}

		void _Log(string fmt)
		{
		}
	}

	/// <summary>
	/// Timeline clip whose behaviour type is the animator-state behaviour above.
	/// </summary>
	[System.Serializable]
	public class SpSkillCutInAnimatorStateClip : CutInPlayables.CutInSimpleClipBase<SpSkillCutInAnimatorStateBehaviour>
	{
	}
}
