/*
 * Computes hit damage in two stages. CalculateAttackValue turns an attack collider and its
 * attacker's offense parameters into an AttackResult. Calculate then weighs that result against
 * the target's HP, state flags and defense types to give a Result: damage, status values, a
 * reaction act, facing and hit stop. State flags are built with setCalculateStateFlag and tested
 * with isCalculateStateFlag, and DeadAct picks the death act from the same flags. IsCanAttract
 * separately answers whether a buddy can pull an actor; all tables here are read-only statics.
 */
using App.ActorCartridge;
using App.AIEnemy;
using App.Core;
using UnityEngine;

namespace App
{
	/// <summary>
	/// ダメージ計算
	/// 攻撃コライダーと攻撃者の攻撃パラメータから攻撃値を出し（CalculateAttackValue）、
	/// 被弾側の状態フラグと防御タイプからダメージとリアクションを決める（Calculate）。
	/// </summary>
	public static class DamageProcessing
	{
		/// <summary>
		/// 属性
		/// </summary>
		public enum ElementType
		{
			Normal,
			Fire,
			Electric,
			Ice,
		}

		/// <summary>
		/// 専用攻撃タイプ（打ち上げ・吹き飛ばし）
		/// </summary>
		public enum AttackType
		{
			Normal,
			Upper,
			Blow,
		}

		/// <summary>
		/// ノックバックタイプ
		/// Normal は battleWeight で押し合い、Explosion は重さを無視して被弾側だけを押す
		/// </summary>
		public enum KnockBackType
		{
			Normal,
			Explosion,
		}

		/// <summary>
		/// 防御タイプ：攻撃レベルからどれだけ引いてリアクションするか（Light=0, Middle=1, SuperMiddle=2）
		/// </summary>
		public enum DeffenceType
		{
			Light,
			Middle,
			SuperMiddle,
		}

		/// <summary>
		/// 防御ダメージソースタイプ：Invincible は体力・状態異常値を減らさない
		/// </summary>
		public enum DeffenceBodyType
		{
			None,
			Invincible,
		}

		/// <summary>
		/// 防御ノックバックタイプ：NotAttract はバディの引き寄せを受けない
		/// </summary>
		public enum DeffenceKnockBackType
		{
			Normal,
			NotAttract,
		}

		/// <summary>
		/// 防御ヒットタイプ：None 以外は攻撃側のヒットエフェクトを上書きする
		/// </summary>
		public enum DeffenceHitType
		{
			None,
			General,
			NoEffect,
			NoDamage,
		}

		/// <summary>
		/// ダメージ計算KEY
		/// </summary>
		[System.Flags]
		public enum CalculateStateFlag
		{
			None			= 0,
			ParrySuccess	= 1 << 0,
			ParryFail		= 1 << 1,
			Air				= 1 << 2,
			Down			= 1 << 3,
			Stun			= 1 << 4,
			Damage			= 1 << 5,
			SuperArmor		= 1 << 6,
			AttackUpper		= 1 << 7,
			AttackBlow		= 1 << 8,
			Back			= 1 << 9,
			DamageBuff		= 1 << 10,
		}

		public static CalculateStateFlag setCalculateStateFlag(CalculateStateFlag flag, CalculateStateFlag add)
		{
			return flag | add;
		}

		public static bool isCalculateStateFlag(CalculateStateFlag flag, CalculateStateFlag check)
		{
			// True only when every bit of check is set in flag, so passing None always returns
			// true.
			return (flag & check) == check;
		}

		/// <summary>
		/// 攻撃値（攻撃者側の計算結果）
		/// </summary>
		public struct AttackResult
		{
			public float damage;
			public float stunDamage;
			public float fireDamage;
			public float iceDamage;
			public float electricDamage;
			public ElementType elementType;
			/// <summary>
			/// バディゲージの上がり倍率
			/// </summary>
			public float buddyGaugeUpRatio;
		}

		/// <summary>
		/// ダメージ計算結果
		/// </summary>
		public struct Result
		{
			public float damage;
			public float stunDamage;
			public float fireDamage;
			public float iceDamage;
			public float electricDamage;
			/// <summary>
			/// リアクションのアクト（NONE ならリアクションしない）
			/// </summary>
			public DataTableAct.ID actID;
			/// <summary>
			/// true で攻撃者の方を向く、false で攻撃者と反対を向く
			/// </summary>
			public bool flip;
			public int hitStopFrame;
			public bool bDead;
		}

