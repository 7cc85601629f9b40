/*
 * Timeline behaviour that starts one sound effect for its clip and attaches the sound's object to
 * a parent picked the same way as for spawned objects: an actor's bone or transform, the cut-in
 * camera, or the manager's cut-in root. The controller returned by PlaySE is kept in m_sndCtrl so
 * later frames do nothing, and it is stopped only when the graph stops or the playable is
 * destroyed, so a sound may run past its clip's end.
 */
using System;
using App.Core;
using Rensaren.Tool.DataTable;
using UnityEngine;
using UnityEngine.Playables;

namespace App.SpSkillCutIn
{
	/// <summary>
	/// SE再生用のビヘイビア
	/// </summary>
	[Serializable]
	public class SpSkillCutInSEBehaviour : PlayableBehaviour
	{
		/// <summary>
		/// 再生用情報
		/// </summary>
		[Serializable]
		public struct Parameter
		{
			/// <summary>
			/// SEのID
			/// </summary>
			public DataTableSE.ID id;

			/// <summary>
			///  Actor基準で実行する
			/// </summary>
			public SpSkillCutInManager.TargetActorType actorType;

			/// <summary>
			///  Boneを参照して設定する
			/// </summary>
			public DataTableBoneCollection.ID boneID;

			/// <summary>
			///  Boneからのオフセット
			/// </summary>
			public Vector3 boneOffsetPosition;

			public void Initialize()
			{
				id = DataTableSE.ID.NONE;
				actorType = SpSkillCutInManager.TargetActorType.NONE;
				boneID = DataTableBoneCollection.ID.NONE;
				boneOffsetPosition = Vector3.zero;
			}
		}

		/// <summary>
		/// 再生で使う情報
		/// </summary>
		[SerializeField]
		public Parameter parameter;

		/// <summary>
		/// Null until the sound starts, and again after StopSE.
		/// </summary>
		protected CriAtomSourceController m_sndCtrl;

		public SpSkillCutInSEBehaviour()
		{
			// Sets id to NONE, so a clip with no SE chosen never plays.
			this.parameter.Initialize();
		}

		/// <summary>
		/// Graphの停止(タイムラインの停止)
		/// </summary>
		/// <param name="playable"></param>
		public override void OnGraphStop(Playable playable)
		{
			this.StopSE();
		}

		/// <summary>
		/// 破棄のタイミング
		/// </summary>
		/// <param name="playable"></param>
		public override void OnPlayableDestroy(Playable playable)
		{
			this.StopSE();
		}

		/// <summary>
		/// 停止
		/// </summary>
		protected void StopSE()
		{
			if (m_sndCtrl != null)
			{
				m_sndCtrl.Stop();
			}
			m_sndCtrl = null;
		}

		/// <summary>
		/// フレームごとの処理
		/// </summary>
		/// <param name="playable"></param>
		/// <param name="info"></param>
		/// <param name="playerData"></param>
		public override void ProcessFrame(Playable playable, FrameData info, object playerData)
		{
			// 再生済み
			if (m_sndCtrl != null)
			{
				return;
			}

			// 無効
			if (this.parameter.id == DataTableSE.ID.NONE)
			{
				return;
			}

			var director = playerData as SpSkillCutInDirectorBinder;
			if (director == null)
			{
				return;
			}

			// 設定に合わせて再生する場所を決定する
			var actor = (parameter.actorType == App.Core.SpSkillCutInManager.TargetActorType.PLAYER) ? director.PlayerActor :
						(parameter.actorType == App.Core.SpSkillCutInManager.TargetActorType.BUDDY) ? director.BuddyActor :
						null;

			Transform root = App.Core.SpSkillCutInManager.Instance.CutInRoot;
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

			Vector3 offsetPos = parameter.boneOffsetPosition;

			// PlaySE is virtual so the voice subclass can add lip sync; the sound's object is then
			// parented to root with unit scale, no local rotation and the bone offset, e.g.
			// boneOffsetPosition (0,1,0) puts it one unit along the bone's local up axis.
			m_sndCtrl = this.PlaySE(actor);
			this.m_sndCtrl.gameObject.transform.SetParent(root);
			this.m_sndCtrl.gameObject.transform.localScale = Vector3.one;
			this.m_sndCtrl.gameObject.transform.localRotation = Quaternion.identity;
			this.m_sndCtrl.gameObject.transform.localPosition = offsetPos;
		}

		/// <summary>
		/// The base version ignores actor and plays by table ID only.
		/// </summary>
		protected virtual CriAtomSourceController PlaySE(App.ActorCartridge.Actor actor)
		{
			return SoundPlayerGF.Instance.PlaySEFromTableID(this.parameter.id);
		}
	}
}
