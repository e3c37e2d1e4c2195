/*
 * Names three per-character counters, numbered 0 to 2 in order.
 */
namespace Enums
{
    public enum CharacterStat
    {
        xp,
        kills,
        deaths,
    }
}
