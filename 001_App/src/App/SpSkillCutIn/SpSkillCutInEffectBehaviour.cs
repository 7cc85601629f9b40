/*
 * Timeline clip behaviour that spawns one pooled effect while its clip runs. It attaches the
 * effect to a player or buddy bone, the cut-in camera or the cut-in root, and hands it to
 * EffectController with a lifetime taken from the clip or the whole timeline. m_effect holds the
 * live instance, and StopInternal deactivates it and returns it to the pool. Play and graph start
 * clear any leftover effect first, pause stops it only in ClipDuration mode, destroy stops it
 * unless the mode is Original, and graph stop always stops it.
 */
namespace App.SpSkillCutIn
{
	using System;
	using UnityEngine;
	using UnityEngine.Playables;
	using Rensaren.GameFrame;
	using Rensaren.GameFrame.Cartridge;
	using App.Core;
	using Rensaren.Core;

	[Serializable]
	public class SpSkillCutInEffectBehaviour : PlayableBehaviour
	{
		/// <summary>
		/// ClipDuration uses the clip length and removes the effect on pause. TimelineDuration and
		/// Original use the longest root playable length. Original also survives playable
		/// destruction.
		/// </summary>
		public enum PlaybackTime
		{
			Original,
			ClipDuration,
			TimelineDuration,
		}
		[Serializable]
		public struct Parameter
		{
			public SpSkillCutInManager.TargetActorType	actorType;
			public ActPlaybackEffect.EffectParameter	effParam;
			public PlaybackTime		playbackTime;
			/// <summary>
			/// Defaults to no actor and TimelineDuration; the constructor applies these before
			/// serialized data is used.
			/// </summary>
			public void Initialize()
			{
				this.actorType = SpSkillCutInManager.TargetActorType.NONE;
				this.effParam.Initialize();
				this.playbackTime = PlaybackTime.TimelineDuration;
			}
		}
		public Parameter parameter;


		/// <summary>
		/// Spawned effect instance, or null; its presence stops ProcessFrame from spawning again.
		/// </summary>
		GameObject	m_effect = null;

		public SpSkillCutInEffectBehaviour() : base()
		{
			this.parameter.Initialize();
		}

		public override void OnPlayableDestroy(Playable playable)
		{
			base.OnPlayableDestroy(playable);
			// Original is left out, so an effect in that mode keeps running after this playable is
			// destroyed.
			if (this.parameter.playbackTime == SpSkillCutInEffectBehaviour.PlaybackTime.ClipDuration
				|| this.parameter.playbackTime == SpSkillCutInEffectBehaviour.PlaybackTime.TimelineDuration
			)
			{
				this.StopInternal();
			}
		}
		public override void OnGraphStop(Playable playable)
		{
			base.OnGraphStop(playable);
			this.StopInternal();
		}
		public override void OnBehaviourPause(Playable playable, FrameData info)
		{
			base.OnBehaviourPause(playable, info);
			if (this.parameter.playbackTime == SpSkillCutInEffectBehaviour.PlaybackTime.ClipDuration)
			{
				this.StopInternal();
			}
		}
		public override void OnBehaviourPlay( Playable playable, FrameData info)
		{
			base.OnBehaviourPlay(playable, info);
			// Clearing on play ensures each play starts with a fresh spawn.
			this.StopInternal();
		}
		public override void OnGraphStart(Playable playable)
		{
			base.OnGraphStart(playable);
			this.StopInternal();
		}
	
