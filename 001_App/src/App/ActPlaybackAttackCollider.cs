/*
 * Spawns attack colliders from a shared pool when an act reaches an attack entry. Each entry
 * carries a ColliderParameter that describes the shape, the bone it follows, its lifetime, its
 * damage, its hit grouping, parry, hit-stop, hit-effect and knockback settings. OnEvent copies the
 * entry's parameter and resolves a zero lifetime to the length of the entry's clip. It then asks
 * AttackColliderPool to allocate a collider for the actor. Removal is left to the collider itself,
 * so OnExit does nothing.
 */
using System;
using UnityEngine;
using Rensaren.GameFrame;
using App.Core;
using App.ActorCartridge;

namespace App
{
	/// <summary>
	/// 攻撃判定：アクトの途中で攻撃コライダーをプールから出す
	/// </summary>
	public class ActPlaybackAttackCollider : ActPlaybackBase<ActPlaybackAttackCollider.Parameter>
	{
		/// <summary>
		/// コライダー形状
		/// </summary>
		public enum ShapeType
		{
			Sphere,
			Capsule,
		}

		/// <summary>
		/// カプセルの向き（CapsuleCollider.direction と同じ並び）
		/// </summary>
		public enum CapsuleDirection
		{
			XAxis = 0,
			YAxis = 1,
			ZAxis = 2,
		}

		/// <summary>
		/// 攻撃グループ：同じアクトの同じグループのコライダーは、1 体に 1 回だけ当たる
		/// OutGroup（既定値）はコライダー単体で判定する
		/// </summary>
		public enum Group
		{
			/// <summary>
			/// OutGroup is 0, so a default-initialized entry is not grouped with other colliders.
			/// </summary>
			OutGroup = 0,
			Group00,
			Group01,
			Group02,
			Group03,
			Group04,
			Group05,
			Group06,
			Group07,
		}

		/// <summary>
		/// 攻撃レイヤー：Auto は攻撃者の種別から決め、Force は当てる相手で決める
		/// </summary>
		public enum AttackLayer
		{
			/// <summary>
			/// Auto is the first value, so it is also what a zeroed struct gets. Initialize sets it
			/// as well.
			/// </summary>
			Auto,
			ForceToEnemyGimmick,
			ForceToEnemy,
			ForceToPlayerGimmick,
			ForceToAll,
			ForceToEnemyPlayer,
			ForceToPlayer,
		}

		/// <summary>
		/// ヒットエフェクトの攻撃種別
		/// </summary>
		public enum HitEffectAttackType
		{
			None,
			OnlyElement,
			Slash,
			Thrust,
			Blow,
		}

		/// <summary>
		/// 攻撃コライダーの設定
		/// </summary>
		[Serializable]
		public struct ColliderParameter
		{
			public ShapeType shapeType;
			public DataTableBoneCollection.ID boneID;
			public Vector3 center;
			public Vector3 eulerAngle;
			public float radius;
			public float capsuleHeight;
			public CapsuleDirection capsuleDirection;
			/// <summary>
			/// ボーンの向きを無視してワールドの向きで置く
			/// </summary>
			public bool worldRotation;
			/// <summary>
			/// 出現位置に置いたままにする（ボーンに追従しない）
			/// </summary>
			public bool worldCollision;
			public AttackLayer attackLayer;

			/// <summary>
			/// 生存時間（秒）0 以下ならクリップの長さ
			/// </summary>
			public float lifetime;
			/// <summary>
			/// アクトが変わったら消える
			/// </summary>
			public bool actChangeDelete;

			/// <summary>
			/// 攻撃レベル（0..2）
			/// </summary>
			public int damageLevel;
			public DamageProcessing.AttackType attackType;
			/// <summary>
			/// 攻撃倍率
			/// </summary>
			public float attackRatio;
			public Group group;
			/// <summary>
			/// 同じ相手に再ヒットするまでの時間（秒）
			/// </summary>
			public float interval;
			/// <summary>
			/// ヒットストップ：-1 ならダメージ計算の値、0 なし
			/// </summary>
			public int hitStopFrame;
			/// <summary>
			/// パリィ受付時間（秒）0 なら受付なし、負ならパリィできない
			/// </summary>
			public float parryTime;
			/// <summary>
			/// ヒット時の攻撃者の派生アクト
			/// </summary>
			public DataTableAct.ID hitShiftAct;
			public HitEffectAttackType hitEffectAttackType;
			/// <summary>
			/// ヒットエフェクトの Z 回転（攻撃者の向き基準、999 はランダム）
			/// </summary>
			public float effectAngle;
			/// <summary>
			/// ヒットエフェクトの X 回転
			/// </summary>
			public float effectXAngle;
			/// <summary>
			/// バディに当たるとバディが退場する
			/// </summary>
			public bool buddyWarp;

