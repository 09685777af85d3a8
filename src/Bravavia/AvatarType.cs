namespace Bravavia
{
    /// <summary>
    /// The avatar classes, numbered as the server sends them ("ta").
    /// </summary>
    public enum AvatarType
    {
        Striker = 1,
        Fixer = 2,
        Gunner = 3,
        Guardian = 4,
        Tactic = 5
    }
}
