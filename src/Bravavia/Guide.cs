namespace Bravavia
{
    /// <summary>
    /// The guided tutorial the player is in, if any.
    /// </summary>
    public enum Guide
    {
        None,
        QuickBattle
    }
}
