/*
 * Per-actor condition state: damage, dirt and sweat-timer ratios, a recovering wetness gauge and a
 * settable wet-zone flag, set up from a data pack, ticked and reset on restart.
 */
namespace App
{
    public interface IDetailEffect
    {
        //被ダメージ率     100%以上でDamage状態
        RatioParameter damage { get; }
        //被泥率           0-100
        RatioParameter dirt { get; }
        //被威圧（濡れ）度 0-100
        RecoveryParameter wet { get; }
        //汗パーティクルTimer
        RatioParameter sweatTimer { get; }
        bool isWetZone { get; set; }
        //初期化
        void Initialize(in DataTableActorParameter.DataPack data);
        void Update(float deltaTime);
        void ReStartInitialize();
    }
}
