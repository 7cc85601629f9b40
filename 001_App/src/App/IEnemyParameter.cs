/*
 * Enemy-specific read-only integers, money and affection, set from a data pack and ticked per
 * frame.
 */
namespace App
{
    public interface IEnemyParameter
    {
        //ドロップ箇所等で使用予約済み
        //所持金
        int money{ get; }
        //信頼度
        int affection { get; }


        void Initialize(in DataTableActorParameter.DataPack data);
        void Update(float deltaTime);
        void ReStartInitialize();
    }
}
