/*
 * Internal, parameterless hook asking the implementer to run its damage reaction.
 */
namespace App.AIEnemy
{
    internal interface IDamageReaction
    {
        void RequestDamageReaction();
    };
}
