/*
 * MonoBehaviour holding the PlayableDirector and the camera, player and buddy actors that a cut-in
 * timeline drives. SetActors supplies the player and buddy, SetPlayableAsset loads a timeline, and
 * Bind connects the timeline's outputs. Clip behaviours read the actors through this object and
 * write their states into AnmBehaviourStates. Release clears the asset, drops the actors and
 * destroys both the camera actor and this object.
 */
namespace App.SpSkillCutIn
{
	using UnityEngine;
	using UnityEngine.Playables;
	using Rensaren.Core;
	using CutinUtils;
	using ActorCartridge;

	public class SpSkillCutInDirectorBinder : MonoBehaviour
	{
		public bool IsReady { get; private set; } = false;

		public SpSkillCutInAnimatorStateBehaviour.State[] AnmBehaviourStates
		{
			get
			{
				return this.anmBehaviourStates;
			}
		}
		/// <summary>
		/// Sized to the number of TargetActorType values, so each value cast to int has its own
		/// slot, filled by the animator-state clips.
		/// </summary>
		private SpSkillCutInAnimatorStateBehaviour.State[]	anmBehaviourStates
			= new SpSkillCutInAnimatorStateBehaviour.State[typeof(Core.SpSkillCutInManager.TargetActorType).GetEnumValues().Length];


		[SerializeField]
		PlayableDirector director;
		[SerializeField]
		Actor cameraActor;

		/// <summary>
		/// The player and buddy actors are not serialized and are set only through SetActors.
		/// </summary>
		Actor playerActor;
		Actor buddyActor;

		public PlayableDirector Director { get { return this.director; } }
		public Animator CameraAnimator { get { return this.cameraActor.animator; } }
		public Animator PlayerAnimator { get { return this.playerActor.animator; } }
		public Animator BuddyAnimator { get { return this.buddyActor.animator; } }
		public Actor CameraActor { get { return cameraActor; } }
		public Actor PlayerActor { get { return playerActor; } }
		public Actor BuddyActor { get { return buddyActor; } }

		// Start is called before the first frame update
		void Start()
		{
		}

		void Update()
		{
		}

		void OnDestroy()
		{
			this.Release();
		}

		public void Release()
		{
			// The director's asset is cleared before the actors are dropped, so the timeline no
			// longer references them.
			Utils.ClearPlayableAsset(this.director);
			this.ReleasePlayerActor();
			this.ReleaseBuddyActor();
			// Only the camera actor is destroyed here; the player and buddy references are just
			// cleared and left alive.
			if(this.cameraActor)
			{
				this.cameraActor.gameObject.SafeDestroy();
				this.cameraActor = null;
			}
			this.gameObject.SafeDestroy();
			IsReady = false;
		}

		public void ReleasePlayerActor()
		{
			this.playerActor = null;
		}
		public void ReleaseBuddyActor()
		{
			this.buddyActor = null;
		}
		public void SetActors( Actor palyer, Actor buddy )
		{
			this.ReleasePlayerActor();
			this.ReleaseBuddyActor();
			this.playerActor = palyer;
			this.buddyActor = buddy;
		}

		public void ReleasePlayableAsset()
		{
			// The director is stopped before its asset is cleared, and a missing director skips
			// only the Stop call.
			if (this.director != null) { this.director.Stop(); }
			Utils.ClearPlayableAsset(this.director);
		}
		public void SetPlayableAsset(PlayableAsset asset)
		{
			this.ReleasePlayableAsset();
			this.director.playableAsset = asset;
		}

		public void Bind()
		{
			// One CriAtomSource on this object is shared by every audio output bound below.
			var atomSource = this.gameObject.ExSafeAddComponent<CriWare.CriAtomSource>();

			foreach(var b in this.director.playableAsset.outputs )
			{
				// Outputs with no binding type are left unbound; so are outputs of any type other
				// than the two checked below.
				if(b.outputTargetType==null ) { continue; }
				if( b.outputTargetType == typeof(SpSkillCutInDirectorBinder) )
				{
					this.director.SetGenericBinding(b.sourceObject, this);
				}
				else if( b.outputTargetType == typeof(CriWare.CriAtomSource) )
				{
					this.director.SetGenericBinding(b.sourceObject, atomSource);
				}
			}
			// IsReady is set even when no output matched either type.
			IsReady = true;
		}
	}
}
