/*
 * Per-actor parameter block exposing hp and hpMax ratios, set up from an actor and data pack, then
 * ticked and re-initialized on restart.
 */
namespace App
{
    public interface IActorParameter
    {
        //プレゼンテーション用。いちいちタイプで分岐しているArriveUIの逃げのための、統合用プロパティー
        RatioParameter hp { get; }

        //プレゼンテーション用。プレイヤーだけ使用
        RatioParameter hpMax { get; }

         void Initialize(App.ActorCartridge.Actor actor, in DataTableActorParameter.DataPack data);
        void Update(float deltaTime);
        void ReStartInitialize();
    }
}