		/// <summary>
		/// 攻撃レベル毎のヒットストップフレーム
		/// </summary>
		static readonly int[] kHitStopFrame = { 3, 5, 8 };

		/// <summary>
		/// 止めの一撃に足すヒットストップフレーム
		/// </summary>
		const int kHitStopFrameDeadAdd = 4;

		/// <summary>
		/// ガード（パリィ失敗）時のダメージ倍率
		/// </summary>
		const float kGuardDamageRatio = 0.5f;

		/// <summary>
		/// Indexed by reaction level 0..2. The F row is used when the result faces the attacker
		/// (flip true) and the B row when it does not.
		/// </summary>
		static readonly DataTableAct.ID[] kGroundFront = { DataTableAct.ID.DMG_GROUND_0F, DataTableAct.ID.DMG_GROUND_1F, DataTableAct.ID.DMG_GROUND_2F };
		static readonly DataTableAct.ID[] kGroundBack = { DataTableAct.ID.DMG_GROUND_0B, DataTableAct.ID.DMG_GROUND_1B, DataTableAct.ID.DMG_GROUND_2B };

		/// <summary>
		/// Rows are indexed by the int value of GameManager.Instance.activeBuddy and columns by
		/// skill level Lv1..Lv3, so the active buddy's value must lie in 0..2 for the lookup to
		/// succeed.
		/// </summary>
		static readonly DataTableSkill.ID[,] kShinobiAttackBoost =
		{
			{ DataTableSkill.ID.FireLv1_ShinobiAttackBoost, DataTableSkill.ID.FireLv2_ShinobiAttackBoost, DataTableSkill.ID.FireLv3_ShinobiAttackBoost },
			{ DataTableSkill.ID.ElectricLv1_ShinobiAttackBoost, DataTableSkill.ID.ElectricLv2_ShinobiAttackBoost, DataTableSkill.ID.ElectricLv3_ShinobiAttackBoost },
			{ DataTableSkill.ID.IceLv1_ShinobiAttackBoost, DataTableSkill.ID.IceLv2_ShinobiAttackBoost, DataTableSkill.ID.IceLv3_ShinobiAttackBoost },
		};

