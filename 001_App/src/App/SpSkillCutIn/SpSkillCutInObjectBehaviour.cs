/*
 * Timeline behaviour that spawns one copy of a prefab while its clip plays and destroys it again.
 * ProcessFrame instantiates the prefab under a parent chosen from the director binder's actors, a
 * bone, the cut-in camera or the manager's cut-in root, and stores it in m_target. The Play,
 * GraphStart and GraphStop callbacks always destroy the copy, while clip pause and playable
 * destruction do so only for the playbackTime values they check, so the copy's lifetime follows
 * that setting.
 */
using System;
using Rensaren.Tool.DataTable;
using UnityEngine;
using UnityEngine.Playables;

namespace App.SpSkillCutIn
{
	/// <summary>
	/// オブジェクト再生用のビヘイビア
	/// </summary>
	[Serializable]
	public class SpSkillCutInObjectBehaviour : PlayableBehaviour
	{
		/// <summary>
		/// 再生用情報
		/// </summary>
		[Serializable]
		public struct Parameter
		{
			/// <summary>
			///  オブジェクト
			/// </summary>
			public GameObject gameObject;

			/// <summary>
			///  Actor基準で実行する
			/// </summary>
			public App.Core.SpSkillCutInManager.TargetActorType actorType;

			/// <summary>
			///  Boneを参照して設定する
			/// </summary>
			public DataTableBoneCollection.ID boneID;

			/// <summary>
			///  エフェクトの再生タイミング
			/// </summary>
			public SpSkillCutInEffectBehaviour.PlaybackTime playbackTime;

			/// <summary>
			///  生成時に回転をリセットしておく
			/// </summary>
			public bool rotationForceIdentity;

			/// <summary>
			///  位置
			/// </summary>
			public Vector3 position;

			/// <summary>
			///  回転
			/// </summary>
			public Vector3 eulerAngle;

			/// <summary>
			///  大きさ
			/// </summary>
			public Vector3 scale;

			public void Initialize()
			{
				gameObject = null;
				actorType = App.Core.SpSkillCutInManager.TargetActorType.NONE;
				boneID = DataTableBoneCollection.ID.NONE;
				playbackTime = SpSkillCutInEffectBehaviour.PlaybackTime.TimelineDuration;

				rotationForceIdentity = false;
				position = Vector3.zero;
				eulerAngle = Vector3.zero;
				// Scale defaults to one; a zero Vector3 here would spawn the copy at zero size.
				scale = Vector3.one;
			}
		}

		/// <summary>
		/// 実行前の設定に必要な情報
		/// </summary>
		public Parameter parameter;

		/// <summary>
		/// Spawned copy; non-null means ProcessFrame already ran for this play and must not spawn
		/// again.
		/// </summary>
		GameObject m_target;

		public SpSkillCutInObjectBehaviour()
		{
			parameter.Initialize();
		}

		/// <summary>
		/// 破棄のタイミング
		/// </summary>
		/// <param name="playable"></param>
		public override void OnPlayableDestroy(Playable playable)
		{
			base.OnPlayableDestroy(playable);

			// ClipDuration and TimelineDuration copies are removed on destruction; other
			// playbackTime values are left to OnGraphStop.
			if (parameter.playbackTime == SpSkillCutInEffectBehaviour.PlaybackTime.ClipDuration
					|| parameter.playbackTime == SpSkillCutInEffectBehaviour.PlaybackTime.TimelineDuration)
			{
				this.StopInternal();
			}
		}

		/// <summary>
		/// Graphの停止(タイムラインの停止)
		/// </summary>
		/// <param name="playable"></param>
		public override void OnGraphStop(Playable playable)
		{
			base.OnGraphStop(playable);

			this.StopInternal();
		}


		/// <summary>
		/// Clip停止
		/// </summary>
		/// <param name="playable"></param>
		/// <param name="info"></param>
		public override void OnBehaviourPause(Playable playable, FrameData info)
		{
			base.OnBehaviourPause(playable, info);

			// Only ClipDuration ends with the clip; a TimelineDuration copy outlives the clip
			// until the graph stops or the playable is destroyed.
			if (parameter.playbackTime == SpSkillCutInEffectBehaviour.PlaybackTime.ClipDuration)
			{
				this.StopInternal();
			}
		}

		/// <summary>
		/// Clip開始
		/// </summary>
		/// <param name="playable"></param>
		/// <param name="info"></param>
		public override void OnBehaviourPlay(Playable playable, FrameData info)
		{
			base.OnBehaviourPlay(playable, info);

			// Clears any copy left from an earlier play so the next ProcessFrame spawns a fresh
			// one.
			this.StopInternal();
		}

		public override void OnGraphStart(Playable playable)
		{
			base.OnGraphStart(playable);

			this.StopInternal();
		}

		/// <summary>
		/// フレームごとの処理
		/// </summary>
		/// <param name="playable"></param>
		/// <param name="info"></param>
		/// <param name="playerData"></param>
		public override void ProcessFrame(Playable playable, FrameData info, object playerData)
		{
			if (m_target != null)
			{
				// 既に実行済み
				return;
			}

			if (parameter.gameObject == null)
			{
				// エフェクトリソースが含まれていない
				return;
			}

			var director = playerData as SpSkillCutInDirectorBinder;
			if (director == null)
			{
				// 管理用コンポーネントが見つからない
				return;
			}

			// 設定に合わせて再生する場所を決定する
			var actor = (parameter.actorType == App.Core.SpSkillCutInManager.TargetActorType.PLAYER) ? director.PlayerActor :
						(parameter.actorType == App.Core.SpSkillCutInManager.TargetActorType.BUDDY) ? director.BuddyActor :
						null;

			// 親を決定
			Transform root = App.Core.SpSkillCutInManager.Instance.CutInRoot;
			// Example: PLAYER with a boneID set parents to that bone; with boneID NONE or no bone
			// collection, to the actor itself; NONE parents to the camera under CameraAnimator; a
			// missing actor or another type keeps CutInRoot.
			if (actor != null)
			{
				if (parameter.boneID != DataTableBoneCollection.ID.NONE && actor.boneCollection != null)
				{
					root = actor.boneCollection.GetBone(parameter.boneID);
				}
				else
				{
					root = actor.transform;
				}
			}
			else if (parameter.actorType == App.Core.SpSkillCutInManager.TargetActorType.NONE)
			{
				root = director.CameraAnimator.GetComponentInChildren<Camera>().gameObject.transform;
			}

			m_target = GameObject.Instantiate(parameter.gameObject, root);
			m_target.transform.localPosition = parameter.position;
			m_target.transform.localScale = parameter.scale;
			m_target.transform.localRotation = Quaternion.Euler(parameter.eulerAngle);

			// Replaces the world rotation with identity so the copy ignores the parent's
			// orientation, then sets the local scale again.
			if (parameter.rotationForceIdentity)
			{
				m_target.transform.rotation = Quaternion.identity;

				m_target.transform.localScale = parameter.scale;
			}

			// Activated explicitly so a prefab saved inactive still shows.
			m_target.SetActive(true);
		}

		/// <summary>
		/// 停止
		/// </summary>
		void StopInternal()
		{
			if (m_target != null)
			{
				GameObject.Destroy(m_target);
			}
			m_target = null;
		}
	}
}
