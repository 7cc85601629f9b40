/*
 * Two attack levels, Lv1 = 0 and Lv2 = 1, then NONE = 2.
 */
namespace App
{
    public enum BuddyAttackType
    {
        Lv1,
        Lv2,

        NONE
    }
}
