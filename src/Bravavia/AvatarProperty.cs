namespace Bravavia
{
    /// <summary>
    /// The parts of an avatar that can be changed.
    /// </summary>
    public enum AvatarProperty
    {
        Head,
        Body,
        Arms,
        Legs,
        Weapon,
        Color
    }
}
