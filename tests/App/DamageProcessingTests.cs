/*
 * Drives DamageProcessing.Calculate directly, with no scene or actor, and checks the result it
 * writes through its out parameter. Every call builds its attack with the Attack helper, so only
 * the HP, state flags, level, defence type and body type differ from case to case. The tests cover
 * plain hits from the front and back, hits below the defence level, parry success and failure,
 * super armour, invincibility, and a killing blow with the buddy and limit exceptions.
 */
using App;
using Xunit;
using DP = App.DamageProcessing;

namespace Rensaren.Tests.App
{
	// DamageProcessing.Calculate's branches: the state flags and defence settings ActorController.OnTriggerStay
	// passes decide the damage, the reaction act, the hit stop and death.
	public class DamageProcessingTests
	{
		/// <summary>
		/// Fire damage is fixed at 2 and the buddy gauge ratio at 1, so the normal hit can check
		/// that fire damage passes through unchanged.
		/// </summary>
		static DP.AttackResult Attack(float damage, float stun)
		{
			return new DP.AttackResult { damage = damage, stunDamage = stun, fireDamage = 2f, buddyGaugeUpRatio = 1f };
		}

		[Fact]
		public void NormalHitTakesFullDamageAndReactsByLevelLessDefence()
		{
			// Level 2 against Middle defence, 30 damage against 100 HP: the target lives, takes
			// the full 30 damage and 10 stun, and gets the front ground reaction with flip set.
			DP.Calculate(out var front, Attack(30f, 10f), 100f, DP.CalculateStateFlag.None, 2, DP.DeffenceType.Middle, DP.DeffenceBodyType.None);
			Assert.Equal(30f, front.damage);
			Assert.Equal(10f, front.stunDamage);
			Assert.Equal(2f, front.fireDamage);
			Assert.False(front.bDead);
			// A non-lethal hit at level 2 expects 8 frames of hit stop; the killing blow below, at
			// level 1, expects 5 + 4.
			Assert.Equal(8, front.hitStopFrame);
			Assert.True(front.flip);
			Assert.Equal(DataTableAct.ID.DMG_GROUND_1F, front.actID);

			// from behind: the back reaction, turning away; a stunned target takes no more stun
			DP.Calculate(out var back, Attack(30f, 10f), 100f, DP.CalculateStateFlag.Back | DP.CalculateStateFlag.Stun, 0, DP.DeffenceType.Light, DP.DeffenceBodyType.None);
			Assert.False(back.flip);
			Assert.Equal(0f, back.stunDamage);
			Assert.Equal(DataTableAct.ID.DMG_GROUND_0B, back.actID);

			// a level below the defence hurts without a reaction
			DP.Calculate(out var light, Attack(30f, 10f), 100f, DP.CalculateStateFlag.None, 0, DP.DeffenceType.Middle, DP.DeffenceBodyType.None);
			Assert.Equal(30f, light.damage);
			Assert.Equal(DataTableAct.ID.NONE, light.actID);
		}

		[Fact]
		public void ParryAndSuperArmourAndInvincibleTakeTheirBranches()
		{
			// ParrySuccess cancels all the damage and answers with the parry-success act instead
			// of a damage reaction.
			DP.Calculate(out var parry, Attack(30f, 10f), 100f, DP.CalculateStateFlag.ParrySuccess, 1, DP.DeffenceType.Light, DP.DeffenceBodyType.None);
			Assert.Equal(0f, parry.damage);
			Assert.Equal(DataTableAct.ID.PARRY_SUCCESS, parry.actID);

			// ParryFail halves the damage from 30 to 15, removes the stun and plays the parry
			// guard act.
			DP.Calculate(out var guard, Attack(30f, 10f), 100f, DP.CalculateStateFlag.ParryFail, 1, DP.DeffenceType.Light, DP.DeffenceBodyType.None);
			Assert.Equal(15f, guard.damage);
			Assert.Equal(0f, guard.stunDamage);
			Assert.Equal(DataTableAct.ID.PARRY_GUARD, guard.actID);

			// Super armour still takes the full 30 damage at level 2 but gets no reaction act.
			DP.Calculate(out var armour, Attack(30f, 10f), 100f, DP.CalculateStateFlag.SuperArmor, 2, DP.DeffenceType.Light, DP.DeffenceBodyType.None);
			Assert.Equal(30f, armour.damage);
			Assert.Equal(DataTableAct.ID.NONE, armour.actID);

			// The Invincible body type takes no damage and no reaction, even though no state flag
			// is set.
			DP.Calculate(out var invincible, Attack(30f, 10f), 100f, DP.CalculateStateFlag.None, 2, DP.DeffenceType.Light, DP.DeffenceBodyType.Invincible);
			Assert.Equal(0f, invincible.damage);
			Assert.Equal(DataTableAct.ID.NONE, invincible.actID);
		}

		[Fact]
		public void TheKillingBlowDiesWithLongerHitStopUnlessBuddyOrHpLimited()
		{
			// 30 damage against 20 HP kills. With AttackUpper the death act is DEAD_UPPER and the
			// hit stop grows to 5 + 4 = 9 frames.
			DP.Calculate(out var dead, Attack(30f, 0f), 20f, DP.CalculateStateFlag.AttackUpper, 1, DP.DeffenceType.Light, DP.DeffenceBodyType.None);
			Assert.True(dead.bDead);
			Assert.Equal(5 + 4, dead.hitStopFrame);
			Assert.Equal(DataTableAct.ID.DEAD_UPPER, dead.actID);

			// A gimmick also dies from this hit, and with no state flags its death act is DEAD_F.
			DP.Calculate(out var gimmick, Attack(30f, 0f), 20f, DP.CalculateStateFlag.None, 1, DP.DeffenceType.Light, DP.DeffenceBodyType.None, isGimmick: true);
			Assert.True(gimmick.bDead);
			Assert.Equal(DataTableAct.ID.DEAD_F, gimmick.actID);

			// A buddy and an exec-ratio-limited target both survive the same 30-on-20 hit. The
			// limited one still gets the ordinary front ground reaction.
			DP.Calculate(out var buddy, Attack(30f, 0f), 20f, DP.CalculateStateFlag.None, 1, DP.DeffenceType.Light, DP.DeffenceBodyType.None, isBuddy: true);
			Assert.False(buddy.bDead);
			DP.Calculate(out var limited, Attack(30f, 0f), 20f, DP.CalculateStateFlag.None, 1, DP.DeffenceType.Light, DP.DeffenceBodyType.None, isExecRatioLimit: true);
			Assert.False(limited.bDead);
			Assert.Equal(DataTableAct.ID.DMG_GROUND_1F, limited.actID);
		}
	}
}
