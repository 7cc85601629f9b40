/*
 * Gimmick-specific parameter block with one settable float, set up from a data pack and ticked.
 */
namespace App
{
    public interface IGimmickParameter
    {
        //デバッグ用
        float gimmickDummy { get; set; }
        void Initialize(in DataTableActorParameter.DataPack data);
        void Update(float deltaTime);
        void ReStartInitialize();
    }
}
