namespace Bravavia
{
    /// <summary>
    /// The server chosen on the map, carried into the battle for its end screen.
    /// </summary>
    public static class DataUser
    {
        public static string serverPC;
        public static string serverName;
        public static string serverOwner;
    }
}
