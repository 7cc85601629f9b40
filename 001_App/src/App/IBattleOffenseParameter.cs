/*
 * Offense-side battle values, all read-only: an unelemented attack, physical and per-element
 * attacks for stun, fire, ice and electric, and an element type, set from a data pack and ticked.
 */
namespace App
{
    public interface IBattleOffenseParameter
    {
        //属性無し
        //特殊技の分類や、属性アビリティー争いで参照される
        float attack { get; }
        //属性
        float attackPhysics { get; }
        float attackStun { get; }
        float attackFire { get; }
        float attackIce { get; }
        float attackElectric { get; }
        void Initialize(in DataTableActorParameter.DataPack data);
        void Update(float deltaTime);
        void ReStartInitialize();
        DamageProcessing.ElementType ElementType { get; }
    }
}
