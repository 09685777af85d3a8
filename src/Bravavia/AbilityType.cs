/*
 * Two ability kinds with default values: Active is 0, Passive 1.
 */
namespace Bravavia
{
    public enum AbilityType
    {
        Active,
        Passive
    }
}
