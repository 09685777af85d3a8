namespace Bravavia
{
    /// <summary>
    /// How the player signed in.
    /// </summary>
    public enum LoginType
    {
        UserPassword,
        Guest,
        Facebook
    }
}