		/// <summary>
		/// 攻撃値の計算
		/// 攻撃者の攻撃パラメータ（武器レベル・敵難易度テーブルから）× コライダーの攻撃倍率、
		/// 敵は脅威レベルのダメージ倍率、凍結中の相手には氷状態のダメージ倍率をかける
		/// </summary>
		public static void CalculateAttackValue(out AttackResult result, AttackCollider attackCollider, Actor target)
		{
			// Zeroes every value, so an early return below leaves zero damage of every kind with a
			// gauge ratio of 1.
			result = default;
			result.buddyGaugeUpRatio = 1.0f;

			Actor attacker = attackCollider.actor;
			// A null attacker or parameter simply yields null here, which then falls through to
			// the owner lookup and the early return.
			IBattleOffenseParameter offense = attacker?.parameter?.battleOffenseParameter;

			// 弾やギミックなど攻撃パラメータを持たない子アクターは持ち主の値を使う
			if (offense == null && attacker != null && attacker.ownerActor != null && attacker.ownerActor.parameter != null)
			{
				offense = attacker.ownerActor.parameter.battleOffenseParameter;
			}

			if (offense == null)
			{
				return;
			}

			// Each base value is scaled by the collider's ratio: attackPhysics 100 with
			// attackRatio 1.5 gives damage 150, and the stun and element values are scaled the
			// same way.
			float ratio = attackCollider.parameter.attackRatio;

			result.damage			= offense.attackPhysics * ratio;
			result.stunDamage		= offense.attackStun * ratio;
			result.fireDamage		= offense.attackFire * ratio;
			result.iceDamage		= offense.attackIce * ratio;
			result.electricDamage	= offense.attackElectric * ratio;
			result.elementType		= offense.ElementType;

			// 敵の脅威レベルによるダメージ倍率
			if (attacker.brain != null && attacker.brain.brainClass is AIEnemyBase enemyAI)
			{
				// Only the physical damage is multiplied by the threat level and the ice
				// condition; the stun and element values keep the collider-scaled amounts.
				result.damage *= enemyAI.ThreatLevelDamageMagnification;
			}

			// 凍結中の相手はダメージが上がる
			if (target != null && target.parameter != null && target.parameter.battleDefenseParameter != null && target.parameter.isConditionIce)
			{
				result.damage *= Constants.kConditionIceDamageRatio;
			}

			// プレイヤーの攻撃：忍法攻撃ブーストのスキルでバディゲージの上がりが増える
			if (attacker.actorType == DataTableActorType.ID.PLAYER)
			{
				var saveData = SaveDataOrganizer.Instance?.saveData;
				var tableSkill = DataTable.Instance?.GetTable<DataTableSkill>();
				if (saveData != null && tableSkill != null)
				{
					int buddy = (int)GameManager.Instance.activeBuddy;
					// Searches from Lv3 down and stops at the first available skill, so only the
					// highest owned level's arg00 applies; owning Lv2 and Lv3 uses Lv3 alone.
					for (int lv = kShinobiAttackBoost.GetLength(1) - 1; lv >= 0; --lv)
					{
						var id = kShinobiAttackBoost[buddy, lv];
						if (saveData.playerBasic.IsSkillAvailable(id))
						{
							result.buddyGaugeUpRatio *= tableSkill.Data(id).arg00;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// ダメージ計算
		/// </summary>
		/// <param name="result">結果</param>
		/// <param name="attackResult">攻撃値</param>
		/// <param name="hpBefore">被弾前の体力</param>
		/// <param name="flag">被弾側の状態</param>
		/// <param name="level">攻撃レベル（0..2）</param>
		/// <param name="deffenceType">防御タイプ</param>
		/// <param name="deffenceBodyType">防御ダメージソースタイプ</param>
		/// <param name="isGimmick">ギミックはリアクションも状態異常もなし</param>
		/// <param name="isBuddy">バディは死なない</param>
		/// <param name="isExecRatioLimit">体力に下限がある（無敵中）なら死なない</param>
		public static void Calculate(out Result result, in AttackResult attackResult, float hpBefore, CalculateStateFlag flag,
			int level, DeffenceType deffenceType, DeffenceBodyType deffenceBodyType,
			bool isGimmick = false, bool isBuddy = false, bool isExecRatioLimit = false)
		{
			result = default;
			result.actID = DataTableAct.ID.NONE;
			// Worked out before any early return, so even an invincible or parrying target gets a
			// facing.
			result.flip = !isCalculateStateFlag(flag, CalculateStateFlag.Back);

			// Keeps the table index in range: level 5 becomes 2 (8 frames) and -1 becomes 0 (3
			// frames).
			level = Mathf.Clamp(level, 0, kHitStopFrame.Length - 1);
			result.hitStopFrame = kHitStopFrame[level];

			if (deffenceBodyType == DeffenceBodyType.Invincible)
			{
				// An invincible body still gets hit stop and facing but no damage, no status
				// values and no reaction act.
				return;
			}

			bool parrySuccess = isCalculateStateFlag(flag, CalculateStateFlag.ParrySuccess);
			bool parryFail = isCalculateStateFlag(flag, CalculateStateFlag.ParryFail);

			// パリィ成功：ダメージなし
			if (parrySuccess)
			{
				result.actID = DataTableAct.ID.PARRY_SUCCESS;
				// A successful parry skips the death check, so it can never kill.
				return;
			}

			float damage = attackResult.damage;

			// スタン中のダメージ強化
			if (isCalculateStateFlag(flag, CalculateStateFlag.DamageBuff))
			{
				// The buff applies before the guard ratio: damage 100 with a guard becomes 100 ×
				// kStunDamageBuffRatio × 0.5.
				damage *= Constants.kStunDamageBuffRatio;
			}

			// ガード：ダメージ軽減、状態異常値は通さない
			if (parryFail)
			{
				// On a guard the stun and element values stay at zero from the default above.
				result.damage = damage * kGuardDamageRatio;
				result.actID = DataTableAct.ID.PARRY_GUARD;
			}
			else
			{
				result.damage = damage;
				if (!isGimmick)
				{
					// スタン中はスタン値を重ねない
					result.stunDamage = isCalculateStateFlag(flag, CalculateStateFlag.Stun) ? 0.0f : attackResult.stunDamage;
					result.fireDamage = attackResult.fireDamage;
					result.iceDamage = attackResult.iceDamage;
					result.electricDamage = attackResult.electricDamage;
				}
			}

			// 死亡判定
			if (!isBuddy && !isExecRatioLimit && hpBefore > 0.0f && hpBefore - result.damage <= 0.0f)
			{
				result.bDead = true;
				result.hitStopFrame += kHitStopFrameDeadAdd;
			}

			if (isGimmick)
			{
				// ギミックは壊れるときだけ死亡アクト、それ以外のリアクションはギミック側のアクトに任せる
				result.actID = result.bDead ? DataTableAct.ID.DEAD_F : DataTableAct.ID.NONE;
				return;
			}

			if (result.bDead)
			{
				// Death is checked before the guard and super armor exits, so a killing guarded
				// hit plays a death act rather than PARRY_GUARD.
				result.actID = DeadAct(flag);
				return;
			}

			if (parryFail)
			{
				// A guarded hit keeps the PARRY_GUARD act set above.
				return;
			}

			// スーパーアーマーはリアクションしない
			if (isCalculateStateFlag(flag, CalculateStateFlag.SuperArmor))
			{
				result.actID = DataTableAct.ID.NONE;
				return;
			}

			// 攻撃レベルから防御タイプ分を引いたレベルでリアクション
			int reaction = level - (int)deffenceType;
			if (reaction < 0)
			{
				result.actID = DataTableAct.ID.NONE;
				return;
			}

			// Once the reaction is 0 or more, upper, blow, air and down are checked in that order
			// and win regardless of the reaction size.
			if (isCalculateStateFlag(flag, CalculateStateFlag.AttackUpper))
			{
				result.actID = DataTableAct.ID.DMG_UPPER_0;
			}
			else if (isCalculateStateFlag(flag, CalculateStateFlag.AttackBlow))
			{
				result.actID = DataTableAct.ID.DMG_BLOW_0;
			}
			else if (isCalculateStateFlag(flag, CalculateStateFlag.Air))
			{
				result.actID = DataTableAct.ID.DMG_AIR_0;
			}
			else if (isCalculateStateFlag(flag, CalculateStateFlag.Down))
			{
				result.actID = DataTableAct.ID.DMG_DOWN_0;
			}
			else if (isCalculateStateFlag(flag, CalculateStateFlag.Stun))
			{
				// スタン中は小さなリアクションのみ
				result.actID = result.flip ? kGroundFront[0] : kGroundBack[0];
			}
			else
			{
				reaction = Mathf.Min(reaction, kGroundFront.Length - 1);
				// Level 2 against Light gives reaction 2: DMG_GROUND_2F when facing the attacker,
				// DMG_GROUND_2B otherwise.
				result.actID = result.flip ? kGroundFront[reaction] : kGroundBack[reaction];
			}
		}

		/// <summary>
		/// 死亡アクト
		/// </summary>
		static DataTableAct.ID DeadAct(CalculateStateFlag flag)
		{
			// Uses the same priority as the reactions, with Back deciding between the back and
			// front death acts last.
			if (isCalculateStateFlag(flag, CalculateStateFlag.AttackUpper)) { return DataTableAct.ID.DEAD_UPPER; }
			if (isCalculateStateFlag(flag, CalculateStateFlag.AttackBlow)) { return DataTableAct.ID.DEAD_BLOW; }
			if (isCalculateStateFlag(flag, CalculateStateFlag.Air)) { return DataTableAct.ID.DEAD_AIR; }
			if (isCalculateStateFlag(flag, CalculateStateFlag.Down)) { return DataTableAct.ID.DEAD_DOWN; }
			if (isCalculateStateFlag(flag, CalculateStateFlag.Back)) { return DataTableAct.ID.DEAD_B; }
			return DataTableAct.ID.DEAD_F;
		}

		/// <summary>
		/// バディの引き寄せが効くか
		/// </summary>
		public static bool IsCanAttract(Actor actor)
		{
			if (actor == null || actor.parameter == null)
			{
				return false;
			}

			// NotAttract blocks pulling whatever the defense type; otherwise only SuperMiddle is
			// immune.
			if (actor.parameter.deffenceKnockBackType == DeffenceKnockBackType.NotAttract)
			{
				return false;
			}

			// 重い防御タイプは引き寄せられない
			return actor.parameter.deffenceType != DeffenceType.SuperMiddle;
		}
	}
}
