/*
 * Three named grades with fixed, non-contiguous values: 4, 6 and 7.
 */
namespace App.AICore
{
    internal enum FacialID
    {
        Best   = 4,
        Normal = 6,
        Bad    = 7,
    }
}