			public DamageProcessing.KnockBackType knockBackType;
			public float knockBackLength;
			public float knockBackTime;
			public float knockBackYLength;
			public float knockBackYTime;

			/// <summary>
			/// Defaults: a 0.5-radius sphere with no bone; lifetime 0, which means the clip length;
			/// removal on act change; normal damage at ratio 1; a 0.5 s re-hit interval; hit-stop
			/// −1, which takes the damage calculation's value; slash effects; and no knockback
			/// distance.
			/// </summary>
			public void Initialize()
			{
				this.shapeType = ShapeType.Sphere;
				this.boneID = DataTableBoneCollection.ID.NONE;
				this.center = Vector3.zero;
				this.eulerAngle = Vector3.zero;
				this.radius = 0.5f;
				this.capsuleHeight = 1.0f;
				this.capsuleDirection = CapsuleDirection.ZAxis;
				this.worldRotation = false;
				this.worldCollision = false;
				this.attackLayer = AttackLayer.Auto;
				this.lifetime = 0.0f;
				this.actChangeDelete = true;
				this.damageLevel = 0;
				this.attackType = DamageProcessing.AttackType.Normal;
				this.attackRatio = 1.0f;
				this.group = Group.OutGroup;
				this.interval = 0.5f;
				this.hitStopFrame = -1;
				this.parryTime = 0.0f;
				this.hitShiftAct = DataTableAct.ID.NONE;
				this.hitEffectAttackType = HitEffectAttackType.Slash;
				this.effectAngle = 0.0f;
				this.effectXAngle = 0.0f;
				this.buddyWarp = false;
				this.knockBackType = DamageProcessing.KnockBackType.Normal;
				this.knockBackLength = 0.0f;
				this.knockBackTime = 0.0f;
				this.knockBackYLength = 0.0f;
				this.knockBackYTime = 0.0f;
			}
		}

		[Serializable]
		public struct Parameter : IActPlaybackParameter, IComparable<Parameter>
		{
			public ColliderParameter colliderParameter;

			// システムで使用する情報
			public ActPlaybackSystemParameter systemData;

			/// <summary>
			/// Only the collider settings are reset. The system data is filled in later through
			/// SetSystemData.
			/// </summary>
			public void Initialize()
			{
				this.colliderParameter.Initialize();
			}

			public double startTime => this.systemData.start;
			public void SetSystemData(double start, double end, int trackIndex)
			{
				this.systemData.SetData(start, end, trackIndex);
			}
			public int CompareTo(Parameter b)
			{
				return this.systemData.CompareTo(b.systemData);
			}
		}

		protected override void OnEntry(in ActPlaybackDataCollection collection)
		{
			this.SetArray(collection.dataAttackCollider);
		}

		protected override void OnEvent(in Parameter current, int dataIndex)
		{
			// ColliderParameter is a struct, so this is a copy. Changing its lifetime below does
			// not touch the stored act data.
			ColliderParameter parameter = current.colliderParameter;

			// 寿命の指定がなければクリップの長さだけ出す
			if (parameter.lifetime <= 0.0f)
			{
				// The entry's clip span becomes the lifetime. For example, start 1.25 s and end
				// 1.75 s give a lifetime of 0.5 s. The double difference is narrowed to float.
				parameter.lifetime = (float)(current.systemData.end - current.systemData.start);
			}

			// プールが尽きたら出さない
			CartridgeBase<AttackColliderPool>.Instance.AllocCollider(this.actor, in parameter);
		}

		/// <summary>
		/// Nothing to clean up here. Colliders already handed out keep running on their own
		/// lifetime.
		/// </summary>
		protected override void OnExit()
		{
			// 終了時ノータッチ：actChangeDelete のコライダーはコライダー側で消える
		}
	}
}
