/*
 * Four character identifiers numbered 0 to 3, then NONE as 4.
 */
namespace App
{
    public enum BattleCharacterType
    {
        Tsumugi,
        Iyo,
        Hagane,
        Komimi,
        NONE,
    }
}
