/*
 * Player-only battle state: recovering avoid and parry gauges, special-skill charge, timer, level,
 * element and buddy, three buddy attack ratios and an hp-recover timer. Setup from a data pack,
 * ticking by delta time and two restart variants, ordinary and after a fall, sit beside calls
 * enabling or disabling the special skill, a settable end callback taking a BuddyType and a
 * settable loyalty-skill flag.
 */
using System;

namespace App
{
    /// <summary>
    /// プレイヤーパラメータ独自の仕様を扱う
    /// </summary>
    public interface IPlayerParameter
    {
        RecoveryParameter avoid { get; }                        //回避
        RecoveryParameter parry { get; }                        //パリィ
        RatioParameter specialSkillCharge { get; }              //SPスキルチャージ
        RatioParameter specialSkillTimer { get; }               //SPスキル使用可能タイマー

        RatioParameter buddyAAttack { get; }                    //バディAアタック
        RatioParameter buddyBAttack { get; }                    //バディBアタック
        RatioParameter buddyCAttack { get; }                    //バディCアタック

        SpecialSkillLevel specialSkillLevel { get; }            //SPスキルレベル

        DamageProcessing.ElementType specialSkillElementType { get; }
        BuddyType specialSkillBuddy { get; set; }
        RatioParameter hpRecoverTimer { get; } //自動回復するタイミングに使う時間
        void Initialize(in DataTableActorParameter.DataPack data);
        void Update(float deltaTime);
        void ReStartInitialize();
        void FallReStartInitialize();
        Action<BuddyType> spSkillEndCallBack { get; set; }
        void EnableSpecialSkill();
        void DisableSpecialSkill();
        bool canTriggerLoyaltySkill { get; set; }
    }
}
