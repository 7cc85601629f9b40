/*
 * Defense-side battle state: four recovering condition gauges for stun, fire, ice and electric,
 * each paired with a defense ratio, plus two settable override flags. Setup comes from a data
 * pack, Update advances by delta time and ReStartInitialize resets.
 */
namespace App
{
    /// <summary>
    /// 防御パラメータの統合
    /// </summary>
    public interface IBattleDefenseParameter
    {
        RecoveryParameter conditionStun { get; }
        RecoveryParameter conditionFire { get; }
        RecoveryParameter conditionIce { get; }
        RecoveryParameter conditionElectric { get; }
        float defenseStunRatio { get; }
        float defenseFireRatio { get; }
        float defenseIceRatio { get; }
        float defenseElectricRatio { get; }
        //気絶無効
        bool fakeStun { get; set; }
        //スーパーアーマー
        bool forceSuperArmor { get; set; }
        void Initialize(in DataTableActorParameter.DataPack data);
        void Update(float deltaTime);
        void ReStartInitialize();
    }
}