		public override void ProcessFrame(Playable playable, FrameData info, object playerData)
		{
			if (this.parameter.effParam.id == DataTableEffect.ID.NONE) { return; }
			// Once an effect exists, later frames return early, so only one effect is spawned per
			// play.
			if ( this.m_effect ) { return; }

			var binder = playerData as SpSkillCutInDirectorBinder;
			if ( binder == null ) { return; }
			// Camera targets give a null actor here and are handled in the else branch below.
			var actor = this.parameter.actorType == SpSkillCutInManager.TargetActorType.PLAYER ? binder.PlayerActor
				: this.parameter.actorType == SpSkillCutInManager.TargetActorType.BUDDY ? binder.BuddyActor
				: null;

			var effect = CartridgeBase<EffectPlayer>.Instance.Play(this.parameter.effParam.id);
			if ( effect == null ) { return; }

			// CutInRoot is the parent used when no actor, bone or camera is found.
			var p = CartridgeBase<SpSkillCutInManager>.Instance.CutInRoot;
			Transform pt = null;
			if (actor != null)
			{
				// The bone is used only when one is set and the actor has a bone collection;
				// otherwise the effect sits on the actor's root transform.
				if (this.parameter.effParam.boneID != DataTableBoneCollection.ID.NONE
					&& actor.boneCollection != null
					)
				{
					pt = actor.boneCollection.GetBone(this.parameter.effParam.boneID);
				}
				else
				{
					pt = actor.transform;
				}
			}
			else
			{
				if(this.parameter.actorType == SpSkillCutInManager.TargetActorType.CAMERA)
				{
					// Camera effects are parented under the cut-in camera found beneath the camera
					// animator.
					pt = binder.CameraAnimator.GetComponentInChildren<Camera>().gameObject.transform;
				}
				else
				{
					pt = null;
				}
			}

			// attach
			effect.transform.SetParent(pt != null ? pt : p);
			// add offset
			effect.transform.localPosition = this.parameter.effParam.boneOffsetPosition;
			// Offset, scale and Euler rotation are applied in the parent's local space.
			effect.transform.localScale = this.parameter.effParam.scale;
			effect.transform.localRotation = Quaternion.Euler(this.parameter.effParam.boneEulerAngle);
			if (this.parameter.effParam.rotationForceIdentity)
			{
				// Forcing identity overrides the local rotation set just above in world space, and
				// the scale is then assigned again.
				effect.transform.rotation = Quaternion.identity;
				effect.transform.localScale = this.parameter.effParam.scale;
			}
			// Lifetime starts as the clip length, and every mode except ClipDuration raises it to
			// the longest root playable. For example, a 1.5s clip on a 4s timeline gives 4.
			this.parameter.effParam.lifeTime = (float)playable.GetDuration();
			switch (this.parameter.playbackTime)
			{
				case PlaybackTime.ClipDuration: break;
				case PlaybackTime.Original:
				case PlaybackTime.TimelineDuration:
				default:
					{
						var g = playable.GetGraph();
						for (var i = 0; i < g.GetRootPlayableCount(); ++i)
						{
							var p0 = g.GetRootPlayable(i);
							this.parameter.effParam.lifeTime = Math.Max(this.parameter.effParam.lifeTime, (float)p0.GetDuration());
						}
					}
					break;
			}

			// EffectController gets the life mode, the actor (null for camera or root effects) and
			// the lifetime just computed.
			effect.ExSafeAddComponent<EffectController>().StartupInitialize(this.parameter.effParam.lifeMode, actor, this.parameter.effParam.lifeTime, false, 0.0f);

			// The effect is activated only after its parent, transform and controller are
			// configured.
			effect.SetActive(true);
			this.m_effect = effect;
		}

		void StopInternal()
		{
			// A destroyed effect tests as false here, and the reference is cleared in either case.
			if ( this.m_effect)
			{
				this.m_effect.SetActive(false);
				CartridgeBase<EffectPlayer>.Instance.RemoveAndToPool(this.m_effect);
			}
			this.m_effect = null;
		}
	}

	/// <summary>
	/// Timeline clip whose behaviour type is the effect behaviour above.
	/// </summary>
	[Serializable]
	public class SpSkillCutInEffectClip : CutInPlayables.CutInSimpleClipBase<SpSkillCutInEffectBehaviour> { }
}
