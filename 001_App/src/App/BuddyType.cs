/*
 * Buddy slots A, B, C as 0 to 2; NONE is 3, so default is A.
 */
namespace App
{
    public enum BuddyType
    {
        A,
        B,
        C,

        NONE,
    };
}
