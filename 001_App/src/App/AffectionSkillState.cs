/*
 * Three-step progression for an affection skill, with Locked as zero.
 */
namespace App
{
    public enum AffectionSkillState
    {
        Locked = 0,
        InProgress,
        Complete,
    };
}
